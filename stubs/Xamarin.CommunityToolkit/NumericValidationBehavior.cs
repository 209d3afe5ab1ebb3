// Stand-in for Xamarin.CommunityToolkit's NumericValidationBehavior (xmlns
// http://xamarin.com/schemas/2020/toolkit): an Entry's text is valid when it is a number in the
// current culture; an invalid Entry gets InvalidStyle, a valid one its own style back.
// The other namespaces are imported by the app and hold nothing it uses.
using System.Globalization;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty InvalidStyleProperty =
            BindableProperty.Create(nameof(InvalidStyle), typeof(Style), typeof(NumericValidationBehavior));
        static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(NumericValidationBehavior), true);
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        Entry entry;
        Style validStyle;

        public Style InvalidStyle
        {
            get => (Style)GetValue(InvalidStyleProperty);
            set => SetValue(InvalidStyleProperty, value);
        }

        public bool IsValid => (bool)GetValue(IsValidProperty);

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            entry = bindable;
            validStyle = bindable.Style;
            bindable.TextChanged += OnTextChanged;
            Validate(true);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            entry = null;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e) => Validate(false);

        void Validate(bool attaching)
        {
            // Only parsing as a number is checked; unlike the toolkit's behavior, there are no
            // MinimumValue, MaximumValue or MaximumDecimalPlaces limits.
            var valid = double.TryParse(entry.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out _);
            if (valid == IsValid && !attaching)
                return;
            SetValue(IsValidPropertyKey, valid);
            // A valid Entry gets back the style it had when attached, where the toolkit applies
            // its own ValidStyle property instead.
            entry.Style = valid ? validStyle : InvalidStyle ?? validStyle;
        }
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    static class Placeholder
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    static class Placeholder
    {
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    static class Placeholder
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    static class Placeholder
    {
    }
}
