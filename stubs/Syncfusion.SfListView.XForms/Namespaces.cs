// Stand-in for namespaces that the app imports with the list view but uses nothing from.
namespace Syncfusion.XForms.ListView
{
    internal static class Placeholder { }
}

namespace Syncfusion.SfListView.XForms
{
    internal static class Placeholder { }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    internal static class Placeholder { }
}
