using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendaRa.Converters
{
    /// <summary>
    /// Pone en negrita el texto cuando el valor es verdadero.
    /// </summary>
    public class FontAttributeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool negrita && negrita ? FontAttributes.Bold : FontAttributes.None;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
