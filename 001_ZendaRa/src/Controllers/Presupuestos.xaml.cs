/*
 * Shows a searchable list of budgets fetched from a web service for the navigation context the
 * page was built with. The constructor copies the InfoNavegacion values into public fields, and
 * every OnAppearing hides the list and calls Conexion again. Conexion posts those values as form
 * fields, deserializes the JSON into PresupuestosViewModel items in the static pres collection,
 * and binds them to the list. Tapping a budget stores its id and opens TabsDinamicos; coming back
 * runs OnAppearing again, which reloads the list and scrolls to that budget. Search bar text
 * filters the list by budget name.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ZendaRa.Controllers
{
    public partial class Presupuestos : ContentPage
    {
        // Propagar Propiedades
        public string TipoObjeto;
        /// <summary>
        /// Set once in the constructor, posted as request parameters in Conexion and passed on when
        /// navigating.
        /// </summary>
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string IdReferencia;
        public string IdReferencia2;
        public string IdRegistro;
        /// <summary>
        /// Set on tap and kept across reloads so Conexion can select that budget again and scroll
        /// to it.
        /// </summary>
        public string idSeleccionado;
        public string Administrador;
        public string IdGrupo;

        /// <summary>
        /// Static, so all instances of this page share it; each load replaces it with a new
        /// collection.
        /// </summary>
        public static ObservableCollection<PresupuestosViewModel> pres { get; set; }

        // Indica la acción a llevar a cabo cuando se le da click a un presupuesto en el listview
        private async void Pres_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // If ItemData is not a PresupuestosViewModel, the cast yields null and reading
            // IdPresupuesto throws into the catch, which shows a warning popup.
            try
            {
                var selectedItem = e.ItemData as ZendaRa.ViewModel.PresupuestosViewModel;
                idSeleccionado = selectedItem.IdPresupuesto;
                // Copies the page context, except that IdReferencia becomes the tapped budget's id
                // and TipoObjeto is fixed to "16".
                InfoNavegacion infoNav = new InfoNavegacion
                {
                    IdModelo = IdModelo,
                    IdReferencia = selectedItem.IdPresupuesto,
                    IdReferencia2 = IdReferencia2,
                    TipoObjeto = "16",
                    IdRegistro = IdRegistro,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    Administrador = Administrador,
                    IdGrupo = IdGrupo
                };
                await Navigation.PushAsync(new TabsDinamicos(infoNav));

                // Puts the list back behind the activity indicator, the same state OnAppearing
                // sets before reloading.
                ActIndicador.IsVisible = true;
                filterText.IsVisible = false;
                listaPresupuestos.IsVisible = false;
            }
            catch (Exception)
            {
                MensajeNotificacion popup = new MensajeNotificacion("W", "No fue posible mostrar el presupuesto seleccionado.");
                await Navigation.PushPopupAsync(popup, true);
            }
        }
        public Presupuestos(InfoNavegacion info)
        {
            InitializeComponent();
            

            // Propagar propiedades
            TipoObjeto = info.TipoObjeto;
            IdModelo = info.IdModelo;
            IdReferencia = info.IdReferencia;
            IdReferencia2 = info.IdReferencia2;
            IdRegistro = info.IdRegistro;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;

            // The models button exists only when the caller asks for it; clicking it opens the
            // ObjetosModelo popup.
            if (info.AgregarBtnModelos)
            {
                var btn = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromFile("modelos_btn.png"),
                    Order = ToolbarItemOrder.Secondary
                };
                this.ToolbarItems.Add(btn);
                btn.Clicked += btnModelos_Clicked;
            }
        }
        /// <summary>
        /// Being async void, its callers cannot await it. Any failure in the request, in
        /// deserialization or in reading the result ends in the catch below.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                string ruta = "/wswelretro/wswelretro.asmx/Obtiene_Presupuestos_App";

                // Sent as URL-encoded form fields, so a null field value is posted as whatever
                // FormUrlEncodedContent makes of it.
                var parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                    new KeyValuePair<string, string>("v_l_Tipo", TipoObjeto),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                    new KeyValuePair<string, string>("v_l_Administrador", Administrador),
                    new KeyValuePair<string, string>("v_l_IdReferencia2", IdReferencia2)
                });

                var conexion = new ConexionWebService();
                string serv = await conexion.ObtieneDatos(ruta, parametros, "Presupuestos");

                PresupuestosRootObject rowObject = JsonConvert.DeserializeObject<PresupuestosRootObject>(serv);
                pres = new ObservableCollection<PresupuestosViewModel>();

                // A missing data or Presupuestos object throws here and ends in the error branch
                // instead of the empty-list message.
                int num = rowObject.data.Presupuestos.Count;

                if (num > 0)
                {
                    for (int i = 0; i < num; i++)
                    {
                        string moneda = rowObject.data.Presupuestos[i].Moneda;

                        // A blank or whitespace-only currency is shown as "Ninguna".
                        if (String.IsNullOrWhiteSpace(moneda))
                        {
                            moneda = "Ninguna";
                        }

                        // The hex string is kept as it is in ColorHexa and also parsed into a
                        // Xamarin color for binding.
                        Color col = Color.FromHex(rowObject.data.Presupuestos[i].ColorHexa);
                        // Turned into text with the current culture and a "%" suffix, e.g. 75.50m
                        // becomes "75.50%" (or "75,50%" in a comma-decimal culture).
                        decimal vCumplimiento = rowObject.data.Presupuestos[i].Cumplimiento;
                        pres.Add(new PresupuestosViewModel
                        {
                            IdPresupuesto = rowObject.data.Presupuestos[i].IdPresupuesto,
                            Presupuesto = rowObject.data.Presupuestos[i].Presupuesto,
                            Cumplimiento = vCumplimiento.ToString() + "%",
                            MPres = rowObject.data.Presupuestos[i].MPres,
                            MPresReal = rowObject.data.Presupuestos[i].MPresReal,
                            MPresDisponible = rowObject.data.Presupuestos[i].MPresDisponible,
                            ColorHexa = rowObject.data.Presupuestos[i].ColorHexa,
                            ColorXam = col,
                            Moneda = moneda,
                            IconSource = "presupuesto.png"
                        });
                    }

                    listaPresupuestos.ItemsSource = pres;

                    // After returning from a budget's tabs, that budget is found by comparing ids
                    // as strings.
                    if (!string.IsNullOrEmpty(idSeleccionado))
                    {
                        foreach (var item in pres)
                        {
                            if (Equals(item.IdPresupuesto.ToString(), idSeleccionado))
                            {
                                // The index comes from DisplayItems, the list as currently
                                // filtered and sorted, because ScrollToRowIndex works on displayed
                                // rows.
                                var index = listaPresupuestos.DataSource.DisplayItems.IndexOf(item);

                                listaPresupuestos.CurrentItem = item;
                                listaPresupuestos.LayoutManager.ScrollToRowIndex(index, true);
                            }
                        }
                    }

                    // Shown only on success; every failure leaves the list hidden.
                    ActIndicador.IsVisible = false;
                    filterText.IsVisible = true;
                    listaPresupuestos.IsVisible = true;
                }
                else
                {
                    // An empty result keeps the list hidden and shows a message instead of the
                    // retry button.
                    BusyIndicator.IsBusy = false;
                    Mensaje.IsVisible = true;
                    Mensaje.Text = "No hay presupuestos asociados";
                }
            }
            catch (Exception)
            {
                // Any exception hides the busy indicator and offers the retry button, whose
                // handler calls Conexion again.
                BusyIndicator.IsVisible = false;
                BusyIndicator.IsBusy = false;
                sfReintentar.IsVisible = true;
                Mensaje.IsVisible = true;
                Mensaje.Text = "No fue posible obtener los presupuestos";
            }
        }

        /// <summary>
        /// The search bar that last raised TextChanged; FilterContacts reads its text.
        /// </summary>
        SearchBar searchBar;
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listaPresupuestos.DataSource != null)
            {
                // The predicate is set again on every change, and RefreshFilter reapplies it to
                // all items.
                listaPresupuestos.DataSource.Filter = FilterContacts;

                // Refresh the filter
                listaPresupuestos.DataSource.RefreshFilter();
            }
        }
        private bool FilterContacts(object obj)
        {
            // No search bar yet, or null text, shows every item; empty text also matches every
            // item because Contains("") is true.
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }

            // Case-insensitive substring match on the name, e.g. "ven" matches "Ventas 2024".
            if ((obj as ZendaRa.ViewModel.PresupuestosViewModel).Presupuesto.ToLower().Contains(searchBar.Text.ToLower()))
            {
                return true;
            }

            return false;
        }




        private async void btnModelos_Clicked(object sender, EventArgs e)
        {

            ObjetosModelo popup = new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador);
            await Navigation.PushPopupAsync(popup, true);
        }

        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            // Restores the loading state before the new request, undoing the error state set by
            // Conexion.
            BusyIndicator.IsVisible = true;
            BusyIndicator.IsBusy = true;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            Conexion();
        }

        protected override void OnAppearing()
        {
            // Runs on first display and again on every return from TabsDinamicos, so the list is
            // fetched again each time.
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;
            Mensaje.IsVisible = false;
            filterText.IsVisible = false;
            listaPresupuestos.IsVisible = false;
            Conexion();
            base.OnAppearing();
        }
    }
}
