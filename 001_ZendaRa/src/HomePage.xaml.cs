/*
 * Login screen with two ways to open a session: with stored credentials, or in demo mode against a
 * server address that is downloaded first. Both paths post the same three form fields to LoginApp
 * and deserialize the reply into SeguridadDatos. A non-empty Error or Licencia text stops the
 * login with a popup. Otherwise the session ids are written to Preferences and
 * Application.Current.MainPage is replaced, either by the responsible panel or by the organization
 * tree. While a request runs, the controls are hidden and the activity indicator is shown, and
 * each failure branch restores them. The ConexionPrueba preference tells MostrarFichaResponsable
 * which stored user name to use.
 */
using ZendaRa.Conexiones;
using ZendaRa.Controllers;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace ZendaRa
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Copied from the "BotonDemostracion" preference (default true) and used only to show or
        /// hide the demo button.
        /// </summary>
        public bool botonDemostracion;
        /// <summary>
        /// Read once in the constructor from "Configurado" (default false), so a later change to
        /// the settings is seen only by a new HomePage instance.
        /// </summary>
        bool ConexionConfigurada;
        /// <summary>
        /// Defaults to null, and Conexion_Clicked requires a non-blank value before it tries a
        /// configured login.
        /// </summary>
        string TipoConexion;

        public HomePage()
        {
            // InitializeComponent must run first, because the next lines set properties on the
            // XAML controls it creates.
            InitializeComponent();
            botonDemostracion = Preferences.Get("BotonDemostracion", true);
            ConexionConfigurada = Preferences.Get("Configurado",false);
            TipoConexion = Preferences.Get("TipoConexionApp", null);
            btnDefault.IsVisible = botonDemostracion;
            // The indicator stays hidden until a login attempt starts.
            ActIndicador.IsVisible = false;
        }

        /// <summary>
        /// Downloads a text body from a fixed address and returns it exactly as received, so it
        /// becomes the prefix of the demo login URI. On any exception it shows its own error popup
        /// and returns null, which Default_Clicked checks.
        /// </summary>
        private async Task<string> ObtieneIpDemo()
        {
            try
            {
                string ipadress = await new WebClient().DownloadStringTaskAsync(new Uri("https://demo-config.example/ipzendarademo.txt"));
                return ipadress;
            }
            catch (Exception)
            {
                MensajeNotificacion mensaje = new MensajeNotificacion("E", "No se pudo obtener la dirección del sitio demo.");
                await Navigation.PushPopupAsync(mensaje);
                return null;
            }
        }

        /// <summary>
        /// Configured login. It needs network connectivity plus a saved configuration, and it sends
        /// the request through ConexionWebService with a relative path.
        /// </summary>
        private async void Conexion_Clicked(System.Object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Both the "Configurado" flag and a non-blank connection type are needed;
                // otherwise the user is sent to the settings tabs instead.
                if (ConexionConfigurada == true && !string.IsNullOrWhiteSpace(TipoConexion))
                {
                    // The button is disabled and the controls hidden before the first await, so a
                    // second tap cannot start a parallel login.
                    btnConexion.IsEnabled = false;
                    Controles.IsVisible = false;
                    logoZalnotec.IsVisible = false;
                    ActIndicador.IsVisible = true;
                    try
                    {
                        var User = Preferences.Get("UserName", null);
                        // The user name comes from Preferences, but the password is read from
                        // SecureStorage.
                        var Password = await SecureStorage.GetAsync("Password");
                        // Set to false before the request, so MostrarFichaResponsable reads
                        // "UserName" rather than the demo "User2" key.
                        Preferences.Set("ConexionPrueba", false);

                        var parametros = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("V_s_Usuario",User),
                            new KeyValuePair<string, string>("V_s_Password", Password),
                            new KeyValuePair<string, string>("v_l_Aplicacion", "1")
                        });
                        // This is a relative path, unlike the demo login, which builds the full
                        // URI from the downloaded server address.
                        var url = "/wswelretro/wswelretro.asmx/LoginApp";
                        ConexionWebService conexionWebService = new ConexionWebService();
                        string response = await conexionWebService.ObtieneDatos(url, parametros, "Inicio de Sesión");

                        // A blank reply, or one whose text contains the TaskCanceledException type
                        // name, counts as a failed call. That branch only restores the controls
                        // and shows no popup here.
                        if (!string.IsNullOrWhiteSpace(response)
                            && !response.Contains("System.Threading.Tasks.TaskCanceledException"))
                        {
                            // If the reply has no data object, reading data.Error throws, and the
                            // catch below shows the exception text.
                            SeguridadDatos seguridadDatos = JsonConvert.DeserializeObject<SeguridadDatos>(response);
                            
                            if (string.IsNullOrWhiteSpace(seguridadDatos.data.Error))
                            {
                                // A non-blank Licencia message blocks the login just like an
                                // error, but it is shown as a warning ("W") instead of an error
                                // ("E").
                                if (string.IsNullOrWhiteSpace(seguridadDatos.data.Licencia))
                                {
                                    Preferences.Set("idGrupo", seguridadDatos.data.IdGrupo);
                                    Preferences.Set("Administrador", seguridadDatos.data.Administrador);
                                    Preferences.Set("idUsuario", seguridadDatos.data.IdUsuario);
                                    // idPadre is reset to "0" and idModeloDefecto is stored; the
                                    // demo path sets neither.
                                    Preferences.Set("idPadre", "0");
                                    Preferences.Set("idModeloDefecto", seguridadDatos.data.IdModelo);
                                    Preferences.Set("SesionActiva", true);
                                    // The "FichaResponsable" preference chooses between the
                                    // responsible panel and the organization tree.
                                    if (Preferences.Get("FichaResponsable",false) == true)
                                    {
                                        // MostrarFichaResponsable is async void, so it is not
                                        // awaited. It shows its own popups and restores the
                                        // controls itself when it fails.
                                        MostrarFichaResponsable();
                                    }
                                    else
                                    {
                                        // The welcome popup is awaited before the main page is
                                        // replaced by the tree.
                                        MensajeNotificacion mensaje = new MensajeNotificacion("S", "Bienvenido " + User + "");
                                        await Navigation.PushPopupAsync(mensaje);
                                        ArboldeOrganizaciones();
                                    }
                                }
                                else
                                {
                                    ActIndicador.IsVisible = false;
                                    Controles.IsVisible = true;
                                    logoZalnotec.IsVisible = true;
                                    btnConexion.IsEnabled = true;
                                    MensajeNotificacion mensaje = new MensajeNotificacion("W", seguridadDatos.data.Licencia);
                                    await Navigation.PushPopupAsync(mensaje);
                                }
                            }
                            else
                            {
                                ActIndicador.IsVisible = false;
                                Controles.IsVisible = true;
                                logoZalnotec.IsVisible = true;
                                btnConexion.IsEnabled = true;
                                MensajeNotificacion mensaje = new MensajeNotificacion("E", seguridadDatos.data.Error);
                                await Navigation.PushPopupAsync(mensaje);
                            }
                        }
                        else
                        {
                            ActIndicador.IsVisible = false;
                            Controles.IsVisible = true;
                            logoZalnotec.IsVisible = true;
                            btnConexion.IsEnabled = true;
                        }
                    }
                    catch (Exception eErr)
                    {
                        // The full exception text, including its stack trace, is shown in a plain
                        // alert rather than in a notification popup.
                        await DisplayAlert("Excepcion", eErr.ToString(), "ok");
                        ActIndicador.IsVisible = false;
                        btnConexion.IsEnabled = true;
                        Controles.IsVisible = true;
                        logoZalnotec.IsVisible = true;
                    }
                }
                else
                {
                    // The controls were never hidden in this branch, so only the warning and the
                    // push to the settings tabs are needed.
                    MensajeNotificacion mensaje = new MensajeNotificacion("W", "Por favor, verifique los parámetros de conexión.");
                    await Navigation.PushPopupAsync(mensaje);
                    await Navigation.PushAsync(new ConfiguraciónTabs());
                }
            }
            else
            {
                MensajeNotificacion mensaje = new MensajeNotificacion("W", "No está conectado a internet.");
                await Navigation.PushPopupAsync(mensaje);
                // Controls are reset here even though this branch never hid them, so the screen
                // ends in its normal idle state.
                ActIndicador.IsVisible = false;
                Controles.IsVisible = true;
                logoZalnotec.IsVisible = true;
                btnConexion.IsEnabled = true;
            }
        }

        /// <summary>
        /// Demo login. The server address is fetched online, and the call posts directly to
        /// Servidor + "/Welretro/..." with fixed credentials instead of going through
        /// ConexionWebService. It marks the session as a test connection so later reads use the
        /// "...2" keys.
        /// </summary>
        private async void Default_Clicked(System.Object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Unlike the configured login, the logo stays visible here.
                Controles.IsVisible = false;
                ActIndicador.IsVisible = true;
                var mensaje = new MensajeNotificacion("N", "Obteniendo los datos para la conexión");
                btnDefault.IsEnabled = false;
                await Navigation.PushPopupAsync(mensaje);
                // A null result means the download failed. ObtieneIpDemo has already shown a
                // popup, and the else branch below adds a second one.
                string Servidor = await ObtieneIpDemo();
                if (Servidor != null)
                {
                    string Usuario = "consulta";
                    string Contrasenna = "consulta";
                    string Directorio = "Welretro";
                    string Asunto = "Enviado desde ZendaRa";
                    // Set before the request is made, so the flag stays true even if this demo
                    // login then fails.
                    Preferences.Set("ConexionPrueba", true);
                    try
                    {
                        var httpClient = new HttpClient();
                        // With Servidor = S, the request goes to S +
                        // "/Welretro/wswelretro/wswelretro.asmx/LoginApp".
                        var uri = Servidor + "/" + Directorio + "/wswelretro/wswelretro.asmx/LoginApp";
                        var content = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("V_s_Usuario",Usuario),
                            new KeyValuePair<string, string>("V_s_Password", Contrasenna),
                            new KeyValuePair<string, string>("v_l_Aplicacion", "1")
                        });
                        var response = await httpClient.PostAsync(uri, content);
                        // A non-success HTTP status throws here and ends in the generic "unknown
                        // error" popup of the catch below.
                        response.EnsureSuccessStatusCode();
                        var respon = await response.Content.ReadAsStringAsync();
                        // The reply is checked the same way as in the configured login.
                        if (!string.IsNullOrWhiteSpace(respon)
                            && !respon.Contains("System.Threading.Tasks.TaskCanceledException"))
                        {
                            SeguridadDatos seguridadesDatos = JsonConvert.DeserializeObject<SeguridadDatos>(respon);

                            if (string.IsNullOrWhiteSpace(seguridadesDatos.data.Error))
                            {
                                if (string.IsNullOrWhiteSpace(seguridadesDatos.data.Licencia))
                                {
                                    // The demo credentials and server are stored under the "…2"
                                    // keys. No model id is stored, and the "FichaResponsable"
                                    // preference is not consulted, so this path always ends at the
                                    // organization tree.
                                    Preferences.Set("User2", Usuario);
                                    Preferences.Set("Password2", Contrasenna);
                                    Preferences.Set("Server2", Servidor);
                                    Preferences.Set("Directory2", Directorio);
                                    Preferences.Set("Subject2", Asunto);
                                    Preferences.Set("idUsuario", seguridadesDatos.data.IdUsuario);
                                    Preferences.Set("idGrupo", seguridadesDatos.data.IdGrupo);
                                    Preferences.Set("Administrador", seguridadesDatos.data.Administrador);
                                    Preferences.Set("SesionActiva", true);
                                    MensajeNotificacion mensaje2 = new MensajeNotificacion("S", "Ingresó al modo Demostración");
                                    await Navigation.PushPopupAsync(mensaje2);
                                    ArboldeOrganizaciones();
                                }
                                else
                                {
                                    // A license message keeps the user on this page and re-enables
                                    // only the demo button.
                                    MensajeNotificacion mensaje2 = new MensajeNotificacion("W", seguridadesDatos.data.Licencia);
                                    await Navigation.PushPopupAsync(mensaje2);
                                    ActIndicador.IsVisible = false;
                                    Controles.IsVisible = true;
                                    btnDefault.IsEnabled = true;
                                }
                            }
                            else
                            {
                                MensajeNotificacion mensaje2 = new MensajeNotificacion("E", seguridadesDatos.data.Error);
                                await Navigation.PushPopupAsync(mensaje2);
                                ActIndicador.IsVisible = false;
                                Controles.IsVisible = true;
                                btnDefault.IsEnabled = true;
                            }
                        }
                        else
                        {
                            // This branch handles an empty or cancelled reply and restores the
                            // controls without a popup.
                            ActIndicador.IsVisible = false;
                            Controles.IsVisible = true;
                            logoZalnotec.IsVisible = true;
                            btnDefault.IsEnabled = true;
                        }
                    }
                    catch (Exception)
                    {
                        // The exception details are dropped; only a generic message is shown.
                        MensajeNotificacion mensaje2 = new MensajeNotificacion("E", "Ocurrió un error desconocido.");
                        await Navigation.PushPopupAsync(mensaje2);
                        ActIndicador.IsVisible = false;
                        Controles.IsVisible = true;
                        btnDefault.IsEnabled = true;
                    }
                }
                else
                {
                    MensajeNotificacion mensaje2 = new MensajeNotificacion("E", "No fue posible obtener la dirección.");
                    await Navigation.PushPopupAsync(mensaje2);
                    ActIndicador.IsVisible = false;
                    Controles.IsVisible = true;
                    logoZalnotec.IsVisible = true;
                    btnDefault.IsEnabled = true;
                }
            }
            else
            {
                // Without connectivity nothing has been hidden or disabled yet, so a warning is
                // enough.
                var mensaje = new MensajeNotificacion("W", "No está conectado a internet.");
                await Navigation.PushPopupAsync(mensaje);
            }
        }

        /// <summary>
        /// Opens the responsible-person panel for the current user in the default model. When the
        /// service returns no linked responsible, it shows an explanation and opens the
        /// organization tree instead. Any exception, including a null response or null data, shows
        /// an error popup and restores the login controls.
        /// </summary>
        private async void MostrarFichaResponsable()
        {
            // This loading popup is removed only by PopAllPopupAsync in the success branch. In the
            // other branches more popups are pushed on top of it.
            MensajeNotificacion mensaje = new MensajeNotificacion("N", "Obteniendo los datos del responsable.");
            await Navigation.PushPopupAsync(mensaje);
            try
            {
                string Usuario;
                // The demo flag set by the two login handlers decides which stored user name is
                // sent as v_s_UsuarioRel.
                if(Preferences.Get("ConexionPrueba", false)) 
                {
                    Usuario = Preferences.Get("User2", "consulta");
                }
                else
                {
                    Usuario = Preferences.Get("UserName", null);
                }
                
                // The responsible is looked up by user name within the default model:
                // IdResponsable and IdUsuario are sent as "0", and no image is requested.
                var parametros = new FormUrlEncodedContent(new[]
                       {
                            new KeyValuePair<string, string>("v_l_IdModelo",Preferences.Get("idModeloDefecto",null)),
                            new KeyValuePair<string, string>("v_l_IdResponsable", "0"),
                            new KeyValuePair<string, string>("v_l_IdUsuario", "0"),
                            new KeyValuePair<string, string>("v_s_UsuarioRel", Usuario),
                            new KeyValuePair<string, string>("v_b_ObtieneImagen", "false")
                        });
                var url = "/wswelretro/wswelretro.asmx/Obtiene_FichaResponsable_App";
                ConexionWebService request = new ConexionWebService();
                ResponsablesFichaRootObject res = JsonConvert.DeserializeObject<ResponsablesFichaRootObject>(await request.ObtieneDatos(url, parametros, "Panel de Responsable"));
                // If the Responsables list is null instead of empty, the exception path below
                // runs.
                if (res.data.Responsables.Count == 0)
                {
                    AlertPage alerta = new AlertPage();
                    alerta.LblTitle.Text = "Ingreso al Panel de Responsable";
                    alerta.LblText.Text = "El usuario actual no se encuentra relacionado a un responsable en el modelo por defecto especificado, por lo que se cargará el árbol de organizaciones y modelos.";
                    await Navigation.PushPopupAsync(alerta);
                    // After the explanation popup, the flow falls back to the same tree that the
                    // regular login opens.
                    ArboldeOrganizaciones();
                }
                else
                {
                    // All popups, including the loading notice, are removed before the main page
                    // is swapped.
                    await Navigation.PopAllPopupAsync();
                    // When the service returns several responsibles, only the first one, at index
                    // 0, is used. The default model fills both IdModelo and IdModeloSeleccionado.
                    InfoNavegacion info = new InfoNavegacion()
                    {
                        IdModelo = Preferences.Get("idModeloDefecto", null),
                        IdModeloSeleccionado = Preferences.Get("idModeloDefecto", null),
                        UsuarioFicha = Usuario,
                        IdResponsable = res.data.Responsables[0].ID,
                        IdReferencia2 = "0",
                        Administrador = Preferences.Get("Administrador", null),
                        IdUsuario = Preferences.Get("idUsuario", null)
                    };
                    MensajeNotificacion mensajes = new MensajeNotificacion("S", "Bienvenido " + Preferences.Get("UserName", null) + "");
                    await Navigation.PushPopupAsync(mensajes);
                    // Replacing MainPage removes HomePage from the active navigation, so no
                    // controls are restored on this success path.
                    Xamarin.Forms.Application.Current.MainPage = new MenuPage {
                        Detail = new NavigationPage(new ResponsablesFichaTabs(info))
                    };
                }
            }
            catch (Exception)
            {
                MensajeNotificacion mensaje2 = new MensajeNotificacion("E", "No fue posible verificar los datos.");
                await Navigation.PushPopupAsync(mensaje2);
                ActIndicador.IsVisible = false;
                Controles.IsVisible = true;
                logoZalnotec.IsVisible = true;
                btnConexion.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shared end point of the configured login, the demo login and the panel fallback. It
        /// re-enables both login buttons, then makes a MenuPage whose Detail hosts
        /// OrganizacionesArbolSync inside a NavigationPage the application's main page.
        /// </summary>
        public void ArboldeOrganizaciones()
        {
            btnDefault.IsEnabled = true;
            btnConexion.IsEnabled = true;
            Xamarin.Forms.Application.Current.MainPage = new MenuPage
            {
                Detail = new NavigationPage(new OrganizacionesArbolSync())
            };
        }
    }
}
