/*
 * Plain holder with no change notification, with two groups of int ids, one group suffixed
 * _VINCULADO. COLOR is an int and COLORHEXA a string, set independently. PORCENTAJE is a double
 * stored as given, and Flecha and IconSource are plain strings.
 */
namespace ZendaRa.ViewModel
{
    public class ObjetosRelacionadosViewModel
    {
        public int DIRECCIONRELACION { get; set; }
        public string NOMBRE_MODELO { get; set; }
        public string NOMBRE_OBJETO { get; set; }
        public int COLOR { get; set; }
        public double PORCENTAJE { get; set; }
        public int IDMODELO_VINCULADO { get; set; }
        public int IDREFERENCIA_VINCULADO { get; set; }
        public int IDTIPO_VINCULADO { get; set; }
        public string DESCRIPCION { get; set; }
        public string IDUSUARIO { get; set; }
        public int IDMODELO { get; set; }
        public int IDREFERENCIA { get; set; }
        public string IDUSUARIO_OBJETO { get; set; }
        public string COLORHEXA { get; set; }
        public string IconSource { get; set; }
        public string Flecha { get; set; }
    }
}
