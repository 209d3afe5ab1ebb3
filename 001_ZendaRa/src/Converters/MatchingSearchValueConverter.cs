using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendaRa.Converters
{
    /// <summary>
    /// Resalta con el color BusquedaColorResultado del tema los nodos que coinciden con la búsqueda.
    /// </summary>
    public class MatchingSearchValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool coincide && coincide && Application.Current.Resources.TryGetValue("BusquedaColorResultado", out var color))
                return color;
            return Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
