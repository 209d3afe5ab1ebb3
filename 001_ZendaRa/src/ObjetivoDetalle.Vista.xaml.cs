/*
 * Builds the objective detail page in code, with a hidden panel holding a 0–100 bar gauge,
 * perspective and weight labels, and a searchable indicator list, beneath a visible busy and retry
 * panel.
 */
using IconApp;
using Syncfusion.SfGauge.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZendaRa
{
    public partial class ObjetivoDetalle : ContentPage
    {
        /// <summary>
        /// controles and ActIndicador sit in the same cell of one Grid, so the busy panel covers
        /// the content until their visibility flags are switched.
        /// </summary>
        private StackLayout controles, MensajeIndicadores, indicadores, ActIndicador;
        private Label Cumplimiento, Objetivo, Perspectiva, Peso, lblDescripcion, Indicadores, Mensaje;
        private Syncfusion.XForms.Buttons.SfButton btnDescripcion, sfReintentar;
        private SfLinearGauge lineargauge;
        private BarPointer BarPointer;
        private SearchBar filterText;
        private Syncfusion.ListView.XForms.SfListView listaIndicadores;
        private Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator BusyIndicator;

        private void InitializeComponent()
        {
            SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            Grid contenido = new Grid();

            controles = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Padding = new Thickness(10)
            };

            StackLayout detalle = new StackLayout();

            Grid cabecera = new Grid();
            cabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            cabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            cabecera.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
            cabecera.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cabecera.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lineargauge = new SfLinearGauge();
            Grid.SetRow(lineargauge, 0);
            Grid.SetColumn(lineargauge, 1);
            lineargauge.SetValue(SfLinearGauge.OrientationProperty, Orientation.Horizontal);
            lineargauge.VerticalOptions = LayoutOptions.StartAndExpand;

            LinearScale escala = new LinearScale();
            escala.SetValue(LinearScale.ScaleBarSizeProperty, 15d);
            ((IDynamicResourceHandler)escala).SetDynamicResource(LinearScale.ScaleBarColorProperty, "BoxViewIconos");
            escala.SetValue(LinearScale.MinorTicksPerIntervalProperty, 1d);
            ((IDynamicResourceHandler)escala).SetDynamicResource(LinearScale.LabelColorProperty, "PrimaryTextColor");
            escala.SetValue(LinearScale.ShowLabelsProperty, true);
            escala.SetValue(LinearScale.LabelFontSizeProperty, 10d);
            escala.SetValue(LinearScale.IntervalProperty, 25d);
            escala.SetValue(LinearScale.MinimumValueProperty, 0d);
            escala.SetValue(LinearScale.MaximumValueProperty, 100d);
            escala.SetValue(LinearScale.CornerRadiusTypeProperty, CornerRadiusType.Both);
            escala.SetValue(LinearScale.CornerRadiusProperty, 10d);

            LinearTickSettings marcasMayores = new LinearTickSettings();
            marcasMayores.SetValue(LinearTickSettings.ThicknessProperty, 1d);
            ((IDynamicResourceHandler)marcasMayores).SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");
            marcasMayores.SetValue(LinearTickSettings.LengthProperty, 8d);
            escala.SetValue(LinearScale.MajorTickSettingsProperty, marcasMayores);

            LinearTickSettings marcasMenores = new LinearTickSettings();
            marcasMenores.SetValue(LinearTickSettings.ThicknessProperty, 1d);
            ((IDynamicResourceHandler)marcasMenores).SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");
            marcasMenores.SetValue(LinearTickSettings.LengthProperty, 4d);
            escala.SetValue(LinearScale.MinorTickSettingsProperty, marcasMenores);

            BarPointer = new BarPointer();
            BarPointer.SetValue(LinearPointer.EnableAnimationProperty, true);
            BarPointer.SetValue(LinearPointer.AnimationDurationProperty, 2d);
            BarPointer.SetValue(BarPointer.CornerRadiusTypeProperty, CornerRadiusType.Both);
            BarPointer.SetValue(BarPointer.CornerRadiusProperty, 20d);
            escala.Pointers.Add(BarPointer);
            lineargauge.Scales.Add(escala);
            cabecera.Children.Add(lineargauge);

            IconView icono = new IconView();
            icono.SetDynamicResource(VisualElement.StyleProperty, "ObjectDetailIconStyle");
            Grid.SetColumn(icono, 0);
            icono.SetValue(IconView.SourceProperty, "objetivo");
            cabecera.Children.Add(icono);

            Cumplimiento = new Label();
            Cumplimiento.SetDynamicResource(VisualElement.StyleProperty, "ObjectPercentStyle");
            Grid.SetRow(Cumplimiento, 0);
            Grid.SetColumn(Cumplimiento, 2);
            cabecera.Children.Add(Cumplimiento);

            Objetivo = new Label();
            Objetivo.SetDynamicResource(VisualElement.StyleProperty, "ObjectTitleStyle");
            Grid.SetRow(Objetivo, 1);
            Grid.SetColumnSpan(Objetivo, 3);
            cabecera.Children.Add(Objetivo);

            BoxView separadorCabecera = new BoxView();
            Grid.SetRow(separadorCabecera, 2);
            Grid.SetColumnSpan(separadorCabecera, 3);
            separadorCabecera.Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"];
            cabecera.Children.Add(separadorCabecera);

            detalle.Children.Add(cabecera);

            Grid datos = new Grid();
            datos.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            datos.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Label etiquetaPerspectiva = new Label();
            etiquetaPerspectiva.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            etiquetaPerspectiva.Text = "Perspectiva: ";
            Grid.SetRow(etiquetaPerspectiva, 0);
            Grid.SetColumn(etiquetaPerspectiva, 0);
            etiquetaPerspectiva.HorizontalTextAlignment = TextAlignment.Start;
            datos.Children.Add(etiquetaPerspectiva);

            Perspectiva = new Label();
            Perspectiva.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            Grid.SetRow(Perspectiva, 0);
            Grid.SetColumn(Perspectiva, 1);
            Perspectiva.HorizontalTextAlignment = TextAlignment.Start;
            datos.Children.Add(Perspectiva);

            Label etiquetaPeso = new Label();
            etiquetaPeso.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            etiquetaPeso.Text = "Peso:";
            Grid.SetRow(etiquetaPeso, 1);
            Grid.SetColumn(etiquetaPeso, 0);
            etiquetaPeso.HorizontalTextAlignment = TextAlignment.Start;
            datos.Children.Add(etiquetaPeso);

            Peso = new Label();
            Peso.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            Grid.SetRow(Peso, 1);
            Grid.SetColumn(Peso, 1);
            Peso.HorizontalTextAlignment = TextAlignment.Start;
            datos.Children.Add(Peso);

            lblDescripcion = new Label();
            lblDescripcion.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            Grid.SetColumn(lblDescripcion, 0);
            Grid.SetRow(lblDescripcion, 2);
            lblDescripcion.IsVisible = false;
            datos.Children.Add(lblDescripcion);

            btnDescripcion = new Syncfusion.XForms.Buttons.SfButton();
            btnDescripcion.Style = (Style)Application.Current.Resources["sfButtonStyle"];
            Grid.SetRow(btnDescripcion, 2);
            Grid.SetColumn(btnDescripcion, 1);
            btnDescripcion.IsVisible = false;
            btnDescripcion.HorizontalOptions = LayoutOptions.Start;
            btnDescripcion.Clicked += btnDescripcion_Clicked;
            btnDescripcion.WidthRequest = 135;
            btnDescripcion.HeightRequest = 35;
            datos.Children.Add(btnDescripcion);

            Indicadores = new Label();
            Indicadores.SetDynamicResource(VisualElement.StyleProperty, "SubtitleLabelStyle");
            Indicadores.Text = "Indicadores";
            Grid.SetRow(Indicadores, 3);
            Grid.SetColumnSpan(Indicadores, 2);
            Indicadores.Margin = new Thickness(0, 10, 0, 0);
            datos.Children.Add(Indicadores);

            BoxView separadorDatos = new BoxView();
            separadorDatos.Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"];
            Grid.SetRow(separadorDatos, 4);
            Grid.SetColumnSpan(separadorDatos, 2);
            datos.Children.Add(separadorDatos);

            detalle.Children.Add(datos);
            controles.Children.Add(detalle);

            MensajeIndicadores = new StackLayout();
            MensajeIndicadores.SetDynamicResource(VisualElement.StyleProperty, "tlActivityIndicatorStackLayout");
            MensajeIndicadores.IsVisible = false;

            Label sinIndicadores = new Label();
            sinIndicadores.SetDynamicResource(VisualElement.StyleProperty, "tlBusyIndicatorErrorLabel");
            sinIndicadores.Text = "No hay indicadores asociados";
            MensajeIndicadores.Children.Add(sinIndicadores);
            controles.Children.Add(MensajeIndicadores);

            indicadores = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            Grid gridIndicadores = new Grid();
            gridIndicadores.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            gridIndicadores.RowDefinitions.Add(new RowDefinition());

            filterText = new SearchBar();
            filterText.SetDynamicResource(VisualElement.StyleProperty, "SearchBarStyle");
            filterText.TextChanged += searchBar_TextChanged;
            Grid.SetRow(filterText, 0);
            gridIndicadores.Children.Add(filterText);

            listaIndicadores = new Syncfusion.ListView.XForms.SfListView();
            listaIndicadores.SetDynamicResource(VisualElement.StyleProperty, "sfListViewPopUpStyle");
            Grid.SetRow(listaIndicadores, 1);
            listaIndicadores.AutoFitMode = Syncfusion.ListView.XForms.AutoFitMode.DynamicHeight;
            listaIndicadores.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            listaIndicadores.SelectionGesture = Syncfusion.ListView.XForms.TouchGesture.Tap;
            listaIndicadores.ItemTapped += Indicador_ItemTapped;
            listaIndicadores.MinimumHeightRequest = 200;
            listaIndicadores.ItemTemplate = CrearPlantillaIndicador();
            gridIndicadores.Children.Add(listaIndicadores);

            indicadores.Children.Add(gridIndicadores);
            controles.Children.Add(indicadores);
            contenido.Children.Add(controles);

            ActIndicador = new StackLayout();
            ActIndicador.SetDynamicResource(VisualElement.StyleProperty, "tlActivityIndicatorStackLayout");
            ActIndicador.IsVisible = true;

            Mensaje = new Label();
            Mensaje.SetDynamicResource(VisualElement.StyleProperty, "tlBusyIndicatorErrorLabel");
            ActIndicador.Children.Add(Mensaje);

            sfReintentar = new Syncfusion.XForms.Buttons.SfButton();
            sfReintentar.Style = (Style)Application.Current.Resources["sfButtonStyle"];
            sfReintentar.IsVisible = false;
            sfReintentar.Text = "Reintentar";
            sfReintentar.Clicked += sfReintentar_Clicked;
            ActIndicador.Children.Add(sfReintentar);

            BusyIndicator = new Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator();
            BusyIndicator.SetDynamicResource(VisualElement.StyleProperty, "sfbusyindicator");
            ActIndicador.Children.Add(BusyIndicator);

            contenido.Children.Add(ActIndicador);

            Content = contenido;
        }
    }
}
