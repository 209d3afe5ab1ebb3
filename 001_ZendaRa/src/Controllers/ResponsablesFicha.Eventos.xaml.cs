/*
 * Handles events and lifecycle for a responsible-person detail page hosted inside a
 * ResponsablesFichaTabs parent. When the page appears, it copies identifiers from the parent and
 * runs four loaders on background threads. It then swaps the loading indicator for the content.
 * The constructor reads stored preferences to show or hide two gauges, and tapping the tasks gauge
 * opens a task page carrying the same identifiers.
 */
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Shiny.Jobs;
using Shiny.Notifications;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfGauge.XForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFicha : ContentPage
    {
        private void tareasGauge_Tapped(object sender, EventArgs e)
        {
            // NavStack records how many pages are on the navigation stack at the moment of the
            // tap, alongside the identifiers copied in OnAppearing.
            InfoNavegacion InfoNav = new InfoNavegacion
            {
                NavStack = Navigation.NavigationStack.Count,
                IdModelo = IdModelo,
                IdResponsable = IdResponsable,
                IdModeloSeleccionado = IdModeloSeleccionado
            };

            Navigation.PushAsync(new ResponsablesFichaMisTareas(InfoNav));
        }

        protected override async void OnAppearing()
        {
            try
            {
                // If the parent is not a ResponsablesFichaTabs, masterPage is null and the next
                // line throws, which the outer catch turns into the error popup and message.
                ResponsablesFichaTabs masterPage = this.Parent as ResponsablesFichaTabs;
                IdModelo = masterPage.IdModelo;
                Usuario = masterPage.UsuarioFicha;
                IdResponsable = masterPage.IdResponsable;
                IdModeloSeleccionado = masterPage.IdModeloSeleccionado;

                // Each loader finishes before the next starts, so they run in this order, and a
                // throw in one skips the rest.
                await Task.Run(ObtieneObjetos);
                await Task.Run(ObtieneDatosGenerales);
                await Task.Run(ObtieneRangos);
                await Task.Run(ObtieneCumplimientos);

                try
                {
                    controles.IsVisible = true;
                    ActIndicador.IsVisible = false;
                }
                catch (Exception ex)
                {
                    var mensaje = new MensajeNotificacion("E", "Error: " + ex);
                    await Navigation.PushPopupAsync(mensaje, true);
                }
            }
            catch (Exception ex)
            {
                var mensaje = new MensajeNotificacion("E", "Ocurrio un problema al procesar los datos del Responsable.");
                await Navigation.PushPopupAsync(mensaje, true);
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "Ocurrió un problema, por favor intente de nuevo.";
            }
            // Reached after the awaited work whether loading succeeded or failed.
            base.OnAppearing();

        }

        public ResponsablesFicha()
        {
            InitializeComponent();

            // A missing preference defaults to true, so a gauge stays visible unless its setting
            // is turned off.
            porcActividades = Preferences.Get("MostrarPorcActividad", true);
            actGauge.IsVisible = porcActividades;
            lblCumpActividades.IsVisible = porcActividades;

            porcActividades = Preferences.Get("MostrarPorcTareas", true);
            tareasGauge.IsVisible = porcActividades;
            lblCumpTareas.IsVisible = porcActividades;

            // porcActividades now holds the MostrarPorcTareas value, so this branch runs only when
            // that preference is false.
            if (porcActividades == false)
            {
                tareasGauge.SetValue(Grid.RowProperty, 3);
                tareasGauge.SetValue(Grid.ColumnProperty, 0);
                lblCumpTareas.SetValue(Grid.RowProperty, 4);
                lblCumpTareas.SetValue(Grid.ColumnProperty, 0);
            }
        }

        private void listaObjetos_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {

        }
    }
}
