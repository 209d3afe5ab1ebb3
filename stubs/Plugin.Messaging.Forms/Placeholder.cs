// Stand-in for Plugin.Messaging.Forms: only its namespace, which Contactenos.xaml declares and never uses.
namespace Plugin.Messaging.Forms
{
    static class Placeholder
    {
    }
}
