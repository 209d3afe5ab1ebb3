/*
 * Shows one person's competency gaps for their position as a grid and a bar chart. The constructor
 * takes the model identifiers from the navigation info and the person's name, position, photo and
 * position id from static members of ResponsablesFicha, then starts Conexion. Conexion posts the
 * model and position ids to a web service and matches each returned competency against the
 * evaluated list in ResponsablesFichaMisCompetencias.comp to get a current value and a gap. The
 * rows go into the static compxpuesto, which feeds Meta, Nota, the grid built by llenarCuadricula
 * and the chart rebuilt on each grid tap. An empty result or any failure shows a notification
 * popup and pops the page.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using ZendaRa.PopUps;
using Xamarin.Forms;
using Plugin.Connectivity;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfChart.XForms;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisCompetenciasBrecha : ContentPage
    {
        /// <summary>
        /// Set in the constructor from ResponsablesFicha.IdPuesto and sent to the service as
        /// v_l_IdPuesto.
        /// </summary>
        public string IdPuesto;
        public string IdModeloSeleccionado;
        public string TipoObjeto;
        public string IdCompetencia;        
        public string Administrador;

        /// <summary>
        /// Static, so it is shared by every instance of this page; each constructor call overwrites
        /// it before Conexion reads it.
        /// </summary>
        public static string IdModelo { get; set; }
        public static ObservableCollection<ResponsablesMisCompetenciasViewModel> compFiltradas { get; set; }
        /// <summary>
        /// Static and replaced with a new collection on every Conexion call; the grid, Meta, Nota
        /// and both chart modes all read this same collection.
        /// </summary>
        public static ObservableCollection<ResponsablesCompetenciasBrechaViewModel> compxpuesto { get; set; }

        /// <summary>
        /// TryGetValue leaves value at null when the key is not in the application resources, so
        /// callers get null for a missing key.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            object value;
            Application.Current.Resources.TryGetValue(keyName, out value);
            return value;
        }

        /// <summary>
        /// Opens the ObjetosModelo popup with the model ids, object type and Administrador value
        /// taken from the navigation info.
        /// </summary>
        private async void btnModelos_Clicked(object sender, System.EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador), true);
        }

        /// <summary>
        /// Runs as async void from the constructor without being awaited, so the page is built
        /// before the data arrives; the catch below is the only place its failures are handled.
        /// </summary>
        private async void Conexion()
        {

            try
            {
                compxpuesto = new ObservableCollection<ResponsablesCompetenciasBrechaViewModel>();
                ConexionWebService conexionWebService = new ConexionWebService();
                string method = "/wswelretro/wswelretro.asmx/Obtiene_CompetenciasXPuesto_App";
                var content = new FormUrlEncodedContent(new[]
                 {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdPuesto", IdPuesto),
                 });
                // Any failure in the request or in deserialization, including a null result, ends
                // up in the catch block.
                var stringobjeto = await conexionWebService.ObtieneDatos(method, content, "Competencias por Puesto");
                ResponsablesCompetenciasBrechaModelRootObject rootObject = JsonConvert.DeserializeObject<ResponsablesCompetenciasBrechaModelRootObject>(stringobjeto);
                string tema = (string)GetResourceValue("Tema");
                // One output row per service row; the service's row order is kept.
                for (int i = 0; i < rootObject.data.Table.Count; i++)
                {
                    string IDCompetencia = rootObject.data.Table[i].G011_IDCOMPETENCIA.ToString();
                    // These defaults apply when the competency has no evaluated entry, so such a
                    // row shows gap 0, current value 0 and no icon.
                    double nivelBrecha = 0;
                    double valor = 0;
                    string iconoeval = null;
                    // Keys are compared as strings on both sides; if several evaluated entries
                    // match, the last one wins.
                    foreach (var competencia in ResponsablesFichaMisCompetencias.comp)
                    {
                        if (object.Equals(competencia.G088_IDCOMPETENCIA.ToString(), IDCompetencia))
                        {
                            // The gap is required level minus current value: required 4 and
                            // current 2.5 give 1.5, while required 3 and current 5 give -2, which
                            // is then clamped to 0.
                            nivelBrecha = rootObject.data.Table[i].G011_IDNIVEL - competencia.VALOREVALUACIONESCALA;
                            if (nivelBrecha < 0)
                            {
                                nivelBrecha = 0;
                            }
                            valor = competencia.VALOREVALUACIONESCALA;
                            // The icon depends on the application resource "Tema": "Claro" gets
                            // evaluacioncompleta, and any other value, including a missing one,
                            // gets evaluacioncompletaclaro.
                            if (object.Equals(tema, "Claro"))
                            {
                                iconoeval = "evaluacioncompleta";
                            }
                            else
                            {
                                iconoeval = "evaluacioncompletaclaro";
                            }
                        }
                    }
                    // "#" is prefixed to COLOR so the string can bind to the BoxView background in
                    // the grid's color column.
                    compxpuesto.Add(new ResponsablesCompetenciasBrechaViewModel()
                    {                        
                        NUMROW = rootObject.data.Table[i].NUMROW,
                        G011_IDMODELO = rootObject.data.Table[i].G011_IDMODELO,
                        G011_IDINTERNO = rootObject.data.Table[i].G011_IDINTERNO,
                        G011_IDCOMPETENCIA = rootObject.data.Table[i].G011_IDCOMPETENCIA,
                        G011_IDNIVEL = rootObject.data.Table[i].G011_IDNIVEL,
                        G011_PESO = rootObject.data.Table[i].G011_PESO,
                        G011_DESCRIPCION = rootObject.data.Table[i].G011_DESCRIPCION,
                        G011_TIMESTAMP = rootObject.data.Table[i].G011_TIMESTAMP,
                        COMPETENCIA = rootObject.data.Table[i].COMPETENCIA,
                        NIVEL = rootObject.data.Table[i].NIVEL,
                        COLOR = "#" + rootObject.data.Table[i].COLOR,
                        IDNIVELACTUAL = rootObject.data.Table[i].IDNIVELACTUAL,
                        NIVELBRECHA = nivelBrecha,
                        ValorCompetencia = valor,
                        IconoEvaluado = iconoeval
                    });
                }
                // Bindings and grid columns are only set up when at least one row came back.
                if (compxpuesto.Count > 0)
                {
                    this.Meta.ItemsSource = compxpuesto;
                    this.Nota.ItemsSource = compxpuesto;

                    llenarCuadricula();
                }
                else
                {
                    // With no rows, a warning popup is shown and the page removes itself from the
                    // navigation stack.
                    MensajeNotificacion messg = new MensajeNotificacion("W", "No hay datos para mostrar.");
                    await Navigation.PushPopupAsync(messg);
                    await Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                // Any exception leads to an error popup and the page is popped, so the user
                // returns to the previous screen.
                MensajeNotificacion messg = new MensajeNotificacion("E", "Ocurrio un problema al procesar los datos, intente de nuevo.");
                await Navigation.PushPopupAsync(messg);
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Builds the grid columns by hand in display order: icon, competency, required level,
        /// current value, gap and a narrow color strip. Any exception is swallowed, which leaves
        /// the grid as it was at that point.
        /// </summary>
        private void llenarCuadricula()
        {

            try
            {
                dataGrid.AutoGenerateColumns = false;
                // Clearing first keeps a repeated call from adding a second set of columns.
                if (dataGrid.Columns != null)
                {
                    dataGrid.Columns.Clear();
                }
                dataGrid.ItemsSource = compxpuesto;
                GridTemplateColumn column5 = new GridTemplateColumn() { MappingName = "COLOR", Padding = new Thickness(1), Width = 8 };
                // Each COLOR cell gets a BoxView that fills the 8-unit column, with its background
                // bound to the "#"-prefixed COLOR string.
                DataTemplate dataTemplate = new DataTemplate(() =>
                {
                    BoxView field = new BoxView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,

                    };
                    field.SetBinding(BoxView.BackgroundColorProperty, "COLOR");
                    return field;
                });

                column5.CellTemplate = dataTemplate;
                column5.HeaderText = " ";

                GridImageColumn column1 = new GridImageColumn() { MappingName = "IconoEvaluado", HeaderText = " ", Width = 10 };

                GridTextColumn column2 = new GridTextColumn() { MappingName = "COMPETENCIA", HeaderText = "Competencia", };
                // Equal minimum and maximum widths pin the numeric columns at 55.
                GridTextColumn column3 = new GridTextColumn() { MappingName = "G011_IDNIVEL", HeaderText = "Meta", MinimumWidth = 55, MaximumWidth = 55, ColumnSizer = ColumnSizer.Auto };
                GridTextColumn column4 = new GridTextColumn() { MappingName = "ValorCompetencia", HeaderText = "Actual", MinimumWidth = 55, MaximumWidth = 55, ColumnSizer = ColumnSizer.Auto };
                GridTextColumn column6 = new GridTextColumn() { MappingName = "NIVELBRECHA", HeaderText = "Brecha", MinimumWidth = 55, MaximumWidth = 55, ColumnSizer = ColumnSizer.Auto };

                dataGrid.Columns.Add(column1);
                dataGrid.Columns.Add(column2);
                dataGrid.Columns.Add(column3);
                dataGrid.Columns.Add(column4);
                dataGrid.Columns.Add(column6);
                dataGrid.Columns.Add(column5);

                // Keeps the first column, the evaluation icon, visible while the grid scrolls
                // horizontally.
                dataGrid.FrozenColumnsCount = 1;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Row index 0 is the header row, so taps on it leave the chart unchanged.
        /// </summary>
        private void dataGrid_GridTapped(object sender, GridTappedEventArgs e)
        {
            if (e.RowColumnIndex.RowIndex != 0)
            {

                var item = e.RowData as ResponsablesCompetenciasBrechaViewModel;
                // SelectedItem is read when the tap arrives. With nothing selected, the chart
                // shows every competency; otherwise it shows only the tapped row.
                if (dataGrid.SelectedItem == null)
                {
                    grafBarras.Series.Clear();
                    // Two column series over the same X path give side-by-side bars per
                    // competency: required level and current value.
                    ColumnSeries metacompetencias = new ColumnSeries
                    {
                        ItemsSource = compxpuesto,
                        XBindingPath = "COMPETENCIA",
                        YBindingPath = "G011_IDNIVEL",
                        EnableTooltip = true,
                        Label = "Requerido",
                        StrokeWidth = 0.5,
                        EnableAnimation = true,
                    };

                    ColumnSeries notacompetencias = new ColumnSeries
                    {
                        ItemsSource = compxpuesto,
                        XBindingPath = "COMPETENCIA",
                        YBindingPath = "ValorCompetencia",
                        EnableTooltip = true,
                        Label = "Actual",
                        StrokeWidth = 0.5,
                        EnableAnimation = true,
                    };

                    // Series colors come from the application resources "GraficoValorReal" and
                    // "GraficoValorMeta"; the cast to Color needs both keys to be present.
                    metacompetencias.Color = (Color)GetResourceValue("GraficoValorReal");
                    notacompetencias.Color = (Color)GetResourceValue("GraficoValorMeta");


                    grafBarras.Series.Add(metacompetencias);
                    grafBarras.Series.Add(notacompetencias);
                }
                else
                {

                    // A one-item collection limits the chart to the tapped competency while
                    // keeping the same two-series layout.
                    ObservableCollection<ResponsablesCompetenciasBrechaViewModel> chart_data = new ObservableCollection<ResponsablesCompetenciasBrechaViewModel>(){                        
                        item
                    };

                    grafBarras.Series.Clear();
                    ColumnSeries metacompetencias = new ColumnSeries
                    {
                        ItemsSource = chart_data,
                        XBindingPath = "COMPETENCIA",
                        YBindingPath = "G011_IDNIVEL",
                        EnableTooltip = true,
                        Label = "Requerido",
                        StrokeWidth = 0.5,
                        EnableAnimation = true,
                    };

                    ColumnSeries notacompetencias = new ColumnSeries
                    {
                        ItemsSource = chart_data,
                        XBindingPath = "COMPETENCIA",
                        YBindingPath = "ValorCompetencia",
                        EnableTooltip = true,
                        Label = "Actual",
                        StrokeWidth = 0.5,
                        EnableAnimation = true,
                    };

                    metacompetencias.Color = (Color)GetResourceValue("GraficoValorReal");
                    notacompetencias.Color = (Color)GetResourceValue("GraficoValorMeta");


                    grafBarras.Series.Add(metacompetencias);
                    grafBarras.Series.Add(notacompetencias);

                }
            }
        }

        /// <summary>
        /// InitializeComponent has to run first so the named controls exist. The ResponsablesFicha
        /// static members must already hold the selected person's data. Conexion is called last
        /// because it reads IdModelo and IdPuesto, which are set just before it.
        /// </summary>
        public ResponsablesFichaMisCompetenciasBrecha(InfoNavegacion info)
        {
            InitializeComponent();
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            Nombre.Text = ResponsablesFicha.NombreFuncionario;
            Puesto.Text = ResponsablesFicha.PuestoFuncionario;
            IdPuesto = ResponsablesFicha.IdPuesto;            
            xfImage.Source = ResponsablesFicha.FotoResponsable;
            Conexion();
        }
    }
}
