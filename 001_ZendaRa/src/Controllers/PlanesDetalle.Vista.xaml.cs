/*
 * Builds the plan detail page in code: a hidden content area holding a 0–100 vertical gauge, plan
 * labels and a searchable task tree, over two loading panels that start visible with their retry
 * buttons hidden.
 */
using IconApp;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfGauge.XForms;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TreeView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZendaRa.Controllers
{
    public partial class PlanesDetalle : ContentPage
    {
        /// <summary>
        /// controles and TareasView start hidden while their indicator panels show.
        /// </summary>
        private StackLayout controles, ActIndicadorTareas, TareasView, ActIndicador;
        private SfLinearGauge lineargauge;
        private BarPointer BarPointer;
        private Label Cumplimiento, Plan, Fechas, Peso, MensajeTareas, Mensaje;
        private SfButton btnReintentarTareas, btnReintentar;
        private SfBusyIndicator BusyIndicatorTareas, BusyIndicator;
        private SearchBar searchBar;
        private SfTreeView treeView;

        private void InitializeComponent()
        {
            SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            var mainGrid = new Grid();

            controles = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Padding = new Thickness(10)
            };

            var headerLayout = new StackLayout();

            // Plan summary: icon, gauge, percentage and title
            var summaryGrid = new Grid();
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lineargauge = new SfLinearGauge();
            lineargauge.SetValue(SfLinearGauge.OrientationProperty, Syncfusion.SfGauge.XForms.Orientation.Vertical);
            lineargauge.VerticalOptions = LayoutOptions.StartAndExpand;
            Grid.SetRow(lineargauge, 0);
            Grid.SetColumn(lineargauge, 1);

            var scale = new LinearScale();
            scale.SetValue(LinearScale.ScaleBarSizeProperty, 15d);
            ((IDynamicResourceHandler)scale).SetDynamicResource(LinearScale.ScaleBarColorProperty, "BoxViewIconos");
            scale.SetValue(LinearScale.MinorTicksPerIntervalProperty, 1d);
            ((IDynamicResourceHandler)scale).SetDynamicResource(LinearScale.LabelColorProperty, "PrimaryTextColor");
            scale.SetValue(LinearScale.ShowLabelsProperty, true);
            scale.SetValue(LinearScale.LabelFontSizeProperty, 10d);
            scale.SetValue(LinearScale.IntervalProperty, 25d);
            scale.SetValue(LinearScale.MinimumValueProperty, 0d);
            scale.SetValue(LinearScale.MaximumValueProperty, 100d);
            scale.SetValue(LinearScale.CornerRadiusTypeProperty, CornerRadiusType.Both);
            scale.SetValue(LinearScale.CornerRadiusProperty, 10d);

            var majorTicks = new LinearTickSettings();
            majorTicks.SetValue(LinearTickSettings.ThicknessProperty, 1d);
            ((IDynamicResourceHandler)majorTicks).SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");
            majorTicks.SetValue(LinearTickSettings.LengthProperty, 8d);
            scale.SetValue(LinearScale.MajorTickSettingsProperty, majorTicks);

            var minorTicks = new LinearTickSettings();
            minorTicks.SetValue(LinearTickSettings.ThicknessProperty, 1d);
            ((IDynamicResourceHandler)minorTicks).SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");
            minorTicks.SetValue(LinearTickSettings.LengthProperty, 4d);
            scale.SetValue(LinearScale.MinorTickSettingsProperty, minorTicks);

            BarPointer = new Syncfusion.SfGauge.XForms.BarPointer();
            BarPointer.SetValue(LinearPointer.EnableAnimationProperty, true);
            BarPointer.SetValue(LinearPointer.AnimationDurationProperty, 2d);
            BarPointer.SetValue(Syncfusion.SfGauge.XForms.BarPointer.CornerRadiusTypeProperty, CornerRadiusType.Both);
            BarPointer.SetValue(Syncfusion.SfGauge.XForms.BarPointer.CornerRadiusProperty, 20d);
            scale.Pointers.Add(BarPointer);

            lineargauge.Scales.Add(scale);
            summaryGrid.Children.Add(lineargauge);

            var planIcon = new IconView();
            planIcon.SetDynamicResource(VisualElement.StyleProperty, "ObjectDetailIconStyle");
            planIcon.SetValue(IconView.SourceProperty, "planes");
            Grid.SetColumn(planIcon, 0);
            summaryGrid.Children.Add(planIcon);

            Cumplimiento = new Label();
            Cumplimiento.SetDynamicResource(VisualElement.StyleProperty, "ObjectPercentStyle");
            Grid.SetRow(Cumplimiento, 0);
            Grid.SetColumn(Cumplimiento, 2);
            summaryGrid.Children.Add(Cumplimiento);

            Plan = new Label();
            Plan.SetDynamicResource(VisualElement.StyleProperty, "ObjectTitleStyle");
            Grid.SetRow(Plan, 1);
            Grid.SetColumnSpan(Plan, 3);
            summaryGrid.Children.Add(Plan);

            var summarySeparator = new BoxView { Style = FindStyle("HorizontalSeparatorLineStyle") };
            Grid.SetRow(summarySeparator, 2);
            Grid.SetColumnSpan(summarySeparator, 3);
            summaryGrid.Children.Add(summarySeparator);

            headerLayout.Children.Add(summaryGrid);

            // Plan details: dates, weight and the tasks heading
            var detailGrid = new Grid();
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var fechasCaption = new Label { Text = "Fechas: " };
            fechasCaption.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            Grid.SetRow(fechasCaption, 0);
            Grid.SetColumn(fechasCaption, 0);
            detailGrid.Children.Add(fechasCaption);

            Fechas = new Label();
            Fechas.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            Grid.SetRow(Fechas, 0);
            Grid.SetColumn(Fechas, 1);
            detailGrid.Children.Add(Fechas);

            var pesoCaption = new Label { Text = "Peso: ", HorizontalTextAlignment = TextAlignment.Start };
            pesoCaption.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            Grid.SetRow(pesoCaption, 1);
            Grid.SetColumn(pesoCaption, 0);
            detailGrid.Children.Add(pesoCaption);

            Peso = new Label { HorizontalTextAlignment = TextAlignment.Start };
            Peso.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
            Grid.SetRow(Peso, 1);
            Grid.SetColumn(Peso, 1);
            detailGrid.Children.Add(Peso);

            var tareasTitle = new Label { Text = "Tareas", Margin = new Thickness(0, 10, 0, 0) };
            tareasTitle.SetDynamicResource(VisualElement.StyleProperty, "SubtitleLabelStyle");
            Grid.SetRow(tareasTitle, 2);
            Grid.SetColumnSpan(tareasTitle, 2);
            detailGrid.Children.Add(tareasTitle);

            var detailSeparator = new BoxView { Style = FindStyle("HorizontalSeparatorLineStyle") };
            Grid.SetRow(detailSeparator, 3);
            Grid.SetColumnSpan(detailSeparator, 2);
            detailGrid.Children.Add(detailSeparator);

            headerLayout.Children.Add(detailGrid);
            controles.Children.Add(headerLayout);

            // Loading state of the task list
            ActIndicadorTareas = new StackLayout { IsVisible = true, Padding = new Thickness(10) };
            ActIndicadorTareas.SetDynamicResource(VisualElement.StyleProperty, "tlActivityIndicatorStackLayout");

            MensajeTareas = new Label();
            MensajeTareas.SetDynamicResource(VisualElement.StyleProperty, "tlBusyIndicatorErrorLabel");
            ActIndicadorTareas.Children.Add(MensajeTareas);

            btnReintentarTareas = new SfButton { Style = FindStyle("sfButtonStyle"), IsVisible = false, Text = "Reintentar" };
            btnReintentarTareas.Clicked += btnReintentarTareas_Clicked;
            ActIndicadorTareas.Children.Add(btnReintentarTareas);

            BusyIndicatorTareas = new SfBusyIndicator();
            BusyIndicatorTareas.SetDynamicResource(VisualElement.StyleProperty, "sfbusyindicator");
            ActIndicadorTareas.Children.Add(BusyIndicatorTareas);

            controles.Children.Add(ActIndicadorTareas);

            // Task list with search
            TareasView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            var tareasGrid = new Grid();
            tareasGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            tareasGrid.RowDefinitions.Add(new RowDefinition());

            searchBar = new SearchBar();
            searchBar.SetDynamicResource(VisualElement.StyleProperty, "SearchBarStyle");
            searchBar.TextChanged += filterText_TextChanged;
            Grid.SetRow(searchBar, 0);
            tareasGrid.Children.Add(searchBar);

            treeView = new SfTreeView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ChildPropertyName = "SubFiles",
                ItemTemplateContextType = ItemTemplateContextType.Node,
                IsAnimationEnabled = true,
                Indentation = 15,
                AutoExpandMode = AutoExpandMode.AllNodesExpanded,
                ExpanderWidth = 25
            };
            Grid.SetRow(treeView, 1);
            treeView.ItemTapped += TreeView_ItemTapped;
            treeView.ItemHolding += Handle_ItemHolding;
            treeView.SetBinding(SfTreeView.ItemsSourceProperty, "ImageNodeInfo");
            treeView.SetDynamicResource(SfTreeView.SelectionBackgroundColorProperty, "TransperantBackgroundColor");
            treeView.QueryNodeSize += TreeView_QueryNodeSize;

            treeView.ItemTemplate = CreateTreeItemTemplate();
            tareasGrid.Children.Add(treeView);

            TareasView.Children.Add(tareasGrid);
            controles.Children.Add(TareasView);
            mainGrid.Children.Add(controles);

            // Loading state of the whole page
            ActIndicador = new StackLayout { IsVisible = true };
            ActIndicador.SetDynamicResource(VisualElement.StyleProperty, "tlActivityIndicatorStackLayout");

            Mensaje = new Label();
            Mensaje.SetDynamicResource(VisualElement.StyleProperty, "tlBusyIndicatorErrorLabel");
            ActIndicador.Children.Add(Mensaje);

            btnReintentar = new SfButton { Style = FindStyle("sfButtonStyle"), IsVisible = false, Text = "Reintentar" };
            btnReintentar.Clicked += btnReintentar_Clicked;
            ActIndicador.Children.Add(btnReintentar);

            BusyIndicator = new SfBusyIndicator();
            BusyIndicator.SetDynamicResource(VisualElement.StyleProperty, "sfbusyindicator");
            ActIndicador.Children.Add(BusyIndicator);

            mainGrid.Children.Add(ActIndicador);

            Content = mainGrid;
        }

        /// <summary>
        /// Returns null when there is no current application, the key is absent, or the resource is
        /// not a Style.
        /// </summary>
        private static Style FindStyle(string key)
        {
            object value = null;
            Application.Current?.Resources?.TryGetValue(key, out value);
            return value as Style;
        }
    }
}
