/*
 * Builds the data template for a scale header, as part of the evaluation page: a full-width grid
 * tinted by a dynamic resource, with a centered white 25-by-25 icon.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using IconApp;


namespace ZendaRa.Controllers
{
	public partial class EvaluacionesEvaluarComportamientos : ContentPage
	{
		private DataTemplate CrearPlantillaEncabezadoEscala()
		{
			// The factory runs once per realized header, so each header gets its own controls and
			// its own handler subscription.
			return new DataTemplate(() =>
			{
				var raiz = new Grid();
				raiz.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var encabezado = new Grid
				{
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				// A dynamic resource keeps the background following later changes to the
				// "EncabezadoLista" resource instead of copying its value once.
				encabezado.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");
				Grid.SetColumn(encabezado, 0);

				var contenedorIcono = new Grid
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center
				};

				var icono = new IconView
				{
					HeightRequest = 25,
					WidthRequest = 25,
					BackgroundColor = Color.Transparent
				};
				Grid.SetColumn(icono, 0);
				Grid.SetRow(icono, 0);
				icono.SetValue(IconView.ForegroundProperty, Color.White);
				icono.SetValue(IconView.SourceProperty, "acercade.png");
				// The handler fires whenever the icon's binding context is set or replaced.
				icono.BindingContextChanged += datosEscala_BindingContextChanged;

				contenedorIcono.Children.Add(icono);
				encabezado.Children.Add(contenedorIcono);
				raiz.Children.Add(encabezado);
				return raiz;
			});
		}
	}
}
