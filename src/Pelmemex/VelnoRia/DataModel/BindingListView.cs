/*
 * A binding list that sorts by one or more item properties, both through the single-property
 * BindingList hooks and through the multi-column ApplySort; filtering is not supported. The
 * current sort lives only in sortDescriptions, which is not serialized. A deserialized list
 * therefore keeps its items in their sorted order but reports itself as unsorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// A serializable binding list that can be sorted by item properties; filtering is not supported.
    /// </summary>
    [Serializable]
    public class BindingListView<T> : BindingList<T>, IBindingListView
    {
        [NonSerialized]
        private ListSortDescriptionCollection sortDescriptions;

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override bool IsSortedCore
        {
            // Sorted means at least one description is held; RemoveSortCore clears it but leaves
            // the items in their current order.
            get { return sortDescriptions != null && sortDescriptions.Count > 0; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return IsSortedCore ? sortDescriptions[0].PropertyDescriptor : null; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return IsSortedCore ? sortDescriptions[0].SortDirection : ListSortDirection.Ascending; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            ApplySort(new ListSortDescriptionCollection(new ListSortDescription[] { new ListSortDescription(prop, direction) }));
        }

        protected override void RemoveSortCore()
        {
            sortDescriptions = null;
        }

        public void ApplySort(ListSortDescriptionCollection sorts)
        {
            // List.Sort is not stable, so items equal on every column may change places.
            List<T> items = new List<T>(this.Items);
            items.Sort(delegate(T a, T b)
            {
                foreach (ListSortDescription sort in sorts)
                {
                    // The first column whose values differ decides; e.g. sorting by Name then
                    // Score puts two equal names in Score order. Comparer.Default throws if
                    // neither value is comparable.
                    int result = Comparer.Default.Compare(sort.PropertyDescriptor.GetValue(a), sort.PropertyDescriptor.GetValue(b));
                    if (result != 0)
                        return sort.SortDirection == ListSortDirection.Ascending ? result : -result;
                }
                return 0;
            });
            // Items is refilled directly, which raises no per-item events; the single Reset below
            // tells bound controls to redraw.
            this.Items.Clear();
            foreach (T item in items)
                this.Items.Add(item);
            sortDescriptions = sorts;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public string Filter
        {
            get { return null; }
            // Setting any filter, even null, throws.
            set { throw new NotSupportedException(); }
        }

        public void RemoveFilter()
        {
        }

        public ListSortDescriptionCollection SortDescriptions
        {
            get { return sortDescriptions; }
        }

        public bool SupportsAdvancedSorting
        {
            get { return true; }
        }

        public bool SupportsFiltering
        {
            get { return false; }
        }
    }
}
