/*
 * Data holder for pending-item summary rows that mixes identifiers, a date range, compliance,
 * display icons and a warning-text Color. All members are auto-properties with no change
 * notification, so rows must be filled in before they are bound.
 */
using System;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class ResumenPendientesViewModel
    {
        public string IdentUnico { get; set; }
        public string Administrador { get; set; }
        public string IdGrupo { get; set; }
        /// <summary>
        /// IdGrupo and IdModelo are strings, while the IDs further down are int. An unset string
        /// reads as null and an unset int reads as 0, so 0 cannot be told apart from a missing
        /// value.
        /// </summary>
        public string IdModelo { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public double Cumplimiento { get; set; }
        public string PorcCumplimiento { get; set; }
        public string Evaluacion { get; set; }
        public string TipoObjeto { get; set; }
        public string TipoObjeto2 { get; set; }
        public string TFormas { get; set; }
        public int PESO { get; set; }
        public int IdInterno { get; set; }
        public int IdActividad { get; set; }
        public int IdReferencia { get; set; }
        public int IdReferencia2 { get; set; }
        /// <summary>
        /// Defaults to false when not assigned.
        /// </summary>
        public bool TareaPadre { get; set; }
        public string Propuesto { get; set; }
        public string NombreObjeto { get; set; }
        public string NombreModelo { get; set; }
        public int COLOR { get; set; }
        public string IconSource { get; set; }
        public string IconoGrupo { get; set; }
        public string IconoSubGrupo { get; set; }
        public string ColorHexa { get; set; }
        public string FechasComb { get; set; }
        public double Atraso { get; set; }
        public string IconoAdvertencia { get; set; }
        public string NombreTipoObjeto { get; set; }
        /// <summary>
        /// Stored as a Color value, separate from the ColorHexa string above; nothing here keeps
        /// the two aligned.
        /// </summary>
        public Color ColorTextoAdvertencia { get; set; }

    }
}
