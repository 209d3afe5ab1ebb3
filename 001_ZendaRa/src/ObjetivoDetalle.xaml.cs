/*
 * Shows an objective's detail page inside a TabsDinamicos container. On appearing, it copies the
 * identifiers from the parent page and posts them to a web service. It then fills a gauge, labels
 * and an indicator list from the first returned object. A second request supplies the caption for
 * the description label and button. Tapping an indicator pushes a new TabsDinamicos for it, the
 * search bar filters indicators by name, and a failed load shows a retry button that reruns the
 * same load.
 */
using ZendaRa.Tabs;
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfGauge.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using static ZendaRa.Tabs.TabsDinamicos;

namespace ZendaRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObjetivoDetalle : ContentPage
    {
        public static ObservableCollection<ObjetivoDetalleViewModel> obj { get; set; }
        /// <summary>
        /// Static, so every instance of this page shares it; Conexion replaces it with a new
        /// collection on each load whose response contains indicators.
        /// </summary>
        public static ObservableCollection<IndicadoresViewModel> ind { get; set; }
        public string Descripcion;
        /// <summary>
        /// Timestamp from the previous load; it stays empty on the first load, so the "modified by
        /// another user" warning can only appear on a reload.
        /// </summary>
        public string TimeStamp;
        /// <summary>
        /// Set when an indicator is tapped, so that the next load can make that indicator the
        /// list's current item again.
        /// </summary>
        public String IdIndicador;
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string IdReferencia;
        public String ObjetoRelacionado;
        public string TipoObjeto { get; set; }
        public string Administrador;
        public string IdGrupo;
        /// <summary>
        /// Last search bar that raised TextChanged; FiltrarIndicadores reads its text.
        /// </summary>
        SearchBar searchBar;

        /// <summary>
        /// The navigation info marks the target as object type "3" and passes the current stack
        /// depth along with the indicator's id and name.
        /// </summary>
        private async void Indicador_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            IndicadoresViewModel vm = e.ItemData as IndicadoresViewModel;
            IdIndicador = vm.IDIND.ToString();

            var itemTap = new InfoNavegacion
            {
                NavStack = Navigation.NavigationStack.Count,
                IdModelo = IdModelo,
                IdModeloSeleccionado = IdModeloSeleccionado,
                TipoObjeto = "3",
                TipoRelacion2 = "0",
                IdReferencia = IdIndicador,
                IdReferencia2 = "0",
                NombreObjeto = vm.NOMBREIND,
                Administrador = Administrador,
                IdGrupo = IdGrupo,
            };
             await Navigation.PushAsync(new TabsDinamicos(itemTap));
        }

        private async void btnDescripcion_Clicked(object sender, EventArgs e)
        {
            VerDescripcion verDescripcion = new VerDescripcion();
            // The title reuses the objective name that Conexion put in the Objetivo label,
            // alongside the description text it stored.
            verDescripcion.LblTitle.Text = Objetivo.Text;
            verDescripcion.LblText.Text = Descripcion;
            await Navigation.PushPopupAsync(verDescripcion);
        }

        /// <summary>
        /// Puts the page back into its loading state and hides the error before running the same
        /// load again.
        /// </summary>
        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            ActIndicador.IsVisible = true;
            BusyIndicator.IsVisible = true;
            BusyIndicator.IsBusy = true;
            controles.IsVisible = false;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            Conexion();
        }
        /// <summary>
        /// Any exception in the requests, the JSON parsing or the indexing below lands in the catch
        /// block, which hides the busy indicator and shows the retry button.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                var solicitud = "/wswelretro/wswelretro.asmx/Obtiene_FichaObjeto_App";

                //Datos
                var parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdObjetivo", IdReferencia),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                    new KeyValuePair<string, string>("v_l_Administrador", Administrador),

                });

                //Gauge
                var conexion = new ConexionWebService();
                var respuesta = await conexion.ObtieneDatos(solicitud, parametros, "Objetos");
                var res = JsonConvert.DeserializeObject<ObjetivosRootObject>(respuesta);
                // Only the first returned object is read; an empty Objetos list throws here and
                // ends in the error message.
                decimal DecimalCump = res.data.Objetos[0].CUMPLIMIENTO;
                Color colorBarra = Color.FromHex(res.data.Objetos[0].ColorHexa);

                // The gauge takes the value as a double, while the label shows the decimal text in
                // the current culture's format plus "%", e.g. 87.5 becomes "87.5%".
                BarPointer.Value = Convert.ToDouble(DecimalCump);
                BarPointer.Color = colorBarra;
                Cumplimiento.Text = DecimalCump.ToString() + "%";

                Objetivo.Text = res.data.Objetos[0].OBJETIVO;
                Perspectiva.Text = res.data.Objetos[0].PERSPECTIVA;
                Peso.Text = res.data.Objetos[0].PESO;

                Descripcion = res.data.Objetos[0].Descripcion;
                // A warning appears only when an earlier timestamp exists and differs from the new
                // one; the new value is then stored for the next comparison.
                if (!string.IsNullOrEmpty(TimeStamp) && !TimeStamp.Equals(res.data.Objetos[0].Timestamp))
                {
                    var mensaje = new MensajeNotificacion("W", "Los datos fueron modificados por otro usuario, por lo que fueron actualizados.");
                    await Navigation.PushPopupAsync(mensaje);
                }
                TimeStamp = res.data.Objetos[0].Timestamp;
                if (string.IsNullOrEmpty(Descripcion))
                {
                    lblDescripcion.IsVisible = false;
                    btnDescripcion.IsVisible = false;
                }
                else
                {
                    // ObtieneEtiquetaDesc catches its own failures, so this await always yields a
                    // caption.
                    lblDescripcion.Text = await ObtieneEtiquetaDesc();
                    btnDescripcion.IsVisible = true;
                    lblDescripcion.IsVisible = true;
                }
                // When Indicadores is null, neither the list nor the "no indicators" message is
                // shown, and ind keeps its earlier value.
                if (res.data.Indicadores != null)
                {
                    ind = new ObservableCollection<IndicadoresViewModel>();
                    int count = res.data.Indicadores.Count;
                    if (count == 0)
                    {
                        MensajeIndicadores.IsVisible = true;
                    }
                    else
                    {
                        for (var i = 0; i < count; i++)
                        {
                            // Each row gets both the hex string and the parsed Color, and its
                            // percentage text is built the same way as the objective's.
                            Color colorHexa = Color.FromHex(res.data.Indicadores[i].ColorHexa);
                            decimal DecimalCumpInd = res.data.Indicadores[i].CUMPINDICADOR;
                            ind.Add(new IndicadoresViewModel()
                            {
                                IDIND = res.data.Indicadores[i].IDIND,
                                NOMBREIND = res.data.Indicadores[i].NOMBREIND,
                                CUMPINDICADOR = DecimalCumpInd.ToString() + "%",
                                ColorHexa = res.data.Indicadores[i].ColorHexa,
                                IconSource = "indicadores",
                                ColorXam = colorHexa
                            });
                        }
                        listaIndicadores.ItemsSource = ind;
                        // Ids are compared as strings; if several items matched, the last one
                        // would end up as the current item.
                        if (!string.IsNullOrEmpty(IdIndicador))
                        {
                            foreach (IndicadoresViewModel indi in ind)
                            {
                                if (indi.IDIND.ToString().Equals(IdIndicador))
                                {
                                    listaIndicadores.CurrentItem = indi;
                                }
                            }
                        }
                        indicadores.IsVisible = true;
                    }
                }
                // The controls are shown only after every field has been filled, so a failure
                // part-way leaves them hidden.
                controles.IsVisible = true;
                ActIndicador.IsVisible = false;
            }
            catch (Exception)
            {
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "Ocurrió un problema al cargar el objeto.";
                Mensaje.IsVisible = true;
                sfReintentar.IsVisible = true;
            }
        }

        /// <summary>
        /// Returns the caption for the description label and sets the button text as a side effect:
        /// a custom caption is used as is, e.g. "Ver Alcance", while the default yields "Ver
        /// descripción"; a failed request falls back to that same default.
        /// </summary>
        private async Task<string> ObtieneEtiquetaDesc()
        {
            try
            {
                var solicitud = "/wswelretro/wswelretro.asmx/Obtiene_ParametrosDescripcionEtiquetas_App";
                var parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                });
                var conexion = new ConexionWebService();
                var response = await conexion.ObtieneDatos(solicitud, parametros, "Descripción");
                DescripcionModelRoot data = JsonConvert.DeserializeObject<DescripcionModelRoot>(response);
                string res = data.data.Pp_s_CaptionObjetivo;
                if (!string.IsNullOrEmpty(res))
                {
                    btnDescripcion.Text = "Ver " + res;
                    return res;
                }
                else
                {
                    res = "Descripción";
                    btnDescripcion.Text = "Ver " + res.ToLower();
                    return res;
                }
            }
            catch (Exception)
            {
                btnDescripcion.Text = "Ver descripción";
                return "Descripción";
            }
        }

        /// <summary>
        /// The filter delegate is set again on every keystroke and then refreshed; nothing happens
        /// before the list has a data source.
        /// </summary>
        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listaIndicadores.DataSource != null)
            {
                listaIndicadores.DataSource.Filter = FiltrarIndicadores;
                listaIndicadores.DataSource.RefreshFilter();
            }
        }
        /// <summary>
        /// Matching is case-insensitive because both sides are lowercased; empty search text keeps
        /// every item, since every name contains the empty string.
        /// </summary>
        private bool FiltrarIndicadores(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
                return true;

            var indicador = (obj as IndicadoresViewModel);
            if (indicador.NOMBREIND.ToLower().Contains(searchBar.Text.ToLower()))
                return true;
            else
                return false;
        }

        /// <summary>
        /// The page relies on being hosted directly in a TabsDinamicos and copies its identifiers
        /// before every load, so each appearance, including a return from an indicator, reloads the
        /// data. Conexion is async void and not awaited, so base.OnAppearing runs before the load
        /// finishes.
        /// </summary>
        protected override void OnAppearing()
        {
            TabsDinamicos page = this.Parent as TabsDinamicos;
            TipoObjeto = page.TipoObjeto;
            IdModelo = page.IdModelo;
            IdModeloSeleccionado = page.IdModeloSeleccionado;
            IdReferencia = page.IdReferencia;
            Administrador = page.Administrador;
            IdGrupo = page.IdGrupo;
            Conexion();
            base.OnAppearing();
        }

    }
}
