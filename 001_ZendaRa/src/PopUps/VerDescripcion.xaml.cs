using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerDescripcion
    {
        /// <summary>
        /// Exposes the title and text labels declared in XAML so callers can fill them in before
        /// showing the popup.
        /// </summary>
        public Label LblTitle { get { return lblTitle; } }
        public Label LblText { get { return lblText; } }
        /// <summary>
        /// Exposes the two XAML buttons so callers can set their captions or attach handlers.
        /// </summary>
        public Syncfusion.XForms.Buttons.SfButton Button1 { get { return btn1; } }
        public Syncfusion.XForms.Buttons.SfButton Button2 { get { return btn2; } }

        /// <summary>
        /// Ontap event of Closing the popup
        /// </summary>
        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// Method to close the popup
        /// </summary>
        private async void CloseAllPopup()
        {
            // Clears the whole popup stack with animation, so any popups opened beneath this one
            // close as well.
            await PopupNavigation.Instance.PopAllAsync(true);
        }
        public VerDescripcion()
        {
            InitializeComponent();
        }
    }
}
