// Stand-in for Syncfusion's SfBusyIndicator (Syncfusion.SfBusyIndicator.XForms): a running core
// ActivityIndicator and its Title while IsBusy; nothing shows once IsBusy is false.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes
    {
        CircularMaterial,
        MovieTimer,
        SingleCircle
    }

    public class SfBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), true,
            propertyChanged: (b, o, n) => ((SfBusyIndicator)b).Show());
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfBusyIndicator),
            propertyChanged: (b, o, n) => ((SfBusyIndicator)b).Show());
        /// <summary>
        /// AnimationType, ViewBoxHeight and ViewBoxWidth are stored but never read, so every choice
        /// shows the same core ActivityIndicator at its own size, whereas Syncfusion draws the
        /// chosen animation at the view-box size.
        /// </summary>
        public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(nameof(AnimationType), typeof(AnimationTypes), typeof(SfBusyIndicator), AnimationTypes.CircularMaterial);
        public static readonly BindableProperty ViewBoxHeightProperty = BindableProperty.Create(nameof(ViewBoxHeight), typeof(double), typeof(SfBusyIndicator), 0d);
        public static readonly BindableProperty ViewBoxWidthProperty = BindableProperty.Create(nameof(ViewBoxWidth), typeof(double), typeof(SfBusyIndicator), 0d);

        readonly ActivityIndicator spinner = new ActivityIndicator();
        readonly Label title = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public SfBusyIndicator()
        {
            Content = new StackLayout { Children = { spinner, title } };
            Show();
        }

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public AnimationTypes AnimationType { get => (AnimationTypes)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
        public double ViewBoxHeight { get => (double)GetValue(ViewBoxHeightProperty); set => SetValue(ViewBoxHeightProperty, value); }
        public double ViewBoxWidth { get => (double)GetValue(ViewBoxWidthProperty); set => SetValue(ViewBoxWidthProperty, value); }

        void Show()
        {
            spinner.IsRunning = IsBusy;
            title.Text = Title;
            title.IsVisible = !string.IsNullOrEmpty(Title);
            Content.IsVisible = IsBusy;
        }
    }
}
