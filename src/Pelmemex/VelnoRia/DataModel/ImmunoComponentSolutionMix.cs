/*
 * A named mix of component solutions with a comment, an immuno type and a Guid, usable as a
 * Reagent. The type reported by GetTypeName depends on content: an empty mix reads Blank whatever
 * its stored type. Setters raise PropertyChanged, IEditableObject keeps a one-level snapshot, and
 * Clear empties the mix in place while keeping its Guid. The copy constructor copies each
 * contained solution, and with it each component, but keeps every Guid, so copies share identity
 * with their sources.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoComponentSolutionMix : Reagent, IEditableObject, INotifyPropertyChanged
    {
        public ImmunoComponentSolutionMix()
        {
            m_componentSolutions = new ImmunoComponentSolutionCollection();
            m_ComponentType = eImmunoComponentType.Blank;
            Guid = System.Guid.NewGuid().ToString();
        }

        // Copy Constructor
        public ImmunoComponentSolutionMix(ImmunoComponentSolutionMix rhs)
        {
            // Name is copied without a null check, so the source must have a name; a missing
            // comment becomes an empty string.
            Name = string.Copy(rhs.Name);
            if (!string.IsNullOrEmpty(rhs.Comment))
                Comment = string.Copy(rhs.Comment);
            else
                Comment = string.Empty;

            Solutions = new ImmunoComponentSolutionCollection();
            // Each solution is copied on its own; adding to the fresh collection raises
            // ListChanged before anyone can have subscribed.
            foreach (ImmunoComponentSolution x in rhs.Solutions)
            {
                ImmunoComponentSolution f = new ImmunoComponentSolution(x);
                Solutions.Add(f);
            }
            if (string.IsNullOrEmpty(rhs.Guid))
                throw new System.ArgumentException("Rhs Guid is null");
            Guid = string.Copy(rhs.Guid);

            // Written to the field directly, so no ImmunoSolutionMixType notification fires during
            // construction.
            m_ComponentType = rhs.ImmunoSolutionMixType;
        }


        public override string ToString()
        {
            return Name;
        }


        public override bool SetTypeByName(string typeName)
        {
            // A null or empty name is refused: the stored name stays as it was and false is
            // returned.
            if (!string.IsNullOrEmpty(typeName))
            {
                m_szProbeTypeName = typeName;
                return true;
            }

            return false;
        }

        public override string GetProbeTypeName()
        {
            // Null until SetTypeByName accepts a name.
            return m_szProbeTypeName;
        }
        public override string GetTypeName()
        {
            // Example: a mix typed Antigen with no solutions returns Blank; add one solution and
            // it returns Antigen.
            if (m_componentSolutions == null || m_componentSolutions.Count <= 0)
                return "Blank";

            return ImmunoSolutionMixType.ToString();
        }

        // Impl
        private ImmunoComponentSolutionCollection m_componentSolutions;
        private ImmunoComponentSolutionCollection m_oldComponentSolutions;
        private string m_szOldName;

        /// <summary>
        /// Starts as an empty string, unlike the comment fields of the other model classes, which
        /// start null.
        /// </summary>
        private string m_szComment = string.Empty;
        private string m_szOldComment;

        private string m_szProbeTypeName;
        private bool m_bEditing;
        private string m_szGuid;
        private string m_szOldGuid;
        private eImmunoComponentType m_ComponentType;
        private eImmunoComponentType m_OldComponentType;

        // Interface
        public string Guid
        {
            get
            {
                return m_szGuid;
            }

            set
            {
                m_szGuid = value;
                FirePropertyChangedNotification("Guid");
            }
        }

        public string SolutionMixName
        {
            get
            {
                return Name;
            }

            set
            {
                Name = value;
                FirePropertyChangedNotification("SolutionMixName");
            }
        }

        public string Comment
        {
            get
            {
                return m_szComment;
            }

            set
            {
                m_szComment = value;
                FirePropertyChangedNotification("Comment");
            }
        }

        public ImmunoComponentSolutionCollection Solutions
        {
            get
            {
                return m_componentSolutions;
            }
            set
            {
                m_componentSolutions = value;
                FirePropertyChangedNotification("Solutions");
            }
        }

        public eImmunoComponentType ImmunoSolutionMixType
        {
            get
            {
                return m_ComponentType;
            }
            set
            {
                m_ComponentType = value;
                FirePropertyChangedNotification("ImmunoSolutionMixType");
            }
        }

        public void BeginEdit()
        {
            if ( !m_bEditing )
            {
                // Solutions is saved by reference: a cancel after Clear brings back the old
                // collection, but items added to or removed from that same collection during the
                // edit stay as they are.
                m_oldComponentSolutions = Solutions;
                m_szOldName = SolutionMixName;
                m_szOldComment = Comment;
                m_OldComponentType = ImmunoSolutionMixType;
            }

            m_bEditing = true;
        }

        public void CancelEdit()
        {
            if ( m_bEditing )
            {
                Solutions = m_oldComponentSolutions;
                SolutionMixName = m_szOldName;
                Comment = m_szOldComment;
                ImmunoSolutionMixType = m_OldComponentType;
            }

            m_bEditing = false;
        }

        public void EndEdit()
        {
            m_bEditing = false;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void FirePropertyChangedNotification(string propName)
        {
            if ( PropertyChanged != null )
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public void Clear()
        {
            // Each assignment goes through a setter, so four PropertyChanged events fire; Guid and
            // the probe type name are left unchanged.
            SolutionMixName = string.Empty;
            Comment = string.Empty;
            Solutions = new ImmunoComponentSolutionCollection();
            ImmunoSolutionMixType = eImmunoComponentType.Blank;
        }
    }

}
