using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RTFVisualizador : PopupPage
    {
        public RTFVisualizador()

        {
            InitializeComponent();//propiedades de nuestra vista

            DisplayInfo Detalles_Dispositivo = DeviceDisplay.MainDisplayInfo;//detalles del dispositivo
            double mainDisplayAltura = Detalles_Dispositivo.Height / Detalles_Dispositivo.Density;//altura
            // Screen height is converted to device-independent units, scaled down to about 40% of it. For example,
            // 1920 units gives 768 and 2400 units gives 960.
            mainDisplayAltura = (mainDisplayAltura / 2.5);

            // Results above 900 are capped at a fixed 600. So a 2400 unit screen gets 600, not 960.
            if (mainDisplayAltura > 900.0) {//valor especifico de medio parcial
                RTF.HeightRequest = 600;
            } else {//valor normal que detecta la altura (media pantalla)
                RTF.HeightRequest = mainDisplayAltura;
            }

            //URL de WELRETRO EIP
            string server = Xamarin.Forms.Application.Current.Properties["Server"].ToString();
            // Each key must already be stored in the application properties. A missing key throws,
            // and a stored null fails on ToString.
            string dirServer = Xamarin.Forms.Application.Current.Properties["Directory"].ToString();
            string Id_CampoAd = Xamarin.Forms.Application.Current.Properties["IdCampo"].ToString();
            string idReferencia = Xamarin.Forms.Application.Current.Properties["idPadre"].ToString();
            string idRegistro = Xamarin.Forms.Application.Current.Properties["idTarea"].ToString();
            string tipoConnApp = Xamarin.Forms.Application.Current.Properties["TipoConexionApp"].ToString();
            string idModelo = Xamarin.Forms.Application.Current.Properties["idModelo"].ToString();
            string tipoObjeto = Xamarin.Forms.Application.Current.Properties["tipoObjeto"].ToString();
            string idGrupo = Xamarin.Forms.Application.Current.Properties["idGrupo"].ToString();
            string idUsuario = Xamarin.Forms.Application.Current.Properties["idUsuario"].ToString();

            //Pagina Editor Texto Enriquecido
            string urlRTF = tipoConnApp + server + "/" + dirServer + "/CamposAdicionales/wfrmFieldTextRichApp.aspx?IdCampoAdicional=" + Id_CampoAd + "&TipoCampoAdicional=" + tipoObjeto + "&IdReferencia=" + idReferencia + "&IdRegistro=" + idRegistro + "&IdModelo=" + idModelo + "&Modal=1&TipoOperacion=3&APLIC=1&IdUsuario=" + idUsuario + "&IdGrupo=" + idGrupo;

            // Setting the source fires Navigating, which shows the busy indicator. The view itself
            // starts hidden in the markup.
            WebView1.Source = urlRTF; //cargar la url
        }

        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // This also runs for links followed inside the page, so the editor hides again on
            // every navigation.
            ActIndicador.IsVisible = true;//mostrar el indicador de actividad durante tiempo cargue
            WebView1.IsVisible = false; // ocultar mientras se cargue la página
        }

        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            // This runs whether the navigation succeeded or failed, so the indicator never stays
            // up after a load ends.
            ActIndicador.IsVisible = false;//ocultar indicador de actividad
            WebView1.IsVisible = true; //ver vista web
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            //cerrar visualizar
            CloseAllPopup();
        }

        /// <summary>
        /// This is async void, so a failure while popping is not reported back to the tap handler.
        /// </summary>
        private async void CloseAllPopup()
        {
            // This closes every open popup, not only this one, with animation.
            await PopupNavigation.Instance.PopAllAsync(true);
        }
    }
}
