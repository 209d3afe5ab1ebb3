// Stand-in for Syncfusion.XForms.TabView (assembly Syncfusion.SfTabView.XForms): SfTabView holds its
// SfTabItem children; it shows a strip of tappable tab titles (the selected one in brackets) above or
// below the selected item's Content. Every item's Content stays in the view tree (hidden when not
// selected), so its names, bindings and resources work whichever tab is shown.
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public enum TabDisplayMode { Default, Text, Image, ImageWithText, NoHeader }
    public enum TabHeaderPosition { Top, Bottom }
    public enum TabWidthMode { Default, BasedOnText }
    public enum SelectionIndicatorPosition { Top, Bottom, Fill }

    public class SelectionIndicatorSettings : Element
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Default);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public SelectionIndicatorPosition Position { get; set; }
    }

    public class SfTabItem : Element
    {
        public static readonly BindableProperty TitleProperty = Create<string>(nameof(Title), null);
        public static readonly BindableProperty TitleFontColorProperty = Create(nameof(TitleFontColor), Color.Default);
        public static readonly BindableProperty TitleFontSizeProperty = Create(nameof(TitleFontSize), -1d);
        public static readonly BindableProperty ImageSourceProperty = Create<ImageSource>(nameof(ImageSource), null);
        public static readonly BindableProperty ContentProperty = Create<View>(nameof(Content), null);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TitleFontColor { get => (Color)GetValue(TitleFontColorProperty); set => SetValue(TitleFontColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double TitleFontSize { get => (double)GetValue(TitleFontSizeProperty); set => SetValue(TitleFontSizeProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        static BindableProperty Create<T>(string name, T defaultValue) =>
            BindableProperty.Create(name, typeof(T), typeof(SfTabItem), defaultValue, propertyChanged: (b, o, n) => ((b as Element).Parent as SfTabView)?.Build());
    }

    [ContentProperty(nameof(Items))]
    public class SfTabView : ContentView
    {
        public static readonly BindableProperty TabHeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(TabHeaderBackgroundColor), typeof(Color), typeof(SfTabView), Color.Default, propertyChanged: (b, o, n) => ((SfTabView)b).Build());

        readonly StackLayout header = new StackLayout { Orientation = StackOrientation.Horizontal };
        readonly StackLayout body = new StackLayout();
        SelectionIndicatorSettings indicator;
        TabHeaderPosition headerPosition;
        int selected;

        public SfTabView()
        {
            Items.CollectionChanged += (s, e) =>
            {
                foreach (var item in Items)
                    item.Parent = this;
                Build();
            };
            Content = new StackLayout { Children = { header, body } };
        }

        public ObservableCollection<SfTabItem> Items { get; } = new ObservableCollection<SfTabItem>();
        public Color TabHeaderBackgroundColor { get => (Color)GetValue(TabHeaderBackgroundColorProperty); set => SetValue(TabHeaderBackgroundColorProperty, value); }
        /// <summary>
        /// Never read: the strip always shows text titles, unlike Syncfusion, which shows images,
        /// text, both or no header as this mode says.
        /// </summary>
        public TabDisplayMode DisplayMode { get; set; }
        /// <summary>
        /// Stored only; tabs change just by tapping a title, unlike Syncfusion, which moves between
        /// tabs on a swipe across the content when this is true.
        /// </summary>
        public bool EnableSwiping { get; set; }
        public double TabHeight { get; set; }
        public TabWidthMode TabWidthMode { get; set; }
        public double VisibleHeaderCount { get; set; }

        public TabHeaderPosition TabHeaderPosition
        {
            get => headerPosition;
            set
            {
                headerPosition = value;
                var layout = (StackLayout)Content;
                layout.Children.Remove(header);
                layout.Children.Insert(value == TabHeaderPosition.Top ? 0 : 1, header);
            }
        }

        /// <summary>
        /// The indicator is never drawn in this stub (the selected title gets brackets instead),
        /// unlike Syncfusion, which paints a bar in this color at the chosen position.
        /// </summary>
        public SelectionIndicatorSettings SelectionIndicatorSettings
        {
            get => indicator;
            set
            {
                indicator = value;
                value.Parent = this;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items)
                SetInheritedBindingContext(item, BindingContext);
        }

        internal void Build()
        {
            header.BackgroundColor = TabHeaderBackgroundColor;
            header.Children.Clear();
            foreach (var wrapper in body.Children.OfType<ContentView>())
                wrapper.Content = null;
            body.Children.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                int index = i;
                var item = Items[i];
                var title = new Label { Text = i == selected ? $"[{item.Title}]" : item.Title, TextColor = item.TitleFontColor };
                if (item.TitleFontSize > 0)
                    title.FontSize = item.TitleFontSize;
                title.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Select(index)) });
                header.Children.Add(title);
                body.Children.Add(new ContentView { Content = item.Content, IsVisible = i == selected });
            }
        }

        void Select(int index)
        {
            selected = index;
            Build();
        }
    }
}
