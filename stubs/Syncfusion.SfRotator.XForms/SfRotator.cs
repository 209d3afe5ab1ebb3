// Stand-in for Syncfusion.SfRotator.XForms: SfRotator shows the item at SelectedIndex, made from
// ItemTemplate with the item as binding context, and under it "<", "N / total" and ">" in core
// Xamarin.Forms labels. Tapping the item raises ItemTapped; "<"/">" and a swipe right/left on the item
// move to the previous/next item and raise SelectedIndexChanged.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    public enum NavigationDirection { Horizontal, Vertical }
    public enum NavigationStripMode { Thumbnail, Dots }
    public enum NavigationStripPosition { Bottom, Top, Left, Right }

    public class SelectedIndexChangedEventArgs : EventArgs
    {
    }

    public class SfRotator : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator), null,
            propertyChanged: (b, o, n) =>
            {
                var rotator = (SfRotator)b;
                if (o is INotifyCollectionChanged old)
                    old.CollectionChanged -= rotator.OnItemsChanged;
                if (n is INotifyCollectionChanged items)
                    items.CollectionChanged += rotator.OnItemsChanged;
                rotator.Build();
            });
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfRotator), null,
            propertyChanged: (b, o, n) => ((SfRotator)b).Build());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfRotator), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) =>
            {
                var rotator = (SfRotator)b;
                rotator.Build();
                rotator.SelectedIndexChanged?.Invoke(rotator, new SelectedIndexChangedEventArgs());
            });
        public static readonly BindableProperty SelectedDotColorProperty = BindableProperty.Create(nameof(SelectedDotColor), typeof(Color), typeof(SfRotator), Color.Default);
        public static readonly BindableProperty UnselectedDotColorProperty = BindableProperty.Create(nameof(UnselectedDotColor), typeof(Color), typeof(SfRotator), Color.Default);
        public static readonly BindableProperty DotsBorderColorProperty = BindableProperty.Create(nameof(DotsBorderColor), typeof(Color), typeof(SfRotator), Color.Default);

        readonly ContentView current = new ContentView();
        readonly Label position = new Label();

        public SfRotator()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => ItemTapped?.Invoke(this, EventArgs.Empty);
            current.GestureRecognizers.Add(tap);
            current.GestureRecognizers.Add(Swipe(SwipeDirection.Left, 1));
            current.GestureRecognizers.Add(Swipe(SwipeDirection.Right, -1));
            var previous = new Label { Text = "<" };
            previous.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Move(-1)) });
            var next = new Label { Text = ">" };
            next.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Move(1)) });
            Content = new StackLayout
            {
                Children =
                {
                    current,
                    new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { previous, position, next } }
                }
            };
            Build();
        }

        public event EventHandler ItemTapped;
        public event EventHandler<SelectedIndexChangedEventArgs> SelectedIndexChanged;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        /// <summary>
        /// The three dot colors are stored but never drawn in this stub, unlike Syncfusion, which
        /// paints the navigation dots with them.
        /// </summary>
        public Color SelectedDotColor { get => (Color)GetValue(SelectedDotColorProperty); set => SetValue(SelectedDotColorProperty, value); }
        public Color UnselectedDotColor { get => (Color)GetValue(UnselectedDotColorProperty); set => SetValue(UnselectedDotColorProperty, value); }
        public Color DotsBorderColor { get => (Color)GetValue(DotsBorderColorProperty); set => SetValue(DotsBorderColorProperty, value); }
        public int NavigationDelay { get; set; }
        /// <summary>
        /// Never read: swipes here always move left and right, unlike Syncfusion, which moves
        /// between items by vertical swipes when this is Vertical.
        /// </summary>
        public NavigationDirection NavigationDirection { get; set; }
        /// <summary>
        /// Strip mode and position are never read: the stub always shows its "&lt;", count and
        /// "&gt;" labels under the item, unlike Syncfusion, which draws thumbnails or dots on the
        /// chosen side.
        /// </summary>
        public NavigationStripMode NavigationStripMode { get; set; }
        public NavigationStripPosition NavigationStripPosition { get; set; }

        SwipeGestureRecognizer Swipe(SwipeDirection direction, int step)
        {
            var swipe = new SwipeGestureRecognizer { Direction = direction };
            swipe.Swiped += (s, e) => Move(step);
            return swipe;
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int count = ItemsSource.Cast<object>().Count();
            if (SelectedIndex >= count && count > 0)
                SelectedIndex = count - 1;
            else
                Build();
        }

        void Move(int step)
        {
            int count = ItemsSource?.Cast<object>().Count() ?? 0;
            if (SelectedIndex + step >= 0 && SelectedIndex + step < count)
                SelectedIndex += step;
        }

        void Build()
        {
            var items = ItemsSource?.Cast<object>().ToList();
            var item = items != null && SelectedIndex >= 0 && SelectedIndex < items.Count ? items[SelectedIndex] : null;
            View view = null;
            if (item != null && ItemTemplate != null)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                if (view != null)
                    view.BindingContext = item;
            }
            current.Content = view;
            position.Text = items == null || items.Count == 0 ? "0 / 0" : $"{SelectedIndex + 1} / {items.Count}";
        }
    }
}
