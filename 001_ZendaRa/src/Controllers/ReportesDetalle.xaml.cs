/*
 * Shows a report web page in a WebView inside a modal page, taking the address and four
 * identifiers from an InfoNavegacion object in the constructor. While a page loads, a busy
 * indicator replaces the WebView, and the back and forward buttons move through the WebView's
 * history. The models button opens an ObjetosModelo popup with the stored identifiers, and the
 * toolbar item broadcasts "Conexion" before closing the modal.
 */
using System;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportesDetalle
    {
        /// <summary>
        /// Copied from InfoNavegacion in the constructor and passed unchanged to the ObjetosModelo
        /// popup.
        /// </summary>
        public string IdModelo;
        public string TipoObjeto;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string URL;

        public ReportesDetalle(InfoNavegacion info)
        {
            InitializeComponent();

            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            
            string URLReporte = info.URL;
            // The string converts implicitly to a URL source, and loading it raises
            // webviewNavigating and then webviewNavigated.
            WebView1.Source = URLReporte;
        }

        async void btnModelos_Clicked(System.Object sender, System.EventArgs e)
        {
            // The second argument, true, animates the popup.
            await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado,TipoObjeto, Administrador), true);
        }

        void OnBackButtonClicked(object sender, EventArgs e)
        {
            // The check skips the call when the history has nothing to go back to.
            if (WebView1.CanGoBack)
            {
                WebView1.GoBack();
            }
        }

        void OnForwardButtonClicked(object sender, EventArgs e)
        {
            if (WebView1.CanGoForward)
            {
                WebView1.GoForward();
            }
        }

        void webviewNavigating (object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            // The WebView stays hidden until webviewNavigated shows it again.
            ActIndicador.IsVisible = true;
            WebView1.IsVisible = false;
        }

        void webviewNavigated (object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            ActIndicador.IsVisible = false;
            WebView1.IsVisible = true;
        }

        async void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            // The message carries no payload, and this page is the sender.
            MessagingCenter.Send(this, "Conexion");
            await Navigation.PopModalAsync();
        }

    }
}
