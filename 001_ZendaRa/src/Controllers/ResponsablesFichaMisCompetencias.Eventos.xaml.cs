/*
 * Sets up and handles events for a page that shows a chart, a filterable list and comments for the
 * current object. The constructor starts loading the chart and list and sizes the chart.
 * OnAppearing reloads the list only while MainPage.flagComentario is set, then clears the flag.
 * Tapping or holding a list item, or the gaps button, opens a ComentarioResponsable popup.
 */
using ZendaRa.Controllers.Common;
using ObvaTor.Framework.Runtime.Extensions;
using Plugin.Messaging;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisCompetencias : ContentPage
    {
        public ResponsablesFichaMisCompetencias(bool pasado)
        {
            InitializeComponent();
            objeto.Text = MainPage.idObjeto.ToString();
            // Both loads are started without awaiting, so the constructor continues before they
            // complete.
            _ = mostrarGrafico(pasado);
            _ = mostrarIndicadores();
            Cumplimiento.Text = "";
            etiquetas.IsVisible = false;
            valores.IsVisible = false;
            // Each chart item gets 40 units of height, with a floor of 300: 5 items give 200,
            // raised to 300, and 10 items give 400.
            int altura = Grafico.Series[0].ItemsSource.ToList<object>().Count * 40;
            Grafico.HeightRequest = altura < 300 ? 300 : altura;
            CargarComentarios();
            btnExpand.RestoreIfIsMinimicedInEnd(Grafico);
            if (pasado)
            {
                btnExpand.IsEnabled = false;
            }
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The filter is assigned and refreshed only when a data source exists.
            if (listaCompetencias.DataSource != null)
                listaCompetencias.DataSource.Filter = FilterContacts;
            listaCompetencias.DataSource?.RefreshFilter();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(MainPage.flagComentario)
            {
                // Sorting and grouping are cleared before the reload.
                listaCompetencias.DataSource.SortDescriptors.Clear();
                listaCompetencias.GroupDescriptors.Clear();
                _ = mostrarIndicadores();
                MainPage.flagComentario = false;
            }
        }

        private void btnExpand_Clicked(object sender, EventArgs e)
        {
            // The button is disabled only when pasado is true, so !IsEnabled passes this page's
            // pasado value to the copy.
            Navigation.PushPopupAsync(new FichaMisCompetenciasExpanded(controles, new ResponsablesFichaMisCompetencias(!btnExpand.IsEnabled)));
        }


        private void listaCompetencias_ItemHolding(object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            PopupAsync(new ComentarioResponsable(e.ItemData));
        }

        private void Handle_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            PopupAsync(new ComentarioResponsable(e.ItemData));
        }

        private void btnBrechas_Clicked(object sender, EventArgs e)
        {
            // The popup gets a record built from MainPage.responsables rather than a list item.
            ObvaTor.Service.Data.Common.ObjectInfo comentario = new();
            comentario.Set("ResponsableId", MainPage.responsables.responsableId);
            comentario.Set("InformacionMostrarId", 2);
            comentario.Set("ObjetoId", MainPage.responsables.objetoId);
            comentario.Set("EtiquetaAdicional", MainPage.responsables.modeloId);
            PopupAsync(new ComentarioResponsable(comentario));
        }
    }
}
