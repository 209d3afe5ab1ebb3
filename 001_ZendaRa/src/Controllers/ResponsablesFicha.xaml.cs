/*
 * Builds a person's detail page from four web-service calls and fills its gauges, labels and
 * photo. The calls fetch the person's general data and photo, their compliance percentages, a
 * model's list of ranges, and their activity, task and indicator lists. Each call posts form
 * fields built from the static IdModelo, IdResponsable and Usuario, so these must be set before
 * any fetch runs. The compliance method colors each gauge by matching its value against the static
 * rangos list, so ObtieneRangos must have filled rangos before that colouring runs. The parent
 * ResponsablesFichaTabs page gets overdue counts as badges, and gauge taps are passed on to it.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFicha : ContentPage
    {
        #region Variables_Globales
        /// <summary>
        /// Static, so every instance of this page and any other class share one copy; each fetch
        /// below replaces its collection with a new one before the request.
        /// </summary>
        public static ObservableCollection<ResponsablesCumplimientosViewModel> cump { get; set; }
        public static ObservableCollection<RangosViewModel> rangos { get; set; }
        public static ObservableCollection<ResponsablesFichaViewModel> ficha { get; set; }

        /// <summary>
        /// Compliance values as read from the first row of the compliance response; they are shown
        /// with a "%" suffix and stay static so other pages can read the last loaded values.
        /// </summary>
        public static Double cumpGeneral { get; set; }
        public static Double cumpIndicadores { get; set; }
        public static Double cumpTareas { get; set; }
        public static Double cumpCompetencias { get; set; }
        public static Double cumpActividades { get; set; }
        /// <summary>
        /// Sent as request parameters by the fetch methods; the last page to set them wins because
        /// they are static.
        /// </summary>
        public static string IdResponsable { get; set; }
        public static string IdModelo { get; set; }
        public static string IdModeloSeleccionado { get; set; }
        public static string Usuario { get; set; }
        public static string NombreFuncionario { get; set; }
        public static string PuestoFuncionario { get; set; }
        public static string IdPuesto { get; set; }
        public static string Desempenno { get; set; }
        public static string Administrador { get; set; }
        public static string IdGrupo { get; set; }
        public static ImageSource FotoResponsable { get; set; }
        #endregion

        #region Globales_Funciones
        /// <summary>
        /// Decoded photo bytes, kept in a field because the image stream factories that read them
        /// run later, whenever an image is loaded.
        /// </summary>
        byte[] Base64Stream;
        private bool porcActividades;
        private bool porcTareas;
        /// <summary>
        /// Looks the key up in the application resource dictionary; TryGetValue leaves value null
        /// when the key is absent, so callers get null rather than an exception.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            object value;
            Application.Current.Resources.TryGetValue(keyName, out value);
            return value;
        }
        #endregion

        #region Obtiene_Actividades_Tareas_Indicadores_DelResponsable
        /// <summary>
        /// Posts the model and person ids, then counts overdue items per list and pushes each count
        /// to the parent tab page as a badge. Any exception while fetching, parsing or counting
        /// ends in the catch, which shows a retry message instead of badges.
        /// </summary>
        async Task ObtieneObjetos()
        {
            try
            {
                string getURL = ("/wswelretro/wswelretro.asmx/Obtiene_EntidadesResponsable_App");
                FormUrlEncodedContent Parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable),
                });
                Conexiones.ConexionWebService Conexion = new Conexiones.ConexionWebService();
                string response = await Conexion.ObtieneDatos(getURL, Parametros, "Actividades");
                ResponsablesEntidadesModelRootObject Objetos = JsonConvert.DeserializeObject<ResponsablesEntidadesModelRootObject>(response);
                int CountActividades = Objetos.data.Actividades.Count;
                int CountTareas = Objetos.data.Tareas.Count;
                int CountIndicadores = Objetos.data.Indicadores.Count;
                // The badge counts go to the page that hosts this one; the cast gives null if the
                // parent is any other type, and using it then throws into the catch.
                ResponsablesFichaTabs Pagepadre = this.Parent as ResponsablesFichaTabs;

                // Badges are only updated for non-empty lists, so an empty list leaves whatever
                // badge the parent already shows.
                if (CountActividades > 0)
                {
                    int retrasos = 0;
                    for (int i = 0; i < CountActividades; i++)
                    {
                        var terminafecha = Objetos.data.Actividades[i].FechaFinal;
                        // An activity is late when the current time is past its end date and it is
                        // below 100. Example: due yesterday at 80 gives TotalDays near 1, greater
                        // than 0, and 80 < 100, so it counts; due later today gives a negative
                        // span and does not. DateTime.Now includes the time of day, so the cut-off
                        // is the exact end instant, not the end of that day.
                        if ((DateTime.Now - terminafecha).TotalDays > 0 && Objetos.data.Actividades[i].Cumplimiento < 100)
                        {
                            retrasos++;
                        }
                    }
                    Pagepadre.ActualizarBadges("Act", retrasos);
                }
                if (CountTareas > 0)
                {
                    int retrasos = 0;
                    for (int i = 0; i < CountTareas; i++)
                    {
                        var terminafecha = Objetos.data.Tareas[i].FechaFinal;
                        // Same lateness rule as for activities, applied to the task list.
                        if ((DateTime.Now - terminafecha).TotalDays > 0 && Objetos.data.Tareas[i].Cumplimiento < 100)
                        {
                            retrasos++;
                        }
                    }
                    Pagepadre.ActualizarBadges("Tareas", retrasos);
                }
                if (CountIndicadores > 0)
                {
                    int retrasos = 0;
                    for (int i = 0; i < CountIndicadores; i++)
                    {
                        // Indicators have no end date here; every indicator below 100 is counted,
                        // whatever its date.
                        if (Objetos.data.Indicadores[i].CUMPLIMIENTO < 100)
                        {
                            retrasos++;
                        }
                    }
                    Pagepadre.ActualizarBadges("Ind", retrasos);
                }
            }
            catch
            {
                // Awaited on the main thread, so the busy indicator is hidden and the message
                // shown before this method returns.
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "Ocurrió un problema, por favor intente de nuevo.";
                });
            }

        }
        #endregion

        #region Obtiene_Rangos
        /// <summary>
        /// Loads the list of ranges for IdModelo; ObtieneCumplimientos later uses each range's
        /// FRONTERA, RELACION and COLORHEXA to color the gauges. On failure a popup is pushed
        /// instead of the label message the other fetches use.
        /// </summary>
        async Task ObtieneRangos()
        {
            try
            {
                // Replaced before the request, so a failed call leaves rangos empty rather than
                // holding an earlier model's ranges.
                rangos = new ObservableCollection<RangosViewModel>();
                string getURL = ("/wswelretro/wswelretro.asmx/Obtiene_Rangos_App");
                FormUrlEncodedContent Parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdTipo", "1"),
                    new KeyValuePair<string, string>("v_l_IdReferencia",IdModelo),
                });
                Conexiones.ConexionWebService Conexion = new Conexiones.ConexionWebService();
                string response = await Conexion.ObtieneDatos(getURL, Parametros, "Rangos");
                RangosRootObject Objetos = JsonConvert.DeserializeObject<RangosRootObject>(response);
                int totalobjetos = Objetos.data.Rangos.Count;
                for (int i = 0; i < totalobjetos; i++)
                {
                    // Each range is copied field by field; FRONTERA is a boundary value, RELACION
                    // the comparison operator as text, and COLORHEXA the hex color applied when
                    // the comparison holds.
                    rangos.Add(new RangosViewModel
                    {
                        IDMODELO = Objetos.data.Rangos[i].IDMODELO,
                        NOMBRE = Objetos.data.Rangos[i].NOMBRE,
                        DESCRIPCION = Objetos.data.Rangos[i].DESCRIPCION,
                        FRONTERA = Objetos.data.Rangos[i].FRONTERA,
                        RELACION = Objetos.data.Rangos[i].RELACION,
                        COLORHEXA = Objetos.data.Rangos[i].COLORHEXA,
                    });
                }
            }
            catch (Exception ex)
            {
                MensajeNotificacion close = new MensajeNotificacion("E", "Ocurrió un problema procesando los parámetros del modelo.");
                await Navigation.PushPopupAsync(close, true);
            }
        }
        #endregion

        #region ObtieneDatosGenerales
        /// <summary>
        /// Fetches the person's name, post and photo and shows them. Only the first entry of
        /// Responsables is read. Every UI change runs inside an awaited main-thread call, so an
        /// empty list or bad image data still reaches this method's catch.
        /// </summary>
        async Task ObtieneDatosGenerales()
        {
            try
            {
                ficha = new ObservableCollection<ResponsablesFichaViewModel>();
                string getURL = ("/wswelretro/wswelretro.asmx/Obtiene_FichaResponsable_App");
                FormUrlEncodedContent Parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable),
                    new KeyValuePair<string, string>("v_l_IdUsuario", "0"),
                    new KeyValuePair<string, string>("v_s_UsuarioRel", Usuario),
                    new KeyValuePair<string, string>("v_b_ObtieneImagen","true"),
                });
                Conexiones.ConexionWebService Conexion = new Conexiones.ConexionWebService();
                string response = await Conexion.ObtieneDatos(getURL, Parametros, "Panel de Responsable");
                ResponsablesFichaRootObject Objetos = JsonConvert.DeserializeObject<ResponsablesFichaRootObject>(response);
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    if (!String.IsNullOrWhiteSpace(Objetos.data.Responsables[0].Imagen))
                    {
                        // Convert.FromBase64String throws FormatException on text that is not
                        // valid Base64; that exception travels through the awaited call into the
                        // catch.
                        Base64Stream = Convert.FromBase64String(Objetos.data.Responsables[0].Imagen);
                        // Each factory returns a new MemoryStream over the same bytes, so the
                        // static FotoResponsable and the page image never share a stream position.
                        FotoResponsable = ImageSource.FromStream(() => { return new MemoryStream(Base64Stream); });
                        xfImage.Source = ImageSource.FromStream(() => { return new MemoryStream(Base64Stream); });
                    }
                    else
                    {
                        // With no image text the bundled default picture is used for both the
                        // shared source and this page.
                        FotoResponsable = ImageSource.FromFile("responsable.png");
                        xfImage.Source = ImageSource.FromFile("responsable.png");
                    }
                    NombreFuncionario = Objetos.data.Responsables[0].Nombre;
                    PuestoFuncionario = Objetos.data.Responsables[0].Puesto;
                    // Stored statically alongside the name and post so other pages can read them
                    // after this load.
                    IdPuesto = Objetos.data.Responsables[0].IdPuesto;
                    Nombre.Text = NombreFuncionario;
                    Puesto.Text = PuestoFuncionario;
                    // The controls appear and the activity indicator hides only on success; on
                    // failure the catch hides BusyIndicator instead and leaves these untouched.
                    controles.IsVisible = true;
                    ActIndicador.IsVisible = false;
                });
            }
            catch (Exception e)
            {
                // Not awaited, so the method returns before the error text is actually shown.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "No fue posible obtener los datos generales del responsable";
                });
            }
        }
        #endregion

        #region ObtieneCumplimientos
        /// <summary>
        /// Loads the person's compliance percentages, stores them statically, then on the main
        /// thread colors each gauge from the ranges and writes values and percentage labels.
        /// </summary>
        async Task ObtieneCumplimientos()
        {
            try
            {
                cump = new ObservableCollection<ResponsablesCumplimientosViewModel>();
                string getURL = ("/wswelretro/wswelretro.asmx/Obtiene_CumplimientosResponsable_App");
                FormUrlEncodedContent Parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable),
                });
                Conexiones.ConexionWebService Conexion = new Conexiones.ConexionWebService();
                string response = await Conexion.ObtieneDatos(getURL, Parametros, "Cumplimientos");
                ResponsablesCumplimientosRootObject Objetos = JsonConvert.DeserializeObject<ResponsablesCumplimientosRootObject>(response);

                // With no rows the person has nothing to show: a warning popup is pushed, this
                // page is popped, and the return stops the Table1[0] reads below.
                if (Equals(Objetos.data.Table1.Count, 0))
                {
                    MensajeNotificacion close = new MensajeNotificacion("W", "No hay datos de cumplimiento relacionados al responsable seleccionado.");
                    await Navigation.PushPopupAsync(close, true);
                    await Navigation.PopAsync();
                    return;
                }

                // cump ends up holding a single entry built from the first row; any further rows
                // are ignored.
                cump.Add(new ResponsablesCumplimientosViewModel
                {
                    CUMP_TAREAS = Objetos.data.Table1[0].CUMP_TAREAS,
                    CUMP_ACTIVIDADES = Objetos.data.Table1[0].CUMP_ACTIVIDADES,
                    CUMP_INDICADORES = Objetos.data.Table1[0].CUMP_INDICADORES,
                    CUMP_COMPETENCIAS = Objetos.data.Table1[0].CUMP_COMPETENCIAS,
                    CUMP_GENERAL = Objetos.data.Table1[0].CUMP_GENERAL
                });
                cumpIndicadores = Objetos.data.Table1[0].CUMP_INDICADORES;
                cumpCompetencias = Objetos.data.Table1[0].CUMP_COMPETENCIAS;
                cumpTareas = Objetos.data.Table1[0].CUMP_TAREAS;
                cumpActividades = Objetos.data.Table1[0].CUMP_ACTIVIDADES;
                cumpGeneral = Objetos.data.Table1[0].CUMP_GENERAL;
                // Per-gauge trackers start at the gauge's own value. The _menor ones record the
                // smallest boundary applied so far by "<" or "<=" ranges, the _mayor ones the
                // largest applied by ">" or ">=" ranges.
                double cumpGeneral_mayor = cumpGeneral;
                double cumpGeneral_menor = cumpGeneral;
                double cumpInd_mayor = cumpIndicadores;
                double cumpInd_menor = cumpIndicadores;
                double cumpComp_mayor = cumpCompetencias;
                double cumpComp_menor = cumpCompetencias;
                double cumpTareas_mayor = cumpTareas;
                double cumpTareas_menor = cumpTareas;
                double cumpAct_mayor = cumpActividades;
                double cumpAct_menor = cumpActividades;
                // Queued without awaiting, so this work runs after the method has returned and
                // reads rangos as it is at that moment. Exceptions thrown inside it are outside
                // this try and do not reach the catch below.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Each range is tested against all five values, so one pass over rangos colors
                    // every gauge; the result does not depend on range order within one operator
                    // family.
                    foreach (var dr in rangos)
                    {
                        switch (dr.RELACION)
                        {
                            // A "<" range applies only when the value lies below its boundary.
                            // Among matching ranges the smallest boundary wins. Example: value 45
                            // with "<" 80 yellow and "<" 50 red: 80 applies first, setting menor
                            // to 80; then 50 <= 80, so red replaces it, and in the other order 80
                            // <= 50 fails and red stays.
                            case "<":
                                if (cumpGeneral < dr.FRONTERA)
                                {
                                    // The first matching range can never pass the boundary test,
                                    // because its boundary is above the starting tracker value.
                                    // The gray check lets it through while the pointer still has
                                    // its gray color.
                                    if (dr.FRONTERA <= cumpGeneral_menor || BarPointer.Color == Color.FromHex("808080"))
                                    {
                                        BarPointer.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpGeneral_menor = dr.FRONTERA;
                                    }
                                }
                                if (cumpIndicadores < dr.FRONTERA)
                                {
                                    if (dr.FRONTERA <= cumpInd_menor || rangeIndicadores.Color == Color.FromHex("757575"))
                                    {
                                        rangeIndicadores.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpInd_menor = dr.FRONTERA;
                                    }
                                }
                                if (cumpCompetencias < dr.FRONTERA)
                                {
                                    if (dr.FRONTERA <= cumpComp_menor || rangeCompetencias.Color == Color.FromHex("757575"))
                                    {
                                        rangeCompetencias.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpComp_menor = dr.FRONTERA;
                                    }
                                }
                                if (cumpTareas < dr.FRONTERA)
                                {
                                    if (dr.FRONTERA <= cumpTareas_menor || rangeTareas.Color == Color.FromHex("757575"))
                                    {
                                        rangeTareas.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpTareas_menor = dr.FRONTERA;
                                    }
                                }
                                if (cumpActividades < dr.FRONTERA)
                                {
                                    if (dr.FRONTERA <= cumpAct_menor || rangeActividades.Color == Color.FromHex("757575"))
                                    {
                                        rangeActividades.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpAct_menor = dr.FRONTERA;
                                    }
                                }

                                break;
                            // Same rule as "<" but inclusive. A boundary equal to the value also
                            // passes the tracker test, since menor starts at that value.
                            case "<=":
                                if (cumpGeneral <= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA <= cumpGeneral_menor || BarPointer.Color == Color.FromHex("808080"))
                                    {
                                        BarPointer.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpGeneral_menor = dr.FRONTERA;
                                    }
                                }
                                if (cumpIndicadores <= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA <= cumpInd_menor || rangeIndicadores.Color == Color.FromHex("757575"))
                                    {
                                        rangeIndicadores.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpInd_menor = dr.FRONTERA;
                                    }
                                }
                                if (cumpCompetencias <= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA <= cumpComp_menor || rangeCompetencias.Color == Color.FromHex("757575"))
                                    {
                                        cumpComp_menor = dr.FRONTERA;
                                        rangeCompetencias.Color = Color.FromHex(dr.COLORHEXA);
                                    }
                                }
                                if (cumpTareas <= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA <= cumpTareas_menor || rangeTareas.Color == Color.FromHex("757575"))
                                    {
                                        rangeTareas.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpTareas_menor = dr.FRONTERA;
                                    }
                                }
                                if (cumpActividades <= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA <= cumpAct_menor || rangeActividades.Color == Color.FromHex("757575"))
                                    {
                                        rangeActividades.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpAct_menor = dr.FRONTERA;
                                    }
                                }

                                break;
                            // Exact double equality: the color is applied without any tracker test
                            // and the trackers are not updated. A value of 49.999 therefore never
                            // matches a boundary of 50.
                            case "=":
                                if (cumpGeneral == dr.FRONTERA)
                                {
                                    BarPointer.Color = Color.FromHex(dr.COLORHEXA);
                                }
                                if (cumpIndicadores == dr.FRONTERA)
                                {
                                    rangeIndicadores.Color = Color.FromHex(dr.COLORHEXA);
                                }
                                if (cumpCompetencias == dr.FRONTERA)
                                {
                                    rangeCompetencias.Color = Color.FromHex(dr.COLORHEXA);
                                }
                                if (cumpTareas == dr.FRONTERA)
                                {
                                    rangeTareas.Color = Color.FromHex(dr.COLORHEXA);
                                }
                                if (cumpActividades == dr.FRONTERA)
                                {
                                    rangeActividades.Color = Color.FromHex(dr.COLORHEXA);
                                }

                                break;
                            // A ">" range applies when the value lies above its boundary, and
                            // among matches the largest boundary wins. Example: value 85 with ">"
                            // 50 yellow and ">" 80 green gives green in either order. Once a gauge
                            // is colored by one family, a range of the other family no longer
                            // passes the gray check and, with untouched trackers, its boundary
                            // test, so the first family to match keeps the gauge.
                            case ">":
                                if (cumpGeneral > dr.FRONTERA)
                                {
                                    // The general pointer uses a strict comparison while the four
                                    // category gauges use >=, so between two equal boundaries the
                                    // general pointer keeps the first range and the category
                                    // gauges take the later one.
                                    if (dr.FRONTERA > cumpGeneral_mayor || BarPointer.Color == Color.FromHex("808080"))
                                    {
                                        BarPointer.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpGeneral_mayor = dr.FRONTERA;
                                    }
                                }
                                if (cumpIndicadores > dr.FRONTERA)
                                {
                                    if (dr.FRONTERA >= cumpInd_mayor || rangeIndicadores.Color == Color.FromHex("757575"))
                                    {
                                        rangeIndicadores.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpInd_mayor = dr.FRONTERA;
                                    }
                                }
                                if (cumpCompetencias > dr.FRONTERA)
                                {
                                    if (dr.FRONTERA >= cumpComp_mayor || rangeCompetencias.Color == Color.FromHex("757575"))
                                    {
                                        cumpComp_mayor = dr.FRONTERA;
                                        rangeCompetencias.Color = Color.FromHex(dr.COLORHEXA);
                                    }
                                }
                                if (cumpTareas > dr.FRONTERA)
                                {
                                    if (dr.FRONTERA >= cumpTareas_mayor || rangeTareas.Color == Color.FromHex("757575"))
                                    {
                                        rangeTareas.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpTareas_mayor = dr.FRONTERA;
                                    }
                                }
                                if (cumpActividades > dr.FRONTERA)
                                {
                                    if (dr.FRONTERA >= cumpAct_mayor || rangeActividades.Color == Color.FromHex("757575"))
                                    {
                                        rangeActividades.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpAct_mayor = dr.FRONTERA;
                                    }
                                }

                                break;
                            // Inclusive form of ">", sharing the same _mayor trackers, so ">" and
                            // ">=" ranges compete for the largest boundary together.
                            case ">=":
                                if (cumpGeneral >= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA >= cumpGeneral_mayor || BarPointer.Color == Color.FromHex("808080"))
                                    {
                                        BarPointer.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpGeneral_mayor = dr.FRONTERA;
                                    }
                                }
                                if (cumpIndicadores >= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA >= cumpInd_mayor || rangeIndicadores.Color == Color.FromHex("757575"))
                                    {
                                        rangeIndicadores.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpInd_mayor = dr.FRONTERA;
                                    }
                                }
                                if (cumpCompetencias >= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA >= cumpComp_mayor || rangeCompetencias.Color == Color.FromHex("757575"))
                                    {
                                        cumpComp_mayor = dr.FRONTERA;
                                        rangeCompetencias.Color = Color.FromHex(dr.COLORHEXA);
                                    }
                                }
                                if (cumpTareas >= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA >= cumpTareas_mayor || rangeTareas.Color == Color.FromHex("757575"))
                                    {
                                        rangeTareas.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpTareas_mayor = dr.FRONTERA;
                                    }
                                }
                                if (cumpActividades >= dr.FRONTERA)
                                {
                                    if (dr.FRONTERA >= cumpAct_mayor || rangeActividades.Color == Color.FromHex("757575"))
                                    {
                                        rangeActividades.Color = Color.FromHex(dr.COLORHEXA);
                                        cumpAct_mayor = dr.FRONTERA;
                                    }
                                }

                                break;
                            // A RELACION string other than these five operators leaves every gauge
                            // unchanged for that range.
                            default:
                                break;
                        }
                    }
                    // Values are assigned after the coloring loop, so a gauge no range matched
                    // keeps its gray color but still shows its value.
                    rangeIndicadores.Value = cumpIndicadores;
                    rangeCompetencias.Value = cumpCompetencias;
                    rangeTareas.Value = cumpTareas;
                    rangeActividades.Value = cumpActividades;
                    BarPointer.Value = cumpGeneral;
                    // Two decimals with a "%" suffix, e.g. 87.456 becomes "87.46%". The decimal
                    // separator follows the current culture, since ToString is given no culture.
                    Cumplimiento.Text = cumpGeneral.ToString("0.00") + "%";
                    CumpIndicadoresPorc.Text = cumpIndicadores.ToString("0.00") + "%";
                    CumpCompetenciasPorc.Text = cumpCompetencias.ToString("0.00") + "%";
                    CumpTareasPorc.Text = cumpTareas.ToString("0.00") + "%";
                    CumpActividadesPorc.Text = cumpActividades.ToString("0.00") + "%";
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "No fue posible obtener los datos de cumplimiento del responsable";
                });
            }
        }
        #endregion
        /// <summary>
        /// Passes the tap on to the parent tab page through cambiarIndicadores. The parent must be
        /// a ResponsablesFichaTabs, or the call throws a NullReferenceException.
        /// </summary>
        private void indicadoresGauge_Tapped(object sender, EventArgs e)
        {
            ResponsablesFichaTabs Pagepadre = this.Parent as ResponsablesFichaTabs;
            Pagepadre.cambiarIndicadores();
        }

        /// <summary>
        /// Same forwarding as the indicators gauge, calling cambiarCompetencias on the parent tab
        /// page.
        /// </summary>
        private void competenciasGauge_Tapped(object sender, EventArgs e)
        {
            ResponsablesFichaTabs Pagepadre = this.Parent as ResponsablesFichaTabs;
            Pagepadre.cambiarCompetencias();
        }

        /// <summary>
        /// Same forwarding, calling cambiarActividades on the parent tab page.
        /// </summary>
        private void actividadesGauge_Tapped(object sender, EventArgs e)
        {
            ResponsablesFichaTabs Pagepadre = this.Parent as ResponsablesFichaTabs;
            Pagepadre.cambiarActividades();
        }
    }
}
