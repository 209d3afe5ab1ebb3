// Stand-in for a busy-indicator namespace that the app imports but uses nothing from.
namespace Syncfusion.XForms.BusyIndicator
{
    internal static class Placeholder { }
}
