/*
 * Code-behind for a page that edits an activity's percentage, start and end dates, and start and
 * end times through Syncfusion pickers. Each click handler seeds a picker from the text its label
 * shows and opens it. Percentage and date selections are kept in fields until an accept button,
 * dispatched by its CommandParameter, copies them into the labels and closes the picker, while
 * cancel only closes it. Time selections are written to their labels at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
	public partial class ActividadesEditar : ContentPage
	{
		/// <summary>
		/// Rebuilt with the values 0 to 100 on every percentage click, so each list index equals
		/// its value.
		/// </summary>
		public List<int> valoresPorcentaje;
		/// <summary>
		/// Pending date from the picker, shown only after the matching accept.
		/// </summary>
		DateTime dtFechaInicial;
		DateTime dtFechaFinal;
		/// <summary>
		/// porcentaje is the accepted value; nuevoPorcentaje is the pending one from the picker.
		/// </summary>
		public decimal porcentaje { get; set; }
		public decimal nuevoPorcentaje { get; set; }

		public Label LblTitle { get { return lblTitle; } }
		public Label PorcActual { get { return porcActual; } }
		public Label FechaInicial { get { return fechaInicial; } }
		public Label HoraInicial { get { return horaInicial; } }
		public Label FechaFinal { get { return fechaFinal; } }
		public Label HoraFinal { get { return horaFinal; } }

		public SfButton BtnAceptar { get { return btnAceptar; } }

		void porcentaje_Clicked(System.Object sender, System.EventArgs e)
		{
			// Truncating lets the picker index match the value, e.g. 37.8 selects index 37, which
			// holds 37.
			decimal decimalPart = decimal.Truncate(porcentaje);

			valoresPorcentaje = Enumerable.Range(0, 101).ToList();

			porcentajePicker.ItemsSource = valoresPorcentaje;
			porcentajePicker.SelectedIndex = (int)decimalPart;
			porcentajePicker.IsOpen = true;
		}

		void fechaInicial_Clicked(System.Object sender, System.EventArgs e)
		{
			CultureInfo provider = new System.Globalization.CultureInfo("es-ES");
			// es-ES reads day before month, matching the dd/MM/yyyy text written on accept.
			fechaInicialPicker.Date = DateTime.Parse(fechaInicial.Text, provider);
			// Bounding the start by the end label keeps the start date from passing the end date;
			// the end picker mirrors this with a minimum.
			fechaInicialPicker.MaximumDate = DateTime.Parse(fechaFinal.Text, provider);
			fechaInicialPicker.IsOpen = true;
		}

		void fechaFinal_Clicked(System.Object sender, System.EventArgs e)
		{
			CultureInfo provider = new System.Globalization.CultureInfo("es-ES");
			fechaFinalPicker.Date = DateTime.Parse(fechaFinal.Text, provider);
			fechaFinalPicker.MinimumDate = DateTime.Parse(fechaInicial.Text, provider);
			fechaFinalPicker.IsOpen = true;
		}

		void btnHoraInicial_Clicked(System.Object sender, System.EventArgs e)
		{
			// The label holds text written as "hh:mm tt", read back with the current culture.
			TimeSpan hora = Convert.ToDateTime(horaInicial.Text).TimeOfDay;
			horaInicialPicker.Time = hora;
			horaInicialPicker.IsOpen = true;
		}

		void btnHoraFinal_Clicked(System.Object sender, System.EventArgs e)
		{
			TimeSpan hora = Convert.ToDateTime(horaFinal.Text).TimeOfDay;
			horaFinalPicker.Time = hora;
			horaFinalPicker.IsOpen = true;
		}

		void fechaInicial_DateSelected(System.Object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
		{
			dtFechaInicial = Convert.ToDateTime(e.NewValue);
		}

		void fechaFinal_DateSelected(System.Object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
		{
			dtFechaFinal = Convert.ToDateTime(e.NewValue);
		}

		void horaInicialPicker_TimeSelected(System.Object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
		{
			TimeSpan hora = Convert.ToDateTime(e.NewValue.ToString()).TimeOfDay;
			// A TimeSpan cannot format an AM/PM designator, so the time is added to today's date
			// first, e.g. 14:30 becomes "02:30" plus the afternoon designator.
			DateTime tim = DateTime.Today.Add(hora);
			horaInicial.Text = tim.ToString("hh:mm tt");
		}

		void horaFinalPicker_TimeSelected(System.Object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
		{
			TimeSpan hora = Convert.ToDateTime(e.NewValue.ToString()).TimeOfDay;
			DateTime tim = DateTime.Today.Add(hora);
			horaFinal.Text = tim.ToString("hh:mm tt");
		}

		void porcentajePicker_SelectionChanged(System.Object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
		{
			nuevoPorcentaje = Convert.ToDecimal(e.NewValue);
		}

		void btnAceptar_Clicked(System.Object sender, System.EventArgs e)
		{
			// One handler serves all accept buttons, and a parameter matching no case does
			// nothing.
			string commandParameter = (sender as SfButton).CommandParameter as string;
			switch (commandParameter)
			{
				case "AceptarPorcentaje":
					// "n" gives two decimals with culture separators, e.g. 45 becomes "45.00%".
					porcActual.Text = String.Format("{0:n}", nuevoPorcentaje) + "%";
					porcentaje = Convert.ToDecimal(nuevoPorcentaje);
					porcentajePicker.IsOpen = false;
					break;
				case "AceptarFechaInicial":
					fechaInicial.Text = String.Format("{0:dd/MM/yyyy}", dtFechaInicial);
					fechaInicialPicker.IsOpen = false;
					break;
				case "AceptarFechaFinal":
					fechaFinal.Text = String.Format("{0:dd/MM/yyyy}", dtFechaFinal);
					fechaFinalPicker.IsOpen = false;
					break;
			}
		}

		/// <summary>
		/// Only closes the picker; the pending fields keep their values.
		/// </summary>
		void btnCancelar_Clicked(System.Object sender, System.EventArgs e)
		{
			string commandParameter = (sender as SfButton).CommandParameter as string;
			switch (commandParameter)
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

		public ActividadesEditar()
		{
			InitializeComponent();

			bool editarH = Preferences.Get("EditarHorasActividades", true);
			// The stored preference is replaced by false, so the time labels and buttons below are
			// always hidden.
			editarH = false;
			lblHoraInicial.IsVisible = editarH;
			HoraInicial.IsVisible = editarH;
			btnHoraInicial.IsVisible = editarH;
			lblHoraFinal.IsVisible = editarH;
			HoraFinal.IsVisible = editarH;
			btnHoraFinal.IsVisible = editarH;
		}
	}
}
