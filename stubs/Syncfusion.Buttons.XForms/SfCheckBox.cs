// Stand-in for Syncfusion's SfCheckBox (Syncfusion.Buttons.XForms): a core CheckBox with its text; any change
// of IsChecked raises StateChanged.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
        public bool? IsChecked { get; internal set; }
    }

    public class SfCheckBox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false,
            propertyChanged: (b, o, n) => ((SfCheckBox)b).Changed());
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox),
            propertyChanged: (b, o, n) => ((SfCheckBox)b).label.Text = (string)n);

        readonly CheckBox box = new CheckBox();
        readonly Label label = new Label { VerticalOptions = LayoutOptions.Center };

        public SfCheckBox()
        {
            box.CheckedChanged += (s, e) => IsChecked = e.Value;
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box, label } };
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        void Changed()
        {
            // A null IsChecked shows as unchecked here, unlike Syncfusion's SfCheckBox, which can
            // show it as the indeterminate state.
            box.IsChecked = IsChecked == true;
            StateChanged?.Invoke(this, new StateChangedEventArgs { IsChecked = IsChecked });
        }
    }
}
