/*
 * Tree of labels: each HeirarchyLabel has a caption, a field name and an optional list of child
 * labels. It also carries filter, fixed and visibility flags, a probe index and a data type. The
 * child list is created on the first Add, and Count reports 0 while it is missing. Static helpers
 * walk the tree recursively to print captions, measure depth and count grandchildren.
 */
using System;
using System.Collections.Generic;

namespace ModuleManagement
{
    public class HeirarchyLabel
    {
        /// <summary>
        /// Starts with an empty caption and field name and no child list; Fixed and Filter start
        /// false, Visible true and ProbeIndex -1.
        /// </summary>
        public HeirarchyLabel()
        {
            m_szCaption = string.Empty;
            m_szFieldName = string.Empty;
            listLabel = null;
        }
        public HeirarchyLabel(string szCaption, string szFieldName)
        {
            m_szCaption = szCaption;
            m_szFieldName = szFieldName;
            listLabel = null;
        }
        /// <summary>
        /// Uses the passed list itself as the child list, so later changes to that list show in
        /// this node.
        /// </summary>
        public HeirarchyLabel(string szCaption, string szFieldName, List<HeirarchyLabel> lst)
        {
            m_szCaption = szCaption;
            m_szFieldName = szFieldName;
            listLabel = lst;
        }

        /// <summary>
        /// Reads and writes the child list directly. With no child list, access throws, and an
        /// out-of-range index throws ArgumentOutOfRangeException.
        /// </summary>
        public HeirarchyLabel this[int index]
        {
            get { return listLabel[index]; }
            set { listLabel[index] = value; }
        }

        private string m_szCaption;
        private string m_szFieldName;
        Type dataType;
        private bool m_bUseFilter = false;
        private List<HeirarchyLabel> listLabel;
        private bool m_bIsFixed = false;
        private bool m_bVisible = true;
        int probeIndex = -1;

        public bool Fixed
        {
            get
            {
                return m_bIsFixed;
            }
            set
            {
                m_bIsFixed = value;
            }
        }
        /// <summary>
        /// Returns 0 when no child list exists, so callers can test for children without checking
        /// List for null.
        /// </summary>
        public int Count
        {
            get
            {
                if (listLabel != null) return listLabel.Count;
                return 0;
            }
        }

        public string Label
        {
            get
            {
                return m_szCaption;
            }
            set
            {
                m_szCaption = value;
            }
        }

        public int ProbeIndex
        {
            get
            {
                return probeIndex;
            }
            set
            {
                probeIndex = value;
            }
        }

        public Type Type
        {
            get
            {
                return dataType;
            }
            set
            {
                dataType = value;
            }
        }

        public bool Filter
        {
            get
            {
                return m_bUseFilter;
            }
            set
            {
                m_bUseFilter = value;
            }
        }
        public List<HeirarchyLabel> List
        {
            get
            {
                return listLabel;
            }
            set
            {
                listLabel = value;
            }
        }
        public string FieldName
        {
            get
            {
                return m_szFieldName;
            }
            set
            {
                m_szFieldName = value;
            }
        }

        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
            }
        }

        /// <summary>
        /// Prints this caption and then each child's subtree, depth first, one caption per line
        /// with no indentation.
        /// </summary>
        public static void DumpLabels(HeirarchyLabel lbl)
        {
            Console.WriteLine(lbl.Label);
            if (lbl.Count > 0)
            {
                foreach (HeirarchyLabel hlbl in lbl.List)
                {
                    HeirarchyLabel.DumpLabels(hlbl);
                }
            }
        }

        /// <summary>
        /// Creates the child list on first use and allows duplicate children.
        /// </summary>
        public void Add(HeirarchyLabel fdlbl)
        {
            if (listLabel == null)
                listLabel = new List<HeirarchyLabel>();
            listLabel.Add(fdlbl);
        }


        /// <summary>
        /// A leaf gives 0; any other node gives one more than its deepest child. Example: A has
        /// children B and C, and B has child D. D and C give 0, B gives 1 and A gives 2.
        /// </summary>
        static public int Depth(HeirarchyLabel lbl)
        {
            if (lbl.List == null || lbl.Count == 0)
            {
                return 0;
            }

            int nDecendantsDepth = 0;
            foreach (HeirarchyLabel newLbl in lbl.List)
            {
                nDecendantsDepth = Math.Max(nDecendantsDepth, Depth(newLbl));
            }
            return nDecendantsDepth + 1;
        }

        /// <summary>
        /// Adds up the child counts of each direct child, so the result counts grandchildren.
        /// Example: A with children B (three children) and C (none) gives 3. lbl must have a child
        /// list, because a foreach over a null List throws.
        /// </summary>
        public static int GetNumberChildNodes(HeirarchyLabel lbl)
        {
            int nCount = 0;
            foreach (HeirarchyLabel l in lbl.List)
            {
                nCount += l.Count;
            }

            return nCount;
        }

    }
}
