/*
 * Builds the image page in code: a multi-select image list under a header with share and delete
 * icons, a sort selector, a four-button action bar, and a loading panel with a message, retry
 * button and busy indicator. Each control is registered by name, and its StyleId is set when
 * empty.
 */
using System.Collections.Generic;
using IconApp;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZendaRa.Controllers
{
    [Xamarin.Forms.Xaml.XamlFilePath("Controllers/Imagenes.xaml")]
    public partial class Imagenes : ContentPage
    {
        private StackLayout controles;
        private Syncfusion.ListView.XForms.SfListView listaImagenes;
        private Grid headerGrid;
        private IconView shareImage;
        private IconView deleteImage;
        /// <summary>
        /// Shares grid row 1 with headerGrid and starts at index 1, which is "Ordenar por fecha".
        /// </summary>
        private Syncfusion.XForms.Buttons.SfSegmentedControl OrdenarPor;
        private Grid OpcionesImagenes;
        private Syncfusion.XForms.Buttons.SfButton btnSeleccionar;
        private Syncfusion.XForms.Buttons.SfButton btnCamara;
        private Syncfusion.XForms.Buttons.SfButton btnGaleria;
        private Syncfusion.XForms.Buttons.SfButton btnMapa;
        /// <summary>
        /// Starts visible while controles starts hidden.
        /// </summary>
        private StackLayout ActIndicador;
        private Label Mensaje;
        private Syncfusion.XForms.Buttons.SfButton sfReintentar;
        private Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator BusyIndicator;

        /// <summary>
        /// Builds the page in code; controles starts
        /// hidden while ActIndicador shows.
        /// </summary>
        private void InitializeComponent()
        {
            controles = new StackLayout();
            listaImagenes = new Syncfusion.ListView.XForms.SfListView();
            headerGrid = new Grid();
            shareImage = new IconView();
            deleteImage = new IconView();
            OrdenarPor = new Syncfusion.XForms.Buttons.SfSegmentedControl();
            OpcionesImagenes = new Grid();
            btnSeleccionar = new Syncfusion.XForms.Buttons.SfButton();
            btnCamara = new Syncfusion.XForms.Buttons.SfButton();
            btnGaleria = new Syncfusion.XForms.Buttons.SfButton();
            btnMapa = new Syncfusion.XForms.Buttons.SfButton();
            ActIndicador = new StackLayout();
            Mensaje = new Label();
            sfReintentar = new Syncfusion.XForms.Buttons.SfButton();
            BusyIndicator = new Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            void Register(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }
            Register("controles", controles);
            Register("listaImagenes", listaImagenes);
            Register("headerGrid", headerGrid);
            Register("shareImage", shareImage);
            Register("deleteImage", deleteImage);
            Register("OrdenarPor", OrdenarPor);
            Register("OpcionesImagenes", OpcionesImagenes);
            Register("btnSeleccionar", btnSeleccionar);
            Register("btnCamara", btnCamara);
            Register("btnGaleria", btnGaleria);
            Register("btnMapa", btnMapa);
            Register("ActIndicador", ActIndicador);
            Register("Mensaje", Mensaje);
            Register("sfReintentar", sfReintentar);
            Register("BusyIndicator", BusyIndicator);

            var pageResources = new ResourceDictionary();
            this.Resources = pageResources;
            pageResources.Add("BoolToImageConverter", new ZendaRa.Helpers.SelectionBoolToImageConverter());
            this.Title = "Imágenes";
            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            var mainGrid = new Grid();

            controles.HorizontalOptions = LayoutOptions.FillAndExpand;
            controles.VerticalOptions = LayoutOptions.FillAndExpand;
            controles.IsVisible = false;

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            listaImagenes.SetDynamicResource(VisualElement.StyleProperty, "sfListViewPopUpStyle");
            listaImagenes.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple;
            Grid.SetRow(listaImagenes, 0);
            listaImagenes.ItemSpacing = new Thickness(3);
            listaImagenes.ItemTapped += Ver_Detalle;
            listaImagenes.ItemSize = new OnPlatform<double>
            {
                Android = new OnIdiom<double> { Phone = 150, Tablet = 150 },
                iOS = new OnIdiom<double> { Phone = 150, Tablet = 170 }
            };

            listaImagenes.ItemTemplate = CreateImageItemTemplate();
            listaImagenes.GroupHeaderTemplate = CrearPlantillaEncabezadoGrupo();

            grid.Children.Add(listaImagenes);

            Grid.SetRow(headerGrid, 1);
            headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
            headerGrid.HeightRequest = 40;
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            shareImage.SetDynamicResource(IconView.ForegroundProperty, "ColorIconos");
            Grid.SetColumn(shareImage, 0);
            shareImage.HeightRequest = 30;
            shareImage.WidthRequest = 30;
            shareImage.Margin = new Thickness(5, 5, 10, 5);
            shareImage.VerticalOptions = LayoutOptions.End;
            shareImage.HorizontalOptions = LayoutOptions.Center;
            shareImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
            shareImage.SetValue(IconView.SourceProperty, "compartir");
            headerGrid.Children.Add(shareImage);

            var titleLabel = new Label();
            titleLabel.LineBreakMode = LineBreakMode.NoWrap;
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "ObjectTitleStyle");
            titleLabel.SetBinding(Label.TextProperty, new Binding("TitleInfo"));
            titleLabel.HorizontalOptions = LayoutOptions.Center;
            titleLabel.VerticalOptions = LayoutOptions.Center;
            headerGrid.Children.Add(titleLabel);

            var headerLabel = new Label();
            headerLabel.SetDynamicResource(VisualElement.StyleProperty, "ObjectTitleStyle");
            headerLabel.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(headerLabel, 1);
            headerLabel.Margin = new Thickness(10, 0, 0, 0);
            headerLabel.SetBinding(Label.TextProperty, new Binding("HeaderInfo"));
            headerLabel.HorizontalOptions = LayoutOptions.Center;
            headerLabel.VerticalOptions = LayoutOptions.Center;
            headerGrid.Children.Add(headerLabel);

            deleteImage.SetDynamicResource(IconView.ForegroundProperty, "ColorIconos");
            Grid.SetColumn(deleteImage, 2);
            deleteImage.HeightRequest = 30;
            deleteImage.WidthRequest = 30;
            deleteImage.Margin = new Thickness(5, 5, 10, 5);
            deleteImage.VerticalOptions = LayoutOptions.End;
            deleteImage.HorizontalOptions = LayoutOptions.Center;
            deleteImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
            deleteImage.SetValue(IconView.SourceProperty, "borrar");
            headerGrid.Children.Add(deleteImage);

            grid.Children.Add(headerGrid);

            Grid.SetRow(OrdenarPor, 1);
            OrdenarPor.VerticalOptions = LayoutOptions.Center;
            OrdenarPor.Style = (Style)Application.Current.Resources["sfSegmentedControl"];
            OrdenarPor.SetValue(Syncfusion.XForms.Buttons.SfSegmentedControl.VisibleSegmentsCountProperty, 3);
            OrdenarPor.SetValue(Syncfusion.XForms.Buttons.SfSegmentedControl.SelectedIndexProperty, 1);
            OrdenarPor.SelectionChanged += OrdenarPor_SelectionChanged;
            var selectionIndicatorSettings = new Syncfusion.XForms.Buttons.SelectionIndicatorSettings();
            selectionIndicatorSettings.SetDynamicResource(Syncfusion.XForms.Buttons.SelectionIndicatorSettings.ColorProperty, "PrimaryDarkColor");
            OrdenarPor.SelectionIndicatorSettings = selectionIndicatorSettings;
            OrdenarPor.ItemsSource = new List<string> { "Ordenar por nombre", "Ordenar por fecha" };
            grid.Children.Add(OrdenarPor);

            controles.Children.Add(grid);

            OpcionesImagenes.Padding = new Thickness(0, 10, 0, 10);
            OpcionesImagenes.HeightRequest = 55;
            OpcionesImagenes.SetDynamicResource(VisualElement.BackgroundColorProperty, "NavigationBarColor");
            OpcionesImagenes.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });
            OpcionesImagenes.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });
            OpcionesImagenes.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });
            OpcionesImagenes.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });

            btnSeleccionar.Style = (Style)Application.Current.Resources["sfButtonStyle"];
            Grid.SetColumn(btnSeleccionar, 0);
            btnSeleccionar.HorizontalOptions = LayoutOptions.Center;
            btnSeleccionar.WidthRequest = 50;
            btnSeleccionar.HeightRequest = 50;
            btnSeleccionar.Clicked += btnSeleccionar_Clicked;
            btnSeleccionar.Content = new Image
            {
                Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("Selected.png"),
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            OpcionesImagenes.Children.Add(btnSeleccionar);

            btnCamara.Style = (Style)Application.Current.Resources["sfButtonStyle"];
            Grid.SetColumn(btnCamara, 1);
            btnCamara.HorizontalOptions = LayoutOptions.Center;
            btnCamara.WidthRequest = 50;
            btnCamara.HeightRequest = 50;
            btnCamara.Clicked += btnCamara_Clicked;
            btnCamara.Content = new Image
            {
                Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("camara_btn.png"),
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            OpcionesImagenes.Children.Add(btnCamara);

            btnGaleria.Style = (Style)Application.Current.Resources["sfButtonStyle"];
            Grid.SetColumn(btnGaleria, 2);
            btnGaleria.HorizontalOptions = LayoutOptions.Center;
            btnGaleria.WidthRequest = 50;
            btnGaleria.HeightRequest = 50;
            btnGaleria.Clicked += btnGaleria_Clicked;
            var galeriaIcon = new IconView();
            galeriaIcon.SetValue(IconView.ForegroundProperty, Color.White);
            galeriaIcon.HeightRequest = 50;
            galeriaIcon.WidthRequest = 50;
            galeriaIcon.HorizontalOptions = LayoutOptions.Center;
            galeriaIcon.VerticalOptions = LayoutOptions.Center;
            galeriaIcon.SetValue(IconView.SourceProperty, "galeria_btn.png");
            btnGaleria.Content = galeriaIcon;
            OpcionesImagenes.Children.Add(btnGaleria);

            btnMapa.Style = (Style)Application.Current.Resources["sfButtonStyle"];
            Grid.SetColumn(btnMapa, 3);
            btnMapa.HorizontalOptions = LayoutOptions.Center;
            btnMapa.WidthRequest = 50;
            btnMapa.HeightRequest = 50;
            btnMapa.Clicked += btnMapa_Clicked;
            btnMapa.Content = new Image
            {
                Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("mapa_btn.png"),
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            OpcionesImagenes.Children.Add(btnMapa);

            controles.Children.Add(OpcionesImagenes);
            mainGrid.Children.Add(controles);

            ActIndicador.SetDynamicResource(VisualElement.StyleProperty, "tlActivityIndicatorStackLayout");
            ActIndicador.IsVisible = true;

            Mensaje.SetDynamicResource(VisualElement.StyleProperty, "tlBusyIndicatorErrorLabel");
            ActIndicador.Children.Add(Mensaje);

            sfReintentar.Style = (Style)Application.Current.Resources["sfButtonStyle"];
            sfReintentar.IsVisible = false;
            sfReintentar.Text = "Reintentar";
            sfReintentar.Clicked += sfReintentar_Clicked;
            ActIndicador.Children.Add(sfReintentar);

            BusyIndicator.SetDynamicResource(VisualElement.StyleProperty, "sfbusyindicator");
            ActIndicador.Children.Add(BusyIndicator);

            mainGrid.Children.Add(ActIndicador);

            this.Content = mainGrid;
        }
    }
}
