using System;

namespace ZendaRa.ViewModel
{
    public class MenuItemsViewModel
    {
        public string Title { get; set; } //Titulo del elemento en el menú
        public string IconSource { get; set; } //Icono de cada elemento del menú
        /// <summary>
        /// Foreground is kept as a string rather than a Xamarin.Forms Color.
        /// </summary>
        public string Foreground { get; set; }
        public Type TargetType { get; set; } //Vista o página de destino
    }
}
