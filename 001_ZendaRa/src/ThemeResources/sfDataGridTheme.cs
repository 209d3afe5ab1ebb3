/*
 * Syncfusion data grid style whose colors are resolved when each getter is called. Most getters
 * look up a key in the application-wide resource dictionary, so whatever theme resources are
 * loaded there at that moment decide the grid's colors. The caption summary row, border and
 * load-more view use fixed RGB values instead.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace ZendaRa.ThemeResources
{
    public class sfDataGridTheme : DataGridStyle
    {
        public sfDataGridTheme() { }

        /// <summary>
        /// Returns null when the key is absent. The callers then cast that null to Color, and
        /// unboxing null into a struct throws. A stored value that is not a Color throws an
        /// InvalidCastException.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            object tempValue;
            // Requires Application.Current to be set when the grid asks for a color.
            var resourceDict = Xamarin.Forms.Application.Current.Resources;
            resourceDict.TryGetValue(keyName, out tempValue);
            return tempValue;
        }
        public override Color GetHeaderBackgroundColor() { return (Color)GetResourceValue("NavigationBarColor"); }
        public override Color GetHeaderForegroundColor() { return (Color)GetResourceValue("PrimaryTintColor"); }
        public override Color GetCurrentCellBorderColor() { return (Color)GetResourceValue("EncabezadoLista"); }
        public override Color GetRecordBackgroundColor() { return (Color)GetResourceValue("RecordBackgroundColor"); }
        public override Color GetRecordForegroundColor() { return (Color)GetResourceValue("PrimaryTextColor"); }
        public override Color GetSelectionBackgroundColor() { return (Color)GetResourceValue("TransperantBackgroundColor"); }
        public override Color GetSelectionForegroundColor() { return (Color)GetResourceValue("PrimaryTextColor"); }
        /// <summary>
        /// Fixed colors are the same under every theme.
        /// </summary>
        public override Color GetCaptionSummaryRowBackgroundColor() { return Color.FromRgb(2, 2, 2); }
        public override Color GetCaptionSummaryRowForeGroundColor() { return Color.FromRgb(255, 255, 255); }
        public override Color GetBorderColor() { return Color.FromRgb(81, 83, 82); }
        public override Color GetLoadMoreViewBackgroundColor() { return Color.FromRgb(242, 242, 242);}
        public override Color GetLoadMoreViewForegroundColor() { return Color.FromRgb(34, 31, 31); }

        public override Color GetAlternatingRowBackgroundColor() { return (Color)GetResourceValue("AlternatingRowBackgroundColor"); }
    }
}
