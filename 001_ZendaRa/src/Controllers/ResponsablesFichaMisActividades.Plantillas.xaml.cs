/*
 * Builds the visual row used for each activity in a list and escapes user text for DataTable LIKE
 * filters. The two static helpers do not call each other and share no state. The template reads
 * its content only through bindings, so every row shows the properties of whatever item object the
 * list assigns as its binding context.
 */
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
		/// <summary>
		/// Plantilla de cada actividad de la lista
		/// </summary>
		private static View CrearPlantillaActividad()
		{
			// The outer grid has three columns (a fixed 40-unit icon column, a star column for the
			// text and an auto-sized percentage column) and four auto-height rows for the name,
			// evaluation, dates and weight.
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
			// The icon block spans rows 0 and 1, so it sits beside both the activity name and the
			// evaluation line.
			Grid.SetRowSpan(stkIcono, 2);

			Grid grdIcono = new Grid();

			BoxView boxIcono = new BoxView();
			boxIcono.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
			Grid.SetRow(boxIcono, 0);
			grdIcono.Children.Add(boxIcono);

			// The icon shares row 0 of the inner grid with the box and is added after it, so it is
			// drawn on top of the box as its background.
			IconView icoActividad = new IconView();
			icoActividad.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
			Grid.SetRow(icoActividad, 0);
			grdIcono.Children.Add(icoActividad);

			stkIcono.Children.Add(grdIcono);
			grdItem.Children.Add(stkIcono);

			Label lblActividad = new Label();
			lblActividad.SetDynamicResource(VisualElement.StyleProperty, "ListItemLabelStyle");
			lblActividad.SetBinding(Label.TextProperty, new Binding("Actividad"));
			// The name's color comes from the item, so each item decides whether its title is
			// shown in a warning color.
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
			// The "n" format groups digits and, by default, shows two decimals in the current
			// culture, so a value of 85.5 becomes "Evaluación: 85.50%".
			lblEvaluacion.SetBinding(Label.TextProperty, new Binding("CumplimientoResp", stringFormat: "Evaluación: {0:n}%"));
			Grid.SetColumn(lblEvaluacion, 1);
			Grid.SetRow(lblEvaluacion, 1);
			lblEvaluacion.LineBreakMode = LineBreakMode.WordWrap;
			grdItem.Children.Add(lblEvaluacion);

			Grid grdFechas = new Grid();
			Grid.SetColumn(grdFechas, 1);
			Grid.SetRow(grdFechas, 2);
			grdFechas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			// Both columns are auto-sized, so the warning icon in column 1 sits directly after the
			// dates text in column 0.
			grdFechas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			IconView icoAdvertencia = new IconView();
			icoAdvertencia.SetValue(IconView.ForegroundProperty, Color.Red);
			// The warning icon is shown or hidden by the item's IconoAdvertencia value, which must
			// resolve to a bool.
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

			// Each call builds a new view tree, so every list row gets its own controls.
			return grdItem;
		}

		/// <summary>
		/// Escapa el texto para usarlo dentro de un filtro LIKE de DataTable
		/// </summary>
		private static string EscaparFiltro(string texto)
		{
			// A null text throws in the foreach loop, and an empty text gives an empty result.
			StringBuilder sb = new StringBuilder();

			foreach (char c in texto)
			{
				// Wildcard and bracket characters are wrapped in brackets so the filter reads them
				// as literals. For example, "50%" becomes "50[%]".
				if (c == '*' || c == '%' || c == '[' || c == ']')
				{
					sb.Append('[').Append(c).Append(']');
				}
				else if (c == '\'')
				{
					// A single quote is doubled so it does not end the quoted string in the
					// filter. For example, "O'Neil" becomes "O''Neil".
					sb.Append("''");
				}
				else
				{
					sb.Append(c);
				}
			}

			return sb.ToString();
		}
	}
}
