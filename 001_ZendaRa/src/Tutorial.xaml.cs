/*
 * Shows a fixed web page in a WebView with back and forward buttons, swapping the page for a busy
 * indicator while each navigation runs.
 */
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Tutorial : ContentPage
    {
        public Tutorial()
        {
            // Must come first, as it builds WebView1 and ActIndicador from the markup used below.
            InitializeComponent();

            string url = "https://docs.example/dph_mobile_introduction.html";
            WebView1.Source = url;
        }

        private void OnBackButtonClicked(object sender, System.EventArgs e)
        {
            // At the start of the history, the press does nothing.
            if (WebView1.CanGoBack)
            {
                WebView1.GoBack();
            }
        }

        private void OnForwardButtonClicked(object sender, System.EventArgs e)
        {
            if (WebView1.CanGoForward)
            {
                WebView1.GoForward();
            }
        }

        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Hides the page until webviewNavigated reverses both flags.
            ActIndicador.IsVisible = true;
            WebView1.IsVisible = false;
        }

        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            ActIndicador.IsVisible = false;
            WebView1.IsVisible = true;
        }

    }
}
