/*
 * A flat record with three integer ids followed by boolean flags, one per named item. It has no
 * logic of its own.
 */
using System;

namespace ZendaRa.ViewModel
{
    public class PlanesTareasSeguridadViewModel
    {
        /// <summary>
        /// Until they are assigned, the ids default to 0 and every flag defaults to false.
        /// </summary>
        public int ID_PLAN { get; set; }
        public int ID_TAREA { get; set; }
        public int ID_GRUPO { get; set; }

        /// <summary>
        /// Nombre is a bool like the flags below it, not text.
        /// </summary>
        public bool Nombre { get; set; }

        /// <summary>
        /// Boolean and bool are the same type, so mixing the two spellings changes nothing.
        /// </summary>
        public Boolean CambiaCumplimiento { get; set; }
        public Boolean FechaIniReal { get; set; }

        public Boolean FechaFinReal { get; set; }

        public Boolean FechaIniEstimada { get; set; }
        public Boolean FechaFinEstimada { get; set; }
        public Boolean Peso { get; set; }
        public Boolean Presupuestado { get; set; }
        public Boolean Ejecutado { get; set; }
        public Boolean Hito { get; set; }
        public Boolean Predecesoras { get; set; }
        public Boolean Recursos { get; set; }
        public Boolean Estados { get; set; }
        public Boolean Presupuestos { get; set; }
        public Boolean CamposAdicionales { get; set; }
        public Boolean Notas { get; set; }
        public Boolean Catalogos { get; set; }
        public Boolean Padre { get; set; }
    }
}
