/*
 * A flat record of account detail data with no behaviour. Nearly every amount and unit figure is a
 * string, and the last five values are typed as object.
 */
namespace ZendaRa.ViewModel
{
    public class PresupuestosCuentasViewModel
    {
        /// <summary>
        /// IDDETALLE and IDUNIDADMEDIDA are the only ints. Every other value, amounts included, is
        /// a string or an object.
        /// </summary>
        public int IDDETALLE { get; set; }
        public string ANO { get; set; }
        public string PERIODO { get; set; }
        public string IDCUENTA { get; set; }
        public string CUENTA { get; set; }
        public int IDUNIDADMEDIDA { get; set; }
        public string UNIDADMEDIDA { get; set; }
        public string TIPOCAMBIO { get; set; }
        /// <summary>
        /// Because the amounts are strings, any sum or difference needs parsing first, and their
        /// number format is whatever was assigned.
        /// </summary>
        public string PRESINICIAL { get; set; }
        public string MNTDISMINUCION { get; set; }
        public string PRESTOTAL { get; set; }
        public string MNTCOMPROMISO { get; set; }
        public string MNTREAL { get; set; }
        public string MNTDISPONIBLE { get; set; }
        public string MNTPROYECCIONGASTO { get; set; }
        public string UNDINICIAL { get; set; }
        public string UNDAUMENTO { get; set; }
        public string UNDDISMINUCION { get; set; }
        public string UNDTOTAL { get; set; }
        public string UNDCOMPROMISO { get; set; }
        public string UNDREAL { get; set; }
        public string UNDDISPONIBLE { get; set; }
        public string UNDPROYECTADAS { get; set; }
        /// <summary>
        /// Typed as object, these accept any value, including null, so check the runtime type
        /// before using them.
        /// </summary>
        public object IDMONENA { get; set; }
        public object MONEDA { get; set; }
        public object IDFUENTE { get; set; }
        public object FUENTE { get; set; }
        public object OBSERVACIONES { get; set; }
    }
}
