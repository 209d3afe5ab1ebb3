// Stand-in for Syncfusion's SfPicker (Syncfusion.SfPicker.XForms): a core Picker over ItemsSource; any change
// of SelectedIndex raises SelectionChanged with the chosen item.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public enum PickerMode
    {
        Dialog
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object NewValue { get; internal set; }
        public string Value => NewValue?.ToString();
    }

    public class SfPicker : Syncfusion.XForms.Pickers.SfPickerBase
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfPicker),
            propertyChanged: (b, o, n) => ((SfPicker)b).picker.ItemsSource = n as IList ?? ((IEnumerable)n)?.Cast<object>().ToList());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfPicker), -1,
            propertyChanged: (b, o, n) => ((SfPicker)b).Selected((int)n));

        readonly Picker picker = new Picker();

        public SfPicker()
        {
            picker.SelectedIndexChanged += (s, e) => SelectedIndex = picker.SelectedIndex;
            Init(picker);
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        /// <summary>
        /// Never read in this stub: the core Picker opens the platform's own list, unlike
        /// Syncfusion, whose Dialog mode shows the picker in a popup.
        /// </summary>
        public PickerMode PickerMode { get; set; }

        void Selected(int index)
        {
            picker.SelectedIndex = index;
            var items = picker.ItemsSource;
            var item = items != null && index >= 0 && index < items.Count ? items[index] : null;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { NewValue = item });
        }
    }
}
