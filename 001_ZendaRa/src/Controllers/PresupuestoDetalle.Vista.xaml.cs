/*
 * Builds a detail page entirely in code: a header with a 0 to 100 linear gauge, labelled value
 * fields and a data grid, each part starting behind a loading panel with a hidden retry button.
 */
namespace ZendaRa.Controllers
{
    #region

    using ZendaRa.ThemeResources;
    using IconApp;
    using Plugin.Connectivity;
    using Syncfusion.SfBusyIndicator.XForms;
    using Syncfusion.SfDataGrid.XForms;
    using Syncfusion.SfGauge.XForms;
    using Syncfusion.SfNumericUpDown.XForms;
    using Syncfusion.XForms.Buttons;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    #endregion

    public partial class PresupuestoDetalle : ContentPage
    {
        /// <summary>
        /// Starts hidden and holds the details, the accounts loading panel and the accounts list;
        /// it shares one Grid cell with ActIndicador, which is added later and so draws on top.
        /// </summary>
        private StackLayout controles;
        private SfLinearGauge lineargauge;
        private BarPointer BarPointer;
        private Label Cumplimiento;
        private Label Presupuesto;
        private Label Moneda;
        private Label PresTotal;
        private Label Ejecutado;
        private Label Disponible;
        private Label Peso;
        private StackLayout ActIndicadorCuentas;
        private Label MensajeCuentas;
        private SfButton sfReintentarCuentas;
        private SfBusyIndicator BusyIndicatorCuentas;
        private StackLayout listaCuentas;
        private SfDataGrid dataGrid;
        private StackLayout ActIndicador;
        private Label Mensaje;
        private SfButton sfReintentar;
        private SfBusyIndicator BusyIndicator;

        public PresupuestoDetalle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The "customTheme" entry must be placed in Resources first, because the data grid reads
        /// its GridStyle back from that dictionary.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "customTheme", new sfDataGridTheme() }
            };
            SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            // Encabezado: indicador de cumplimiento, icono y nombre del presupuesto
            var encabezado = new Grid();
            encabezado.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            encabezado.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            encabezado.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            encabezado.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
            encabezado.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            encabezado.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lineargauge = new SfLinearGauge
            {
                Orientation = Syncfusion.SfGauge.XForms.Orientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var escala = new LinearScale
            {
                ScaleBarSize = 15,
                MinorTicksPerInterval = 1,
                ShowLabels = true,
                LabelFontSize = 10,
                Interval = 25,
                MinimumValue = 0,
                MaximumValue = 100,
                CornerRadiusType = Syncfusion.SfGauge.XForms.CornerRadiusType.Both,
                CornerRadius = 10
            };
            ((IDynamicResourceHandler)escala).SetDynamicResource(LinearScale.ScaleBarColorProperty, "BoxViewIconos");
            ((IDynamicResourceHandler)escala).SetDynamicResource(LinearScale.LabelColorProperty, "PrimaryTextColor");

            var marcasPrincipales = new LinearTickSettings { Thickness = 1, Length = 8 };
            ((IDynamicResourceHandler)marcasPrincipales).SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");
            escala.MajorTickSettings = marcasPrincipales;

            var marcasSecundarias = new LinearTickSettings { Thickness = 1, Length = 4 };
            ((IDynamicResourceHandler)marcasSecundarias).SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");
            escala.MinorTickSettings = marcasSecundarias;

            BarPointer = new BarPointer
            {
                EnableAnimation = true,
                AnimationDuration = 2,
                CornerRadiusType = Syncfusion.SfGauge.XForms.CornerRadiusType.Both,
                CornerRadius = 20
            };
            escala.Pointers.Add(BarPointer);
            lineargauge.Scales.Add(escala);
            encabezado.Children.Add(lineargauge, 1, 0);

            var icono = new IconView();
            icono.SetDynamicResource(VisualElement.StyleProperty, "ObjectDetailIconStyle");
            icono.SetValue(IconView.SourceProperty, "presupuesto");
            encabezado.Children.Add(icono, 0, 0);

            Cumplimiento = new Label();
            Cumplimiento.SetDynamicResource(VisualElement.StyleProperty, "ObjectPercentStyle");
            encabezado.Children.Add(Cumplimiento, 2, 0);

            Presupuesto = new Label();
            Presupuesto.SetDynamicResource(VisualElement.StyleProperty, "ObjectTitleStyle");
            Grid.SetColumnSpan(Presupuesto, 3);
            encabezado.Children.Add(Presupuesto, 0, 1);

            var separadorEncabezado = new BoxView
            {
                Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"]
            };
            Grid.SetColumnSpan(separadorEncabezado, 3);
            encabezado.Children.Add(separadorEncabezado, 0, 2);

            // Datos del presupuesto
            var datos = new Grid();
            datos.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            datos.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            for (int fila = 0; fila < 7; fila++)
            {
                datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var etiquetaMoneda = new Label { Text = "Moneda: " };
            etiquetaMoneda.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(etiquetaMoneda, 0, 0);

            Moneda = new Label();
            Moneda.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(Moneda, 1, 0);

            var etiquetaTotal = new Label { Text = "Total: " };
            etiquetaTotal.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(etiquetaTotal, 0, 1);

            PresTotal = new Label();
            PresTotal.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(PresTotal, 1, 1);

            var etiquetaEjecutado = new Label { Text = "Ejecutado: " };
            etiquetaEjecutado.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(etiquetaEjecutado, 0, 2);

            Ejecutado = new Label();
            Ejecutado.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(Ejecutado, 1, 2);

            var etiquetaDisponible = new Label { Text = "Disponible" };
            etiquetaDisponible.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(etiquetaDisponible, 0, 3);

            Disponible = new Label();
            Disponible.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(Disponible, 1, 3);

            var etiquetaPeso = new Label { Text = "Peso: " };
            etiquetaPeso.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(etiquetaPeso, 0, 4);

            Peso = new Label();
            Peso.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            datos.Children.Add(Peso, 1, 4);

            var tituloCuentas = new Label
            {
                Text = "Cuentas",
                Margin = new Thickness(0, 10, 0, 0)
            };
            tituloCuentas.SetDynamicResource(VisualElement.StyleProperty, "SubtitleLabelStyle");
            Grid.SetColumnSpan(tituloCuentas, 2);
            datos.Children.Add(tituloCuentas, 0, 5);

            var separadorCuentas = new BoxView
            {
                Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"]
            };
            Grid.SetColumnSpan(separadorCuentas, 2);
            datos.Children.Add(separadorCuentas, 0, 6);

            var detalle = new StackLayout();
            detalle.Children.Add(encabezado);
            detalle.Children.Add(datos);

            // Indicador de carga de las cuentas
            ActIndicadorCuentas = new StackLayout
            {
                IsVisible = true,
                Padding = new Thickness(10)
            };
            ActIndicadorCuentas.SetDynamicResource(VisualElement.StyleProperty, "tlActivityIndicatorStackLayout");

            MensajeCuentas = new Label();
            MensajeCuentas.SetDynamicResource(VisualElement.StyleProperty, "tlBusyIndicatorErrorLabel");
            ActIndicadorCuentas.Children.Add(MensajeCuentas);

            sfReintentarCuentas = new SfButton
            {
                Style = (Style)Application.Current.Resources["sfButtonStyle"],
                IsVisible = false,
                Text = "Reintentar"
            };
            sfReintentarCuentas.Clicked += sfReintentarCuentas_Clicked;
            ActIndicadorCuentas.Children.Add(sfReintentarCuentas);

            BusyIndicatorCuentas = new SfBusyIndicator();
            BusyIndicatorCuentas.SetDynamicResource(VisualElement.StyleProperty, "sfbusyindicator");
            ActIndicadorCuentas.Children.Add(BusyIndicatorCuentas);

            // Lista de cuentas
            listaCuentas = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            dataGrid = new SfDataGrid
            {
                ColumnSizer = ColumnSizer.Star,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                GridStyle = (DataGridStyle)Resources["customTheme"],
                VerticalOverScrollMode = VerticalOverScrollMode.None
            };
            dataGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
            listaCuentas.Children.Add(dataGrid);

            controles = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Padding = new Thickness(10)
            };
            controles.Children.Add(detalle);
            controles.Children.Add(ActIndicadorCuentas);
            controles.Children.Add(listaCuentas);

            // Indicador de carga de la página
            ActIndicador = new StackLayout
            {
                IsVisible = true
            };
            ActIndicador.SetDynamicResource(VisualElement.StyleProperty, "tlActivityIndicatorStackLayout");

            Mensaje = new Label();
            Mensaje.SetDynamicResource(VisualElement.StyleProperty, "tlBusyIndicatorErrorLabel");
            ActIndicador.Children.Add(Mensaje);

            sfReintentar = new SfButton
            {
                Style = (Style)Application.Current.Resources["sfButtonStyle"],
                IsVisible = false,
                Text = "Reintentar"
            };
            sfReintentar.Clicked += sfReintentar_Clicked;
            ActIndicador.Children.Add(sfReintentar);

            BusyIndicator = new SfBusyIndicator();
            BusyIndicator.SetDynamicResource(VisualElement.StyleProperty, "sfbusyindicator");
            ActIndicador.Children.Add(BusyIndicator);

            var contenedor = new Grid();
            contenedor.Children.Add(controles);
            contenedor.Children.Add(ActIndicador);

            Content = contenedor;
        }
    }
}
