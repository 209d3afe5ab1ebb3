using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace ZendaRa.CustomRenders
{
    /// <summary>
    /// Celdas de texto de la cuadrícula que parten el texto en varias líneas en vez de cortarlo.
    /// </summary>
    public class GridCellTextViewRendererExt : GridCellTextViewRenderer
    {
        protected override Label OnCreateDisplayUIView()
        {
            return new Label { LineBreakMode = LineBreakMode.WordWrap };
        }
    }
}
