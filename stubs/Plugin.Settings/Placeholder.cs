// Stand-in for Xam.Plugins.Settings: only its namespace, which two app files import and never use.
namespace Plugin.Settings
{
    static class Placeholder
    {
    }
}
