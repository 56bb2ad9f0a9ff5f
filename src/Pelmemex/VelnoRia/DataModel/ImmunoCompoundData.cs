/*
 * Keeps the editable lists of proteins, immuno reagents and assays as binding lists, so bound
 * views see items being added and removed. The Add methods append without checking for duplicates.
 * The Find methods scan one list in order and return the first item whose Name equals the given
 * string exactly, or null. Because the setters accept null, every method checks for a null list
 * and skips it instead of throwing.
 */
using System;
using System.ComponentModel;


namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoCompoundData
    {
        /// <summary>
        /// Using ProteinCollection means a bound grid's AddNew creates a protein with a placeholder
        /// name.
        /// </summary>
        private ProteinCollection m_arrayListProteins = new ProteinCollection();
        private BindingList<ImmunoReagent> m_arrayListReagents = new BindingList<ImmunoReagent>();
        private  BindingList<ImmunoAssay> m_arrayListAssays = new BindingList<ImmunoAssay>();

        public ProteinCollection Proteins
        {
            get { return m_arrayListProteins; }
            set { m_arrayListProteins = value; }
        }

        public BindingList<ImmunoReagent> ImmunoReagents
        {
            get { return m_arrayListReagents; }
            set { m_arrayListReagents = value; }
        }

        public BindingList<ImmunoAssay> ImmunoAssays
        {
            get { return m_arrayListAssays; }
            set { m_arrayListAssays = value; }
        }

        /// <summary>
        /// The lists are emptied in place, not replaced, so anyone holding a list reference sees
        /// the same list, now empty.
        /// </summary>
        public void ClearAll() 
        {
            if (m_arrayListAssays != null && m_arrayListAssays.Count > 0)
            {
                m_arrayListAssays.Clear();
            }
            if (m_arrayListReagents != null && m_arrayListReagents.Count > 0)
            {
                m_arrayListReagents.Clear();
            }
            if (m_arrayListProteins != null && m_arrayListProteins.Count > 0)
            {
                m_arrayListProteins.Clear();
            }

        }

        public void AddProtein(Protein protein)
        {
            if(m_arrayListProteins != null ) m_arrayListProteins.Add( protein );
        }

        public Protein FindProtein(string szName) 
        {
            if (m_arrayListProteins == null || m_arrayListProteins.Count == 0) return null;

            foreach (Protein protein in m_arrayListProteins)
            {
                // String == compares ordinally and is case-sensitive. A null szName matches the
                // first protein whose Name is null.
                if (protein.Name == szName)
                {
                    return protein;
                }
            }
            return null;
        }

        /// <summary>
        /// Duplicates are allowed, so FindImmunoReagent returns only the first of several reagents
        /// with the same name.
        /// </summary>
        public void AddImmunoReagent(ImmunoReagent immunoReagent)
        {
            if (m_arrayListReagents != null) m_arrayListReagents.Add(immunoReagent);
        }

        public ImmunoReagent FindImmunoReagent(string szName)
        {
            if (m_arrayListReagents == null || m_arrayListReagents.Count == 0) return null;

            foreach (ImmunoReagent immunoReagent in m_arrayListReagents)
            {
                if (immunoReagent.Name == szName)
                {
                    return immunoReagent;
                }
            }
            return null;
        }

        public void AddAssay(ImmunoAssay immunoAssay)
        {
            if (m_arrayListAssays != null) m_arrayListAssays.Add(immunoAssay);
        }

    }
}
