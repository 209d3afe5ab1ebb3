/*
 * Shows a server-hosted rich text editor for an additional field inside a WebView. The constructor
 * picks the server address from stored preferences, builds the page query from the navigation info
 * and the stored user id, and loads it. While a page loads, the navigation handlers hide the
 * WebView and show a loading indicator. A toolbar action sends a "Conexion" message and then
 * closes the modal, and a button opens a model-objects popup built from the values saved in the
 * constructor.
 */
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CamposAdicionalesRTF : ContentPage
    {
        /// <summary>
        /// Kept as fields so btnModelos_Clicked can pass them to the popup after construction.
        /// </summary>
        public string IdModelo, TipoObjeto, IdModeloSeleccionado, Administrador, IdGrupo, IdUsuario;

        public CamposAdicionalesRTF(InfoNavegacion info)
        {
            InitializeComponent();
            bool conexionPrueba = Preferences.Get("ConexionPrueba", false);
            string IpServer = null, directorio = null;
            // With the test-connection flag set, "Server2" and "Directory2" are used; otherwise
            // the "TipoConexionApp" prefix is joined to "Server".
            if (Equals(conexionPrueba, true))
            {
                IpServer = Preferences.Get("Server2", null);
                directorio = Preferences.Get("Directory2", null);
            }
            else
            {
                IpServer = Preferences.Get("TipoConexionApp", null) + Preferences.Get("Server", null);
                directorio = Preferences.Get("Directory", null);
            }

            string idReg = info.IdRegistro, idRef = info.IdReferencia, idRef2 = info.IdReferencia2;

            IdModelo = info.IdModelo;
            TipoObjeto = info.TipoObjeto;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
            IdUsuario = Preferences.Get("idUsuario", null);

            // For type "20" the two references are swapped, so IdReferencia2 fills the
            // IdReferencia parameter and IdReferencia fills IdRegistro.
            if (Equals(TipoObjeto, "20"))
            {
                idRef = info.IdReferencia2;
                idRef2 = info.IdReferencia;
            }

            // Values are joined without URL encoding, and a missing preference becomes an empty
            // segment.
            string Url = IpServer + "/" + directorio + "/CamposAdicionales/wfrmFieldTextRichApp.aspx?" +
                "IdCampoAdicional=" + idReg + "&TipoCampoAdicional=" + TipoObjeto + "&IdReferencia=" + idRef + "&IdRegistro=" + idRef2 + "&" +
                "IdModelo=" + IdModelo + "&Modal=1&TipoOperacion=3&" +
                "APLIC=1" + "&IdUsuario=" + IdUsuario + "&IdGrupo=" + IdGrupo;

            WebView1.Source = Url;
        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            ActIndicador.IsVisible = true;
            WebView1.IsVisible = false;
        }

        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            ActIndicador.IsVisible = false;
            WebView1.IsVisible = true;
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, "Conexion");
            await Navigation.PopModalAsync();
        }

        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            var ModalObjetosModelo = new PopUps.ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador);
            await Navigation.PushPopupAsync(ModalObjetosModelo);
        }
    }
}
