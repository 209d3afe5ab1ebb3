// Stand-in for Syncfusion's SfButton (Syncfusion.Buttons.XForms): shows its Content view, or its image and
// text, and raises Clicked when tapped while enabled.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : ContentView
    {
        public static new readonly BindableProperty ContentProperty = Create<View>(nameof(Content), null);
        public static readonly BindableProperty TextProperty = Create<string>(nameof(Text), null);
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = Create(nameof(FontSize), -1d);
        public static readonly BindableProperty FontAttributesProperty = Create(nameof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty ImageSourceProperty = Create<ImageSource>(nameof(ImageSource), null);
        /// <summary>
        /// CornerRadius only triggers a rebuild of the face and is never applied, so corners stay
        /// square, unlike Syncfusion's SfButton, which rounds them.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = Create(nameof(CornerRadius), default(Thickness));
        /// <summary>
        /// CommandParameter is only stored, with no Command to pass it to, whereas Syncfusion's
        /// SfButton runs its Command with this parameter when tapped.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SfButton));

        static BindableProperty Create<T>(string name, T value) =>
            BindableProperty.Create(name, typeof(T), typeof(SfButton), value, propertyChanged: (b, o, n) => ((SfButton)b).Show());

        public SfButton()
        {
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (IsEnabled)
                        Clicked?.Invoke(this, EventArgs.Empty);
                })
            });
            Show();
        }

        public event EventHandler<EventArgs> Clicked;

        public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        void Show()
        {
            if (Content != null)
            {
                base.Content = Content;
                return;
            }
            var face = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            if (ImageSource != null)
                face.Children.Add(new Image { Source = ImageSource });
            if (Text != null)
                face.Children.Add(new Label { Text = Text, TextColor = TextColor, FontSize = FontSize, FontAttributes = FontAttributes });
            base.Content = face;
        }
    }
}
