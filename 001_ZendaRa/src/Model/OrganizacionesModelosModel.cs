/*
 * Describes a list payload whose items are OrganizacionesModelos, reached through OrgModDatos.data
 * and OrgModLista.Objetos. Most properties map to explicit JSON keys through Newtonsoft
 * attributes. CountOrgPadre, CountModPadre, ReportesHijos, EditGestion and OrdenObjetos have no
 * attribute and bind by their own names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaRa.Model
{
    public class OrganizacionesModelos
    {
        [JsonProperty("ID")]
        public string Id { get; set; }

        [JsonProperty("NOMBRE")]
        public string Nombre { get; set; }

        [JsonProperty("PADRE")]
        public string Padre { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore lets a null CUMPLIMIENTO leave the decimal at 0 instead of
        /// failing to convert.
        /// </summary>
        [JsonProperty("CUMPLIMIENTO", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Cumplimiento { get; set; }

        [JsonProperty("COLOR")]
        public string Color { get; set; }

        [JsonProperty("ColorHexa")]
        public string ColorHexa { get; set; }

        [JsonProperty("TIPO")]
        public string Tipo { get; set; }

        [JsonProperty("FILA")]
        public string Fila { get; set; }

        [JsonProperty("ObjetivosHijos")]
        public string ObjetivosHijos { get; set; }         //Gestion de Estrategias

        [JsonProperty("IndicadoresHijos")]
        public string IndicadoresHijos { get; set; }        //Gestion de Indicadores

        [JsonProperty("PlanesHijos")]
        public string PlanesHijos { get; set; }            //Gestion de PAT

        [JsonProperty("PresupuestosHijos")]
        public string PresupuestosHijos { get; set; }      //Presupuesto

        [JsonProperty("TablerosHijos")]
        public string TablerosHijos { get; set; }          //Tableros

        public string CountOrgPadre { get; set; }
        public string CountModPadre { get; set; }
        public string ReportesHijos { get; set; }          //Reportes

        public int EditGestion { get; set; }
        public int OrdenObjetos { get; set; }

        /// <summary>
        /// The JSON key is the lower-case administrador, and its value must be an integer.
        /// </summary>
        [JsonProperty("administrador")]
        public int Administrador { get; set; }

        /// <summary>
        /// With Ignore, a null RES_IDRESPONSABLE simply leaves the property at its default, which
        /// for a string is null as well.
        /// </summary>
        [JsonProperty("RES_IDRESPONSABLE", NullValueHandling = NullValueHandling.Ignore)]
        public string IdResponsable { get; set; }
    }

    public class OrgModLista
    {
        public List<OrganizacionesModelos> Objetos { get; set; }
    }

    public class OrgModDatos
    {
        public OrgModLista data { get; set; }
    }
}
