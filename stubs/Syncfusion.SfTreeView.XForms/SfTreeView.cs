// Stand-in for Syncfusion's SfTreeView (Syncfusion.SfTreeView.XForms): one row per visible node, made from
// ItemTemplate with the TreeViewNode as binding context, children indented under it while it is expanded.
// A tap raises ItemTapped with the node (the app populates and expands it), a double tap (the device's hold)
// raises ItemHolding, and the expander beside a node with children opens or closes it.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace Syncfusion.XForms.TreeView
{
    public enum ScrollToPosition
    {
        Start,
        MakeVisible
    }

    // The template's binding context is always the node (the app's templates bind Content.*).
    public enum ItemTemplateContextType
    {
        Node
    }

    public enum NodeSizeMode
    {
        Fixed,
        Dynamic
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public TreeViewNode Node { get; internal set; }
    }

    public class ItemHoldingEventArgs : EventArgs
    {
        public TreeViewNode Node { get; internal set; }
    }

    public class QueryNodeSizeEventArgs : EventArgs
    {
        public TreeViewNode Node { get; internal set; }
        public double Height { get; set; }
        public bool Handled { get; set; }

        // Nothing measures views here: -1 leaves the row at its natural height.
        public double GetActualNodeHeight() => -1;
    }

    public class SfTreeView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfTreeView),
            propertyChanged: (b, o, n) => ((SfTreeView)b).SourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfTreeView),
            propertyChanged: (b, o, n) => ((SfTreeView)b).Rebuild());
        public static readonly BindableProperty SelectionBackgroundColorProperty = BindableProperty.Create(nameof(SelectionBackgroundColor), typeof(Color), typeof(SfTreeView), Color.Default);
        public static readonly BindableProperty IndentationProperty = BindableProperty.Create(nameof(Indentation), typeof(double), typeof(SfTreeView), 40d);
        public static readonly BindableProperty ExpanderWidthProperty = BindableProperty.Create(nameof(ExpanderWidth), typeof(double), typeof(SfTreeView), 40d);

        readonly StackLayout roots = new StackLayout { Spacing = 0 };
        EventHandler<ItemHoldingEventArgs> holding;

        public SfTreeView()
        {
            Content = roots;
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<QueryNodeSizeEventArgs> QueryNodeSize;

        public event EventHandler<ItemHoldingEventArgs> ItemHolding
        {
            add { holding += value; Rebuild(); }
            remove { holding -= value; Rebuild(); }
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public double Indentation { get => (double)GetValue(IndentationProperty); set => SetValue(IndentationProperty, value); }
        public double ExpanderWidth { get => (double)GetValue(ExpanderWidthProperty); set => SetValue(ExpanderWidthProperty, value); }

        public TreeViewNodeCollection Nodes { get; private set; } = new TreeViewNodeCollection();
        public string ChildPropertyName { get; set; }
        public ItemTemplateContextType ItemTemplateContextType { get; set; }
        public AutoExpandMode AutoExpandMode { get; set; }
        public NodeSizeMode NodeSizeMode { get; set; }
        public Xamarin.Forms.SelectionMode SelectionMode { get; set; }
        public bool IsAnimationEnabled { get; set; }
        public object CurrentItem { get; set; }

        // Shows the node of this item (or this node): with canExpand its ancestors are opened. The device shows
        // every visible row, so there is nothing to scroll.
        public void BringIntoView(object item, bool disableAnimation = false, bool canExpand = false, ScrollToPosition position = ScrollToPosition.MakeVisible)
        {
            var node = item as TreeViewNode ?? Find(Nodes, item);
            for (var parent = node?.ParentNode; canExpand && parent != null; parent = parent.ParentNode)
                parent.IsExpanded = true;
        }

        static TreeViewNode Find(TreeViewNodeCollection nodes, object item)
        {
            foreach (var node in nodes)
            {
                var found = Equals(node.Content, item) ? node : Find(node.ChildNodes, item);
                if (found != null)
                    return found;
            }
            return null;
        }

        void SourceChanged(IEnumerable old, IEnumerable now)
        {
            if (old is INotifyCollectionChanged o)
                o.CollectionChanged -= ItemsChanged;
            if (now is INotifyCollectionChanged n)
                n.CollectionChanged += ItemsChanged;
            // A new source gets a new collection: one the app kept still holds the earlier nodes.
            Nodes = new TreeViewNodeCollection();
            ItemsChanged(null, null);
        }

        // Keeps the nodes of items that stay (with their children) and makes nodes for new items.
        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var old = Nodes.ToList();
            Nodes.Clear();
            foreach (var item in ItemsSource ?? new object[0])
                Nodes.Add(old.FirstOrDefault(n => ReferenceEquals(n.Content, item)) ?? Create(item, null));
            Rebuild();
        }

        TreeViewNode Create(object item, TreeViewNode parent)
        {
            var node = new TreeViewNode { Content = item, ParentNode = parent };
            var children = string.IsNullOrEmpty(ChildPropertyName) ? null : item?.GetType().GetProperty(ChildPropertyName)?.GetValue(item) as IEnumerable;
            if (children != null)
            {
                foreach (var child in children)
                    node.ChildNodes.Add(Create(child, node));
                node.IsExpanded = AutoExpandMode == AutoExpandMode.AllNodesExpanded && node.HasChildNodes;
            }
            return node;
        }

        void Rebuild()
        {
            roots.Children.Clear();
            foreach (var node in Nodes)
                roots.Children.Add(NodeView(node));
        }

        // A node's view: its row, then its children's views, shown while it is expanded.
        View NodeView(TreeViewNode node)
        {
            var expander = new Label { WidthRequest = ExpanderWidth };
            expander.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => node.IsExpanded = !node.IsExpanded) });
            var content = ItemTemplate?.CreateContent();
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, BindingContext = node };
            row.Children.Add(expander);
            row.Children.Add(content as View ?? (content as ViewCell)?.View ?? new Label { Text = node.Content?.ToString() });
            row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => ItemTapped?.Invoke(this, new ItemTappedEventArgs { Node = node })) });
            if (holding != null)
                row.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 2,
                    Command = new Command(() => holding?.Invoke(this, new ItemHoldingEventArgs { Node = node }))
                });
            var size = new QueryNodeSizeEventArgs { Node = node, Height = -1 };
            QueryNodeSize?.Invoke(this, size);
            if (size.Handled)
                row.HeightRequest = size.Height;

            var children = new StackLayout { Spacing = 0, Padding = new Thickness(Indentation, 0, 0, 0) };
            var view = new StackLayout { Spacing = 0, Children = { row, children } };
            var made = false;
            void Show(bool childrenChanged)
            {
                made &= !childrenChanged;
                expander.Text = node.IsExpanded ? "-" : "+";
                expander.IsVisible = node.HasChildNodes;
                children.IsVisible = node.IsExpanded;
                // Children's views are made when the node opens, and again after PopulateChildNodes.
                if (node.IsExpanded && !made)
                {
                    children.Children.Clear();
                    foreach (var child in node.ChildNodes)
                        children.Children.Add(NodeView(child));
                    made = true;
                }
            }
            node.Changed = Show;
            Show(false);
            return view;
        }
    }
}
