// Stand-in for Syncfusion.SfPopupLayout.XForms: namespaces that the app imports (C# and XAML) but uses nothing from.
namespace Syncfusion.XForms.PopupLayout
{
    internal static class Placeholder { }
}

namespace Syncfusion.XForms.Popup
{
    internal static class Placeholder { }
}
