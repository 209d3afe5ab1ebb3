/*
 * Popup page that lists a responsable's contact entries from a static collection, with the list
 * width set from the screen width. Tapping an entry of type "correo" opens the mail composer and
 * "tel" starts a phone call; if the device can't do either, a warning popup is pushed instead. A
 * button opens the responsable's detail tabs as a modal page, and closing pops every popup on the
 * stack.
 */
using IconApp;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Messaging;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using System;
using ZendaRa.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Syncfusion.XForms.Buttons;

namespace ZendaRa.PopUps
{
    public partial class ResponsableInfoContacto : PopupPage
    {
        public Label LblTitle { get { return lblTitle; } }
        public Label LblRol { get { return lblRol; } }
        public CircleImage XfImage { get { return xfImage; } }
        

        /// <summary>
        /// Closes this popup and any popup stacked under it, since PopAllAsync empties the whole
        /// popup stack.
        /// </summary>
        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private async void CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
        async void Contacto_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var current = e.ItemData as ResponsablesInfoContactoViewModel;
            // object.Equals compares the strings by value and is case-sensitive, so any other
            // TipoContacto value makes the tap do nothing.
            if ( object.Equals(current.TipoContacto, "correo")){

                // The subject joins the three fields with no separator between them.
                string asunto = current.Objeto + current.NombreObjeto + current.Cumplimiento;
                string cuerpo = "\nEnviado desde ZendaRa";
                var email = CrossMessaging.Current.EmailMessenger;
                if (email.CanSendEmail)
                {
                    // Encabezado serves as the recipient address here.
                    email.SendEmail(current.Encabezado, asunto, cuerpo);
                }
                else {
                    MensajeNotificacion popup = new MensajeNotificacion("W", "No es posible enviar correos desde su dispositivo.");
                    await Navigation.PushPopupAsync(popup);
                }

            }
            else if (object.Equals(current.TipoContacto, "tel"))
            {
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                if (phoneDialer.CanMakePhoneCall)
                {
                    // For phone entries, the same Encabezado field holds the number to dial.
                    phoneDialer.MakePhoneCall(current.Encabezado);
                }
                else {
                    MensajeNotificacion popup = new MensajeNotificacion("W", "No es posible realizar llamadas desde su dispositivo.");
                    await Navigation.PushPopupAsync(popup);
                }
            }
        }

        /* Esta función abre una nueva página modal que contiene la ficha de un responsable. 
         * El ID RESPONSABLE (idResponsable) QUEMADO.*/
        private async void btnPanelResponsable_Clicked(object sender, EventArgs e)
        {
            InfoNavegacion info = new InfoNavegacion
            {
                IdModelo = "3",
                UsuarioFicha = "usuario.demo",
                IdModeloSeleccionado = "3",
                IdResponsable = "12",
                IdReferencia2 = "0",
                Administrador = "1",
                IdGrupo = Preferences.Get("idGrupo", null),
                IdUsuario = Preferences.Get("idUsuario", null)
            };

            await Navigation.PushModalAsync(new NavigationPage(new Controllers.ResponsablesFichaTabs(info)));
        }

        public ResponsableInfoContacto()
        {
            InitializeComponent();
            
            // The items come from a static collection, so every instance of this popup shows the
            // same contacts.
            listaContactos.ItemsSource = Controllers.Responsables.InfoContacto;
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            var ancho = mainDisplayInfo.Width;
            // One third of the screen width, capped at 320. For example, 1080 / 2.9 ≈ 372.4
            // becomes 320, while 720 / 2.9 ≈ 248.3 is kept.
            ancho = (ancho / 2.9);
            if( ancho > 320 ) {
                listaContactos.WidthRequest = 320;
            }
            else
            {
                listaContactos.WidthRequest = ancho;
            }
        }
    }
}
