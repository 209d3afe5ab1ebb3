/*
 * Plain data holder for indicator rows. It has only auto-properties and no change notification, so
 * a view bound to it does not see values changed after binding.
 */
namespace ZendaRa.ViewModel
{
    public class ResponsablesMisIndicadoresViewModel
    {
        public string IdentUnico { get; set; }
        public int IDINDICADOR { get; set; }
        public int IDENTIDAD { get; set; }
        public int TIPO { get; set; }
        public string NOMBRE { get; set; }
        public int IDUSUARIO { get; set; }
        public string DESCRIPCION { get; set; }
        public string DTIMESTAMP { get; set; }
        public string PERIODO { get; set; }
        /// <summary>
        /// CUMPLIMIENTO is numeric and PorcCumplimiento is text; nothing in this class keeps the
        /// two in step.
        /// </summary>
        public double CUMPLIMIENTO { get; set; }
        public string PorcCumplimiento { get; set; }
        public double CUMPLIMIENTOVAL { get; set; }
        public double VALORREAL { get; set; }
        public double VALORMETA { get; set; }
        public int COLOR { get; set; }
        public double PESO { get; set; }
        public string UNIDADMED { get; set; }
        public string UND_NOMBRE { get; set; }
        public int IDMODELO { get; set; }
        public string NOMB_RESPONSABLE { get; set; }
        public string MODELONAME { get; set; }
        public string PorcCumplimientoResp { get; set; }
        public double CumplimientoResp { get; set; }
        public int IDROL { get; set; }
        public string ROL { get; set; }
        public int PORCFAMILIA { get; set; }
        /// <summary>
        /// COLORHEXA and ColorHexa are separate properties that differ only in case. C# keeps both,
        /// and each is set and read independently of the other.
        /// </summary>
        public string COLORHEXA { get; set; }
        public string IconSource { get; set; }
        public string IconoGrupo { get; set; }
        public string IconoSubGrupo { get; set; }
        public string ColorHexa { get; set; }

    }
}
