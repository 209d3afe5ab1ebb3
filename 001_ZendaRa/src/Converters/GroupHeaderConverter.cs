using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendaRa.Converters
{
    /// <summary>
    /// Da a cada encabezado de grupo, según su nivel, el color del tema (EncabezadoLista para el
    /// primer nivel, EncabezadoListaSubItem para los demás) o la sangría cuando el destino es un
    /// Thickness.
    /// </summary>
    public class GroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var nivel = value is int n ? n : 1;
            if (targetType == typeof(Thickness))
                return new Thickness((nivel - 1) * 15, 0, 0, 0);
            return Application.Current.Resources.TryGetValue(nivel <= 1 ? "EncabezadoLista" : "EncabezadoListaSubItem", out var color) ? color : Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
