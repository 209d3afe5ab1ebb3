/*
 * Plain row for one treatment: ids, a name, a description, decimal cost, time and effectiveness,
 * and the time unit as a separate string. It has no change notification, so bindings do not see
 * later edits.
 */
namespace ZendaRa.Model.ModelsApp
{
    public class Lista_Tratamientos
    {
        private int idmodelo;
        private int idtratamiento;
        private string nombretratamiento;
        private string descripciontratamiento;
        private decimal costotratamiento;
        private decimal tiempotratamiento;
        private string unidadtiempotratamiento;
        private decimal efectividadtratamiento;        

        public int IDModelo { get => idmodelo; set => idmodelo = value; }
        public int IDTratamiento { get => idtratamiento; set => idtratamiento = value; }
        public string NombreTratamiento { get => nombretratamiento; set => nombretratamiento = value; }
        public string DescripcionTratamiento { get => descripciontratamiento; set => descripciontratamiento = value; }
        public decimal CostoTratamiento { get => costotratamiento; set => costotratamiento = value; }
        /// <summary>
        /// TiempoTratamiento carries no unit of its own and must be read together with
        /// UnidadTiempoTratamiento. A value of 3, for example, can only be interpreted once the
        /// unit string is known.
        /// </summary>
        public decimal TiempoTratamiento { get => tiempotratamiento; set => tiempotratamiento = value; }
        public string UnidadTiempoTratamiento { get => unidadtiempotratamiento; set => unidadtiempotratamiento = value; }
        public decimal EfectividadTratamiento { get => efectividadtratamiento; set => efectividadtratamiento = value; }

        /// <summary>
        /// The eight arguments map one-to-one, in order, to the eight properties.
        /// </summary>
        public Lista_Tratamientos(int idmodelo, int idtratamiento, string nombretratamiento, string descripciontratamiento,
            decimal costotratamiento, decimal tiempotratamiento, string unidadtiempotratamiento, decimal efectividadtratamiento)
        {
            this.IDModelo = idmodelo;
            this.IDTratamiento = idtratamiento;
            this.NombreTratamiento = nombretratamiento;
            this.DescripcionTratamiento = descripciontratamiento;
            this.CostoTratamiento = costotratamiento;
            this.TiempoTratamiento = tiempotratamiento;
            this.UnidadTiempoTratamiento = unidadtiempotratamiento;
            this.EfectividadTratamiento = efectividadtratamiento;
        }
    }
}
