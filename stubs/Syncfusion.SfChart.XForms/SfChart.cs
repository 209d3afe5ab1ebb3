// Stand-in for Syncfusion.SfChart.XForms: SfChart with its series, axes, legend and behaviours. The chart
// is a column of core Xamarin.Forms labels: its title, then for each series its name and one line per
// point ("X: Y", read from ItemsSource through XBindingPath and YBindingPath). Series, axes and label
// styles are Elements parented to the chart, so {DynamicResource} and bindings on them resolve.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum PolarChartDrawType { Line, Area }
    public enum AxisLabelsIntersectAction { None, Hide, MultipleRows }

    [ContentProperty(nameof(Series))]
    public class SfChart : ContentView
    {
        readonly StackLayout lines = new StackLayout { Spacing = 2 };
        ChartAxis primaryAxis, secondaryAxis;

        public SfChart()
        {
            Series.CollectionChanged += (s, e) =>
            {
                foreach (var series in Series)
                    series.Parent = this;
                Build();
            };
            Content = lines;
            Build();
        }

        public ChartTitle Title { get; } = new ChartTitle();
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
        /// <summary>
        /// ChartBehaviors and Legend are held but never read, so this stub shows no zooming,
        /// panning or legend, unlike Syncfusion's chart.
        /// </summary>
        public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();
        public ChartLegend Legend { get; set; }

        public ChartAxis PrimaryAxis
        {
            get => primaryAxis;
            set { primaryAxis = value; value.Parent = this; }
        }

        public ChartAxis SecondaryAxis
        {
            get => secondaryAxis;
            set { secondaryAxis = value; value.Parent = this; }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var element in Series.Cast<Element>().Concat(new[] { primaryAxis, secondaryAxis }).Where(e => e != null))
                SetInheritedBindingContext(element, BindingContext);
        }

        internal void Build()
        {
            lines.Children.Clear();
            lines.Children.Add(Title);
            foreach (var series in Series)
            {
                lines.Children.Add(new Label { Text = series.Label ?? series.GetType().Name, FontAttributes = FontAttributes.Bold, TextColor = series.Color });
                foreach (var item in series.ItemsSource ?? Enumerable.Empty<object>())
                    lines.Children.Add(new Label { Text = $"{ValueOf(item, series.XBindingPath)}: {ValueOf(item, series.YBindingPath)}" });
            }
        }

        static object ValueOf(object item, string path)
        {
            foreach (var name in (path ?? "").Split('.').Where(n => n.Length > 0))
                item = item?.GetType().GetProperty(name)?.GetValue(item);
            return item;
        }
    }

    public class ChartTitle : Label
    {
    }

    public abstract class ChartSeries : Element
    {
        public static readonly BindableProperty ItemsSourceProperty = Create<IEnumerable<object>>(nameof(ItemsSource));
        public static readonly BindableProperty XBindingPathProperty = Create<string>(nameof(XBindingPath));
        public static readonly BindableProperty YBindingPathProperty = Create<string>(nameof(YBindingPath));
        public static readonly BindableProperty LabelProperty = Create<string>(nameof(Label));
        public static readonly BindableProperty ColorProperty = Create<Color>(nameof(Color), Color.Default);

        public IEnumerable<object> ItemsSource
        {
            get => (IEnumerable<object>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string XBindingPath
        {
            get => (string)GetValue(XBindingPathProperty);
            set => SetValue(XBindingPathProperty, value);
        }

        public string YBindingPath
        {
            get => (string)GetValue(YBindingPathProperty);
            set => SetValue(YBindingPathProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// EnableAnimation, EnableTooltip, StrokeWidth and DataMarker are stored and ignored, since
        /// Build lists the points as text with no animation, tooltips, strokes or markers.
        /// </summary>
        public bool EnableAnimation { get; set; }
        public bool EnableTooltip { get; set; }
        public double StrokeWidth { get; set; }
        public ChartDataMarker DataMarker { get; set; }

        protected static BindableProperty Create<T>(string name, T defaultValue = default) =>
            BindableProperty.Create(name, typeof(T), typeof(ChartSeries), defaultValue, propertyChanged: (b, o, n) =>
            {
                var series = (ChartSeries)b;
                if (name == nameof(ItemsSource))
                {
                    if (o is INotifyCollectionChanged old)
                        old.CollectionChanged -= series.OnItemsChanged;
                    if (n is INotifyCollectionChanged items)
                        items.CollectionChanged += series.OnItemsChanged;
                }
                (series.Parent as SfChart)?.Build();
            });

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => (Parent as SfChart)?.Build();
    }

    public class ColumnSeries : ChartSeries
    {
        /// <summary>
        /// Changing StrokeColor rebuilds the chart through the shared property callback, but Build
        /// never reads it.
        /// </summary>
        public static readonly BindableProperty StrokeColorProperty = Create<Color>(nameof(StrokeColor), Color.Default);

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }
    }

    public class LineSeries : ChartSeries
    {
    }

    public class RadarSeries : ChartSeries
    {
        /// <summary>
        /// DrawType is ignored, and a radar series is listed like any other series rather than
        /// drawn as a polar line or area.
        /// </summary>
        public PolarChartDrawType DrawType { get; set; }
    }

    public class ChartDataMarker
    {
    }

    public class ChartLegend
    {
    }

    public class ChartBehavior
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool EnableSelectionZooming { get; set; }
    }

    public abstract class ChartAxis : Element
    {
        ChartAxisLabelStyle labelStyle;

        public ChartAxisLabelStyle LabelStyle
        {
            get => labelStyle;
            set { labelStyle = value; value.Parent = this; }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (labelStyle != null)
                SetInheritedBindingContext(labelStyle, BindingContext);
        }
    }

    public class CategoryAxis : ChartAxis
    {
        /// <summary>
        /// LabelsIntersectAction here, and Interval and MinorTicksPerInterval below, have no effect
        /// because this stub draws no axis.
        /// </summary>
        public AxisLabelsIntersectAction LabelsIntersectAction { get; set; }
    }

    public class NumericalAxis : ChartAxis
    {
        public int MinorTicksPerInterval { get; set; }
        public double Interval { get; set; }
    }

    public class ChartAxisLabelStyle : Element
    {
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ChartAxisLabelStyle), Color.Default);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// FontSize and IsVisible are plain properties that nothing reads, so they do not change
        /// any label as they do in Syncfusion's chart.
        /// </summary>
        public double FontSize { get; set; } = 12;
        public bool IsVisible { get; set; } = true;
    }
}
