/*
 * Shows a popup with two modes, picked by a segmented control: scanning a QR code to read
 * connection settings, or showing a QR code built from the settings passed to the constructor. The
 * connection type, server and folder are static, so each new popup overwrites the values the last
 * one stored. The Escanear flag links the handlers: scan results are applied only while it is
 * true. It is cleared on entering export mode or after a good read, and set again on entering scan
 * mode or pressing retry.
 */
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodigoQR : PopupPage
    {
        #region Variables
        public static string TipoConexion { get; set; }
        public static string Directorio { get; set; }
        public static string Servidor { get; set; }
        bool Escanear;
        #endregion
        #region Propiedades
        /// <summary>
        /// Exposes the named XAML controls so code holding the popup can read or change them.
        /// </summary>
        public Syncfusion.XForms.Buttons.SfButton BtnAceptar
        {
            get { return btnAceptar; }
        }
        public Label lblTipoconexion
        {
            get { return lblTipoConexion; }
        }
        public Label lblServer
        {
            get { return lblServidor; }
        }
        public Label lblDirectory
        {
            get { return lblDirectorio; }
        }
        #endregion
        #region ClickCerrar
        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        /// <summary>
        /// Pops every open popup, not just this one, and ignores any exception from the navigation
        /// stack.
        /// </summary>
        public async void CloseAllPopup()
        {
            try
            {
                await PopupNavigation.Instance.PopAllAsync(true);
            }
            catch (Exception)
            {
                return;
            }
        }
        #endregion
        #region Segmentos
        /// <summary>
        /// Index 0 shows the scanner and index 1 shows the export code. Each branch fades the other
        /// panels out one after another before fading its own panel in.
        /// </summary>
        private async void seleccion_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            if (seleccion.SelectedIndex == 0)
            {
                Escanear = true;
                await ResultadosQR.FadeTo(0, 250, Easing.CubicIn);
                ResultadosQR.IsVisible = false;
                await ExportarQR.FadeTo(0, 250, Easing.CubicIn);
                ExportarQR.IsVisible = false;
                ImportarQR.IsVisible = true;
                await ImportarQR.FadeTo(100, 1000, Easing.CubicOut);
            }
            if (seleccion.SelectedIndex == 1)
            {
                Escanear = false;
                await ResultadosQR.FadeTo(0, 250, Easing.CubicIn);
                ResultadosQR.IsVisible = false;
                await ImportarQR.FadeTo(0, 250, Easing.CubicIn);
                ImportarQR.IsVisible = false;
                ExportarQR.IsVisible = true;
                await ExportarQR.FadeTo(100, 1000, Easing.CubicOut);

                // If any of the three values is null, empty or only whitespace, a pending message
                // is shown instead of the code.
                if (string.IsNullOrEmpty(TipoConexion)
                    || string.IsNullOrEmpty(Servidor)
                    || string.IsNullOrEmpty(Directorio)
                    || string.IsNullOrWhiteSpace(TipoConexion)
                    || string.IsNullOrWhiteSpace(Servidor)
                    || string.IsNullOrWhiteSpace(Directorio))
                {
                    MensajePendientes.IsVisible = true;
                    CodigoQRAExportar.IsVisible = false;
                }
                else
                {
                    MensajePendientes.IsVisible = false;
                    CodigoQRAExportar.IsVisible = true;
                    // Uses the same prefix and semicolon order that the scan handler checks and
                    // splits, so an exported code can be read back by this popup.
                    CodigoQRAExportar.BarcodeValue = "ZendaRa;" + TipoConexion + ";" + Servidor + ";" + Directorio;
                }
            }
        }

        #endregion

        #region Auxiliares
        private void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            // Runs on the main thread because it changes labels and layouts, whatever thread
            // raised the scan event.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Escanear)
                {
                    try
                    {
                        // Concatenating with an empty string turns the result into its text, and a
                        // null result into an empty string.
                        string qr = result + "";
                        if (!string.IsNullOrWhiteSpace(qr) && qr.StartsWith("ZendaRa;"))
                        {
                            // Commas and tabs split the text as well as semicolons, so a server or
                            // folder that contains a comma lands in the wrong field. For example,
                            // "ZendaRa;TCP;host;a,b" gives "a" as the folder.
                            char[] delimitador = new char[] { ',', ';', '\t' };
                            string[] lectura = qr.Split(delimitador);

                            // A code with too few fields throws here and is dropped by the catch.
                            // Lines before the failing index still run: for "ZendaRa;TCP", the
                            // type label becomes "TCP", and reading index 2 then throws.
                            lblTipoConexion.Text = lectura[1];
                            lblServidor.Text = lectura[2];
                            lblDirectorio.Text = lectura[3];

                            await ImportarQR.FadeTo(0, 250, Easing.CubicOut);
                            ImportarQR.IsVisible = false;
                            ResultadosQR.IsVisible = true;

                            await ResultadosQR.FadeTo(100, 1000, Easing.CubicIn);
                            // Scanning stops only after the results panel has faded in.
                            Escanear = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        return;
                    }
                }
            });
        }
        #endregion

        #region btnReintentar
        /// <summary>
        /// Returns from the results panel to the scanner and turns scanning back on only after the
        /// scanner fades in.
        /// </summary>
        private async void btnCancelar_Clicked(object sender, EventArgs e)
        {
            await ResultadosQR.FadeTo(0, 250, Easing.CubicIn);
            ResultadosQR.IsVisible = false;
            ImportarQR.IsVisible = true;

            await ImportarQR.FadeTo(100, 1000, Easing.CubicOut);
            ResultadosQR.IsVisible = false;
            Escanear = true;
            ImportarQR.IsVisible = true;
        }
        #endregion

        #region btnAceptar
        private void btnAceptar_Clicked(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        #endregion

        #region Constructor
        public CodigoQR(string tipoConexion, string servidor, string directorio)
        {
            this.InitializeComponent();
            // Setting these static values here affects every instance of the popup, not only this
            // one.
            TipoConexion = tipoConexion;
            Servidor = servidor;
            Directorio = directorio;
            // The popup opens ready to accept scans.
            Escanear = true;
        }
        #endregion
    }
}
