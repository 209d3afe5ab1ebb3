/*
 * Loads one responsable's activities and tasks from a web service and shows them as appointments
 * in a schedule that can switch between day, week and month views. CargarDatos rebuilds the two
 * static collections, marking overdue items, and then turns each item into an appointment. Each
 * appointment carries its ids in a ';'-joined Notes string and a type tag in Location. The two tap
 * handlers parse those fields back to build navigation info and open an activity or a task page.
 * The ids the loading and the handlers depend on are copied in the constructor, before OnAppearing
 * starts the first load.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Linq;
using System.Net;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Calendario : ContentPage
    {

        /// <summary>
        /// Copied from the navigation info in the constructor; IdModelo and IdResponsable are sent
        /// to the service, and the rest are forwarded unchanged into the navigation info built by
        /// the tap handlers and the models popup.
        /// </summary>
        public string IdModelo, IdResponsable, IdModeloSeleccionado, Administrador, IdGrupo;

        // Commands
        public ICommand ScheduleCellTapped { get; set; }
        /// <summary>
        /// Static, so one pair of collections is shared by every instance of this page; CargarDatos
        /// replaces both with new instances on each load and then indexes them in the order the
        /// service returned the items.
        /// </summary>
        public static ObservableCollection<ViewModel.ResponsablesMisActividadesViewModel> act { get; set; }
        public static ObservableCollection<ViewModel.ResponsablesMisTareasViewModel> tareas { get; set; }


        /// <summary>
        /// Reads an application-level resource by key; a missing key yields null, and callers unbox
        /// the result to Color, which throws on null, so a missing colour key aborts the load or
        /// the constructor.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            Application.Current.Resources.TryGetValue(keyName, out object color);
            return color;
        }

        //[REQ_15.38]
        //[REQ_15.39]
        private async void CargarDatos()
        {
            // Any exception in the fetch, deserialization or building shows one error popup;
            // schedule.DataSource is assigned only at the end, so on failure the schedule keeps
            // whatever it showed before.
            try
            {
                // Se crean los objetos observables
                act = new ObservableCollection<ViewModel.ResponsablesMisActividadesViewModel>();
                tareas = new ObservableCollection<ViewModel.ResponsablesMisTareasViewModel>();

                // Posted as form-encoded fields with the model and responsable ids; the JSON reply
                // is expected to have data.Actividades and data.Tareas lists, and a null in that
                // path throws into the catch.
                string rutaServicio = "/wswelretro/wswelretro.asmx/Obtiene_EntidadesResponsable_App";

                FormUrlEncodedContent parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable",IdResponsable)
                });

                Conexiones.ConexionWebService conexion = new Conexiones.ConexionWebService();
                var resultado = await conexion.ObtieneDatos(rutaServicio, parametros, "Indicadores");
                Model.ResponsablesEntidadesModelRootObject datos = JsonConvert.DeserializeObject<Model.ResponsablesEntidadesModelRootObject>(resultado);

                // These counts also bound the appointment loops below, which index act and tareas
                // by the same positions.
                int totalreg = datos.data.Actividades.Count;
                int totalregtask = datos.data.Tareas.Count;

                if (totalreg > 0)
                {
                    for (int i = 0; i < totalreg; i++)
                    {
                        // Reset for each activity, so an item only shows the warning when its own
                        // dates and compliance call for it.
                        var iconoadve = "false";
                        Color colorTextoAdvertencia = (Color)GetResourceValue("PrimaryTextColor");
                        DateTime fechaini = datos.data.Actividades[i].FechaInicial;
                        DateTime fechafin = datos.data.Actividades[i].FechaFinal;
                        DateTime fechaactual = System.DateTime.Now;
                        string fechascomb = fechaini.ToString("dd/MM/yyyy") + " - " + fechafin.ToString("dd/MM/yyyy");
                        // Days elapsed since the end date, including fractions; positive means the
                        // end has passed. With an end two days before now and Cumplimiento 80,
                        // atraso is about 2 and the item turns red; at Cumplimiento 100 it stays
                        // in the default colour.
                        double atraso = (fechaactual - fechafin).TotalDays;
                        if (atraso > 0 && datos.data.Actividades[i].Cumplimiento < 100)
                        {
                            colorTextoAdvertencia = Color.Red;
                            iconoadve = "true";
                        }
                        act.Add(new ViewModel.ResponsablesMisActividadesViewModel
                        {
                            IdentUnico = datos.data.Actividades[i].IdentUnico,
                            FechaInicial = fechaini,
                            FechaFinal = fechafin,
                            Cumplimiento = datos.data.Actividades[i].Cumplimiento,
                            PorcCumplimiento = datos.data.Actividades[i].PorcCumplimiento,
                            PESO = datos.data.Actividades[i].PESO,
                            Actividad = datos.data.Actividades[i].Actividad,
                            IDActividad = datos.data.Actividades[i].IDActividad,
                            IDInterno = datos.data.Actividades[i].IDInterno,
                            IDReferencia = datos.data.Actividades[i].IDReferencia,
                            COLOR = datos.data.Actividades[i].COLOR,
                            NombReferencia = datos.data.Actividades[i].NombReferencia,
                            NombEntidad = datos.data.Actividades[i].NombEntidad,
                            TipoRelacion = datos.data.Actividades[i].TipoRelacion,
                            ID_RESPONSABLE = datos.data.Actividades[i].ID_RESPONSABLE,
                            NAMERESP = datos.data.Actividades[i].NAMERESP,
                            IDMODELO = datos.data.Actividades[i].IDMODELO,
                            MODELONAME = datos.data.Actividades[i].MODELONAME,
                            PorcCumplimientoResp = datos.data.Actividades[i].PorcCumplimientoResp,
                            CumplimientoResp = datos.data.Actividades[i].CumplimientoResp,
                            IDROL = datos.data.Actividades[i].IDROL,
                            ROL = datos.data.Actividades[i].ROL,
                            IconSource = "actividades.png",
                            ColorHexa = datos.data.Actividades[i].COLORHEXA,
                            Atraso=atraso, 
                            FechasComb = fechascomb,
                            IconoAdvertencia=iconoadve,
                            ColorTextoAdvertencia=colorTextoAdvertencia
                        });
                    }
                }

                if (totalregtask>0)
                {
                    // Declared outside the loop, so the else branch below must reset both values
                    // on every task; without it a red flag from one overdue task would carry to
                    // every task after it.
                    string iconoadve=null;
                    Color colorTextoAdvertencia = (Color)GetResourceValue("PrimaryTextColor");

                    for (int i = 0; i < totalregtask; i++)
                    {
                        DateTime fechaini = datos.data.Tareas[i].FechaInicial;
                        DateTime fechafin = datos.data.Tareas[i].FechaFinal;
                        DateTime fechaactual = System.DateTime.Now;
                        string fechascomb = fechaini.ToString("dd/MM/yyyy") + " - " + fechafin.ToString("dd/MM/yyyy");
                        double atraso = (fechaactual - fechafin).TotalDays;
                        if (atraso > 0 && datos.data.Tareas[i].Cumplimiento < 100)
                        {
                            colorTextoAdvertencia = Color.Red;
                            iconoadve = "true";
                        }
                        else
                        {
                            colorTextoAdvertencia = (Color)GetResourceValue("PrimaryTextColor");
                            iconoadve = "false";
                        }
                        
                        tareas.Add(new ViewModel.ResponsablesMisTareasViewModel
                        {
                            IdentUnico = datos.data.Tareas[i].IdentUnico,
                            FechaInicial = fechaini,
                            FechaFinal = fechafin,
                            Cumplimiento = datos.data.Tareas[i].Cumplimiento,
                            PorcCumplimiento = datos.data.Tareas[i].PorcCumplimiento,
                            PESO = datos.data.Tareas[i].PESO,
                            IdTarea = datos.data.Tareas[i].IDTarea,
                            Tarea = datos.data.Tareas[i].Tarea,
                            IDPlan = datos.data.Tareas[i].IDPlan,
                            PlanAccion = datos.data.Tareas[i].PlanAccion,
                            COLOR = datos.data.Tareas[i].COLOR,
                            TIPOTAREA = datos.data.Tareas[i].TIPOTAREA,
                            IDMODELO = datos.data.Tareas[i].IDMODELO,
                            MODELONAME = datos.data.Tareas[i].MODELONAME,
                            PorcCumplimientoResp = datos.data.Tareas[i].PorcCumplimientoResp,
                            CumplimientoResp = datos.data.Tareas[i].CumplimientoResp,
                            IDROL = datos.data.Tareas[i].IDROL,
                            ROL = datos.data.Tareas[i].ROL,
                            IconSource = "tareas.png",
                            ColorHexa = datos.data.Tareas[i].COLORHEXA,
                            Atraso = atraso,
                            FechasComb = fechascomb,
                            IconoAdvertencia = iconoadve,
                            ColorTextoAdvertencia = colorTextoAdvertencia
                        });
                    }
                }

                // Creando las citas 
                ScheduleAppointmentCollection appointmentsCollection = new ScheduleAppointmentCollection();
                // Activities are rebuilt from act rather than from the service data, relying on
                // act holding exactly totalreg items in the same order.
                for (int i = 0; i < totalreg; i++)
                {
                    DateTime fechaini = act[i].FechaInicial;
                    DateTime fechafin = act[i].FechaFinal;

                    ScheduleAppointment dates = new ScheduleAppointment();
                    // Activities ignore their stored times. They always run from 08:00 on the
                    // start day to 12:00 on the end day, so an activity from the 3rd to the 5th
                    // spans the 3rd 08:00 to the 5th 12:00.
                    DateTime inicio = new DateTime(fechaini.Year, fechaini.Month, fechaini.Day, 08, 00, 00);
                    DateTime final = new DateTime(fechafin.Year, fechafin.Month, fechafin.Day, 12, 00, 00);
                    dates.StartTime = inicio;
                    dates.EndTime = final;
                    dates.Color = (Color)GetResourceValue("GraficoValorReal");
                    // The fields are joined with ';' and parsed back by position in both tap
                    // handlers: 0 model, 1 activity, 2 internal id, 3 reference, 4 relation type,
                    // 5 the responsable's compliance. Keep this order in step with the handlers.
                    dates.Notes = act[i].IDMODELO.ToString() + ";" + act[i].IDActividad.ToString() + ";" + act[i].IDInterno.ToString() + ";" + act[i].IDReferencia.ToString() + ";" +act[i].TipoRelacion.ToString() + ";" + act[i].PorcCumplimientoResp;
                    // Not a place: the handlers use "act" and "tar" as the type tag that picks how
                    // Notes is parsed and which page opens.
                    dates.Location = "act";
                    // The "[0.00" format puts a literal bracket before the value, and "%]" closes
                    // it, so Cumplimiento 75.5 shows as "Name [75.50%]", with the current
                    // culture's decimal separator.
                    dates.Subject = act[i].Actividad+" "+act[i].Cumplimiento.ToString("[0.00")+"%]";
                    appointmentsCollection.Add(dates);
                }

                for (int i = 0;i < totalregtask; i++)
                {
                    DateTime fechaini = tareas[i].FechaInicial;
                    DateTime fechafin = tareas[i].FechaFinal;

                    ScheduleAppointment dates = new ScheduleAppointment();
                    // Unlike activities, tasks keep their real hour and minute; only the seconds
                    // are dropped.
                    DateTime inicio = new DateTime(fechaini.Year, fechaini.Month, fechaini.Day, fechaini.Hour, fechaini.Minute, 00);
                    DateTime final = new DateTime(fechafin.Year, fechafin.Month, fechafin.Day, fechafin.Hour, fechafin.Minute, 00);
                    dates.StartTime = inicio;
                    // Gives very short tasks a minimum drawn height so they remain visible and
                    // tappable.
                    dates.MinHeight = 10;
                    dates.EndTime = final;
                    // The handlers read these fields by position: 0 model, 1 task, 2 plan, 3 task
                    // type. A type of "0" is an editable task with no subtasks.
                    dates.Notes = tareas[i].IDMODELO.ToString() + ";" + tareas[i].IdTarea.ToString() + ";" + tareas[i].IDPlan.ToString()+";"+tareas[i].TIPOTAREA;
                    dates.Location = "tar";
                    dates.Color = (Color)GetResourceValue("GraficoValorMeta");
                    dates.Subject = tareas[i].Tarea + " " + tareas[i].Cumplimiento.ToString("[0.00")+"%]";
                    appointmentsCollection.Add(dates);
                }

                // Se enlaza el SFSchedule con la lista de datos fijados
                schedule.DataSource = appointmentsCollection;
            }
            catch
            {
                // Shown for every kind of failure during the load; the message does not say which
                // step failed.
                PopUps.MensajeNotificacion pop = new PopUps.MensajeNotificacion("E", "No fue posible cargar los datos.");
                await Navigation.PushPopupAsync(pop);
            }
        
        }

        /// <summary>
        /// Indexes 0, 1 and 2 of the segmented control map to day, week and month views; any other
        /// index leaves the current view unchanged.
        /// </summary>
        private void SfSegmentedControl_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            if (this.seleccion.SelectedIndex == 0)
            {
                this.schedule.ScheduleView = ScheduleView.DayView;
            }

            if (this.seleccion.SelectedIndex == 1)
            {
                this.schedule.ScheduleView = ScheduleView.WeekView;
            }

            if (this.seleccion.SelectedIndex == 2)
            {
                this.schedule.ScheduleView = ScheduleView.MonthView;
            }
        }

        /// <summary>
        /// This method will get called once a cell has been tapped, 
        /// let's know to the user once has been tapped 
        /// </summary>
        private void CellTapped(CellTappedEventArgs args)
        {
            // Reached through the ScheduleCellTapped command set up in the constructor; it only
            // reports the tapped cell's date in an alert.
            DateTime selectedDate = args.Datetime;
            DisplayAlert("Prueba", selectedDate.ToString(), "ok");
        }

        //[REQ_15.41]
        private async void Schedule_CellTapped(object sender, CellTappedEventArgs e)
        {
            // Tapping an empty cell gives no appointment, so the cast yields null and reading
            // Notes throws; the empty catch swallows that and any navigation or validation error,
            // so such taps do nothing.
            try
            {
                object textTapped = e.Appointment;
                // Besides ';', the split also breaks on ',' and tab, so a field value containing
                // either would shift every later position.
                char[] delimitador = { ',', ';', '\t' };
                string[] parametros = (textTapped as ScheduleAppointment).Notes.Split(delimitador);

                if (Equals((textTapped as ScheduleAppointment).Location, "act"))
                {
                    var idModelo = parametros[0];
                    var idActividad = parametros[1];
                    var IdInterno = parametros[2];
                    var IdReferencia = parametros[3];
                    var TFormas = parametros[4];

                    // Activity pages get fixed values for TipoObjeto, IdReferencia2 and
                    // TipoRelacion2, and Evaluacion takes the sixth Notes field, the responsable's
                    // compliance.
                    ViewModel.InfoNavegacion datos = new ViewModel.InfoNavegacion()
                    {
                        IdModelo = idModelo,
                        IdActividad = idActividad,
                        IdInterno = IdInterno,
                        IdReferencia = IdReferencia,
                        TFormas = TFormas,
                        TipoObjeto = "186",
                        IdReferencia2 = "0",
                        TipoRelacion2 = "0",
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        AgregarBtnModelos = true,
                        Evaluacion = parametros[5],
                        Administrador = Administrador,
                        IdGrupo = IdGrupo
                    };

                    await Navigation.PushAsync(new Tabs.ActividadesTabs(datos));
                }

                if (Equals((textTapped as ScheduleAppointment).Location, "tar"))
                {
                    var idModelo = parametros[0];
                    var IdRegistro = parametros[1];
                    var idPlan = parametros[2];
                    bool tareaEditable;

                    // parametros[3] holds the task type written into Notes; only the exact string
                    // "0" counts as editable, and every other value opens the task as a parent.
                    if (Equals(parametros[3], "0"))
                    {
                        tareaEditable = true;
                    }
                    else
                    {
                        tareaEditable = false;
                    }

                    // Navigation waits for this call to finish before pushing the task page.
                    var propuesto = Convert.ToBoolean(await ValidarPropuesto(idPlan));

                    // propuesto comes from Convert.ToBoolean on the service reply: "True" or
                    // "false" in any case converts, a null reply gives false, and any other text
                    // throws into the catch before navigation.
                    ViewModel.InfoNavegacion datos = new ViewModel.InfoNavegacion()
                    {
                        IdModelo = idModelo,
                        TipoObjeto = "20",
                        IdReferencia = IdRegistro,
                        IdReferencia2 = idPlan,
                        IdRegistro = IdRegistro,
                        TareaPadre = !tareaEditable,
                        Propuesto = propuesto,
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        Administrador = Administrador,
                        IdGrupo = IdGrupo
                    };

                    // TabsDinamicos receives the task id both as IdReferencia and as IdRegistro,
                    // with the plan id as IdReferencia2.
                    await Navigation.PushAsync(new Tabs.TabsDinamicos(datos));

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Asks the service about the given plan and returns its reply text unchanged; the caller
        /// converts it to a boolean. v_Entidad is always sent as "251".
        /// </summary>
        private async Task<string> ValidarPropuesto(string idPlan)
        {
            string url = "/wswelretro/wswelretro.asmx/ValidarPropuesto";

            // The form body is built by hand: each key and value is URL-encoded and the pairs are
            // joined with '&' below.
            IEnumerable<string> parametros = new[]
            {
                new KeyValuePair<string,string>("v_l_IdModelo",IdModelo),
                new KeyValuePair<string,string>("v_Entidad", "251"),
                new KeyValuePair<string,string>("v_l_IdReferencia",idPlan),
            }.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value));

            // A null encoding makes StringContent use UTF-8, and the media type marks the body as
            // form data for the service.
            StringContent query = new StringContent(string.Join("&", parametros), null, "application/x-www-form-urlencoded");
            Conexiones.VerificarDatos datos = new Conexiones.VerificarDatos();
            string mensaje = await datos.VerificaDatosWS(url, query, "Tareas - Permisos");
            return mensaje;
        }

        /// <summary>
        /// Repeats the parsing and navigation of Schedule_CellTapped for appointments tapped inline
        /// in month view. It checks for a null appointment instead of catching exceptions, and its
        /// task branch does not set IdRegistro.
        /// </summary>
        private async void Schedule_MonthInlineAppointmentTapped(object sender, MonthInlineAppointmentTappedEventArgs args)
        {
            if (args.Appointment != null)
            {
                object textTapped = args.Appointment;
                char[] delimitador = { ',', ';', '\t' };
                // Relies on the same field positions written into Notes in CargarDatos; a shorter
                // Notes string makes these indexes throw.
                string[] parametros = (textTapped as ScheduleAppointment).Notes.Split(delimitador);

                if (Equals((textTapped as ScheduleAppointment).Location, "act"))
                {
                    var idModelo = parametros[0];
                    var idActividad = parametros[1];
                    var IdInterno = parametros[2];
                    var IdReferencia = parametros[3];
                    var TFormas = parametros[4];

                    ViewModel.InfoNavegacion datos = new ViewModel.InfoNavegacion()
                    {
                        IdModelo = idModelo,
                        IdActividad = idActividad,
                        IdInterno = IdInterno,
                        IdReferencia = IdReferencia,
                        TFormas = TFormas,
                        TipoObjeto = "186",
                        IdReferencia2 = "0",
                        TipoRelacion2 = "0",
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        AgregarBtnModelos = true,
                        Evaluacion = parametros[5],
                        Administrador = Administrador,
                        IdGrupo = IdGrupo
                    };

                    await Navigation.PushAsync(new Tabs.ActividadesTabs(datos));
                }

                if (Equals((textTapped as ScheduleAppointment).Location, "tar"))
                {
                    var idModelo = parametros[0];
                    var IdRegistro = parametros[1];
                    var idPlan = parametros[2];
                    bool tareaEditable;

                    if (Equals(parametros[3], "0"))
                    {
                        tareaEditable = true;
                    }
                    else
                    {
                        tareaEditable = false;
                    }

                    // Navigation waits for this call to finish, and a reply that is not a boolean
                    // string makes Convert.ToBoolean throw here.
                    var propuesto = Convert.ToBoolean(await ValidarPropuesto(idPlan));

                    ViewModel.InfoNavegacion datos = new ViewModel.InfoNavegacion()
                    {
                        IdModelo = idModelo,
                        TipoObjeto = "20",
                        IdReferencia = IdRegistro,
                        IdReferencia2 = idPlan,
                        TareaPadre = !tareaEditable,
                        Propuesto = propuesto,
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        Administrador = Administrador,
                        IdGrupo = IdGrupo
                    };

                    await Navigation.PushAsync(new Tabs.TabsDinamicos(datos));

                }

            }
        }

        /// <summary>
        /// Opens the model objects popup for the current model, passing "agenda" along with the
        /// selected model and the administrator value.
        /// </summary>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            PopUps.ObjetosModelo objetos = new PopUps.ObjetosModelo(IdModelo, IdModeloSeleccionado, "agenda", Administrador);
            await Navigation.PushPopupAsync(objetos);
        }

        //[REQ_15.37]
        protected override void OnAppearing()
        {
            // CargarDatos is async void, so OnAppearing returns before the data arrives; it runs
            // on every appearance, refetching and rebuilding both collections and the appointments
            // each time.
            CargarDatos();
            base.OnAppearing();
        }

        /// <summary>
        /// Handlers are attached and the ids copied here, before the first OnAppearing, because
        /// CargarDatos and both tap handlers read these fields.
        /// </summary>
        public Calendario(ViewModel.InfoNavegacion info)
        {
            InitializeComponent();
            schedule.CellTapped += Schedule_CellTapped;
            schedule.MonthInlineAppointmentTapped += Schedule_MonthInlineAppointmentTapped;
            ScheduleCellTapped = new Command<CellTappedEventArgs>(CellTapped);
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            IdResponsable = info.IdResponsable;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;

            // The legend circles use the same two resource colours as the appointments,
            // GraficoValorReal for activities and GraficoValorMeta for tasks, so the legend always
            // matches the calendar.
            Color ColorReal = (Color)GetResourceValue("GraficoValorReal");
            Color ColorMeta = (Color)GetResourceValue("GraficoValorMeta");
            Brush ColorActividad = new SolidColorBrush(ColorReal);
            Brush ColorTarea = new SolidColorBrush(ColorMeta);

            CirculoActividad.Fill = ColorActividad;
            CirculoTarea.Fill = ColorTarea;
        }
    }
}
