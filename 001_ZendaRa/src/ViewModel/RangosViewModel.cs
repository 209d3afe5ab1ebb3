/*
 * A flat record of range settings with no behaviour, made of ints, strings and two doubles.
 */
namespace ZendaRa.ViewModel
{
	public class RangosViewModel
    {

		public int IDMODELO { get; set; }
		public int TIPOCALIFICACION { get; set; }
		public string NOMBRE { get; set; }
		public string DESCRIPCION { get; set; }
		public int TIPO { get; set; }
		public int IDCALIFICACION { get; set; }
		/// <summary>
		/// FRONTERA and URSFRONTERA are the only doubles in this class.
		/// </summary>
		public double FRONTERA { get; set; }
		public double URSFRONTERA { get; set; }
		public string RELACION { get; set; }
		/// <summary>
		/// The int COLOR and the string COLORHEXA are separate values, and no conversion between
		/// them happens here.
		/// </summary>
		public int COLOR { get; set; }
		public int RNG_ALERTAR { get; set; }
		public int RNG_INDICE { get; set; }
		public int RNG_IDRANGO { get; set; }
		public int ORIGEN { get; set; }
		public int IDREFERENCIA2 { get; set; }
		public string INDICE { get; set; }
		public string COLORHEXA { get; set; }

    }
}
