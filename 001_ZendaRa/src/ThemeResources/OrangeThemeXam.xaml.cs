/*
 * Resource dictionary for the orange theme, with entries loaded from its compiled XAML by the
 * constructor.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.ThemeResources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrangeThemeXam : ResourceDictionary
    {
        public OrangeThemeXam()
        {
            InitializeComponent();
        }
    }
}
