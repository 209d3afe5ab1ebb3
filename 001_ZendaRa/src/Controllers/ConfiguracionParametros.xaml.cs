/*
 * A settings page that loads saved app preferences into its checkboxes, sliders and combo boxes,
 * and writes each change straight back under the same Preferences key. Any change to a
 * notification control also runs ActualizarNotificaciones, which cancels the Shiny alert job and
 * its reminder and, while notifications are on, registers and sends them again. The start date and
 * start hour are edited in two steps: opening a picker stages a value in a *Mod field, and only
 * the accept button shows it, saves it and reschedules. AlertasJob works out the next reminder
 * from the same Preferences keys, so the page and the job share state only through those keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shiny;
using Shiny.Jobs;
using Shiny.Notifications;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Pickers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguracionParametros : ContentPage
    {
        bool botonDemostracion;
        bool verPendientes;
        bool fichaResponsable;
        bool porcActividades;
        bool porcTareas;
        bool cargarNiveles;
        bool horasTareas;
        bool notificacionesPendientes;
        bool horasActividades;
        bool ubicacion;
        bool bl_fechaInicialNot;
        bool bl_horaInicialNot;
        double zoomMapa;
        double calidadImagen;
        string horaInicialNot, fechaInicialNot;
        int tamannoImagen, idiomaApp, recurrenciaAlertas;
        /// <summary>
        /// The *Mod fields hold the value being edited in an open picker, and the plain fields take
        /// it once it is accepted; closing with cancel leaves the shown and saved value unchanged.
        /// </summary>
        DateTime dtFechaInicial, dtFechaInicialMod;
        TimeSpan tsHoraInicial, tsHoraInicialMod;

        public ConfiguracionParametros()
        {
            InitializeComponent();

            idiomaApp = Preferences.Get("IdiomaApp", 0);
            comboBoxIdioma.SelectedIndex = idiomaApp;

            botonDemostracion = Preferences.Get("BotonDemostracion", true);
            checkBox.IsChecked = botonDemostracion;
            verPendientes = Preferences.Get("VerPendientes", false);
            pendientes.IsChecked = verPendientes;
            fichaResponsable = Preferences.Get("FichaResponsable", false);
            fichaResp.IsChecked = fichaResponsable;
            cargarNiveles = Preferences.Get("CargarNiveles", false);
            cargaNiveles.IsChecked = cargarNiveles;
            ubicacion = Preferences.Get("UbicacionUsuario", true);
            ubicacionUsuario.IsChecked = ubicacion;
            zoomMapa = Preferences.Get("ZoomMapa", 8.0);
            slider.Value = zoomMapa;
            calidadImagen = Preferences.Get("CalidadImagen", 80.0);
            sliderCalidadImagen.Value = calidadImagen;

            porcActividades = Preferences.Get("MostrarPorcActividad", true);
            chkPorcActividad.IsChecked = porcActividades;
            porcTareas = Preferences.Get("MostrarPorcTareas", true);
            chkPorcTareas.IsChecked = porcTareas;

            tamannoImagen = Preferences.Get("TamanoImagen", 1);
            comboBoxTamannoImagen.SelectedIndex = tamannoImagen;

            horasTareas = Preferences.Get("EditarHorasTareas", true);
            chkEditarHorasTareas.IsChecked = horasTareas;
            horasActividades = Preferences.Get("EditarHorasActividades", true);
            chkEditarHorasActividades.IsChecked = horasActividades;

            notificacionesPendientes = Preferences.Get("HabilitarNotificacionesPendientes", false);
            chkNotificacionesPendientes.IsChecked = notificacionesPendientes;
            // A height of 350 shows the start date/time panel and 0 collapses it, the same range
            // the animations in chkNotificacionesPendientes_StateChanged use.
            if (notificacionesPendientes)
                horaNotificaciones.HeightRequest = 350;
            else
                horaNotificaciones.HeightRequest = 0;
            
            recurrenciaAlertas = Preferences.Get("RecurrenciaAlertas", 0);
            comboBoxRecurrenciaAlertas.SelectedIndex = recurrenciaAlertas;

            // With nothing saved yet, the defaults are the current time and date in the same
            // "hh:mm tt" and "dd/MM/yyyy" formats the accept handler saves, so the later parses
            // read both kinds of value the same way.
            horaInicialNot = Preferences.Get("HoraInicialNotificaciones", DateTime.Now.ToString("hh:mm tt"));
            horaInicial.Text = horaInicialNot;
            fechaInicialNot = Preferences.Get("FechaInicialNotificaciones", DateTime.Now.ToString("dd/MM/yyyy"));
            fechaInicial.Text = fechaInicialNot;

            bl_fechaInicialNot = Preferences.Get("HabilitarFechaInicialNot", false);
            chkFechaInicial.IsChecked = bl_fechaInicialNot;
            btnFechaInicial.IsEnabled = bl_fechaInicialNot;
            bl_horaInicialNot = Preferences.Get("HabilitarHoraInicialNot", false);
            chkHoraInicial.IsChecked = bl_horaInicialNot;
            btnHoraInicial.IsEnabled = bl_horaInicialNot;
        }

        void Demostracion_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            // IsChecked is nullable here: true and false each store a value, and a null state
            // stores nothing. The other checkbox handlers below follow the same pattern.
            if (e.IsChecked == true)
            {
                Preferences.Set("BotonDemostracion", true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("BotonDemostracion", false);
            }
        }

        async void pendientes_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("VerPendientes", true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("VerPendientes", false);
            }
        }

        void comboBoxIdioma_SelectionChanged(System.Object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {           
            // Only the selected index is stored; this page does not apply the language itself.
            int idioma = comboBoxIdioma.SelectedIndex;
            Preferences.Set("IdiomaApp", idioma);
        }

        void Carga_Niveles_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("CargarNiveles", true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("CargarNiveles", false);
            }
        }

        void chkPorcActividad_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("MostrarPorcActividad", true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("MostrarPorcActividad", false);
            }
        }

        void chkPorcTareas_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("MostrarPorcTareas", true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("MostrarPorcTareas", false);
            }
        }

        void Ficha_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("FichaResponsable", true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("FichaResponsable", false);
            }
        }

        void ubicacionUsuario_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("UbicacionUsuario", true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("UbicacionUsuario", false);
            }
        }

        void Slider_ValueChanged(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            Double zoom = e.NewValue;
            // The zoom value is saved on every slider move, not once when the drag ends.
            Preferences.Set("ZoomMapa", zoom);
        }

        void sliderCalidadImagen_ValueChanged(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            Double calidad = e.NewValue;
            Preferences.Set("CalidadImagen", calidad);
        }

        void comboBoxTamannoImagen_SelectionChanged(System.Object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            int tamaño = comboBoxTamannoImagen.SelectedIndex;
            Preferences.Set("TamanoImagen", tamaño);
        }

        void chkEditarHorasActividades_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("EditarHorasActividades", true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("EditarHorasActividades", false);
            }
        }

        void chkEditarHorasTareas_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("EditarHorasTareas", true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("EditarHorasTareas", false);
            }
        }

        async void chkNotificacionesPendientes_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                // Notification permission is requested before the preference is switched on and
                // the reminder is scheduled.
                await ShinyHost.Resolve<INotificationManager>().RequestAccess();
                string sRes;
                Preferences.Set("HabilitarNotificacionesPendientes", true);
                notificacionesPendientes = true;
                // Awaited so that the alert job is registered before RunAll runs the registered
                // jobs.
                await ActualizarNotificaciones();

                // Runs every registered Shiny job once (the alert job just registered among them)
                // and reports only the first result.
                var jobResults = await ShinyHost.Resolve<IJobManager>().RunAll(CancellationToken.None, false);
                var resultado = jobResults.FirstOrDefault();
                if (resultado.Success == true)
                    sRes = "Sucess";
                else
                    sRes = "FAIL";
                await DisplayAlert("Jobs", sRes, "Ok");
                // Grows the panel from 0 to 350 over 250 ms in 16 ms frames, then scrolls the page
                // back to its top.
                new Animation(d => horaNotificaciones.HeightRequest = d, 0, 350, Easing.Linear, null).Commit(horaNotificaciones, "horaNotificaciones", 16, 250, null, null);
                await scrollView.ScrollToAsync(fondo, ScrollToPosition.Start, true);
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("HabilitarNotificacionesPendientes", false);
                notificacionesPendientes = false;
                // The reverse animation collapses the panel; ActualizarNotificaciones then sees
                // the preference off and only cancels the job and its reminder.
                new Animation(d => horaNotificaciones.HeightRequest = d, 350, 0, Easing.Linear, null).Commit(horaNotificaciones, "horaNotificaciones", 16, 250, null, null);
                await ActualizarNotificaciones();
            }
        }

        void comboBoxRecurrenciaAlertas_SelectionChanged(System.Object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            int recurrencia = comboBoxRecurrenciaAlertas.SelectedIndex;
            // The field and the preference are both updated before rescheduling, because
            // AlertasJob.Aviso reads the recurrence from Preferences.
            recurrenciaAlertas = recurrencia;
            Preferences.Set("RecurrenciaAlertas", recurrencia);
            ActualizarNotificaciones();
        }

        void chkHoraInicial_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("HabilitarHoraInicialNot", true);
                btnHoraInicial.IsEnabled = true;
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("HabilitarHoraInicialNot", false);
                // The picker button follows the checkbox, so a start hour can only be edited while
                // it is enabled; the rescheduling below runs for both states.
                btnHoraInicial.IsEnabled = false;
            }
            ActualizarNotificaciones();
        }

        void chkFechaInicial_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Preferences.Set("HabilitarFechaInicialNot", true);
                btnFechaInicial.IsEnabled = true;
            }
            else if (e.IsChecked == false)
            {
                Preferences.Set("HabilitarFechaInicialNot", false);
                btnFechaInicial.IsEnabled = false;
            }
            ActualizarNotificaciones();
        }

        void fechaInicialPicker_DateSelected(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            // Only stages the chosen date; nothing is shown or saved until the accept button is
            // pressed.
            dtFechaInicialMod = Convert.ToDateTime(e.NewValue);
        }

        void horaInicialPicker_TimeSelected(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            // The picker value is turned into text and parsed back to a DateTime to get its time
            // of day, e.g. 2:30 PM gives 14:30:00.
            tsHoraInicialMod = Convert.ToDateTime((e.NewValue).ToString()).TimeOfDay;
        }

        void btnAceptar_Clicked(System.Object sender, System.EventArgs e)
        {
            var boton = sender as SfButton;
            DateTime fechaHora;
            // Both pickers share this handler, and the button's CommandParameter decides which
            // value to accept; any other parameter does nothing.
            switch (boton.CommandParameter as string)
            {
                case "AceptarFechaInicial":
                    fechaInicial.Text = string.Format("{0:dd/MM/yyyy}", dtFechaInicialMod);
                    // Saved as day/month/year, the form AlertasJob.Aviso and
                    // btnFechaInicial_Clicked parse with the es-ES culture.
                    Preferences.Set("FechaInicialNotificaciones", string.Format("{0:dd/MM/yyyy}", dtFechaInicialMod));
                    dtFechaInicial = dtFechaInicialMod;
                    ActualizarNotificaciones();
                    fechaInicialPicker.IsOpen = false;
                    break;
                case "AceptarHoraInicial":
                    // The time is added to today's date only so it can be formatted; for example
                    // 14:05 becomes "02:05 PM" for both the label and the saved preference.
                    fechaHora = DateTime.Today.Add(tsHoraInicialMod);
                    horaInicial.Text = fechaHora.ToString("hh:mm tt");
                    Preferences.Set("HoraInicialNotificaciones", fechaHora.ToString("hh:mm tt"));
                    tsHoraInicial = tsHoraInicialMod;
                    ActualizarNotificaciones();
                    horaInicialPicker.IsOpen = false;
                    break;
            }
        }

        void btnCancelar_Clicked(System.Object sender, System.EventArgs e)
        {
            var boton = sender as SfButton;
            switch (boton.CommandParameter as string)
            {
                case "CancelarFechaInicial":
                    fechaInicialPicker.IsOpen = false;
                    break;
                case "CancelarHoraInicial":
                    horaInicialPicker.IsOpen = false;
                    break;
            }
        }

        void btnFechaInicial_Clicked(System.Object sender, System.EventArgs e)
        {
            var culture = new CultureInfo("es-ES");
            // The picker opens on the date currently shown, parsed day-first with es-ES, and its
            // minimum date keeps any earlier day from being chosen.
            dtFechaInicialMod = DateTime.Parse(fechaInicial.Text, culture);
            fechaInicialPicker.Date = dtFechaInicialMod;
            fechaInicialPicker.MinimumDate = DateTime.Now;
            fechaInicialPicker.IsOpen = true;
        }

        void btnHoraInicial_Clicked(System.Object sender, System.EventArgs e)
        {
            // Reads the shown hour back into both the committed and the staged time, so the picker
            // opens on it, and accepting without a change keeps the same hour.
            tsHoraInicial = Convert.ToDateTime(horaInicial.Text).TimeOfDay;
            tsHoraInicialMod = tsHoraInicial;
            horaInicialPicker.Time = tsHoraInicial;
            horaInicialPicker.IsOpen = true;
        }

        /// <summary>
        /// Called after every change to the notification settings, so it is the single place where
        /// those settings take effect: the alert job and its next reminder are dropped, then
        /// registered again while notifications are on.
        /// </summary>
        async Task ActualizarNotificaciones()
        {
            // Both the job and the pending reminder are cancelled first, so a change never leaves
            // an old schedule next to the new one. When notifications are off, the method stops
            // after this step.
            await ShinyHost.Resolve<IJobManager>().Cancel(AlertasJob.Nombre);
            await ShinyHost.Resolve<INotificationManager>().Cancel(AlertasJob.Id);
            if (!Preferences.Get("HabilitarNotificacionesPendientes", false))
                return;
            // The job is registered under Nombre, the same name Cancel uses above, and the first
            // reminder is sent right away, without waiting for the job to run.
            await ShinyHost.Resolve<IJobManager>().Register(new JobInfo(typeof(AlertasJob), AlertasJob.Nombre));
            await ShinyHost.Resolve<INotificationManager>().Send(AlertasJob.Aviso());
        }
    }

    /// <summary>
    /// The pending-items alert: each run replaces the reminder with the next one, at the start
    /// date and time when they are enabled (unsaved, the ones the page shows: now), stepped by
    /// the chosen recurrence past the present.
    /// </summary>
    public class AlertasJob : IJob
    {
        /// <summary>
        /// The job name used both to register and to cancel the alert job.
        /// </summary>
        public const string Nombre = "AlertasJobs";
        /// <summary>
        /// Every reminder uses this notification id, which lets Cancel(Id) remove the pending one
        /// before a new one is sent.
        /// </summary>
        public const int Id = 1;

        public static Notification Aviso()
        {
            // Starts from the saved start date at midnight when that option is enabled, otherwise
            // from today at midnight.
            var cuando = Preferences.Get("HabilitarFechaInicialNot", false) ? DateTime.Parse(Preferences.Get("FechaInicialNotificaciones", DateTime.Now.ToString("dd/MM/yyyy")), new CultureInfo("es-ES")) : DateTime.Today;
            // Adds the saved start hour when it is enabled, otherwise the current time of day; for
            // example, today plus 08:00 gives 08:00 today.
            cuando += Preferences.Get("HabilitarHoraInicialNot", false) ? Convert.ToDateTime(Preferences.Get("HoraInicialNotificaciones", DateTime.Now.ToString("hh:mm tt"))).TimeOfDay : DateTime.Now.TimeOfDay;
            // Recurrence index 0, 1 and 2 give a step of one hour, one day and seven days.
            var paso = new[] { TimeSpan.FromHours(1), TimeSpan.FromDays(1), TimeSpan.FromDays(7) }[Preferences.Get("RecurrenciaAlertas", 0)];
            // Steps forward until the time is strictly after now. Example: start 08:00 today, now
            // 10:30, hourly step gives 09:00, 10:00 and then 11:00; a daily step gives 08:00
            // tomorrow instead. A future start date is kept as it is.
            while (cuando <= DateTime.Now)
                cuando += paso;
            return new Notification { Id = Id, Title = "ZendaRa", Message = "Tiene pendientes por revisar.", ScheduleDate = cuando };
        }

        public async Task Run(JobInfo jobInfo, CancellationToken cancelToken)
        {
            // Each run replaces the pending reminder: it cancels the old id, then sends the next
            // time worked out by Aviso.
            await ShinyHost.Resolve<INotificationManager>().Cancel(Id);
            await ShinyHost.Resolve<INotificationManager>().Send(Aviso());
        }
    }
}
