/*
 * Plain holder for one item with no change notification. VALORREAL, VALORMETA, CUMPINDICADOR and
 * PESO are strings, so any number is kept as already formatted text. COLOR, ColorHexa and ColorXam
 * are independent members that nothing here keeps in agreement.
 */
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class IndicadoresViewModel
    {
        public int IDIND { get; set; }
        public string NOMBREIND { get; set; }
        public string VALORREAL { get; set; }
        public string VALORMETA { get; set; }
        public string CUMPINDICADOR { get; set; }
        public int COLOR { get; set; }
        public string ColorHexa { get; set; }
        public string UNIDADMEDIDA { get; set; }
        public string PERIODO { get; set; }
        public string NIVELPERIODO { get; set; }
        public string ESTADO { get; set; }
        public int IDOBJETO { get; set; }
        public string IconSource { get; set; }
        public Color ColorXam { get; set; }
        public string PESO { get; set; }
        public string TIMESTAMP { get; set; }
        public string Descripcion { get; set; }
        public string TipoEntrada_VR { get; set; }
        public string TipoEntrada_VM { get; set; }
    }
}
