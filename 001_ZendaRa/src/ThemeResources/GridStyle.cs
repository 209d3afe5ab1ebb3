/*
 * Fixed Syncfusion data grid style whose overrides return constant values: white borders two units
 * wide, a near-black header and mid-grey record rows, both with white text.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace ZendaRa.ThemeResources
{
    public class GridStyle: DataGridStyle
    {
        /// <summary>
        /// Nothing to set up here; every value comes from the overrides, which take no input and
        /// return the same result for every cell.
        /// </summary>
        public GridStyle()
        {
            
        }

        public override float GetBorderWidth()
        {
            return 2f;
        }

        public override Color GetBorderColor()
        {
            return Color.White;
        }

        public override Color GetHeaderBackgroundColor()
        {
            return Color.FromRgb(15, 15, 15);
        }

        public override Color GetHeaderForegroundColor()
        {
            return Color.FromRgb(255, 255, 255);
        }

        public override Color GetRecordBackgroundColor()
        {
            return Color.FromRgb(96, 96, 96);
        }

        public override Color GetRecordForegroundColor()
        {
            return Color.FromRgb(255, 255, 255);
        }
    }
}
