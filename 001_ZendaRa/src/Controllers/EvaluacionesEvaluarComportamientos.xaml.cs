/*
 * Loads the behaviors of one competency for an evaluated person from a web service, shows them in
 * a Syncfusion list with a rating control per row, and posts the edited ratings back. The
 * constructor copies the ids from InfoNavegacion and reads the theme, and OnAppearing, the retry
 * button and the save button each run Conexion on a background thread. Conexion rebuilds the
 * static competencias collection, then hands it to the list on the main thread. Swiping a row
 * records its position in itemIndex, and the tap icon then reads itemIndex to open the
 * scale-description popup for that row. Rating changes are written into competencias and only
 * reach the server when btnEditar_Clicked joins them into semicolon lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using System.Collections.ObjectModel;
using ZendaRa.ViewModel;
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using Newtonsoft.Json;
using System.Net.Http;
using System.Globalization;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class EvaluacionesEvaluarComportamientos : ContentPage
    {
        /// <summary>
        /// All but IdModeloSeleccionado, TipoObjeto and Administrador are sent as form fields to
        /// both web-service calls. Those three are only passed to the ObjetosModelo popup.
        /// </summary>
        public string IdModelo;
        public string IdModeloSeleccionado;
        /// <summary>
        /// Holds the NUMROW of the row last opened in the scale popup, as a string, so that the
        /// next load can scroll back to that row.
        /// </summary>
        public string idSeleccionado;
        public string TipoObjeto;
        public string Administrador;
        public string IdEvaluacion;
        public string IdEvaluador;
        public string IdEvaluado;
        public string IdCuestionario;
        public string Anno;
        public string Mes;
        public string IdCompetencia;

        /// <summary>
        /// Image names for the rating control, chosen by theme on each successful load. The
        /// selected names carry no extension, while the unselected name ends in .png.
        /// </summary>
        public string rating_sel_0, rating_sel_1, rating_sel_2, rating_sel_3, rating_sel_4, rating_sel_5, rating_unsel;
        public string Tema;
        public DateTime FechaInicio;
        public DateTime FechaFin;
        public string TimeStamp;
        /// <summary>
        /// Comes from info.PermiteEditar. It enables the save button and becomes each row's
        /// Habilitado flag.
        /// </summary>
        public bool Editable;

        /// <summary>
        /// Static, so every instance of this page shares it. Conexion replaces it on each load, the
        /// list binds to it, and the rating handler and save button read it.
        /// </summary>
        public static ObservableCollection<EvaluacionesCompetenciasEvaluadoComportamientosViewModel> competencias { get; set; }
        /// <summary>
        /// Rebuilt on every scale-popup request before the popup is pushed. The popup constructor
        /// is given only the behavior name and a label, not this collection.
        /// </summary>
        public static ObservableCollection<EvaluacionesEvaluarDescEscalasViewModel> valoresEscala { get; set; }

        /// <summary>
        /// Always started through Task.Run, so every change to controls is posted with
        /// Device.BeginInvokeOnMainThread. Any exception, including a failed request or
        /// deserialization, lands in the catch and shows the retry button.
        /// </summary>
        private async Task Conexion()
        {
            try
            {
                // A new collection is created before the request, so the rows from the previous
                // load are never appended to.
                competencias = new ObservableCollection<EvaluacionesCompetenciasEvaluadoComportamientosViewModel>();

                string url = "/wswelretro/wswelretro.asmx/EvalComp_Obtiene_Conductas_Competencias_Evaluado_App";
                // The field names are the parameters the service method expects. The same eight
                // ids are sent again, with the lists, when saving.
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IDEvaluacion", IdEvaluacion),
                    new KeyValuePair<string, string>("v_l_IDEvaluador", IdEvaluador),
                    new KeyValuePair<string, string>("v_l_IDEvaluado", IdEvaluado),
                    new KeyValuePair<string, string>("v_l_IDCuestionario", IdCuestionario),
                    new KeyValuePair<string, string>("v_l_Anno", Anno),
                    new KeyValuePair<string, string>("v_l_Mes", Mes),
                    new KeyValuePair<string, string>("v_l_Competencia", IdCompetencia)
                });

                ConexionWebService leeDatos = new ConexionWebService();
                var res = await leeDatos.ObtieneDatos(url, content, "Competencias");

                var objresult = JsonConvert.DeserializeObject<EvaluacionesCompetenciasEvaluadoComportamientosRoot>(res);
                // An empty table shows a message instead of the list, and no retry button is
                // offered in that case.
                if (objresult.data.Table.Count > 0)
                {
                    // Tema is the ColorTema application resource. Any other value, including null
                    // when the resource is missing, selects the default image set.
                    if (Tema == "Azul")
                    {
                        rating_sel_0 = "rating_sel_azul_0";
                        rating_sel_1 = "rating_sel_azul_1";
                        rating_sel_2 = "rating_sel_azul_2";
                        rating_sel_3 = "rating_sel_azul_3";
                        rating_sel_4 = "rating_sel_azul_4";
                        rating_sel_5 = "rating_sel_azul_5";
                        rating_unsel = "rating_unsel_azul.png";
                    }
                    else
                    {
                        rating_sel_0 = "rating_sel_0";
                        rating_sel_1 = "rating_sel_1";
                        rating_sel_2 = "rating_sel_2";
                        rating_sel_3 = "rating_sel_3";
                        rating_sel_4 = "rating_sel_4";
                        rating_sel_5 = "rating_sel_5";
                        rating_unsel = "rating_unsel.png";
                    }

                    for (int i = 0; i < objresult.data.Table.Count; i++)
                    {
                        // VerQuinto is true only when at least five scale values are to be shown.
                        // For example, 4 gives false and 5 gives true.
                        int EscalasMostrar = objresult.data.Table[i].ESCALASMOSTRAR;
                        bool ok = true;
                        if (EscalasMostrar < 5)
                        {
                            ok = false;
                        }
                        // The comment, behavior and check sections are always created hidden by
                        // this page.
                        bool okcomen = false;
                        bool okconducta = false;
                        // Rows are editable only when the page was opened with PermiteEditar.
                        // Otherwise every row is disabled.
                        bool habilitado = true;
                        if (Editable == false)
                        {
                            habilitado = false;
                        }
                        bool okcheck = false;
                        string iconsource = "conductas.png";
                        competencias.Add(new EvaluacionesCompetenciasEvaluadoComportamientosViewModel
                        {
                            NUMROW = objresult.data.Table[i].NUMROW,
                            IDCONDUCTA = objresult.data.Table[i].IDCONDUCTA,
                            NOMBRECONDUCTA = objresult.data.Table[i].NOMBRECONDUCTA,
                            G117_IDNIVEL = objresult.data.Table[i].G117_IDNIVEL,
                            G117_PESO = objresult.data.Table[i].G117_PESO,
                            TIENEVALOR = objresult.data.Table[i].TIENEVALOR,
                            ESCALA = objresult.data.Table[i].ESCALA,
                            NIVEL = objresult.data.Table[i].NIVEL,
                            COLOR = "#" + objresult.data.Table[i].COLOR,
                            VALORESCALA1 = objresult.data.Table[i].VALORESCALA1,
                            VALORESCALA2 = objresult.data.Table[i].VALORESCALA2,
                            VALORESCALA3 = objresult.data.Table[i].VALORESCALA3,
                            VALORESCALA4 = objresult.data.Table[i].VALORESCALA4,
                            VALORESCALA5 = objresult.data.Table[i].VALORESCALA5,
                            ESCALASMOSTRAR = EscalasMostrar,
                            IconSource = iconsource,
                            ColorHexa = "#" + objresult.data.Table[i].COLOR,
                            Habilitado = habilitado,
                            rating_sel1 = rating_sel_1,
                            rating_sel2 = rating_sel_2,
                            rating_sel3 = rating_sel_3,
                            rating_sel4 = rating_sel_4,
                            rating_sel5 = rating_sel_5,
                            rating_unsel = rating_unsel,
                            VerQuinto = ok,
                            VerComentarios = okcomen,
                            VerConductas = okconducta,
                            VerCheck = okcheck
                        });
                    }
                    // The list is filled and scrolled on the main thread, because this code runs
                    // on a pool thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ActIndicador.IsVisible = false;
                        listaCompetencias.ItemsSource = competencias;
                        // The match compares NUMROW as text. The index comes from DisplayItems, so
                        // it reflects the list's current view. The loop does not stop at a match,
                        // so if several rows shared a NUMROW the last one would be selected.
                        if (!String.IsNullOrEmpty(idSeleccionado))
                        {
                            foreach (EvaluacionesCompetenciasEvaluadoComportamientosViewModel row in competencias)
                            {
                                if (row.NUMROW.ToString().Equals(idSeleccionado))
                                {
                                    var indices = listaCompetencias.DataSource.DisplayItems.IndexOf(row);
                                    listaCompetencias.CurrentItem = row;
                                    listaCompetencias.LayoutManager.ScrollToRowIndex(indices, true);
                                }
                            }
                        }
                        CompetenciasView.IsVisible = true;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // This branch and the catch clear the busy indicator, while the success
                        // branch hides ActIndicador instead.
                        BusyIndicator.IsBusy = false;
                        Mensaje.Text = "No hay datos para mostrar";
                    });
                }
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    BusyIndicator.IsBusy = false;
                    Mensaje.Text = "Ocurrió un problema al cargar los datos";
                    // The retry button appears only after an exception, not when the table is
                    // simply empty.
                    sfReintentar.IsVisible = true;
                });
            }
        }

        //Se utiliza para descripción de valores de la escala
        void datosEscala_BindingContextChanged(System.Object sender, System.EventArgs e)
        {
            // The tap gesture and image are set only for the first IconView that raises this event
            // on this page instance. Later calls do nothing. The command carries no row, so
            // VerDatosEscala relies on itemIndex.
            if (leftImage == null)
            {
                leftImage = sender as IconApp.IconView;
                var parent = leftImage.Parent as View;
                parent.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(VerDatosEscala)
                });
                leftImage.Source = "acercade.png";
            }
        }

        /// <summary>
        /// Uses itemIndex, which SwipeEnded sets to the swiped row's position in competencias. It
        /// starts at 0 before any swipe, and a value of -1 means no match, so nothing opens.
        /// </summary>
        private async void VerDatosEscala()
        {
            try
            {
                if (itemIndex >= 0)
                {
                    var objetoSeleccionado = competencias[itemIndex];

                    // Remembered so that Conexion can scroll back to this row after the page
                    // reloads.
                    idSeleccionado = objetoSeleccionado.NUMROW.ToString();

                    valoresEscala = new ObservableCollection<EvaluacionesEvaluarDescEscalasViewModel>();
                    // Each scale string is split on '-'. The first piece becomes Escala and the
                    // remaining pieces are rejoined with " - " as the description. For example,
                    // "Alto - Cumple - siempre" gives Escala "Alto " and Descripcion "Cumple  -
                    // siempre" after TrimStart. A string with no '-' makes valores[1] throw, the
                    // empty catch swallows it, and no popup opens.
                    if (!String.IsNullOrWhiteSpace(objetoSeleccionado.VALORESCALA1))
                    {
                        string[] valores = objetoSeleccionado.VALORESCALA1.Split('-');
                        string Valores = valores[1];
                        if (valores.Count() > 2)
                        {
                            for (int i = 2; i < valores.Count(); i++)
                            {
                                Valores = Valores + " - " + valores[i];
                            }
                        }
                        // Valor is the position on the scale. The icon and the white color are the
                        // same for every entry.
                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "1",
                            Escala = valores[0],
                            Descripcion = Valores.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF" //Blanco
                        });
                    }
                    // The second to fifth values follow the same parsing. A blank value adds no
                    // entry, so the Valor numbers in the popup can have gaps.
                    if (!String.IsNullOrWhiteSpace(objetoSeleccionado.VALORESCALA2))
                    {
                        string Valores = "";
                        string[] valores = objetoSeleccionado.VALORESCALA2.Split('-');
                        Valores = valores[1];
                        if (valores.Count() > 2)
                        {
                            for (int i = 2; i < valores.Count(); i++)
                            {
                                Valores = Valores + " - " + valores[i];
                            }
                        }
                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "2",
                            Escala = valores[0],
                            Descripcion = Valores.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF"
                        });
                    }
                    if (!String.IsNullOrWhiteSpace(objetoSeleccionado.VALORESCALA3))
                    {
                        string[] valores = objetoSeleccionado.VALORESCALA3.Split('-');
                        string Valores = valores[1];
                        if (valores.Count() > 2)
                        {
                            for (int i = 2; i < valores.Count(); i++)
                            {
                                Valores = Valores + " - " + valores[i];
                            }
                        }
                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "3",
                            Escala = valores[0],
                            Descripcion = Valores.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF"
                        });
                    }
                    if (!String.IsNullOrWhiteSpace(objetoSeleccionado.VALORESCALA4))
                    {
                        string[] valores = objetoSeleccionado.VALORESCALA4.Split('-');
                        string Valores = valores[1];
                        if (valores.Count() > 2)
                        {
                            for (int i = 2; i < valores.Count(); i++)
                            {
                                Valores = Valores + " - " + valores[i];
                            }
                        }
                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "4",
                            Escala = valores[0],
                            Descripcion = Valores.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF"
                        });
                    }
                    if (!String.IsNullOrWhiteSpace(objetoSeleccionado.VALORESCALA5))
                    {
                        string[] valores = objetoSeleccionado.VALORESCALA5.Split('-');
                        string Valores = valores[1];
                        if (valores.Count() > 2)
                        {
                            for (int i = 2; i < valores.Count(); i++)
                            {
                                Valores = Valores + " - " + valores[i];
                            }
                        }
                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "5",
                            Escala = valores[0],
                            Descripcion = Valores.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF"
                        });
                    }
                    // The popup receives the behavior name and the "Comportamientos" label.
                    EvaluacionesDescEscalas cdevaluar = new EvaluacionesDescEscalas(objetoSeleccionado.NOMBRECONDUCTA, "Comportamientos");
                    // Closes the swiped row before the popup is pushed.
                    listaCompetencias.ResetSwipe(false);
                    await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(cdevaluar);
                }

            }
            catch (Exception e)
            {
            }
        }

        //Guardar los cambios de los resultados de la evaluación
        async void btnEditar_Clicked(System.Object sender, System.EventArgs e)
        {
            // The list is hidden and the busy indicators are shown while saving. The reload at the
            // end makes the list visible again.
            CompetenciasView.IsVisible = false;
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;

            string URL = "/wswelretro/wswelretro.asmx/EvalComp_IncorporaComportamientosEvaluacion";

            // The lists start as null, and adding a string to null yields that string, so the
            // first row gives e.g. "12;". Entries are in competencias order, so position i in
            // every list refers to the same behavior.
            string competenciasList = null;
            string escalasList = null;
            string pesosList = null;
            string nivelesReq = null;


            foreach (EvaluacionesCompetenciasEvaluadoComportamientosViewModel competenc in competencias)
            {
                competenciasList = competenciasList + competenc.IDCONDUCTA.ToString() + ";";
                escalasList = escalasList + competenc.ESCALA.ToString() + ";";
                pesosList = pesosList + competenc.G117_PESO.ToString() + ";";
                nivelesReq = nivelesReq + competenc.G117_IDNIVEL.ToString() + ";";
            }

            // An empty list has nothing to send, so the page is only loaded again.
            if (competenciasList == null)
            {
                await Task.Run(Conexion);
                return;
            }
            // This drops the trailing ';'. With behaviors 12 and 15 rated 3 and 0, the lists
            // become "12;15" and "3;0". It depends on the empty-list check above, because
            // Remove(-1) would throw on an empty string.
            competenciasList = competenciasList.Remove(competenciasList.Length - 1);
            escalasList = escalasList.Remove(escalasList.Length - 1);
            pesosList = pesosList.Remove(pesosList.Length - 1);
            nivelesReq = nivelesReq.Remove(nivelesReq.Length - 1);

            var pairs = new[]
            {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IDEvaluacion", IdEvaluacion),
                    new KeyValuePair<string, string>("v_l_IDEvaluador", IdEvaluador),
                    new KeyValuePair<string, string>("v_l_IDEvaluado", IdEvaluado),
                    new KeyValuePair<string, string>("v_l_IDCuestionario", IdCuestionario),
                    new KeyValuePair<string, string>("v_l_Anno", Anno),
                    new KeyValuePair<string, string>("v_l_Mes", Mes),
                    new KeyValuePair<string, string>("v_l_Competencia", IdCompetencia),
                    new KeyValuePair<string, string>("v_s_ListConductas", competenciasList),
                    new KeyValuePair<string, string>("v_s_ListEscalasConducta", escalasList),
                    new KeyValuePair<string, string>("v_s_ListPesosConducta", pesosList),
                    new KeyValuePair<string, string>("v_s_ListNivelReqConducta", nivelesReq),
            };
            // Each key and value is percent-encoded, so ';' is sent as %3B and spaces as '+'. A
            // null value encodes to null and is sent as "key=".
            var encodedContent = string.Join("&", pairs.Select(i => System.Net.WebUtility.UrlEncode(i.Key) + "=" + System.Net.WebUtility.UrlEncode(i.Value)));
            var content = new StringContent(encodedContent, Encoding.UTF8, "application/x-www-form-urlencoded");

            VerificarDatos Subir = new VerificarDatos();
            // The returned result is not checked. The page reloads from the server whatever the
            // outcome.
            await Subir.VerificaDatosWS(URL, content, "Actualizar evaluación");

            // The reload shows the values the server now holds and makes the list visible again.
            await Task.Run(Conexion);
        }

        //Boton de modelo
        async void btnModelos_Clicked(System.Object sender, System.EventArgs e)
        {
            // Opens the model-objects popup with the model ids and the role passed in through
            // navigation.
            ObjetosModelo page = new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador);
            await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
        }

        private void listaCompetencias_SwipeStarted(System.Object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
        }

        /// <summary>
        /// Converts the swiped row into its index in competencias, which VerDatosEscala reads
        /// later. The lookup uses reference equality, and IndexOf of a null match returns -1.
        /// </summary>
        private void listaCompetencias_SwipeEnded(System.Object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            var data = e.ItemData as EvaluacionesCompetenciasEvaluadoComportamientosViewModel;
            var items = competencias;
            int index = items.IndexOf(items.FirstOrDefault(itemData => itemData == data));
            itemIndex = index;
        }

        private IconApp.IconView leftImage, rightImage;
        /// <summary>
        /// Defaults to 0, so a tap before any swipe opens the first row.
        /// </summary>
        private int itemIndex;

        void IconView_BindingContextChanged(System.Object sender, System.EventArgs e)
        {
        }

        private SearchBar searchBar;
        /// <summary>
        /// Keeps the sender so filtrarLista can read its text. The filter is installed only once
        /// the list has a DataSource, meaning after a load has set ItemsSource.
        /// </summary>
        void filterText_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listaCompetencias.DataSource != null)
            {
                listaCompetencias.DataSource.Filter = filtrarLista;
                listaCompetencias.DataSource.RefreshFilter();
            }
        }

        /// <summary>
        /// A case-insensitive substring match on the behavior name. Null text shows every row, and
        /// empty text also matches every row, because Contains("") is true. For example, "lider"
        /// matches "Liderazgo".
        /// </summary>
        private bool filtrarLista(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }
            else if ((obj as EvaluacionesCompetenciasEvaluadoComportamientosViewModel).NOMBRECONDUCTA.ToString().ToLower().Contains(searchBar.Text.ToLower()))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Only updates memory: the rating is copied into ESCALA of every row with the same
        /// IDCONDUCTA, and nothing is sent until the save button is pressed.
        /// </summary>
        private void rating_ValueChanged(System.Object sender, Syncfusion.SfRating.XForms.ValueEventArgs e)
        {
            EvaluacionesCompetenciasEvaluadoComportamientosViewModel comp = (sender as Syncfusion.SfRating.XForms.SfRating).BindingContext as EvaluacionesCompetenciasEvaluadoComportamientosViewModel;
            Int32 calif = (Int32)e.Value; //Valor de la calificación en la escala (valor del rating en este caso de 1 a 5)
            foreach(EvaluacionesCompetenciasEvaluadoComportamientosViewModel row in competencias)
            {
                if(comp.IDCONDUCTA == row.IDCONDUCTA)
                {
                    row.ESCALA = calif;
                }
            }
        }

        /// <summary>
        /// Returns null when the key is missing, because TryGetValue leaves value null.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            object value;
            Application.Current.Resources.TryGetValue(keyName, out value);
            return value;
        }

        /// <summary>
        /// Shows the busy state again and retries the whole load.
        /// </summary>
        private async void sfReintentar_Clicked(System.Object sender, System.EventArgs e)
        {
            CompetenciasView.IsVisible = false;
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;
            await Task.Run(Conexion);
        }

        /// <summary>
        /// The data is reloaded on every appearance, and base.OnAppearing runs only after the load
        /// finishes.
        /// </summary>
        protected async override void OnAppearing()
        {
            CompetenciasView.IsVisible = false;
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;
            await Task.Run(Conexion);
            base.OnAppearing();
        }

        /// <summary>
        /// InitializeComponent must run first, because the controls assigned below are created from
        /// the XAML.
        /// </summary>
        public EvaluacionesEvaluarComportamientos(InfoNavegacion info)
        {
            InitializeComponent();

            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            // The generic reference fields of InfoNavegacion supply the evaluation, evaluator,
            // evaluated-person and questionnaire ids in this mapping.
            IdEvaluacion = info.IdReferencia3;
            IdEvaluador = info.IdReferencia2;
            IdEvaluado = info.IdResponsable;
            IdCuestionario = info.IdReferencia;
            IdCompetencia = info.IdCompetencia;
            Anno = info.Anno;
            Mes = info.Mes;
            FechaInicio = info.FechaInicial;
            FechaFin = info.FechaFinal;
            xfImage.Source = info.FotoResponsable;
            nombreEvaluado.Text = info.UsuarioFicha;
            Puesto.Text = info.Puesto;
            Editable = info.PermiteEditar;
            // With PermiteEditar false the save button stays disabled, so btnEditar_Clicked cannot
            // post changes.
            btnEditar.IsEnabled = Editable;
            // Read once here, so a theme change only takes effect for pages created afterwards.
            Tema = (string)GetResourceValue("ColorTema");
        }
    }
}
