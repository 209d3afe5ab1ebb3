// Stand-in for Syncfusion.SfGauge.XForms (linear gauge only): SfLinearGauge with its header, scales,
// ranges, tick settings and pointers. The gauge is a column of core Xamarin.Forms labels: the header's
// text, then one line per pointer ("value / scale maximum", in the pointer's colour). Scales, pointers,
// ranges, ticks and the header are Elements parented down from the gauge, and the gauge's
// BindingContext flows down to them, so {Binding} and {DynamicResource} on them work.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    public enum Orientation { Horizontal, Vertical, OrientationHorizontal }
    public enum CornerRadiusType { None, Start, End, Both }

    static class GaugeTree
    {
        // Every bindable property of the gauge's parts redraws the gauge that holds them.
        internal static BindableProperty Create<T>(string name, Type owner, T defaultValue = default) =>
            BindableProperty.Create(name, typeof(T), owner, defaultValue, propertyChanged: (b, o, n) =>
            {
                if (n is Element child && b is Element parent && !(b is SfLinearGauge))
                    child.Parent = parent;
                Redraw((Element)b);
            });

        internal static void Redraw(Element element)
        {
            while (element != null && !(element is SfLinearGauge))
                element = element.Parent;
            (element as SfLinearGauge)?.Build();
        }

        internal static ObservableCollection<T> Children<T>(Element owner) where T : Element
        {
            var items = new ObservableCollection<T>();
            items.CollectionChanged += (s, e) =>
            {
                foreach (var item in items)
                    item.Parent = owner;
                Redraw(owner);
            };
            return items;
        }
    }

    public class SfLinearGauge : ContentView
    {
        /// <summary>
        /// Orientation is stored and triggers a rebuild, but the labels always stack top to bottom;
        /// the library's gauge lays its scale out horizontally or vertically according to this
        /// value.
        /// </summary>
        public static readonly BindableProperty OrientationProperty = GaugeTree.Create(nameof(Orientation), typeof(SfLinearGauge), Orientation.Horizontal);

        readonly StackLayout lines = new StackLayout { Spacing = 2 };
        LinearHeader header;

        public SfLinearGauge()
        {
            Scales = GaugeTree.Children<LinearScale>(this);
            Content = lines;
        }

        public ObservableCollection<LinearScale> Scales { get; }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

        public LinearHeader Header
        {
            get => header;
            set
            {
                header = value;
                value.Parent = this;
                Build();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var element in Scales.Cast<Element>().Append(header).Where(e => e != null))
                SetInheritedBindingContext(element, BindingContext);
        }

        /// <summary>
        /// Only the header's text, colour and font attributes and each pointer's value against its
        /// scale's maximum reach the screen; ranges, ticks, the scale minimum, labels, sizes,
        /// corner radii and offsets are never drawn, while the library renders all of them
        /// graphically.
        /// </summary>
        internal void Build()
        {
            lines.Children.Clear();
            if (header != null)
                lines.Children.Add(new Label { Text = header.Text, TextColor = header.ForegroundColor, FontAttributes = header.FontAttributes });
            foreach (var scale in Scales)
                foreach (var pointer in scale.Pointers)
                    lines.Children.Add(new Label { Text = $"{pointer.Value:0.##} / {scale.MaximumValue:0.##}", TextColor = pointer.Color });
        }
    }

    public class LinearScale : Element
    {
        public static readonly BindableProperty MinimumValueProperty = GaugeTree.Create(nameof(MinimumValue), typeof(LinearScale), 0d);
        public static readonly BindableProperty MaximumValueProperty = GaugeTree.Create(nameof(MaximumValue), typeof(LinearScale), 100d);
        public static readonly BindableProperty IntervalProperty = GaugeTree.Create(nameof(Interval), typeof(LinearScale), 10d);
        public static readonly BindableProperty MinorTicksPerIntervalProperty = GaugeTree.Create(nameof(MinorTicksPerInterval), typeof(LinearScale), 1d);
        public static readonly BindableProperty ScaleBarSizeProperty = GaugeTree.Create(nameof(ScaleBarSize), typeof(LinearScale), 10d);
        public static readonly BindableProperty LabelFontSizeProperty = GaugeTree.Create(nameof(LabelFontSize), typeof(LinearScale), 12d);
        public static readonly BindableProperty ShowLabelsProperty = GaugeTree.Create(nameof(ShowLabels), typeof(LinearScale), true);
        public static readonly BindableProperty CornerRadiusProperty = GaugeTree.Create(nameof(CornerRadius), typeof(LinearScale), 0d);
        public static readonly BindableProperty CornerRadiusTypeProperty = GaugeTree.Create(nameof(CornerRadiusType), typeof(LinearScale), CornerRadiusType.None);
        public static readonly BindableProperty LabelColorProperty = GaugeTree.Create(nameof(LabelColor), typeof(LinearScale), Color.Default);
        public static readonly BindableProperty ScaleBarColorProperty = GaugeTree.Create(nameof(ScaleBarColor), typeof(LinearScale), Color.Default);
        public static readonly BindableProperty MajorTickSettingsProperty = GaugeTree.Create<LinearTickSettings>(nameof(MajorTickSettings), typeof(LinearScale));
        public static readonly BindableProperty MinorTickSettingsProperty = GaugeTree.Create<LinearTickSettings>(nameof(MinorTickSettings), typeof(LinearScale));

        public LinearScale()
        {
            Pointers = GaugeTree.Children<LinearPointer>(this);
            Ranges = GaugeTree.Children<LinearRange>(this);
        }

        public ObservableCollection<LinearPointer> Pointers { get; }
        public ObservableCollection<LinearRange> Ranges { get; }
        public double MinimumValue { get => (double)GetValue(MinimumValueProperty); set => SetValue(MinimumValueProperty, value); }
        public double MaximumValue { get => (double)GetValue(MaximumValueProperty); set => SetValue(MaximumValueProperty, value); }
        public double Minimum { get => MinimumValue; set => MinimumValue = value; }
        public double Maximum { get => MaximumValue; set => MaximumValue = value; }
        public double Interval { get => (double)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
        public double MinorTicksPerInterval { get => (double)GetValue(MinorTicksPerIntervalProperty); set => SetValue(MinorTicksPerIntervalProperty, value); }
        public double ScaleBarSize { get => (double)GetValue(ScaleBarSizeProperty); set => SetValue(ScaleBarSizeProperty, value); }
        public double LabelFontSize { get => (double)GetValue(LabelFontSizeProperty); set => SetValue(LabelFontSizeProperty, value); }
        public bool ShowLabels { get => (bool)GetValue(ShowLabelsProperty); set => SetValue(ShowLabelsProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public CornerRadiusType CornerRadiusType { get => (CornerRadiusType)GetValue(CornerRadiusTypeProperty); set => SetValue(CornerRadiusTypeProperty, value); }
        public Color LabelColor { get => (Color)GetValue(LabelColorProperty); set => SetValue(LabelColorProperty, value); }
        public Color ScaleBarColor { get => (Color)GetValue(ScaleBarColorProperty); set => SetValue(ScaleBarColorProperty, value); }
        public LinearTickSettings MajorTickSettings { get => (LinearTickSettings)GetValue(MajorTickSettingsProperty); set => SetValue(MajorTickSettingsProperty, value); }
        public LinearTickSettings MinorTickSettings { get => (LinearTickSettings)GetValue(MinorTickSettingsProperty); set => SetValue(MinorTickSettingsProperty, value); }
        public double LabelOffset { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var element in Pointers.Cast<Element>().Concat(Ranges).Append(MajorTickSettings).Append(MinorTickSettings).Where(e => e != null))
                SetInheritedBindingContext(element, BindingContext);
        }
    }

    public abstract class LinearPointer : Element
    {
        public static readonly BindableProperty ValueProperty = GaugeTree.Create(nameof(Value), typeof(LinearPointer), 0d);
        public static readonly BindableProperty ColorProperty = GaugeTree.Create(nameof(Color), typeof(LinearPointer), Color.Default);
        /// <summary>
        /// No animation runs in this stub: a new Value replaces the label text at once, whereas the
        /// library moves the pointer to the new value over AnimationDuration when EnableAnimation
        /// is set.
        /// </summary>
        public static readonly BindableProperty EnableAnimationProperty = GaugeTree.Create(nameof(EnableAnimation), typeof(LinearPointer), true);
        public static readonly BindableProperty AnimationDurationProperty = GaugeTree.Create(nameof(AnimationDuration), typeof(LinearPointer), 1d);

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public bool EnableAnimation { get => (bool)GetValue(EnableAnimationProperty); set => SetValue(EnableAnimationProperty, value); }
        public double AnimationDuration { get => (double)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }
    }

    public class BarPointer : LinearPointer
    {
        public static readonly BindableProperty CornerRadiusProperty = GaugeTree.Create(nameof(CornerRadius), typeof(BarPointer), 0d);
        public static readonly BindableProperty CornerRadiusTypeProperty = GaugeTree.Create(nameof(CornerRadiusType), typeof(BarPointer), CornerRadiusType.None);

        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public CornerRadiusType CornerRadiusType { get => (CornerRadiusType)GetValue(CornerRadiusTypeProperty); set => SetValue(CornerRadiusTypeProperty, value); }
    }

    public class SymbolPointer : LinearPointer
    {
        public double Offset { get; set; }
    }

    public class LinearRange : Element
    {
        public static readonly BindableProperty StartValueProperty = GaugeTree.Create(nameof(StartValue), typeof(LinearRange), 0d);
        public static readonly BindableProperty EndValueProperty = GaugeTree.Create(nameof(EndValue), typeof(LinearRange), 0d);
        public static readonly BindableProperty ColorProperty = GaugeTree.Create(nameof(Color), typeof(LinearRange), Color.Default);

        public double StartValue { get => (double)GetValue(StartValueProperty); set => SetValue(StartValueProperty, value); }
        public double EndValue { get => (double)GetValue(EndValueProperty); set => SetValue(EndValueProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public double StartWidth { get; set; }
        public double EndWidth { get; set; }
        public double Offset { get; set; }
    }

    public class LinearTickSettings : Element
    {
        public static readonly BindableProperty ColorProperty = GaugeTree.Create(nameof(Color), typeof(LinearTickSettings), Color.Default);
        public static readonly BindableProperty LengthProperty = GaugeTree.Create(nameof(Length), typeof(LinearTickSettings), 0d);
        public static readonly BindableProperty ThicknessProperty = GaugeTree.Create(nameof(Thickness), typeof(LinearTickSettings), 1d);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public double Length { get => (double)GetValue(LengthProperty); set => SetValue(LengthProperty, value); }
        public double Thickness { get => (double)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }
    }

    public class LinearHeader : Element
    {
        public static readonly BindableProperty TextProperty = GaugeTree.Create<string>(nameof(Text), typeof(LinearHeader));
        public static readonly BindableProperty ForegroundColorProperty = GaugeTree.Create(nameof(ForegroundColor), typeof(LinearHeader), Color.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color ForegroundColor { get => (Color)GetValue(ForegroundColorProperty); set => SetValue(ForegroundColorProperty, value); }
        public double TextSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public Point Offset { get; set; }
    }
}
