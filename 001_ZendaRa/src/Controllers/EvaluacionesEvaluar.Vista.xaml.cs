namespace ZendaRa.Controllers {
    using ImageCircle.Forms.Plugin.Abstractions;
    using Syncfusion.ListView.XForms;
    using Syncfusion.SfBusyIndicator.XForms;
    using Syncfusion.XForms.Buttons;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;

    public partial class EvaluacionesEvaluar : ContentPage {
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
        /// Builds the page in code. The competency list starts hidden and the busy indicator area
        /// starts visible.
        /// </summary>
        private void InitializeComponent() {
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            Title = "Evaluación de Competencias";

            btnEditar = new ToolbarItem();
            btnEditar.SetValue(MenuItem.IconProperty, (FileImageSource)"guardar.png");
            btnEditar.Clicked += btnEditar_Clicked;
            ToolbarItems.Add(btnEditar);

            btnModelos = new ToolbarItem();
            btnModelos.SetValue(MenuItem.IconProperty, (FileImageSource)"modelos_btn.png");
            btnModelos.Clicked += btnModelos_Clicked;
            ToolbarItems.Add(btnModelos);

            var invalidEntryStyle = new Style(typeof(Entry));
            invalidEntryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.Red });
            Resources.Add("InvalidEntryStyle", invalidEntryStyle);

            var pageGrid = new Grid();
            var mainLayout = new StackLayout { Padding = new Thickness(10d) };

            var detailsView = new Grid();
            detailsView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailsView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            xfImage = new CircleImage {
                WidthRequest = 50d,
                HeightRequest = 50d,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                BorderThickness = 4f
            };
            Grid.SetColumn(xfImage, 0);
            Grid.SetRow(xfImage, 0);
            Grid.SetRowSpan(xfImage, 2);
            xfImage.SetDynamicResource(CircleImage.FillColorProperty, "NavigationBarColor");
            xfImage.SetDynamicResource(CircleImage.BorderColorProperty, "NavigationBarColor");
            detailsView.Children.Add(xfImage);

            nombreEvaluado = new Label { HorizontalTextAlignment = TextAlignment.Start };
            nombreEvaluado.SetDynamicResource(StyleProperty, "TitleLabelStyle");
            Grid.SetColumn(nombreEvaluado, 1);
            Grid.SetRow(nombreEvaluado, 0);
            detailsView.Children.Add(nombreEvaluado);

            Puesto = new Label { HorizontalTextAlignment = TextAlignment.Start };
            Puesto.SetDynamicResource(StyleProperty, "SubLabelStyle");
            Grid.SetColumn(Puesto, 1);
            Grid.SetRow(Puesto, 1);
            detailsView.Children.Add(Puesto);

            mainLayout.Children.Add(detailsView);

            var bxlndSeparation = new BoxView {
                Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"]
            };
            mainLayout.Children.Add(bxlndSeparation);

            CompetenciasView = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            var competenciasGrid = new Grid();
            competenciasGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            competenciasGrid.RowDefinitions.Add(new RowDefinition());

            filterText = new SearchBar();
            filterText.SetDynamicResource(StyleProperty, "SearchBarStyle");
            filterText.TextChanged += filterText_TextChanged;
            Grid.SetRow(filterText, 0);
            competenciasGrid.Children.Add(filterText);

            listaCompetencias = new SfListView {
                AutoFitMode = AutoFitMode.DynamicHeight,
                SelectionMode = SelectionMode.None,
                SelectionGesture = TouchGesture.Tap,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AllowSwiping = true
            };
            listaCompetencias.SetDynamicResource(StyleProperty, "sfListViewPopUpStyle");
            Grid.SetRow(listaCompetencias, 1);
            listaCompetencias.ItemTapped += listaCompetencias_ItemTapped;
            listaCompetencias.SwipeStarted += listaCompetencias_SwipeStarted;
            listaCompetencias.SwipeEnded += listaCompetencias_SwipeEnded;

            RightSwipeTemplate = new DataTemplate();
            ((IDataTemplate)RightSwipeTemplate).LoadTemplate = new PlantillaDeslizarDerecha {
                root = this,
                parentValues = new object[] { RightSwipeTemplate, listaCompetencias, competenciasGrid, CompetenciasView, mainLayout, pageGrid, this }
            }.LoadDataTemplate;
            listaCompetencias.RightSwipeTemplate = RightSwipeTemplate;

            var ItemTemplate = new DataTemplate();
            ((IDataTemplate)ItemTemplate).LoadTemplate = new PlantillaEvaluacion {
                root = this,
                parentValues = new object[] { ItemTemplate, listaCompetencias, competenciasGrid, CompetenciasView, mainLayout, pageGrid, this }
            }.LoadDataTemplate;
            listaCompetencias.ItemTemplate = ItemTemplate;

            var GroupHeaderTemplate = new DataTemplate();
            ((IDataTemplate)GroupHeaderTemplate).LoadTemplate = new PlantillaEncabezadoGrupo {
                root = this,
                parentValues = new object[] { GroupHeaderTemplate, listaCompetencias, competenciasGrid, CompetenciasView, mainLayout, pageGrid, this }
            }.LoadDataTemplate;
            listaCompetencias.GroupHeaderTemplate = GroupHeaderTemplate;

            competenciasGrid.Children.Add(listaCompetencias);
            CompetenciasView.Children.Add(competenciasGrid);
            mainLayout.Children.Add(CompetenciasView);

            ActIndicador = new StackLayout {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                Padding = new Thickness(12d)
            };

            Mensaje = new Label();
            Mensaje.SetDynamicResource(StyleProperty, "tlBusyIndicatorErrorLabel");
            ActIndicador.Children.Add(Mensaje);

            sfReintentar = new SfButton {
                Style = (Style)Application.Current.Resources["sfButtonStyle"],
                IsVisible = false,
                Text = "Reintentar"
            };
            sfReintentar.Clicked += sfReintentar_Clicked;
            ActIndicador.Children.Add(sfReintentar);

            BusyIndicator = new SfBusyIndicator();
            BusyIndicator.SetDynamicResource(StyleProperty, "sfbusyindicator");
            ActIndicador.Children.Add(BusyIndicator);

            mainLayout.Children.Add(ActIndicador);
            pageGrid.Children.Add(mainLayout);
            Content = pageGrid;
        }

        /// <summary>
        /// Template loader base: root must be set before the list loads a template, because
        /// LoadDataTemplate dereferences it. Subclasses override only the builder they call.
        /// </summary>
        private class PlantillaDeslizarDerecha {
            public EvaluacionesEvaluar root;
            /// <summary>
            /// LoadDataTemplate never reads parentValues.
            /// </summary>
            public object[] parentValues;
            public virtual object LoadDataTemplate() { return root.CrearPlantillaDeslizarDerecha(); }
        }

        private class PlantillaEvaluacion : PlantillaDeslizarDerecha {
            public override object LoadDataTemplate() { return root.CrearPlantillaEvaluacion(); }
        }

        private class PlantillaEncabezadoGrupo : PlantillaDeslizarDerecha {
            public override object LoadDataTemplate() {
                var etiqueta = new Label { VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(3d, 5d, 3d, 5d) };
                etiqueta.SetDynamicResource(VisualElement.StyleProperty, "EncabezadoGrupoLista");
                // "Key" is the group key of each group in the list's grouping.
                etiqueta.SetBinding(Label.TextProperty, "Key");
                var encabezado = new Grid { Children = { etiqueta } };
                encabezado.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");
                return encabezado;
            }
        }
    }
}
