/*
 * Builds the indicators page in code. A hidden panel holds a 0–100 gauge with a percentage label,
 * a role selector, a search bar, a grouped list and a footer. A visible panel holds the loading
 * message, a retry button and a busy indicator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Newtonsoft.Json;
using Xamarin.Essentials;
using GraphQL.Client.Http;
using System.Net.Http;
using System.Net.NetworkInformation;
using Plugin.Messaging;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFichaMisIndicadores : ContentPage
    {
        /// <summary>
        /// Both panels share one grid cell, so changing their IsVisible flags switches between the
        /// content and the loading state.
        /// </summary>
        private StackLayout controles, ActIndicador;
        private Syncfusion.SfGauge.XForms.SfLinearGauge lineargauge;
        private Syncfusion.SfGauge.XForms.BarPointer BarPointer;
        private Label Cumplimiento, objeto, Mensaje;
        private Syncfusion.XForms.ComboBox.SfComboBox comboBox;
        private SearchBar filterText;
        private SfListView listaIndicadores;
        private Syncfusion.XForms.Buttons.SfButton sfReintentar;
        private Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator BusyIndicator;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "groupHeaderConverter", new Converters.GroupHeaderConverter() },
                { "groupIconConverter", new Converters.GroupIconConverter() }
            };
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            // Cabecera: indicador de cumplimiento
            var majorTicks = new Syncfusion.SfGauge.XForms.LinearTickSettings
            {
                Thickness = 1,
                Length = 8
            };
            majorTicks.SetDynamicResource(Syncfusion.SfGauge.XForms.LinearTickSettings.ColorProperty, "PrimaryTextColor");

            var minorTicks = new Syncfusion.SfGauge.XForms.LinearTickSettings
            {
                Thickness = 1,
                Length = 4
            };
            minorTicks.SetDynamicResource(Syncfusion.SfGauge.XForms.LinearTickSettings.ColorProperty, "PrimaryTextColor");

            BarPointer = new Syncfusion.SfGauge.XForms.BarPointer
            {
                EnableAnimation = true,
                AnimationDuration = 2,
                CornerRadiusType = Syncfusion.SfGauge.XForms.CornerRadiusType.Both,
                CornerRadius = 20
            };

            var scale = new Syncfusion.SfGauge.XForms.LinearScale
            {
                ScaleBarSize = 15,
                MinorTicksPerInterval = 1,
                ShowLabels = true,
                LabelFontSize = 10,
                Interval = 25,
                MinimumValue = 0,
                MaximumValue = 100,
                CornerRadiusType = Syncfusion.SfGauge.XForms.CornerRadiusType.Both,
                CornerRadius = 10,
                MajorTickSettings = majorTicks,
                MinorTickSettings = minorTicks
            };
            scale.SetDynamicResource(Syncfusion.SfGauge.XForms.LinearScale.ScaleBarColorProperty, "BoxViewIconos");
            scale.SetDynamicResource(Syncfusion.SfGauge.XForms.LinearScale.LabelColorProperty, "PrimaryTextColor");
            scale.Pointers.Add(BarPointer);

            lineargauge = new Syncfusion.SfGauge.XForms.SfLinearGauge
            {
                Orientation = Syncfusion.SfGauge.XForms.Orientation.OrientationHorizontal,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            lineargauge.Scales.Add(scale);
            Grid.SetRow(lineargauge, 0);
            Grid.SetColumn(lineargauge, 1);

            var iconoIndicadores = new IconApp.IconView
            {
                Source = "indicadores"
            };
            iconoIndicadores.SetDynamicResource(StyleProperty, "ObjectDetailIconStyle");
            Grid.SetColumn(iconoIndicadores, 0);

            Cumplimiento = new Label();
            Cumplimiento.SetDynamicResource(StyleProperty, "ObjectPercentStyle");
            Grid.SetRow(Cumplimiento, 0);
            Grid.SetColumn(Cumplimiento, 2);

            var cabecera = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(75) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            cabecera.Children.Add(lineargauge);
            cabecera.Children.Add(iconoIndicadores);
            cabecera.Children.Add(Cumplimiento);

            objeto = new Label();
            objeto.SetDynamicResource(StyleProperty, "ObjectTitleStyle");

            // Selector de rol
            var rolLabel = new Label
            {
                Text = "Rol: "
            };
            rolLabel.SetDynamicResource(StyleProperty, "SubLabelStyle");
            Grid.SetColumn(rolLabel, 0);

            comboBox = new Syncfusion.XForms.ComboBox.SfComboBox();
            comboBox.SetDynamicResource(StyleProperty, "sfComboBoxStyle");
            Grid.SetColumn(comboBox, 1);
            comboBox.SelectionChanged += comboBox_SelectionChanged;
            comboBox.HeightRequest = new OnPlatform<double>
            {
                Android = new OnIdiom<double> { Phone = 60, Tablet = 70 },
                iOS = new OnIdiom<double> { Phone = 40, Tablet = 40 }
            };

            var rolGrid = new Grid
            {
                HeightRequest = 70,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            rolGrid.Children.Add(rolLabel);
            rolGrid.Children.Add(comboBox);

            var separador = new BoxView
            {
                Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"]
            };

            filterText = new SearchBar();
            filterText.SetDynamicResource(StyleProperty, "SearchBarStyle");
            filterText.TextChanged += filterText_TextChanged;

            // Lista de indicadores
            listaIndicadores = new SfListView
            {
                AutoFitMode = AutoFitMode.DynamicHeight,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                SelectionGesture = TouchGesture.Tap,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listaIndicadores.SetDynamicResource(StyleProperty, "sfListViewPopUpStyle");
            listaIndicadores.ItemTapped += Handle_ItemTapped;
            listaIndicadores.ItemTemplate = new DataTemplate(LoadItemTemplate);
            listaIndicadores.GroupHeaderTemplate = CreateGroupHeaderTemplate();

            // Pie: modelo
            var iconoModelo = new IconApp.IconView
            {
                Source = "Modelos",
                WidthRequest = 25,
                HeightRequest = 25
            };
            iconoModelo.SetDynamicResource(IconApp.IconView.ForegroundProperty, "ColorIconos");
            Grid.SetColumn(iconoModelo, 0);

            var modeloLabel = new Label
            {
                Text = "Modelo",
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 12
            };
            modeloLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            Grid.SetColumn(modeloLabel, 1);

            var modeloGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 45,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(25) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            modeloGrid.Children.Add(iconoModelo);
            modeloGrid.Children.Add(modeloLabel);

            controles = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Padding = new Thickness(5)
            };
            controles.Children.Add(cabecera);
            controles.Children.Add(objeto);
            controles.Children.Add(rolGrid);
            controles.Children.Add(separador);
            controles.Children.Add(filterText);
            controles.Children.Add(listaIndicadores);
            controles.Children.Add(modeloGrid);

            // Carga y reintento
            Mensaje = new Label();
            Mensaje.SetDynamicResource(StyleProperty, "tlBusyIndicatorErrorLabel");

            sfReintentar = new Syncfusion.XForms.Buttons.SfButton
            {
                Style = (Style)Application.Current.Resources["sfButtonStyle"],
                IsVisible = false,
                Text = "Reintentar"
            };
            sfReintentar.Clicked += sfReintentar_Clicked;

            BusyIndicator = new Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator();
            BusyIndicator.SetDynamicResource(StyleProperty, "sfbusyindicator");

            ActIndicador = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                Padding = new Thickness(12)
            };
            ActIndicador.Children.Add(Mensaje);
            ActIndicador.Children.Add(sfReintentar);
            ActIndicador.Children.Add(BusyIndicator);

            var contenido = new Grid();
            contenido.Children.Add(controles);
            contenido.Children.Add(ActIndicador);

            Content = contenido;
        }
    }
}
