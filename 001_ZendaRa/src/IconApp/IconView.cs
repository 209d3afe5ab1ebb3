/*
 * Wraps one Image as the view's content and passes each new Source string into it, where
 * Xamarin.Forms turns the text into an image source: an absolute URI that is not a file loads from
 * the web, and any other text is treated as a file name. Foreground is kept as a bindable value
 * with Color.Default as its default.
 */
using Xamarin.Forms;

namespace IconApp
{
    /// <summary>
    /// Muestra el icono nombrado en Source; Foreground es el color con el que la plataforma lo tiñe.
    /// </summary>
    public class IconView : ContentView
    {
        /// <summary>
        /// A bindable property runs this callback only when the value actually changes, so setting
        /// the same name again does not reload the image.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(IconView), null,
            propertyChanged: (bindable, anterior, nuevo) => ((IconView)bindable).imagen.Source = (string)nuevo);

        public static readonly BindableProperty ForegroundProperty = BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView), Color.Default);

        readonly Image imagen = new Image();

        public IconView()
        {
            Content = imagen;
        }

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }
    }
}
