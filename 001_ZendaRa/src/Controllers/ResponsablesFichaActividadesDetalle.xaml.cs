/*
 * Code-behind for an activity detail page that switches between a read-only panel
 * (ControlesConsulta) and an edit panel (ControlesEdicion) for completion percentage, real start
 * and end dates and hours. Editar_Clicked copies the current values into the edit labels. Each
 * edit button opens a Syncfusion picker seeded from its label's text; picker events keep the
 * choice in fields or, for hours, write it straight to the label. btnAceptar and btnCancelar
 * commit or discard per picker by CommandParameter, and btnAplicar copies the edited labels back
 * to the view and posts them to EditarActividades_App. EdicionActiva marks edit mode and makes
 * VerificarPermisos skip its server check.
 */
using ZendaRa.Conexiones;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Pickers;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Globalization;
using System.Xml.Linq;
using System.Threading.Tasks;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaActividadesDetalle : ContentPage
    {
        /// <summary>
        /// Static, so one collection is shared by every instance of this page rather than held per
        /// page.
        /// </summary>
        public static ObservableCollection<ResponsablesMisActividadesDetalleViewModel> detalle { get; set; }
        /// <summary>
        /// Static completion value; Editar_Clicked truncates it to seed porcentaje, so it must
        /// already hold the activity's current percentage before editing starts.
        /// </summary>
        public static decimal Cump { get; set; }

        #region parametros para ficha
        /// <summary>
        /// Plain string parameters of the activity; several are sent unchanged as form values to
        /// the web services, and Inicio, Fin, HoraInicio and HoraFin are both the source of the
        /// edit labels and are overwritten by btnAplicar.
        /// </summary>
        public string Descripcion, PermisosEdicion, Inicio, Fin, InicioEstimada, FinEstimada, HoraInicio, HoraFin, TimeStamp, IdModelo, IdActividad, IdInterno, IdReferencia,
            TFormas, IdReferencia2, TipoRelacion2, IdModeloSeleccionado, TipoObjeto, Administrador, IdGrupo, IdUsuario, CumplimientoResponsable;
        /*parametros de edición*/
        public bool Propuesto { get; set; }// Viene desde 'Welretro_MvActividades_Responsables'
        public bool permiteEditar { get; set; }// Indica que la ficha se encuentra en modo de edición
        public bool EdicionActiva { get; set; }// Cambia a 'true' cuando se va a editar la ficha
        #endregion parametros para ficha

        /// <summary>
        /// Percentage accepted so far; porcentaje_Clicked uses its integer part as the picker
        /// index, so it needs to stay within 0 to 100.
        /// </summary>
        public decimal porcentaje { get; set; }
        /// <summary>
        /// Percentage last highlighted in the picker, held apart from porcentaje so that Cancelar
        /// can discard it.
        /// </summary>
        public decimal nuevoPorcentaje { get; set; }
        /// <summary>
        /// Rebuilt on every opening of the percentage picker.
        /// </summary>
        public List<int> valoresPorcentaje;
        /// <summary>
        /// Dates chosen in the pickers, held here until the matching Aceptar writes them into the
        /// labels.
        /// </summary>
        DateTime dtFechaInicial, dtFechaFinal;
        TimeSpan tsHoraInicial;
        
        private async void btnDescripcion_Clicked(object sender, EventArgs e)
        {
            // Shows the description text with the activity's displayed name as the popup title.
            VerDescripcion page = new VerDescripcion { LblText = { Text = Descripcion }, LblTitle = { Text = Actividad.Text } };
            await PopupNavigation.PushAsync(page);
        }// Genera popup para visualizar descripción de la actividad.

        private async Task<string> VerificarPermisos()
        {
            // While an edit is active no request is made and the literal string "false" is
            // returned instead.
            if (!EdicionActiva)
            {
                // Relative path; turning it into a full address is left to
                // VerificarDatos.VerificaDatosWS.
                string uri = "/wswelretro/wswelretro.asmx/Obtiene_Seguridad_Entidad_App";
                var parameters = new Dictionary<string, string>
	            {
	                { "v_l_IdModelo", IdModelo },
	                { "v_l_IdGrupo", IdGrupo },
	                { "v_l_IdTipo", "186" },// 186 es el tipo de modelo de entrada para actividades
	                { "v_l_IdReferencia", IdActividad },// En este caso es el IdEntidad de la Actividad
	                { "v_l_Operacion", "1" }// Operación 1 para asignación y 3 para visualización
	            };
                // Keys and values are URL-encoded and joined with '&' to form an
                // application/x-www-form-urlencoded body.
                var DatosForm = string.Join("&", parameters.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value)));
                var content_str = new StringContent(DatosForm, Encoding.UTF8, "application/x-www-form-urlencoded");

                VerificarDatos vericarDatos = new VerificarDatos();
                return await vericarDatos.VerificaDatosWS(uri, content_str, "Actividades - Permisos");
            }
            else
                return "false";
        }// Verifica permisos de OBS a través del web service Obtiene_Seguridad_Entidad_App

        private async void Editar_Clicked(object sender, EventArgs e)
        {
            // Disabled until the edit ends through CancelarCambios or btnAplicar, both of which
            // enable it again.
            Editar.IsEnabled = false;
            EdicionActiva = true;
            #region           
            // The read-only panel fades out before it is hidden, and the edit panel is made
            // visible before it fades in.
            await ControlesConsulta.FadeTo(0, 250, Easing.CubicOut);
            ControlesConsulta.IsVisible = false;

            permiteEditar = true;
                #region "Llenado de Componentes para Edición"
            // Drops the fraction without rounding, for example 37.6 becomes 37.
            porcentaje = decimal.Truncate(Cump);
            // The edit label starts with the text already shown, so the percentage display keeps
            // its existing format until a new value is accepted.
            porcActual.Text = Cumplimiento.Text;

            fechaInicial.Text = Inicio;
            fechaFinal.Text = Fin;
            horaInicial.Text = HoraInicio;
            horaFinal.Text = HoraFin;
                #endregion
                ControlesEdicion.IsVisible = true;
                await ControlesEdicion.FadeTo(100, 1000, Easing.CubicIn);
            #endregion
        }// Habilita parámetros de la actividad actual.

        private void porcentaje_Clicked(object sender, EventArgs e)
        {
            decimal n = decimal.Truncate(porcentaje);
            // Holds the 101 values 0 to 100, so each item's index equals its value and a
            // percentage can be selected by index directly.
            valoresPorcentaje = Enumerable.Range(0, 101).ToList();
            porcentajePicker.ItemsSource = valoresPorcentaje;
            // For porcentaje 37.6, n is 37 and index 37 selects the value 37.
            porcentajePicker.SelectedIndex = (int)n;
            porcentajePicker.IsOpen = true;            
        }// Habilita el picker para seleccionar el porcentaje.

        private void fechaInicial_Clicked(object sender, EventArgs e)
        {
            CultureInfo culture = new CultureInfo("es-ES");

            // The label text is read with the es-ES culture, day first, matching the dd/MM/yyyy
            // text that btnAceptar writes.
            fechaInicialPicker.Date = DateTime.Parse(fechaInicial.Text, culture);
            // Capping the start date at the current end date keeps the start from passing the end;
            // fechaFinal_Clicked sets the mirror limit.
            fechaInicialPicker.MaximumDate = DateTime.Parse(fechaFinal.Text, culture);
            fechaInicialPicker.IsOpen = true;
        }// Habilita el picker para seleccionar la fecha inicio.

        private void fechaFinal_Clicked(object sender, EventArgs e)
        {
            CultureInfo culture = new CultureInfo("es-ES");

            fechaFinalPicker.Date = DateTime.Parse(fechaFinal.Text, culture);
            fechaFinalPicker.MinimumDate = DateTime.Parse(fechaInicial.Text, culture);
            fechaFinalPicker.IsOpen = true;
        }// Habilita el picker para seleccionar la fecha fin.

        private void btnHoraInicial_Clicked(object sender, EventArgs e)
        {
            // Read back with the current culture, in the hh:mm tt form that the TimeSelected
            // handlers write.
            TimeSpan imported = Convert.ToDateTime(horaInicial.Text).TimeOfDay;
            horaInicialPicker.Time = imported;
            horaInicialPicker.IsOpen = true;
        }// Habilita el picker para seleccionar la hora inicial.

        private void btnHoraFinal_Clicked(object sender, EventArgs e)
        {
            TimeSpan imported = Convert.ToDateTime(horaFinal.Text).TimeOfDay;
            horaFinalPicker.Time = imported;
            horaFinalPicker.IsOpen = true;
        }// Habilita el picker para seleccionar la hora final.

        #region Abre y cierra pickers de acuerdo a la seleccion
        private void fechaInicial_DateSelected(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            // Only kept here; the label does not change until AceptarFechaInicial runs.
            dtFechaInicial = Convert.ToDateTime(e.NewValue);            
        }// Guarda la fecha inicial seleccionada.

        private void fechaFinal_DateSelected(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            dtFechaFinal = Convert.ToDateTime(e.NewValue);            
        }// Guarda la fecha final seleccionada.

        private void horaInicialPicker_TimeSelected(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            // The new value goes through a string and back into a DateTime, keeping only its time
            // of day.
            TimeSpan imported = Convert.ToDateTime(e.NewValue.ToString()).TimeOfDay;
            DateTime datetimevar = DateTime.Today.Add(imported);
            // Twelve-hour text, for example 14:30 becomes 02:30 followed by the culture's PM
            // marker. The hour pickers have no Aceptar case, so the label changes as soon as a
            // time is selected.
            horaInicial.Text = datetimevar.ToString("hh:mm tt");
        }// Muestra la hora inicial seleccionada.

        private void horaFinalPicker_TimeSelected(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            TimeSpan imported = Convert.ToDateTime(e.NewValue.ToString()).TimeOfDay;
            DateTime datetimevar = DateTime.Today.Add(imported);
            horaFinal.Text = datetimevar.ToString("hh:mm tt");
        }// Muestra la hora final seleccionada.

        private void porcentajePicker_SelectionChanged(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            // Kept separately from porcentaje until AceptarPorcentaje, so that cancelling leaves
            // the accepted value as it was.
            nuevoPorcentaje = Convert.ToDecimal(e.NewValue);
        }// Guarda el porcentaje seleccionado.
        #endregion

        #region Operaciones de Aceptar y Cancelar datos de lo seleccionado

        private void btnAceptar_Clicked(object sender, EventArgs e)
        {            
            // One handler serves every Aceptar button; the CommandParameter string chooses the
            // picker, and an unmatched value does nothing.
            switch (((SfButton)sender).CommandParameter as string)
            {
                case "AceptarPorcentaje":
                    // Format "n" gives two decimals, so 45 shows as "45.00%"; btnAplicar relies on
                    // this four-character tail.
                    porcActual.Text = nuevoPorcentaje.ToString("n") + "%";
                    porcentaje = Convert.ToDecimal(nuevoPorcentaje);
                    porcentajePicker.IsOpen = false;
                    break;
                case "AceptarFechaInicial":
                    // Written day first so the es-ES parse in fechaInicial_Clicked and the
                    // dd/MM/yyyy format sent to the server read it back the same way.
                    fechaInicial.Text = String.Format("{0:dd/MM/yyyy}", dtFechaInicial);
                    fechaInicialPicker.IsOpen = false;
                    break;
                case "AceptarFechaFinal":
                    fechaFinal.Text = String.Format("{0:dd/MM/yyyy}", dtFechaFinal);
                    fechaFinalPicker.IsOpen = false;
                    break;
            }
        }// Aceptar datos seleccionados de cada control.

        private async void btnCancelar_Clicked(object sender, EventArgs e)
        {
            // Individual pickers just close and their held values are ignored; CancelarCambios
            // leaves edit mode entirely without touching the shown values.
            switch (((SfButton)sender).CommandParameter as string)
            {
                case "CancelarPorcentaje":
                    porcentajePicker.IsOpen = false;
                    break;
                case "CancelarFechaInicial":
                    fechaInicialPicker.IsOpen = false;
                    break;
                case "CancelarFechaFinal":
                    fechaFinalPicker.IsOpen = false;
                    break;
                case "CancelarHoraInicial":
                    horaInicialPicker.IsOpen = false;
                    break;
                case "CancelarHoraFinal":
                    horaFinalPicker.IsOpen = false;
                    break;
                case "CancelarCambios":
                    await ControlesEdicion.FadeTo(0, 250, Easing.CubicIn);
                    ControlesEdicion.IsVisible = false;                    
                    ControlesConsulta.IsVisible = true;
                    // Mirror of the sequence in Editar_Clicked, restoring the read-only panel and
                    // enabling Editar again.
                    await ControlesConsulta.FadeTo(100, 1000, Easing.CubicOut);
                    Editar.IsEnabled = true;
                    EdicionActiva = false;
                    break;
            }
        }// Cancelar datos seleccionados de cada control y cerrar popup.

        private async void btnAplicar_Clicked(object sender, EventArgs e)
        {
            // Edited values are copied into the read-only labels and fields before the request is
            // sent.
            Cumplimiento.Text = porcActual.Text;
            Inicio = fechaInicial.Text;
            Fin = fechaFinal.Text;
            HoraInicio = horaInicial.Text;
            HoraFin = horaFinal.Text;            
            fechas_reales.Text = Inicio + " - " + Fin;
            horas.Text = HoraInicio + " - " + HoraFin;
            
            HttpClient clienteHTTP = new HttpClient();
            // In test mode the server and directory come from Server2 and Directory2; otherwise
            // the address combines TipoConexionApp, Server and Directory.
            bool pruebas = Preferences.Get("ConexionPrueba", false);
            string TipoConexion = null, CarpetaServidor = null;
            if (pruebas == true)
            {
                TipoConexion = Preferences.Get("Server2", null);
                CarpetaServidor = Preferences.Get("Directory2", null);
            }
            else
            {
                TipoConexion = Preferences.Get("TipoConexionApp", null) + Preferences.Get("Server", null);
                CarpetaServidor = Preferences.Get("Directory", null);
            }
            // Full address: the connection prefix, then the server folder, then the service path.
            string URIActualizaGrid = TipoConexion + "/" + CarpetaServidor + "/wswelretro/wswelretro.asmx/EditarActividades_App";

            // Hours are shown in the view but only the dates go in this request, tagged with the
            // dd/MM/yyyy format they were written in.
            var parameters = new[]
            {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),// Modelo en el que se encuentra la actividad a editar
                new KeyValuePair<string, string>("v_l_IdActividad", IdActividad),// Actividad que se va a editar
                new KeyValuePair<string, string>("v_l_IDInterno", IdInterno),// Id Interno en la relación
                new KeyValuePair<string, string>("v_l_IDReferencia", IdReferencia),// Referencia de la relación
                new KeyValuePair<string, string>("v_l_TipoRelacion", TFormas),// Tipo de formas
                new KeyValuePair<string, string>("v_l_IDReferencia2", IdReferencia2),// Id Referencia 2
                new KeyValuePair<string, string>("v_l_TipoRelacion2", TipoRelacion2),// Tipo de relación 2
                new KeyValuePair<string, string>("v_l_Porcentaje",Cumplimiento.Text.Substring(0, Cumplimiento.Text.Length-4)),// Valor porcentaje eliminando los decimales y el simbolo %                        
                new KeyValuePair<string, string>("v_dt_FechaInicial",Inicio),// Fecha Inicial Real
                new KeyValuePair<string, string>("v_dt_FechaFinal",Fin),// Fecha Fin Real
                new KeyValuePair<string, string>("v_s_Timestamp",TimeStamp),
                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                new KeyValuePair<string, string>("v_l_IdUsuario", IdUsuario),
                new KeyValuePair<string, string>("v_s_FormatoFecha", "dd/MM/yyyy")// Formato en que llega la fecha

            };
            // An exception raised anywhere in this block, while building the form, posting or
            // parsing the reply, leads to the catch block.
            try
            {
                // Percentage value: "45.00%" minus its last four characters gives "45".
                var DatosForm = string.Join("&", parameters.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value)));
                var content_str = new StringContent(DatosForm, Encoding.UTF8, "application/x-www-form-urlencoded");
                //llamada al wservice URLwsservice que actualiza registros de la actividad
                HttpResponseMessage response = await clienteHTTP.PostAsync(URIActualizaGrid, content_str);
                string contentString = await response.Content.ReadAsStringAsync();

                // The reply is parsed as XML, and the text of its root element is taken as the
                // activity's new timestamp.
                XElement xmlordenstring = XElement.Parse(contentString);
                string xmlordenstringvalue = xmlordenstring.Value;

                TimeStamp = xmlordenstringvalue;// Actualiza el TimeStamp con el que se recibe de regreso de la edición.
                EdicionActiva = false;
                
                // Conexion runs here on success and again in the catch block on failure.
                Conexion();

                await ControlesEdicion.FadeTo(0, 250, Easing.CubicIn);
                ControlesEdicion.IsVisible = false;
                ControlesConsulta.IsVisible = true;
                await ControlesConsulta.FadeTo(100, 1000, Easing.CubicOut);
                Editar.IsEnabled = true;
            }
            catch (Exception)
            {
                Conexion();
                // On failure an error popup is shown, and the page still returns to the read-only
                // view with edit mode cleared.
                MensajeNotificacion mensaje = new MensajeNotificacion("E", "Ocurrió un problema actualizando los datos en el servidor.");
                await Navigation.PushPopupAsync(mensaje);

                await ControlesEdicion.FadeTo(0, 250, Easing.CubicIn);
                ControlesEdicion.IsVisible = false;
                ControlesConsulta.IsVisible = true;
                await ControlesConsulta.FadeTo(100, 1000, Easing.CubicOut);
                Editar.IsEnabled = true;
                EdicionActiva = false;
            } 
        }// Aceptar los cambios hechos a través del botón dentro del popup y cerrar popup.
        #endregion
    }
}
