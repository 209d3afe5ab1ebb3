/*
 * A flat record of budget data with no behaviour. The monetary amounts are strings, the ids mix
 * int and string, and colour is stored as a double, a hex string and a Xamarin.Forms.Color.
 */
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class PresupuestosViewModel
    {
        /// <summary>
        /// ID_OBJETO is an int and IDOBJETO is a string. They are separate properties, and nothing
        /// here links them.
        /// </summary>
        public int ID_OBJETO { get; set; }
        public string IdPresupuesto { get; set; }
        public string Presupuesto { get; set; }
        public int IDMoneda { get; set; }
        public string Moneda { get; set; }
        public string Cumplimiento { get; set; }
        /// <summary>
        /// COLOR is a double here, unlike the int COLOR in PlanesViewModel and
        /// PlanesTareasViewModel.
        /// </summary>
        public double COLOR { get; set; }
        public string ColorHexa { get; set; }
        /// <summary>
        /// All the amount fields are strings, so arithmetic on them needs parsing, and their format
        /// is whatever was assigned.
        /// </summary>
        public string MPresOri { get; set; }
        public string MPres { get; set; }
        public string MPresReal { get; set; }
        public string MPresAumentos { get; set; }
        public string MPresDisminuciones { get; set; }
        public string MPresComprometido { get; set; }
        public string MPresDisponible { get; set; }
        public string MPresProyGasto { get; set; }
        public string IDOBJETO { get; set; }
        public int Responsables { get; set; }
        public int CamposAdicionales { get; set; }
        public string IDCATPADRE { get; set; }
        public string CountCatHijos { get; set; }
        public string CountPreHijos { get; set; }
        public string IconSource { get; set; }
        public Xamarin.Forms.Color ColorXam { get; set; }
        public string PESO { get; set; }

     

    }
}
