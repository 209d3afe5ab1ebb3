// Stand-in for Syncfusion's SfSignaturePad (Syncfusion.SfSignaturePad.XForms): the drawing surface, an empty view
// (the device has no pen to draw with).
using Xamarin.Forms;

namespace Syncfusion.XForms.SignaturePad
{
    public class SfSignaturePad : View
    {
    }
}
