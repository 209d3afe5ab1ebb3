/*
 * Popup page that exposes its XAML title, current-percentage label, percentage entry and accept
 * button so the caller can fill them and wire the accept action; closing it clears the whole popup
 * stack.
 */
using Syncfusion.XForms.Buttons;
using System;
using Xamarin.Forms;

namespace ZendaRa.PopUps
{
    public partial class EditarCumplimiento : Rg.Plugins.Popup.Pages.PopupPage
    {
        public bool permiteEditar { get; set; }

        public Label LblTitle { get { return lblTitle; } }
        public Label PorcActual { get { return porcActual; } }
        public Entry EntPorcentaje { get { return entPorcentaje; } }
        public SfButton BtnAceptar { get { return btnAceptar; } }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        /// <summary>
        /// Pops every open popup with animation, not only this page.
        /// </summary>
        async void CloseAllPopup()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
        }

        public EditarCumplimiento()
        {
            // The control properties above return null until this has run.
            InitializeComponent();
        }
    }
}
