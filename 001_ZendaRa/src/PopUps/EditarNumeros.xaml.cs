/*
 * Code-behind for a popup that shows or edits a number entry. The constructor's editable flag
 * decides whether the entry and the Aceptar/Cancelar buttons are usable. Aceptar copies
 * verificacionNumero's IsValid into Valido. When the value is valid, every open popup closes.
 * Otherwise the text turns red and the page shakes, and typing again restores the resource colour.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ZendaRa.PopUps
{
    public partial class EditarNumeros 
    {
        /// <summary>
        /// Holds the outcome of the last Aceptar press; it is false until one, and Cancelar leaves
        /// it unchanged.
        /// </summary>
        private bool valido = false;
        public Label LblTitle => lblTitle;

        public Entry EntText => entText;

        public Syncfusion.XForms.Buttons.SfButton Aceptar => btnAceptar;

        public Syncfusion.XForms.Buttons.SfButton Cancelar => btnCancelar;

        public bool Valido => valido;

        private object GetResourceValue(string keyName)
        {
            object colorValue;
            // A missing key leaves colorValue null.
            Application.Current.Resources.TryGetValue(keyName, out colorValue);
            return colorValue;
        }

        void entText_TextChanged(object sender, TextChangedEventArgs e)
        {
            entText.TextColor = (Color)GetResourceValue("SubTextColor");
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        public async void CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

        private void btnCancelar_Clicked(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private async void btnAceptar_Clicked(object sender, EventArgs e)
        {
            valido = verificacionNumero.IsValid;
            if (verificacionNumero.IsValid)
            {
                CloseAllPopup();
            }
            else
            {
                // The text stays red until the next edit, when entText_TextChanged resets it.
                entText.TextColor=Color.Red;
                ShakeShakeShake();
            }
        }
        private async void ShakeShakeShake()
        {
            // Six 50 ms moves swing 15, 10 then 5 units each way, about 300 ms in all. The last
            // move ends at +5, so TranslationX is set back to 0.
            uint timeout = 50;
            await this.TranslateTo(-15, 0, timeout);
            await this.TranslateTo(15, 0, timeout);
            await this.TranslateTo(-10, 0, timeout);
            await this.TranslateTo(10, 0, timeout);
            await this.TranslateTo(-5, 0, timeout);
            await this.TranslateTo(5, 0, timeout);
            this.TranslationX = 0;

        }

        public EditarNumeros(bool editable)
        {
            InitializeComponent();
            // With editable false, Aceptar is hidden, so Valido can never become true.
            btnAceptar.IsVisible = editable;
            btnCancelar.IsVisible = editable;
            entText.IsEnabled = editable;
        }
    }
}
