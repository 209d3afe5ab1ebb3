// Stand-in for Syncfusion's SfSegmentedControl (Syncfusion.Buttons.XForms): one tappable label per item of
// ItemsSource, the selected one shown in brackets; any change of SelectedIndex raises SelectionChanged.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// Carries no data in this stub, whereas Syncfusion's SelectionChangedEventArgs gives the newly
    /// selected Index and Value.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public class SelectionIndicatorSettings : Element
    {
        /// <summary>
        /// Color is stored but never drawn; the selected segment is only shown in brackets, unlike
        /// Syncfusion's coloured selection indicator.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Default);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class SfSegmentedControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl),
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).Show());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1,
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).Selected());
        /// <summary>
        /// VisibleSegmentsCount is stored but ignored, so every item gets a segment, whereas
        /// Syncfusion shows that many segments at a time.
        /// </summary>
        public static readonly BindableProperty VisibleSegmentsCountProperty = BindableProperty.Create(nameof(VisibleSegmentsCount), typeof(int), typeof(SfSegmentedControl), 0);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfSegmentedControl), 0d);
        public static readonly BindableProperty SelectionIndicatorSettingsProperty = BindableProperty.Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), typeof(SfSegmentedControl),
            propertyChanged: (b, o, n) => { if (n is Element e) e.Parent = (Element)b; });

        readonly StackLayout segments = new StackLayout { Orientation = StackOrientation.Horizontal };

        public SfSegmentedControl()
        {
            Content = segments;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public int VisibleSegmentsCount { get => (int)GetValue(VisibleSegmentsCountProperty); set => SetValue(VisibleSegmentsCountProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public SelectionIndicatorSettings SelectionIndicatorSettings { get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty); set => SetValue(SelectionIndicatorSettingsProperty, value); }

        void Selected()
        {
            Show();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        void Show()
        {
            segments.Children.Clear();
            int i = 0;
            foreach (var item in ItemsSource ?? new object[0])
            {
                var index = i++;
                var text = item?.ToString();
                var label = new Label { Text = index == SelectedIndex ? "[" + text + "]" : text, HorizontalOptions = LayoutOptions.FillAndExpand };
                label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedIndex = index) });
                segments.Children.Add(label);
            }
        }
    }
}
