/*
 * Loads from a web service the competencies that one evaluator must rate for one evaluated person,
 * shows them in a Syncfusion list with a rating control on each row, and keeps the chosen ratings
 * and comments in the static competencias collection. Conexion posts the page's ids and period,
 * picks image names by theme, builds a fresh set of rating items for each row through
 * generarItemsEscala, and binds the list on the main thread. Rating changes, swipe actions and the
 * search box all work on that same collection. The swipe handler records itemIndex first, and the
 * comment and scale popups read it later. Rows with POREVALUAR = 1 are not rated here; tapping one
 * opens a behaviour page instead.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfRating.XForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesEvaluar : ContentPage
    {
        /// <summary>
        /// Static, so every instance of this page shares one list; Conexion replaces it with a new
        /// collection on each load, and rating_ValueChanged and the comment popup write the user's
        /// choices into its items.
        /// </summary>
        public static ObservableCollection<EvaluacionesCompetenciasEvaluadoViewModel> competencias { get; set; }
        /// <summary>
        /// Filled by VerDatosEscala with one entry per scale description of the swiped row; it is
        /// kept in this static property and is not passed to the popup constructor.
        /// </summary>
        public static ObservableCollection<EvaluacionesEvaluarDescEscalasViewModel> valoresEscala { get; set; }
        /// <summary>
        /// Ids, period and theme that the caller sets before Conexion runs; they are posted as-is
        /// to the web service, and Tema chooses between the two sets of rating image names.
        /// </summary>
        public string IdModelo, IdModeloSeleccionado, idSeleccionado, TipoObjeto, Administrador,
            IdEvaluacion, IdEvaluador, IdEvaluado, IdCuestionario, Operacion, Anno, Mes,
            rating_sel_0, rating_sel_1, rating_sel_2, rating_sel_3, rating_sel_4, rating_sel_5, rating_unsel, Tema;
        /// <summary>
        /// Sent in en-US format by Conexion and forwarded unchanged to the behaviour page.
        /// </summary>
        public DateTime FechaInicio, FechaFin;
        public string TimeStamp;
        /// <summary>
        /// When false, every rating control is disabled, btnEditar is disabled, and the comment
        /// popup opens read-only and only when a comment exists.
        /// </summary>
        public bool Editable;

        /// <summary>
        /// Reassigned by generarItemsEscala for each row, so each view model keeps its own
        /// collection and later rows never change earlier ones.
        /// </summary>
        public ObservableCollection<SfRatingItem> listaItemsRating;
        /// <summary>
        /// Index in competencias of the last swiped row; -1 until a swipe ends or when the swiped
        /// item was not found, and both swipe popups do nothing while it is negative.
        /// </summary>
        private int itemIndex = -1;

        /// <summary>
        /// The first swipe-template icon views seen by the BindingContextChanged handlers; once
        /// set, later bindings are skipped, so the tap gesture is attached only once.
        /// </summary>
        private IconApp.IconView leftImage;
        private IconApp.IconView rightImage;

        private SearchBar searchBar;
        public bool PeriodoEvaluacionNuevo;

        /// <summary>
        /// Requests the competency rows, turns each one into a view model with derived display
        /// flags, and binds them to listaCompetencias. Any exception, whether from the request,
        /// deserialization or a null result, lands in the catch and shows a retry message.
        /// </summary>
        private async Task Conexion()
        {
            try
            {
                // A new collection is created before the request, so a failed or empty load leaves
                // the page with an empty list rather than the previous one.
                competencias = new ObservableCollection<EvaluacionesCompetenciasEvaluadoViewModel>();
                // The date fields below are formatted with en-US rules, so the server gets the
                // same month/day order whatever the device culture is.
                CultureInfo culture = new CultureInfo("en-US", false);
                DateTimeFormatInfo dateTimeFormat = culture.DateTimeFormat;

                string metodo = "/wswelretro/wswelretro.asmx/EvalComp_Obtiene_Competencias_Evaluado_App";
                var postData = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IDEvaluacion", IdEvaluacion),
                    new KeyValuePair<string, string>("v_l_IDEvaluador", IdEvaluador),
                    new KeyValuePair<string, string>("v_l_IDEvaluado", IdEvaluado),
                    new KeyValuePair<string, string>("v_l_IDCuestionario", IdCuestionario),
                    new KeyValuePair<string, string>("v_l_Anno", Anno),
                    new KeyValuePair<string, string>("v_l_Mes", Mes),
                    new KeyValuePair<string, string>("v_l_Operacion", Operacion),
                    new KeyValuePair<string, string>("v_dt_FechaInicial", FechaInicio.ToString(dateTimeFormat)),
                    new KeyValuePair<string, string>("v_dt_FechaFinal", FechaFin.ToString(dateTimeFormat)),
                    new KeyValuePair<string, string>("v_s_DtimeStamp", TimeStamp),
                });

                var webService = new ConexionWebService();
                var s = await webService.ObtieneDatos(metodo, postData, "Competencias");

                EvaluacionesCompetenciasEvaluadoRoot res = JsonConvert.DeserializeObject<EvaluacionesCompetenciasEvaluadoRoot>(s);

                // With zero rows only the "no data" message is shown; the rating image names are
                // assigned only on this branch.
                if (res.data.Table.Count > 0)
                {
                    // The theme must be decided before generarItemsEscala runs, because that
                    // method reads these fields when it creates its images.
                    if (Equals(Tema, "Azul"))
                    {
                        rating_sel_0 = "rating_sel_azul_0"; rating_sel_1 = "rating_sel_azul_1"; rating_sel_2 = "rating_sel_azul_2";
                        rating_sel_3 = "rating_sel_azul_3"; rating_sel_4 = "rating_sel_azul_4"; rating_sel_5 = "rating_sel_azul_5";
                        rating_unsel = "rating_unsel_azul.png";
                    }
                    else
                    {
                        rating_sel_0 = "rating_sel_0"; rating_sel_1 = "rating_sel_1"; rating_sel_2 = "rating_sel_2";
                        rating_sel_3 = "rating_sel_3"; rating_sel_4 = "rating_sel_4"; rating_sel_5 = "rating_sel_5";
                        rating_unsel = "rating_unsel.png";
                    }

                    for (int i = 0; i < res.data.Table.Count; i++)
                    {
                        // ESCALASMOSTRAR decides both the number of rating items (4 below 5,
                        // otherwise 5) and the item size below.
                        int PorEvaluarEscalas = res.data.Table[i].ESCALASMOSTRAR;

                        bool VerComentarios = false;

                        // The IsNullOrWhiteSpace test makes a comment made only of spaces count as
                        // no comment, so its indicator stays hidden.
                        if (!string.IsNullOrEmpty(res.data.Table[i].COMENTARIOS) && !string.IsNullOrWhiteSpace(res.data.Table[i].COMENTARIOS))
                        {
                            VerComentarios = true;
                        }

                        // VerConductas is left false for every row built here.
                        bool VerConductas = false;
                        bool HabilitarRating = true;

                        // Behaviour-driven rows (POREVALUAR = 1) are never rated directly, and a
                        // non-editable page locks every row.
                        if (res.data.Table[i].POREVALUAR == 1 || !Editable)
                        {
                            HabilitarRating = false;
                        }

                        bool VerCheck = false;
                        // The check mark shows when the row already has rated behaviours, for
                        // example VALCONDUCTAS = 3 gives true and 0 gives false.
                        if (res.data.Table[i].VALCONDUCTAS > 0)
                        {
                            VerCheck = true;
                        }


                        string IconSource = "competencias.png";
                        if (res.data.Table[i].POREVALUAR == 1)
                        {
                            IconSource = "conductas.png";
                        }

                        // Fewer items get larger glyphs: ESCALASMOSTRAR = 4 gives size "50", and 5
                        // or more gives "40".
                        string TamañoItemRating = "40";
                        if (PorEvaluarEscalas < 5)
                        {
                            TamañoItemRating = "50";
                        }

                        // Must run before the Add below, because the new view model takes the
                        // listaItemsRating reference that this call has just rebuilt.
                        await generarItemsEscala(PorEvaluarEscalas);

                        // COLOR comes from the server without a hash, so "#" is put in front:
                        // "1E88E5" becomes "#1E88E5".
                        competencias.Add(new EvaluacionesCompetenciasEvaluadoViewModel
                        {
                            NUMROW = res.data.Table[i].NUMROW,
                            IDCOMPETENCIA = res.data.Table[i].IDCOMPETENCIA,
                            NOMBRECOMPETENCIA = res.data.Table[i].NOMBRECOMPETENCIA,
                            IDNIVELCOMP = res.data.Table[i].IDNIVELCOMP,
                            POREVALUAR = res.data.Table[i].POREVALUAR,
                            DESCSUPERIOR = res.data.Table[i].DESCSUPERIOR,
                            IDSUPERIOR = res.data.Table[i].IDSUPERIOR,
                            IDNIVEL = res.data.Table[i].IDNIVEL,
                            PESO = res.data.Table[i].PESO,
                            TIENEVALOR = res.data.Table[i].TIENEVALOR,
                            ESCALA = res.data.Table[i].ESCALA,
                            COMENTARIOS = res.data.Table[i].COMENTARIOS,
                            IDCUESTIONARIO = res.data.Table[i].IDCUESTIONARIO,
                            VALCONDUCTAS = res.data.Table[i].VALCONDUCTAS,
                            NIVEL = res.data.Table[i].NIVEL,
                            COLOR = "#" + res.data.Table[i].COLOR,
                            VALORESCALA1 = res.data.Table[i].VALORESCALA1,
                            VALORESCALA2 = res.data.Table[i].VALORESCALA2,
                            VALORESCALA3 = res.data.Table[i].VALORESCALA3,
                            VALORESCALA4 = res.data.Table[i].VALORESCALA4,
                            VALORESCALA5 = res.data.Table[i].VALORESCALA5,
                            ESCALASMOSTRAR = PorEvaluarEscalas,
                            IconSource = IconSource,
                            ColorHexa = "#" + res.data.Table[i].COLOR,
                            Habilitado = HabilitarRating,
                            VerComentarios = VerComentarios,
                            VerConductas = VerConductas,
                            VerCheck = VerCheck,
                            listaItemsRating = listaItemsRating,
                            TamañoItemRating = TamañoItemRating
                        });
                    }

                    // The list and controls are touched only on the UI thread, because this code
                    // may continue on another thread after the await.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ActIndicador.IsVisible = false;
                        listaCompetencias.ItemsSource = competencias;
                        // idSeleccionado is set when a row is tapped or its scale popup is opened,
                        // so after a reload the list scrolls back to that row, matched by NUMROW.
                        if (!string.IsNullOrEmpty(idSeleccionado))
                        {
                            foreach (var comp in competencias)
                            {
                                if (Equals(comp.NUMROW.ToString(), idSeleccionado))
                                {
                                    // The index is taken from DisplayItems, which follows any
                                    // active filter or sort, because that is the row index
                                    // ScrollToRowIndex expects.
                                    int focusedItemIndex = listaCompetencias.DataSource.DisplayItems.IndexOf(comp);
                                    listaCompetencias.CurrentItem = comp;
                                    listaCompetencias.LayoutManager.ScrollToRowIndex(focusedItemIndex, true);
                                }
                            }
                        }
                        btnEditar.IsEnabled = Editable;
                        // This success path is the only code here that shows CompetenciasView
                        // again after listaCompetencias_ItemTapped hides it.
                        CompetenciasView.IsVisible = true;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BusyIndicator.IsBusy = false;
                        Mensaje.IsVisible = true;
                        Mensaje.Text = "No hay datos para mostrar";
                    });
                }
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Unlike the success path, this branch and the empty-data branch stop
                    // BusyIndicator rather than hiding ActIndicador.
                    BusyIndicator.IsBusy = false;
                    Mensaje.IsVisible = true;
                    Mensaje.Text = "Ocurrió un problema al cargar los datos";
                    sfReintentar.IsVisible = true;
                });
            }
        }

        /// <summary>
        /// Builds the rating glyphs into listaItemsRating for one row. Image sources come from the
        /// rating_sel_* fields, so Conexion must set the theme names before calling this. The first
        /// visible glyph uses rating_sel_1.
        /// Fewer than 5 scales gives 4 items; 5 or more gives 5 items.
        /// </summary>
        private async Task generarItemsEscala(int itemsMostrar)
        {
            SfRatingItem item2 = new SfRatingItem()
            {
                SelectedView = new Image()
                {
                    Source = rating_sel_1,
                },
                UnSelectedView = new Image()
                {
                    Source = rating_unsel,
                },
            };

            SfRatingItem item3 = new SfRatingItem()
            {
                SelectedView = new Image()
                {
                    Source = rating_sel_2,
                },
                UnSelectedView = new Image()
                {
                    Source = rating_unsel,
                },
            };

            SfRatingItem item4 = new SfRatingItem()
            {
                SelectedView = new Image()
                {
                    Source = rating_sel_3
                },
                UnSelectedView = new Image()
                {
                    Source = rating_unsel,
                },
            };

            SfRatingItem item5 = new SfRatingItem()
            {
                SelectedView = new Image()
                {
                    Source = rating_sel_4,
                },
                UnSelectedView = new Image()
                {
                    Source = rating_unsel,
                },
            };

            SfRatingItem item6 = new SfRatingItem()
            {
                SelectedView = new Image()
                {
                    Source = rating_sel_5,
                },
                UnSelectedView = new Image()
                {
                    Source = rating_unsel,
                },
            };

            listaItemsRating = new ObservableCollection<SfRatingItem>();

            if (itemsMostrar < 5)
            {
                listaItemsRating.Add(item2);
                listaItemsRating.Add(item3);
                listaItemsRating.Add(item4);
                listaItemsRating.Add(item5);               
            }
            else
            {
                listaItemsRating.Add(item2);
                listaItemsRating.Add(item3);
                listaItemsRating.Add(item4);
                listaItemsRating.Add(item5);
                listaItemsRating.Add(item6);
            }
        }

        /// <summary>
        /// Copies the chosen value into every view model in competencias with the same
        /// IDCOMPETENCIA as the row whose rating control raised the event.
        /// </summary>
        private void rating_ValueChanged(object sender, ValueEventArgs e)
        {
            var item = (sender as SfRating).BindingContext as EvaluacionesCompetenciasEvaluadoViewModel;

            // The rating value is truncated to an int, so a value of 3.0 is stored as ESCALA = 3.
            int value = (int)e.Value;
            foreach (var comp in competencias)
            {
                if (item.IDCOMPETENCIA == comp.IDCOMPETENCIA)
                {
                    comp.ESCALA = value;
                }
            }
        }

        /// <summary>
        /// Stores the sender so FilterContacts can read its text, then reapplies the filter;
        /// nothing happens before the list has a data source.
        /// </summary>
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.searchBar = sender as SearchBar;
            if (listaCompetencias.DataSource != null)
            {
                listaCompetencias.DataSource.Filter = FilterContacts;
                listaCompetencias.DataSource.RefreshFilter();
            }
        }

        /// <summary>
        /// Case-insensitive substring match on the competency name; a missing search bar or null
        /// text keeps every row, and an empty text also keeps every row because every string
        /// contains "".
        /// </summary>
        private bool FilterContacts(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
                return true;

            if ((obj as EvaluacionesCompetenciasEvaluadoViewModel).NOMBRECOMPETENCIA.ToString().ToLower().Contains(searchBar.Text.ToLower()))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Only real item rows are handled: load-more and group-header taps are ignored, and only
        /// POREVALUAR = 1 rows navigate, passing the page's ids, period, header data and edit
        /// permission.
        /// </summary>
        private async void listaCompetencias_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (e.ItemType != Syncfusion.ListView.XForms.ItemType.LoadMore && e.ItemType != Syncfusion.ListView.XForms.ItemType.GroupHeader)
            {
                var item = e.ItemData as EvaluacionesCompetenciasEvaluadoViewModel;
                // Remembered for every tapped row, so Conexion can scroll back to it on the next
                // load.
                idSeleccionado = item.NUMROW.ToString();
                if (item.POREVALUAR == 1)
                {
                    InfoNavegacion nav = new InfoNavegacion
                    {
                        IdModelo = IdModelo,
                        UsuarioFicha = nombreEvaluado.Text,
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        IdReferencia = item.IDCUESTIONARIO.ToString(),
                        IdReferencia2 = IdEvaluador,
                        IdReferencia3 = IdEvaluacion,
                        IdCompetencia = item.IDCOMPETENCIA.ToString(),
                        IdResponsable = IdEvaluado,
                        FotoResponsable = xfImage.Source,
                        Puesto = Puesto.Text,
                        Mes = Mes,
                        Anno = Anno,
                        FechaInicial = FechaInicio,
                        FechaFinal = FechaFin,
                        PermiteEditar = Editable
                    };
                    await this.Navigation.PushAsync(new EvaluacionesEvaluarComportamientos(nav));
                    // Hidden after the navigation so that, on return, the loading indicator shows
                    // until Conexion binds the list again.
                    CompetenciasView.IsVisible = false;
                    ActIndicador.IsVisible = true;
                }
            }
        }

        private void listaCompetencias_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
        }

        /// <summary>
        /// Records which row was swiped, because the tap commands on the swipe icons take no
        /// argument and read itemIndex instead.
        /// </summary>
        private void listaCompetencias_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            var data = e.ItemData as EvaluacionesCompetenciasEvaluadoViewModel;
            var itemSource = competencias;
            // The search uses reference equality against the swiped item; if it is not found,
            // IndexOf returns -1 and the swipe popups do nothing.
            var index = itemSource.IndexOf(itemSource.FirstOrDefault(itemData => itemData == data));
            itemIndex = index;
        }

        /// <summary>
        /// The first time a swipe-template icon gets its binding context, it is kept and a tap
        /// gesture on its parent is wired to VerDatosEscala; the gesture uses itemIndex, not this
        /// view's binding context.
        /// </summary>
        private void datosEscala_BindingContextChanged(object sender, EventArgs e)
        {
            if (leftImage == null)
            {
                this.leftImage = sender as IconApp.IconView;
                ((leftImage.Parent as View)).GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(VerDatosEscala)
                });
                this.leftImage.Source = "acercade.png";
                // Closes any open swipe once the icon has been set up.
                listaCompetencias.ResetSwipe(false);
            }
        }

        /// <summary>
        /// Same one-time setup as datosEscala_BindingContextChanged, for the comments icon and
        /// VerComentarios.
        /// </summary>
        private void comentarios_BindingContextChanged(object sender, EventArgs e)
        {
            if (rightImage == null)
            {
                this.rightImage = sender as IconApp.IconView;
                ((rightImage.Parent as View)).GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(VerComentarios)
                });
                this.rightImage.Source = "comentarios.png";
                listaCompetencias.ResetSwipe(false);
            }
        }

        /// <summary>
        /// Opens the comment popup for the swiped row. On a non-editable page it opens only when a
        /// comment exists; on an editable page it always opens, and accepting writes the text back
        /// to the view model. Exceptions are swallowed.
        /// </summary>
        private async void VerComentarios()
        {
            try
            {
                if (itemIndex >= 0)
                {
                    var item = competencias[itemIndex];

                    if (!string.IsNullOrEmpty(item.COMENTARIOS) && !Editable)
                    {
                        var alertRO = new EditarComentario(Editable, "-1")
                        {
                            CloseWhenBackgroundIsClicked = false
                        };
                        alertRO.LblTitle.Text = item.NOMBRECOMPETENCIA;
                        alertRO.EntText.Text = item.COMENTARIOS;
                        await PopupNavigation.PushAsync(alertRO, true);

                    }
                    else if (Editable)
                    {
                        var alert = new EditarComentario(Editable, "-1")
                        {
                            CloseWhenBackgroundIsClicked = false
                        };
                        alert.LblTitle.Text = item.NOMBRECOMPETENCIA;
                        alert.EntText.Text = item.COMENTARIOS;

                        await PopupNavigation.PushAsync(alert, true);
                        // The handler is attached after the popup is shown and changes only the
                        // in-memory view model; an empty text clears COMENTARIOS and hides the
                        // comment indicator.
                        alert.Aceptar.Clicked += async (s, a) =>
                        {
                            if (!string.IsNullOrEmpty(alert.EntText.Text))
                            {
                                item.COMENTARIOS = alert.EntText.Text;
                                item.VerComentarios = true;
                            }
                            else
                            {
                                item.COMENTARIOS = alert.EntText.Text;
                                item.VerComentarios = false;
                            }
                        };
                    }
                }
                listaCompetencias.ResetSwipe(false);
            }
            catch (Exception)
            {
            }

        }

        public void RefrescarVista()
        {
        }

        /// <summary>
        /// Turns the swiped row's VALORESCALA1 to VALORESCALA5 strings into scale entries in
        /// valoresEscala, then opens the scale-description popup. Exceptions are swallowed, so
        /// nothing opens if a step throws.
        /// </summary>
        private async void VerDatosEscala()
        {
            try
            {
                if (itemIndex >= 0)
                {
                    var item = competencias[itemIndex];

                    // Set here as in the tap handler, so a later reload scrolls to this row.
                    idSeleccionado = item.NUMROW.ToString();

                    valoresEscala = new ObservableCollection<EvaluacionesEvaluarDescEscalasViewModel>();

                    if (!string.IsNullOrWhiteSpace(item.VALORESCALA1))
                    {
                        char[] delimiterChars = { '-' };

                        // Each non-blank value is split on '-': the first part is the scale label
                        // and the rest is rejoined with " - " as the description. Example: "A-
                        // Uno-Dos" splits into "A", " Uno" and "Dos", giving the description " Uno
                        // - Dos" and, after TrimStart, "Uno - Dos". A value with no '-' makes
                        // valorEscala[1] throw, and the catch absorbs it.
                        var valorEscala = item.VALORESCALA1.Split(delimiterChars);
                        var descripcion = valorEscala[1];

                        if (valorEscala.Count() > 2)
                        {
                            for (int i = 2; i < valorEscala.Count(); i++)
                            {
                                descripcion = descripcion + " - " + valorEscala[i];
                            }
                        }

                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "1",
                            Escala = valorEscala[0],
                            Descripcion = descripcion.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF",
                        });
                    }

                    if (!string.IsNullOrWhiteSpace(item.VALORESCALA2))
                    {
                        char[] delimiterChars = { '-' };

                        var valorEscala = item.VALORESCALA2.Split(delimiterChars);
                        var descripcion = valorEscala[1];

                        if (valorEscala.Count() > 2)
                        {
                            for (int i = 2; i < valorEscala.Count(); i++)
                            {
                                descripcion = descripcion + " - " + valorEscala[i];
                            }
                        }

                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "2",
                            Escala = valorEscala[0],
                            Descripcion = descripcion.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF",
                        });
                    }

                    if (!string.IsNullOrWhiteSpace(item.VALORESCALA3))
                    {
                        char[] delimiterChars = { '-' };

                        var valorEscala = item.VALORESCALA3.Split(delimiterChars);
                        var descripcion = valorEscala[1];

                        if (valorEscala.Count() > 2)
                        {
                            for (int i = 2; i < valorEscala.Count(); i++)
                            {
                                descripcion = descripcion + " - " + valorEscala[i];
                            }
                        }

                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "3",
                            Escala = valorEscala[0],
                            Descripcion = descripcion.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF"
                        });
                    }

                    if (!string.IsNullOrWhiteSpace(item.VALORESCALA4))
                    {
                        char[] delimiterChars = { '-' };

                        var valorEscala = item.VALORESCALA4.Split(delimiterChars);
                        var descripcion = valorEscala[1];

                        if (valorEscala.Count() > 2)
                        {
                            for (int i = 2; i < valorEscala.Count(); i++)
                            {
                                descripcion = descripcion + " - " + valorEscala[i];
                            }
                        }

                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "4",
                            Escala = valorEscala[0],
                            Descripcion = descripcion.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF"
                        });
                    }

                    // Unlike scales 1 to 4, the fifth scale is listed only when the row shows more
                    // than four scales, in line with the five rating items built by
                    // generarItemsEscala.
                    if (item.ESCALASMOSTRAR > 4 && !string.IsNullOrWhiteSpace(item.VALORESCALA5))
                    {
                        char[] delimiterChars = { '-' };

                        var valorEscala = item.VALORESCALA5.Split(delimiterChars);
                        var descripcion = valorEscala[1];

                        if (valorEscala.Count() > 2)
                        {
                            for (int i = 2; i < valorEscala.Count(); i++)
                            {
                                descripcion = descripcion + " - " + valorEscala[i];
                            }
                        }

                        valoresEscala.Add(new EvaluacionesEvaluarDescEscalasViewModel
                        {
                            Valor = "5",
                            Escala = valorEscala[0],
                            Descripcion = descripcion.TrimStart(),
                            IconSource = "rating_unsel.png",
                            ColorHexa = "#FFFFFF"
                        });
                    }

                    EvaluacionesDescEscalas popupDescEsc = new EvaluacionesDescEscalas(item.NOMBRECOMPETENCIA, "Evaluaciones");

                    // The swipe is closed before the popup is pushed.
                    listaCompetencias.ResetSwipe(false);
                    await PopupNavigation.PushAsync(popupDescEsc, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the model-objects popup with the page's current and selected model ids, object
        /// type and administrator value.
        /// </summary>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador), true);
        }
    }
}
