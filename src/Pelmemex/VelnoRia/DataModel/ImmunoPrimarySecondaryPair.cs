/*
 * Pairs a primary solution mix with a secondary one under a name and comment, with its own Guid,
 * as an Element. A new pair starts with two empty Blank mixes, each with a Guid of its own.
 * Setters raise PropertyChanged and the IEditableObject methods take and restore a one-level
 * snapshot through those setters. There is no copy constructor, so a copy has to be assembled from
 * its parts.
 */
using System;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoPrimarySecondaryPair : Element, IEditableObject, INotifyPropertyChanged
    {
        public ImmunoPrimarySecondaryPair ( )
            : base ( )
        {
            m_PrimarySolutionMix = new ImmunoComponentSolutionMix();
            m_SecondarySolutionMix = new ImmunoComponentSolutionMix();
            Guid = System.Guid.NewGuid().ToString();
        }

        // Impl
        private ImmunoComponentSolutionMix m_PrimarySolutionMix;
        private ImmunoComponentSolutionMix m_oldPrimarySolutionMix;
        private ImmunoComponentSolutionMix m_SecondarySolutionMix;
        private ImmunoComponentSolutionMix m_oldSecondarySolutionMix;
        private bool m_bEditing;
        private string m_szOldName;
        private string m_szComment;
        private string m_szOldComment;
        private string m_szGuid;
        private string m_szOldGuid;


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

        public string PrimarySecondaryPairName
        {
            get
            {
                return Name;
            }

            set
            {
                Name = value;
                // Notifies under PrimarySecondaryPairName, not Name, so bindings must use this
                // property to refresh.
                FirePropertyChangedNotification("PrimarySecondaryPairName");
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

        public ImmunoComponentSolutionMix Primary
        {
            get
            {
                return m_PrimarySolutionMix;
            }

            set
            {
                m_PrimarySolutionMix = value;
                // Replaces the whole mix reference; changes inside the mix raise the mix's own
                // events, not this one.
                FirePropertyChangedNotification("Primary");
            }
        }

        public ImmunoComponentSolutionMix Secondary
        {
            get
            {
                return m_SecondarySolutionMix;
            }

            set
            {
                m_SecondarySolutionMix = value;
                FirePropertyChangedNotification("Secondary");
            }
        }

        public void BeginEdit()
        {
            if ( !m_bEditing )
            {
                // Only the first BeginEdit saves values. The mixes are saved by reference, so
                // CancelEdit swaps back the earlier mix objects but leaves edits made inside them.
                m_oldPrimarySolutionMix = Primary;
                m_oldSecondarySolutionMix = Secondary;
                m_szOldName = PrimarySecondaryPairName;
                m_szOldComment = Comment;
            }

            m_bEditing = true;
        }

        public void CancelEdit()
        {
            if ( m_bEditing )
            {
                // Restoring through the setters raises four PropertyChanged events; Guid is never
                // saved, so it is not restored.
                Primary = m_oldPrimarySolutionMix;
                Secondary = m_oldSecondarySolutionMix;
                PrimarySecondaryPairName = m_szOldName;
                Comment = m_szOldComment;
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
    }
}
