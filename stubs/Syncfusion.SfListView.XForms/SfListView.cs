// Stand-in for Syncfusion's SfListView (Syncfusion.SfListView.XForms): one row per item of DataSource.DisplayItems,
// made from ItemTemplate (GroupHeaderTemplate for group headers) with the item as binding context. A tap
// raises ItemTapped and selects, a double tap (the device's hold) raises ItemHolding, a left swipe opens the
// RightSwipeTemplate view beside the row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Syncfusion.DataSource;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect,
        Multiple
    }

    public enum AutoFitMode
    {
        None,
        DynamicHeight
    }

    public enum TouchGesture
    {
        Tap
    }

    public enum ItemType
    {
        Record,
        GroupHeader,
        LoadMore
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
        public ItemType ItemType { get; internal set; }
        public object DataItem => ItemData;
    }

    public class ItemHoldingEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
        public ItemType ItemType { get; internal set; }
    }

    public class SwipeStartedEventArgs : EventArgs
    {
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; } = new List<object>();
        public IList<object> RemovedItems { get; } = new List<object>();
    }

    // The default (linear) layout manager.
    public class LayoutBase : BindableObject
    {
        internal SfListView ListView;

        // The device shows every row, so there is nothing to scroll.
        public void ScrollToRowIndex(int rowIndex, bool disableAnimation)
        {
        }
    }

    public class GridLayout : LayoutBase
    {
        public static readonly BindableProperty SpanCountProperty = BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 2,
            propertyChanged: (b, o, n) => ((GridLayout)b).ListView?.Reset());

        public int SpanCount
        {
            get => (int)GetValue(SpanCountProperty);
            set => SetValue(SpanCountProperty, value);
        }
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create<IEnumerable>(nameof(ItemsSource), null, l => l.DataSource.Source = l.ItemsSource);
        public static readonly BindableProperty ItemTemplateProperty = Create<DataTemplate>(nameof(ItemTemplate), null, l => l.Reset());
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create<DataTemplate>(nameof(GroupHeaderTemplate), null, l => l.Reset());
        public static readonly BindableProperty RightSwipeTemplateProperty = Create<DataTemplate>(nameof(RightSwipeTemplate), null, l => { l.ResetSwipe(false); l.swipeView = null; l.Reset(); });
        public static readonly BindableProperty AllowSwipingProperty = Create(nameof(AllowSwiping), false, l => l.Reset());
        public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), AutoFitMode.None, l => l.Reset());
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), 48d, l => l.Reset());
        public static readonly BindableProperty ItemSpacingProperty = Create(nameof(ItemSpacing), default(Thickness), l => l.Reset());
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), SelectionMode.Single);
        /// <summary>
        /// Stored only: selection always follows a tap here, while the library can select on a tap,
        /// a double tap or a hold according to this value.
        /// </summary>
        public static readonly BindableProperty SelectionGestureProperty = Create(nameof(SelectionGesture), TouchGesture.Tap);
        public static readonly BindableProperty SelectedItemProperty = Create<object>(nameof(SelectedItem), null, l => l.SelectedItemChanged());
        /// <summary>
        /// Stored only; the stub has no scroll view and so no scroll bar to show or hide, unlike
        /// the library's list.
        /// </summary>
        public static readonly BindableProperty IsScrollBarVisibleProperty = Create(nameof(IsScrollBarVisible), true);

        static BindableProperty Create<T>(string name, T value, Action<SfListView> changed = null) =>
            BindableProperty.Create(name, typeof(T), typeof(SfListView), value,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfListView)b)));

        readonly StackLayout rows = new StackLayout { Spacing = 0 };
        readonly Grid cells = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
        Dictionary<object, View> cache = new Dictionary<object, View>(new Identity());
        LayoutBase layoutManager;
        EventHandler<ItemHoldingEventArgs> holding;
        View swipeView;
        bool selecting;

        public SfListView()
        {
            DataSource = new Syncfusion.DataSource.DataSource();
            DataSource.Changed += Rebuild;
            LayoutManager = new LayoutBase();
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SwipeStartedEventArgs> SwipeStarted;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<ItemHoldingEventArgs> ItemHolding
        {
            add { holding += value; Reset(); }
            remove { holding -= value; Reset(); }
        }

        public Syncfusion.DataSource.DataSource DataSource { get; }
        public ObservableCollection<GroupDescriptor> GroupDescriptors => DataSource.GroupDescriptors;
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public object CurrentItem { get; set; }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate RightSwipeTemplate { get => (DataTemplate)GetValue(RightSwipeTemplateProperty); set => SetValue(RightSwipeTemplateProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public TouchGesture SelectionGesture { get => (TouchGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }

        public LayoutBase LayoutManager
        {
            get => layoutManager;
            set
            {
                layoutManager = value;
                value.ListView = this;
                Reset();
            }
        }

        public void RefreshView() => Reset();

        /// <summary>
        /// The animate argument is ignored and the swipe view is simply detached from its row,
        /// whereas the library closes the swiped row and animates that when animate is true.
        /// </summary>
        public void ResetSwipe(bool animate)
        {
            if (swipeView?.Parent is StackLayout row)
                row.Children.Remove(swipeView);
        }

        // Makes every row again (templates or gestures changed).
        internal void Reset()
        {
            cache.Clear();
            Rebuild();
        }

        void Rebuild()
        {
            ResetSwipe(false);
            var span = Math.Max(1, (LayoutManager as GridLayout)?.SpanCount ?? 1);
            Layout<View> layout = span > 1 ? (Layout<View>)cells : rows;
            rows.Children.Clear();
            cells.Children.Clear();
            cells.ColumnDefinitions.Clear();
            for (int c = 0; c < span && span > 1; c++)
                cells.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var made = new Dictionary<object, View>(new Identity());
            int row = 0, column = 0;
            foreach (var item in DataSource.DisplayItems)
            {
                View view;
                if (item is GroupResult)
                {
                    view = Row(item, GroupHeaderTemplate, ItemType.GroupHeader);
                    if (column > 0)
                        row++;
                    Grid.SetRow(view, row++);
                    Grid.SetColumnSpan(view, span);
                    column = 0;
                }
                else
                {
                    if (item == null || made.ContainsKey(item) || !cache.TryGetValue(item, out view))
                        view = Row(item, ItemTemplate, ItemType.Record);
                    if (item != null)
                        made[item] = view;
                    Grid.SetRow(view, row);
                    Grid.SetColumn(view, column);
                    if (++column == span)
                    {
                        column = 0;
                        row++;
                    }
                }
                layout.Children.Add(view);
            }
            cache = made;
            Content = layout;
        }

        View Row(object item, DataTemplate template, ItemType type)
        {
            var row = new StackLayout { Spacing = 0, Padding = ItemSpacing, BindingContext = item };
            if (AutoFitMode == AutoFitMode.None)
                row.HeightRequest = ItemSize;
            row.Children.Add(Make(template, item));
            row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Tapped(item, type)) });
            if (holding != null)
                row.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 2,
                    Command = new Command(() => holding?.Invoke(this, new ItemHoldingEventArgs { ItemData = item, ItemType = type }))
                });
            if (type == ItemType.Record && AllowSwiping && RightSwipeTemplate != null)
                row.GestureRecognizers.Add(new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Command = new Command(() => Swipe(row, item)) });
            return row;
        }

        View Make(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            var content = template?.CreateContent();
            return content as View ?? (content as ViewCell)?.View ?? new Label { Text = ((item as GroupResult)?.Key ?? item)?.ToString() };
        }

        void Tapped(object item, ItemType type)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = item, ItemType = type });
            if (type != ItemType.Record || SelectionMode == SelectionMode.None)
                return;
            var e = new ItemSelectionChangedEventArgs();
            if (SelectedItems.Contains(item))
            {
                if (SelectionMode == SelectionMode.Single)
                    return;
                SelectedItems.Remove(item);
                e.RemovedItems.Add(item);
            }
            else
            {
                if (SelectionMode != SelectionMode.Multiple)
                {
                    foreach (var old in SelectedItems)
                        e.RemovedItems.Add(old);
                    SelectedItems.Clear();
                }
                SelectedItems.Add(item);
                e.AddedItems.Add(item);
            }
            selecting = true;
            SelectedItem = SelectedItems.Count > 0 ? SelectedItems[SelectedItems.Count - 1] : null;
            selecting = false;
            SelectionChanged?.Invoke(this, e);
        }

        void SelectedItemChanged()
        {
            if (selecting)
                return;
            SelectedItems.Clear();
            if (SelectedItem != null)
                SelectedItems.Add(SelectedItem);
        }

        void Swipe(StackLayout row, object item)
        {
            ResetSwipe(false);
            // SwipeStarted and SwipeEnded fire back to back inside one swipe gesture, with no drag
            // or offset between them, whereas the library raises them as the user starts and
            // finishes dragging the row.
            SwipeStarted?.Invoke(this, new SwipeStartedEventArgs());
            // One swipe view serves every row, as in the real control.
            swipeView = swipeView ?? Make(RightSwipeTemplate, item);
            swipeView.BindingContext = item;
            row.Children.Add(swipeView);
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs { ItemData = item });
        }

        class Identity : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object a, object b) => ReferenceEquals(a, b);
            int IEqualityComparer<object>.GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
