/*
 * A popup page whose title label, text label and two buttons are exposed so the code that creates
 * it can fill them in and attach handlers before showing it. The close handler dismisses it, and
 * the constructor sizes the scrolling area from the screen height.
 */
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Label LblTitle
        {
            get { return lblTitle; }
        }

        public Label LblText
        {
            get { return lblText; }
        }

        public SfButton Button1
        {
            get { return btn1; }
        }

        public SfButton Button2
        {
            get { return btn2; }
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// Pops every popup on the stack, not only this one.
        /// </summary>
        private async void CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

        public AlertPage()
        {
            InitializeComponent();

            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            var height = mainDisplayInfo.Height;
            // Height is in physical pixels. For example, 1920 / 2.9 gives about 662, which is kept
            // as is. 2960 gives about 1021, which is over 900, so the request becomes 600.
            height = height / 2.9;
            if(height > 900)
            {
                scroll.HeightRequest = 600;
            }
            else
            {
                scroll.HeightRequest = height;
            }
        }
    }
}
