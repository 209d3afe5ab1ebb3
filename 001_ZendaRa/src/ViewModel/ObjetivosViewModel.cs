/*
 * Plain holder with no change notification. Id and idPadre are ints, while Cumplimiento, Hijos and
 * Indicadores are strings kept as given. Color, ColorHexa and ColorXam are separate members that
 * nothing here keeps in agreement.
 */
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class ObjetivosViewModel
    {
        public string ObjIdModelo { get; set; }
        public int Id { get; set; }
        public int idPadre { get; set; }
        public string Nombre { get; set; }
        public string Nivel { get; set; }
        public string Color { get; set; }
        public string ColorHexa { get; set; }
        public string Cumplimiento { get; set; }
        public string Estado { get; set; }
        public string Hijos { get; set; }
        public string Indicadores { get; set; }
        public string IconSource { get; set; }
        public string IndIcon { get; set; }
        public string ObjIcon { get; set; }

        public Color ColorXam { get; set; }
    }
}
