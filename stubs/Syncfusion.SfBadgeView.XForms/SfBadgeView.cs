// Stand-in for Syncfusion's SfBadgeView (Syncfusion.SfBadgeView.XForms): shows BadgeText as a small label with
// the font of its BadgeSettings.
using Xamarin.Forms;

namespace Syncfusion.XForms.BadgeView
{
    public enum BadgeType
    {
        Light
    }

    public enum BadgePosition
    {
        TopLeft
    }

    public class BadgeSetting
    {
        public BadgeType BadgeType { get; set; }
        public BadgePosition BadgePosition { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public double FontSize { get; set; } = -1;
    }

    public class SfBadgeView : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(SfBadgeView),
            propertyChanged: (b, o, n) => ((SfBadgeView)b).Show());
        public static readonly BindableProperty BadgeSettingsProperty = BindableProperty.Create(nameof(BadgeSettings), typeof(BadgeSetting), typeof(SfBadgeView),
            propertyChanged: (b, o, n) => ((SfBadgeView)b).Show());

        readonly Label badge = new Label();

        public SfBadgeView()
        {
            // Content holds only the badge label, so setting Content replaces it, whereas
            // Syncfusion's SfBadgeView draws BadgeText over its Content at BadgePosition.
            Content = badge;
        }

        public string BadgeText { get => (string)GetValue(BadgeTextProperty); set => SetValue(BadgeTextProperty, value); }
        public BadgeSetting BadgeSettings { get => (BadgeSetting)GetValue(BadgeSettingsProperty); set => SetValue(BadgeSettingsProperty, value); }

        void Show()
        {
            badge.Text = BadgeText;
            badge.FontSize = BadgeSettings?.FontSize ?? -1;
            badge.FontAttributes = BadgeSettings?.FontAttributes ?? FontAttributes.None;
        }
    }
}
