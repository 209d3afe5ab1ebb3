/*
 * Code-behind for a page that edits a task's completion percentage, start and end dates and start
 * and end times through Syncfusion pickers. Each button handler seeds its picker from the text
 * already shown in a label and opens it. The picker's change event stores the pending value in a
 * field, and an accept handler later copies it into the label, so labels hold the committed
 * values. Dates are read and written as day/month/year, and each date picker is bounded by the
 * other date so start never passes end.
 */
using ZendaRa.PopUps;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Pickers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
    public partial class PlanesTareasEditar : ContentPage
    {
        /// <summary>
        /// Rebuilt on every percentage click as the integers 0 to 100, so a value's list index
        /// equals the value itself.
        /// </summary>
        public List<int> valoresPorcentaje;
        /// <summary>
        /// Pending dates set by the picker events and committed to the labels only when the
        /// matching accept button is pressed.
        /// </summary>
        DateTime dtFechaInicial;
        DateTime dtFechaFinal;

        public bool permiteEditar { get; set; }
        /// <summary>
        /// Committed percentage; nuevoPorcentaje holds the picker's pending choice until accepted.
        /// </summary>
        public decimal porcentaje { get; set; }
        public decimal nuevoPorcentaje { get; set; }
        /// <summary>
        /// Pending start time, shared by the start time button, its picker event and the start time
        /// accept check.
        /// </summary>
        TimeSpan tsHoraInicial;

        /// <summary>
        /// Expose the XAML controls so other code can fill and read the page's fields.
        /// </summary>
        public Label LblTitle { get { return lblTitle; } }
        public Label PorcActual { get { return porcActual; } }
        public Label FechaInicial { get { return fechaInicial; } }
        public Label FechaFinal { get { return fechaFinal; } }
        public Editor Notas { get { return entNotas; } }
        public SfButton BtnPorcentaje { get { return btnPorcentaje; } }
        public SfButton BtnFechaInicial { get { return btnFechaInicial; } }
        public SfButton BtnFechaFinal { get { return btnFechaFinal; } }
        public SfButton BtnAceptar { get { return btnAceptar; } }
        public SfPicker PorcentajePicker { get { return porcentajePicker; } }
        public Label HoraInicial { get { return horaInicial; } }
        public Label HoraFinal { get { return horaFinal; } }

        void porcentaje_Clicked(object sender, EventArgs e)
        {
            var porcentajeTruncadoDecimal = decimal.Truncate(porcentaje);
            valoresPorcentaje = Enumerable.Range(0, 101).ToList();

            porcentajePicker.ItemsSource = valoresPorcentaje;
            // Because index equals value, the truncated percentage selects its own entry; 37.8
            // selects index 37.
            porcentajePicker.SelectedIndex = (int)porcentajeTruncadoDecimal;
            porcentajePicker.IsOpen = true;
        }

        void btnFechaInicial_Clicked(object sender, EventArgs e)
        {
            CultureInfo culture = new CultureInfo("es-ES");

            // Parsed with es-ES so the label's dd/MM/yyyy text is read day first, matching what
            // the accept handler writes.
            fechaInicialPicker.Date = DateTime.Parse(fechaInicial.Text, culture);
            // Capping the start at the current end date keeps the start picker from choosing a
            // date after it.
            fechaInicialPicker.MaximumDate = DateTime.Parse(fechaFinal.Text, culture);

            fechaInicialPicker.IsOpen = true;
        }

        void btnFechaFinal_Clicked(object sender, EventArgs e)
        {
            CultureInfo culture = new CultureInfo("es-ES");

            fechaFinalPicker.Date = DateTime.Parse(fechaFinal.Text, culture);
            // Mirror of the start picker: the end date may not be earlier than the current start
            // date.
            fechaFinalPicker.MinimumDate = DateTime.Parse(fechaInicial.Text, culture);

            fechaFinalPicker.IsOpen = true;
        }

        void porcentajePicker_SelectionChanged(System.Object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {            
            nuevoPorcentaje = Convert.ToDecimal(e.NewValue);
        }

        void fechaInicial_DateSelected(System.Object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            dtFechaInicial = Convert.ToDateTime(e.NewValue);            
        }

        void fechaFinal_DateSelected(System.Object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            dtFechaFinal = Convert.ToDateTime(e.NewValue);
        }

        void btnHoraInicial_Clicked(object sender, EventArgs e)
        {
            // Reads the 12-hour label text back into a time of day so the picker opens on the
            // value already shown.
            tsHoraInicial = Convert.ToDateTime(horaInicial.Text).TimeOfDay;
            horaInicialPicker.Time = tsHoraInicial; 
            horaInicialPicker.IsOpen = true;
        }

        void btnHoraFinal_Clicked(object sender, EventArgs e)
        {
            TimeSpan tsHoraFinal = Convert.ToDateTime(horaFinal.Text).TimeOfDay;
            horaFinalPicker.Time = tsHoraFinal;
            horaFinalPicker.IsOpen = true;
        }

        void horaInicialPicker_TimeSelected(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            // Only stores the pending start time; the label changes after
            // btnAceptarHoraInicial_Clicked checks it against the end time.
            tsHoraInicial = Convert.ToDateTime((e.NewValue).ToString()).TimeOfDay;
        }

        void horaFinalPicker_TimeSelected(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            TimeSpan timeFromPicker = Convert.ToDateTime((e.NewValue).ToString()).TimeOfDay;
            // Today's date only carries the time so it can be formatted; 14:30 shows as 02:30 PM.
            DateTime dateToCombine = DateTime.Today.Add(timeFromPicker);
            // Unlike the start time, the chosen end time is written to the label at once, with no
            // accept step or comparison.
            horaFinal.Text = dateToCombine.ToString("hh:mm tt");
        }

        void btnAceptar_Clicked(object sender, EventArgs e)
        {
            // One handler serves several accept buttons; the string CommandParameter picks which
            // value to commit, and an unmatched value does nothing.
            var command = (sender as SfButton).CommandParameter as string;
            switch (command)
            {
                case "AceptarPorcentaje":
                    // The n format prints two decimals with the current culture's separators, so
                    // 45 shows as 45.00% or 45,00%.
                    porcActual.Text = $"{nuevoPorcentaje:n}" + "%";
                    porcentaje = Convert.ToDecimal(nuevoPorcentaje);
                    porcentajePicker.IsOpen = false;
                    break;

                case "AceptarFechaInicial":
                    fechaInicial.Text = $"{dtFechaInicial:dd/MM/yyyy}";
                    fechaInicialPicker.IsOpen = false;
                    break;
                
                case "AceptarFechaFinal":
                    fechaFinal.Text = $"{dtFechaFinal:dd/MM/yyyy}";
                    fechaFinalPicker.IsOpen = false;
                    break;
            }
        }

        void btnCancelar_Clicked(object sender, EventArgs e)
        {
            // Closes the picker named by the CommandParameter without touching labels, so the
            // pending field values are left in place.
            var command = (sender as SfButton).CommandParameter as string;
            switch (command)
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
            }
        }

        /// <summary>
        /// The start time is checked against the end time only when both dates are the same; on
        /// different days any start time is accepted.
        /// </summary>
        async void btnAceptarHoraInicial_Clicked(object sender, EventArgs e)
        {            
            TimeSpan horaFinalTimespan = Convert.ToDateTime(horaFinal.Text).TimeOfDay;
            int comparacionHoras = TimeSpan.Compare(tsHoraInicial, horaFinalTimespan);

            //Verificar si elige la misma fecha de inicio y fin

            if (Equals(fechaInicial.Text, FechaFinal.Text))
            {
                //Verificar hora inicial es mayor a hora final
                //-1 hora inicial es menor a hora final
                //0 hora inicial igual a hora final
                //1 hora inicial mayor a hora final
                if (comparacionHoras == -1)
                {
                    DateTime dateToCombine = DateTime.Today.Add(tsHoraInicial);
                    horaInicial.Text = dateToCombine.ToString("hh:mm tt");
                    horaInicialPicker.IsOpen = false;
                }
                else if (comparacionHoras == 0)
                {
                    // On a rejected time the picker stays open so the user can choose again after
                    // the warning.
                    MensajeNotificacion popupErrorHoraIgual = new MensajeNotificacion("W", "La hora inicial es igual que la hora final");
                    await Navigation.PushPopupAsync(popupErrorHoraIgual);
                }
                else if (comparacionHoras == 1)
                {
                    MensajeNotificacion popupErrorHoraMayor = new MensajeNotificacion("W", "La hora inicial es mayor que la hora final");
                    await Navigation.PushPopupAsync(popupErrorHoraMayor);
                }
            }
            else
            {
                // Dates differ, so the start time is committed without comparing it to the end
                // time.
                DateTime dateToCombine = DateTime.Today.Add(tsHoraInicial);
                horaInicial.Text = dateToCombine.ToString("hh:mm tt");
                horaInicialPicker.IsOpen = false;
            }
        }

        /// <summary>
        /// Builds the XAML controls, then sets the visibility of the six start and end time
        /// controls from one flag.
        /// </summary>
        public PlanesTareasEditar()
        {
            InitializeComponent();

            //Oculta o muestra los controles de hora de inicio y hora final
            bool verControlesHora = Preferences.Get("EditarHorasTareas", true);
            verControlesHora = false;
            lblHoraInicial.IsVisible = verControlesHora;
            HoraInicial.IsVisible = verControlesHora;
            btnHoraInicial.IsVisible = verControlesHora; 
            lblHoraFinal.IsVisible = verControlesHora;
            HoraFinal.IsVisible = verControlesHora;
            btnHoraFinal.IsVisible = verControlesHora;
        }
    }
}
