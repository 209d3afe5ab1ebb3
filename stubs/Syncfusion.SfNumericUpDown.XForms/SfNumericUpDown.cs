// Stand-in for Syncfusion's SfNumericUpDown (Syncfusion.SfNumericUpDown.XForms): an Entry with the Value
// between tappable "-" and "+" that step it by one, kept within Minimum and Maximum.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericUpDown.XForms
{
    public class SfNumericUpDown : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfNumericUpDown), 0d, BindingMode.TwoWay,
            coerceValue: (b, v) => Math.Min(Math.Max((double)v, ((SfNumericUpDown)b).Minimum), ((SfNumericUpDown)b).Maximum),
            propertyChanged: (b, o, n) => ((SfNumericUpDown)b).Show());
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericUpDown), double.MinValue,
            propertyChanged: (b, o, n) => b.CoerceValue(ValueProperty));
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfNumericUpDown), double.MaxValue,
            propertyChanged: (b, o, n) => b.CoerceValue(ValueProperty));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfNumericUpDown), Color.Default,
            propertyChanged: (b, o, n) => ((SfNumericUpDown)b).entry.TextColor = (Color)n);
        public static readonly BindableProperty UpDownButtonColorProperty = BindableProperty.Create(nameof(UpDownButtonColor), typeof(Color), typeof(SfNumericUpDown), Color.Default,
            propertyChanged: (b, o, n) => ((SfNumericUpDown)b).Show());

        readonly Entry entry = new Entry { Keyboard = Keyboard.Numeric, HorizontalOptions = LayoutOptions.FillAndExpand };
        readonly Label down = new Label { Text = "-" };
        readonly Label up = new Label { Text = "+" };

        public SfNumericUpDown()
        {
            down.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Value--) });
            up.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Value++) });
            entry.Completed += (s, e) =>
            {
                if (double.TryParse(entry.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value))
                    Value = value;
                Show();
            };
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { down, entry, up } };
            Show();
        }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color UpDownButtonColor { get => (Color)GetValue(UpDownButtonColorProperty); set => SetValue(UpDownButtonColorProperty, value); }

        void Show()
        {
            // The number is shown with the culture's default formatting; there is no format string
            // or decimal-digit limit here, both of which the library's control offers.
            entry.Text = Value.ToString(CultureInfo.CurrentCulture);
            down.TextColor = up.TextColor = UpDownButtonColor;
        }
    }
}
