/*
 * Data holder for task rows: a date range, numeric and text compliance, display strings for icons,
 * and a Color for warning text. None of its properties raise change notifications.
 */
using System;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class ResponsablesMisTareasViewModel
    {
        public string IdentUnico { get; set; }
        /// <summary>
        /// An unassigned DateTime reads as DateTime.MinValue. FechasComb is a separate string and
        /// is not derived from these dates in this class.
        /// </summary>
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public double Cumplimiento { get; set; }
        public string PorcCumplimiento { get; set; }
        public int PESO { get; set; }
        public int IdTarea { get; set; }
        public string Tarea { get; set; }
        public int IDPlan { get; set; }
        public string PlanAccion { get; set; }
        public int COLOR { get; set; }
        public string TIPOTAREA { get; set; }
        public int IDMODELO { get; set; }
        public string MODELONAME { get; set; }
        public string PorcCumplimientoResp { get; set; }
        public double CumplimientoResp { get; set; }
        public int IDROL { get; set; }
        public string ROL { get; set; }
        public string IconSource { get; set; }
        public string IconoGrupo { get; set; }
        public string IconoSubGrupo { get; set; }
        public string ColorHexa { get; set; }
        public string FechasComb { get; set; }
        public double Atraso { get; set; }
        public string IconoAdvertencia { get; set; }
        /// <summary>
        /// Held as a Xamarin.Forms Color value, unlike ColorHexa, which is a string.
        /// </summary>
        public Color ColorTextoAdvertencia { get; set; }
    }
}
