/*
 * Shows a popup message whose icon and background colour are picked by a one-letter code, then
 * removes the popup five seconds after it appears. The constructor clears any popups already on
 * the stack, then styles the popup and fills its label. OnAppearing starts the timed removal.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MensajeNotificacion
    {
        public MensajeNotificacion(string mtitle, string msg)
        {
            InitializeComponent();

            // Popups already stacked are cleared first. The call is not awaited, so construction
            // goes on at once.
            if (PopupNavigation.Instance.PopupStack.Count != 0)
            {
                PopupNavigation.PopAllAsync();
            }
                
            ChangecolorMsg(mtitle, msg);
        }

        private async void ChangecolorMsg(string mtitle, string msg)
        {
            // The codes W, S and E choose the warning, success and error styles. Any other value,
            // including null, falls through to the note style.
            if (mtitle == "W")
            {
                imgAlert.Source = Xamarin.Forms.ImageSource.FromFile("warning2");
                LblMsg.TextColor = Color.Black;
                Mainstk.BackgroundColor = Color.FromHex("#FCF8E3");
            }
            else if (mtitle == "S")
            {
                imgAlert.Source = Xamarin.Forms.ImageSource.FromFile("success");
                LblMsg.TextColor = Color.Black;
                Mainstk.BackgroundColor = Color.FromHex("#E5FFCC");
            }
            else if (mtitle == "E")
            {
                imgAlert.Source = Xamarin.Forms.ImageSource.FromFile("error");
                LblMsg.TextColor = Color.Black;
                Mainstk.BackgroundColor = Color.FromHex("#F2DEDE");
            }
            else{
                imgAlert.Source = Xamarin.Forms.ImageSource.FromFile("note");
                LblMsg.TextColor = Color.Black;
                Mainstk.BackgroundColor = Color.FromHex("#D9EDF7");
            }
            LblMsg.Text = msg;
            await Task.Delay(500);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            HidePopup();
        }
        /// <summary>
        /// Waits five seconds, then removes this page. Any exception from the delay or the removal
        /// is caught and ignored.
        /// </summary>
        async void HidePopup()
        {
            try
            {
                await Task.Delay(5000);
                await PopupNavigation.RemovePageAsync(this);
            }catch(Exception)
            {

            }
        }
    }
}
