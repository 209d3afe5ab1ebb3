/*
 * Builds the page layout in code: period labels, a collapsible observations editor whose editing
 * and buttons follow the bound PermiteEditar value, a loading panel with a hidden retry button,
 * and a searchable, swipeable list that starts hidden.
 */
using Newtonsoft.Json;
using Shiny;
using Shiny.Notifications;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesEvaluadosEvaluacion : ContentPage
    {
        private ToolbarItem btnModelos;
        private StackLayout controles, Observaciones, ActIndicadorEvaluados, EvaluadosView;
        private Label nombre, lblPeriodo, lblFechaInicial, lblFechaFinal, lblDescripcion, MensajeEvaluados;
        private SfButton btnExpand, btnGuardar, btnCancelar, btnReintentar;
        private Image btnGrafico;
        private Editor edtObservaciones;
        private SfBusyIndicator BusyIndicatorEvaluados;
        private SearchBar filterText;
        private SfListView listaEvaluados;
        private DataTemplate RightSwipeTemplate;

        public EvaluacionesEvaluadosEvaluacion ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Observaciones starts with HeightRequest 0, so the editor and its buttons stay collapsed
        /// until that height is changed.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            btnModelos = new ToolbarItem
            {
                IconImageSource = ImageSource.FromFile("modelos_btn.png")
            };
            btnModelos.Clicked += btnModelos_Clicked;
            ToolbarItems.Add(btnModelos);

            var root = new Grid();

            controles = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true,
                Padding = new Thickness(10)
            };

            nombre = new Label();
            nombre.SetDynamicResource(StyleProperty, "ObjectTitleStyle");
            controles.Children.Add(nombre);

            var separadorSuperior = new BoxView
            {
                Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"]
            };
            controles.Children.Add(separadorSuperior);

            lblPeriodo = new Label();
            lblPeriodo.SetDynamicResource(StyleProperty, "SubLabelStyle");
            controles.Children.Add(lblPeriodo);

            lblFechaInicial = new Label();
            lblFechaInicial.SetDynamicResource(StyleProperty, "SubLabelStyle");
            controles.Children.Add(lblFechaInicial);

            lblFechaFinal = new Label();
            lblFechaFinal.SetDynamicResource(StyleProperty, "SubLabelStyle");
            controles.Children.Add(lblFechaFinal);

            var encabezadoObservaciones = new Grid
            {
                IsVisible = true
            };
            encabezadoObservaciones.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            encabezadoObservaciones.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            encabezadoObservaciones.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });

            lblDescripcion = new Label
            {
                Text = "Observaciones",
                IsVisible = true
            };
            lblDescripcion.SetDynamicResource(StyleProperty, "SubLabelStyle");
            Grid.SetColumn(lblDescripcion, 0);
            Grid.SetRow(lblDescripcion, 0);
            encabezadoObservaciones.Children.Add(lblDescripcion);

            btnExpand = new SfButton
            {
                IsVisible = true,
                Style = (Style)Application.Current.Resources["sfButtonStyle"],
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 35,
                HeightRequest = 35
            };
            Grid.SetColumn(btnExpand, 1);
            Grid.SetRow(btnExpand, 0);
            btnExpand.Clicked += btnExpand_Clicked;

            btnGrafico = new Image
            {
                Source = ImageSource.FromFile("colapsar_btn.png"),
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            btnExpand.Content = btnGrafico;
            encabezadoObservaciones.Children.Add(btnExpand);
            controles.Children.Add(encabezadoObservaciones);

            Observaciones = new StackLayout
            {
                HeightRequest = 0
            };

            var gridObservaciones = new Grid();
            gridObservaciones.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridObservaciones.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridObservaciones.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridObservaciones.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            edtObservaciones = new Editor
            {
                Style = (Style)Application.Current.Resources["EntryStyle"],
                Placeholder = "Observaciones",
                HeightRequest = 150
            };
            edtObservaciones.SetBinding(IsEnabledProperty, "PermiteEditar");
            Grid.SetColumnSpan(edtObservaciones, 2);
            Grid.SetRow(edtObservaciones, 0);
            gridObservaciones.Children.Add(edtObservaciones);

            btnGuardar = new SfButton
            {
                Style = (Style)Application.Current.Resources["sfButtonStyle"],
                Text = "Guardar"
            };
            btnGuardar.SetBinding(IsVisibleProperty, "PermiteEditar");
            Grid.SetColumn(btnGuardar, 0);
            Grid.SetRow(btnGuardar, 1);
            btnGuardar.Clicked += btnGuardar_Clicked;
            gridObservaciones.Children.Add(btnGuardar);

            btnCancelar = new SfButton
            {
                Style = (Style)Application.Current.Resources["sfButtonStyle"],
                Text = "Cancelar"
            };
            btnCancelar.SetBinding(IsVisibleProperty, "PermiteEditar");
            btnCancelar.Clicked += btnCancelar_Clicked;
            Grid.SetRow(btnCancelar, 1);
            Grid.SetColumn(btnCancelar, 1);
            gridObservaciones.Children.Add(btnCancelar);

            Observaciones.Children.Add(gridObservaciones);
            controles.Children.Add(Observaciones);

            var separadorInferior = new BoxView
            {
                Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"]
            };
            controles.Children.Add(separadorInferior);

            ActIndicadorEvaluados = new StackLayout
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(10)
            };
            ActIndicadorEvaluados.SetDynamicResource(StyleProperty, "tlActivityIndicatorStackLayout");

            MensajeEvaluados = new Label();
            MensajeEvaluados.SetDynamicResource(StyleProperty, "tlBusyIndicatorErrorLabel");
            ActIndicadorEvaluados.Children.Add(MensajeEvaluados);

            btnReintentar = new SfButton
            {
                Style = (Style)Application.Current.Resources["sfButtonStyle"],
                IsVisible = false,
                Text = "Reintentar"
            };
            btnReintentar.Clicked += btnReintentar_Clicked;
            ActIndicadorEvaluados.Children.Add(btnReintentar);

            BusyIndicatorEvaluados = new SfBusyIndicator();
            BusyIndicatorEvaluados.SetDynamicResource(StyleProperty, "sfbusyindicator");
            ActIndicadorEvaluados.Children.Add(BusyIndicatorEvaluados);
            controles.Children.Add(ActIndicadorEvaluados);

            EvaluadosView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            var gridEvaluados = new Grid();
            gridEvaluados.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            gridEvaluados.RowDefinitions.Add(new RowDefinition());

            filterText = new SearchBar();
            filterText.SetDynamicResource(StyleProperty, "SearchBarStyle");
            filterText.TextChanged += filterText_TextChanged;
            Grid.SetRow(filterText, 0);
            gridEvaluados.Children.Add(filterText);

            listaEvaluados = new SfListView
            {
                AutoFitMode = AutoFitMode.DynamicHeight,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                SelectionGesture = TouchGesture.Tap,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AllowSwiping = true
            };
            listaEvaluados.SetDynamicResource(StyleProperty, "sfListViewPopUpStyle");
            Grid.SetRow(listaEvaluados, 1);
            listaEvaluados.ItemTapped += listaEvaluados_ItemTapped;
            listaEvaluados.SwipeStarted += listaEvaluados_SwipeStarted;
            listaEvaluados.SwipeEnded += listaEvaluados_SwipeEnded;

            RightSwipeTemplate = CrearPlantillaInformacion();
            listaEvaluados.RightSwipeTemplate = RightSwipeTemplate;
            listaEvaluados.ItemTemplate = CreateEvaluadoItemTemplate();
            listaEvaluados.GroupHeaderTemplate = new DataTemplate(new PlantillaEncabezadoGrupo().LoadDataTemplate);
            gridEvaluados.Children.Add(listaEvaluados);

            EvaluadosView.Children.Add(gridEvaluados);
            controles.Children.Add(EvaluadosView);

            root.Children.Add(controles);
            Content = root;
        }
    }
}
