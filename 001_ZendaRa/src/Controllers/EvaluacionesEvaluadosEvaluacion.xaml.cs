/*
 * Lists the people assessed in one evaluation period, lets the user filter them, open each one's
 * evaluation or profile, and view or save the evaluation's observations. The constructor copies
 * the navigation data into fields. OnAppearing sets grouping and sorting by Dependencia, then
 * calls Conexion. Conexion fetches the rows, asks ObtienePuesto for each person's post and
 * department one at a time, fills the static evaluados collection and then lets ObtieneFotos
 * replace the default pictures. Tapping a row records IdSeleccionado, and swiping records
 * itemIndex for InfoResponsable. The observaciones field holds the observations text that is
 * loaded, saved and restored.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EvaluacionesEvaluadosEvaluacion : ContentPage
    {
        /// <summary>
        /// Period and identifier values copied from the InfoNavegacion in the constructor and
        /// reused in every web request and in the navigation data passed to the next pages.
        /// </summary>
        public string IdModelo, IdEvaluacion, IdEvaluador, IdGrupo, Mes, Anno, TimeStamp;
        public DateTime FechaInicio, FechaFin;

        /// <summary>
        /// Static, so every instance of this page shares one list. Conexion replaces it with a new
        /// collection on each load before filling it.
        /// </summary>
        public static ObservableCollection<EvaluadosEvaluacionViewModel> evaluados { get; set; }
        public string IdUsuario;
        public string IdModeloSeleccionado;
        public string TipoObjeto;
        public string Administrador, IdSeleccionado, IdResponsable;
        public bool PeriodoEvaluacionNuevo;
        /// <summary>
        /// Position in evaluados of the last swiped row, set by listaEvaluados_SwipeEnded and read
        /// by InfoResponsable.
        /// </summary>
        private int itemIndex;
        /// <summary>
        /// Tracks whether the observations panel is open, so btnExpand_Clicked knows which way to
        /// animate.
        /// </summary>
        private bool Expandido;
        private bool PermiteEditar;
        private IconApp.IconView imagenInfo;
        SearchBar searchBar;
        /// <summary>
        /// Last observations text loaded from the server or saved successfully. btnCancelar_Clicked
        /// restores the editor to this value.
        /// </summary>
        string observaciones;

        public EvaluacionesEvaluadosEvaluacion(InfoNavegacion info)
        {
            InitializeComponent();
            nombre.Text = info.NombreObjeto;
            Mes = info.Mes;
            Anno = info.Anno;
            FechaInicio = info.FechaInicial;
            FechaFin = info.FechaFinal;
            var periodo = Mes + " - " + Anno;
            TimeStamp = info.TimeStamp;
            lblPeriodo.Text = string.Format("Período: {0}", periodo);
            lblFechaInicial.Text = string.Format("Fecha inicial: {0:dd/MM/yyyy}", FechaInicio);
            lblFechaFinal.Text = string.Format("Fecha final: {0:dd/MM/yyyy}", FechaFin);
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            IdEvaluacion = info.IdReferencia;
            IdEvaluador = info.IdReferencia2;
            IdGrupo = info.IdGrupo;
            IdResponsable = info.IdResponsable;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            Expandido = false;
            // Without edit permission the observations editor is disabled and the save and cancel
            // buttons are hidden, so the text can only be read.
            PermiteEditar = info.PermiteEditar;
            edtObservaciones.IsEnabled = PermiteEditar;
            btnGuardar.IsVisible = PermiteEditar;
            btnCancelar.IsVisible = PermiteEditar;
            PeriodoEvaluacionNuevo = info.PeriodoEvaluacionNuevo;
        }

        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            // Opens the model options popup with this page's model, selected model, object type
            // and administrator values.
            ObjetosModelo opciones = new ObjetosModelo(IdModelo,IdModeloSeleccionado,TipoObjeto,Administrador);

            await Navigation.PushPopupAsync(opciones);
        }


        private void listaEvaluados_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            
        }

        private void listaEvaluados_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            EvaluadosEvaluacionViewModel data = e.ItemData as EvaluadosEvaluacionViewModel;
            // Finds the swiped item by reference, so itemIndex points at the same row in evaluados
            // whether or not a filter is active.
            var i = evaluados.IndexOf(evaluados.FirstOrDefault((EvaluadosEvaluacionViewModel itemData) => itemData == data));
            itemIndex = i;
        }

        private async void InfoResponsable()
        {
            try
            {
                // Only a non-negative index is used. Any exception from reading the row or
                // navigating is swallowed, so a failed lookup leaves the page where it is.
                if (itemIndex >= 0)
                {
                    var data = evaluados[itemIndex];
                    // Opens the profile of the swiped person. It passes IdModelo as both model
                    // values and "0" as administrator, not the page's own selected model and
                    // administrator.
                    InfoNavegacion info = new InfoNavegacion()
                    {
                        IdModelo = IdModelo,
                        IdModeloSeleccionado = IdModelo,
                        UsuarioFicha = "",
                        IdResponsable = data.IDEVALUADO,
                        IdReferencia2 = "0",
                        Administrador = "0"
                    };
                    await Navigation.PushAsync(new ResponsablesFichaTabs(info));
                }
            }
            catch (Exception)
            {
            }
        }

        private void Info_BindingContextChanged(object sender, EventArgs e)
        {
            // Acts only while imagenInfo is null, so the tap gesture and icon are set on the first
            // IconView whose binding context changes. Later calls do nothing.
            if (imagenInfo == null)
            {
                imagenInfo = sender as IconApp.IconView;
                ((View)imagenInfo.Parent).GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(InfoResponsable) });
                imagenInfo.Source = "info.png";
            }
        }

        private async Task Conexion()
        {
            try
            {
                // Starts from an empty collection on each call, so a retry or a return to the page
                // does not append duplicates.
                evaluados = new ObservableCollection<EvaluadosEvaluacionViewModel>();
                string apiRoute = "/wswelretro/wswelretro.asmx/EvalComp_Obtiene_EVALUADOS_EVALUACION_App";
                var Parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IDEvaluacion", IdEvaluacion),
                    new KeyValuePair<string, string>("v_l_IDEvaluador", IdResponsable),
                    new KeyValuePair<string, string>("v_l_Anno", Anno),
                    new KeyValuePair<string, string>("v_l_Mes", Mes),
                    new KeyValuePair<string, string>("v_b_RecuperaImagen", "false"),
                });

                ConexionWebService ConexionEvaluados = new ConexionWebService();

                EvaluadosEvaluacionModelRoot res = JsonConvert.DeserializeObject<EvaluadosEvaluacionModelRoot>(await ConexionEvaluados.ObtieneDatos(apiRoute, Parametros, "Períodos aplicados"));

                // The observations text is read from the first row only, since the rows share one
                // evaluation.
                if (res.data.Table.Count > 0)
                {
                    observaciones = res.data.Table[0].OBSERVACIONES;
                    Device.BeginInvokeOnMainThread(() => edtObservaciones.Text = observaciones);
                    int i = 0;
                    while (i < res.data.Table.Count)
                    {
                        // Fully transparent colour in ARGB hex, because the alpha byte is 00.
                        string ColorEvaluado = "#00FFFFFF";
                        var IdEvaluado = res.data.Table[i].IDEVALUADO.ToString();
                        ImageSource imagen = ImageSource.FromFile("responsable.png");
                        // One request per person, awaited in turn, so ten rows mean ten sequential
                        // calls before the list is shown. If any call throws, the whole load falls
                        // into the catch below.
                        List<string> datosPuesto = await ObtienePuesto(IdEvaluado);
                        evaluados.Add(new EvaluadosEvaluacionViewModel()
                        {
                            NOMBRE = res.data.Table[i].NOMBRE,
                            IDEVALUADO = IdEvaluado,
                            ImageSource = imagen,
                            IDCUESTIONARIO = res.data.Table[i].IDCUESTIONARIO,
                            Puesto = datosPuesto[0],
                            Dependencia = datosPuesto[1],
                            ColorEvaluado = ColorEvaluado
                        });
                        i++;
                    }
                    // Control updates are made on the main thread because this method continues
                    // after awaits that may not resume there.
                    Device.BeginInvokeOnMainThread(() => {
                        listaEvaluados.ItemsSource = evaluados;
                        // IdSeleccionado is set when a row is tapped. On the load that follows a
                        // return from that evaluation, the list selects and scrolls to the same
                        // person.
                        if (!string.IsNullOrEmpty(IdSeleccionado))
                        {
                            foreach (var e in evaluados)
                            {
                                if (object.Equals(e.IDEVALUADO, IdSeleccionado))
                                {
                                    // The index comes from DisplayItems rather than evaluados,
                                    // because grouping and sorting change the displayed order.
                                    var index = listaEvaluados.DataSource.DisplayItems.IndexOf(e);
                                    listaEvaluados.CurrentItem = e;
                                    listaEvaluados.LayoutManager.ScrollToRowIndex(index, true);
                                }
                            }
                        }
                        ActIndicadorEvaluados.IsVisible = false;
                        EvaluadosView.IsVisible = true;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => {
                        BusyIndicatorEvaluados.IsBusy = false;
                        MensajeEvaluados.Text = "No hay datos para mostrar";
                    });
                   
                }

                // Pictures are fetched only after the list is shown, so rows first appear with the
                // default responsable.png image.
                if (evaluados.Count > 0)
                {
                    await ObtieneFotos();
                }
            }
            catch (Exception)
            {
                BusyIndicatorEvaluados.IsBusy = false;
                MensajeEvaluados.Text = "Ocurrió un problema al cargar los datos";
                MensajeEvaluados.IsVisible = true;
                btnReintentar.IsVisible = true;
            }
        }

        private async Task ObtieneFotos()
        {
            ConexionWebService ConexionImagen = new ConexionWebService();
            // Each person's picture is requested separately. A failure for one person is swallowed
            // inside the loop, which keeps the default image for that person and continues with
            // the rest.
            foreach (EvaluadosEvaluacionViewModel evaluado in evaluados)
            {
                try
                {
                    var ParametrosImagen = new FormUrlEncodedContent(new[]
                    {
                            new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                            new KeyValuePair<string, string>("v_l_IdRelacion", "10"),
                            new KeyValuePair<string, string>("v_l_IdReferencia", evaluado.IDEVALUADO),
                            new KeyValuePair<string, string>("v_l_Tipo2", "0"),
                            new KeyValuePair<string, string>("v_l_Referencia2", "0"),
                            new KeyValuePair<string, string>("v_l_IDImagen", "0"),
                            new KeyValuePair<string, string>("v_b_RecuperaBinario", "true"),
                    });

                    var apiRouteImagen = "/wswelretro/wswelretro.asmx/Obtiene_Imagenes_App";
                    ImagenesModelRootObject ResultadoImagen = JsonConvert.DeserializeObject<ImagenesModelRootObject>(await ConexionImagen.ObtieneDatos(apiRouteImagen, ParametrosImagen, "Imágenes"));
                    // The first image returned is base64 text. Its decoded bytes are kept in the
                    // closure, and each call of the stream factory wraps them in a new
                    // MemoryStream.
                    byte[] Base64Stream = Convert.FromBase64String(ResultadoImagen.data.Imagenes[0].Imagen);
                    evaluado.ImageSource = ImageSource.FromStream(() => new MemoryStream(Base64Stream));
                    
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Returns a two-element list, post at index 0 and department at index 1, which Conexion
        /// reads by position. Only the first responsible record in the reply is used.
        /// </summary>
        private async Task<List<string>> ObtienePuesto(string idEvaluado)
        {
            string apiRoute = "/wswelretro/wswelretro.asmx/Obtiene_FichaResponsable_App";
            var Parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", idEvaluado),
                    new KeyValuePair<string, string>("v_l_IdUsuario", "0"),
                    new KeyValuePair<string, string>("v_s_UsuarioRel", ""),
                    new KeyValuePair<string, string>("v_b_ObtieneImagen", "false"),
                });
            ConexionWebService ConexionFichaResponsable = new ConexionWebService();
            ResponsablesFichaRootObject resultado = JsonConvert.DeserializeObject<ResponsablesFichaRootObject>(await ConexionFichaResponsable.ObtieneDatos(apiRoute, Parametros, "Puesto"));
            return new List<string>() { resultado.data.Responsables[0].Puesto, resultado.data.Responsables[0].Dependencia};
        }


        private async void listaEvaluados_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Group header rows, which show a Dependencia value, carry no evaluated person and are
            // ignored.
            if (e.ItemType != Syncfusion.ListView.XForms.ItemType.GroupHeader)
            {
                var evaluado = e.ItemData as EvaluadosEvaluacionViewModel;
                // Remembered so the reload in OnAppearing, after coming back, can reselect this
                // person.
                IdSeleccionado = evaluado.IDEVALUADO;

                InfoNavegacion infoNavegacion = new InfoNavegacion()
                {
                    IdModelo = IdModelo,
                    UsuarioFicha = evaluado.NOMBRE,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    IdResponsable = evaluado.IDEVALUADO,
                    IdReferencia = evaluado.IDCUESTIONARIO.ToString(),
                    IdReferencia2 = IdEvaluador,
                    IdReferencia3 = IdEvaluacion,
                    FotoResponsable = evaluado.ImageSource,
                    Puesto = evaluado.Puesto,
                    Mes = Mes,
                    Anno = Anno,
                    TimeStamp = TimeStamp,
                    FechaInicial = FechaInicio,
                    FechaFinal = FechaFin,
                    PermiteEditar = PermiteEditar,
                    IdGrupo = IdGrupo,
                    Administrador = Administrador,
                    PeriodoEvaluacionNuevo = PeriodoEvaluacionNuevo
                };
                // The new-period flag is passed on only with the first evaluation opened from this
                // page, then cleared for later taps.
                if (PeriodoEvaluacionNuevo == true)
                {
                    PeriodoEvaluacionNuevo = false;
                }
                await Navigation.PushAsync(new EvaluacionesEvaluar(infoNavegacion));
                // The list is hidden behind the activity indicator while away, because OnAppearing
                // reloads it on return and Conexion shows it again.
                EvaluadosView.IsVisible = false;
                ActIndicadorEvaluados.IsVisible = true;
            }
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The search bar is stored so FilterLista can read its current text each time the
            // filter runs.
            searchBar = sender as SearchBar;
            if (listaEvaluados.DataSource != null)
            {
                listaEvaluados.DataSource.Filter = FilterLista;
                listaEvaluados.DataSource.RefreshFilter();
            }
        }
        private bool FilterLista(object obj)
        {
            // With no search bar or null text every row passes. An empty string also passes every
            // row, because Contains of an empty string is true.
            if (searchBar == null || searchBar.Text == null)
                return true;

            var item = (obj as EvaluadosEvaluacionViewModel);
            // Case-insensitive substring match on name or post; for example, the text "ana" keeps
            // a row named "Ana Ruiz".
            if (item.NOMBRE.ToLower().Contains(searchBar.Text.ToLower()) ||
                item.Puesto.ToLower().Contains(searchBar.Text.ToLower()))
                return true;
            else
                return false;
        }

        private async void btnReintentar_Clicked(object sender, EventArgs e)
        {
            // Hides the error message and retry button and shows the busy indicator before loading
            // again.
            BusyIndicatorEvaluados.IsBusy = true;
            MensajeEvaluados.IsVisible = false;
            btnReintentar.IsVisible = false;
            await Conexion();
        }

        private void btnDescripcion_Clicked(object sender, EventArgs e)
        {

        }

        private void btnExpand_Clicked(object sender, EventArgs e)
        {
            if (!Expandido)
            {
                // Grows the panel height from 0 to 200 over 250 ms, updated every 16 ms. The
                // branch below runs the same animation in reverse.
                new Animation(d => Observaciones.HeightRequest = d, 0, 200).Commit(Observaciones, "Observaciones", 16, 250);
                btnGrafico.Source = "expandir_btn.png";
                Expandido = true;
            }
            else
            {
                new Animation(d => Observaciones.HeightRequest = d, 200, 0).Commit(Observaciones, "Observaciones", 16, 250);
                btnGrafico.Source = "colapsar_btn.png";
                Expandido = false;
            }
        }
        /// <summary>
        /// Saves the editor text as the evaluation's observations, sending an empty string when the
        /// text is null. The form body is URL-encoded key by key and joined with "&amp;".
        /// </summary>
        private async void btnGuardar_Clicked(object sender, EventArgs e)
        {
            // Sent as the evaluation saves send theirs: the evaluation, its evaluator and the period.
            var lista = new[]
            {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_l_IDEvaluacion", IdEvaluacion),
                new KeyValuePair<string, string>("v_l_IDEvaluador", IdResponsable),
                new KeyValuePair<string, string>("v_l_Anno", Anno),
                new KeyValuePair<string, string>("v_l_Mes", Mes),
                new KeyValuePair<string, string>("v_s_Observaciones", edtObservaciones.Text ?? ""),
            }.Select(i => System.Net.WebUtility.UrlEncode(i.Key) + "=" + System.Net.WebUtility.UrlEncode(i.Value));
            var contenido = new StringContent(string.Join("&", lista), null, "application/x-www-form-urlencoded");
            // A non-null result is taken as success. Only then is the saved text kept in
            // observaciones and a confirmation popup shown.
            if (await new VerificarDatos().VerificaDatosWS("/wswelretro/wswelretro.asmx/EvalComp_IncorporaObservacionesEvaluacion", contenido, "Observaciones") != null)
            {
                observaciones = edtObservaciones.Text;
                await Navigation.PushPopupAsync(new MensajeNotificacion("S", "Se guardaron las observaciones."));
            }
        }

        private void btnCancelar_Clicked(object sender, EventArgs e)
        {
            // Discards unsaved edits by restoring the last loaded or saved observations.
            edtObservaciones.Text = observaciones;
        }

        protected override async void OnAppearing()
        {
            // The descriptors are cleared before being added because this runs on every
            // appearance. Without the clear, grouping and sorting would stack up each time the
            // page returns.
            listaEvaluados.DataSource.GroupDescriptors.Clear();
            listaEvaluados.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "Dependencia"
            });

            listaEvaluados.DataSource.SortDescriptors.Clear();
            listaEvaluados.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "Dependencia",
                Direction = ListSortDirection.Ascending
            });
            // Reloads on every appearance, so changes made on the evaluation page show up when the
            // user comes back.
            await Conexion();
            base.OnAppearing();
        }
    }
}
