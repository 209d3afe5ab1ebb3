using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendaRa.Helpers
{
    /// <summary>
    /// Icono de marca de una imagen según esté seleccionada o no.
    /// </summary>
    public class SelectionBoolToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool seleccionada && seleccionada ? "seleccionado" : "noseleccionado";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
