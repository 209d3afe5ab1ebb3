/*
 * Builds, in code, the item template for an evaluation list: a StackLayout holding two alternative
 * grids, one where a competency is scored on a rating scale and one where it gets a numeric value.
 * Each grid is bound to fields of the item's binding context, such as NOMBRECOMPETENCIA, PESO and
 * Habilitado. CrearPlantillaEvaluacion composes both grids from small factory helpers. Each helper
 * creates one control and sets its own Grid row and column, so the caller only has to add it. The
 * scale grid starts visible and the value grid hidden, and rating changes go to
 * rating_ValueChanged.
 */
using IconApp;
using Newtonsoft.Json;
using Syncfusion.Data.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.SfRating.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
	public partial class EvaluacionesEvaluar : ContentPage
	{
        public EvaluacionesEvaluar ()
		{
			InitializeComponent ();

        }

        /// <summary>
        /// Every call returns a fresh tree. All bindings except the slider's resolve against
        /// whatever BindingContext the returned container later receives.
        /// </summary>
        private View CrearPlantillaEvaluacion()
        {
            StackLayout contenedor = new StackLayout();

            // Only this grid is created visible. The value grid below stays hidden unless its
            // IsVisible is set to true.
            Grid evaluacionPorEscala = CrearGridEvaluacion("EvaluacionPorEscala", true);
            evaluacionPorEscala.Children.Add(CrearIconoLista());
            evaluacionPorEscala.Children.Add(CrearEtiquetaNombre());
            // In this grid the weight label sits in row 1 and the rating in row 2.
            evaluacionPorEscala.Children.Add(CrearEtiquetaPeso("Peso: {0}", 1));

            SfRating rating = new SfRating { StyleId = "rating" };
            Grid.SetColumn(rating, 1);
            Grid.SetRow(rating, 2);
            rating.SetValue(SfRating.EnableCustomViewProperty, true);
            rating.SetBinding(SfRating.ItemSizeProperty, "TamañoItemRating");
            rating.SetBinding(SfRating.ItemsProperty, "listaItemsRating");
            // The number of rating items comes from ESCALASMOSTRAR and the selected value from
            // ESCALA, so both depend on the bound item.
            rating.SetBinding(SfRating.ItemCountProperty, "ESCALASMOSTRAR");
            rating.SetBinding(SfRating.ValueProperty, "ESCALA");
            rating.SetBinding(VisualElement.IsEnabledProperty, "Habilitado");
            // The handler is attached to each rating this method creates, so every generated
            // template raises its own events.
            rating.ValueChanged += rating_ValueChanged;
            evaluacionPorEscala.Children.Add(rating);

            // The status icons share column 2: comments in row 1 and check in row 0, each shown
            // according to its own boolean path.
            evaluacionPorEscala.Children.Add(CrearIconoEstado("comentarios.png", "VerComentarios", 1));
            evaluacionPorEscala.Children.Add(CrearIconoEstado("check.png", "VerCheck", 0));
            contenedor.Children.Add(evaluacionPorEscala);

            Grid evaluacionPorValores = CrearGridEvaluacion("EvaluacionPorValores", false);
            evaluacionPorValores.Children.Add(CrearIconoLista());
            evaluacionPorValores.Children.Add(CrearEtiquetaNombre());

            // Both labels format the same PESO value. For example, PESO 5 shows "Escala: Excelente
            // 5" in row 1 and "Peso: 5" in row 2.
            Label escala = CrearEtiquetaPeso("Escala: Excelente {0}", 1);
            escala.StyleId = "Escala";
            evaluacionPorValores.Children.Add(escala);
            evaluacionPorValores.Children.Add(CrearEtiquetaPeso("Peso: {0}", 2));

            StackLayout contenedorValores = new StackLayout();
            // Row 3 is the fourth auto row created by CrearGridEvaluacion.
            Grid.SetRow(contenedorValores, 3);
            Grid.SetColumn(contenedorValores, 1);
            Grid gridValores = new Grid();
            gridValores.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridValores.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(135) });
            gridValores.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridValores.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The numeric field is created before the slider because the slider uses it as its
            // binding context.
            SfNumericUpDown campoNumerico = new SfNumericUpDown { StyleId = "campoNumerico" };

            Slider sliderValor = new Slider { StyleId = "sliderValor" };
            Grid.SetRow(sliderValor, 0);
            Grid.SetColumn(sliderValor, 0);
            sliderValor.SetDynamicResource(Slider.MinimumTrackColorProperty, "ColorMinimo");
            sliderValor.SetDynamicResource(Slider.MaximumTrackColorProperty, "ColorMaximo");
            sliderValor.SetDynamicResource(Slider.ThumbColorProperty, "ColorMinimo");
            sliderValor.IsEnabled = false;
            // The slider spans 1 to 100 while the numeric field allows 0, so a value of 0 draws
            // the bar at its minimum.
            sliderValor.Maximum = 100;
            sliderValor.Minimum = 1;
            // With the numeric control as BindingContext, Value tracks campoNumerico.Value. Being
            // disabled, the slider only displays the typed number.
            sliderValor.BindingContext = campoNumerico;
            sliderValor.SetBinding(Slider.ValueProperty, "Value");
            gridValores.Children.Add(sliderValor);

            Grid.SetRow(campoNumerico, 0);
            Grid.SetColumn(campoNumerico, 1);
            // The literal must be a double, because SetValue on a double-typed bindable property
            // rejects an int. Only a minimum is set here.
            campoNumerico.SetValue(SfNumericUpDown.MinimumProperty, 0d);
            campoNumerico.SetDynamicResource(SfNumericUpDown.TextColorProperty, "PrimaryTextColor");
            campoNumerico.SetDynamicResource(SfNumericUpDown.UpDownButtonColorProperty, "PrimaryTextColor");
            campoNumerico.SetDynamicResource(VisualElement.BackgroundColorProperty, "TransperantBackgroundColor");
            campoNumerico.WidthRequest = 60;
            gridValores.Children.Add(campoNumerico);

            contenedorValores.Children.Add(gridValores);
            evaluacionPorValores.Children.Add(contenedorValores);

            evaluacionPorValores.Children.Add(CrearIconoEstado("comentarios.png", "VerComentarios", 1));
            evaluacionPorValores.Children.Add(CrearIconoEstado("check.png", "VerCheck", 0));
            contenedor.Children.Add(evaluacionPorValores);

            return contenedor;
        }

        /// <summary>
        /// The columns are a 40-unit icon column, a star content column and a 20-unit status
        /// column. The four auto rows give indices 0 to 3, which the helpers rely on.
        /// </summary>
        private Grid CrearGridEvaluacion(string nombre, bool visible)
        {
            Grid grid = new Grid { Margin = new Thickness(0, 5, 0, 5), IsVisible = visible, StyleId = nombre };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            for (int fila = 0; fila < 4; fila++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            return grid;
        }

        /// <summary>
        /// The icon spans rows 0 to 1 of column 0. Box and icon both sit in row 0 of the inner
        /// grid, so the icon is drawn over the box.
        /// </summary>
        private StackLayout CrearIconoLista()
        {
            StackLayout contenedorIcono = new StackLayout { HorizontalOptions = LayoutOptions.Start };
            Grid.SetColumn(contenedorIcono, 0);
            Grid.SetRowSpan(contenedorIcono, 2);
            Grid fondo = new Grid();
            BoxView caja = new BoxView();
            caja.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
            Grid.SetRow(caja, 0);
            fondo.Children.Add(caja);
            IconView icono = new IconView();
            icono.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
            Grid.SetRow(icono, 0);
            fondo.Children.Add(icono);
            contenedorIcono.Children.Add(fondo);
            return contenedorIcono;
        }

        private Label CrearEtiquetaNombre()
        {
            Label nombre = new Label();
            nombre.SetDynamicResource(VisualElement.StyleProperty, "ListItemLabelStyle");
            nombre.SetBinding(Label.TextProperty, "NOMBRECOMPETENCIA");
            Grid.SetColumn(nombre, 1);
            Grid.SetRow(nombre, 0);
            return nombre;
        }

        private Label CrearEtiquetaPeso(string formato, int fila)
        {
            // The style is read once from the application resources. Unlike SetDynamicResource,
            // later changes to that resource are not picked up, and a missing key throws
            // KeyNotFoundException.
            Label etiqueta = new Label { Style = (Style)Application.Current.Resources["SubLabelStyle"] };
            Grid.SetRow(etiqueta, fila);
            Grid.SetColumn(etiqueta, 1);
            // A binding with stringFormat inserts PESO at {0} of the caller's format.
            etiqueta.SetBinding(Label.TextProperty, new Binding("PESO", stringFormat: formato));
            etiqueta.VerticalTextAlignment = TextAlignment.Center;
            return etiqueta;
        }

        /// <summary>
        /// The rutaVisible argument is a binding path for visibility, not a value. The fixed 20 by
        /// 20 size matches the 20-unit status column.
        /// </summary>
        private IconView CrearIconoEstado(string imagen, string rutaVisible, int fila)
        {
            IconView icono = new IconView { Margin = new Thickness(0, 0, 3, 0) };
            icono.SetDynamicResource(IconView.ForegroundProperty, "ColorIconos");
            icono.SetBinding(VisualElement.IsVisibleProperty, rutaVisible);
            icono.SetValue(IconView.SourceProperty, imagen);
            Grid.SetColumn(icono, 2);
            Grid.SetRow(icono, fila);
            icono.HeightRequest = 20;
            icono.WidthRequest = 20;
            icono.VerticalOptions = LayoutOptions.Start;
            return icono;
        }
        
    }
}
