/*
 * Models one indicator with id, name, real and target values, compliance, colour code and hex
 * colour, unit, period, state, object and parent ids, type, child counts, weight, timestamp,
 * description and two entry-type fields. Every property except IDIND and NOMBREIND carries
 * JsonProperty with its own name, so the attribute only adds null handling.
 */
using Newtonsoft.Json;
namespace ZendaRa.Model
{
    public class Indicadores
    {
        /// <summary>
        /// IDIND and NOMBREIND lack the attribute, so a null value is written out as null when
        /// serialized.
        /// </summary>
        public string IDIND { get; set; }
        public string NOMBREIND { get; set; }
        /// <summary>
        /// VALORREAL and VALORMETA are strings, so numeric use needs parsing.
        /// </summary>
        [JsonProperty("VALORREAL", NullValueHandling = NullValueHandling.Ignore)]
        public string VALORREAL { get; set; }
        [JsonProperty("VALORMETA", NullValueHandling = NullValueHandling.Ignore)]
        public string VALORMETA { get; set; }
        /// <summary>
        /// On the value-type properties CUMPINDICADOR, COLOR and IDOBJETO, Ignore lets a JSON null
        /// pass without a conversion error and keeps the default 0. For example, "COLOR": null
        /// leaves COLOR at 0.
        /// </summary>
        [JsonProperty("CUMPINDICADOR", NullValueHandling = NullValueHandling.Ignore)]
        public decimal CUMPINDICADOR { get; set; }
        [JsonProperty("COLOR", NullValueHandling = NullValueHandling.Ignore)]
        public int COLOR { get; set; }
        [JsonProperty("ColorHexa", NullValueHandling = NullValueHandling.Ignore)]
        public string ColorHexa { get; set; }//Color listview
        [JsonProperty("UNIDADMEDIDA", NullValueHandling = NullValueHandling.Ignore)]
        public string UNIDADMEDIDA { get; set; }
        [JsonProperty("PERIODO", NullValueHandling = NullValueHandling.Ignore)]
        public string PERIODO { get; set; }
        [JsonProperty("NIVELPERIODO", NullValueHandling = NullValueHandling.Ignore)]
        public string NIVELPERIODO { get; set; }
        [JsonProperty("ESTADO", NullValueHandling = NullValueHandling.Ignore)]
        public string ESTADO { get; set; }
        [JsonProperty("IDOBJETO", NullValueHandling = NullValueHandling.Ignore)]
        public int IDOBJETO { get; set; }
        [JsonProperty("IDCATPADRE", NullValueHandling = NullValueHandling.Ignore)]
        public string IDCATPADRE { get; set; }
        [JsonProperty("TIPO", NullValueHandling = NullValueHandling.Ignore)]
        public string TIPO { get; set; }
        [JsonProperty("CountCatHijos", NullValueHandling = NullValueHandling.Ignore)]
        public string CountCatHijos { get; set; }
        [JsonProperty("CountIndHijos", NullValueHandling = NullValueHandling.Ignore)]
        public string CountIndHijos { get; set; }
        [JsonProperty("PESO", NullValueHandling = NullValueHandling.Ignore)]
        public string PESO { get; set; }
        [JsonProperty("TIMESTAMP", NullValueHandling = NullValueHandling.Ignore)]
        public string TIMESTAMP { get; set; }
        [JsonProperty("Descripcion", NullValueHandling = NullValueHandling.Ignore)]
        public string Descripcion { get; set; }
        [JsonProperty("TipoEntrada_VR", NullValueHandling = NullValueHandling.Ignore)]
        public string TipoEntrada_VR { get; set; }
        [JsonProperty("TipoEntrada_VM", NullValueHandling = NullValueHandling.Ignore)]
        public string TipoEntrada_VM { get; set; }

    }
}
