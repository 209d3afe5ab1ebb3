/*
 * Builds the row layout for a task list as a DataTemplate whose factory creates a fresh control
 * tree each time a row is realized. Each row is a three-column grid over four auto-height rows.
 * The columns are a fixed 40-unit icon column, a stretching text column and an auto-sized
 * percentage column. Every label binds by property name to the item set as the row's binding
 * context, so those names must match the item type. Styles are looked up as dynamic resources, so
 * they follow later changes to the app resources.
 */
using IconApp;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
	public partial class ResponsablesFichaMisTareas : ContentPage
	{
		private static DataTemplate CrearPlantillaTarea()
		{
			// The lambda is a factory, so each row gets its own controls; building them outside it
			// would make rows share instances.
			return new DataTemplate(() =>
			{
				var fila = new Grid
				{
					Padding = new Thickness(0, 5, 0, 5)
				};
				fila.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
				fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				fila.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				fila.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				fila.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				fila.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var contenedorIcono = new StackLayout
				{
					HorizontalOptions = LayoutOptions.Start
				};
				Grid.SetColumn(contenedorIcono, 0);
				// Spanning rows 0 and 1 keeps the icon level with both the task name and the
				// evaluation line.
				Grid.SetRowSpan(contenedorIcono, 2);

				var gridIcono = new Grid();
				var fondoIcono = new BoxView();
				fondoIcono.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
				// The background and the icon both sit in this grid's single cell and overlap; the
				// icon is added later, so it draws on top.
				Grid.SetRow(fondoIcono, 0);
				gridIcono.Children.Add(fondoIcono);

				var icono = new IconView();
				icono.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
				Grid.SetRow(icono, 0);
				gridIcono.Children.Add(icono);

				contenedorIcono.Children.Add(gridIcono);
				fila.Children.Add(contenedorIcono);

				var lblTarea = new Label();
				lblTarea.SetDynamicResource(VisualElement.StyleProperty, "ListItemLabelStyle");
				lblTarea.SetBinding(Label.TextProperty, new Binding("Tarea"));
				// Text color comes from the item, so the task name can be recolored per item.
				lblTarea.SetBinding(Label.TextColorProperty, new Binding("ColorTextoAdvertencia"));
				Grid.SetColumn(lblTarea, 1);
				Grid.SetRow(lblTarea, 0);
				fila.Children.Add(lblTarea);

				var lblCumplimiento = new Label();
				lblCumplimiento.SetDynamicResource(VisualElement.StyleProperty, "CumpLabelStyle");
				Grid.SetColumn(lblCumplimiento, 2);
				Grid.SetRow(lblCumplimiento, 0);
				// The n format uses the current culture's separators and default decimals; for
				// 85.5 under en-US it shows 85.50%.
				lblCumplimiento.SetBinding(Label.TextProperty, new Binding("Cumplimiento", stringFormat: "{0:n}%"));
				fila.Children.Add(lblCumplimiento);

				var lblEvaluacion = new Label();
				lblEvaluacion.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
				lblEvaluacion.SetBinding(Label.TextProperty, new Binding("CumplimientoResp", stringFormat: "Evaluación: {0:n}%"));
				Grid.SetColumn(lblEvaluacion, 1);
				Grid.SetRow(lblEvaluacion, 1);
				lblEvaluacion.LineBreakMode = LineBreakMode.WordWrap;
				fila.Children.Add(lblEvaluacion);

				var gridFechas = new Grid();
				Grid.SetColumn(gridFechas, 1);
				Grid.SetRow(gridFechas, 2);
				// Both columns are auto-width, so the warning icon sits right after the date text
				// instead of at the far edge.
				gridFechas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				gridFechas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

				var iconoAdvertencia = new IconView();
				iconoAdvertencia.SetValue(IconView.ForegroundProperty, Color.Red);
				iconoAdvertencia.SetBinding(VisualElement.IsVisibleProperty, new Binding("IconoAdvertencia"));
				iconoAdvertencia.SetValue(IconView.SourceProperty, "warning.png");
				Grid.SetColumn(iconoAdvertencia, 1);
				iconoAdvertencia.HeightRequest = 20;
				iconoAdvertencia.WidthRequest = 20;
				iconoAdvertencia.VerticalOptions = LayoutOptions.Center;
				gridFechas.Children.Add(iconoAdvertencia);

				var lblFechas = new Label();
				lblFechas.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
				lblFechas.SetBinding(Label.TextProperty, new Binding("FechasComb"));
				Grid.SetColumn(lblFechas, 0);
				// Tail truncation keeps long date text on one line, so row 2 stays one line high.
				lblFechas.LineBreakMode = LineBreakMode.TailTruncation;
				lblFechas.HorizontalOptions = LayoutOptions.Start;
				gridFechas.Children.Add(lblFechas);

				fila.Children.Add(gridFechas);

				var lblPeso = new Label();
				lblPeso.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
				// {0} applies no numeric format, so PESO shows as its plain string form.
				lblPeso.SetBinding(Label.TextProperty, new Binding("PESO", stringFormat: "Peso: {0}"));
				Grid.SetColumn(lblPeso, 1);
				Grid.SetRow(lblPeso, 3);
				lblPeso.LineBreakMode = LineBreakMode.TailTruncation;
				fila.Children.Add(lblPeso);

				return fila;
			});
		}
	}
}
