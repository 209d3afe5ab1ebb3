using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendaRa.Converters
{
    /// <summary>
    /// Icono del encabezado de grupo: carpeta abierta cuando el grupo está expandido.
    /// </summary>
    public class GroupIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool expandido && expandido ? "folder_abierto" : "folder_cerrado";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
