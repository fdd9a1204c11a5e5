// Stand-in for Syncfusion's DataSource: sorts items by its SortDescriptors, then groups them by its
// GroupDescriptors (one level per descriptor) and lays them out as rows: each group's GroupResult
// followed by its records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Syncfusion.DataSource.Extensions;

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        public DataSource()
        {
            GroupDescriptors = new ObservableCollection<GroupDescriptor>();
            SortDescriptors = new ObservableCollection<SortDescriptor>();
            GroupDescriptors.CollectionChanged += (s, e) => DescriptorsChanged?.Invoke(this, EventArgs.Empty);
            SortDescriptors.CollectionChanged += (s, e) => DescriptorsChanged?.Invoke(this, EventArgs.Empty);
        }

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; }

        public ObservableCollection<SortDescriptor> SortDescriptors { get; }

        /// <summary>Raised when a descriptor is added or removed, so the owner arranges its items again.</summary>
        public event EventHandler DescriptorsChanged;

        /// <summary>
        /// The rows to show for the given items: sorted, and with a group header (a GroupResult made by
        /// newGroup, or a plain one) before the records of each group. Groups keep the order in which
        /// their first record comes unless the descriptor has a Comparer.
        /// </summary>
        public IList<object> GetDisplayItems(IEnumerable source, Func<GroupResult> newGroup = null)
        {
            var items = source?.Cast<object>().ToList() ?? new List<object>();
            IOrderedEnumerable<object> sorted = null;
            foreach (var sort in SortDescriptors)
            {
                var comparer = sort.Comparer ?? new PropertyComparer(sort.PropertyName);
                sorted = sorted == null ? items.OrderBy(x => x, comparer) : sorted.ThenBy(x => x, comparer);
            }
            if (sorted != null)
                items = sorted.ToList();

            var rows = new List<object>();
            AddGroups(rows, items, 0, newGroup ?? (() => new GroupResult()));
            return rows;
        }

        void AddGroups(List<object> rows, List<object> items, int level, Func<GroupResult> newGroup)
        {
            if (level >= GroupDescriptors.Count)
            {
                rows.AddRange(items);
                return;
            }
            var descriptor = GroupDescriptors[level];
            var groups = new List<GroupResult>();
            foreach (var item in items)
            {
                var key = GetValue(item, descriptor.PropertyName);
                var group = groups.FirstOrDefault(g => Equals(g.Key, key));
                if (group == null)
                {
                    group = newGroup();
                    group.Key = key;
                    group.Level = level + 1;
                    groups.Add(group);
                }
                group.Records.Add(item);
            }
            if (descriptor.Comparer != null)
                groups = groups.OrderBy(g => g, descriptor.Comparer).ToList();
            foreach (var group in groups)
            {
                rows.Add(group);
                AddGroups(rows, group.Records, level + 1, newGroup);
            }
        }

        internal static object GetValue(object item, string propertyName)
        {
            if (item == null || string.IsNullOrEmpty(propertyName))
                return item;
            return item.GetType().GetRuntimeProperty(propertyName)?.GetValue(item);
        }

        sealed class PropertyComparer : IComparer<object>
        {
            readonly string propertyName;

            public PropertyComparer(string propertyName) => this.propertyName = propertyName;

            public int Compare(object x, object y) => Comparer<object>.Default.Compare(GetValue(x, propertyName), GetValue(y, propertyName));
        }
    }
}
