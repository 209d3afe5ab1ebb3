/*
 * Security values mapped to JSON keys that differ from the property names. Each JsonProperty
 * attribute gives the JSON key that Newtonsoft.Json uses for its property.
 */
using Newtonsoft.Json;

namespace ZendaRa.Model
{
    public class SeguridadParametros
    {
        /// <summary>
        /// Every value is typed as a string, including the ids and the administrator field.
        /// </summary>
        [JsonProperty("Pp_l_IdGrupo")] public string IdGrupo { get; set; }
        [JsonProperty("Pp_l_IdUsuario")] public string IdUsuario { get; set; }
        [JsonProperty("Pp_s_Usuario")] public string Usuario { get; set; }
        [JsonProperty("Pp_l_Administrador")] public string Administrador { get; set; }
        [JsonProperty("Pp_l_IdModelo")] public string IdModelo { get; set; }
        [JsonProperty("Pp_s_Error")] public string Error { get; set; }
        [JsonProperty("Pp_s_Licencia")] public string Licencia { get; set; }
    }

    /// <summary>
    /// Wrapper whose data property holds the single SeguridadParametros object.
    /// </summary>
    public class SeguridadDatos
    {
        public SeguridadParametros data { get; set; }
    }
}
