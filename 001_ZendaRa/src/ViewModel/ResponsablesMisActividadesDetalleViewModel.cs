/*
 * A flat record of activity detail values, all prefixed R320_, plus several unprefixed display
 * fields. It has no behaviour of its own.
 */
using System;

namespace ZendaRa.ViewModel
{
    public class ResponsablesMisActividadesDetalleViewModel
    {
        /// <summary>
        /// Int32, String and Double are the same types as int, string and double, so the spelling
        /// makes no difference.
        /// </summary>
        public Int32 R320_IDMODELO { get; set; }
        public Int32 R320_IDACTIVIDAD { get; set; }
        public Int32 R320_IDREFERENCIA { get; set; }
        public Int32 R320_TIPORELACION { get; set; }
        public Int32 R320_IDINTERNO { get; set; }
        public String R320_IDUSUARIO { get; set; }
        public String R320_NOMBRE { get; set; }
        public String R320_DESCRIPCION { get; set; }
        public Double R320_CANTIDADPER { get; set; }
        public Int32 R320_PERIODICIDAD { get; set; }
        public Double R320_PORCENTCUMP { get; set; }
        public Int32 R320_ESTADO { get; set; }
        public String R320_TIMESTAMP { get; set; }
        /// <summary>
        /// As value types, these DateTime fields hold DateTime.MinValue until assigned, never null.
        /// </summary>
        public DateTime R320_FECHA_CREA { get; set; }
        public DateTime R320_FECHA_MODIDICA { get; set; }
        /// <summary>
        /// R320_IDMONEDA is a string, while the other R320_ ids are Int32.
        /// </summary>
        public String R320_IDMONEDA { get; set; }
        public DateTime R320_FECHAINICIO { get; set; }
        public DateTime R320_FECHAFINAL { get; set; }
        public Double R320_COSTO { get; set; }
        public Double R320_EFECTIVIDAD { get; set; }
        public String R320_COMENTARIOS { get; set; }
        public Int32 R320_NIVELRELACION { get; set; }
        public Int32 R320_NIVELCUMPLIMIENTO { get; set; }
        public Double R320_PESO { get; set; }
        public Int32 R320_IDREFERENCIA2 { get; set; }
        public Int32 R320_TIPORELACION2 { get; set; }
        public Int32 R320_COLOR { get; set; }
        /// <summary>
        /// System.DateTime is the same type as DateTime, so the estimated dates behave like the
        /// dates above.
        /// </summary>
        public System.DateTime R320_FECHAINICIO_ESTIMADA { get; set; }
        public System.DateTime R320_FECHAFINAL_ESTIMADA { get; set; }

        /// <summary>
        /// These unprefixed fields add names and a hex colour next to the numeric R320_COLOR.
        /// Nothing here derives either colour form from the other.
        /// </summary>
        public string NombActividad { get; set; }
        public string MONEDA { get; set; }
        public string NombReferencia { get; set; }
        public string NombEntidad { get; set; }
        public string ColorHexa { get; set; }


    }
}
