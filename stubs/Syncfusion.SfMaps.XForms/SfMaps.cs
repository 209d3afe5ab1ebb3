// Stand-in for Syncfusion.SfMaps.XForms: the map, its shape-file layers and their settings as plain
// containers that hold what Mapas.xaml declares. The app never opens that page and nothing here draws
// a map; the map view lists its layers' shape files as labels.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfMaps.XForms
{
    public enum SelectionMode { Single, Multiple }

    public class SfMaps : ContentView
    {
        public SfMaps()
        {
            var list = new StackLayout();
            // Each layer is shown only as a label with its Uri, and Sublayers are ignored;
            // Syncfusion's SfMaps draws the shapes from each shape file instead.
            Layers.CollectionChanged += (s, e) =>
            {
                list.Children.Clear();
                foreach (var layer in Layers)
                    list.Children.Add(new Label { Text = layer.Uri });
            };
            Content = list;
        }

        public ObservableCollection<ShapeFileLayer> Layers { get; } = new ObservableCollection<ShapeFileLayer>();
    }

    public class ShapeFileLayer
    {
        public string Uri { get; set; }
        public bool EnableSelection { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public bool ShowMapItems { get; set; }
        public string ShapeIDPath { get; set; }
        public string ShapeIDTableField { get; set; }
        public ShapeSetting ShapeSettings { get; set; } = new ShapeSetting();
        public TooltipSetting TooltipSettings { get; set; } = new TooltipSetting();
        public ObservableCollection<ShapeFileLayer> Sublayers { get; } = new ObservableCollection<ShapeFileLayer>();
    }

    public class ShapeSetting
    {
        public string ShapeValuePath { get; set; }
        public string ShapeColorValuePath { get; set; }
        public Color SelectedShapeColor { get; set; }
        public Color SelectedShapeStroke { get; set; }
        public double SelectedShapeStrokeThickness { get; set; }
        public Color ShapeFill { get; set; }
        public Color ShapeStroke { get; set; }
        public double ShapeStrokeThickness { get; set; }
        public ObservableCollection<ColorMapping> ColorMappings { get; } = new ObservableCollection<ColorMapping>();
    }

    public abstract class ColorMapping
    {
        public Color Color { get; set; }
    }

    public class EqualColorMapping : ColorMapping
    {
        public string Value { get; set; }
    }

    public class TooltipSetting
    {
        public bool ShowTooltip { get; set; }
        public string ValuePath { get; set; }
    }
}
