/*
 * Shows a record's additional fields as a filterable list, loads them from a web service and lets
 * the user view or edit each one according to its data type code. OnAppearing copies the record
 * identifiers and permission flags from the parent TabsDinamicos page and calls Conexion. Conexion
 * posts them to Obtiene_EtiquetasValores_App and rebuilds the shared camp collection bound to
 * listaCampos. Tapping a row opens a detail page, a popup or the browser; swiping a row stores its
 * position in itemIndex, and the edit icon then opens a type-specific editor for camp[itemIndex].
 * Every accepted edit goes through ActualizarValorCampo, which posts the new value and then calls
 * Conexion again so the list is reloaded from the server.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using System.Collections.ObjectModel;
using System.Net.Http;
using Newtonsoft.Json;
using ZendaRa.Conexiones;
using ZendaRa.Tabs;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using System.Linq;
using Rg.Plugins.Popup.Services;
using System.Net;
using ZendaRa.PopUps;
using System.Globalization;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CamposAdicionales : ContentPage
    {

        /// <summary>
        /// Static, so the list is shared by every instance of this page. Conexion replaces it with
        /// a new collection on each load, and EditarCampo and btnAceptarFecha_Clicked index into it
        /// with itemIndex.
        /// </summary>
        public static ObservableCollection<EtiquetasValores> camp { get; set; }
        public string TipoObjeto;
        public string TipoObjeto2;
        /// <summary>
        /// Set in OnAppearing from IdReferencia2, or from the tab's IdReferencia when TipoObjeto is
        /// "20"; sent as v_l_IdRegistro on both load and update.
        /// </summary>
        public string IdRegistro;
        public string IdReferencia;
        public string IdReferencia2;
        public string Administrador;
        public string IdModelo;
        public string IdGrupo;
        public string IdUsuario;
        public string IdModeloSeleccionado;
        /// <summary>
        /// IdEtiquetaFecha and EsNullFecha hold the date field being edited, from the moment
        /// EditarCampo opens fechaPicker until btnAceptarFecha_Clicked sends the value.
        /// </summary>
        public int IdEtiquetaFecha;
        public string EsNullFecha;
        SearchBar searchBar;
        /// <summary>
        /// Identifier of the last tapped field, as text; Conexion uses it to reselect that row and
        /// scroll to it after a reload.
        /// </summary>
        public string idSeleccionado;
        public bool PermiteEditar { get; set; }
        public bool PermiteConsultar { get; set; }
        public bool PermiteBorrar { get; set; }
        public bool PermiteCrear { get; set; }
        /// <summary>
        /// When true, EditarCampo refuses every edit regardless of PermiteEditar.
        /// </summary>
        public bool Propuesto;
        public bool PeriodoActualSeleccionado { get; set; }
        public string PermisosEdicionPeriodos;

        /// <summary>
        /// Position in camp of the last swiped row, written by listaCampos_SwipeEnded; it stays 0
        /// until a swipe happens and becomes -1 if the swiped item is not found.
        /// </summary>
        int itemIndex;
        /// <summary>
        /// rightImage is set the first time the edit icon's binding context changes and is never
        /// replaced afterwards.
        /// </summary>
        IconApp.IconView leftImage, rightImage;

        /// <summary>
        /// Date being picked; seeded by EditarCampo, updated by fechaPicker_DateSelected and
        /// formatted by btnAceptarFecha_Clicked.
        /// </summary>
        DateTime dtFecha;

        public CamposAdicionales()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Waits the given number of milliseconds, then runs the action after the await.
        /// </summary>
        public async Task DelayActionAsync(int delay, Action action)
        {
            await Task.Delay(delay);
            action.Invoke();
        }

        /// <summary>
        /// CARGAR CAMPOS ADICIONALES
        /// </summary>
        private async void Conexion()
        {
            try
            {
                // Removes the subscription that Handle_ItemTapped adds before opening the RTF
                // page. A "Conexion" message from CamposAdicionalesRTF therefore triggers a single
                // reload, and later reloads don't leave handlers stacked.
                MessagingCenter.Unsubscribe<CamposAdicionalesRTF>(this, "Conexion");
                var relativeUrl = "/wswelretro/wswelretro.asmx/Obtiene_EtiquetasValores_App";
                var values = new Dictionary<string, string>
                  {
                      { "v_l_IdModelo", IdModelo },
                      { "v_l_IdTipo", TipoObjeto },
                      { "v_l_IdReferencia", IdReferencia },
                      { "v_l_IdRegistro", IdRegistro }
                  };

                // The four identifiers go out as a form-encoded body; ObtieneDatos returns the
                // JSON text that is parsed below into EtiquetasRootObject.
                var content = new FormUrlEncodedContent(values);
                ConexionWebService conexionServicioWeb = new ConexionWebService();
                var response = await conexionServicioWeb.ObtieneDatos(relativeUrl, content, "Campos Adicionales");

                EtiquetasRootObject etiqueta = JsonConvert.DeserializeObject<EtiquetasRootObject>(response);
                // A fresh collection is built on every load, so rows left over from an earlier
                // load or edit are dropped.
                camp = new ObservableCollection<EtiquetasValores>();
                int longitudEtiquetasValores = etiqueta.data.EtiquetasValores.Count;
                // With no fields, the controls stay hidden and a message is shown instead; the
                // visibility of the filter box and the list is not changed on this path.
                if (longitudEtiquetasValores == 0) {
                    controles.IsVisible = false;
                    BusyIndicator.IsBusy = false;
                    Mensaje.Text = "No hay campos adicionales asociados"; 
                    Mensaje.IsVisible = true;
                    return;
                }
                // Each server item is copied into a new EtiquetasValores whose display fields come
                // from its ETQ_TP_DATO code. The code picks the icon, and any code from "0" to "6"
                // makes the row visible; an unknown code leaves icono and texto null and EsVisible
                // "false".
                for (int i = 0; i < longitudEtiquetasValores; i++)
                {
                    string icono = null;
                    string texto = null;
                    string visible = "false";
                    string valor = etiqueta.data.EtiquetasValores[i].Valor;
                    string tipoDato = etiqueta.data.EtiquetasValores[i].ETQ_TP_DATO;
                    // EsNull records whether the server sent no value ("1") or some value ("0");
                    // it later decides the Operacion code sent on update.
                    string esnull = "0"; if (valor == null) { esnull = "1"; }
                    if (Equals(tipoDato, "0"))
                    { icono = "texto.png"; visible = "true"; }
                    if (Equals(tipoDato, "1"))
                    { icono = "numeric_icon.png"; visible = "true"; }
                    if (Equals(tipoDato, "2"))
                    { icono = "fecha.png"; visible = "true"; }
                    // For code "3" the raw value is also copied into Texto.
                    if (Equals(tipoDato, "3"))
                    { icono = "combobox.png"; visible = "true"; texto = valor; }
                    // For code "4" a stored value is replaced by a prompt string, so the row shows
                    // the prompt rather than the content; a null value stays null.
                    // Handle_ItemTapped relies on this: a non-null rich-text field always has a
                    // non-empty Valor and opens the detail page, while a null one shows a warning.
                    if (Equals(tipoDato, "4") && Equals(esnull, "0"))
                    { icono = "rtf.png"; visible = "true"; texto = "Consultar dato"; valor = "Presione para consultar el detalle"; }
                    else if (Equals(tipoDato, "4") && Equals(esnull, "1"))
                    { icono = "rtf.png"; visible = "true"; texto = "Consultar dato"; }
                    if (Equals(tipoDato, "5"))
                    { icono = "link.png"; visible = "true"; texto = "Visitar sitio web"; }
                    if (Equals(tipoDato, "6"))
                    { icono = "reloj.png"; visible = "true"; texto = "Visitar sitio web"; }
                    camp.Add(new EtiquetasValores()
                    {
                        IDEtiqueta = etiqueta.data.EtiquetasValores[i].IDEtiqueta,
                        Valor = valor,
                        Etiqueta = etiqueta.data.EtiquetasValores[i].Etiqueta,
                        IconSource = icono,
                        ColorHexa = "#FFFFFF",
                        ETQ_TP_DATO = etiqueta.data.EtiquetasValores[i].ETQ_TP_DATO,
                        EsNull = esnull,
                        EsVisible = visible,
                        Texto = texto,
                        Items = etiqueta.data.EtiquetasValores[i].Items,
                    });
                }

                listaCampos.ItemsSource = camp;

                // After a reload, the row tapped last is found by comparing its IDEtiqueta as text
                // with idSeleccionado. It is then made the current item and scrolled into view
                // with animation, using its index in DisplayItems.
                if (!string.IsNullOrEmpty(idSeleccionado))
                {
                    foreach(var item in camp)
                    {
                        if(Equals(item.IDEtiqueta.ToString(), idSeleccionado)){
                            int index = listaCampos.DataSource.DisplayItems.IndexOf(item);
                            listaCampos.CurrentItem = item;
                            listaCampos.LayoutManager.ScrollToRowIndex(index, true);
                        }
                    }
                }
                // Success path: makes the filter box and the list visible again after
                // Handle_ItemTapped hid them while a detail page or the browser was open.
                BusyIndicator.IsBusy = false;
                filterText.IsVisible = true;
                listaCampos.IsVisible = true;
                controles.IsVisible = true;
            }
            catch (Exception)
            {
                // Any failure in the request, parsing or list update ends here: the spinner stops,
                // and the retry button and an error text appear. sfReintentar_Clicked undoes this
                // and calls Conexion again.
                BusyIndicator.IsBusy = false;
                Mensaje.IsVisible = true;
                sfReintentar.IsVisible = true;
                Mensaje.Text = "No fue posible obtener los campos adicionales";
            }
        }

        /// <summary>
        /// Keeps the SearchBar for FilterContacts to read and re-applies the filter; before the
        /// first load DataSource can be null, and then nothing is filtered.
        /// </summary>
        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            //Sets value of searchBar
            searchBar = (sender as SearchBar);

            if (listaCampos.DataSource != null)
            {
                //Filter will be applied
                listaCampos.DataSource.Filter = FilterContacts;
                listaCampos.DataSource.RefreshFilter();
            }
        }

        //filter for textchange
        private bool FilterContacts(object obj)
        {
            // Case-insensitive substring match on the label only; with no search text every row
            // passes. Example: typing "fec" keeps a row labelled "Fecha inicio".
            if (searchBar == null || searchBar.Text == null)
            {
                //return boolean value
                return true;
            }

            if ((obj as EtiquetasValores).Etiqueta.ToLower().Contains(searchBar.Text.ToLower()))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Taps are handled by field type code. The identifier is saved first so Conexion can
        /// return to this row after a reload.
        /// </summary>
        private async void Handle_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Function to get the tapped item data
            var item = e.ItemData as EtiquetasValores;
            idSeleccionado = item.IDEtiqueta.ToString();
            // Rich-text field with content: subscribes to the "Conexion" message so the modal
            // CamposAdicionalesRTF page can ask for a reload, then opens that page. The list is
            // hidden and the spinner shown until Conexion restores them.
            if (Equals(item.ETQ_TP_DATO, "4") && !string.IsNullOrEmpty(item.Valor?.Trim()))
            {
                // IdRegistro and IdCampo both carry the tapped field's identifier, not the page's
                // IdRegistro.
                InfoNavegacion mydataclass = new InfoNavegacion
                {
                    IdModelo = IdModelo,
                    IdReferencia = IdReferencia,
                    IdReferencia2 = IdReferencia2,
                    TipoObjeto = TipoObjeto,
                    IdRegistro = item.IDEtiqueta.ToString(),
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    IdCampo = item.IDEtiqueta.ToString(),
                    IdGrupo = IdGrupo,
                    IdUsuario = IdUsuario,
                };
                MessagingCenter.Subscribe<CamposAdicionalesRTF>(this, "Conexion", (rd) =>
                {
                    Conexion();
                });
                await Navigation.PushModalAsync(new NavigationPage(new CamposAdicionalesRTF(mydataclass)));
                filterText.IsVisible = false;
                listaCampos.IsVisible = false;
                BusyIndicator.IsBusy = true;
            }
            else if(Equals(item.ETQ_TP_DATO, "4") && string.IsNullOrEmpty(item.Valor?.Trim()))
            {
                MensajeNotificacion popup = new MensajeNotificacion("W", "El campo no contiene datos para mostrar.");
                await Navigation.PushPopupAsync(popup, true);
            }

            if (Equals(item.ETQ_TP_DATO, "5") && !String.IsNullOrEmpty(item.Valor))
            {
                string link = item.Valor;
                
                if (link.StartsWith("http://", StringComparison.Ordinal) || link.StartsWith("https://", StringComparison.Ordinal))
                {
                    await Xamarin.Essentials.Browser.OpenAsync(link, BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    await Xamarin.Essentials.Browser.OpenAsync("http://" + link,  BrowserLaunchMode.SystemPreferred);
                }
                // The list is hidden and the spinner shown after the browser opens; Conexion, not
                // this handler, makes them visible again.
                filterText.IsVisible = false;
                listaCampos.IsVisible = false;
                BusyIndicator.IsBusy = true;
            }

            // Plain-text field with a value: shows the label and the full value in a read-only
            // popup whose only button closes it.
            if (Equals(item.ETQ_TP_DATO, "0") && !String.IsNullOrEmpty(item.Valor))
            {
                VerDescripcion popup = new VerDescripcion();
                popup.LblTitle.Text = item.Etiqueta;
                popup.LblText.Text = item.Valor;
                popup.Button1.Text = "Cerrar";
                popup.Button1.IsVisible = true;
                popup.Button1.Clicked += async (s, a) =>
                {
                    await PopupNavigation.PopAsync();
                };
                popup.Button2.IsVisible = false;
                await Navigation.PushPopupAsync(popup, true);
            }
        }

        private void listaCampos_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            var data = e.ItemData as EtiquetasValores;
            // Finds the swiped item by reference in camp. If it is not there, FirstOrDefault gives
            // null and IndexOf gives -1, which EditarCampo treats as no selection.
            var index = camp.IndexOf(camp.FirstOrDefault(itemData => itemData == data));
            itemIndex = index;
        }

        /// <summary>
        /// Attaches the tap that starts editing to the parent of the edit icon. Only the first icon
        /// seen gets wired; later calls do nothing because rightImage is already set.
        /// </summary>
        private void editar_BindingContextChanged(object sender, EventArgs e)
        {
            if (rightImage == null)
            {
                rightImage = sender as IconApp.IconView;
                (rightImage.Parent as View).GestureRecognizers.Add
                (
                    new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            EditarCampo();
                        })
                    }
                );
                rightImage.Source = "editar.png";
            }
        }

        /// <summary>
        /// Edits camp[itemIndex], the last swiped row. Propuesto blocks all edits, and
        /// PermiteEditar must be true; both refusals show the same warning. Rich-text fields (code
        /// "4") cannot be edited here.
        /// </summary>
        private async void EditarCampo()
        {
            listaCampos.ResetSwipe(false);
            if (!Propuesto)
            {
                if (PermiteEditar)
                {
                    try
                    {
                        // itemIndex is -1 when the swiped item was not found in camp; nothing
                        // happens then.
                        if (itemIndex >= 0)
                        {
                            var item = camp[itemIndex];

                            if (Equals(item.ETQ_TP_DATO, "4"))
                            {
                                MensajeNotificacion popup = new MensajeNotificacion("W", "No es posible editar texto enriquecido desde el app");
                                await Navigation.PushPopupAsync(popup, true);
                            }
                            else if (!PermiteEditar && !Equals(item.ETQ_TP_DATO, "4"))
                            {
                                EditarComentario popup = new EditarComentario(PermiteEditar, "4");
                                popup.CloseWhenBackgroundIsClicked = false;
                                popup.LblTitle.Text = item.Etiqueta;
                                popup.EntText.Text = item.Valor;
                                await Navigation.PushPopupAsync(popup, true);
                            }
                            else if (PermiteEditar && !Equals(item.ETQ_TP_DATO, "4"))
                            {
                                // The text, number, combo and link editors follow the same
                                // pattern. Each opens a popup with the current value; on Aceptar
                                // it stores the new value in the item and sends it. Operacion is
                                // "1" when the field already had a value (EsNull "0") and "0" when
                                // it had none.
                                if (item.ETQ_TP_DATO == "0")
                                {
                                    EditarComentario popup = new EditarComentario(PermiteEditar, "0");
                                    popup.CloseWhenBackgroundIsClicked = false;
                                    popup.LblTitle.Text = item.Etiqueta;
                                    popup.EntText.Text = item.Valor;
                                    await Navigation.PushPopupAsync(popup, true);
                                    popup.Aceptar.Clicked += async (s, a) =>
                                    {
                                        item.Valor = popup.EntText.Text;
                                        string Operacion = null; if (item.EsNull.Equals("0")){ Operacion = "1";}else{ Operacion = "0"; }
                                        ActualizarValorCampo(item.IDEtiqueta, item.ETQ_TP_DATO, item.Valor, Operacion);
                                    };
                                }
                                if (item.ETQ_TP_DATO == "1")
                                {
                                    EditarNumeros popup = new EditarNumeros(PermiteEditar);
                                    popup.CloseWhenBackgroundIsClicked = false;
                                    popup.LblTitle.Text = item.Etiqueta;
                                    popup.EntText.Text = item.Valor;
                                    await Navigation.PushPopupAsync(popup, true);
                                    popup.Aceptar.Clicked += async (s, a) =>
                                    {
                                        if (popup.Valido)
                                        {
                                            string Operacion = null; if (item.EsNull.Equals("0")) { Operacion = "1"; } else { Operacion = "0"; }
                                            var value = popup.EntText.Text;
                                            // Decimal points become commas before sending, so
                                            // "12.5" is stored and sent as "12,5"; this runs only
                                            // when the popup reports the text as valid.
                                            value = value.Replace(".", ",");
                                            item.Valor = value;
                                            ActualizarValorCampo(item.IDEtiqueta, item.ETQ_TP_DATO, item.Valor, Operacion);
                                        }
                                    };
                                }
                                if (item.ETQ_TP_DATO == "3")
                                {
                                    // The combo editor receives the current value and the field's
                                    // Items list and returns the choice in ValorSeleccionado.
                                    EditarCombo popup = new EditarCombo(PermiteEditar, item.Valor, item.Items);
                                    popup.CloseWhenBackgroundIsClicked = false;
                                    popup.LblTitle.Text = item.Etiqueta;
                                    await Navigation.PushPopupAsync(popup, true);
                                    popup.Aceptar.Clicked += async (s, a) =>
                                    {
                                        item.Valor = popup.ValorSeleccionado;
                                        string Operacion = null; if (item.EsNull.Equals("0")) { Operacion = "1"; } else { Operacion = "0"; }
                                        ActualizarValorCampo(item.IDEtiqueta, item.ETQ_TP_DATO, item.Valor, Operacion);
                                    };
                                }
                                if (item.ETQ_TP_DATO == "5")
                                {
                                    EditarComentario popup = new EditarComentario(PermiteEditar, "5");
                                    popup.CloseWhenBackgroundIsClicked = false;
                                    popup.LblTitle.Text = item.Etiqueta;
                                    popup.EntText.Text = item.Valor;
                                    await Navigation.PushPopupAsync(popup, true);
                                    popup.Aceptar.Clicked += async (s, a) =>
                                    {
                                        item.Valor = popup.EntText.Text;
                                        string Operacion = null; if (item.EsNull.Equals("0")) { Operacion = "1"; } else { Operacion = "0"; }
                                        ActualizarValorCampo(item.IDEtiqueta, item.ETQ_TP_DATO, item.Valor, Operacion);
                                    };
                                }
                                // Dates use the Syncfusion picker on this page instead of a popup.
                                // The field's identifier and null flag are kept in fields because
                                // btnAceptarFecha_Clicked sends the value later.
                                if (item.ETQ_TP_DATO == "2")
                                {
                                    fechaPicker.HeaderText = item.Etiqueta;
                                    IdEtiquetaFecha = item.IDEtiqueta;
                                    EsNullFecha = item.EsNull;
                                    if (string.IsNullOrEmpty(item.Valor))
                                    {
                                        dtFecha = DateTime.Today;
                                        fechaPicker.IsOpen = true;
                                    }
                                    else
                                    {
                                        // Stored dates must be day/month/four-digit year; any
                                        // other format throws, and the catch below reports it with
                                        // the full exception text.
                                        dtFecha = DateTime.ParseExact(item.Valor, "dd/MM/yyyy", new CultureInfo("en-US"));
                                        fechaPicker.Date = dtFecha;
                                        fechaPicker.IsOpen = true;
                                    }
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // Any exception while opening an editor is shown to the user as an error
                        // popup containing ex.ToString().
                        MensajeNotificacion popup2 = new MensajeNotificacion("E", ex.ToString());
                        await Navigation.PushPopupAsync(popup2, true);
                    }
                    
                }
                else
                {
                    MensajeNotificacion popup = new MensajeNotificacion("W", "No cuenta con permisos de edición, o el elemento se encuentran dentro del flujo de aprobación");
                    await Navigation.PushPopupAsync(popup, true);
                }
            }
            else
            {
                MensajeNotificacion popup = new MensajeNotificacion("W", "No cuenta con permisos de edición, o el elemento se encuentran dentro del flujo de aprobación");
                await Navigation.PushPopupAsync(popup, true);
            }
        }

        /// <summary>
        /// Only records the choice; nothing is sent until the accept button is pressed.
        /// </summary>
        private void fechaPicker_DateSelected(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            dtFecha = Convert.ToDateTime(e.NewValue);
        }

        private void btnCancelarFecha_Clicked(object sender, EventArgs e)
        {
                fechaPicker.IsOpen = false;
        }

        /// <summary>
        /// Writes the picked date into camp[itemIndex] in invariant dd/MM/yyyy form, so day 5 of
        /// month 3 becomes "05/03/" followed by the year. It then sends the value with the same
        /// Operacion rule as the other editors and closes the picker.
        /// </summary>
        private void btnAceptarFecha_Clicked(object sender, EventArgs e)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            camp[itemIndex].Valor = dtFecha.ToString("dd/MM/yyyy", culture);
            string Operacion = null; if (EsNullFecha.Equals("0")) { Operacion = "1"; } else { Operacion = "0"; }
            ActualizarValorCampo(IdEtiquetaFecha, "2", camp[itemIndex].Valor, Operacion);
            fechaPicker.IsOpen = false;
        }


        /// <summary>
        /// Sends one field's new value, then reloads. The spinner is shown and controles hidden
        /// first. Conexion runs after both success and failure; it clears that state and rebuilds
        /// camp from the server, so the list shows whatever the server returns rather than the
        /// locally written value.
        /// </summary>
        private async void ActualizarValorCampo(int IdEtiqueta, string TipoDato, string Valor, string Operacion)
        {
            try
            {
                BusyIndicator.IsBusy = true;
                controles.IsVisible = false;
                var relativeUrl = "/wswelretro/wswelretro.asmx/EditarCampos_App";
                // Each pair is URL-encoded by hand, and the pairs are joined with "&" into an
                // application/x-www-form-urlencoded body, so commas, slashes and spaces in Valor
                // are escaped. TipoRelacion2, IdReferencia2 and Origen are always sent as "0".
                var values = new[]
                {
                  new { Key = "v_l_IdModelo", Value = IdModelo },
                  new { Key = "v_l_IdTipo", Value = TipoObjeto },
                  new { Key = "v_l_IdReferencia", Value = IdReferencia },
                  new { Key = "v_l_IdRegistro", Value = IdRegistro },
                  new { Key = "v_l_IdEtiqueta", Value = IdEtiqueta.ToString()},
                  new { Key = "v_l_TipoDato", Value = TipoDato },
                  new { Key = "v_s_Valor", Value = Valor},
                  new { Key = "v_l_TipoRelacion2", Value = "0" },
                  new { Key = "v_l_IdReferencia2", Value = "0" },
                  new { Key = "v_l_Operacion", Value = Operacion },
                  new { Key = "v_l_Origen", Value = "0" },
                }.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value));

                StringContent content = new StringContent(string.Join("&", values), null, "application/x-www-form-urlencoded");

                VerificarDatos actualizarItem = new VerificarDatos();
                await actualizarItem.VerificaDatosWS(relativeUrl, content, "Actualizar valor del campo");
                Conexion();
            }
            catch (Exception)
            {
                // A failed update shows an error popup and still reloads, so the list returns to
                // the server's values.
                MensajeNotificacion popup = new MensajeNotificacion("E", "Ocurrió un problema al actualizar los datos en el servidor");
                await Navigation.PushPopupAsync(popup, true);
                Conexion();
            }
        }

        /// <summary>
        /// Retry after a failed load: hides the error state, shows the spinner and reloads.
        /// </summary>
        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            Conexion();
        }

        /// <summary>
        /// Runs on every appearance: resets the view to a loading state, copies identifiers and
        /// permissions from the parent tab and reloads the fields.
        /// </summary>
        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            controles.IsVisible = false;
            try
            {
                // The page must be hosted in TabsDinamicos; otherwise the cast gives null, the
                // next line throws, and the catch shows the retry button.
                TabsDinamicos tabActual = (this.Parent as TabsDinamicos);
                TipoObjeto = tabActual.TipoObjeto;
                TipoObjeto2 = tabActual.TipoRelacion2;
                IdModelo = tabActual.IdModelo;
                IdReferencia = tabActual.IdReferencia;
                IdReferencia2 = tabActual.IdReferencia2;
                IdRegistro = IdReferencia2;
                Administrador = tabActual.Administrador;
                PermiteBorrar = tabActual.PermiteBorrar;
                PermiteConsultar = tabActual.PermiteConsultar;
                PermiteCrear = tabActual.PermiteCrear;
                PermiteEditar = tabActual.PermiteEditar;
                Propuesto = tabActual.Propuesto;
                IdGrupo = tabActual.IdGrupo;
                IdUsuario = tabActual.IdUsuario;
                PermisosEdicionPeriodos = tabActual.PermisosPeriodos; 
                // For object type "20" the two identifiers swap roles: the tab's IdReferencia2
                // becomes the reference and its IdReferencia becomes the record.
                if (Equals(TipoObjeto, "20"))
                {
                    IdReferencia = tabActual.IdReferencia2;
                    IdRegistro = tabActual.IdReferencia;
                }
                IdModeloSeleccionado = tabActual.IdModeloSeleccionado;
                // Conexion is async void and catches its own errors, so failures of the request
                // itself never reach the catch below.
                Conexion();
            }
            catch (Exception)
            {
                BusyIndicator.IsBusy = false;
                sfReintentar.IsVisible = true;
                Mensaje.IsVisible = true;
            }
            base.OnAppearing();
        }
    }
}
