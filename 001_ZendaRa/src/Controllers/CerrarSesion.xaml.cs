/*
 * Logs the user out as soon as this page is built: the constructor calls VerificarSesion, which
 * reads the stored "SesionActiva" flag and either shows a "not logged in" popup or calls Conexion.
 * Conexion posts to the logout web service, then sets the flag to "FALSE", saves it and opens
 * MenuPage modally; any exception along that path shows a retry popup instead.
 */
using ZendaRa.Conexiones;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CerrarSesion : ContentPage
    {
        private async void VerificarSesion()
        {
            // Only the exact string "FALSE" counts as logged out; any other stored value goes on
            // to the web service call.
            if (Application.Current.Properties["SesionActiva"].ToString() == "FALSE")
            {
                await PopupNavigation.PushAsync(new AlertPage { LblTitle = { Text = "Cierre de Sesión"}, LblText = { Text = "No ha iniciado sesión"}}, true);
            }
            else
            {
                Conexion();
            }
        }
        private async void Conexion() {
            try 
            {
                //Armamos y consumimos el servicio:
                var WsSync = "/wswelretro/wswelretro.asmx/CerrarSession";
                var PostData = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("v_l_Aplicacion", "1")
                    });
                ZendaRa.Conexiones.ConexionWebService conexionWebService = new ConexionWebService();
                await conexionWebService.ObtieneDatos(WsSync, PostData, "Cerrar sesión");
                // The flag is cleared only after ObtieneDatos finishes without throwing, so a
                // failed call leaves the session marked active.
                Application.Current.Properties["SesionActiva"] = "FALSE";
                await Application.Current.SavePropertiesAsync();
                await this.Navigation.PushModalAsync(new MenuPage());
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.PushAsync(new AlertPage { LblTitle = { Text = "Cierre de Sesión" }, LblText = { Text = "No fue posible cerrar la sesión. Intente nuevamente" } }, true);
                });
            }
        }
        public CerrarSesion()
        {
            InitializeComponent();
            VerificarSesion(); 
        }
    }
}
