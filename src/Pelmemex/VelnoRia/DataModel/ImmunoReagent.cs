/*
 * Extends Reagent with a collection of target antigens, a list of other chemistry contents, a
 * reagent type, a reporter probe type and a comment. The type name round-trips through the
 * eImmunoReagentType enum: GetTypeName returns the member name, and SetTypeByName parses a name
 * back into the type. ToString and ImmunoReagentName both use the inherited Name, so they always
 * agree. The antigen collection is handed out directly, so callers edit it in place.
 */
using System;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Description of Reagent
    /// </summary>
    [Serializable]
    public class ImmunoReagent : Reagent
    {
        private ProteinCollection m_arrayListTargetAntigens = new ProteinCollection();
        private BindingList<Chemitry> m_arrayListOtherContents = new BindingList<Chemitry>();
        private Protein m_bindingProtein;
        private eImmunoReagentType m_reagentType;
        private ProbeType m_ReporterProbeType;
        private string m_szComment;

        /// <summary>
        /// This returns the live collection, not a copy, so adding or removing items changes this
        /// reagent's antigens.
        /// </summary>
        public ProteinCollection GetAntigens()
        {
            return m_arrayListTargetAntigens;
        }

        public override string ToString()
        {
            return Name;
        }

        public override string GetTypeName()
        {
            return m_reagentType.ToString();
        }

        public override string GetProbeTypeName()
        {
            // With no probe type set, this returns the same empty string as the base Reagent.
            if (m_ReporterProbeType != null)
                return m_ReporterProbeType.Name;
            else
                return "";
        }

        public override bool SetTypeByName(string typeName)
        {
            bool bResult = false;
            eImmunoReagentType TypeIndex = eImmunoReagentType.Unknown;
            try
            {

                // The parse ignores case and also accepts a numeric string. A null or unrecognized
                // name throws, the catch swallows it, and the stored type and the false result
                // stay unchanged.
                TypeIndex = (eImmunoReagentType)Enum.Parse(typeof(eImmunoReagentType), typeName, true);
                this.m_reagentType = TypeIndex;
                bResult = true;
            }
            catch (Exception)
            {
            }
            return bResult;
        }

        #region public Properities

        public string ImmunoReagentName
        {
            get { return Name; }
            set { Name = value; }
        }

        public string Comment
        {
            get { return m_szComment; }
            set { m_szComment = value; }
        }

        public ProbeType ReporterProbeType
        {
            get { return m_ReporterProbeType; }
            set { m_ReporterProbeType = value; }
        }

        public eImmunoReagentType ImmunoReagentType 
        { 
            get { return m_reagentType; } 
            set { m_reagentType = value; }
        }
        #endregion
        #region public methods

        /// <summary>
        /// Returns the first antigen whose Name matches exactly, with case counted, or null when
        /// the collection is empty or null.
        /// </summary>
        public Protein FindProtein(string szName)
        {
            if (m_arrayListTargetAntigens == null || m_arrayListTargetAntigens.Count == 0) return null;

            foreach (Protein protein in m_arrayListTargetAntigens)
            {
                if (protein.Name == szName)
                {
                    return protein;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the two content lists are emptied; the name, type, probe type and comment are kept.
        /// </summary>
        public void ClearAll()
        {
            if (m_arrayListTargetAntigens != null && m_arrayListTargetAntigens.Count > 0)
            {
                m_arrayListTargetAntigens.Clear();
            }
            if (m_arrayListOtherContents != null && m_arrayListOtherContents.Count > 0)
            {
                m_arrayListOtherContents.Clear();
            }
        }

        public void AddProtein(Protein protein)
        {
            if (m_arrayListTargetAntigens != null) m_arrayListTargetAntigens.Add(protein);
        }

        public void AddChemistry(Chemitry chemistry)
        {
            if (m_arrayListOtherContents != null) m_arrayListOtherContents.Add(chemistry);
        }       
       
       #endregion
    }
}
