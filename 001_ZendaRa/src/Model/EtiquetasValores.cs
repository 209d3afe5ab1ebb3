/*
 * Models extra labelled fields, each pairing an Etiqueta with its Valor and ETQ_TP_DATO, plus
 * display properties filled in by the list. The nesting is EtiquetasRootObject, then
 * CamposAdicionalesData, then the EtiquetasValores list.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class EtiquetasValores
    {
        /// <summary>
        /// IDEtiqueta is the only numeric member; Etiqueta and Valor stay text whatever ETQ_TP_DATO
        /// says.
        /// </summary>
        public int IDEtiqueta
        {
            get; set;
        }
        public string Etiqueta
        {
            get; set;
        }
        public string Valor
        {
            get; set;
        }
        public string ETQ_TP_DATO
        {
            get; set;
        }
        /// <summary>
        /// EsNull and Items are strings, so callers compare or parse their text rather than reading
        /// a bool or a list.
        /// </summary>
        public string EsNull
        {
            get; set;
        }
        public string Items
        {
            get; set;
        }
        /// <summary>
        /// Icono, color, visibilidad ("true"/"false") y texto de acción que la lista calcula
        /// según ETQ_TP_DATO; no vienen en la respuesta.
        /// </summary>
        public string IconSource
        {
            get; set;
        }
        public string ColorHexa
        {
            get; set;
        }
        public string EsVisible
        {
            get; set;
        }
        public string Texto
        {
            get; set;
        }
    }

    public class CamposAdicionalesData
    {
        public List<EtiquetasValores> EtiquetasValores
        {
            get; set;
        }
    }

    public class EtiquetasRootObject
    {
        public CamposAdicionalesData data
        {
            get; set;
        }
    }
}
