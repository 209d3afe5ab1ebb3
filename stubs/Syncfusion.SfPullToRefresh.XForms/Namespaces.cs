// Stand-in for Syncfusion.SfPullToRefresh.XForms: namespaces that the app imports (C# and XAML) but uses nothing from.
namespace Syncfusion.SfPullToRefresh.XForms
{
    internal static class Placeholder { }
}

namespace Syncfusion.XForms.PullToRefresh
{
    internal static class Placeholder { }
}
