/*
 * Stores optional custom row and column orders for a heat map as untyped ArrayLists of ints,
 * converting to and from List<int>. Null means no custom order: setters ignore null input, and
 * getters return null until a setter has run. Setters copy the values, so later changes to the
 * caller's list have no effect here.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class CustomHeatMapLayout
    {
        /// <summary>
        /// Null until set; the elements are boxed ints.
        /// </summary>
        ArrayList columnOrder;
        ArrayList rowOrder;
        
        public void SetRowOrder(List<int> list)
        {
            if (list == null)
                return;
            rowOrder = new ArrayList();
            for (int i = 0; i < list.Count; i++)
            {
                rowOrder.Add(list[i]);
            }
        }
        public void SetColumnOrder(List<int> list)
        {
            if (list == null)
                return;
            columnOrder = new ArrayList();
            for (int i = 0; i < list.Count; i++)
            {
                columnOrder.Add(list[i]);
            }
        }
        public List<int> GetRowOrder()
        {
            if (rowOrder == null)
                return null;
            List<int> iList = new List<int>();
            for (int i = 0; i < rowOrder.Count; i++)
            {
                iList.Add((int)rowOrder[i]);
            }
            return iList;
        }
        public List<int> GetColumnOrder()
        {
            if (columnOrder == null)
                return null;
            List<int> iList = new List<int>();
            for (int i = 0; i < columnOrder.Count; i++)
            {
                iList.Add((int)columnOrder[i]);
            }
            return iList;
        }
    }
}
