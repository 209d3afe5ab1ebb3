/*
 * Shows a competency name and a list of scale values in a popup, taking the list from a static
 * collection chosen by the caller's sender string; the close button dismisses every open popup.
 */
using ZendaRa.Controllers;
using IconApp;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;

namespace ZendaRa.PopUps
{
    public partial class EvaluacionesDescEscalas : Rg.Plugins.Popup.Pages.PopupPage
    {
        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        async void CloseAllPopup()
        {
            // Clears the whole popup stack, not only this page.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
        }

        public EvaluacionesDescEscalas(string NombreCompetencia, string Sender)
        {
            InitializeComponent();

            nombreCompetencia.Text = NombreCompetencia;

            // Exact, case-sensitive match; any other sender leaves the list without items.
            if (Equals(Sender, "Comportamientos"))            
                listaEscalas.ItemsSource = EvaluacionesEvaluarComportamientos.valoresEscala;

            else if (Equals(Sender, "Evaluaciones"))            
                listaEscalas.ItemsSource = EvaluacionesEvaluar.valoresEscala;

        }
    }
}
