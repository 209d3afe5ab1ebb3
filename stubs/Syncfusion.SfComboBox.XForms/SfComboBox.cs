// Stand-in for Syncfusion's SfComboBox (Syncfusion.SfComboBox.XForms): a core Picker over ComboBoxSource with
// Watermark as its title. SelectedIndex and SelectedItem follow each other, and any change of the selection
// (picked on the device or set by code) raises SelectionChanged.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public class SfComboBox : ContentView
    {
        public static readonly BindableProperty WatermarkProperty = BindableProperty.Create(nameof(Watermark), typeof(string), typeof(SfComboBox),
            propertyChanged: (b, o, n) => ((SfComboBox)b).picker.Title = (string)n);

        readonly Picker picker = new Picker();
        IEnumerable source;
        int index = -1;
        bool loading;

        public SfComboBox()
        {
            picker.SelectedIndexChanged += (s, e) =>
            {
                if (!loading)
                    SelectedIndex = picker.SelectedIndex;
            };
            Content = picker;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public string Watermark { get => (string)GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }

        // Plain properties, so that a SelectionChanged handler can change the selection again at once.
        public int SelectedIndex
        {
            get => index;
            set
            {
                var items = picker.ItemsSource;
                if (items == null || value < 0 || value >= items.Count)
                    value = -1;
                if (value == index)
                    return;
                index = value;
                picker.SelectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public object SelectedItem
        {
            get => index < 0 ? null : picker.ItemsSource[index];
            set => SelectedIndex = picker.ItemsSource?.IndexOf(value) ?? -1;
        }

        public IEnumerable ComboBoxSource
        {
            get => source;
            set
            {
                source = value;
                loading = true;
                picker.ItemsSource = value as IList ?? value?.Cast<object>().ToList();
                if (index >= (picker.ItemsSource?.Count ?? 0))
                    index = -1;
                picker.SelectedIndex = index;
                loading = false;
            }
        }
    }
}
