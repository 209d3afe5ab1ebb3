/*
 * Shows one responsible person's competencies for a model, with an overall compliance gauge, a
 * grouped and searchable list, and a radar chart. Each time the page appears it reads the model
 * and responsible IDs from its parent tab page and loads the scale colours and values from a web
 * service. It then starts two loads side by side: the compliance percentage, which sets the gauge
 * pointer and its range colour, and the competency list, which is built into view models, sorted
 * and bound to both the list and the chart. Static fields carry the IDs and scale parameters
 * between these methods. Tapping an item checks for history before opening its periods page, a
 * long press shows its description, and the search bar filters by name.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendaRa.Model;
using ZendaRa.Conexiones;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using ZendaRa.ViewModel;
using Syncfusion.ListView.XForms;
using System.Net.Http;
using System.Linq;
using Xamarin.Essentials;
using System.Threading.Tasks;
using ZendaRa.PopUps;
using Syncfusion.DataSource;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFichaMisCompetencias : ContentPage
    {
        /// <summary>
        /// Set when an item is tapped; when the list is rebuilt on returning to this page,
        /// ObtieneObjetos uses it to select that competency again and scroll to it.
        /// </summary>
        public string idSeleccionado;
        /// <summary>
        /// Replaced with a new collection on every ObtieneObjetos call, so repeated loads do not
        /// add to old items; being static, it is shared by every instance of the page.
        /// </summary>
        public static ObservableCollection<ResponsablesMisCompetenciasViewModel> comp { get; set; }
        public static ObservableCollection<ResponsablesFichaParametrosModeloViewModel> param { get; set; }
        /// <summary>
        /// Copied from the parent tab page in OnAppearing and sent as "v_l_IdModelo" in every web
        /// request here; static, so all instances of this page see the last value set.
        /// </summary>
        public static string IdModelo { get; set; }
        /// <summary>
        /// Written by ObtieneCumplimientos and read by ObtieneRangos, which uses it both to pick
        /// the gauge colour and as the pointer value.
        /// </summary>
        public double cumplimiento;
        /// <summary>
        /// Copied from the parent in OnAppearing and sent as "v_l_IdResponsable" to the
        /// competencies, periods and compliance services.
        /// </summary>
        public static string IdResponsable { get; set; }
        public static string IdCompetencia { get; set; }
        //Parámetros
        public static string G000_COLORESCALA1;
        /// <summary>
        /// The colour fields hold "#" followed by the server's text, so a failed parameter load
        /// leaves them at the values from an earlier load, or null if none succeeded.
        /// </summary>
        public static string G000_COLORESCALA2;
        public static string G000_COLORESCALA3;
        public static string G000_COLORESCALA4;
        public static string G000_COLORESCALA5;
        /// <summary>
        /// Value fields are copied unchanged from the first row of the parameters response and then
        /// into each competency item.
        /// </summary>
        public static string G000_VALORESCALA1;
        public static string G000_VALORESCALA2;
        public static string G000_VALORESCALA3;
        public static string G000_VALORESCALA4;
        public static string G000_VALORESCALA5;
        //Parámetros
        SearchBar searchBar = null;
        /// <summary>
        /// Tracks whether the chart area is open; btnExpand_Clicked reads it to choose the
        /// animation direction and then flips it. The constructor starts it as true.
        /// </summary>
        private bool Expandido;
        /// <summary>
        /// Taken from the parent tab page and passed on unchanged in the navigation info for the
        /// periods and gap pages.
        /// </summary>
        public string IdModeloSeleccionado;

        /// <summary>
        /// TryGetValue leaves value at its default when the key is absent, so a missing resource
        /// key returns null instead of throwing.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            Application.Current.Resources.TryGetValue(keyName, out var value);
            return value;
        }

        /// <summary>
        /// Flow: remember the tapped ID, show a "verifying" popup, ask the server for the
        /// competency's periods, and navigate only if at least one exists.
        /// </summary>
        private async void Handle_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Load-more and group-header rows do not carry a competency view model, so they are
            // ignored.
            if (e.ItemType != ItemType.LoadMore && e.ItemType != ItemType.GroupHeader)
            {
                ResponsablesMisCompetenciasViewModel item = e.ItemData as ResponsablesMisCompetenciasViewModel;
                idSeleccionado = item.G088_IDCOMPETENCIA.ToString();
                var popup = new MensajeNotificacion("N", "Verificando el histórico de la competencia.");
                await Navigation.PushPopupAsync(popup, true);
                // False means either no periods or a failed request, because VerificarPeriodos
                // reports errors by returning false after its own error popup.
                var hist = await VerificarPeriodos(idSeleccionado);
                if(hist == true)
                {
                    InfoNavegacion info = new InfoNavegacion
                    {
                        IdModelo = item.G088_IDMODELO.ToString(),
                        IdResponsable = item.G088_IDFUNCIONARIO.ToString(),
                        IdCompetencia =  item.G088_IDCOMPETENCIA.ToString(),
                        NombreObjeto = item.NOMBRECOMP,
                        IdModeloSeleccionado = IdModeloSeleccionado,
                    };

                    // The verifying popup is removed before the push so it does not stay over the
                    // next page.
                    await PopupNavigation.Instance.PopAsync(true);
                    await Navigation.PushAsync(new ResponsablesFichaMisCompetenciasPeriodos(info));
                    // The page is put back into its loading state here; when it reappears,
                    // OnAppearing reloads and ObtieneObjetos shows the controls again.
                    ActIndicador.IsVisible = true;
                    controles.IsVisible = false;
                }
                else
                {
                    // Pushed on top of the popup stack; in this branch the verifying popup is not
                    // popped first.
                    await PopupNavigation.Instance.PushAsync(new MensajeNotificacion("W", "La competencia seleccionada no tiene un historial disponible."));
                }

            }
        }

        /// <summary>
        /// A long press opens a VerDescripcion popup with the competency's full name and
        /// description, since list rows may show a shortened name.
        /// </summary>
        private async void listaCompetencias_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            if (e.ItemType != ItemType.LoadMore && e.ItemType != ItemType.GroupHeader)
            {
                ResponsablesMisCompetenciasViewModel item = e.ItemData as ResponsablesMisCompetenciasViewModel;
                VerDescripcion descripcion = new PopUps.VerDescripcion();
                descripcion.LblTitle.Text = item.NOMBRECOMP;
                descripcion.LblText.Text = item.DESCCOMP;
                await Navigation.PushPopupAsync(descripcion, true);
            }
        }
        /// <summary>
        /// The search bar is kept in a field because FilterContacts reads its text; RefreshFilter
        /// reruns that predicate over every item.
        /// </summary>
        void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listaCompetencias.DataSource != null)
            {
                listaCompetencias.DataSource.Filter = FilterContacts;
                listaCompetencias.DataSource.RefreshFilter();
            }
        }


        /// <summary>
        /// Posts the model, responsible and competency IDs as form fields and returns true only
        /// when the response lists one or more periods. The parameter hides the static
        /// IdCompetencia property inside this method.
        /// </summary>
        private async Task<bool> VerificarPeriodos(string IdCompetencia)
        {
            try
            {
                string url = "/wswelretro/wswelretro.asmx/Obtiene_PeriodosCompetenciaResponsable_App";
                //fill KeyValuePairs with Parameters Values
                var kvpairs = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string,string>("v_l_IdModelo", IdModelo),
                            new KeyValuePair<string,string>("v_l_IdResponsable", IdResponsable),
                            new KeyValuePair<string,string>("m_l_IDCompetencia", IdCompetencia),
                        });
                ConexionWebService con = new ConexionWebService();
                var result = await con.ObtieneDatos(url, kvpairs,"Períodos de Competencias");
                ResponsablesCompetenciasPeriodosRootObject response = JsonConvert.DeserializeObject<ResponsablesCompetenciasPeriodosRootObject>(result);
                if (Equals(response.data.Periodos.Count, 0))
                {
                    return false;
                }
                else
                {
                    return true;
                }
                
            }
            catch (Exception)
            {
                var popup = new MensajeNotificacion("E", "No fue posible obtener los datos de la competencia.");
                await Navigation.PushPopupAsync(popup, true);
                return false;
            }
        }

        /// <summary>
        /// Keeps an item when no search bar has fired yet or its text is null; otherwise it does a
        /// case-insensitive substring match on NOMBRECOMP. An empty search text matches every item,
        /// because Contains("") is true.
        /// </summary>
        private bool FilterContacts(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
                return true;


            if ((obj as ResponsablesMisCompetenciasViewModel).NOMBRECOMP.ToLower().Contains(searchBar.Text.ToLower()))
                return true;

            else
                return false;
        }


        /// <summary>
        /// Templates are set in code rather than XAML: item rows come from MisCompetenciasTemplate,
        /// and group headers come from CreateGroupHeaderTemplate.
        /// </summary>
        public ResponsablesFichaMisCompetencias()
        {
            InitializeComponent();
            listaCompetencias.ItemTemplate = new DataTemplate(new MisCompetenciasTemplate().LoadDataTemplate);
            listaCompetencias.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            Expandido = true;
        }

        /// <summary>
        /// Reads the model's scale settings from the first row of the response into the static
        /// fields that ObtieneObjetos copies into each item. An empty table throws on Table[0]
        /// before any field is written, and the catch shows an error popup.
        /// </summary>
        private async Task ObtieneParametrosElite()
        {
            try
            {
                param = new ObservableCollection<ResponsablesFichaParametrosModeloViewModel>();
                string url = "/wswelretro/wswelretro.asmx/Obtiene_ParametrosELITE_App";
                var kvpairs = new FormUrlEncodedContent(new[]
                    {
                            new KeyValuePair<string,string>("v_l_IdModelo", IdModelo),
                        });
                ConexionWebService con = new ConexionWebService();
                var result = await con.ObtieneDatos(url, kvpairs, "Parámetros");

                ResponsablesFichaParametrosModeloRootObject response = JsonConvert.DeserializeObject<ResponsablesFichaParametrosModeloRootObject>(result);

                // The server value gets a "#" prefix here so it can be used as a hex colour
                // string.
                G000_COLORESCALA1 = "#" + response.data.Table[0].G000_COLORESCALA1;
                G000_COLORESCALA2 = "#" + response.data.Table[0].G000_COLORESCALA2;
                G000_COLORESCALA3 = "#" + response.data.Table[0].G000_COLORESCALA3;
                G000_COLORESCALA4 = "#" + response.data.Table[0].G000_COLORESCALA4;
                G000_COLORESCALA5 = "#" + response.data.Table[0].G000_COLORESCALA5;
                G000_VALORESCALA1 = response.data.Table[0].G000_VALORESCALA1;
                G000_VALORESCALA2 = response.data.Table[0].G000_VALORESCALA2;
                G000_VALORESCALA3 = response.data.Table[0].G000_VALORESCALA3;
                G000_VALORESCALA4 = response.data.Table[0].G000_VALORESCALA4;
                G000_VALORESCALA5 = response.data.Table[0].G000_VALORESCALA5;
                G000_ESCALASMOSTRAR = response.data.Table[0].G000_ESCALASMOSTRAR;

            }
            catch (Exception)
            {
                var popup = new MensajeNotificacion("E", "Ocurrió un problema procesando los parámetros del modelo.");
                await Navigation.PushPopupAsync(popup, true);
            }
        }

        /// <summary>
        /// Downloads the responsible's competencies for the model, turns each into a view model
        /// with rounded values, a gap and a shortened name, then binds a name-sorted copy to the
        /// list and the radar chart on the main thread.
        /// </summary>
        private async Task ObtieneObjetos()
        {
            try
            {
                comp = new ObservableCollection<ResponsablesMisCompetenciasViewModel>();
                string url = "/wswelretro/wswelretro.asmx/Obtiene_EntidadesResponsable_App";
                var kvpairs = new FormUrlEncodedContent(new[]
                    {
                            new KeyValuePair<string,string>("v_l_IdModelo", IdModelo),
                            new KeyValuePair<string,string>("v_l_IdResponsable", IdResponsable),
                        });
                ConexionWebService con = new ConexionWebService();
                var result = await con.ObtieneDatos(url, kvpairs, "Indicadores");
                ResponsablesEntidadesModelRootObject res = JsonConvert.DeserializeObject<ResponsablesEntidadesModelRootObject>(result);
                // The response is parsed on the background thread; everything after this point
                // touches controls, so it is posted to the main thread.
                var registros = res.data.Competencias.Count;
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (registros > 0)
                    {
                        int tam = res.data.Competencias.Count;
                        for (int i = 0; i < tam; i++)
                        {
                            // Values are rounded to one decimal before the gap is computed. For
                            // example, target 4.04 and value 3.26 become 4.0 and 3.3, giving a gap
                            // of about 0.7.
                            double valor = Math.Round(res.data.Competencias[i].VALOREVALUACIONESCALA, 1);
                            double meta = Math.Round(res.data.Competencias[i].EscalaMeta, 1);
                            double brecha = meta - valor;
                            string nom = res.data.Competencias[i].NOMBRECOMP;
                            string nombrecompre = nom;
                            // Names longer than 20 characters become their first 17 characters
                            // plus "...", exactly 20 in all; for example, a 25-character name is
                            // cut to 17 + 3. Shorter names are kept as they are.
                            if (nom.Length > 20)
                            {
                                nombrecompre = nom.Substring(0, 17);
                                nombrecompre += "...";
                            }
                            // A value above target would give a negative gap, so it is clamped to
                            // 0; for example, target 4.0 and value 4.5 give 0, not -0.5.
                            if(brecha < 0)
                            {
                                brecha = 0;
                            }
                            comp.Add(new ResponsablesMisCompetenciasViewModel
                            {
                                G088_IDMODELO = res.data.Competencias[i].G088_IDMODELO,
                                NOMBRECOMP = res.data.Competencias[i].NOMBRECOMP,
                                DESCCOMP = res.data.Competencias[i].DESCCOMP,
                                G088_IDFUNCIONARIO = res.data.Competencias[i].G088_IDFUNCIONARIO,
                                G088_IDCOMPETENCIA = res.data.Competencias[i].G088_IDCOMPETENCIA,
                                G010_MOSTRAREVALUACION = res.data.Competencias[i].G010_MOSTRAREVALUACION,
                                PESO = res.data.Competencias[i].PESO,
                                EscalaMeta = meta,
                                //Promedio
                                PROMVALORESCALA = res.data.Competencias[i].PROMVALORESCALA,
                                CUMP_PROMESCALA = res.data.Competencias[i].CUMP_PROMESCALA,
                                PERIODOS = res.data.Competencias[i].PERIODOS,
                                //Ult
                                ULTIMAVALORESCALA = res.data.Competencias[i].ULTIMAVALORESCALA,
                                VALOREVALUACIONESCALA = res.data.Competencias[i].VALOREVALUACIONESCALA,
                                ULTCUMP_PROMESCALA = res.data.Competencias[i].ULTCUMP_PROMESCALA,
                                //Val
                                VALORCUMP_PROMESCALA = res.data.Competencias[i].VALORCUMP_PROMESCALA,

                                MODELONAME = res.data.Competencias[i].MODELONAME,
                                ColorHexa = "#FFFFFF",
                                IconSource = "competencias.png",
                                IconoGrupo = "Modelos.png",
                                Brecha = brecha,
                                CompetDelPuesto = res.data.Competencias[i].CompetDelPuesto,
                                NombreCompRecortado = nombrecompre,
                                COLORESCALA1 = G000_COLORESCALA1,
                                COLORESCALA2 = G000_COLORESCALA2,
                                COLORESCALA3 = G000_COLORESCALA3,
                                COLORESCALA4 = G000_COLORESCALA4,
                                COLORESCALA5 = G000_COLORESCALA5,
                                VALORESCALA1 = G000_VALORESCALA1,
                                VALORESCALA2 = G000_VALORESCALA2,
                                VALORESCALA3 = G000_VALORESCALA3,
                                VALORESCALA4 = G000_VALORESCALA4,
                                VALORESCALA5 = G000_VALORESCALA5,
                                ESCALASMOSTRAR = G000_ESCALASMOSTRAR
                            });

                        }
                        // The sorted copy is what the list and chart show, while comp keeps the
                        // server's order.
                        ObservableCollection<ResponsablesMisCompetenciasViewModel> tmpComp = new ObservableCollection<ResponsablesMisCompetenciasViewModel>(comp.OrderBy(i => i.NOMBRECOMP));
                        listaCompetencias.ItemsSource = tmpComp;
                        radar.ItemsSource = tmpComp;
                        // After navigating back, the previously tapped competency is found by ID
                        // and made current. Its index comes from the list's DisplayItems, the
                        // grouped and filtered view, not from tmpComp.
                        if (!string.IsNullOrEmpty(idSeleccionado))
                        {
                            foreach (var item in tmpComp)
                            {
                                if (Equals(item.G088_IDCOMPETENCIA.ToString(), idSeleccionado))
                                {
                                    int index = listaCompetencias.DataSource.DisplayItems.IndexOf(item);
                                    listaCompetencias.CurrentItem = item;
                                    listaCompetencias.LayoutManager.ScrollToRowIndex(index, true);
                                }
                            }
                        }
                        // Shows the content and hides the activity indicator, undoing the loading
                        // state set by OnAppearing or by the tap and gap handlers.
                        controles.IsVisible = true;
                        ActIndicador.IsVisible = false;

                    }
                    else
                    {
                        // With no competencies, only the busy indicator is hidden and a message is
                        // shown; the controls stay hidden.
                        BusyIndicator.IsVisible = false;
                        Mensaje.Text = "No hay competencias asociadas.";
                    }


                });

            }
            catch
            {
                // Control changes must run on the main thread because this method is started
                // through Task.Run.
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "Ocurrió un problema, por favor intente de nuevo.";

                });
            }

        }

        /// <summary>
        /// Asks RangosConexion for the colour of the range that the current cumplimiento falls in,
        /// then applies both the colour and the value to the gauge pointer on the main thread.
        /// </summary>
        private async Task ObtieneRangos()
        {
            

            RangosConexion rangos = new RangosConexion();
            //Obtiene el rango del cumplimiento
            var color = await rangos.ObtieneRangos(IdModelo, "1", IdModelo, cumplimiento);
            Device.BeginInvokeOnMainThread(() =>
            {
                BarPointer.Color = color;
                BarPointer.Value = cumplimiento;
            });
        }

        /// <summary>
        /// Loads the responsible's overall compliance. With no rows it shows a warning popup and
        /// leaves the gauge unchanged; otherwise it shows the first row's CUMP_COMPETENCIAS as text
        /// and on the gauge.
        /// </summary>
        private async Task ObtieneCumplimientos()
        {
            try
            {
                
                string url = "/wswelretro/wswelretro.asmx/Obtiene_CumplimientosResponsable_App";
                var kvpairs = new FormUrlEncodedContent(new[]
                    {
                            new KeyValuePair<string,string>("v_l_IdModelo", IdModelo),
                            new KeyValuePair<string,string>("v_l_IdResponsable", IdResponsable),
                        });
                ConexionWebService con = new ConexionWebService();
                var result = await con.ObtieneDatos(url, kvpairs, "Cumplimiento");

                ResponsablesCumplimientosRootObject res = JsonConvert.DeserializeObject<ResponsablesCumplimientosRootObject>(result);
                if (Equals(res.data.Table1.Count, 0))
                {
                    var popup = new MensajeNotificacion("W", "No hay datos de cumplimiento relacionados al responsable seleccionado.");
                    await Navigation.PushPopupAsync(popup, true);
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        cumplimiento = res.data.Table1[0].CUMP_COMPETENCIAS;
                        /*cumplimiento pasa a variable global para que se ejecute el método de rangos 
                         * cuando se definan los parámetros.*/
                        Cumplimiento.Text = cumplimiento.ToString("0.00") + "%";
                        objeto.Text = "Competencias";
                        //barras de color
                        BarPointer.Value = res.data.Table1[0].CUMP_COMPETENCIAS;
                        await ObtieneRangos();
                    });

                }

            }
            catch (Exception)
            {
                // On failure the busy indicator is hidden and an error message is shown in the
                // same label that ObtieneObjetos uses.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "No fue posible obtener los datos de las competencias";
                });
            }

        }
        /// <summary>
        /// Animates the chart's HeightRequest between 0 and 200 over 250 ms with 16 ms frames,
        /// swaps the button icon, and flips Expandido so the next click goes the other way.
        /// </summary>
        void btnExpand_Clicked(object sender, EventArgs e)
        {
            if (!Expandido)
            {
                var Expandir = new Animation(d => Grafico.HeightRequest = d, 0, 200);
                Expandir.Commit(Grafico, "Grafico", 16, 250);
                btnGrafico.Source = "expandir_btn.png";
                Expandido = true;
            }
            else
            {
                var Expandir = new Animation(d => Grafico.HeightRequest = d, 200, 0);
                Expandir.Commit(Grafico, "Grafico", 16, 250);
                btnGrafico.Source = "colapsar_btn.png";
                Expandido = false;
            }
        }

        /// <summary>
        /// The page is put into its loading state before it pushes the gap page with TipoObjeto
        /// "0"; OnAppearing restores it when the user returns.
        /// </summary>
        async void btnBrechas_Clicked(object sender, EventArgs e)
        {
            controles.IsVisible = false;
            ActIndicador.IsVisible = true;
            var info = new InfoNavegacion
            {
                IdModelo = IdModelo,
                TipoObjeto = "0",
                IdModeloSeleccionado = IdModeloSeleccionado
            };
            await Navigation.PushAsync(new ResponsablesFichaMisCompetenciasBrecha(info));

        }



        /// <summary>
        /// Runs on every appearance, including after popping back from the periods or gap pages, so
        /// all data is reloaded each time. The page must be hosted in a ResponsablesFichaTabs;
        /// otherwise parent is null and reading its IDs throws.
        /// </summary>
        protected async override void OnAppearing()
        {
            Mensaje.Text = "";
            BusyIndicator.IsVisible = true;
            controles.IsVisible = false;
            ActIndicador.IsVisible = true;
            ResponsablesFichaTabs parent = this.Parent as ResponsablesFichaTabs;
            IdModelo = parent.IdModelo;
            IdResponsable = parent.IdResponsable;
            IdModeloSeleccionado = parent.IdModeloSeleccionado;
            // The group descriptors are cleared before adding one, so repeated appearances do not
            // stack duplicate MODELONAME groupings.
            listaCompetencias.DataSource.GroupDescriptors.Clear();
            listaCompetencias.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "MODELONAME"
            });
            // The scale parameters come first: ObtieneObjetos copies them into every item it builds.
            await ObtieneParametrosElite();
            // Each load is started on the thread pool through Task.Run, so compliance and
            // competencies are requested at the same time once the parameters are in.
            var tasks = new List<Task>();
            tasks.Add(Task.Run(() => ObtieneCumplimientos()));
            tasks.Add(Task.Run(()=>ObtieneObjetos()));
            try
            {
                // The returned task is not awaited, so this line neither waits for the two loads
                // nor observes their exceptions.
                Task.WhenAll(tasks);
            }

            catch (Exception ex)
            {
                var popup = new MensajeNotificacion("E", "Error: " + ex);
                await Navigation.PushPopupAsync(popup, true);
            }
            // The base call runs after the loads have started, without waiting for them to finish.
            base.OnAppearing();
        }
    }
}
