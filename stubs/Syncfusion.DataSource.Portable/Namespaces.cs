// Stand-in for namespaces of Syncfusion.DataSource.Portable that the app imports but uses nothing from.
namespace Syncfusion.DataSource.Extensions
{
    internal static class Placeholder { }
}

namespace Syncfusion.Data
{
    internal static class Placeholder { }
}

namespace Syncfusion.Data.Extensions
{
    internal static class Placeholder { }
}
