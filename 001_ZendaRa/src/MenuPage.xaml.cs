/*
 * Runs the app's master-detail menu. Taps on the master page's list either swap the detail page
 * for a new instance of the tapped item's target type, or, for the item titled "Cerrar Sesión",
 * post a logout request to a web service. The logout only goes ahead when the "SesionActiva"
 * preference is true, and that flag is cleared only after the service returns a non-blank reply. A
 * shake animation and a button handler that opens or closes the drawer complete the page.
 */
using ZendaRa.Conexiones;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : MasterDetailPage
    {
        /// <summary>
        /// Returns null when the key is not in the application resources, because TryGetValue
        /// leaves the out value at its default.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            object result;
            Application.Current.Resources.TryGetValue(keyName, out result);
            return result;
        }

        MasterPage masterPage;
        DataTemplate templateView;
        SfListView listView;
        public MenuPage()
        {
            // The master page is built here so that its ListView already exists when the tap
            // handler is attached below.
            masterPage = new MasterPage();
            InitializeComponent();
            Master = masterPage;
            Detail = new NavigationPage(new HomePage());
            // on full-screen width page cannot be swiped. so change the master behavior to popover
            MasterBehavior = MasterBehavior.Popover;
            // Attach event handler for item select when an item is being selected in Sidebar, the page will be navigated based on the selection.
            masterPage.ListView.ItemTapped += ListView_ItemTapped;
            NavigationPage.SetHasNavigationBar(this, true);
        }

        // Event handler for item selected action
        private async void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // If ItemData is not a MenuItemsViewModel, item is null: the title check is then false
            // and the null check in the else branch ignores the tap.
            var item = (e.ItemData as MenuItemsViewModel);

            if (Equals(item?.Title, "Cerrar Sesión"))
            {
                if (!Preferences.Get("SesionActiva", false))
                {
                    //En el Caso de que ninguna sesion este activada
                    IsPresented = false;
                    MensajeNotificacion mensajeNotificacion = new MensajeNotificacion("W", "No ha iniciado sesión");
                    await Navigation.PushPopupAsync(mensajeNotificacion);
                }
                else
                {
                    // Passing true makes a successful logout show a popup and push a fresh
                    // MenuPage modally; TargetType is only used when false is passed.
                    Cerrar_Sesion(true, item.TargetType);
                }
            }
            else
            {
                if (item != null)
                {
                    // TargetType must be a Page type with a public parameterless constructor;
                    // otherwise Activator or the cast throws, and nothing in this method catches
                    // it.
                    Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                    masterPage.ListView.SelectedItem = null;
                    IsPresented = false;
                }
            }
        }

        /// <summary>
        /// Because this method is async void, callers do not await it, so any failure from the
        /// service call or navigation has to be handled by the catch below.
        /// </summary>
        private async void Cerrar_Sesion(bool MostrarMensaje, Type TargetType)
        {
            try
            {
                string url = "/wswelretro/wswelretro.asmx/CerrarSession";
                var Informacion = new FormUrlEncodedContent(new[]{
                                     new KeyValuePair<string,string>("v_l_Aplicacion", "1")});
                ConexionWebService conexionWebService = new ConexionWebService();
                string datos = await conexionWebService.ObtieneDatos(url, Informacion, "Cerrar sesión");
                // A blank or whitespace reply counts as a failed logout: the drawer closes, no
                // message is shown, and SesionActiva stays true.
                if (String.IsNullOrWhiteSpace(datos))
                {
                    IsPresented = false;
                }
                else
                {
                    if (MostrarMensaje)
                    {
                        MensajeNotificacion mensajeNotificacion1 = new MensajeNotificacion("S", "Sesión finalizada exitosamente.");
                        await Navigation.PushPopupAsync(mensajeNotificacion1);
                        await Navigation.PushModalAsync(new MenuPage());
                    }
                    else
                    {
                        Detail = new NavigationPage((Page)Activator.CreateInstance(TargetType));
                        masterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                    }
                    //Se guarda la bandera para que si se está en una sesión activa
                    Preferences.Set("SesionActiva", false);
                }
            }
            catch (Exception)
            {
                // If a popup or modal push on the success path throws, control lands here before
                // the flag is reset, so SesionActiva stays true.
                IsPresented = false;
                MensajeNotificacion mensajeNotificacion = new MensajeNotificacion("E", "No fue posible cerrar la sesión. Intente nuevamente.");
                await Navigation.PushPopupAsync(mensajeNotificacion);
            }
        }

        private async void ShakeShakeShake()
        {
            // Six moves of 50 ms each (about 300 ms in total) swing the page 15, 10 and then 5
            // units to each side. The final assignment snaps it back to 0.
            uint timeout = 50;

            await this.TranslateTo(-15, 0, timeout);
            await this.TranslateTo(15, 0, timeout);
            await this.TranslateTo(-10, 0, timeout);
            await this.TranslateTo(10, 0, timeout);
            await this.TranslateTo(-5, 0, timeout);
            await this.TranslateTo(5, 0, timeout);

            this.TranslationX = 0;
        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            // Toggles the drawer, so one button both opens and closes it.
            if (IsPresented)
            {
                IsPresented = false;
            }
            else
            {
                IsPresented = true;
            }
        }
    }
}
