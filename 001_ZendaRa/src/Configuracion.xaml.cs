/*
 * Shows a settings page that loads the saved user name, password, server, directory, subject and
 * connection scheme into its entries when built, and saves the scheme preference whenever the
 * two-item combo box changes. A QR popup can refill the server, directory and scheme. A checkbox
 * sets the CambiarClave flag, and ArboldeOrganizaciones swaps the app's main page for an
 * organization tree.
 */
#pragma warning disable RCS1036 // Remove unnecessary blank line.

using IconApp;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZendaRa
{
    public partial class Configuracion : ContentPage
    {
        public string TipoConexion;

        public bool CambiarClave;



        public Entry usuario => User;
        public Entry password => Password;
        public Entry server => Server;
        public Entry directory => Directory;
        public Entry subject => Subject;


        private async void btnCodigoQR_Clicked(object sender, EventArgs e)
        {
            // The popup starts from the page's current scheme, server and directory.
            var codigoQR = new PopUps.CodigoQR(TipoConexion, server.Text, directory.Text);

            await Navigation.PushPopupAsync(codigoQR, true);
            // The handler reads the popup's labels only when its accept button is pressed.
            codigoQR.BtnAceptar.Clicked += async (s, a) =>
            {
                if(object.Equals(codigoQR.lblTipoconexion.Text, "https://"))
                {
                    comboBox.SelectedIndex = 0;
                }
                else
                {
                    comboBox.SelectedIndex = 1;
                }
                Preferences.Set("TipoConexionApp", TipoConexion);
                Server.Text = codigoQR.lblServer.Text;
                Directory.Text = codigoQR.lblDirectory.Text;

            }; 
        }

        private void comboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (comboBox.SelectedIndex == 0)
            {
                TipoConexion = "https://";
            }
            else
            {
                TipoConexion = "http://";
            }
            Preferences.Set("TipoConexionApp", TipoConexion);
        }

        public Configuracion()
        {
            
            InitializeComponent();

            User.Text = Preferences.Get("UserName", null);
            // Result blocks the constructor until secure storage returns the password.
            Password.Text = SecureStorage.GetAsync("Password").Result;
            Server.Text = Preferences.Get("Server", null);
            Directory.Text = Preferences.Get("Directory", null);
            Subject.Text = Preferences.Get("Subject", null);
            TipoConexion = Preferences.Get("TipoConexionApp", "http://");

            if (object.Equals(TipoConexion, "https://"))
            {
                comboBox.SelectedIndex = 0;
            }
            else
            {
                comboBox.SelectedIndex = 1;
            }
        }

        public void ArboldeOrganizaciones()
        {
            
            // This replaces the main page instead of pushing a page, so the current navigation
            // stack is dropped.
            Application.Current.MainPage = new MenuPage
            {
                Detail = new NavigationPage(new Controllers.OrganizacionesArbolSync())
            };
        }




        private void chkCambioClave_StateChanged(object sender, StateChangedEventArgs e)
        {
            // A null IsChecked leaves CambiarClave unchanged.
            if (e.IsChecked != null)
                if ((bool)e.IsChecked)
                    CambiarClave = true;
            if (e.IsChecked != null)
                if (!(bool)e.IsChecked)
                    CambiarClave = false;
        }
    }
}
