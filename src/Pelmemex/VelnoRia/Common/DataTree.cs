using System.Collections;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// A general tree: each node holds a key object (Data), a table of named values (DataTable;
    /// a missing name gives null) and its child nodes.
    /// </summary>
    public class DataTree
    {
        private object data;
        private Hashtable dataTable = new Hashtable();
        private List<DataTree> childNodes = new List<DataTree>();

        public DataTree(object data)
        {
            this.data = data;
        }

        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        public Hashtable DataTable { get { return dataTable; } }

        public object DataTableItem(string key)
        {
            return dataTable[key];
        }

        public List<DataTree> ChildNodes { get { return childNodes; } }

        public DataTree AddChild(object data)
        {
            DataTree child = new DataTree(data);
            childNodes.Add(child);
            return child;
        }

        public List<DataTree> ChildNodeListCopy()
        {
            return new List<DataTree>(childNodes);
        }

        /// <summary>First node (depth-first, this one included) whose Data equals data, or null.</summary>
        public DataTree FindSingleNode(object data)
        {
            if (Equals(this.data, data))
            {
                return this;
            }
            foreach (DataTree child in childNodes)
            {
                DataTree found = child.FindSingleNode(data);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void ClearChildren()
        {
            childNodes.Clear();
        }
    }
}
