using System;
using System.Linq;
using System.Text;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Threading;
using IconApp;
using ImageCircle.Forms.Plugin.Abstractions;
using Syncfusion.SfPullToRefresh.XForms;
using System.Data;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.ListView;

namespace ZendaRa.Controllers
{
	public partial class ResponsablesFichaMisActividades : ContentPage
	{
		DataTable dtDatosGlobales, dtDatosOriginal;

		public ResponsablesFichaMisActividades (DataTable dtDatos)
		{
			InitializeComponent ();
			dtDatosGlobales = dtDatos;
			// Keep an untouched copy of the full data so that each new filter starts from every
			// row, not from the result of the previous filter.
			dtDatosOriginal = dtDatos.Copy();
			CargarItems(dtDatos);
		}

		private void CargarItems(DataTable objDatos)
		{
			// With zero rows the list gets no source rather than an empty view.
			if (objDatos.Rows.Count > 0)
			{
				lstActividades.ItemsSource = objDatos.DefaultView;
			}
			else
			{
				lstActividades.ItemsSource = null;
			}
		}

		/// <summary>
		/// Plantilla de cada actividad de la lista
		/// </summary>
		private static View CrearPlantillaActividad()
		{
			// The layout has three columns: a 40-unit icon column, a text column that takes the
			// remaining width, and a column sized to the completion percentage. It has four
			// auto-height rows for the name, evaluation, dates and weight.
			Grid grdItem = new Grid();
			grdItem.Padding = new Thickness(0, 5, 0, 5);
			grdItem.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
			grdItem.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grdItem.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grdItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grdItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grdItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grdItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			StackLayout stkIcono = new StackLayout();
			stkIcono.HorizontalOptions = LayoutOptions.Start;
			Grid.SetColumn(stkIcono, 0);
			// The icon spans the first two rows, beside the name and the evaluation.
			Grid.SetRowSpan(stkIcono, 2);

			Grid grdIcono = new Grid();

			BoxView boxIcono = new BoxView();
			boxIcono.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
			Grid.SetRow(boxIcono, 0);
			grdIcono.Children.Add(boxIcono);

			IconView icoActividad = new IconView();
			icoActividad.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
			Grid.SetRow(icoActividad, 0);
			grdIcono.Children.Add(icoActividad);

			stkIcono.Children.Add(grdIcono);
			grdItem.Children.Add(stkIcono);

			Label lblActividad = new Label();
			lblActividad.SetDynamicResource(VisualElement.StyleProperty, "ListItemLabelStyle");
			lblActividad.SetBinding(Label.TextProperty, new Binding("Actividad"));
			lblActividad.SetBinding(Label.TextColorProperty, new Binding("ColorTextoAdvertencia"));
			Grid.SetColumn(lblActividad, 1);
			Grid.SetRow(lblActividad, 0);
			grdItem.Children.Add(lblActividad);

			Label lblPorcentaje = new Label();
			lblPorcentaje.SetDynamicResource(VisualElement.StyleProperty, "CumpLabelStyle");
			Grid.SetColumn(lblPorcentaje, 2);
			Grid.SetRow(lblPorcentaje, 0);
			lblPorcentaje.SetBinding(Label.TextProperty, new Binding("PorcCumplimiento"));
			grdItem.Children.Add(lblPorcentaje);

			Label lblEvaluacion = new Label();
			lblEvaluacion.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
			// Shows CumplimientoResp with the n format, which uses group separators and two
			// decimals, e.g. 85 shows as "Evaluación: 85.00%" in a culture that uses a point for
			// decimals.
			lblEvaluacion.SetBinding(Label.TextProperty, new Binding("CumplimientoResp", stringFormat: "Evaluación: {0:n}%"));
			Grid.SetColumn(lblEvaluacion, 1);
			Grid.SetRow(lblEvaluacion, 1);
			lblEvaluacion.LineBreakMode = LineBreakMode.WordWrap;
			grdItem.Children.Add(lblEvaluacion);

			Grid grdFechas = new Grid();
			Grid.SetColumn(grdFechas, 1);
			Grid.SetRow(grdFechas, 2);
			grdFechas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grdFechas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			IconView icoAdvertencia = new IconView();
			icoAdvertencia.SetValue(IconView.ForegroundProperty, Color.Red);
			// The warning icon is visible only when the row's IconoAdvertencia value is true.
			icoAdvertencia.SetBinding(VisualElement.IsVisibleProperty, new Binding("IconoAdvertencia"));
			icoAdvertencia.SetValue(IconView.SourceProperty, "warning.png");
			Grid.SetColumn(icoAdvertencia, 1);
			icoAdvertencia.HeightRequest = 20;
			icoAdvertencia.WidthRequest = 20;
			icoAdvertencia.VerticalOptions = LayoutOptions.Center;
			grdFechas.Children.Add(icoAdvertencia);

			Label lblFechas = new Label();
			lblFechas.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
			lblFechas.SetBinding(Label.TextProperty, new Binding("FechasComb"));
			Grid.SetColumn(lblFechas, 0);
			lblFechas.LineBreakMode = LineBreakMode.WordWrap;
			grdFechas.Children.Add(lblFechas);

			grdItem.Children.Add(grdFechas);

			Label lblPeso = new Label();
			lblPeso.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
			lblPeso.SetBinding(Label.TextProperty, new Binding("PESO", stringFormat: "Peso: {0}"));
			Grid.SetColumn(lblPeso, 1);
			Grid.SetRow(lblPeso, 3);
			lblPeso.LineBreakMode = LineBreakMode.WordWrap;
			grdItem.Children.Add(lblPeso);

			return grdItem;
		}

		public static void RecargarListaObjetivos(object source)
		{
			// The source argument must be this page type, otherwise the cast throws.
			ResponsablesFichaMisActividades formulario = (ResponsablesFichaMisActividades)source;

			formulario.CargarItems(formulario.dtDatosGlobales);

			// Clear the refreshing state once the items are set, so the pull indicator stops.
			formulario.lstActividades.IsRefreshing = false;

			formulario.lstActividades.StartRefreshingNotified -= formulario.LstActividades_Refresh;
		}

		/// <summary>
		/// Escapa el texto para usarlo dentro de un filtro LIKE de DataTable
		/// </summary>
		private static string EscaparFiltro(string texto)
		{
			StringBuilder sb = new StringBuilder();

			// DataTable LIKE treats * and % as wildcards and [ ] as its escape brackets, so each
			// is wrapped in brackets to match it literally. A single quote is doubled so it cannot
			// close the string literal. For example, "50%" becomes "50[%]" and "O'Neil" becomes
			// "O''Neil".
			foreach (char c in texto)
			{
				if (c == '*' || c == '%' || c == '[' || c == ']')
				{
					sb.Append('[').Append(c).Append(']');
				}
				else if (c == '\'')
				{
					sb.Append("''");
				}
				else
				{
					sb.Append(c);
				}
			}

			return sb.ToString();
		}

		private void LstActividades_Refresh(object sender, EventArgs e)
		{
			PullToRefreshLayout pull = (PullToRefreshLayout)sender;

			pull.IsRefreshing = true;

			// Apply the same filtering as typing, so a refresh keeps whatever the search box
			// currently holds.
			dtDatosGlobales = dtDatosOriginal.Copy();

			if (!string.IsNullOrEmpty(newBuscar.Text))
			{
				DataRow[] foundRows;

				string filtro = EscaparFiltro(newBuscar.Text);

				foundRows = dtDatosGlobales.Select("Actividad LIKE '%" + filtro + "%' OR ColorTextoAdvertencia LIKE '%" + filtro + "%' OR PorcCumplimiento LIKE '%" + filtro + "%' OR CumplimientoResp LIKE '%" + filtro + "%' OR FechasComb LIKE '%" + filtro + "%'");

				DataTable dtAux = dtDatosGlobales.Clone();

				for (int i = 0; i < foundRows.Length; i++)
				{
					dtAux.ImportRow(foundRows[i]);
				}

				dtDatosGlobales = dtAux;
			}

			// Reloading is handed to RecargarListaObjetivos with this page passed as the thread
			// argument.
			Threading.BackgroundThread(new ParameterizedThreadStart(RecargarListaObjetivos), this);
		}

		/// <summary>
		/// Metodo que se ejecuta para poder filtrar con la caja de texto.
		/// Este evento salta en tiempo real al pulsar una tecla
		/// </summary>
		private void FiltroItems(object sender, EventArgs e)
		{
			// Start again from the full copy on every keystroke. Without this, deleting characters
			// could never bring back rows that an earlier, longer text had removed.
			dtDatosGlobales = dtDatosOriginal.Copy();

			// An empty or null search text skips filtering, so the whole list is shown.
			if (!string.IsNullOrEmpty(newBuscar.Text))
			{
				DataRow[] foundRows;

				string filtro = EscaparFiltro(newBuscar.Text);

				// The escaped text goes inside '%...%', so it matches anywhere in any of the five
				// columns.
				foundRows = dtDatosGlobales.Select("Actividad LIKE '%" + filtro + "%' OR ColorTextoAdvertencia LIKE '%" + filtro + "%' OR PorcCumplimiento LIKE '%" + filtro + "%' OR CumplimientoResp LIKE '%" + filtro + "%' OR FechasComb LIKE '%" + filtro + "%'");

				// Clone copies only the schema. ImportRow then copies each matching row with its
				// values into the new table.
				DataTable dtAux = dtDatosGlobales.Clone();

				for (int i = 0; i < foundRows.Length; i++)
				{
					dtAux.ImportRow(foundRows[i]);
				}

				dtDatosGlobales = dtAux;
			}

			CargarItems(dtDatosGlobales);

		}

		private void Down_Tapped(object sender, EventArgs e)
		{
			lstActividades.ScrollTo(0, ScrollToPosition.MakeVisible, true);
		}

		private void Up_Tapped(object sender, EventArgs e)
		{
			// The row index comes from the currently filtered table, so it follows what the list
			// is showing.
			lstActividades.ScrollTo(dtDatosGlobales.Rows.Count - 1, ScrollToPosition.MakeVisible, true);
		}
	}
}
