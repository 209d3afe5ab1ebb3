// Stand-in for namespaces of Syncfusion.Core.XForms that the app imports but uses nothing from.
namespace Syncfusion.XForms.Themes
{
    internal static class Placeholder { }
}

namespace Syncfusion.XForms.Controls
{
    internal static class Placeholder { }
}
