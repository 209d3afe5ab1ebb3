/*
 * Builds the side menu of a master-detail layout: the constructor fills an observable list of
 * entries, each pairing a title and icon with a page type, and binds it to the Syncfusion list
 * view declared in XAML, which is then exposed through a read-only property.
 */
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        ObservableCollection<MenuItemsViewModel> items;

        public MasterPage()
        {
            // Must run first, because it creates listView, which is used below.
            InitializeComponent();
            items = new ObservableCollection<MenuItemsViewModel>();
            items.Add(new MenuItemsViewModel { Title = "Inicio", IconSource = "home.png", Foreground = "White", TargetType = typeof(HomePage) });
            items.Add(new MenuItemsViewModel { Title = "Configuración", IconSource = "config.png", Foreground = "White", TargetType = typeof(ConfiguraciónTabs) });
            items.Add(new MenuItemsViewModel { Title = "Acerca de", IconSource = "acercade.png", Foreground = "White", TargetType = typeof(Controllers.AcercaDe) });
            items.Add(new MenuItemsViewModel { Title = "Ayuda", IconSource = "tutorial.png", Foreground = "White", TargetType = typeof(Tutorial) });
            items.Add(new MenuItemsViewModel { Title = "Contáctenos", IconSource = "contactenosmp.png", Foreground = "White", TargetType = typeof(Contactenos) });
            // Logout carries a null TargetType, so it names no page to open.
            items.Add(new MenuItemsViewModel { Title = "Cerrar Sesión", IconSource = "logoff.png", Foreground = "White", TargetType = null });
            // Entries added to items later would still appear, since the collection is observable.
            listView.ItemsSource = items;
        }

        public Syncfusion.ListView.XForms.SfListView ListView { get { return listView; } }
    }
}
