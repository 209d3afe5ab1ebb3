/*
 * Resource dictionary whose constructor loads the resources declared in its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.ThemeResources
{
    public partial class BlueTheme : ResourceDictionary
    {
        public BlueTheme()
        {
            InitializeComponent();
        }
    }
}
