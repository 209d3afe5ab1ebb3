/*
 * Shows one budget's summary and its account breakdown on a Xamarin.Forms page. The constructor
 * copies identifiers from the navigation info into fields. Every OnAppearing hides the controls
 * and calls Conexion, which posts those identifiers to a web service and fills the gauge and
 * labels from the first budget returned. On success, Conexion checks the stored TimeStamp and then
 * starts Cuentas, which loads account rows into the static cuentasPres collection and passes them
 * to llenarCuadricula to build the grid. Each retry button reruns one of the two loads.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendaRa.Conexiones;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfSchedule.XForms;
using ImageCircle.Forms.Plugin.Abstractions;
using GraphQL;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfRotator.XForms;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using ZendaRa.PopUps;
using Syncfusion.SfGauge.XForms;
using Syncfusion.DataSource.Extensions;
using Newtonsoft.Json;
using Xamarin.Forms.Maps;
using Syncfusion.SfDataGrid;

namespace ZendaRa.Controllers
{
    public partial class PresupuestoDetalle : ContentPage
    {
        public string idPresupuesto;
        public static ObservableCollection<PresupuestosViewModel> detallePres { get; set; }
        /// <summary>
        /// Static, so every instance of this page shares it; Cuentas replaces it on each load, and
        /// llenarCuadricula binds it as the grid's ItemsSource.
        /// </summary>
        public static ObservableCollection<PresupuestosCuentasViewModel> cuentasPres { get; set; }

        public decimal cumpPresupuesto;
        public static string nombrePresupuesto { get; set; }
        /// <summary>
        /// Empty until the first successful Conexion, then holds the server's value so later loads
        /// can tell whether the budget changed.
        /// </summary>
        public string TimeStamp;

        public string TipoObjeto;
        public string IdReferencia;
        public string IdReferencia2;
        public string IdRegistro;
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string IdGrupo;

        /// <summary>
        /// Being async void, callers cannot await it, so every failure has to be handled by the
        /// catch below; it runs on each appearance and on each summary retry.
        /// </summary>
        private async void Conexion() // Conexion para el detalle de los presupuestos
        {
            try
            {
                string ruta = "/wswelretro/wswelretro.asmx/Obtiene_Presupuestos_App";

                // The referenced id goes out as v_l_IdReferencia here, while Cuentas sends the
                // same field as v_l_IdPresupuesto; v_l_Tipo is always "0".
                var content = new FormUrlEncodedContent(
                                        new[]
                                            {
                                                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                                                new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                                                new KeyValuePair<string, string>("v_l_Tipo", "0"),
                                                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                                                new KeyValuePair<string, string>("v_l_Administrador", Administrador),
                                                new KeyValuePair<string, string>("v_l_IdReferencia2", IdReferencia2)
                                            });

                ConexionWebService cwb = new ConexionWebService();

                string res = await cwb.ObtieneDatos(ruta, content, "Presupuestos");

                PresupuestosRootObject presupuestos = JsonConvert.DeserializeObject<PresupuestosRootObject>(res);

                detallePres = new ObservableCollection<PresupuestosViewModel>();

                string ColorHexa;

                // Only the first budget in the response is read; an empty list throws at this
                // index and lands in the catch, which shows the retry controls.
                ColorHexa = presupuestos.data.Presupuestos[0].ColorHexa;

                Color color = Color.FromHex(ColorHexa);

                var Porcentaje = presupuestos.data.Presupuestos[0].Cumplimiento;

                Cumplimiento.Text = Porcentaje.ToString() + "%";

                
                // The same percentage drives both the label and the gauge bar, e.g. 75 shows as
                // "75%" and sets the bar value to 75.0.
                BarPointer.Value = System.Convert.ToDouble(Porcentaje);

                 BarPointer.Color = color;

                Presupuesto.Text = presupuestos.data.Presupuestos[0].Presupuesto;

                Moneda.Text = presupuestos.data.Presupuestos[0].Moneda;

                PresTotal.Text = presupuestos.data.Presupuestos[0].MPres;

                Ejecutado.Text = presupuestos.data.Presupuestos[0].MPresReal;

                Disponible.Text = presupuestos.data.Presupuestos[0].MPresDisponible;

                Peso.Text = presupuestos.data.Presupuestos[0].PESO;

                // The comparison runs only when a previous value exists, so the first load never
                // warns. For example, if "A" is stored and the server returns "B", the popup shows
                // and TimeStamp then becomes "B".
                if (string.IsNullOrEmpty(TimeStamp) == false)
                {
                    if (!object.Equals(TimeStamp, presupuestos.data.Presupuestos[0].TimeStamp))
                    {
                        MensajeNotificacion pagina = new MensajeNotificacion("W", "Los datos fueron modificados por otro usuario, por lo que fueron actualizados.");
                        await Navigation.PushPopupAsync(pagina);
                    }
                }
                
                TimeStamp = presupuestos.data.Presupuestos[0].TimeStamp;

                // The controls become visible only after every label above has been filled without
                // error.
                controles.IsVisible = true;

                ActIndicador.IsVisible = false;

                // Not awaited, so the summary stays visible while the accounts load; a failure
                // there is handled by Cuentas' own catch and does not reach this one.
                Cuentas();
            }
            catch (Exception Ex)
            {
                // The controls stay hidden and the activity indicator stays visible, so only the
                // message and the retry button are left for the user to act on.
                BusyIndicator.IsVisible = false;
                ActIndicador.IsVisible = true;
                sfReintentar.IsVisible = true;
                Mensaje.IsVisible = true;
                Mensaje.Text = "No fue posible obtener los presupuestos";
                sfReintentar.IsVisible = true;
            }
        }

        /// <summary>
        /// Loads the account rows for the budget in IdReferencia, then hands them to
        /// llenarCuadricula; both the empty result and any failure end with a message in the
        /// accounts area instead of a grid.
        /// </summary>
        private async void Cuentas()
        {
            int CantReg = 0;

            try
            {
                string ruta = "/wswelretro/wswelretro.asmx/Obtiene_DetallePresupuesto_App";

                var content = new FormUrlEncodedContent(
                                        new[]
                                            {
                                                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                                                new KeyValuePair<string, string>("v_l_IdPresupuesto", IdReferencia),
                                            });

                ConexionWebService cwb = new ConexionWebService();

                string res = await cwb.ObtieneDatos(ruta, content, "Cuentas Presupuestarias");

                PresupuestosCuentasRootObject presupuestoCuenta = JsonConvert.DeserializeObject<PresupuestosCuentasRootObject>(res);

                // The collection is replaced before the count is checked; when no rows arrive, the
                // grid is not rebuilt and keeps the ItemsSource it already had.
                cuentasPres = new ObservableCollection<PresupuestosCuentasViewModel>();

                CantReg = presupuestoCuenta.data.DetallePresupuesto.Count;

                // On zero rows only the busy indicator is hidden and the text is set;
                // ActIndicadorCuentas and listaCuentas are left unchanged.
                if (CantReg == 0)
                {
                    BusyIndicatorCuentas.IsVisible = false;

                    MensajeCuentas.Text = "No hay cuentas asociadas";

                    return;
                }

                for (int i = 0; i < CantReg; i++)
                {
                    // Copies seven fields of each service row into a view model; the grid maps its
                    // columns onto these property names.
                    cuentasPres.Add(new PresupuestosCuentasViewModel()
                    {
                        IDCUENTA = presupuestoCuenta.data.DetallePresupuesto[i].IDCUENTA,
                        ANO = presupuestoCuenta.data.DetallePresupuesto[i].ANO,
                        PERIODO = presupuestoCuenta.data.DetallePresupuesto[i].PERIODO,
                        CUENTA = presupuestoCuenta.data.DetallePresupuesto[i].CUENTA,
                        PRESTOTAL = presupuestoCuenta.data.DetallePresupuesto[i].PRESTOTAL,
                        MNTREAL = presupuestoCuenta.data.DetallePresupuesto[i].MNTREAL,
                        MNTDISPONIBLE = presupuestoCuenta.data.DetallePresupuesto[i].MNTDISPONIBLE,
                    });
                }

                llenarCuadricula();

            }
            catch (Exception Ex)
            {
                BusyIndicatorCuentas.IsVisible = false;
                ActIndicadorCuentas.IsVisible = false;
                sfReintentarCuentas.IsVisible = true;
                MensajeCuentas.IsVisible = true;
                MensajeCuentas.Text = "No fue posible obtener las cuentas";
            }
        }
        /// <summary>
        /// Rebuilds the grid columns from scratch and shows the list, so calling it again after a
        /// retry does not add duplicate columns.
        /// </summary>
        private void llenarCuadricula()
        {
            // With auto-generation off, only the six columns added below appear.
            dataGrid.AutoGenerateColumns = false;

            if (dataGrid.Columns != null)
            {
                dataGrid.Columns.Clear();
            }

            dataGrid.ItemsSource = cuentasPres;

            // Year and period are fixed at 55 wide because the minimum and maximum widths match
            // and the sizer is None.
            var col1 = new GridTextColumn
            {
                MappingName = "ANO",
                HeaderText = "Año",
                MinimumWidth = 55,
                MaximumWidth = 55,
                ColumnSizer = ColumnSizer.None,
            };

            var col2 = new GridTextColumn
            {
                MappingName = "PERIODO",
                HeaderText = "Período",
                MinimumWidth = 55,
                MaximumWidth = 55,
                ColumnSizer = ColumnSizer.None,
            };

            // Auto-sized columns fit their content but never shrink below 100.
            var col3 = new GridTextColumn
            {
                MappingName = "CUENTA",
                HeaderText = "Cuenta",
                ColumnSizer = ColumnSizer.Auto,
                MinimumWidth = 100,
            };

            var col4 = new GridTextColumn
            {
                MappingName = "PRESTOTAL",
                HeaderText = "Presupuestado",
                MinimumWidth = 100,
                ColumnSizer = ColumnSizer.Auto,
            };

            var col5 = new GridTextColumn
            {
                MappingName = "MNTREAL",
                HeaderText = "Ejecutado",
                ColumnSizer = ColumnSizer.Auto,
                MinimumWidth = 100,
            };
            // Star sizing lets the last column take whatever width the others leave.
            var col6 = new GridTextColumn
            {
                MappingName = "MNTDISPONIBLE",
                HeaderText = "Disponible",
                MinimumWidth = 100,
                ColumnSizer = ColumnSizer.Star,
            };

            dataGrid.Columns.Add(col1);
            dataGrid.Columns.Add(col2);
            dataGrid.Columns.Add(col3);
            dataGrid.Columns.Add(col4);
            dataGrid.Columns.Add(col5);
            dataGrid.Columns.Add(col6);

            // Keeps the first two columns, Año and Período, in place while the wider amount
            // columns scroll horizontally.
            dataGrid.FrozenColumnsCount = 2;

            ActIndicadorCuentas.IsVisible = false;

            listaCuentas.IsVisible = true;
        }

        /// <summary>
        /// Restores the loading state and reloads the summary; a successful Conexion then reloads
        /// the accounts too.
        /// </summary>
        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            BusyIndicator.IsVisible = true;
            ActIndicador.IsVisible = true;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            Conexion();
        }

        /// <summary>
        /// Reloads only the accounts and leaves the summary as it is.
        /// </summary>
        private void sfReintentarCuentas_Clicked(object sender, EventArgs e)
        {
            BusyIndicatorCuentas.IsVisible = true;
            ActIndicadorCuentas.IsVisible = true;
            sfReintentarCuentas.IsVisible = false;
            MensajeCuentas.IsVisible = false;
            Cuentas();
        }

        /// <summary>
        /// Because this runs on every appearance, returning to the page fetches fresh data and can
        /// trigger the TimeStamp warning.
        /// </summary>
        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            controles.IsVisible = false;
            Conexion();
            base.OnAppearing();
        }

        /// <summary>
        /// The fields are set here, before OnAppearing first calls Conexion and Cuentas, which send
        /// them to the service.
        /// </summary>
        public PresupuestoDetalle(InfoNavegacion info)
        {
            InitializeComponent();

            TipoObjeto = info.TipoObjeto;
            IdModelo = info.IdModelo;
            IdReferencia = info.IdReferencia;
            IdReferencia2 = info.IdReferencia2;
            IdRegistro = info.IdRegistro;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            IdGrupo = info.IdGrupo;
            Administrador = info.Administrador;
        }
    }
}
