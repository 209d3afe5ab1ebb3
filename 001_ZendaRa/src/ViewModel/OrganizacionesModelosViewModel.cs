/*
 * A node in a tree of items. Each instance holds its own display fields plus a Children list of
 * the same type, so a hierarchy can nest to any depth, with idPadre kept as a plain int.
 */
using System.Collections.Generic;

namespace ZendaRa.ViewModel
{
    public class OrganizacionesModelosViewModel
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public int idPadre { get; set; }
        public string Cumplimiento { get; set; }
        public string IconSource { get; set; }
        public string ColorHexa { get; set; }
        public string Tipo { get; set; }
        public Xamarin.Forms.Color ColorXam { get; set; }
        public int Fila { get; set; }
        /// <summary>
        /// Stays null unless assigned, because nothing in this class creates the list.
        /// </summary>
        public IList<OrganizacionesModelosViewModel> Children { get; set; }
        /// <summary>
        /// These per-node counts are strings rather than numbers, so any arithmetic on them needs
        /// parsing first.
        /// </summary>
        public string ObjetivosHijos { get; set; }
        public string IndicadoresHijos { get; set; }
        public string PlanesHijos { get; set; }
        public string PresupuestosHijos { get; set; }
        public string TablerosHijos { get; set; }
        public string CountOrgPadre { get; set; }
        public string CountModPadre { get; set; }
        public string ReportesHijos { get; set; }
        
        public int OrdenObjetos { get; set; }

        public int EditGestion { get; set; }
        public int Administrador { get; set; }
    }
}
