/*
 * Shows one task of a plan and lets the user edit its progress percentage, real dates, start and
 * end times, and notes. Conexion posts the task identifiers to the web service and fills the
 * read-only labels. It also stores formatted strings in fields such as Inicio, Fin, HoraInicio,
 * HoraFin, Nota and TimeStamp, rebuilds the shared permission list and decides whether Editar is
 * enabled. EditarValores then copies those fields into the edit controls and unlocks each picker
 * according to the first permission row, so it depends on Conexion having run first. Picker
 * handlers hold pending values, and the accept and cancel buttons dispatch on their
 * CommandParameter to commit or discard them.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using Rg.Plugins.Popup.Extensions;

namespace ZendaRa.Controllers
{
    public partial class PlanesTareas : ContentPage
    {
        /// <summary>
        /// Holds the text "true" or "false", set by Conexion from the first permission row and
        /// compared as a string when deciding whether Editar is enabled.
        /// </summary>
        public string PermisosEdicion;
        public string Inicio;
        public string Fin;
        public string InicioEstimada;
        public string FinEstimada;
        public string HoraInicio;
        public string HoraFin;
        /// <summary>
        /// Last CAMPOSTAMP received for the task. Conexion compares it with the fresh one on each
        /// reload to tell the user whether another user changed the record. When it holds the exact
        /// save-conflict text checked in Conexion, an error popup is shown instead.
        /// </summary>
        public string TimeStamp;
        public string Nota;
        public string TipoObjeto;
        /// <summary>
        /// IdReferencia is sent as the task id and IdReferencia2 as the plan id in both web service
        /// requests.
        /// </summary>
        public string IdReferencia;
        public string IdReferencia2;
        public string IdRegistro;
        public string IdModelo;
        public string Administrador;
        public string IdModeloSeleccionado;
        public string IdGrupo;
        /// <summary>
        /// When true, Editar_Clicked refuses to enter edit mode and shows a warning instead.
        /// </summary>
        public bool PlanPropuesto;
        /// <summary>
        /// When true, Conexion keeps Editar disabled whatever the permissions say.
        /// </summary>
        public bool TareaPadre;

        /// <summary>
        /// Rebuilt as 0..100 each time the percentage picker opens, so an item's index equals its
        /// value and SelectedIndex can be set straight from the percentage.
        /// </summary>
        public List<int> valoresPorcentaje;

        public static ObservableCollection<PlanesTareasViewModel> detalleTarea { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance of the page. Conexion replaces it only when
        /// the response carries permission rows, and only element 0 is read.
        /// </summary>
        public static ObservableCollection<PlanesTareasSeguridadViewModel> seguridadTareas { get; set; }
        /// <summary>
        /// Latest completion value from the server, refreshed by both Conexion and
        /// ActualizarColorGauge. Being static, it survives across page instances.
        /// </summary>
        public static decimal Cump { get; set; }
        public bool permiteEditar { get; set; }
        /// <summary>
        /// True while the edit panel is shown. This stops a reload in Conexion from re-enabling
        /// Editar mid-edit, and CancelarCambios resets it.
        /// </summary>
        public bool EdicionActiva { get; set; }
        /// <summary>
        /// Working percentage during editing. It is seeded from Cump when editing starts and
        /// replaced only when the picker selection is accepted.
        /// </summary>
        public decimal porcentaje { get; set; }
        /// <summary>
        /// Pending picker selection, which is committed to porcentaje only by the AceptarPorcentaje
        /// button.
        /// </summary>
        public decimal nuevoPorcentaje { get; set; }

        /// <summary>
        /// Pending start time. It is set when the picker opens and on each selection, and written
        /// to horaInicial only after btnAceptarHoraInicial validates it.
        /// </summary>
        TimeSpan tsHoraInicial;

        private async void Editar_Clicked(object sender, EventArgs e)
        {
            if (!PlanPropuesto) {
                EditarValores();
            } else {
                MensajeNotificacion Mensaje = new MensajeNotificacion("W", "No se puede editar el registro, ya que se encuentra dentro del flujo de propuestos.");
                await Navigation.PushPopupAsync(Mensaje);
            }
        }

        /// <summary>
        /// The read-only panel fades out before it is hidden, then the edit panel is filled from
        /// the fields saved by Conexion. If Conexion has not filled seguridadTareas, the index on
        /// element 0 throws.
        /// </summary>
        private async void EditarValores()
        {
            Editar.IsEnabled = false;
            EdicionActiva = true;
            await ControlesConsulta.FadeTo(0, 250, Easing.CubicOut);
            ControlesConsulta.IsVisible = false;
            permiteEditar = true;
            fechaInicial.Text = Inicio;
            fechaFinal.Text = Fin;
            porcActual.Text = Cumplimiento.Text;
            // Truncation keeps the picker index whole, for example Cump 45.7 becomes 45, which
            // porcentaje_Clicked later uses as SelectedIndex.
            porcentaje = decimal.Truncate(Cump);
            horaInicial.Text = HoraInicio;
            horaFinal.Text = HoraFin;
            entNotas.Text = Nota;

            // Each right in the first permission row unlocks one control. Controls without the
            // right keep whatever state the page markup gives them.
            if (seguridadTareas[0].CambiaCumplimiento)
            {
                btnPorcentaje.IsEnabled = true;
            }
            if (seguridadTareas[0].FechaIniReal)
            {
                btnFechaInicial.IsEnabled = true;
            }
            if (seguridadTareas[0].FechaFinReal)
            {
                btnFechaFinal.IsEnabled = true;
            }
            if (seguridadTareas[0].Notas)
            {
                entNotas.IsReadOnly = false;
            }

            ControlesEdicion.IsVisible = true;
            await ControlesEdicion.FadeTo(100, 1000, Easing.CubicIn);
        }

        /// <summary>
        /// Loads the task and its permission rows, then refreshes every label, the gauge and the
        /// concurrency stamp. Any failure, including a missing task row, ends in the catch block,
        /// which shows an error message.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                var urlWebService = "/wswelretro/wswelretro.asmx/Obtiene_TareasPlanes_App";

                // The parent task id is always sent as "0". The same set of parameters is sent by
                // ActualizarColorGauge.
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdPlan", IdReferencia2),
                    new KeyValuePair<string, string>("v_l_IdTareaPadre", "0"),
                    new KeyValuePair<string, string>("v_l_IdTarea", IdReferencia),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo)
                });

                ConexionWebService conexionWebService = new ConexionWebService();
                string responseGet = await conexionWebService.ObtieneDatos(urlWebService, content, "Tareas");

                var res = JsonConvert.DeserializeObject<PlanesTareasRootObject>(responseGet);

                var auxColor = Xamarin.Forms.Color.FromHex(res.data.Tareas[0].ColorHexa);
                
                Cump = Convert.ToDecimal(res.data.Tareas[0].Cumplimiento);
                var auxDuracion = res.data.Tareas[0].Duracion;
                var auxRetraso = res.data.Tareas[0].Atraso;
                // Drops the last three characters of each value, so "15.00" becomes "15". A string
                // shorter than three characters throws and ends in the catch block.
                auxDuracion = auxDuracion.Substring(0, auxDuracion.Length - 3);
                auxRetraso = auxRetraso.Substring(0, auxRetraso.Length - 3);

                Tarea.Text = res.data.Tareas[0].Tarea;
                Cumplimiento.Text = Cump.ToString() + "%";
                DateTime dtInicio = res.data.Tareas[0].Inicio;
                DateTime dtFin = res.data.Tareas[0].Fin;
                DateTime dtInicioEstimada = res.data.Tareas[0].InicioEstimada;
                DateTime dtFinEstimada = res.data.Tareas[0].FinEstimada;

                // The dd/MM/yyyy text stored here is later parsed back with the es-ES culture by
                // the date buttons, so the two formats must stay in step.
                Inicio = String.Format("{0:dd/MM/yyyy}", dtInicio);
                Fin = String.Format("{0:dd/MM/yyyy}", dtFin);
                // A 12-hour clock with an AM/PM designator. The time buttons read this text back
                // with Convert.ToDateTime under the current culture.
                HoraInicio = String.Format("{0:hh:mm tt}", dtInicio);
                HoraFin = String.Format("{0:hh:mm tt}", dtFin);
                string Hora = HoraInicio + " - " + HoraFin;
                Horas.Text = Hora;
                InicioEstimada = String.Format("{0:dd/MM/yyyy}", dtInicioEstimada);
                FinEstimada = String.Format("{0:dd/MM/yyyy}", dtFinEstimada);

                FechasReales.Text = Inicio + " - " + Fin;
                FechasEstimadas.Text = InicioEstimada + " - " + FinEstimada;
                Duracion.Text = auxDuracion + " días";
                Retraso.Text = auxRetraso + " días";
                BarPointer.Value = Convert.ToDouble(res.data.Tareas[0].Cumplimiento);
                BarPointer.Color = auxColor;
                Peso.Text = res.data.Tareas[0].PESO;
                Nota = res.data.Tareas[0].NOTA;

                // On the first load TimeStamp is empty, so no message is shown. On later loads a
                // different CAMPOSTAMP means the record changed since it was last read.
                if (!string.IsNullOrEmpty(TimeStamp))
                {
                    if (Equals(TimeStamp, "Tareas - Editar Datos: No es posible guardar los cambios realizados, ya que el registro fue modificado por otro usuario."))
                    {
                        MensajeNotificacion MensajeError = new MensajeNotificacion("E", "No fue posible guardar los cambios realizados, ya que el registro fue modificado por otro usuario. Se cargará la información actualizada.");
                        await Navigation.PushPopupAsync(MensajeError);
                    } else if (!Equals(TimeStamp, res.data.Tareas[0].CAMPOSTAMP))
                    {
                        MensajeNotificacion MensajeInfo = new MensajeNotificacion("W", "Los datos fueron modificados por otro usuario, por lo que fueron actualizados.");
                        await Navigation.PushPopupAsync(MensajeInfo);
                    }
                }
                // Stored after the comparison so that the next reload compares against this
                // response.
                TimeStamp = res.data.Tareas[0].CAMPOSTAMP;

                if (string.IsNullOrEmpty(Nota))
                {
                    lblNota.IsVisible = false;
                    btnNota.IsVisible = false;
                } else
                {
                    lblNota.IsVisible = true;
                    btnNota.IsVisible = true;
                }

                // Without permission rows, the previous seguridadTareas and the current state of
                // Editar are left unchanged.
                if (res.data.SeguridadTareas != null)
                {
                    seguridadTareas = new ObservableCollection<PlanesTareasSeguridadViewModel>();
                    var Tam = res.data.SeguridadTareas.Count;
                    for (var i = 0; i < Tam; i++)
                    {
                        seguridadTareas.Add(new PlanesTareasSeguridadViewModel
                        {
                            ID_PLAN = res.data.SeguridadTareas[i].ID_PLAN,
                            ID_TAREA = res.data.SeguridadTareas[i].ID_TAREA,
                            ID_GRUPO = res.data.SeguridadTareas[i].ID_GRUPO,
                            Nombre = res.data.SeguridadTareas[i].Nombre,
                            CambiaCumplimiento = res.data.SeguridadTareas[i].CambiaCumplimiento,
                            FechaIniReal = res.data.SeguridadTareas[i].FechaIniReal,
                            FechaFinReal = res.data.SeguridadTareas[i].FechaFinReal,
                            FechaIniEstimada = res.data.SeguridadTareas[i].FechaIniEstimada,
                            FechaFinEstimada = res.data.SeguridadTareas[i].FechaFinEstimada,
                            Peso = res.data.SeguridadTareas[i].Peso,
                            Presupuestado = res.data.SeguridadTareas[i].Presupuestado,
                            Ejecutado = res.data.SeguridadTareas[i].Ejecutado,
                            Hito = res.data.SeguridadTareas[i].Hito,
                            Predecesoras = res.data.SeguridadTareas[i].Predecesoras,
                            Recursos = res.data.SeguridadTareas[i].Recursos,
                            Estados = res.data.SeguridadTareas[i].Estados,
                            Presupuestos = res.data.SeguridadTareas[i].Presupuestos,
                            CamposAdicionales = res.data.SeguridadTareas[i].CamposAdicionales,
                            Notas = res.data.SeguridadTareas[i].Notas,
                            Catalogos = res.data.SeguridadTareas[i].Catalogos,
                            Padre = res.data.SeguridadTareas[i].Padre
                        });
                    }

                    // Editing is allowed when at least one of the four editable rights is present.
                    if (seguridadTareas[0].CambiaCumplimiento || seguridadTareas[0].FechaIniReal || seguridadTareas[0].FechaFinReal || seguridadTareas[0].Notas)
                    {
                        PermisosEdicion = "true";
                    } else
                    {
                        PermisosEdicion = "false";
                    }

                    // For example, a task with TareaPadre false and the Notas right enables
                    // Editar, but only while no edit is already in progress.
                    if (TareaPadre == false && Equals(PermisosEdicion, "true") && EdicionActiva == false)
                    {
                        Editar.IsEnabled = true;
                    } else
                    {
                        Editar.IsEnabled = false;
                    }
                }

                // The content is revealed only after a successful load, so on failure controles
                // keeps its markup state.
                controles.IsVisible = true;
                ActIndicador.IsVisible = false;
            } catch (Exception)
            {
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "Ocurrió un problema al obtener las tareas";
            }
        }

        /// <summary>
        /// Sends the same request as Conexion but refreshes only the gauge value, its colour and
        /// Cump, leaving labels and edit fields untouched.
        /// </summary>
        private async void ActualizarColorGauge()
        {
            try
            {
                var urlWebService = "/wswelretro/wswelretro.asmx/Obtiene_TareasPlanes_App";

                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdPlan", IdReferencia2),
                    new KeyValuePair<string, string>("v_l_IdTareaPadre", "0"),
                    new KeyValuePair<string, string>("v_l_IdTarea", IdReferencia),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo)
                });

                ConexionWebService conexionWebService = new ConexionWebService();
                string responseGet = await conexionWebService.ObtieneDatos(urlWebService, content, "Tareas");

                var res = JsonConvert.DeserializeObject<PlanesTareasRootObject>(responseGet);

                var auxColor = Xamarin.Forms.Color.FromHex(res.data.Tareas[0].ColorHexa);
                BarPointer.Value = Convert.ToDouble(res.data.Tareas[0].Cumplimiento);
                BarPointer.Color = auxColor;
                Cump = Convert.ToDecimal(res.data.Tareas[0].Cumplimiento);
            } catch (Exception)
            {
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "Ocurrió un problema actualizando el color del rango";
            }
        }

        private async void btnNota_Clicked(object sender, EventArgs e)
        {
            VerDescripcion verDescripcion = new VerDescripcion();
            verDescripcion.LblTitle.Text = Tarea.Text;
            verDescripcion.LblText.Text = Nota;
            await Navigation.PushPopupAsync(verDescripcion);
        }

        /// <summary>
        /// For example, porcentaje 62.8 truncates to 62, which selects the item 62 because the list
        /// starts at 0.
        /// </summary>
        private void porcentaje_Clicked(object sender, EventArgs e)
        {
            var auxPorc = decimal.Truncate(porcentaje);
            valoresPorcentaje = Enumerable.Range(0, 101).ToList();
            porcentajePicker.ItemsSource = valoresPorcentaje;
            porcentajePicker.SelectedIndex = (int)auxPorc;
            porcentajePicker.IsOpen = true;
        }

        /// <summary>
        /// Parses the dd/MM/yyyy texts with es-ES and caps the start date at the current final
        /// date, so the start cannot pass the end.
        /// </summary>
        private void btnFechaInicial_Clicked(object sender, EventArgs e)
        {
            CultureInfo culture = new CultureInfo("es-ES");
            fechaInicialPicker.Date = DateTime.Parse(fechaInicial.Text, culture);
            fechaInicialPicker.MaximumDate = DateTime.Parse(fechaFinal.Text, culture);
            fechaInicialPicker.IsOpen = true;
        }

        /// <summary>
        /// Mirrors the start-date button: the final date cannot be earlier than the current start
        /// date.
        /// </summary>
        private void btnFechaFinal_Clicked(object sender, EventArgs e)
        {
            CultureInfo culture = new CultureInfo("es-ES");
            fechaFinalPicker.Date = DateTime.Parse(fechaFinal.Text, culture);
            fechaFinalPicker.MinimumDate = DateTime.Parse(fechaInicial.Text, culture);
            fechaFinalPicker.IsOpen = true;
        }

        /// <summary>
        /// Only records the choice. The label and porcentaje change when AceptarPorcentaje is
        /// pressed.
        /// </summary>
        private void porcentajePicker_SelectionChanged(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            nuevoPorcentaje = Convert.ToDecimal(e.NewValue);
        }

        /// <summary>
        /// The "hh:mm tt" text is parsed to a full DateTime, and TimeOfDay keeps only the time
        /// part.
        /// </summary>
        private void btnHoraInicial_Clicked(object sender, EventArgs e)
        {
            tsHoraInicial = Convert.ToDateTime(horaInicial.Text).TimeOfDay;
            horaInicialPicker.Time = tsHoraInicial;
            horaInicialPicker.IsOpen = true;
        }

        private void btnHoraFinal_Clicked(object sender, EventArgs e)
        {
            var timeHoraFinal = Convert.ToDateTime(horaFinal.Text).TimeOfDay;
            horaFinalPicker.Time = timeHoraFinal;
            horaFinalPicker.IsOpen = true;
        }

        /// <summary>
        /// Updates only the pending value. The label changes after btnAceptarHoraInicial checks it
        /// against the end time.
        /// </summary>
        private void horaInicialPicker_TimeSelected(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            tsHoraInicial = Convert.ToDateTime(e.NewValue.ToString()).TimeOfDay;
        }

        /// <summary>
        /// Unlike the start time, the end time is written to its label as soon as it is selected,
        /// with no comparison against the start time.
        /// </summary>
        private void horaFinalPicker_TimeSelected(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            var timeFinal = Convert.ToDateTime(e.NewValue.ToString()).TimeOfDay;
            DateTime dt = DateTime.Today.Add(timeFinal);
            horaFinal.Text = dt.ToString("hh:mm tt");
        }

        /// <summary>
        /// Commits a pending picker value according to the button's CommandParameter. Parameters
        /// not listed here are ignored.
        /// </summary>
        private void btnAceptar_Clicked(object sender, EventArgs e)
        {
            var auxiliar = (sender as Syncfusion.XForms.Buttons.SfButton).CommandParameter as string;
            if (auxiliar != null)
            {
                switch (auxiliar)
                {
                    case "AceptarPorcentaje":
                        // The "n" format adds grouping and two decimals, so 45 shows as "45.00%"
                        // in cultures using a dot separator.
                        porcActual.Text = String.Format("{0:n}", nuevoPorcentaje) + "%";
                        porcentaje = Convert.ToDecimal(nuevoPorcentaje);
                        porcentajePicker.IsOpen = false;
                        break;
                    case "AceptarFechaInicial":
                        fechaInicial.Text = String.Format("{0:dd/MM/yyyy}", fechaInicialPicker.Date);
                        fechaInicialPicker.IsOpen = false;
                        break;
                    case "AceptarFechaFinal":
                        fechaFinal.Text = String.Format("{0:dd/MM/yyyy}", fechaFinalPicker.Date);
                        fechaFinalPicker.IsOpen = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Closes a picker without committing its pending value. CancelarCambios also leaves edit
        /// mode, but the edit fields keep whatever values were entered.
        /// </summary>
        private async void btnCancelar_Clicked(object sender, EventArgs e)
        {
            var auxiliar = (sender as Syncfusion.XForms.Buttons.SfButton).CommandParameter as string;
            if (auxiliar != null)
            {
                switch (auxiliar)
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
                    case "CancelarCambios":
                        // Edit mode is left in the reverse order of EditarValores: fade out, swap
                        // panels, fade in, then re-enable Editar and clear EdicionActiva.
                        await ControlesEdicion.FadeTo(0, 250, Easing.CubicIn);
                        ControlesEdicion.IsVisible = false;
                        ControlesConsulta.IsVisible = true;
                        await ControlesConsulta.FadeTo(100, 1000, Easing.CubicOut);
                        Editar.IsEnabled = true;
                        EdicionActiva = false;
                        break;
                }
            }
        }

        /// <summary>
        /// The start time is checked against the end time only when both date texts are identical.
        /// For example, on the same day 09:00 against 17:00 compares as -1 and is accepted, while
        /// 18:00 against 17:00 compares as 1 and is rejected with a warning.
        /// </summary>
        private async void btnAceptarHoraInicial_Clicked(object sender, EventArgs e)
        {
            TimeSpan timeFinalHoraFinal = Convert.ToDateTime(horaFinal.Text).TimeOfDay;
            int comparacionHoras = TimeSpan.Compare(tsHoraInicial, timeFinalHoraFinal);

            // The dates are compared as dd/MM/yyyy strings, so equal text means the same calendar
            // day.
            if (Equals(fechaInicial.Text, fechaFinal.Text))
            {
                if(comparacionHoras == -1)
                {
                    DateTime dtAux = DateTime.Today;
                    DateTime dt = dtAux.Add(tsHoraInicial);
                    horaInicial.Text = dt.ToString("hh:mm tt");
                    horaInicialPicker.IsOpen = false;
                } else if (comparacionHoras == 0)
                {
                    MensajeNotificacion Mensaje = new MensajeNotificacion("W", "La hora inicial es igual que la hora final");
                    await Navigation.PushPopupAsync(Mensaje);
                } else if (comparacionHoras == 1)
                {
                    MensajeNotificacion Mensaje = new MensajeNotificacion("W", "La hora inicial es mayor que la hora final");
                    await Navigation.PushPopupAsync(Mensaje);
                }
            } else
            {
                DateTime dtAux = DateTime.Today;
                DateTime dt = dtAux.Add(tsHoraInicial);
                horaInicial.Text = dt.ToString("hh:mm tt");
                horaInicialPicker.IsOpen = false;
            }
        }
    }
}
