/*
 * Handles the task page's loading and its save action. The constructor hides the hour-editing
 * controls. OnAppearing copies the task's identifiers from the parent tab container and calls
 * Conexion. btnAplicar_Clicked posts the edited percentage, notes and dates as a form to the
 * EditarTareas_App web method and stores the XML value it gets back as TimeStamp, which goes out
 * with the next save. On success and on failure alike, the save reruns Conexion, swaps the edit
 * controls for the read-only ones and re-enables Editar.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using ZendaRa.PopUps;
using Rg.Plugins.Popup.Extensions;
using ZendaRa.Tabs;

namespace ZendaRa.Controllers
{
    public partial class PlanesTareas : ContentPage
    {

        private async void btnAplicar_Clicked(object sender, EventArgs e)
        {
            // Editar stays disabled until the request and both fade animations finish, so a second
            // edit cannot start while this one is still being saved.
            Editar.IsEnabled = false;
            // The read-only fields take the entered values before the server has answered.
            Cumplimiento.Text = porcActual.Text;
            Inicio = fechaInicial.Text;
            Fin = fechaFinal.Text;
            FechasReales.Text = Inicio + " - " + Fin; 

            HoraInicio = horaInicial.Text;
            HoraFin = horaFinal.Text;
            Nota = entNotas.Text;

            string InputHoraInicio = DateTime.ParseExact(HoraInicio, "hh:mm tt", null).ToLongTimeString();
            string InputHoraFin = DateTime.ParseExact(HoraFin, "hh:mm tt", null).ToLongTimeString();

            // The dd/MM/yyyy text is reformatted as MM-dd-yyyy, and the hour text is turned into
            // the long time string.
            string InputInicio = DateTime.ParseExact(Inicio, "dd/MM/yyyy", null).ToString("MM-dd-yyyy");
            string InputFin = DateTime.ParseExact(Fin, "dd/MM/yyyy", null).ToString("MM-dd-yyyy");

            HttpClient client = new HttpClient();

            // With ConexionPrueba set, the Server2 and Directory2 settings are used. Otherwise
            // TipoConexionApp is prefixed to Server and Directory is used.
            bool conexionPrueba = (Xamarin.Essentials.Preferences.Get("ConexionPrueba",false));

            var idUsuario = Xamarin.Essentials.Preferences.Get("idUsuario", null);
            string Directory = null;
            string strServer = null;

            if (Equals(conexionPrueba, true))
            {
                strServer = Xamarin.Essentials.Preferences.Get("Server2", null);
                Directory = Xamarin.Essentials.Preferences.Get("Directory2", null);
            }
            else
            {
                strServer = Xamarin.Essentials.Preferences.Get("TipoConexionApp", null) + Xamarin.Essentials.Preferences.Get("Server", null);
                Directory = Xamarin.Essentials.Preferences.Get("Directory", null);
            }

            // The URL is the server, a slash, the directory and then the fixed service path.
            string strUrl = strServer + '/' + Directory + "/wswelretro/wswelretro.asmx/EditarTareas_App";

            // Trailing percent signs are trimmed from the percentage, so "75%" is sent as "75".
            // The dates go in their dd/MM/yyyy form, matching v_s_FormatoFecha, and TimeStamp
            // carries the value kept from the previous save.
            var parameters = new[]{
                 new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                 new KeyValuePair<string, string>("v_l_IdPlan", IdReferencia2),
                 new KeyValuePair<string, string>("v_l_IdTarea", IdReferencia),
                 new KeyValuePair<string, string>("v_l_Porcentaje", Cumplimiento.Text.TrimEnd('%')),
                 new KeyValuePair<string, string>("v_s_Notas", entNotas.Text),

                 new KeyValuePair<string, string>("v_dt_FechaInicial", Inicio),
                 new KeyValuePair<string, string>("v_dt_FechaFinal", Fin),
                 new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                 new KeyValuePair<string, string>("v_l_IdUsuario", idUsuario),
                
                 new KeyValuePair<string, string>("v_s_FormatoFecha", "dd/MM/yyyy"),
                 new KeyValuePair<string, string>("v_l_hora", "1"),
                 new KeyValuePair<string, string>("v_s_TIMESTAMP", TimeStamp),
                

        };
            try
            {
                // Each key and value is URL-encoded and the pairs are joined with "&", giving a
                // body of the form key1=value1&key2=value2.
                var encodedItems = parameters.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value));
                var encodedContent = new StringContent(string.Join("&", encodedItems), null, "application/x-www-form-urlencoded");

                var sr = await client.PostAsync(strUrl, encodedContent);
                var srContentString = (await sr.Content.ReadAsStringAsync());
                // The response must be a single XML element whose text is the new timestamp. A
                // body that does not parse as XML throws and lands in the catch.
                var result = XElement.Parse(srContentString);
                var value = result.Value;

                TimeStamp = value;

                EdicionActiva = false;

                Conexion();

                await ControlesEdicion.FadeTo(0, 250, Easing.CubicIn);
                ControlesEdicion.IsVisible = false;

                ControlesConsulta.IsVisible = true;
                await ControlesConsulta.FadeTo(100, 1000, Easing.CubicOut);
                Editar.IsEnabled = true;

            }
            catch (Exception x)
            {
                // The failure path reruns Conexion and shows an error popup. It then restores the
                // same read-only view as the success path and leaves edit mode.
                Conexion();
                MensajeNotificacion PopUpNotificacion = new MensajeNotificacion("E", "Ocurrió un problema actualizando los datos en el servidor.");
                await Navigation.PushPopupAsync(PopUpNotificacion);

                await ControlesEdicion.FadeTo(0, 250, Easing.CubicIn);
                ControlesEdicion.IsVisible = false;

                ControlesConsulta.IsVisible = true;
                await ControlesConsulta.FadeTo(100, 1000, Easing.CubicOut);
                Editar.IsEnabled = true;

                EdicionActiva = false;
            }



        }

        /// <summary>
        /// The page must sit inside TabsDinamicos. With any other parent, Tab is null and the first
        /// property read throws, so the catch hides the busy indicator and shows a retry message.
        /// </summary>
        protected override async void OnAppearing()              //OnAppearing para la carga de la pagina
        {

            Editar.IsEnabled = false;
            
            try
            {
                var Tab = this.Parent as TabsDinamicos;

                TipoObjeto = Tab.TipoObjeto;
                IdModelo = Tab.IdModelo;
                IdReferencia = Tab.IdReferencia;
                IdReferencia2 = Tab.IdReferencia2;
                IdRegistro = Tab.IdRegistro;
                PlanPropuesto = Tab.Propuesto;
                TareaPadre = Tab.TareaPadre;
                IdModeloSeleccionado = Tab.IdModeloSeleccionado;
                Administrador = Tab.Administrador;
                IdGrupo = Tab.IdGrupo;

                Conexion();
            }
            catch (Exception)
            {
                var PopUpNotificacion = new MensajeNotificacion("E", "Ocurrio un problema al procesar los datos de la Tarea.");
                await Navigation.PushPopupAsync(PopUpNotificacion);
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "Ocurrió un problema, por favor intente de nuevo.";
            }

            // The base method runs after loading, whether it worked or not.
            base.OnAppearing();
        }

        public PlanesTareas()
        {

            InitializeComponent();
            Editar.IsEnabled = false;

            var EditarHorarios = (Xamarin.Essentials.Preferences.Get("EditarHorasTareas", true));

            // The stored EditarHorasTareas preference is overwritten with false. As a result the
            // label, entry and button for both start and end hours are always hidden.
            EditarHorarios = false;
            lblHoraInicial.IsVisible = EditarHorarios;
            horaInicial.IsVisible = EditarHorarios;
            btnHoraInicial.IsVisible = EditarHorarios;

            lblHoraFinal.IsVisible = EditarHorarios;
            horaFinal.IsVisible = EditarHorarios;
            btnHoraFinal.IsVisible = EditarHorarios;


        }

    }
}
