// Stand-in for Syncfusion.SfRating.XForms: SfRating shows ItemCount items in a row of core Xamarin.Forms
// views (the app's SelectedView/UnSelectedView when EnableCustomView is on, else a star label), the
// first Value of them selected. Tapping item N sets Value to N, which flows back through a two-way
// binding and raises ValueChanged.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfRating.XForms
{
    public class ValueEventArgs : EventArgs
    {
        public double Value { get; internal set; }
    }

    public class SfRatingItem : BindableObject
    {
        public View SelectedView { get; set; }
        public View UnSelectedView { get; set; }
    }

    public class SfRating : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRating), 0d, BindingMode.TwoWay,
            propertyChanged: (b, o, n) =>
            {
                var rating = (SfRating)b;
                rating.Build();
                rating.ValueChanged?.Invoke(rating, new ValueEventArgs { Value = (double)n });
            });
        public static readonly BindableProperty ItemCountProperty = Create(nameof(ItemCount), 5);
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), 50d);
        public static readonly BindableProperty EnableCustomViewProperty = Create(nameof(EnableCustomView), false);
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(ObservableCollection<SfRatingItem>), typeof(SfRating), null,
            propertyChanged: (b, o, n) =>
            {
                var rating = (SfRating)b;
                if (o is INotifyCollectionChanged old)
                    old.CollectionChanged -= rating.OnItemsChanged;
                if (n is INotifyCollectionChanged items)
                    items.CollectionChanged += rating.OnItemsChanged;
                rating.Build();
            });

        readonly StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal };

        public SfRating()
        {
            Content = row;
            Build();
        }

        public event EventHandler<ValueEventArgs> ValueChanged;

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public int ItemCount { get => (int)GetValue(ItemCountProperty); set => SetValue(ItemCountProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public bool EnableCustomView { get => (bool)GetValue(EnableCustomViewProperty); set => SetValue(EnableCustomViewProperty, value); }
        public ObservableCollection<SfRatingItem> Items { get => (ObservableCollection<SfRatingItem>)GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }

        static BindableProperty Create<T>(string name, T defaultValue) =>
            BindableProperty.Create(name, typeof(T), typeof(SfRating), defaultValue, propertyChanged: (b, o, n) => ((SfRating)b).Build());

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        void Build()
        {
            // A view can have one parent only, so the item views are taken out of the old cells first.
            foreach (var cell in row.Children.OfType<ContentView>())
                cell.Content = null;
            row.Children.Clear();
            for (int i = 0; i < ItemCount; i++)
            {
                int number = i + 1;
                // An item is either fully selected or not here; Syncfusion's SfRating can also
                // show part-filled items through its Precision setting.
                bool selected = number <= Value;
                var item = EnableCustomView && Items != null && i < Items.Count ? Items[i] : null;
                var view = item == null ? new Label { Text = selected ? "★" : "☆", FontSize = ItemSize / 2 }
                    : selected ? item.SelectedView : item.UnSelectedView;
                var cell = new ContentView { Content = view, WidthRequest = ItemSize, HeightRequest = ItemSize };
                cell.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
                {
                    if (IsEnabled)
                        Value = number;
                }) });
                row.Children.Add(cell);
            }
        }
    }
}
