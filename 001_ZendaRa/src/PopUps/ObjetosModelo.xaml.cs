/*
 * Shows a popup menu of sections for one model and acts on the tapped option. Before each option
 * is handled, `Conexion` asks the web service for the organization and model list and copies the
 * selected model's child counts into the `cant…Hijos` fields. The handler then does one of three
 * things. It can replace the application's main page with the section's tree page, built from an
 * `InfoNavegacion`. It can warn and shake the popup when that section's count is "0". Or it can
 * open the responsable panel or the pending-summary popup. The constructor loads the group,
 * responsable and user ids and the user name from `Preferences`, and these values feed every
 * request and every `InfoNavegacion` built here.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ZendaRa.Conexiones;
using ZendaRa.Controllers;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using myApp = ZendaRa.App;

namespace ZendaRa.PopUps
{    
    public partial class ObjetosModelo : PopupPage
    {
        /// <summary>
        /// Set from the constructor, but overwritten with `IdModeloSeleccionado` at the start of
        /// every tap, so later requests and navigation use the selected id.
        /// </summary>
        public string IdModelo;
        public string NombreModelo;
        /// <summary>
        /// Compared in `Conexion` against each service id after its first character and leading
        /// zeros are stripped; it must be in that trimmed form to match.
        /// </summary>
        public string IdModeloSeleccionado;
        public string TipoObjeto;
        public string Administrador;
        public string IdGrupo;
        public string IdResponsable;
        /// <summary>
        /// Child counts arrive as strings and only "0" means empty. They stay null until `Conexion`
        /// finds a matching row, and null does not equal "0", so an unmatched model lets every
        /// section open.
        /// </summary>
        public string cantObjetosHijos;
        public string cantIndicadoresHijos;
        public string cantPresupuestosHijos;
        public string cantPlanesHijos;
        public string cantTablerosHijos;
        public string cantReportesHijos;
        public string Usuario;
        public string IdUsuario;
        /// <summary>
        /// Gives outside code access to the options list control from the XAML.
        /// </summary>
        public SfListView Lista
        {
            get
            {
                return lista_Opciones;
            }
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();   
        }

        /// <summary>
        /// `async void`, so callers go on at once. The main page may be replaced while popups are
        /// still animating out, and errors from `PopAllAsync` are swallowed.
        /// </summary>
        public async void CloseAllPopup() {
            try
            {
                await PopupNavigation.Instance.PopAllAsync(true);
            }
            catch (Exception) { }
        }

        //Seccion Tappeada de Menu Emergente
        public async void listaOpciones_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // No request is made without connectivity; only the offline warning is shown.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // Awaited first so the count checks below see fresh values. `Conexion` catches
                    // its own errors, so on failure the counts keep their previous values and the
                    // handler continues.
                    await Conexion();
                    IdModelo = IdModeloSeleccionado;
                    // If `ItemData` is not a `PopUpItems`, `item` is null and `item.Id` throws
                    // into the general catch below.
                    PopUpItems item = e.ItemData as PopUpItems;

                    // Option "0" only shakes when the popup was opened for an organization; for
                    // any other type it returns to the organizations tree.
                    if (Equals(item.Id, "0") && Equals(TipoObjeto, "Org"))
                    {
                        ShakeShakeShake();
                    }

                    if (Equals(item.Id, "0") && !Equals(TipoObjeto, "Org"))
                    {
                        myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new OrganizacionesArbolSync()) };
                        CloseAllPopup();
                    }

                    //Si se selecciona Objetos
                    if (Equals(item.Id, "1") && !Equals(cantObjetosHijos, "0"))
                    {
                        // Objects alone use `IdReferencia` "-1" and `TipoObjeto` "2"; the other
                        // sections pass "0" for both.
                        var navigateTo = new InfoNavegacion { IdModelo = IdModelo, IdModeloSeleccionado = IdModeloSeleccionado,
                            IdReferencia = "-1", IdReferencia2 = "0", TipoObjeto = "2", Administrador = Administrador, IdGrupo = IdGrupo };
                        
                        // Popups are closed before the main page is swapped so they do not stay
                        // over the new page.
                        CloseAllPopup();

                        myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new ObjetivosArbol(navigateTo)) };
                    }

                    
                    if (Equals(item.Id, "1") && Equals(cantObjetosHijos, "0"))
                    {
                        // Empty section: the warning popup is pushed and this page shakes, and the
                        // menu stays open.
                        var resultado = new MensajeNotificacion("W", "El modelo no tiene objetos.");
                        await Navigation.PushPopupAsync(resultado, true);
                        ShakeShakeShake();
                    }

                    ////Si se selecciona Indicadores
                    if (Equals(item.Id, "2") && !Equals(cantIndicadoresHijos, "0"))
                    {
                        var navigateTo = new InfoNavegacion { IdModelo = IdModelo, IdModeloSeleccionado = IdModeloSeleccionado, IdReferencia = "0", IdReferencia2 = "0",
                            TipoObjeto = "0", Administrador = Administrador, IdGrupo = IdGrupo};
                        CloseAllPopup();

                        myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new ZendaRa.Controllers.Indicadores(navigateTo)) };
                    }

                    if (Equals(item.Id, "2") && Equals(cantIndicadoresHijos, "0"))
                    {
                        var resultado = new MensajeNotificacion("W", "El modelo no tiene indicadores.");
                        await Navigation.PushPopupAsync(resultado, true);
                        ShakeShakeShake();
                    }

                    if (Equals(item.Id, "3") && !Equals(cantPlanesHijos, "0"))
                    {
                        var navigateTo = new InfoNavegacion
                        {
                            IdModelo = IdModelo,
                            IdModeloSeleccionado = IdModeloSeleccionado,
                            IdReferencia = "0",
                            IdReferencia2 = "0",
                            TipoObjeto = "0",
                            Administrador = Administrador,
                            IdGrupo = IdGrupo
                        };
                        CloseAllPopup();

                        myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new PlanesArbolSync(navigateTo)) };
                    }

                    if (Equals(item.Id, "3") && Equals(cantPlanesHijos, "0"))
                    {
                        var resultado = new MensajeNotificacion("W", "El modelo no tiene planes de acción.");
                        await Navigation.PushPopupAsync(resultado, true);
                        ShakeShakeShake();
                    }

                    //Si se selecciona Presupuestos
                    if (Equals(item.Id, "4") && !Equals(cantPresupuestosHijos, "0"))
                    {
                        var navigateTo = new InfoNavegacion
                        {
                            IdModelo = IdModelo,
                            IdModeloSeleccionado = IdModeloSeleccionado,
                            IdReferencia = "0",
                            IdReferencia2 = "0",
                            TipoObjeto = "0",
                            Administrador = Administrador,
                            IdGrupo = IdGrupo
                        };
                        CloseAllPopup();

                        myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new PresupuestosArbolSync(navigateTo)) };
                    }

                    if (Equals(item.Id, "4") && Equals(cantPresupuestosHijos, "0"))
                    {
                        var resultado = new MensajeNotificacion("W", "El modelo no tiene presupuestos.");
                        await Navigation.PushPopupAsync(resultado, true);
                        ShakeShakeShake();
                    }

                    //Si se selecciona Tableros
                    if (Equals(item.Id, "5") && !Equals(cantTablerosHijos, "0"))
                    {

                        // Dashboards also get `IdUsuario` but no `TipoObjeto`, unlike indicators,
                        // plans and budgets.
                        var navigateTo = new InfoNavegacion { IdModelo = IdModelo, IdModeloSeleccionado = IdModeloSeleccionado, IdReferencia = "0", IdReferencia2 = "0",
                            Administrador = Administrador, IdGrupo = IdGrupo, IdUsuario = IdUsuario };
                        CloseAllPopup();

                        myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new Tableros(navigateTo)) };
                    }

                    if (Equals(item.Id, "5") && Equals(cantTablerosHijos, "0"))
                    {
                        var resultado = new MensajeNotificacion("W", "El modelo no tiene tableros.");
                        await Navigation.PushPopupAsync(resultado, true);
                        ShakeShakeShake();
                    }

                    //Si se selecciona Reportes
                    if (Equals(item.Id, "6") && !Equals(cantReportesHijos, "0"))
                    {

                        var navigateTo = new InfoNavegacion { IdModelo = IdModelo, IdModeloSeleccionado = IdModeloSeleccionado, IdReferencia = "0", IdReferencia2 = "0",
                            Administrador = Administrador, IdGrupo = IdGrupo };
                        CloseAllPopup();

                        myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new ReportesArbol(navigateTo)) };
                    }

                    if (Equals(item.Id, "6") && Equals(cantReportesHijos, "0"))
                    {
                        var resultado = new MensajeNotificacion("W", "El modelo no tiene reportes.");
                        await Navigation.PushPopupAsync(resultado, true);
                        ShakeShakeShake();
                    }

                    //Si se selecciona Panel Responsable
                    if (Equals(item.Id, "7"))
                    {                       
                        // Awaited so any error popup from the lookup appears before the handler
                        // returns; success paths in that method replace the main page.
                        await MostrarFichaResponsable();
                    }

                    //Si se selecciona Resumen Pendientes
                    if (Equals(item.Id, "8"))
                    {
                        // `IdResponsable` comes from `Preferences` at construction, so a
                        // responsable set later is not seen by this popup.
                        if (string.IsNullOrEmpty(IdResponsable))
                        {
                            var resultado = new MensajeNotificacion("W", "Su usuario no se encuentra asociado a un responsable para este modelo.");
                            await Navigation.PushPopupAsync(resultado, true);
                            ShakeShakeShake();
                        }
                        else
                        {
                            // With background dismissal turned off, the summary popup can only be
                            // closed by its own controls. All current popups are closed first,
                            // then this one is pushed.
                            var resumenPopUp = new ResumenPendientes(NombreModelo, IdModelo, IdResponsable, Administrador, IdGrupo)
                            {
                                CloseWhenBackgroundIsClicked = false
                            };
                            CloseAllPopup();
                            await Navigation.PushPopupAsync(resumenPopUp);
                        }
                    }

                    //Si se selecciona Panel Personal
                    if (Equals(item.Id, "9"))
                    {                        
                        // Personal panel passes `IdUsuario` and opens the cube tree, with no count
                        // check.
                        var navigateTo = new InfoNavegacion
                        {
                            IdModelo = IdModelo,
                            IdModeloSeleccionado = IdModeloSeleccionado,
                            IdReferencia = "0",
                            IdReferencia2 = "0",
                            IdUsuario = IdUsuario,
                            Administrador = Administrador,
                            IdGrupo = IdGrupo
                        };
                        CloseAllPopup();

                        myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new CubosArbol(navigateTo)) };
                    }

                    //Matriz de Riesgo
                    if (Equals(item.Id, "10"))
                    {

                        // The risk matrix takes its name from the static
                        // `OrganizacionesArbolSync.nombreModelo`, read at tap time rather than the
                        // `NombreModelo` captured in the constructor.
                        var navigateTo = new InfoNavegacion
                        {
                            IdModelo = IdModelo,
                            IdModeloSeleccionado = IdModeloSeleccionado,
                            NombreObjeto = OrganizacionesArbolSync.nombreModelo,
                            Administrador = Administrador,
                            IdGrupo = IdGrupo
                        };
                        CloseAllPopup();

                        myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new MatrizRiesgo(navigateTo)) };
                    }

                }
                catch (Exception ex)
                {
                    // Any failure while handling a tap, including a null item, ends with the same
                    // generic error popup.
                    MensajeNotificacion resultado = new MensajeNotificacion("E", "Ocurrió un problema al procesar la solicitud.");
                    await Navigation.PushPopupAsync(resultado, true);
                }
            }
            else
            {
                var resultado = new MensajeNotificacion("W", "No está conectado a internet.");
                await Navigation.PushPopupAsync(resultado, true);
            }

        }

        /// <summary>
        /// Six 50 ms moves at ±15, ±10 and ±5 give a damped shake of about 300 ms. `async void`, so
        /// callers do not wait for it.
        /// </summary>
        private async void ShakeShakeShake()
        {
            uint timeout = 50;
            await this.TranslateTo(-15, 0, timeout);
            await this.TranslateTo(15, 0, timeout);
            await this.TranslateTo(-10, 0, timeout);
            await this.TranslateTo(10, 0, timeout);
            await this.TranslateTo(-5, 0, timeout);
            await this.TranslateTo(5, 0, timeout);

            // Resets the offset so the popup ends where it started after the last move to +5.
            TranslationX = 0;
        }

        async Task Conexion()
        {
            try
            {
                string URL_WebService = "/wswelretro/wswelretro.asmx/Obtiene_OrgModelos_App";
                // Requests the top level (`v_l_IdPadre` "0") of organizations and models for this
                // group, admin flag, user id and user name.
                var Parameters = new FormUrlEncodedContent(new[]{
                    new KeyValuePair<string, string>("v_l_IdPadre", "0"),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                    new KeyValuePair<string, string>("v_l_Administrador", Administrador),
                    new KeyValuePair<string, string>("v_l_IdUsuario", IdUsuario),
                    new KeyValuePair<string, string>("v_s_UsuarioRel", Usuario)
                });

                var conexionWebService = new ConexionWebService();
                string data = await conexionWebService.ObtieneDatos(URL_WebService, Parameters, "Organizaciones y Modelos");
                // A null result or missing `data` throws here and is reported by the catch below.
                OrgModDatos datos = JsonConvert.DeserializeObject<OrgModDatos>(data);

                // Scans every returned object. For example, id "M0012" becomes "0012" and then
                // "12", which matches a selected id of "12".
                for (int i = 0, count = datos.data.Objetos.Count; i < count; i++)
                {
                    string idoriginal = datos.data.Objetos[i].Id;
                    // Ids shorter than four characters are skipped. When several rows match, the
                    // last one's counts win.
                    if (idoriginal.Length >= 4)
                    {
                        idoriginal = idoriginal.Substring(1);
                        idoriginal = idoriginal.TrimStart('0');
                        if (Equals(idoriginal, IdModeloSeleccionado))
                        {
                            cantObjetosHijos = datos.data.Objetos[i].ObjetivosHijos;
                            cantIndicadoresHijos = datos.data.Objetos[i].IndicadoresHijos;
                            cantPlanesHijos = datos.data.Objetos[i].PlanesHijos;
                            cantPresupuestosHijos = datos.data.Objetos[i].PresupuestosHijos;
                            cantTablerosHijos = datos.data.Objetos[i].TablerosHijos;
                            cantReportesHijos = datos.data.Objetos[i].ReportesHijos;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // On error the counts are left untouched, and the tap handler goes on using them.
                MensajeNotificacion resultado = new MensajeNotificacion("E", "Ocurrió un problema al verificar los datos.");
                await Navigation.PushPopupAsync(resultado, true);
            }
        }

        private async Task MostrarFichaResponsable()
        {
            // The progress notice is pushed first. The page is then disabled so repeated taps
            // cannot start a second lookup while the request runs.
            var resultado = new MensajeNotificacion("N", "Obteniendo los datos del responsable.");
            await Navigation.PushPopupAsync(resultado, true);
            IsEnabled = false;
            try
            {
                string URL_WebService = "/wswelretro/wswelretro.asmx/Obtiene_FichaResponsable_App";
                // Responsable and user ids are sent as "0", so the lookup depends on the model id
                // and the user name.
                var Parameters = new FormUrlEncodedContent(new[]{
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", "0"),
                    new KeyValuePair<string, string>("v_l_IdUsuario", "0"),
                    new KeyValuePair<string, string>("v_s_UsuarioRel", Usuario),
                    new KeyValuePair<string, string>("v_b_ObtieneImagen", "false"),
                });

                var conexionWebService = new ConexionWebService();
                string data = await conexionWebService.ObtieneDatos(URL_WebService, Parameters, "Panel de Responsable");
                ResponsablesFichaRootObject datos = JsonConvert.DeserializeObject<ResponsablesFichaRootObject>(data);


                // No responsable means the user is not linked to this model: the page is
                // re-enabled, shakes and reports an error.
                if (Equals(datos.data.Responsables.Count, 0))
                {
                    ShakeShakeShake();
                    IsEnabled = true;


                    var result = new MensajeNotificacion("E", "El usuario actual no se encuentra relacionado a un responsable en el modelo seleccionado.");
                    await Navigation.PushPopupAsync(result, true);

                }
                else
                {
                    // On success only the first responsable's `ID` is used. The page stays
                    // disabled because the main page is replaced.
                    CloseAllPopup();
                    IdModelo = IdModeloSeleccionado;
                    var navigateTo = new InfoNavegacion
                    {
                        IdModelo = IdModelo,
                        UsuarioFicha = Usuario,
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        IdResponsable = datos.data.Responsables[0].ID,
                        IdReferencia2 = "0",
                        Administrador = Administrador,
                        IdGrupo = IdGrupo,
                        IdUsuario = IdUsuario
                    };

                    myApp.Current.MainPage = new MenuPage { Detail = new NavigationPage(new ResponsablesFichaTabs(navigateTo)) };
                }


            }
            catch (Exception ex)
            {
                // Failures re-enable the page, shake it and show a retry-neutral error, so the
                // user can tap again.
                ShakeShakeShake();
                IsEnabled = true;
                var result = new MensajeNotificacion("E", "No fue posible verificar los datos.");
                await Navigation.PushPopupAsync(result, true);
            }
        }

        /// <summary>
        /// Needs `OrganizacionesArbolSync.nombreModelo` already set and the `Preferences` keys
        /// stored. Missing keys give null ids, which are then sent as empty form values.
        /// </summary>
        public ObjetosModelo(string idModelo,string idModeloSeleccionado, string tipoObjeto, string administrador)
        {
            InitializeComponent();
            IdModelo = idModelo;
            IdModeloSeleccionado = idModeloSeleccionado;
            TipoObjeto = tipoObjeto;
            Administrador = administrador;
            IdGrupo = Preferences.Get("idGrupo",null);
            IdResponsable = Preferences.Get("IdResponsable", null);
            NombreModelo = OrganizacionesArbolSync.nombreModelo;
            IdUsuario = Preferences.Get("idUsuario",null);
            // The "ConexionPrueba" flag chooses which stored user name is sent as `v_s_UsuarioRel`
            // in both service requests.
            if (Preferences.Get("ConexionPrueba", false))
            {
                Usuario = Preferences.Get("User2", null);
            }
            else
            {
                Usuario = Preferences.Get("UserName", null);
            }
            // The title shows the model name captured at construction.
            lblTitle.Text = NombreModelo;
           
        }
    }
}
