// Stand-in for Syncfusion.SfDataGrid.XForms: the grid's columns, event arguments, enums, the
// overridable DataGridStyle and the text cell renderer that the app subclasses.
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid
{
    // The app imports this namespace; nothing in it is used.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.SfDataGrid.XForms
{
    public enum ColumnSizer { None, Auto, Star }
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }
    public enum SelectionUnit { Row, Cell }
    public enum NavigationMode { Row, Cell }
    public enum VerticalOverScrollMode { Bounce, None }

    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
    }

    public class GridTappedEventArgs : EventArgs
    {
        public RowColumnIndex RowColumnIndex { get; internal set; }
        public object RowData { get; internal set; }
        public GridColumn Column { get; internal set; }
    }

    public class GridCurrentCellBeginEditEventArgs : CancelEventArgs
    {
        public RowColumnIndex RowColumnIndex { get; internal set; }
    }

    public class AutoGeneratingColumnEventArgs : CancelEventArgs
    {
        public GridColumn Column { get; set; }
    }

    public class CellStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;
        public Color ForegroundColor { get; set; } = Color.Default;
        public FontAttributes FontAttribute { get; set; }
        public double FontSize { get; set; } = -1;
    }

    public class QueryCellStyleEventArgs : EventArgs
    {
        public int RowIndex { get; internal set; }
        public int ColumnIndex { get; internal set; }
        public object CellValue { get; internal set; }
        public GridColumn Column { get; internal set; }
        public CellStyle Style { get; } = new CellStyle();
        public bool Handled { get; set; }
    }

    public class GridColumn
    {
        string headerText;
        internal bool Generated;

        public string MappingName { get; set; }
        public string HeaderText { get => headerText ?? MappingName; set => headerText = value; }
        public double Width { get; set; } = double.NaN;
        /// <summary>
        /// The grid in this stub sizes a cell only from Width, so MinimumWidth, MaximumWidth and
        /// ColumnSizer are never read, whereas Syncfusion's grid uses them to size its columns.
        /// </summary>
        public double MinimumWidth { get; set; } = double.NaN;
        public double MaximumWidth { get; set; } = double.NaN;
        public ColumnSizer ColumnSizer { get; set; }
        public bool AllowEditing { get; set; } = true;
        public FontAttributes HeaderFontAttribute { get; set; }
        public double HeaderCellTextSize { get; set; } = 14;
        public Thickness Padding { get; set; }
    }

    public class GridTextColumn : GridColumn
    {
    }

    public class GridImageColumn : GridColumn
    {
    }

    public class GridTemplateColumn : GridColumn
    {
        public DataTemplate CellTemplate { get; set; }
    }

    public class GroupColumnDescription
    {
        public string ColumnName { get; set; }
    }

    // The colours the grid asks for; the app overrides them (ThemeResources.GridStyle, sfDataGridTheme).
    public class DataGridStyle
    {
        public virtual float GetBorderWidth() => 1f;
        public virtual Color GetBorderColor() => Color.FromRgb(212, 212, 212);
        public virtual Color GetHeaderBackgroundColor() => Color.FromRgb(248, 248, 248);
        public virtual Color GetHeaderForegroundColor() => Color.Black;
        public virtual Color GetRecordBackgroundColor() => Color.White;
        public virtual Color GetRecordForegroundColor() => Color.Black;
        public virtual Color GetAlternatingRowBackgroundColor() => GetRecordBackgroundColor();
        public virtual Color GetCurrentCellBorderColor() => Color.FromRgb(0, 120, 215);
        public virtual Color GetSelectionBackgroundColor() => Color.FromRgb(201, 225, 248);
        public virtual Color GetSelectionForegroundColor() => Color.Black;
        public virtual Color GetCaptionSummaryRowBackgroundColor() => Color.FromRgb(242, 242, 242);
        public virtual Color GetCaptionSummaryRowForeGroundColor() => Color.Black;
        public virtual Color GetLoadMoreViewBackgroundColor() => Color.FromRgb(242, 242, 242);
        public virtual Color GetLoadMoreViewForegroundColor() => Color.Black;
    }

    // Makes the label of every text cell; the grid uses the one registered as "TextView" in CellRenderers.
    public class GridCellTextViewRenderer
    {
        protected virtual Label OnCreateDisplayUIView() => new Label();

        internal Label CreateLabel() => OnCreateDisplayUIView();
    }
}
