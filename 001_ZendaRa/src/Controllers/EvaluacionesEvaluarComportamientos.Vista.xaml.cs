/*
 * Builds the behaviour-evaluation page in code: a header with the evaluated person's circular
 * photo, name and position, then a search bar above a swipeable behaviour list, then a status
 * panel holding a message, a hidden retry button and a busy indicator. The list starts hidden and
 * the status panel visible. Rows come from ItemTemplateLoader, and the right-swipe view comes from
 * CrearPlantillaEncabezadoEscala through RightSwipeTemplateLoader. Both loaders keep the page in
 * root so their templates can reach its members.
 */
using IconApp;
using ImageCircle.Forms.Plugin.Abstractions;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfRating.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Grid = Xamarin.Forms.Grid;

namespace ZendaRa.Controllers {
    public partial class EvaluacionesEvaluarComportamientos : ContentPage
    {
        private ToolbarItem btnEditar, btnModelos;
        private CircleImage xfImage;
        private Label nombreEvaluado, Puesto, Mensaje;
        private StackLayout CompetenciasView, ActIndicador;
        private SearchBar filterText;
        private SfListView listaCompetencias;
        private DataTemplate RightSwipeTemplate;
        private SfButton sfReintentar;
        private SfBusyIndicator BusyIndicator;

        /// <summary>
        /// Every field above gets its value only here, so the page's handlers depend on this having
        /// run first.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Comportamientos asociados";

            #region Evaluacion Competencias
            btnEditar = new ToolbarItem { StyleId = "btnEditar", Icon = "guardar.png" };
            btnEditar.Clicked += btnEditar_Clicked;
            ToolbarItems.Add(btnEditar);
            
            btnModelos = new ToolbarItem { StyleId = "btnModelos", Icon = "modelos_btn.png" };
            btnModelos.Clicked += btnModelos_Clicked;
            ToolbarItems.Add(btnModelos);

            this.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            Grid layout = new Grid { };
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            xfImage = new CircleImage { StyleId = "xfImage", WidthRequest = 50, HeightRequest = 50, Aspect = Aspect.AspectFill, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, BorderThickness = 4 };
                Grid.SetColumn(xfImage, 0);
                Grid.SetRow(xfImage, 0);
                Grid.SetRowSpan(xfImage, 2);
                xfImage.SetDynamicResource(CircleImage.BorderColorProperty, "NavigationBarColor");
                layout.Children.Add(xfImage);

                nombreEvaluado = new Label { StyleId = "nombreEvaluado", HorizontalTextAlignment = TextAlignment.Start };
                nombreEvaluado.SetDynamicResource(StyleProperty, "TitleLabelStyle");
                Grid.SetColumn(nombreEvaluado, 1);
                Grid.SetRow(nombreEvaluado, 0);
                layout.Children.Add(nombreEvaluado);

                Puesto = new Label { StyleId = "Puesto", HorizontalTextAlignment = TextAlignment.Start };
                Puesto.SetDynamicResource(StyleProperty, "SubLabelStyle");
                Grid.SetColumn(Puesto, 1);
                Grid.SetRow(Puesto, 1);
                layout.Children.Add(Puesto);

                StackLayout layoutVertical = new StackLayout { Padding = 10, Children = { layout } };

                BoxView boxviewtHorizontal = new BoxView { Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"] };
                layoutVertical.Children.Add(boxviewtHorizontal);

                CompetenciasView = new StackLayout {
                    StyleId = "CompetenciasView",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    IsVisible = false,
                };

                Grid GridList = new Grid { };
                GridList.RowDefinitions.Add(new RowDefinition { Height = 40 });
                GridList.RowDefinitions.Add(new RowDefinition { });

                filterText = new SearchBar {
                    StyleId = "filterText",
                };
                filterText.SetDynamicResource(StyleProperty, "SearchBarStyle");
                filterText.TextChanged += filterText_TextChanged;
                Grid.SetRow(filterText, 0);
                GridList.Children.Add(filterText);
                
                listaCompetencias = new SfListView
                {
                    StyleId = "listaCompetencias",
                };
                listaCompetencias.SetDynamicResource(StyleProperty, "sfListViewPopUpStyle");
                listaCompetencias.AutoFitMode = AutoFitMode.DynamicHeight;
                listaCompetencias.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
                Grid.SetRow(listaCompetencias, 1);
                listaCompetencias.SelectionGesture = TouchGesture.Tap;

                listaCompetencias.SwipeStarted += listaCompetencias_SwipeStarted;
                listaCompetencias.SwipeEnded += listaCompetencias_SwipeEnded;
                listaCompetencias.HorizontalOptions = LayoutOptions.FillAndExpand;
                listaCompetencias.VerticalOptions = LayoutOptions.FillAndExpand;
                listaCompetencias.AllowSwiping = true;

                RightSwipeTemplate = new DataTemplate(new RightSwipeTemplateLoader { root = this }.LoadDataTemplate);

                listaCompetencias.RightSwipeTemplate = RightSwipeTemplate;

                DataTemplate itemTemplate2 = new DataTemplate(new ItemTemplateLoader { root = this }.LoadDataTemplate);

                listaCompetencias.ItemTemplate = itemTemplate2;

                GridList.Children.Add(listaCompetencias);
                CompetenciasView.Children.Add(GridList);
                layoutVertical.Children.Add(CompetenciasView);

                ActIndicador = new StackLayout
                {
                    StyleId = "ActIndicador",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    IsVisible = true,
                    Padding = 12,
                };

                Mensaje = new Label
                {
                    StyleId = "Mensaje",
                };
                Mensaje.SetDynamicResource(StyleProperty, "tlBusyIndicatorErrorLabel");

                ActIndicador.Children.Add(Mensaje);

                sfReintentar = new SfButton
                {
                    StyleId = "sfReintentar",
                    Style = (Style)Application.Current.Resources["sfButtonStyle"],
                    IsVisible = false,
                    Text = "Reintentar"
            };

                sfReintentar.Clicked += sfReintentar_Clicked;
                ActIndicador.Children.Add(sfReintentar);


                BusyIndicator = new SfBusyIndicator
                {
                    StyleId = "BusyIndicator",
                };
                BusyIndicator.SetDynamicResource(StyleProperty, "sfbusyindicator");

                ActIndicador.Children.Add(BusyIndicator);
                layoutVertical.Children.Add(ActIndicador);

                Content = new Grid { Children = { layoutVertical } };
            #endregion

        }

        private class RightSwipeTemplateLoader
        {
            /// <summary>
            /// This must be set before the list first loads a swipe template, or LoadDataTemplate
            /// throws on a null reference.
            /// </summary>
            public EvaluacionesEvaluarComportamientos root;
            public object LoadDataTemplate()
            {
                return root.CrearPlantillaEncabezadoEscala().CreateContent();
            }
        }

        /// <summary>
        /// The behaviour row of the page's .xaml fragment (EvaluacionPorEscala): icon, behaviour name
        /// and its rating, whose stars are the row's rating_sel1..5 / rating_unsel images.
        /// </summary>
        private class ItemTemplateLoader
        {
            public EvaluacionesEvaluarComportamientos root;
            public object LoadDataTemplate()
            {
                Grid fila = new Grid { Margin = new Thickness(0, 5, 0, 5) };
                fila.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
                fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                BoxView caja = new BoxView();
                caja.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
                IconView icono = new IconView();
                icono.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
                StackLayout contenedorIcono = new StackLayout { HorizontalOptions = LayoutOptions.Start, Children = { new Grid { Children = { caja, icono } } } };
                // The name is placed in row 0 and the rating in row 1, so spanning two rows keeps
                // the icon beside both.
                Grid.SetRowSpan(contenedorIcono, 2);
                fila.Children.Add(contenedorIcono);

                Label nombre = new Label();
                nombre.SetDynamicResource(VisualElement.StyleProperty, "ListItemLabelStyle");
                nombre.SetBinding(Label.TextProperty, "NOMBRECONDUCTA");
                fila.Children.Add(nombre, 1, 0);

                SfRating rating = new SfRating { EnableCustomView = true, ItemSize = 50, Items = new System.Collections.ObjectModel.ObservableCollection<SfRatingItem>() };
                // Star i shows the row's rating_sel{i} image when selected, so star 3 binds
                // rating_sel3, while every unselected star shares rating_unsel.
                for (int i = 1; i <= 5; i++)
                {
                    Image seleccionada = new Image(), sinSeleccionar = new Image();
                    seleccionada.SetBinding(Image.SourceProperty, "rating_sel" + i);
                    sinSeleccionar.SetBinding(Image.SourceProperty, "rating_unsel");
                    rating.Items.Add(new SfRatingItem { SelectedView = seleccionada, UnSelectedView = sinSeleccionar });
                }
                // The row's ESCALASMOSTRAR sets how many of the five stars are shown, and
                // Habilitado turns the control on or off.
                rating.SetBinding(SfRating.ItemCountProperty, "ESCALASMOSTRAR");
                rating.SetBinding(SfRating.ValueProperty, "ESCALA");
                rating.SetBinding(VisualElement.IsEnabledProperty, "Habilitado");
                // Rating changes reach the page's rating_ValueChanged through root.
                rating.ValueChanged += root.rating_ValueChanged;
                fila.Children.Add(rating, 1, 1);
                return fila;
            }
        }

    }
}
