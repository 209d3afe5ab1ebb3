// Stand-in for Syncfusion.SfDataGrid.XForms.SfDataGrid: a table made of core Xamarin.Forms views.
// Row 0 is the header; then, grouped by GroupColumnDescriptions (a caption row per group), one row per
// record of ItemsSource (objects, or the rows of a DataTable) with a cell per column. Every header and
// record cell is tappable and raises GridTapped with its row, column and record; with AllowEditing a
// tapped text cell turns into an Entry that writes the typed value back to the record.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public class SfDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null,
            propertyChanged: (b, o, n) => ((SfDataGrid)b).OnItemsSourceChanged(o, n));

        readonly StackLayout table = new StackLayout { Spacing = 0 };
        readonly List<object> rows = new List<object>();       // by row index: null (header), a Caption or a record
        readonly List<View> rowViews = new List<View>();
        readonly List<object> records = new List<object>();
        readonly List<object> selection = new List<object>();
        DataGridStyle gridStyle = new DataGridStyle();
        bool allowEditing, holdRefresh;

        public SfDataGrid()
        {
            Columns.CollectionChanged += (s, e) => Refresh();
            GroupColumnDescriptions.CollectionChanged += (s, e) => Refresh();
            Content = table;
            Refresh();
        }

        public event EventHandler<GridTappedEventArgs> GridTapped;
        public event EventHandler<QueryCellStyleEventArgs> QueryCellStyle;
        public event EventHandler<AutoGeneratingColumnEventArgs> AutoGeneratingColumn;
        public event EventHandler<GridCurrentCellBeginEditEventArgs> CurrentCellBeginEdit;

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
        public ObservableCollection<GroupColumnDescription> GroupColumnDescriptions { get; } = new ObservableCollection<GroupColumnDescription>();
        public Dictionary<string, GridCellTextViewRenderer> CellRenderers { get; } =
            new Dictionary<string, GridCellTextViewRenderer> { ["TextView"] = new GridCellTextViewRenderer() };

        public bool AutoGenerateColumns { get; set; } = true;
        /// <summary>
        /// SelectionUnit, NavigationMode, ColumnSizer, VerticalOverScrollMode, HeaderRowHeight,
        /// RowHeight and FrozenColumnCount are stored but never read, so rows keep their natural
        /// height and no column is frozen, unlike in Syncfusion's grid.
        /// </summary>
        public SelectionMode SelectionMode { get; set; }
        public SelectionUnit SelectionUnit { get; set; }
        public NavigationMode NavigationMode { get; set; }
        public ColumnSizer ColumnSizer { get; set; }
        public VerticalOverScrollMode VerticalOverScrollMode { get; set; }
        public double HeaderRowHeight { get; set; } = 40;
        public double RowHeight { get; set; } = 40;
        public int FrozenColumnCount { get; set; }
        public int FrozenColumnsCount { get => FrozenColumnCount; set => FrozenColumnCount = value; }
        public object CurrentItem { get; set; }
        /// <summary>
        /// Unlike Syncfusion's grid, SelectedItem cannot be set from outside, so only taps change
        /// it. SelectedIndex is the position of that item in the records list, so header and
        /// caption rows are not counted.
        /// </summary>
        public object SelectedItem { get; private set; }
        public int SelectedIndex => SelectedItem == null ? -1 : records.IndexOf(SelectedItem);

        public bool AllowEditing
        {
            get => allowEditing;
            set { allowEditing = value; Refresh(); }
        }

        public DataGridStyle GridStyle
        {
            get => gridStyle;
            set { gridStyle = value ?? new DataGridStyle(); Refresh(); }
        }

        public object GetRecordAtRowIndex(int rowIndex) =>
            rowIndex > 0 && rowIndex < rows.Count && !(rows[rowIndex] is Caption) ? rows[rowIndex] : null;

        // Every row is always laid out on this device, so there is nothing to scroll to.
        public void ScrollToRowIndex(int rowIndex, bool canAnimate = false, ScrollToPosition position = ScrollToPosition.Start)
        {
        }

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged o)
                o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n)
                n.CollectionChanged += OnCollectionChanged;
            selection.Clear();
            SelectedItem = null;
            if (AutoGenerateColumns)
                GenerateColumns(newValue);
            Refresh();
        }

        /// <summary>
        /// Only collection changes rebuild the table. A record's PropertyChanged is not observed,
        /// so an edited property shows up only after the next rebuild, whereas Syncfusion's grid
        /// updates the cell directly.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        void GenerateColumns(object source)
        {
            holdRefresh = true;
            foreach (var c in Columns.Where(c => c.Generated).ToList())
                Columns.Remove(c);
            IEnumerable<string> names = Enumerable.Empty<string>();
            if (source is DataTable dt)
                names = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName);
            else if (source is IEnumerable items)
            {
                var type = items.Cast<object>().FirstOrDefault()?.GetType() ?? source.GetType().GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
                if (type != null)
                    names = type.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name);
            }
            foreach (var name in names.Where(nm => Columns.All(c => c.MappingName != nm)).ToList())
            {
                var args = new AutoGeneratingColumnEventArgs { Column = new GridTextColumn { MappingName = name, Generated = true } };
                AutoGeneratingColumn?.Invoke(this, args);
                if (!args.Cancel)
                    Columns.Add(args.Column);
            }
            holdRefresh = false;
        }

        IEnumerable<object> Records()
        {
            var source = ItemsSource is DataTable dt ? dt.DefaultView : ItemsSource as IEnumerable;
            return source?.Cast<object>() ?? Enumerable.Empty<object>();
        }

        static object ValueOf(object record, string path)
        {
            if (record == null || path == null)
                return null;
            if (record is DataRowView drv)
                return drv.Row.Table.Columns.Contains(path) && !(drv[path] is DBNull) ? drv[path] : null;
            return record.GetType().GetProperty(path)?.GetValue(record);
        }

        static void WriteValue(object record, string path, string text)
        {
            try
            {
                if (record is DataRowView drv)
                    drv[path] = Convert.ChangeType(text, drv.Row.Table.Columns[path].DataType, CultureInfo.CurrentCulture);
                else if (record.GetType().GetProperty(path) is var p && p != null)
                    p.SetValue(record, Convert.ChangeType(text, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType, CultureInfo.CurrentCulture));
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                // Text that is not a value of the column's type leaves the record as it was.
            }
        }

        Color StyleColor(Func<DataGridStyle, Color> get)
        {
            try
            {
                return get(gridStyle);
            }
            catch (NullReferenceException)
            {
                // The app's styles cast theme resources to Color, which throws when a key is missing.
                return Color.Default;
            }
        }

        void Refresh()
        {
            if (holdRefresh)
                return;
            rows.Clear();
            rowViews.Clear();
            records.Clear();
            table.Children.Clear();
            table.BackgroundColor = StyleColor(s => s.GetBorderColor());
            table.Spacing = gridStyle.GetBorderWidth();

            var header = NewRow(null, StyleColor(s => s.GetHeaderBackgroundColor()));
            for (int c = 0; c < Columns.Count; c++)
            {
                var column = Columns[c];
                var label = new Label
                {
                    Text = column.HeaderText,
                    FontAttributes = column.HeaderFontAttribute,
                    FontSize = column.HeaderCellTextSize,
                    TextColor = StyleColor(s => s.GetHeaderForegroundColor())
                };
                header.Children.Add(Cell(0, c, null, label));
            }
            AddRecords(Records().ToList(), 0);
            Recolor();
        }

        void AddRecords(List<object> items, int level)
        {
            if (level < GroupColumnDescriptions.Count)
            {
                var name = GroupColumnDescriptions[level].ColumnName;
                foreach (var group in items.GroupBy(i => ValueOf(i, name)))
                {
                    var row = NewRow(new Caption(), StyleColor(s => s.GetCaptionSummaryRowBackgroundColor()));
                    row.Children.Add(new Label
                    {
                        Text = $"{name} : {group.Key} - {group.Count()} Items",
                        TextColor = StyleColor(s => s.GetCaptionSummaryRowForeGroundColor()),
                        Margin = new Thickness(10 * level, 0, 0, 0)
                    });
                    AddRecords(group.ToList(), level + 1);
                }
                return;
            }
            foreach (var record in items)
            {
                records.Add(record);
                var row = NewRow(record, Color.Default);
                int rowIndex = rows.Count - 1;
                for (int c = 0; c < Columns.Count; c++)
                {
                    var column = Columns[c];
                    var value = ValueOf(record, column.MappingName);
                    View view;
                    if (column is GridTemplateColumn tc && tc.CellTemplate != null)
                    {
                        var content = tc.CellTemplate.CreateContent();
                        view = content as View ?? (content as ViewCell)?.View;
                        if (view != null)
                            view.BindingContext = record;
                    }
                    else if (column is GridImageColumn)
                        view = new Image { Source = value as ImageSource ?? (value is string s && s.Length > 0 ? (ImageSource)s : null) };
                    else
                    {
                        var label = (CellRenderers.TryGetValue("TextView", out var r) ? r.CreateLabel() : new Label());
                        label.Text = value?.ToString();
                        view = label;
                    }
                    if (view is Label text)
                        text.TextColor = StyleColor(st => st.GetRecordForegroundColor());
                    var cell = Cell(rowIndex, c, record, view);
                    var args = new QueryCellStyleEventArgs { RowIndex = rowIndex, ColumnIndex = c, CellValue = value, Column = column };
                    QueryCellStyle?.Invoke(this, args);
                    if (args.Handled)
                        ApplyStyle(cell, args.Style);
                    row.Children.Add(cell);
                }
            }
        }

        StackLayout NewRow(object item, Color background)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = gridStyle.GetBorderWidth(), BackgroundColor = background };
            rows.Add(item);
            rowViews.Add(row);
            table.Children.Add(row);
            return row;
        }

        ContentView Cell(int rowIndex, int columnIndex, object record, View content)
        {
            var column = Columns[columnIndex];
            var cell = new ContentView { Content = content, Padding = column.Padding, HorizontalOptions = LayoutOptions.FillAndExpand };
            if (!double.IsNaN(column.Width))
                cell.WidthRequest = column.Width;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => OnCellTapped(rowIndex, columnIndex, record, cell);
            cell.GestureRecognizers.Add(tap);
            return cell;
        }

        static void ApplyStyle(ContentView cell, CellStyle style)
        {
            if (style.BackgroundColor != Color.Default)
                cell.BackgroundColor = style.BackgroundColor;
            if (cell.Content is Label label)
            {
                if (style.ForegroundColor != Color.Default)
                    label.TextColor = style.ForegroundColor;
                label.FontAttributes = style.FontAttribute;
                if (style.FontSize > 0)
                    label.FontSize = style.FontSize;
            }
        }

        void Recolor()
        {
            for (int i = 0; i < rows.Count; i++)
            {
                var record = rows[i];
                if (record == null || record is Caption)
                    continue;
                rowViews[i].BackgroundColor = selection.Contains(record) ? StyleColor(s => s.GetSelectionBackgroundColor())
                    : records.IndexOf(record) % 2 == 1 ? StyleColor(s => s.GetAlternatingRowBackgroundColor())
                    : StyleColor(s => s.GetRecordBackgroundColor());
            }
        }

        void OnCellTapped(int rowIndex, int columnIndex, object record, ContentView cell)
        {
            var column = Columns[columnIndex];
            if (record != null && SelectionMode != SelectionMode.None)
            {
                bool wasSelected = selection.Contains(record);
                if (SelectionMode != SelectionMode.Multiple)
                    selection.Clear();
                if (!wasSelected || SelectionMode == SelectionMode.Single)
                    selection.Add(record);
                else
                    selection.Remove(record);
                SelectedItem = selection.LastOrDefault();
                Recolor();
            }
            // Here a single tap swaps the label for an Entry, whereas Syncfusion's grid starts
            // editing on a double tap by default. The typed text is written back only when
            // Completed fires, and the Refresh that follows replaces the Entry with a new label.
            if (record != null && allowEditing && column.AllowEditing && column is GridTextColumn && cell.Content is Label)
            {
                var args = new GridCurrentCellBeginEditEventArgs { RowColumnIndex = new RowColumnIndex(rowIndex, columnIndex) };
                CurrentCellBeginEdit?.Invoke(this, args);
                if (!args.Cancel)
                {
                    var entry = new Entry { Text = ValueOf(record, column.MappingName)?.ToString() };
                    entry.Completed += (s, e) =>
                    {
                        WriteValue(record, column.MappingName, entry.Text);
                        Refresh();
                    };
                    cell.Content = entry;
                }
            }
            GridTapped?.Invoke(this, new GridTappedEventArgs
            {
                RowColumnIndex = new RowColumnIndex(rowIndex, columnIndex),
                RowData = record,
                Column = column
            });
        }

        sealed class Caption
        {
        }
    }
}
