/*
 * Five double values filled by Newtonsoft.Json from JSON keys with the same upper-case names.
 */
using Newtonsoft.Json;

namespace ZendaRa.ViewModel
{
    public class ResponsablesCumplimientosViewModel
    {
        /// <summary>
        /// NullValueHandling.Ignore makes a JSON null skip the setter, so the non-nullable double
        /// keeps its default 0 instead of causing a deserialization error.
        /// </summary>
        [JsonProperty("CUMP_TAREAS", NullValueHandling = NullValueHandling.Ignore)]
        public double CUMP_TAREAS { get; set; }

        [JsonProperty("CUMP_ACTIVIDADES", NullValueHandling = NullValueHandling.Ignore)]
        public double CUMP_ACTIVIDADES { get; set; }

        [JsonProperty("CUMP_INDICADORES", NullValueHandling = NullValueHandling.Ignore)]
        public double CUMP_INDICADORES { get; set; }

        [JsonProperty("CUMP_COMPETENCIAS", NullValueHandling = NullValueHandling.Ignore)]
        public double CUMP_COMPETENCIAS { get; set; }

        [JsonProperty("CUMP_GENERAL", NullValueHandling = NullValueHandling.Ignore)]
        public double CUMP_GENERAL { get; set; }
    }
}
