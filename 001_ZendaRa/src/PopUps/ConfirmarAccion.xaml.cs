/*
 * Shows a confirmation popup whose title, text and buttons are exposed so a caller can fill them
 * in and attach its own handlers. Accepting, cancelling or tapping close all dismiss every open
 * popup.
 */
using Syncfusion.XForms.Buttons;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmarAccion : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Label LblTitle => lblTitle;
        public Label LblText => lblText;
        public SfButton BtnAceptar => btnAceptar;
        public SfButton BtnCancelar => btnCancelar;

        public ConfirmarAccion()
        {
            InitializeComponent();
        }

        private void btnAceptar_Clicked(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private void btnCancelar_Clicked(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// PopAllAsync(true) animates and clears the whole popup stack, not just this page. Being
        /// async void, callers cannot await it.
        /// </summary>
        private async void CloseAllPopup()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
        }
    }
}
