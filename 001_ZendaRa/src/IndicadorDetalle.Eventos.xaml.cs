
/*
 * Handles the indicator detail page's user events and its appearance. When the page appears, it
 * copies its navigation context and permissions from the hosting TabsDinamicos into its own
 * fields, shows the loading state and calls Detalle. Tapping a period row while the grid is not in
 * edit mode packs those same fields and the row's ids into an InfoNavegacion and pushes a new
 * TabsDinamicos. The slider scrolls the grid, and the retry button turns the shimmer on and
 * re-runs DatosPeriodos.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.SfDataGrid.XForms;

using ZendaRa.ViewModel;
using ZendaRa.Tabs;
using Rg.Plugins.Popup.Extensions;

namespace ZendaRa
{
    public partial class IndicadorDetalle : ContentPage
    {
        private void sfReintentarPeriodos_Clicked(object sender, EventArgs e)
        {
            // The shimmer is activated before the reload starts, so the loading effect shows while
            // DatosPeriodos runs.
            shimmer.IsActive = true;
            DatosPeriodos();
        }

        /*Evento del grid que cachas cuando se le da clic a una fila.*/
        private async void Periodo_GridTapped(object sender, GridTappedEventArgs e)
        {
            // Taps are ignored while the grid allows editing, so tapping a cell to edit it does
            // not navigate away.
            if (!dataGrid.AllowEditing)
            {
                try
                {
                    controles.IsVisible = false;
                    ActIndicador.IsVisible = true;
                    shimmer.IsActive = true;
                    IndiceFilaSeleccionada = dataGrid.SelectedIndex;//Índice de fila seleccionada con clic
                    IndicadoresDetalleViewModel SelectedData = e.RowData as IndicadoresDetalleViewModel;//Fila seleccionada con clic
                    ///Bandera para detectar si es el perido actual
                    bool PeriodoActualTrue = false;
                    // The row counts as the current period only when its Periodo equals the text
                    // of the Periodo label; object.Equals also treats two nulls as equal.
                    if (object.Equals(SelectedData.Periodo, Periodo.Text))
                    {
                        PeriodoActualTrue = true;
                    }
                    IdPeriodo = SelectedData.IdPeriodo.ToString();
                    // Most of this context is passed through from the fields filled in
                    // OnAppearing; only the ids, the name and the current-period flag come from
                    // the tapped row.
                    InfoNavegacion info = new InfoNavegacion
                    {
                        IdModelo = IdModelo,
                        IdReferencia = SelectedData.IdIndicador.ToString(),
                        IdReferencia2 = IdPeriodo,
                        TipoObjeto = "5",
                        TipoRelacion2 = "3",
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        NombreObjeto = SelectedData.Periodo,
                        Propuesto = Propuesto,
                        IdGrupo = IdGrupo,
                        Administrador = Administrador,
                        PeriodoActual = PeriodoActualTrue,
                        PermiteEditar = PermiteEditar
                    };
                    // If building the info or pushing the page throws, the catch shows the
                    // controls again and stops the loading indicators.
                    await Navigation.PushAsync(new TabsDinamicos(info));
                }
                catch { controles.IsVisible = true; ActIndicador.IsVisible = false; shimmer.IsActive = false; }
            }
        }
     
        /*Evento del Slider barra vertical*/
        private void slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            var value = e.NewValue;
            // The slider's double value is truncated to a row index, so a value of 4.7 scrolls to
            // row 4.
            dataGrid.ScrollToRowIndex((int)value, true, ScrollToPosition.MakeVisible);
        }

        protected override void OnAppearing()
        {
            controles.IsVisible = false;
            ActIndicador.IsVisible = true;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            // The page reads its context from the TabsDinamicos that hosts it, so these fields are
            // refreshed from that parent each time the page appears.
            TabsDinamicos tabsPadre = Parent as TabsDinamicos;
            TipoObjeto = tabsPadre.TipoObjeto;
            IdModelo = tabsPadre.IdModelo;
            IdReferencia = tabsPadre.IdReferencia;
            IdReferencia2 = tabsPadre.IdReferencia2;
            IdModeloSeleccionado = tabsPadre.IdModeloSeleccionado;
            Administrador = tabsPadre.Administrador;
            Propuesto = tabsPadre.Propuesto;
            PermiteEditar = tabsPadre.PermiteEditar;
            PermiteConsultar = tabsPadre.PermiteConsultar;
            PermiteBorrar = tabsPadre.PermiteBorrar;
            PermiteCrear = tabsPadre.PermiteCrear;
            IdGrupo = tabsPadre.IdGrupo;
            FichaResponsable = tabsPadre.FichaResponsables;
            shimmer.IsActive = true;
            Detalle();//Datos genéricos del indicador
            base.OnAppearing();
        }

        public IndicadorDetalle()
        {
            InitializeComponent();
            // The index stays at -1 until a row is tapped, when it takes the grid's SelectedIndex.
            IndiceFilaSeleccionada = -1;
        }
    }
}
