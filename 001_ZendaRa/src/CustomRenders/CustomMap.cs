using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace ZendaRa.CustomRenders
{
    /// <summary>
    /// Mapa que guarda, además de sus Pins, los pines propios con imagen e icono que dibuja el
    /// renderizador de cada plataforma.
    /// </summary>
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins
        {
            get; set;
        }
    }
}
