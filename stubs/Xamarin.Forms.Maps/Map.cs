// Stand-in for Xamarin.Forms.Maps (Map, Pin, Position, Distance, MapSpan, MapType, PinType): the map
// keeps its pins, type and region, and shows its type and centre, then one text line per pin: label,
// address and position.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street, Satellite, Hybrid
    }

    public enum PinType
    {
        Generic, Place, SavedPin, SearchResult
    }

    public struct Position
    {
        /// <summary>
        /// Latitude and longitude are kept as given here, whereas Xamarin.Forms.Maps' Position
        /// clamps latitude to −90…90 and longitude to −180…180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() =>
            Latitude.ToString(CultureInfo.InvariantCulture) + ", " + Longitude.ToString(CultureInfo.InvariantCulture);
    }

    public struct Distance
    {
        public Distance(double meters) => Meters = meters;

        public double Meters { get; }
        public double Kilometers => Meters / 1000;

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
    }

    public class MapSpan
    {
        /// <summary>
        /// The radius is kept as given, whereas Xamarin.Forms.Maps' MapSpan stores latitude and
        /// longitude degrees and derives Radius from them.
        /// </summary>
        public MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public class Pin : Element
    {
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin));
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin));

        public PinType Type
        {
            get => (PinType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }

    public class Map : ContentView
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street, propertyChanged: (b, o, n) => ((Map)b).Show());
        public static readonly BindableProperty HasZoomEnabledProperty = BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);

        readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();
        readonly StackLayout lines = new StackLayout();
        readonly Label view = new Label();

        public Map()
        {
            Content = lines;
            lines.Children.Add(view);
            Show();
            pins.CollectionChanged += (s, e) =>
            {
                lines.Children.Clear();
                lines.Children.Add(view);
                foreach (var pin in pins)
                {
                    pin.Parent = this;
                    var text = string.Join(" — ", new[] { pin.Label, pin.Address }.Where(t => !string.IsNullOrEmpty(t)));
                    lines.Children.Add(new Label { Text = text + " (" + pin.Position + ")" });
                }
            };
        }

        public IList<Pin> Pins => pins;

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool HasZoomEnabled
        {
            get => (bool)GetValue(HasZoomEnabledProperty);
            set => SetValue(HasZoomEnabledProperty, value);
        }

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            // VisibleRegion changes at once here; in Xamarin.Forms.Maps the platform renderer sets
            // it after the map has moved, so it can lag the call.
            VisibleRegion = mapSpan;
            Show();
        }

        void Show() => view.Text = "(map " + MapType + (VisibleRegion == null ? "" : ", centre " + VisibleRegion.Center) + ")";
    }
}
