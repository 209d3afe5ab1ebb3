/*
 * Shows a dashboard page in a web view and turns messages from that page's JavaScript into native
 * navigation. The constructor copies the navigation context into public fields, registers
 * ProcesarDatos as the web view's action callback, then loads the URL. Each message names a model,
 * an object type and an object id. ProcesarDatos first asks a web service, through
 * VerificarPermisos, whether the user's group may view that object. Only then does it push the
 * matching detail page, reusing the context fields that were captured at construction.
 */
using ZendaRa.ViewModel;
using ImageCircle.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TablerosDetalle : ContentPage
    {
        /// <summary>
        /// Navigation context copied from the InfoNavegacion passed to the constructor.
        /// IdModeloSeleccionado, IdUsuario, Administrador and IdGrupo are forwarded unchanged to
        /// every page opened from here; IdGrupo also goes in the permission request.
        /// </summary>
        public string IdModelo;
        public string TipoObjeto;
        public string IdModeloSeleccionado;
        public string URL;        //variable para pasar el URL del tablero
        public string Administrador;
        public string IdGrupo;
        public string IdUsuario;

        public TablerosDetalle(InfoNavegacion info)
        {
            InitializeComponent();

            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            URL = info.URL;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
            IdUsuario = info.IdUsuario;

            // The callback is registered before Uri is set, so the handler is already attached
            // when the page is assigned.
            WebView1.RegisterAction(data => ProcesarDatos(data));
            WebView1.Uri = URL;
        }

        // <summary>
        //    Se ejecuta al presionar el boton Modelos.
        // </summary>
        //  <param name="sender"></param>
        //  <param name="e"></param>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            // Uses the page's own context fields, not any model id that later arrives from
            // JavaScript.
            var popupFiltros = new PopUps.ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador);
            await Navigation.PushPopupAsync(popupFiltros);
        }

        /// <summary>
        /// Procesar los datos recibidos desde Javascript.
        /// </summary>
        /// <param name="data"></param>
        private async void ProcesarDatos(string data)
        {
            // Any failure in parsing, the permission call or building the page info lands in the
            // catch below and shows a generic error popup.
            try
            {
                char[] delimitador = new char[] { ',', ';', '\t'};
                // Comma, semicolon and tab are all accepted as separators, so "12,3,45", "12;3;45"
                // and "12\t3\t45" split the same way.
                string[] separada = data.Split(delimitador); 

                // Fields past the third are ignored. With fewer than three fields, indexing throws
                // and the catch shows the error popup.
                string idModelo = separada[0];
                string tipoObjeto = separada[1];
                string idObjeto = separada[2];                    

                // The model id comes from the message, not from the IdModelo field, so a dashboard
                // can link to objects in another model.
                var Permiso = await VerificarPermisos(idModelo, tipoObjeto, idObjeto);

                // Only the exact lowercase string "true" grants access. Any other reply, including
                // "True" or an empty string, goes to the no-permission popup.
                if (string.Equals(Permiso, "true") == true)
                {
                    // A type with no matching case, such as "5", falls through the switch. It does
                    // nothing and shows no popup.
                    switch (tipoObjeto)
                    {
                        case "1": //Envía a la vista de objetivos (arbol)
                            // The tree view gets IdReferencia "-1" and no TipoObjeto or object id,
                            // so it opens at model level whatever id was sent.
                            var infoArbol = new InfoNavegacion
                            {
                                IdModelo = idModelo,
                                IdReferencia = "-1",
                                IdModeloSeleccionado = IdModeloSeleccionado,
                                IdUsuario = IdUsuario,
                                Administrador = Administrador,
                                IdGrupo = IdGrupo
                            };
                            // Each page push is queued on the UI thread, since this method runs
                            // from the web view's callback.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.PushAsync(new ObjetivosArbol(infoArbol), true);
                            });
                            break;

                        case "2": //Envía a la vista de objetivos (Tabs)
                            // Types 2, 3, 4 and 16 all open TabsDinamicos and differ only in
                            // TipoObjeto. The parent reference and IdRegistro are set to "0". For
                            // "12,3,45" the indicator page gets IdModelo "12", TipoObjeto "3" and
                            // IdReferencia "45".
                            var infoObjetivo = new InfoNavegacion
                            {
                                IdModelo = idModelo,
                                IdModeloSeleccionado = IdModeloSeleccionado,
                                TipoObjeto = "2", //Objetivos
                                IdReferencia = idObjeto, //IdObjetivo
                                IdReferencia2 = "0", //Objetivo padre
                                IdRegistro = "0",
                                IdUsuario = IdUsuario,
                                Administrador = Administrador,
                                IdGrupo = IdGrupo
                            };
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.PushAsync(new Tabs.TabsDinamicos(infoObjetivo), true);
                            });
                            break;

                        case "3": //Envía a la vista de indicadores
                            var infoIndicador = new InfoNavegacion
                            {
                                IdModelo = idModelo, //IdModelo
                                IdReferencia = idObjeto, //IdIndicador
                                IdReferencia2 = "0", //IdObjetivo Padre
                                TipoObjeto = "3", //Indicador
                                IdRegistro = "0",
                                IdModeloSeleccionado = IdModeloSeleccionado,
                                IdUsuario = IdUsuario,
                                Administrador = Administrador,
                                IdGrupo = IdGrupo
                            };
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.PushAsync(new Tabs.TabsDinamicos(infoIndicador), true);
                            });
                            break;

                        case "4"://Envía a la vista de planes de accion
                            var infoPlan = new InfoNavegacion
                            {
                                IdModelo = idModelo, //IdModelo
                                IdReferencia = idObjeto, //IdPlanAccion
                                IdReferencia2 = "0", //IdObjetivo
                                TipoObjeto = "4", //Plan de accion
                                IdRegistro = "0",
                                IdModeloSeleccionado = IdModeloSeleccionado,
                                IdUsuario = IdUsuario,
                                Administrador = Administrador,
                                IdGrupo = IdGrupo
                            };
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.PushAsync(new Tabs.TabsDinamicos(infoPlan), true);
                            });
                            break;

                        case "16": //Envía a la vista de Presentaciones
                            var infoPres = new InfoNavegacion
                            {
                                IdModelo = idModelo, //IdModelo-
                                IdReferencia = idObjeto, //IdPresentacion
                                IdReferencia2 = "0",
                                TipoObjeto = "16", //Presentaciones
                                IdRegistro = "0",
                                IdModeloSeleccionado = IdModeloSeleccionado,
                                IdUsuario = IdUsuario,
                                Administrador = Administrador,
                                IdGrupo = IdGrupo
                            };
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.PushAsync(new Tabs.TabsDinamicos(infoPres), true);
                            });
                            break;
                    }
                }
                else //sin permisos
                {
                    // "W" and "E" are the severity codes passed to MensajeNotificacion, used here
                    // for the permission warning and the error case.
                    var popup = new PopUps.MensajeNotificacion("W", "No cuenta con los permisos para consultar el detalle.");
                    await Navigation.PushPopupAsync(popup);
                }
            }
            catch (Exception)
            {
                var popup = new PopUps.MensajeNotificacion("E", "Ocurrió un problema procesando los datos.");
                await Navigation.PushPopupAsync(popup);
            }
        }

        /// <summary>
        /// Verifica los permisos I,U o G que el usuario tiene para el codigo.
        /// </summary>
        /// <param name="idModelo"></param>
        /// <param name="tipoObjeto"></param>        
        /// <param name="idReferencia"></param>
        /// <returns></returns>
        private async Task<string> VerificarPermisos(string idModelo, string tipoObjeto, string idReferencia)
        {
            // The path is relative. The shown code passes it as-is to VerificaDatosWS, and how it
            // becomes a full URL is not shown here.
            string url = "/wswelretro/wswelretro.asmx/Obtiene_Seguridad_Entidad_App";
            // Operation "3" is fixed for every check. The group comes from the page field, while
            // model, type and reference come from the parsed message.
            var data = new[]
            {
                new KeyValuePair<string, string>("v_l_IdModelo", idModelo),
                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                new KeyValuePair<string, string>("v_l_IdTipo", tipoObjeto),
                new KeyValuePair<string, string>("v_l_IdReferencia", idReferencia),
                new KeyValuePair<string, string>("v_l_Operacion", "3")
            };
            // Builds a form-encoded body by URL-encoding each key and value separately. For model
            // "12" the body starts "v_l_IdModelo=12&v_l_IdGrupo=". A null value encodes to null
            // and concatenates as an empty value.
            string urlParameters = string.Join("&",
                    data.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value)));
            // A null encoding lets StringContent use its default, UTF-8.
            var httpContent = new StringContent(urlParameters, null, "application/x-www-form-urlencoded");

            Conexiones.VerificarDatos datos = new Conexiones.VerificarDatos();
            // The result string is returned unchanged, and the caller compares it with "true". Any
            // exception from the call propagates to ProcesarDatos' catch.
            var validacion = await datos.VerificaDatosWS(url, httpContent, "Permisos");
            return validacion;
        }

        // <summary>
        //    Regresa a la pagina anterior.
        // </summary>
        // <param name="sender"></param>
        //  <param name="e"></param>
        private void OnBackButtonClicked(object sender, EventArgs e)
        {
            // Moves back only inside the web view's history. On the first page it does nothing and
            // does not leave this screen.
            if (WebView1.CanGoBack)
            {
                WebView1.GoBack();
            }
        }

        // <summary>
        //    Va hacia adelante en la pagina.
        // </summary>
        // <param name="sender"></param>
        //  <param name="e"></param>
        private void OnForwardButtonClicked(object sender, EventArgs e)
        {
            // Does nothing when there is no forward history.
            if (WebView1.CanGoForward)
            {
                WebView1.GoForward();
            }
        }

        // <summary>
        //    Se ejecuta antes de navegar.
        // </summary>
        // <param name="sender"></param>
        //  <param name="e"></param>
        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        // <summary>
        //    Se ejecuta al navegar.
        // </summary>
        // <param name="sender"></param>
        //  <param name="e"></param>
        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Runs after every completed navigation. The first one swaps the loading indicator for
            // the web view, and later ones leave it visible.
            ActIndicador.IsVisible = false;
            WebView1.IsVisible = true;
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The "Conexion" message is sent with this page as sender before the modal is popped,
            // so subscribers are notified before the page closes.
            MessagingCenter.Send<TablerosDetalle>(this, "Conexion");
            await Navigation.PopModalAsync();
        }
    }
}
