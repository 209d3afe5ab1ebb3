/*
 * A flat record of activity data with no behaviour. It holds dates, percentages as both text and
 * double, ids, names, several icon file names and a Xamarin.Forms.Color for warning text.
 */
using System;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class ResponsablesMisActividadesViewModel
    {
        public String IdentUnico { get; set; }
        /// <summary>
        /// Both dates are DateTime values that default to DateTime.MinValue. FechasComb below is a
        /// separate string, not derived from them.
        /// </summary>
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        /// <summary>
        /// PorcCumplimiento (string) and Cumplimiento (double) are stored independently, and
        /// nothing here formats one into the other. The same holds for the Resp pair.
        /// </summary>
        public String PorcCumplimiento { get; set; }
        public Double Cumplimiento { get; set; }
        public double PESO { get; set; }
        public string Actividad { get; set; }
        public int IDActividad { get; set; }
        public int IDInterno { get; set; }
        public int IDReferencia { get; set; }
        public int COLOR { get; set; }
        public string NombReferencia { get; set; }
        public string NombEntidad { get; set; }
        public int TipoRelacion { get; set; }
        public int ID_RESPONSABLE { get; set; }
        public string NAMERESP { get; set; }
        public int IDMODELO { get; set; }
        public string MODELONAME { get; set; }
        public string PorcCumplimientoResp { get; set; }
        public Double CumplimientoResp { get; set; }
        public int IDROL { get; set; }
        public string ROL { get; set; }
        public string ColorHexa { get; set; }
        public int PORCFAMILIA { get; set; }
        public string IconSource { get; set; }
        public string IconoGrupo { get; set; }
        public string IconoSubGrupo { get; set; }
        /// <summary>
        /// Atraso is a double here, unlike the string Atraso in PlanesTareasViewModel.
        /// </summary>
        public Double Atraso { get; set; }
        public string FechasComb { get; set; }
        public string IconoAdvertencia { get; set; }
        /// <summary>
        /// A Xamarin.Forms.Color struct, so it cannot be null.
        /// </summary>
        public Color ColorTextoAdvertencia { get; set; }
    }
}
