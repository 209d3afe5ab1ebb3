// Stand-in for Syncfusion.DataSource (Syncfusion.DataSource.Portable): filters, sorts and groups the
// list view's items into DisplayItems (group headers followed by their records).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Syncfusion.DataSource
{
    public enum ListSortDirection
    {
        Ascending,
        Descending
    }

    public class SortDescriptor
    {
        public string PropertyName { get; set; }
        public ListSortDirection Direction { get; set; }
    }

    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
    }

    // A group header row: the list view binds its GroupHeaderTemplate to it.
    public class GroupResult
    {
        public object Key { get; internal set; }
        public int Level { get; internal set; }
        public bool IsExpand { get; internal set; } = true;
        public int Count => Items.Count;
        public IList<object> Items { get; } = new List<object>();
    }

    public class DataSource
    {
        IEnumerable source;
        Predicate<object> filter;

        public DataSource()
        {
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
            SortDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
        public ObservableCollection<SortDescriptor> SortDescriptors { get; } = new ObservableCollection<SortDescriptor>();
        public IList<object> DisplayItems { get; } = new List<object>();

        public Predicate<object> Filter
        {
            get => filter;
            set { filter = value; Refresh(); }
        }

        public void RefreshFilter() => Refresh();

        // Raised after DisplayItems is rebuilt.
        internal event Action Changed;

        internal IEnumerable Source
        {
            get => source;
            set
            {
                if (source is INotifyCollectionChanged old)
                    old.CollectionChanged -= SourceChanged;
                source = value;
                if (source is INotifyCollectionChanged now)
                    now.CollectionChanged += SourceChanged;
                Refresh();
            }
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        void Refresh()
        {
            DisplayItems.Clear();
            if (source != null)
            {
                IEnumerable<object> items = source.Cast<object>().ToList();
                if (filter != null)
                    items = items.Where(i => filter(i));
                foreach (var s in SortDescriptors)
                {
                    Func<object, object> key = i => Value(i, s.PropertyName);
                    if (items is IOrderedEnumerable<object> sorted)
                        items = s.Direction == ListSortDirection.Ascending ? sorted.ThenBy(key, Comparer) : sorted.ThenByDescending(key, Comparer);
                    else
                        items = s.Direction == ListSortDirection.Ascending ? items.OrderBy(key, Comparer) : items.OrderByDescending(key, Comparer);
                }
                AddGroups(items.ToList(), 0);
            }
            Changed?.Invoke();
        }

        void AddGroups(List<object> items, int level)
        {
            if (level == GroupDescriptors.Count)
            {
                foreach (var i in items)
                    DisplayItems.Add(i);
                return;
            }
            var name = GroupDescriptors[level].PropertyName;
            IEnumerable<IGrouping<object, object>> groups = items.GroupBy(i => Value(i, name));
            // Groups follow the key order; a sort descriptor on the same property has already ordered them.
            if (!SortDescriptors.Any(s => s.PropertyName == name))
                groups = groups.OrderBy(g => g.Key, Comparer);
            foreach (var g in groups)
            {
                var header = new GroupResult { Key = g.Key, Level = level + 1 };
                foreach (var i in g)
                    header.Items.Add(i);
                DisplayItems.Add(header);
                AddGroups(g.ToList(), level + 1);
            }
        }

        static object Value(object item, string path)
        {
            foreach (var name in (path ?? "").Split('.'))
                item = item?.GetType().GetProperty(name)?.GetValue(item);
            return item;
        }

        static readonly IComparer<object> Comparer = Comparer<object>.Create((a, b) =>
        {
            if (a is IComparable ca && b != null && a.GetType() == b.GetType())
                return ca.CompareTo(b);
            return string.Compare(a?.ToString(), b?.ToString(), StringComparison.CurrentCulture);
        });
    }
}
