/*
 * Builds a page in code that stacks a prompt label above a Syncfusion signature pad wrapped in a
 * bordered Frame.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public class Firma : ContentPage
    {
        public Firma()
        {
            StackLayout stackLayout = new StackLayout();
            Label label = new Label { Text = "Input Your Signature" };
            stackLayout.Children.Add(label);

            Syncfusion.XForms.SignaturePad.SfSignaturePad signaturePad = new Syncfusion.XForms.SignaturePad.SfSignaturePad();
            // A vertical StackLayout sizes each child by its requested height, so this fixes the
            // pad's drawing area at 250 units.
            signaturePad.HeightRequest = 250;
            Frame frame = new Frame { Content = signaturePad };
            stackLayout.Children.Add(frame);
            // The label and framed pad appear only once the stack becomes the page's content.
            this.Content = stackLayout;
        }
    }
}
