/*
 * Holds five caption strings for the indicator, objective, budget, plan and specific labels, and
 * DescripcionModelRoot wraps one instance under data.
 */
using System.Net.Http;
using Xamarin.Forms;

namespace ZendaRa.Model
{
    public class DescripcionModel
    {
        public string Pp_s_CaptionIndicador
        {
            get; set;
        }

        public string Pp_s_CaptionObjetivo
        {
            get; set;
        }

        public string Pp_s_CaptionPresupuesto
        {
            get; set;
        }

        public string Pp_s_CaptionPlan
        {
            get; set;
        }

        public string Pp_s_CaptionEspecifico
        {
            get; set;
        }
        
    }

    /// <summary>
    /// Wraps a single DescripcionModel, not a list, under data.
    /// </summary>
    public class DescripcionModelRoot
    {
        public DescripcionModel data
        {
            get; set;
        }
    }
}
