/*
 * Hosts the connection, parameters and themes settings pages as tabs, and handles saving the
 * connection data and signing in. The save handler checks that every field on the connection tab
 * is filled, stores the values in Preferences and SecureStorage, then posts the user and password
 * to the LoginApp web method. Depending on the reply, it opens a password-change popup, shows a
 * license or error message, or marks the session as configured. After a successful sign-in, the
 * main page becomes either the responsible's panel, through MostrarFichaResponsable, or the
 * organization tree. The stored preference values are read again later to build the navigation
 * data.
 */
using ZendaRa.Conexiones;
using ZendaRa.Controllers;
using ZendaRa.Model;
using ZendaRa.PopUps;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguraciónTabs : TabbedPage
    {
        /// <summary>
        /// Builds the three tabs. Only the connection tab is a field, because the save handler
        /// reads its controls; the other two are local.
        /// </summary>
        public ConfiguraciónTabs()
        {
            InitializeComponent();
            // config is already created here, because field initializers run before the
            // constructor body.
            config.IconImageSource = "wifi";
            config.Title = "Datos de Conexión";

            ConfiguracionParametros configParam = new ConfiguracionParametros();
            configParam.IconImageSource = "config";
            configParam.Title = "Parámetros";


            ConfiguracionTemas configTemas = new ConfiguracionTemas();
            configTemas.IconImageSource = "theme";
            configTemas.Title = "Temas";

            // The order of the Add calls sets the tab order: connection, parameters, themes.
            this.Children.Add(config);
            this.Children.Add(configParam);
            this.Children.Add(configTemas);
        }

        /// <summary>
        /// The connection page whose inputs (usuario, password, server, directory, subject,
        /// TipoConexion, CambiarClave) the save handler reads.
        /// </summary>
        private Configuracion config = new Configuracion();
        string usuario;

        async void btnGuardar_Clicked(System.Object sender, System.EventArgs e)
        {
            // A blank or whitespace-only value in any text box, or no connection type chosen,
            // stops the save with a warning, and nothing is stored.
            if (string.IsNullOrWhiteSpace(config.usuario.Text) ||
                string.IsNullOrWhiteSpace(config.password.Text) ||
                string.IsNullOrWhiteSpace(config.server.Text) ||
                string.IsNullOrWhiteSpace(config.directory.Text) ||
                string.IsNullOrWhiteSpace(config.subject.Text) ||
                string.IsNullOrWhiteSpace(config.TipoConexion) )
            {
                MensajeNotificacion mensaje = new MensajeNotificacion("W", "Aún no ha establecido todos los datos de conexión.");
                await Navigation.PushPopupAsync(mensaje);
            }
            else
            {
                MensajeNotificacion mensaje = new MensajeNotificacion("N", "Verificando los datos.");
                await Navigation.PushPopupAsync(mensaje);

                // The values are saved before the server checks them, so they stay stored even if
                // the login is rejected or fails.
                Preferences.Set("UserName", config.usuario.Text.Trim());
                // Only the password goes to SecureStorage; the other values are plain Preferences.
                await SecureStorage.SetAsync("Password", config.password.Text.Trim());
                Preferences.Set("TipoConexionApp", config.TipoConexion);
                Preferences.Set("Server", config.server.Text.Trim());
                Preferences.Set("Directory", config.directory.Text.Trim());
                Preferences.Set("Subject", config.subject.Text.Trim());
                // Saving real connection data sets test mode off, so MostrarFichaResponsable then
                // takes the user from UserName rather than User2.
                Preferences.Set("ConexionPrueba", false);

                try
                {
                    // The form post sends the user and password as typed; only the stored copies
                    // are trimmed.
                    var postData = new List<KeyValuePair<string, string>>();
                    postData.Add(new KeyValuePair<string, string>("V_s_Usuario", config.usuario.Text));
                    postData.Add(new KeyValuePair<string, string>("V_s_Password", config.password.Text));
                    postData.Add(new KeyValuePair<string, string>("v_l_Aplicacion", "1"));
                    var content = new FormUrlEncodedContent(postData);
                    string url = "/wswelretro/wswelretro.asmx/LoginApp";
                    ConexionWebService conexion = new ConexionWebService();
                    string res = await conexion.ObtieneDatos(url, content, "Configuración");

                    // An empty reply, or one whose text contains the task-cancellation exception
                    // name, ends the flow silently after the "Verificando" popup.
                    if (!string.IsNullOrWhiteSpace(res) && !(res.Contains("System.Threading.Tasks.TaskCanceledException")))
                    {
                        SeguridadDatos info = JsonConvert.DeserializeObject<SeguridadDatos>(res);
                        // An empty Error in the reply means the credentials were accepted.
                        if (string.IsNullOrWhiteSpace(info.data.Error))
                        {

                            // When a password change is requested, the session preferences below
                            // are not written here; the popup receives the ids it needs, and it
                            // cannot be dismissed by tapping outside.
                            if (config.CambiarClave == true)
                            {
                                CambiarClave cambiarContraseña = new CambiarClave(info.data.IdUsuario, info.data.IdGrupo, config.usuario.Text.Trim(), info.data.Administrador, info.data.IdModelo);
                                cambiarContraseña.CloseWhenBackgroundIsClicked = false;
                                cambiarContraseña.Licencia = info.data.Licencia;
                                await Navigation.PushPopupAsync(cambiarContraseña);
                            }
                            else
                            {
                                // An empty Licencia means the license is valid; any other text is
                                // shown to the user as a warning.
                                if (string.IsNullOrWhiteSpace(info.data.Licencia))
                                {
                                    Preferences.Set("idGrupo", info.data.IdGrupo);
                                    Preferences.Set("Administrador", info.data.Administrador);
                                    Preferences.Set("idUsuario", info.data.IdUsuario);
                                    // idPadre starts at "0" for a new session.
                                    Preferences.Set("idPadre", "0");
                                    Preferences.Set("idModeloDefecto", info.data.IdModelo);
                                    Preferences.Set("Configurado", true);
                                    Preferences.Set("SesionActiva", true);

                                    // FichaResponsable defaults to false when it was never set,
                                    // which leads to the organization tree.
                                    var FichaResponsable = Preferences.Get("FichaResponsable", false);
                                    if (FichaResponsable == true)
                                    {
                                        // Not awaited, because the method is async void; it
                                        // handles its own popups and navigation.
                                        MostrarFichaResponsable();
                                    }
                                    else 
                                    {
                                        MensajeNotificacion mensaje2 = new MensajeNotificacion("S", "Bienvenido " + config.usuario.Text.Trim());
                                        await Navigation.PushPopupAsync(mensaje2);
                                        ArboldeOrganizaciones();
                                    }

                                }
                                else
                                {
                                    MensajeNotificacion mensajeLicencia = new MensajeNotificacion("W", info.data.Licencia);
                                    await Navigation.PushPopupAsync(mensajeLicencia);
                                }
                            }
                        }
                        else
                        {
                            MensajeNotificacion mensajeError = new MensajeNotificacion("E", info.data.Error);
                            await Navigation.PushPopupAsync(mensajeError);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Looks up the responsible linked to the current user in the default model. With none, it
        /// falls back to the organization tree; otherwise it opens that responsible's panel as the
        /// new main page.
        /// </summary>
        private async void MostrarFichaResponsable()
        {
            MensajeNotificacion mensaje2 = new MensajeNotificacion("N", "Obteniendo los datos del responsable.");
            await Navigation.PushPopupAsync(mensaje2);


            try
            {
                string Usuario;

                // Test mode uses User2, defaulting to "consulta". For example, with ConexionPrueba
                // false, as saved by the handler above, Usuario is UserName.
                if (Preferences.Get("ConexionPrueba", false) == true)
                {
                    Usuario = Preferences.Get("User2", "consulta");
                }
                else
                {
                    Usuario = Preferences.Get("UserName", null);
                }

                string url = "/wswelretro/wswelretro.asmx/Obtiene_FichaResponsable_App";

                var postData = new List<KeyValuePair<string, string>>();
                // idModeloDefecto comes from the login reply, stored by the save handler before
                // this runs.
                postData.Add(new KeyValuePair<string, string>("v_l_IdModelo", Preferences.Get("idModeloDefecto", null)));
                postData.Add(new KeyValuePair<string, string>("v_l_IdResponsable", "0"));
                postData.Add(new KeyValuePair<string, string>("v_l_IdUsuario", "0"));
                postData.Add(new KeyValuePair<string, string>("v_s_UsuarioRel", Usuario));
                postData.Add(new KeyValuePair<string, string>("v_b_ObtieneImagen", "false"));
                var content = new FormUrlEncodedContent(postData);
                ConexionWebService con = new ConexionWebService();
                string res = await con.ObtieneDatos(url, content, "Panel de Responsable");
                // A null or malformed reply throws here or at the Count check and ends in the
                // catch block's error popup.
                ResponsablesFichaRootObject infoJson = JsonConvert.DeserializeObject<ResponsablesFichaRootObject>(res);


                // No linked responsible: the user is told why, and the tree loads instead.
                if (Equals(infoJson.data.Responsables.Count, 0))
                {
                    AlertPage alerta = new AlertPage();
                    alerta.LblTitle.Text = "Ingreso al Panel de Responsable";
                    alerta.LblText.Text = "El usuario actual no se encuentra relacionado a un responsable en el modelo por defecto especificado, por lo que se cargará el árbol de organizaciones y modelos.";
                    await Navigation.PushPopupAsync(alerta);
                    ArboldeOrganizaciones();
                }
                else
                {
                    // Clears the pending notification popups before the welcome message and page
                    // switch.
                    await Navigation.PopAllPopupAsync();

                    // The first responsible in the list is the one opened; both model ids are the
                    // default model.
                    var info = new ViewModel.InfoNavegacion
                    {
                        IdModelo = Preferences.Get("idModeloDefecto", null),
                        IdModeloSeleccionado = Preferences.Get("idModeloDefecto", null),
                        UsuarioFicha = Usuario,
                        IdResponsable = infoJson.data.Responsables[0].ID,
                        IdReferencia2 = "0",
                        Administrador = Preferences.Get("Administrador", null),
                        IdGrupo = Preferences.Get("idGrupo", null),
                        IdUsuario = Preferences.Get("idUsuario", null),
                    };

                    MensajeNotificacion respuesta = new MensajeNotificacion("S", "Bienvenido " + Preferences.Get("UserName", null));
                    await Navigation.PushPopupAsync(respuesta);

                    // Replacing MainPage discards the current navigation stack, including this
                    // settings page.
                    Application.Current.MainPage = new MenuPage
                    {
                        Detail = new NavigationPage(new ResponsablesFichaTabs(info)),
                    };
                }


            }
            catch (Exception)
            {
                MensajeNotificacion mensaje3 = new MensajeNotificacion("E", "No fue posible verificar los datos.");
                await Navigation.PushPopupAsync(mensaje3);
            }

        }

        /// <summary>
        /// Replaces the whole main page with a menu whose detail is the organization tree.
        /// </summary>
        public void ArboldeOrganizaciones()
        {
            Application.Current.MainPage = new MenuPage
            {
                Detail = new NavigationPage(new OrganizacionesArbolSync()),
            };
        }
    }
}
