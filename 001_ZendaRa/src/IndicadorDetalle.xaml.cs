/*
 * Shows one indicator's detail: its ranges, its current values and its list of periods, all loaded
 * from web service calls, and lets the user edit each period's real and target value in a grid.
 * Loading is a chain of async void methods that call each other without awaiting: Rangos adds the
 * gauge scale and calls Detalle, Detalle fills the header for the indicator whose id equals
 * IdReferencia and calls DatosPeriodos, and DatosPeriodos builds per and calls llenarCuadricula to
 * set up the grid. The Id fields must be set before the chain starts, because every request sends
 * them. Accepting edits posts each tracked period and then reloads through Detalle; cancelling
 * reloads only the periods.
 */
using ZendaRa.Conexiones;
using ZendaRa.Controllers;
using ZendaRa.CustomRenders;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfGauge.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndicadorDetalle : ContentPage
    {
        /// <summary>
        /// Request parameters and state for the current indicator; IdModelo, IdReferencia, IdGrupo
        /// and TipoObjeto go into the form bodies. TimeStamp holds the server timestamp from the
        /// last Detalle load, and Descripcion is shown by btnDescripcion_Clicked.
        /// </summary>
        public string IdPeriodo, nombrePeriodo, Descripcion, TimeStamp, IdReferencia, TipoObjeto, IdModelo, IdGrupo, IdModeloSeleccionado, IdReferencia2, Administrador;
        /// <summary>
        /// Row the grid scrolls to after it is filled; -1 means no row, so no scrolling happens.
        /// </summary>
        public int IndiceFilaSeleccionada = -1;
        /// <summary>
        /// Compliance value of the indicator from the last Detalle load, used for the gauge pointer
        /// and the percentage label.
        /// </summary>
        public decimal cumpIndicador = 0;
        /// <summary>
        /// Periods bound to the grid. Because the property is static, every instance of this page
        /// shares one collection, and each DatosPeriodos call replaces it.
        /// </summary>
        public static ObservableCollection<IndicadoresDetalleViewModel> per { get; set; }
        /// <summary>
        /// Static, so it is shared across page instances; Detalle replaces it with a new empty
        /// collection on each load.
        /// </summary>
        public static ObservableCollection<IndicadoresViewModel> ind { get; set; }

        public static ObservableCollection<EtiquetasValores> Campos { get; set; }

        /// <summary>
        /// Ranges from the last successful Rangos call; static, so a later load on any instance
        /// replaces them.
        /// </summary>
        public static ObservableCollection<RangosViewModel> rangos { get; set; }

        /// <summary>
        /// Indicator name saved by Detalle and used as the title of the description popup.
        /// </summary>
        public static string nombreIndicador { get; set; }
        /// <summary>
        /// Propuesto blocks editing in sfEditar_Clicked. FichaResponsable makes Detalle send "1" as
        /// the administrator parameter in place of Administrador.
        /// </summary>
        public bool Propuesto, PermiteEditar, PermiteConsultar, PermiteBorrar, PermiteCrear, FichaResponsable;

        /// <summary>
        /// Entry types read from the matching indicator in Detalle and stored as received.
        /// </summary>
        public string TipoEntrada_VR, TipoEntrada_VM;

        /// <summary>
        /// Looks up an application-wide resource by key. The found flag is discarded, so callers
        /// just compare whatever value comes back.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            Application.Current.Resources.TryGetValue(keyName, out var value);
            return value;
        }

        /// <summary>
        /// Waits the given number of milliseconds and then runs the action. Since the await
        /// captures the context, a call from the UI thread runs the action back on that thread.
        /// </summary>
        public async Task DelayActionAsync(int delay, System.Action action)
        {
            await Task.Delay(delay);
            action.Invoke();
        }
        /// <summary>
        /// First step of the load chain. On success or on failure it goes on to Detalle, so the
        /// indicator still loads when the ranges do not.
        /// </summary>
        private async void Rangos()
        {
            try
            {
                string uriRangos = "/wswelretro/wswelretro.asmx/Obtiene_Rangos_App";
                // Reading this key throws if the application properties lack it, which sends
                // control to the catch block.
                string IdPadre = Application.Current.Properties["idPadre"].ToString();

                var parametrosRangos = new FormUrlEncodedContent(new[]
                {
                      new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                      new KeyValuePair<string, string>("v_l_IdTipo", TipoObjeto),
                      new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                });

                //consultar los rangos
                ConexionWebService conn = new ConexionWebService();
                // A reply without data or Rangos makes the count below throw a null reference,
                // which is handled by the catch block.
                RangosRootObject jsonRangos = JsonConvert.DeserializeObject<RangosRootObject>(await conn.ObtieneDatos(uriRangos, parametrosRangos, "Rangos"));

                // A new collection is assigned before filling, so ranges from an earlier call are
                // dropped.
                rangos = new ObservableCollection<RangosViewModel>();
                int tot = jsonRangos.data.Rangos.Count;

                //Asigna cada rangos obtenido y crea el rango
                for (int i = 0; i < tot; i++)
                {
                    // Copies every field of each server range into a view model, keeping the
                    // server order.
                    rangos.Add(new RangosViewModel
                    {
                        IDMODELO = jsonRangos.data.Rangos[i].IDMODELO,
                        ORIGEN = jsonRangos.data.Rangos[i].ORIGEN,
                        TIPO = jsonRangos.data.Rangos[i].TIPO,
                        DESCRIPCION = jsonRangos.data.Rangos[i].DESCRIPCION,
                        URSFRONTERA = jsonRangos.data.Rangos[i].URSFRONTERA,
                        FRONTERA = jsonRangos.data.Rangos[i].FRONTERA,
                        RELACION = jsonRangos.data.Rangos[i].RELACION,
                        COLOR = jsonRangos.data.Rangos[i].COLOR,
                        TIPOCALIFICACION = jsonRangos.data.Rangos[i].TIPOCALIFICACION,
                        IDREFERENCIA2 = jsonRangos.data.Rangos[i].IDREFERENCIA2,
                        IDCALIFICACION = jsonRangos.data.Rangos[i].IDCALIFICACION,
                        NOMBRE = jsonRangos.data.Rangos[i].NOMBRE,
                        RNG_ALERTAR = jsonRangos.data.Rangos[i].RNG_ALERTAR,
                        RNG_INDICE = jsonRangos.data.Rangos[i].RNG_INDICE,
                        INDICE = jsonRangos.data.Rangos[i].INDICE,
                        COLORHEXA = jsonRangos.data.Rangos[i].COLORHEXA
                    }) ;
                }

                // The scale goes onto the gauge only after the ranges load; on failure it is never
                // added.
                lineargauge.Scales.Add(linearScale);
                // Not awaited, because Detalle is async void; Rangos returns while the detail is
                // still loading.
                Detalle();
            }
            catch (Exception)
            {
                // Hides the busy indicator before the alert, because loading goes on in the
                // background.
                BusyIndicator.IsVisible = false;
                AlertPage display = new AlertPage();
                display.LblTitle.Text = "Rangos";
                display.LblText.Text = "Ocurrió un problema al cargar los rangos.";
                await Navigation.PushPopupAsync(display, true);
                Detalle();
            }
        }

        /// <summary>
        /// Loads the indicator list for the model, group and reference and fills the header from
        /// the entry whose IDIND equals IdReferencia. If no entry matches, the labels keep their
        /// old values, but the controls are still shown and the periods still load.
        /// </summary>
        private async void Detalle()
        {
            try
            {
                string uriDetalle = "/wswelretro/wswelretro.asmx/Obtiene_Indicadores_App";

                var administrador = Administrador;

                // For a responsible user's record the request always goes out as administrator
                // "1", whatever Administrador holds.
                if (FichaResponsable)
                {
                    administrador = "1";
                }

                var parametrosDetalle = new FormUrlEncodedContent(new[]
                {
                      new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                      new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                      new KeyValuePair<string, string>("v_l_Tipo", "0"),
                      new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                      new KeyValuePair<string, string>("v_l_Administrador", administrador)
                });
                //consultar el detalle del indicador
                ConexionWebService conn = new ConexionWebService();
                IndicadoresRootObject jsonDetalle = JsonConvert.DeserializeObject<IndicadoresRootObject>(await conn.ObtieneDatos(uriDetalle, parametrosDetalle, "Indicadores"));
                ind = new ObservableCollection<IndicadoresViewModel>();
                var registros = jsonDetalle.data.Indicadores.Count;
                for (int i = 0; i < registros; i++)
                {
                    // The server returns several indicators; only the one matching IdReferencia
                    // updates the page.
                    if (Equals(jsonDetalle.data.Indicadores[i].IDIND, IdReferencia))
                    {
                        nombreIndicador = jsonDetalle.data.Indicadores[i].NOMBREIND;
                        Indicador.Text = jsonDetalle.data.Indicadores[i].NOMBREIND;
                        var color = Color.FromHex(jsonDetalle.data.Indicadores[i].ColorHexa);

                        cumpIndicador = jsonDetalle.data.Indicadores[i].CUMPINDICADOR;

                        // The gauge pointer shows the compliance value, coloured with the
                        // indicator's hex colour from the server.
                        BarPointer.Value = Convert.ToDouble(cumpIndicador);

                        BarPointer.Color = color;

                        // decimal.ToString uses the current culture, so 87.5 shows as "87.5%" or
                        // "87,5%" depending on the device.
                        Cumplimiento.Text = cumpIndicador.ToString() + "%";
                        if (!string.IsNullOrEmpty(jsonDetalle.data.Indicadores[i].PERIODO))
                        {
                            // TrimEnd removes trailing padding, so the label text can match period
                            // names in dataGrid_QueryCellStyle, which are compared against it.
                            Periodo.Text = jsonDetalle.data.Indicadores[i].PERIODO.TrimEnd();
                        }
                        else
                        {
                            Periodo.Text = "No definido";
                        }

                        if (!string.IsNullOrEmpty(jsonDetalle.data.Indicadores[i].NIVELPERIODO))
                        {
                            NivelPeriodo.Text = jsonDetalle.data.Indicadores[i].NIVELPERIODO;
                        }
                        else
                        {
                            NivelPeriodo.Text = "No definido";
                        }
                        Real.Text = jsonDetalle.data.Indicadores[i].VALORREAL;
                        Meta.Text = jsonDetalle.data.Indicadores[i].VALORMETA;
                        Unidad.Text = jsonDetalle.data.Indicadores[i].UNIDADMEDIDA;
                        Peso.Text = jsonDetalle.data.Indicadores[i].PESO;
                        Descripcion = jsonDetalle.data.Indicadores[i].Descripcion;
                        TipoEntrada_VR = jsonDetalle.data.Indicadores[i].TipoEntrada_VR;
                        TipoEntrada_VM = jsonDetalle.data.Indicadores[i].TipoEntrada_VM;

                        //Verifica si el TimeStamp previo es diferente al obtenido en el webservice, en caso de ser diferente
                        //mostrar la notificación que los datos fueron modificados por otro usuario y que se actualizaron
                        //los datos.
                        if (!string.IsNullOrEmpty(TimeStamp))
                        {
                            if (!Equals(TimeStamp, jsonDetalle.data.Indicadores[i].TIMESTAMP))
                            {
                                MensajeNotificacion display = new MensajeNotificacion("W", "Los datos fueron modificados por otro usuario, por lo que fueron actualizados.");
                                await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, display, true);
                            }
                        }

                        TimeStamp = jsonDetalle.data.Indicadores[i].TIMESTAMP;

                        //si no hay descripción del indicador, entonces no muestra la celda de las descripciones.
                        if (string.IsNullOrEmpty(jsonDetalle.data.Indicadores[i].Descripcion))
                        {
                            lblDescripcion.IsVisible = false;
                            btnDescripcion.IsVisible = false;
                        }
                        else
                        {
                            // ObtieneEtiquetaDesc catches its own errors, so awaiting it here
                            // cannot push this method into its catch block.
                            lblDescripcion.Text = await ObtieneEtiquetaDesc();
                            btnDescripcion.IsVisible = true;
                            lblDescripcion.IsVisible = true;
                        }
                    }
                }

                // Reveals the controls and hides the activity indicator; the periods then load on
                // their own and are not awaited.
                controles.IsVisible = true;
                ActIndicador.IsVisible = false;
                DatosPeriodos();
            }
            catch (Exception)
            {
                // Any failure, including a bad reply, hides the controls and shows the retry
                // button; sfReintentar_Clicked restarts from Detalle.
                Mensaje.Text = "Ocurrió un problema al cargar el indicador";
                controles.IsVisible = false;
                Mensaje.IsVisible = true;
                sfReintentar.IsVisible = true;
                BusyIndicator.IsBusy = false;
                BusyIndicator.IsVisible = false;
                ActIndicador.IsVisible = true;
            }
        }

        /// <summary>
        /// Fetches the model's label for descriptions, sets the button text as a side effect and
        /// returns the label for lblDescripcion. For example, a caption of "Objetivo" gives "Ver
        /// Objetivo"; an empty caption or any error gives "Ver descripción" and returns
        /// "Descripción".
        /// </summary>
        private async Task<string> ObtieneEtiquetaDesc()
        {
            try
            {
                string uriParametrosDesc = "/wswelretro/wswelretro.asmx/Obtiene_ParametrosDescripcionEtiquetas_App";
                var parametrosParametrosDesc = new FormUrlEncodedContent(new[]
                {
                      new KeyValuePair<string, string>("v_l_IdModelo", IdModelo)
                });

                ConexionWebService conn = new ConexionWebService();

                DescripcionModelRoot jsonParametrosDesc = JsonConvert.DeserializeObject<DescripcionModelRoot>(await conn.ObtieneDatos(uriParametrosDesc, parametrosParametrosDesc, "Descripción"));

                var caption = jsonParametrosDesc.data.Pp_s_CaptionIndicador;

                if (!string.IsNullOrEmpty(caption))
                {
                    btnDescripcion.Text = "Ver " + caption;
                    return caption;
                }
                else
                {
                    caption = "Descripción";
                    // Lower-cases the fallback caption only for the button text; the returned
                    // label keeps its capital letter.
                    btnDescripcion.Text = "Ver " + caption.ToLower();
                    return caption;
                }

            }
            catch (Exception)
            {
                btnDescripcion.Text = "Ver descripción";
                return "Descripción";
            }
        }

        private async void Graficar_Periodos(object sender, EventArgs e)
        {
            // Starts the shimmer before navigating to the charts page.
            shimmer.IsActive = true;
            await Navigation.PushAsync(new Controllers.IndicadoresGraficos());                  
        }

        /// <summary>
        /// Loads the periods of the indicator, rebuilds per and hands it to llenarCuadricula. With
        /// zero periods it shows a message in place of the grid and stops before the grid is built.
        /// </summary>
        private async void DatosPeriodos()
        {
            var registros = 0;
            try
            {
                string uriPeriodos = "/wswelretro/wswelretro.asmx/Obtiene_PeriodosIndicador_App";

                var parametrosPeriodos = new FormUrlEncodedContent(new[]
                {
                      new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                      new KeyValuePair<string, string>("v_l_IdIndicador", IdReferencia)
                });

                //consultar los períodos del indicador seleccionado
                ConexionWebService conn = new ConexionWebService();
                PeriodosRootObject jsonPeriodos = JsonConvert.DeserializeObject<PeriodosRootObject>(await conn.ObtieneDatos(uriPeriodos, parametrosPeriodos, "Períodos"));
                per = new ObservableCollection<IndicadoresDetalleViewModel>();
                // Clears the tracked edits on every reload, so records from the previous
                // collection are never saved.
                editados.Clear();
                registros = jsonPeriodos.data.Periodos.Count;
                if (registros == 0)
                {
                    GridPeriodos.IsVisible = false;
                    shimmer.IsActive = false;
                    MensajePeriodos.Text = "No hay períodos asociados";
                    MensajePeriodos.IsVisible = true;
                    return;
                }


                string nombreImagen;
                // With the light theme, the icon for additional fields is "campos_oscuro"; with
                // any other value, or with no resource, it is "campos.png".
                if (Equals(GetResourceValue("Tema"), "Claro"))
                    nombreImagen = "campos_oscuro";
                else
                    nombreImagen = "campos.png";

                for (int i = 0; i < registros; i++)
                {
                    var color = Color.FromHex(jsonPeriodos.data.Periodos[i].ColorHexa);
                    string nombrePeriodo = jsonPeriodos.data.Periodos[i].Periodo.Trim();
                    decimal porc = Convert.ToDecimal(jsonPeriodos.data.Periodos[i].Porcentaje);
                    string campos = "";
                    bool negrita = false;

                    // Periods with additional fields get the icon; for the others the image column
                    // stays empty.
                    if (!Equals(jsonPeriodos.data.Periodos[i].ContCamposAdic, 0))
                        campos = nombreImagen;
                    // The period whose raw name equals the header's Periodo label is flagged bold.
                    if (Equals(jsonPeriodos.data.Periodos[i].Periodo, Periodo.Text))
                        negrita = true;

                    per.Add(new IndicadoresDetalleViewModel
                    {
                        Periodo = nombrePeriodo,
                        ValorReal = jsonPeriodos.data.Periodos[i].ValorReal,
                        ValorMeta = jsonPeriodos.data.Periodos[i].ValorMeta,
                        Porcentaje = porc,
                        ColorHexa = jsonPeriodos.data.Periodos[i].ColorHexa,
                        ColorXam = color,
                        ContCamposAdic = jsonPeriodos.data.Periodos[i].ContCamposAdic,
                        IconSource = "periodos.png",
                        IdIndicador = jsonPeriodos.data.Periodos[i].IdIndicador,
                        IdPeriodo = jsonPeriodos.data.Periodos[i].IdPeriodo,
                        IconoCampos = campos,
                        Bold = negrita
                    });
                }
                // The grid is built only after every period has been added to per.
                llenarCuadricula();
            }
            catch (Exception)
            {
                // On failure the grid is hidden and a separate retry button for the periods is
                // shown.
                GridPeriodos.IsVisible = false;
                shimmer.IsActive = false;
                MensajePeriodos.Text = "No fue posible obtener los datos para los períodos";
                MensajePeriodos.IsVisible = true;
                sfReintentarPeriodos.IsVisible = true;
            }
        }

        /// <summary>
        /// Rebuilds the grid columns on each call and binds them to per. Order: additional-field
        /// icon, period, real, target, percentage, then a narrow colour strip. Any exception is
        /// swallowed, leaving the grid's visibility and the shimmer as they were.
        /// </summary>
        private void llenarCuadricula()
        {
            try
            {
                dataGrid.AutoGenerateColumns = false;

                // Clears old columns so that a reload does not add a second set.
                if (dataGrid.Columns != null)
                {
                    dataGrid.Columns.Clear();
                }

                dataGrid.ItemsSource = per;

                // Removes the existing "TextView" renderer first, so the custom renderer can take
                // that key.
                dataGrid.CellRenderers.Remove("TextView");
                dataGrid.CellRenderers.Add("TextView", new GridCellTextViewRendererExt());

                //Grid para el color que le corresponde al cumplimiento-------------
                GridTemplateColumn cs = new GridTemplateColumn()
                {
                    MappingName = "ColorXam",
                    CellTemplate = new DataTemplate(() =>
                    {
                        // Each colour cell is a box filled with the row's ColorXam, so each row
                        // shows its compliance colour.
                        BoxView boxView = new BoxView
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                        };

                        boxView.SetBinding(BoxView.BackgroundColorProperty, "ColorXam");
                        return boxView;
                    }),
                    HeaderText = " ",
                    AllowEditing = false,
                    Padding = 1,
                    Width = 8
                };

                GridTextColumn col_periodo = new GridTextColumn()
                {
                    MappingName = "Periodo",
                    HeaderText = "Período",
                    AllowEditing = false
                };

                // The real and target columns leave AllowEditing at its default, so when
                // sfEditar_Clicked turns grid editing on, only these two columns can be edited.
                GridTextColumn col_valreal = new GridTextColumn()
                {
                    MappingName = "ValorReal",
                    HeaderText = "Valor Real"
                };

                GridTextColumn col_valmeta = new GridTextColumn()
                {
                    MappingName = "ValorMeta",
                    HeaderText = "Valor Meta"
                };

                GridTextColumn col_porc = new GridTextColumn()
                {
                    MappingName = "Porcentaje",
                    HeaderText = "%",
                    AllowEditing = false
                };

                //Grid con la imagen en caso de tener campos adicionales------------
                GridImageColumn col_img = new GridImageColumn()
                {
                    MappingName = "IconoCampos",
                    HeaderText = " ",
                    Width = 10,
                    AllowEditing = false
                };
                dataGrid.Columns.Add(col_img);
                dataGrid.Columns.Add(col_periodo);
                dataGrid.Columns.Add(col_valreal);
                dataGrid.Columns.Add(col_valmeta);
                dataGrid.Columns.Add(col_porc);
                dataGrid.Columns.Add(cs);

                // Scrolls the saved row to the top of the view when a row index was stored.
                if (IndiceFilaSeleccionada != -1)
                {
                    dataGrid.ScrollToRowIndex(IndiceFilaSeleccionada, true, ScrollToPosition.Start);
                    dataGrid.CurrentItem = IndiceFilaSeleccionada;
                }

                GridPeriodos.IsVisible = true;
                shimmer.IsActive = false;

                // Starts tracking which records the user begins to edit.
                dataGrid.CurrentCellBeginEdit += DataGrid_CurrentCellBeginEdit;
            }
            catch (Exception)
            {
            }
        }

        // The periods whose cells were opened for editing; sfAceptar_Clicked saves them.
        readonly HashSet<IndicadoresDetalleViewModel> editados = new HashSet<IndicadoresDetalleViewModel>();

        /// <summary>
        /// Adds the record at the edited row to editados. A record already in the set is not added
        /// again, so it is saved once however many of its cells are edited.
        /// </summary>
        private void DataGrid_CurrentCellBeginEdit(object sender, GridCurrentCellBeginEditEventArgs args)
        {
            editados.Add((IndicadoresDetalleViewModel)dataGrid.GetRecordAtRowIndex(args.RowColumnIndex.RowIndex));
        }

        /// <summary>
        /// Shows the indicator name and the description saved by Detalle in a popup.
        /// </summary>
        private async void btnDescripcion_Clicked(object sender, EventArgs e)
        {
            VerDescripcion display = new VerDescripcion();
            display.LblTitle.Text = nombreIndicador;
            display.LblText.Text = Descripcion;
            await Navigation.PushPopupAsync(display, true);
        }

        /// <summary>
        /// When the item is not in an approval flow (Propuesto false), toggles grid editing.
        /// Turning editing on also swaps the edit options for the save options; turning it off
        /// keeps the save options visible.
        /// </summary>
        private async void sfEditar_Clicked(object sender, EventArgs e)
        {
            //deshabilita la edición si el elemento seleccionado está enviado en algún flujo
            if (Propuesto == false)
            {
                //si dataGrid.AllowEditing es falso, lo establece en verdadero.
                if (dataGrid.AllowEditing == false)
                {
                    lblPeriodos.Text = "Seleccione la celda a editar";
                    dataGrid.AllowEditing = true;
                    opcionesEditar.IsVisible = false;
                    opcionesGuardar.IsVisible = true;
                }
                //de lo contrario lo establece en falso.
                else if (dataGrid.AllowEditing == true)
                {
                    lblPeriodos.Text = "Periodos";
                    dataGrid.AllowEditing = false;
                    opcionesGuardar.IsVisible = true;
                    opcionesEditar.IsVisible = false;
                }
            }
            else
            {
                MensajeNotificacion display = new MensajeNotificacion ("W", "El elemento se encuentran dentro de un flujo de aprobación, por lo que no se puede editar.");
                await Navigation.PushPopupAsync(display, true);
            }
        }

        /// <summary>
        /// Styles every cell whose text equals the header's period label as bold at size 15, and
        /// all other cells as normal. Setting Handled tells the grid to use this style. A null
        /// label or cell value falls to the normal style.
        /// </summary>
        private void dataGrid_QueryCellStyle(object sender, QueryCellStyleEventArgs e)
        {
            try
            {
                if (Periodo != null &&  e.CellValue != null &&  Periodo.Text.Equals(e.CellValue.ToString()))
                {
                    e.Style.FontAttribute = FontAttributes.Bold;
                    e.Style.FontSize = 15;
                    e.Handled = true;
                    return;
                }
                else
                {
                    e.Style.FontAttribute = FontAttributes.None;
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Posts each tracked period one at a time, awaiting each request, then leaves edit mode
        /// and reloads through Detalle. Detalle runs the timestamp check again and goes on to
        /// DatosPeriodos, which clears editados. With no tracked edits, only the reload happens.
        /// </summary>
        private async void sfAceptar_Clicked(object sender, EventArgs e)
        {
            // Each edited period's real and target values go to the server as the other edits do
            // (form body, XML reply); then the grid leaves edit mode and everything is reloaded.
            foreach (var p in editados)
            {
                // Builds the form body by hand: each key and value is URL-encoded and joined with
                // "&", so a space becomes "+". InvariantCulture keeps the formatting independent
                // of the device's culture.
                var values = new[]
                {
                    new { Key = "v_l_IdModelo", Value = IdModelo },
                    new { Key = "v_l_IdIndicador", Value = p.IdIndicador.ToString() },
                    new { Key = "v_l_IdPeriodo", Value = p.IdPeriodo.ToString() },
                    new { Key = "v_d_ValorReal", Value = p.ValorReal.ToString(CultureInfo.InvariantCulture) },
                    new { Key = "v_d_ValorMeta", Value = p.ValorMeta.ToString(CultureInfo.InvariantCulture) },
                }.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value));
                // A null encoding leaves StringContent on its default UTF-8, and the
                // form-urlencoded media type is set explicitly.
                var content = new StringContent(string.Join("&", values), null, "application/x-www-form-urlencoded");
                await new VerificarDatos().VerificaDatosWS("/wswelretro/wswelretro.asmx/EditarPeriodos_App", content, "Edición de Períodos");
            }
            lblPeriodos.Text = "Periodos";
            dataGrid.AllowEditing = false;
            opcionesGuardar.IsVisible = false;
            opcionesEditar.IsVisible = true;
            shimmer.IsActive = true;
            Detalle();
        }

        /// <summary>
        /// Asks for confirmation before dropping edits. Only the accept button gets a handler, and
        /// it is attached after the popup is pushed.
        /// </summary>
        private void sfCancelar_Clicked(object sender, EventArgs e)
        {
            ConfirmarAccion display = new ConfirmarAccion();
            display.LblTitle.Text = "Edición de Períodos";
            display.LblText.Text = "¿Desea cancelar la edición de los datos de los períodos?";
            display.BtnAceptar.Text = "Cancelar";
            display.BtnCancelar.Text = "Seguir editando";
            Navigation.PushPopupAsync(display, true);
            display.BtnAceptar.Clicked += async (s, a) =>
            {
                lblPeriodos.Text = "Periodos";
                dataGrid.AllowEditing = false;
                opcionesGuardar.IsVisible = false;
                opcionesEditar.IsVisible = true;
                shimmer.IsActive = true;
                // Reloads only the periods: per is rebuilt from the server and editados is
                // cleared, so unsaved values are discarded without reloading the header.
                DatosPeriodos();
            };
        }

        /// <summary>
        /// Puts the page back into its loading state and restarts from Detalle, skipping the
        /// ranges.
        /// </summary>
        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            controles.IsVisible = false;
            Mensaje.IsVisible = false;
            sfReintentar.IsVisible = false;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;
            ActIndicador.IsVisible = true;
            Detalle();
        }
    }
}
