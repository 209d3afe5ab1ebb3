/*
 * Resource dictionary whose constructor pulls in the entries declared in its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.ThemeResources
{
    public partial class DarkThemeXam : ResourceDictionary
    {
        public DarkThemeXam()
        {
            InitializeComponent();
        }
    }
}
