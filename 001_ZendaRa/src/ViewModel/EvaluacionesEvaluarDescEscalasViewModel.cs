/*
 * Plain holder of five string properties with no change notification, so values must be set before
 * a view binds to it.
 */
using Syncfusion.SfRating.XForms;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class EvaluacionesEvaluarDescEscalasViewModel
    {
        public string Valor { get; set; }
        public string Escala { get; set; }
        public string Descripcion { get; set; }
        public string IconSource { get; set; }
        public string ColorHexa { get; set; }
    }
}
