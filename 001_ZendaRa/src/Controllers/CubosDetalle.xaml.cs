/*
 * Shows the page at the URL given in the navigation info inside a WebView, with back and forward
 * buttons for its history. While a page loads, an activity indicator replaces the control bar. One
 * button opens a popup built from the public fields, and a toolbar item sends a "Conexion" message
 * before closing the modal page.
 */
using ZendaRa.Controllers;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
    public partial class CubosDetalle : ContentPage
    {
        /// <summary>
        /// These fields are only read when btnModelos_Clicked builds the popup, so values set after
        /// construction still reach it.
        /// </summary>
        public string IdModelo;
        public string TipoObjeto;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string URL;

        public CubosDetalle(InfoNavegacion info)
        {
            InitializeComponent();
            var url = info.URL;
            WebView1.Source = url;
        }

        private async void btnModelos_Clicked(object sender, System.EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador), true);
        }

        void OnBackButtonClicked(object sender, System.EventArgs e)
        {
            // Guarded so a tap at the start of the history does nothing.
            if (WebView1.CanGoBack)
            {
                WebView1.GoBack();
            }
        }

        void OnForwardButtonClicked(object sender, System.EventArgs e)
        {
            if (WebView1.CanGoForward)
            {
                WebView1.GoForward();
            }
        }

        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The controls stay hidden until webviewNavigated shows them again.
            ActIndicador.IsVisible = true;
            controles.IsVisible = false;
        }

        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            ActIndicador.IsVisible = false;
            controles.IsVisible = true;
        }

        async void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            // Send runs its subscribers before the pop starts, while this page is still on the
            // modal stack.
            MessagingCenter.Send(this, "Conexion");

            await Navigation.PopModalAsync();
        }

        private void btnSeleccionar_Clicked(object sender, System.EventArgs e)
        {

        }

        private void btnCompartir_Clicked(object sender, System.EventArgs e)
        {

        }
    }
}
