/*
 * A hand-written bindable list of ImmunoComponentSolution items built on CollectionBase. Changes
 * go through the non-generic List, whose completion hooks raise ListChanged: ItemAdded on insert,
 * ItemDeleted on remove, ItemChanged on replacement by a different object and Reset on clear.
 * Property changes inside an item are not forwarded as list changes. Sorting and searching are
 * reported as unsupported and their members throw NotSupportedException. Both event fields are
 * skipped by serialization, and OnDeserialization rebuilds the cached reset arguments afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoComponentSolutionCollection : System.Collections.CollectionBase, IBindingList, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Kept out of serialization so handlers and their targets are not written with the list;
        /// after deserialization the list starts with no subscribers.
        /// </summary>
        [NonSerialized]
        private ListChangedEventHandler onListChanged;
        /// <summary>
        /// Cached Reset arguments with index -1. Field initializers do not run when a formatter
        /// rebuilds the object, so OnDeserialization recreates this value.
        /// </summary>
        [NonSerialized]
        private ListChangedEventArgs resetEvent = new ListChangedEventArgs(ListChangedType.Reset, -1);


        public ImmunoComponentSolutionCollection ( )
        {
        }

        // IBindingList members
        public bool AllowEdit
        {
            get
            {
                return true;
            }
        }

        public bool AllowNew
        {
            get
            {
                return true;
            }
        }

        public bool AllowRemove
        {
            get
            {
                return true;
            }
        }

        public bool SupportsChangeNotification
        {
            get
            {
                return true;
            }
        }

        public bool SupportsSearching
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// False here tells binders not to call the sort members below, which throw.
        /// </summary>
        public bool SupportsSorting
        {
            get
            {
                return false;
            }
        }

        public event ListChangedEventHandler ListChanged
        {
            add
            {
                onListChanged += value;
            }
            remove
            {
                onListChanged -= value;
            }
        }
        Object IBindingList.AddNew()
        {
            // List.Add goes through CollectionBase, so OnInsertComplete raises ItemAdded for the
            // new row before it is returned.
            ImmunoComponentSolution solution = new ImmunoComponentSolution();
            List.Add( solution );
            return solution;
        }

        #region Unsupported property sorting functionality

        bool IBindingList.IsSorted
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException();
        }
        #endregion

        public ImmunoComponentSolution this[int index]
        {
            get
            {
                // Casts back to the item type; an out-of-range index throws from the underlying
                // list.
                return (ImmunoComponentSolution)List[index];
            }
            set
            {
                // Raises ItemChanged through OnSetComplete only when the new value is a different
                // object.
                List[index] = value;
            }
        }


        public int Add(ImmunoComponentSolution value)
        {
            return List.Add(value);
        }

        public ImmunoComponentSolution AddNew()
        {
            // Typed shortcut through the explicit IBindingList.AddNew, so code and grids get the
            // same new-row behaviour.
            return (ImmunoComponentSolution)((IBindingList)this).AddNew();
        }

        public void Remove(ImmunoComponentSolution value)
        {
            // Raises ItemDeleted with the index the item had before removal.
            List.Remove(value);
        }

        protected virtual void OnListChanged(ListChangedEventArgs ev)
        {
            if (onListChanged != null)
            {
                onListChanged(this, ev);
            }
        }

        protected override void OnClearComplete()
        {
            // A clear reports one Reset instead of an ItemDeleted per item.
            OnListChanged(resetEvent);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            ImmunoComponentSolution oSol = (ImmunoComponentSolution)value;
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ImmunoComponentSolution oSol = (ImmunoComponentSolution)value;
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            // Reference comparison, since both are typed object: assigning the same instance again
            // raises nothing.
            if (oldValue != newValue)
            {
                ImmunoComponentSolution oOld = (ImmunoComponentSolution)oldValue;
                ImmunoComponentSolution oNew = (ImmunoComponentSolution)newValue;
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
            }
        }

        public void OnDeserialization(object sender)
        {
            // Runs after the whole object graph has been deserialized; only the reset arguments
            // need rebuilding, and onListChanged stays empty.
            if (resetEvent == null)
            {
                resetEvent = new ListChangedEventArgs(ListChangedType.Reset, -1);
            }
        }
    }
}
