/*
 * Implements a password-change popup. When Accept is pressed it checks the three entry fields,
 * then posts a form-encoded request through ConexionWebService and reads the XML reply to decide
 * between success and an error message. On success it stores the new password in SecureStorage.
 * Unless Licencia holds text, it also writes the session values given to the constructor into
 * Preferences and replaces the app's root page with either the responsable panel or the
 * organizations tree. The identifiers come only from the constructor and are shared by every
 * method, while Licencia is public and nothing here assigns it, so any value must be set by the
 * caller before Accept is pressed.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml.Linq;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using ZendaRa.Controllers;
using ZendaRa.Conexiones;



namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CambiarClave : PopupPage
    {
        /// <summary>
        /// Set once by the constructor, these values are sent in the update request and later
        /// copied into Preferences when the session is opened.
        /// </summary>
        private string IdUsuario;
        private string IdGrupo;
        private string NombreUsuario;
        private string Administrador;
        private string IdModeloDefecto;
        public string ValorSeleccionado;

        /// <summary>
        /// These properties expose the XAML-named controls so the code that creates the popup can
        /// change the title or the button texts.
        /// </summary>
        public Label LblTitle { get => lblTitle; }
        public SfButton Aceptar { get => btnAceptar; }
        public SfButton Cancelar { get => btnCancelar; }

        #region Metodo para actualizar la contraseña en la BD
        /// <summary>
        /// Actualiza la contraseña del usuario en la BD
        /// </summary>
        private async void ActualizarClave()
        {
            // The passwords are read straight from the entries; btnAceptar_Clicked has already
            // checked that they are non-empty and that the new and confirmed values match.
            var stringpostData = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("v_l_IdUsuario", IdUsuario),
                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                new KeyValuePair<string, string>("v_s_Usuario", NombreUsuario),
                new KeyValuePair<string, string>("v_s_ClaveActual", ContrasennaActual.Text),
                new KeyValuePair<string, string>("v_s_NuevaClave", ContrasennaNueva.Text)
            };

            string RequestUri = "/wswelretro/wswelretro.asmx/ActualizarClaveUsuario_App";
            HttpContent contentPost = new FormUrlEncodedContent(stringpostData);
            ConexionWebService conexion = new ConexionWebService();
            //Llamada al webservices, se incluye la subprocedimiento a llamar y los parametros
            var response = await conexion.ObtieneDatos(RequestUri, contentPost, "Cambio de Contraseña");
            //Extracción del contenido
            var documento = XElement.Parse(response);
            // XElement.Value joins all descendant text, so a reply element with no text counts as
            // success, and any text at all is treated as the error message shown in the else
            // branch.
            var Respuesta = documento.Value;
            if (string.IsNullOrEmpty(Respuesta))
            {
                MensajeNotificacion mostrarMensaje = new MensajeNotificacion("S", "Contraseña modificada con éxito");
                await Navigation.PushPopupAsync(mostrarMensaje);
                // This runs after the success notice is pushed, so the stored password matches the
                // one the server now holds even if the licence check below stops the sign-in.
                await SecureStorage.SetAsync("Password", ContrasennaNueva.Text);
                // The licence answer of the sign-in that opened this popup still holds: without a
                // licence no session is opened.
                if (!string.IsNullOrWhiteSpace(Licencia))
                {
                    await Navigation.PushPopupAsync(new MensajeNotificacion("W", Licencia));
                    // Returning here leaves this popup open and writes nothing to Preferences, so
                    // SesionActiva is not set.
                    return;
                }
                // These values must be written before MostrarFichaResponsable runs, because that
                // method reads idModeloDefecto, idGrupo and idUsuario back from Preferences rather
                // than from the fields; idPadre is reset to "0".
                Preferences.Set("idGrupo", IdGrupo);
                Preferences.Set("Administrador", Administrador);
                Preferences.Set("idUsuario", IdUsuario);
                Preferences.Set("idPadre", "0");
                Preferences.Set("idModeloDefecto", IdModeloDefecto);
                Preferences.Set("Configurado", true);
                Preferences.Set("SesionActiva", true);
                // Si el dispositivo está configurado para mostrar la Ficha de Responsable, validar el usuario contra
                // El listado de usuarios de responsables, si se encuentra el relacionado, abrir su ficha, si no, 
                // cargar el árbol de organizaciones
                if (Preferences.Get("FichaResponsable", false)) MostrarFichaResponsable();
                else
                {
                    MensajeNotificacion mostrarMensaje2 = new MensajeNotificacion("S", "Bienvenido " + NombreUsuario);
                    await Navigation.PushPopupAsync(mostrarMensaje2);
                    // This swaps the application's MainPage, so the login flow behind the popup is
                    // no longer the root page.
                    ArboldeOrganizaciones();
                }
            }
            else
            {
                MensajeNotificacion mostrarMensaje = new MensajeNotificacion("E", Respuesta);
                await Navigation.PushPopupAsync(mostrarMensaje);
            }
        }
        #endregion

        #region Metodo cargar ficha de responsable
        /// <summary>
        /// Cargar ficha de responsable
        /// </summary>
        private async void MostrarFichaResponsable()
        {
            // Crear la modal de notificación.
            MensajeNotificacion mostrarMensaje = new MensajeNotificacion("N", "Obteniendo los datos del responsable.");
            // Crear la animación de presentación.
            await Navigation.PushPopupAsync(mostrarMensaje);
            try
            {
                String Usuario;
                // With ConexionPrueba on, the test user name User2 is used, defaulting to
                // "consulta"; otherwise UserName is used, which is null if it was never stored.
                if (Preferences.Get("ConexionPrueba", false))
                {
                    Usuario = Preferences.Get("User2", "consulta");
                }
                else
                {
                    Usuario = Preferences.Get("UserName", default(string));
                }                
                // Ruta del método para obtener la lista de responsables
                //Llamada al webservices, se incluye la subprocedimiento a llamar y los parametros
                string RequestUri = "/wswelretro/wswelretro.asmx/Obtiene_FichaResponsable_App";

                // Usuario is the only user-specific value sent; the responsable and user ids go as
                // "0", and the image is not requested, to keep the reply small.
                var stringpostData = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("v_l_IdModelo", Preferences.Get("idModeloDefecto", default(string))),
                        new KeyValuePair<string, string>("v_l_IdResponsable", "0"),
                        new KeyValuePair<string, string>("v_l_IdUsuario", "0"),
                        new KeyValuePair<string, string>("v_s_UsuarioRel", Usuario),
                        new KeyValuePair<string, string>("v_b_ObtieneImagen", "false")
                    };
                HttpContent contentPost = new FormUrlEncodedContent(stringpostData);
                ConexionWebService conexionwebservice = new ConexionWebService();
                // If the request fails, the reply is not valid JSON, or data is null, the catch
                // block shows one generic error and no navigation happens.
                ResponsablesFichaRootObject res = JsonConvert.DeserializeObject<ResponsablesFichaRootObject>(await conexionwebservice.ObtieneDatos(RequestUri, contentPost, "Panel de Responsable"));
                // With no responsable linked, the user is told why and the organizations tree is
                // opened instead, so the sign-in still completes.
                if (res.data.Responsables.Count.Equals(0))
                {
                    // Crear la modal de notificación.
                    AlertPage mostrarMensaje3 = new AlertPage();
                    mostrarMensaje3.LblTitle.Text = "Ingreso al Panel de Responsable";
                    mostrarMensaje3.LblText.Text = "El usuario actual no se encuentra relacionado a un responsable en el modelo por defecto especificado, " +
                        "por lo que se cargará el árbol de organizaciones y modelos.";
                    // Crear la animación de presentación.
                    await Navigation.PushPopupAsync(mostrarMensaje3);
                    ArboldeOrganizaciones();                    
                }
                else
                {
                    // This clears every popup, including this one and the loading notice, before
                    // the welcome message and the new root page are shown.
                    await Navigation.PopAllPopupAsync(true);
                    // Enviar los datos necesarios a la página de ficha de responsable.
                    InfoNavegacion info = new InfoNavegacion()
                    {
                        IdModelo = IdModeloDefecto,
                        IdModeloSeleccionado = IdModeloDefecto,
                        UsuarioFicha = Usuario,
                        IdResponsable = res.data.Responsables[0].ID,
                        IdReferencia2 = "0",
                        Administrador = Administrador,
                        IdGrupo = Preferences.Get("idGrupo", default(string)),
                        IdUsuario = Preferences.Get("idUsuario", default(string))
                    };
                    // Crear la modal de notificación.
                    MensajeNotificacion mostrarMensaje4 = new MensajeNotificacion("S", "Bienvenido " + Preferences.Get("UserName", default(string)));
                    // Crear la animación de presentación.
                    await Navigation.PushPopupAsync(mostrarMensaje4);
                    // Cargar la ficha de responsable.
                    Xamarin.Forms.Application.Current.MainPage = new MenuPage { Detail = new NavigationPage(new ResponsablesFichaTabs(info)) };
                }
            }
            catch (Exception)
            {
                // Crear la modal de notificación.
                MensajeNotificacion mostrarMensaje5 = new MensajeNotificacion("E", "No fue posible verificar los datos.");
                // Crear la animación de presentación.
                await Navigation.PushPopupAsync(mostrarMensaje5);
            }
        }
        #endregion

        #region Metodo ArboldeOrganizaciones
        /// <summary>
        /// Metodo que llama el control ArboldeOrganizaciones
        /// </summary>
        public void ArboldeOrganizaciones()
        {            
            // The organizations tree is wrapped in a NavigationPage inside MenuPage, so the menu
            // stays available around it.
            Xamarin.Forms.Application.Current.MainPage = new MenuPage { Detail = new NavigationPage(new OrganizacionesArbolSync())};            
        }
        #endregion

        #region Constructor del control
        /// <summary>
        /// Read only by ActualizarClave: any non-blank text is shown as a warning and stops the
        /// session from being opened after a successful change.
        /// </summary>
        public string Licencia;

        /// <summary>
        /// The argument order matters: the user id, group, user name, administrator flag and
        /// default model are stored in that order in the private fields.
        /// </summary>
        public CambiarClave(string idUsuario, string idGrupo, string Usuario, string administrador, string modeloDefecto)
        {
            InitializeComponent();
            IdUsuario = idUsuario;
            IdGrupo = idGrupo;
            NombreUsuario = Usuario;
            Administrador = administrador;
            IdModeloDefecto = modeloDefecto;
        }
        #endregion

        #region Metodo cerrar popUp
        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            // The close button and Cancel both close every popup on the stack, not only this one.
            CloseAllPopup();
        }

        private async void CloseAllPopup()
        {
            // Because this method is async void, the handlers that call it return before the
            // popups have finished closing.
            await PopupNavigation.Instance.PopAllAsync();
        }

        private void btnCancelar_Clicked(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        #endregion

        #region Boton aceptar
        /// <summary>
        /// An empty field gives only a shake, while a mismatch gives a text message, so the two
        /// failures are shown differently.
        /// </summary>
        private void btnAceptar_Clicked(object sender, EventArgs e)
        {
            // Comprobar que los tres campos no estén nulos ni vacíos.
            if (string.IsNullOrEmpty(ContrasennaActual.Text) || string.IsNullOrEmpty(ContrasennaConfirmar.Text) || string.IsNullOrEmpty(ContrasennaNueva.Text))
            {
                // The Mensaje label is left as it is here, so a mismatch message from an earlier
                // attempt can still be showing.
                ShakeShakeShake();
            }
            else
            {
                // Comprobar si coinciden los dos campos.
                if (ContrasennaNueva.Text.Equals(ContrasennaConfirmar.Text))
                {
                    Mensaje.Text = "";
                    // ActualizarClave is async void, so the handler returns at once and the user
                    // can press Accept again while the request is still running.
                    ActualizarClave();
                }
                else
                {
                    Mensaje.Text = "Las contraseñas no coinciden.";
                }
            }
        }
        #endregion

        #region Metodo shake
        private async void ShakeShakeShake()
        {
            // Each of the six moves lasts 50 ms, about 300 ms in total, swinging left and right
            // with amplitudes of 15, 10 and 5.
            uint timeout = 50;
            await this.TranslateTo(-15, 0, timeout);
            await this.TranslateTo(15, 0, timeout);
            await this.TranslateTo(-10, 0, timeout);
            await this.TranslateTo(10, 0, timeout);
            await this.TranslateTo(-5, 0, timeout);
            await this.TranslateTo(5, 0, timeout);
            // The last move ends at +5, so the translation is set back to 0 to leave the popup
            // where it started.
            this.TranslationX = 0;
        }
        #endregion
    }
}
