namespace ZendaRa.Controllers
{
    public class PageBase : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Note the argument order is message, title, button, unlike the base DisplayAlert's title,
        /// message, button.
        /// </summary>
        public void DisplayAlert(string message, string title, string button)
        {
            //DisplayAlert can only be called from main thread. Treating this case here
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                // The returned Task is not awaited, so callers cannot tell when the user dismisses
                // the dialog.
                base.DisplayAlert(title, message, button);
            });
        }
    }
}
