using Xamarin.Forms;

namespace ZendaRa.Helpers
{
    /// <summary>
    /// Convierte un color guardado como entero 0xRRGGBB (el valor hexadecimal del color) en un Color.
    /// </summary>
    public class ColorXamarin
    {
        public Color FormatoColor(int color)
        {
            return Color.FromRgb((color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF);
        }
    }
}
