/*
 * Builds the page layout in code: a controls panel that starts hidden, and a panel with a busy
 * indicator, message and retry button that starts visible. Both sit in the same cell of one Grid,
 * so they overlap.
 */
using ZendaRa.Model;
using IconApp;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesPeriodos : ContentPage
    {
        private ToolbarItem btnModelos;
        /// <summary>
        /// Because controles and ActIndicador share a cell, their IsVisible flags decide which one
        /// shows.
        /// </summary>
        private StackLayout controles, ActIndicador;
        private Label nombre, mes, anno, SinPeriodos, Mensaje;
        private SfButton btnAgregar, sfReintentar;
        private SfComboBox comboBox;
        private SearchBar filterText;
        private SfListView listaEvaluaciones;
        private SfBusyIndicator BusyIndicator;
        private DataTemplate RightSwipeTemplate;

        public EvaluacionesPeriodos()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Swiping on the list starts disabled even though swipe handlers and a right-swipe
        /// template are attached.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            btnModelos = new ToolbarItem { Icon = "modelos_btn.png" };
            btnModelos.Clicked += btnModelos_Clicked;
            ToolbarItems.Add(btnModelos);

            var contenedor = new Grid();

            controles = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Padding = new Thickness(10)
            };

            nombre = new Label();
            nombre.SetDynamicResource(StyleProperty, "ObjectTitleStyle");
            controles.Children.Add(nombre);

            controles.Children.Add(new BoxView { Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"] });

            var datos = new Grid { IsVisible = true };
            datos.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            datos.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var encabezado = new Grid();
            Grid.SetColumn(encabezado, 0);
            Grid.SetColumnSpan(encabezado, 2);
            Grid.SetRow(encabezado, 0);
            encabezado.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            encabezado.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

            var lblAplicar = new Label
            {
                Text = "Períodos a aplicar ",
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(lblAplicar, 0);
            lblAplicar.SetDynamicResource(StyleProperty, "SubtitleLabelStyle");
            encabezado.Children.Add(lblAplicar);

            btnAgregar = new SfButton
            {
                Style = (Style)Application.Current.Resources["sfButtonStyle"],
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 25,
                HeightRequest = 25,
                IsVisible = false,
                Content = new Image
                {
                    Source = "guardar.png",
                    HeightRequest = 25,
                    WidthRequest = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }
            };
            Grid.SetColumn(btnAgregar, 1);
            btnAgregar.Clicked += btnAgregar_Clicked;
            encabezado.Children.Add(btnAgregar);

            datos.Children.Add(encabezado);

            comboBox = new SfComboBox();
            comboBox.SetDynamicResource(StyleProperty, "sfComboBoxStyle");
            Grid.SetColumn(comboBox, 0);
            Grid.SetColumnSpan(comboBox, 2);
            Grid.SetRow(comboBox, 1);
            comboBox.SelectionChanged += comboBox_SelectionChanged;
            var alturaCombo = new OnPlatform<double>
            {
                Android = new OnIdiom<double> { Phone = 60, Tablet = 70 },
                iOS = new OnIdiom<double> { Phone = 40, Tablet = 40 }
            };
            comboBox.HeightRequest = alturaCombo;
            datos.Children.Add(comboBox);

            var lblMes = new Label { Text = "Mes: " };
            lblMes.SetDynamicResource(StyleProperty, "SubLabelStyle");
            Grid.SetColumn(lblMes, 0);
            Grid.SetRow(lblMes, 2);
            datos.Children.Add(lblMes);

            mes = new Label();
            mes.SetDynamicResource(StyleProperty, "SubLabelStyle");
            Grid.SetColumn(mes, 1);
            Grid.SetRow(mes, 2);
            datos.Children.Add(mes);

            var lblAnno = new Label { Text = "Año: " };
            lblAnno.SetDynamicResource(StyleProperty, "SubLabelStyle");
            Grid.SetColumn(lblAnno, 0);
            Grid.SetRow(lblAnno, 3);
            datos.Children.Add(lblAnno);

            anno = new Label();
            anno.SetDynamicResource(StyleProperty, "SubLabelStyle");
            Grid.SetColumn(anno, 1);
            Grid.SetRow(anno, 3);
            datos.Children.Add(anno);

            controles.Children.Add(datos);

            var lblAplicados = new Label { Text = "Períodos aplicados " };
            Grid.SetColumn(lblAplicados, 0);
            lblAplicados.SetDynamicResource(StyleProperty, "SubtitleLabelStyle");
            controles.Children.Add(lblAplicados);

            controles.Children.Add(new BoxView { Style = (Style)Application.Current.Resources["HorizontalSeparatorLineStyle"] });

            filterText = new SearchBar();
            filterText.SetDynamicResource(StyleProperty, "SearchBarStyle");
            filterText.TextChanged += filterText_TextChanged;
            controles.Children.Add(filterText);

            listaEvaluaciones = new SfListView
            {
                AutoFitMode = AutoFitMode.DynamicHeight,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                SelectionGesture = TouchGesture.Tap,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AllowSwiping = false
            };
            listaEvaluaciones.SetDynamicResource(StyleProperty, "sfListViewPopUpStyle");
            listaEvaluaciones.ItemTapped += listaEvaluaciones_ItemTapped;
            listaEvaluaciones.SwipeStarted += listaEvaluaciones_SwipeStarted;
            listaEvaluaciones.SwipeEnded += listaEvaluaciones_SwipeEnded;
            RightSwipeTemplate = CrearPlantillaDeslizarDerecha();
            listaEvaluaciones.RightSwipeTemplate = RightSwipeTemplate;
            listaEvaluaciones.ItemTemplate = new DataTemplate(CargarPlantillaElemento);
            listaEvaluaciones.GroupHeaderTemplate = CrearPlantillaEncabezadoGrupo();
            controles.Children.Add(listaEvaluaciones);

            SinPeriodos = new Label
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "No hay períodos para mostrar"
            };
            SinPeriodos.SetDynamicResource(StyleProperty, "SubtitleLabelStyle");
            controles.Children.Add(SinPeriodos);

            contenedor.Children.Add(controles);

            ActIndicador = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                Padding = new Thickness(12)
            };

            Mensaje = new Label();
            Mensaje.SetDynamicResource(StyleProperty, "tlBusyIndicatorErrorLabel");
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
            BusyIndicator.SetDynamicResource(StyleProperty, "sfbusyindicator");
            ActIndicador.Children.Add(BusyIndicator);

            contenedor.Children.Add(ActIndicador);

            Content = contenedor;
        }

        #region Eventos
        #endregion
    }
}
