/*
 * Builds the page's whole layout in code: a 0–100 completion gauge with a percent label, a role
 * picker, a search bar, a grouped activity list and a three-entry legend. All of these sit in a
 * hidden stack that shares one root grid cell with a visible loading stack, so the view switches
 * between them by visibility.
 */
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.SfGauge.XForms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.SfBusyIndicator.XForms;


using GraphQL.Client.Http;
using GraphQL;

using Newtonsoft.Json;

using IconApp;

using ZendaRa.Converters;
using ZendaRa.Helpers;
using ZendaRa.Controllers;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFichaMisActividades : ContentPage
    {
        private StackLayout controles;
        private SfLinearGauge lineargauge;
        private BarPointer BarPointer;
        private Label Cumplimiento;
        private Label objeto;
        private SfComboBox comboBox;
        private SearchBar filterText;
        private SfListView listaActividades;
        private StackLayout ActIndicador;
        private Label Mensaje;
        private SfBusyIndicator BusyIndicator;

        /// <summary>
        /// Dynamic resources let theme changes restyle controls in place.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            Resources = new ResourceDictionary
            {
                { "groupHeaderConverter", new GroupHeaderConverter() },
                { "groupIconConverter", new GroupIconConverter() }
            };

            // Completion gauge
            var majorTicks = new LinearTickSettings { Thickness = 1, Length = 8 };
            majorTicks.SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");

            var minorTicks = new LinearTickSettings { Thickness = 1, Length = 4 };
            minorTicks.SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");

            BarPointer = new BarPointer
            {
                EnableAnimation = true,
                AnimationDuration = 2,
                CornerRadiusType = Syncfusion.SfGauge.XForms.CornerRadiusType.Both,
                CornerRadius = 20
            };

            var scale = new LinearScale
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
            scale.SetDynamicResource(LinearScale.ScaleBarColorProperty, "BoxViewIconos");
            scale.SetDynamicResource(LinearScale.LabelColorProperty, "PrimaryTextColor");
            scale.Pointers.Add(BarPointer);

            lineargauge = new SfLinearGauge
            {
                Orientation = Syncfusion.SfGauge.XForms.Orientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            lineargauge.Scales.Add(scale);
            Grid.SetRow(lineargauge, 0);
            Grid.SetColumn(lineargauge, 1);

            var activitiesIcon = new IconView { Source = "actividades" };
            activitiesIcon.SetDynamicResource(StyleProperty, "ObjectDetailIconStyle");
            Grid.SetColumn(activitiesIcon, 0);

            Cumplimiento = new Label();
            Cumplimiento.SetDynamicResource(StyleProperty, "ObjectPercentStyle");
            Grid.SetRow(Cumplimiento, 0);
            Grid.SetColumn(Cumplimiento, 2);

            var headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 30 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 75 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            headerGrid.Children.Add(lineargauge);
            headerGrid.Children.Add(activitiesIcon);
            headerGrid.Children.Add(Cumplimiento);

            objeto = new Label();
            objeto.SetDynamicResource(StyleProperty, "ObjectTitleStyle");

            // Role selector
            var roleLabel = new Label { Text = "Rol: " };
            roleLabel.SetDynamicResource(StyleProperty, "SubLabelStyle");
            Grid.SetColumn(roleLabel, 0);

            comboBox = new SfComboBox
            {
                HeightRequest = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS ? 40d : 0d
            };
            comboBox.SetDynamicResource(StyleProperty, "sfComboBoxStyle");
            Grid.SetColumn(comboBox, 1);
            comboBox.SelectionChanged += comboBox_SelectionChanged;

            var roleGrid = new Grid
            {
                HeightRequest = 70,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            roleGrid.Children.Add(roleLabel);
            roleGrid.Children.Add(comboBox);

            var separator = new BoxView
            {
                Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"]
            };

            filterText = new SearchBar();
            filterText.SetDynamicResource(StyleProperty, "SearchBarStyle");
            filterText.TextChanged += filterText_TextChanged;

            // Activity list
            listaActividades = new SfListView
            {
                AutoFitMode = Syncfusion.ListView.XForms.AutoFitMode.DynamicHeight,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                SelectionGesture = Syncfusion.ListView.XForms.TouchGesture.Tap,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listaActividades.SetDynamicResource(StyleProperty, "sfListViewPopUpStyle");
            listaActividades.ItemTapped += Handle_ItemTapped;
            listaActividades.ItemTemplate = new DataTemplate(CrearPlantillaActividad);
            listaActividades.GroupHeaderTemplate = CrearPlantillaEncabezadoGrupo();

            // Legend
            var legendGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 45,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 25 },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = 25 },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = 25 },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            AddLegendEntry(legendGrid, 0, "Modelos", "Modelo");
            AddLegendEntry(legendGrid, 2, "agendatrabajo", "Agenda");
            AddLegendEntry(legendGrid, 4, "reportetrabajo", "Reporte");

            controles = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Padding = new Thickness(5)
            };
            controles.Children.Add(headerGrid);
            controles.Children.Add(objeto);
            controles.Children.Add(roleGrid);
            controles.Children.Add(separator);
            controles.Children.Add(filterText);
            controles.Children.Add(listaActividades);
            controles.Children.Add(legendGrid);

            // Loading indicator
            Mensaje = new Label();
            Mensaje.SetDynamicResource(StyleProperty, "tlBusyIndicatorErrorLabel");

            BusyIndicator = new SfBusyIndicator();
            BusyIndicator.SetDynamicResource(StyleProperty, "sfbusyindicator");

            ActIndicador = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                Padding = new Thickness(12)
            };
            ActIndicador.Children.Add(Mensaje);
            ActIndicador.Children.Add(BusyIndicator);

            var root = new Grid();
            root.Children.Add(controles);
            root.Children.Add(ActIndicador);

            Content = root;
        }

        /// <summary>
        /// Puts the icon in the given column and its caption in the next one. The calls use columns
        /// 0, 2 and 4, so each icon lands in a 25-wide column and its text in an auto-width column.
        /// </summary>
        private static void AddLegendEntry(Grid grid, int column, string icon, string text)
        {
            var iconView = new IconView
            {
                Source = icon,
                WidthRequest = 25,
                HeightRequest = 25
            };
            iconView.SetDynamicResource(IconView.ForegroundProperty, "ColorIconos");
            Grid.SetColumn(iconView, column);
            grid.Children.Add(iconView);

            var label = new Label
            {
                Text = text,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 12
            };
            label.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            Grid.SetColumn(label, column + 1);
            grid.Children.Add(label);
        }
    }
}
