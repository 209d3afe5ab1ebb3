/*
 * Resource dictionary for the light theme, with entries loaded from its compiled XAML by the
 * constructor.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.ThemeResources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightThemeXam : ResourceDictionary
    {
        public LightThemeXam()
        {
            InitializeComponent();
        }
    }
}
