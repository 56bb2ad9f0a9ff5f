using System;
using System.Collections.Generic;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel {
    /// <summary>
    /// This class iterates assay chambers for an assay of the ChipRun.
    /// </summary>
    public class AssayChambersIterator : System.Collections.IEnumerable
    {
        /// <summary>
        /// Each assay keeps its own Ordering, separate from ChipAssaysIterator.Ordering. Setting
        /// one does not change the other.
        /// </summary>
        private ChipIteratorOrdering ordering;

        /// <summary>
        /// The sample chamber locations per assay.
        /// </summary>
        public List<Point> ChamberLocations { get; set; }

        /// <summary>
        /// Sample assay
        /// </summary>
        public int AssayInletIndex { get; set; }

        /// <summary>
        /// The sample chamber locations per assay by inlet order.
        /// </summary>
        public List<Point> ChamberLocationsByInletOrder { get; set; }

        public ChipIteratorOrdering Ordering
        {
            get { return ordering; }
            set { ordering = value; }
        }
        /// <summary>
        /// Indexer for the sample chamber locations per assay.
        /// </summary>
        public Point this[int i]
        {
            get 
            {
                // Both lists are filled only by ChipAssaysIterator. On an instance created any
                // other way they are null, and indexing throws NullReferenceException.
                List<Point> locations = null;
                if (Ordering == ChipIteratorOrdering.ChamberOrder)
                {
                    locations = ChamberLocations;
                }
                else
                {
                    locations = ChamberLocationsByInletOrder;
                }

                // Check that index is in range.
                if (i < 0 || i > (locations.Count - 1))
                {
                    throw new Exception("Index out of bound in ChipAssaysIterator indexer.");
                }

                return locations[i]; 
            }
        }
        /// <summary>
        /// GetEnumerator required for IEnumerable interface.
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // As an iterator, the list is chosen at the first MoveNext. Changing Ordering mid-loop
            // does not affect that loop.
            List<Point> locations = null;
            if (Ordering == ChipIteratorOrdering.ChamberOrder)
            {
                locations = ChamberLocations;
            }
            else
            {
                locations = ChamberLocationsByInletOrder;
            }

            foreach (Point location in locations)
            {
                yield return location;
            }
        }
        /// <summary>
        /// Reset the ordering to the default Chamber Order
        /// </summary>
        public void ResetOrdering()
        {
            Ordering = ChipIteratorOrdering.ChamberOrder;
        }
    }
}
