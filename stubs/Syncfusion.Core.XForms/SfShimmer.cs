// Stand-in for Syncfusion's SfShimmer (Syncfusion.Core.XForms): shows CustomView (the loading skeleton) while
// IsActive, and Content once it is not.
using Xamarin.Forms;

namespace Syncfusion.XForms.Shimmer
{
    public class SfShimmer : ContentView
    {
        public static new readonly BindableProperty ContentProperty = Create(nameof(Content));
        public static readonly BindableProperty CustomViewProperty = Create(nameof(CustomView));
        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(SfShimmer), true,
            propertyChanged: (b, o, n) => ((SfShimmer)b).Show());

        static BindableProperty Create(string name) =>
            BindableProperty.Create(name, typeof(View), typeof(SfShimmer), propertyChanged: (b, o, n) => ((SfShimmer)b).Show());

        // Both views stay in the tree, so that bindings and resources reach the hidden one too.
        readonly StackLayout views = new StackLayout { Spacing = 0 };

        public SfShimmer()
        {
            base.Content = views;
        }

        public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public View CustomView { get => (View)GetValue(CustomViewProperty); set => SetValue(CustomViewProperty, value); }
        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }

        void Show()
        {
            views.Children.Clear();
            foreach (var view in new[] { CustomView, Content })
                if (view != null)
                    views.Children.Add(view);
            if (CustomView != null)
                CustomView.IsVisible = IsActive;
            if (Content != null)
                Content.IsVisible = !IsActive;
        }
    }
}
