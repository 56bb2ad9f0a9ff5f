/*
 * An immuno component that holds a reference to an ImmunoTarget, with a type, a comment and a
 * string Guid, built for editing in data grids. Every setter raises PropertyChanged with its own
 * property name, and the IEditableObject methods save and restore values through those same
 * setters, so a rollback also notifies listeners. A new component starts as an Antigen with an
 * empty ImmunoTarget and a fresh Guid, while the copy constructor keeps the source Guid, so
 * original and copy share one identity.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoComponent : Chemitry, IEditableObject, INotifyPropertyChanged
    {
        public ImmunoComponent()
        {
            m_TargetAntigen = new ImmunoTarget();
            ComponentType = eImmunoComponentType.Antigen;
            Guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Deep-copies the target through ImmunoTarget's copy constructor; a null or empty name or
        /// comment becomes an empty string. Throws ArgumentException when the source Guid is null
        /// or empty, and the target copy throws likewise if the target's Guid is empty.
        /// </summary>
        public ImmunoComponent(ImmunoComponent rhs)
        {
            if (!string.IsNullOrEmpty(rhs.Name))
                Name = string.Copy(rhs.Name);
            else
                Name = string.Empty;

            if (!string.IsNullOrEmpty(rhs.Comment))
                Comment = string.Copy(rhs.Comment);
            else
                Comment = string.Empty;

            ComponentType = rhs.ComponentType;

            Target = new ImmunoTarget(rhs.Target);

            if (string.IsNullOrEmpty(rhs.Guid))
                throw new System.ArgumentException("Rhs Guid is null");
            Guid = string.Copy(rhs.Guid);
        }


        public override string ToString()
        {
            return Name;
        }

        // Impl
        private string m_szComment;
        private string m_szOldComment;
        private eImmunoComponentType m_ComponentType;
        private eImmunoComponentType m_OldComponentType;
        private ImmunoTarget m_TargetAntigen;
        private ImmunoTarget m_OldTargetAntigen;
        private string m_szOldName;
        private bool m_bEditing;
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

        public ImmunoTarget Target
        {
            get
            {
                return m_TargetAntigen;
            }

            set
            {
                m_TargetAntigen = value;
                FirePropertyChangedNotification("Target");
            }
        }

        public eImmunoComponentType ComponentType
        {
            get
            {
                return m_ComponentType;
            }

            set
            {
                m_ComponentType = value;
                FirePropertyChangedNotification("ComponentType");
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

        public string ComponentName
        {
            get
            {
                return Name;
            }

            set
            {
                Name = value;
                // Notifies under ComponentName rather than Name, so bindings on ComponentName
                // refresh after an edit.
                FirePropertyChangedNotification("ComponentName");
            }
        }

        public void BeginEdit()
        {
            // Only the first BeginEdit takes a snapshot; later calls while editing keep the
            // earliest values. Target is saved by reference, so CancelEdit restores that same
            // object, not earlier contents of it.
            if ( !m_bEditing )
            {
                m_OldTargetAntigen = Target;
                m_OldComponentType = ComponentType;
                m_szOldComment = Comment;
                m_szOldName = ComponentName;
            }

            m_bEditing = true;
        }

        public void CancelEdit()
        {
            // Restores through the public setters, so four PropertyChanged events fire; Guid is
            // not part of the snapshot. Without a prior BeginEdit it changes nothing.
            if ( m_bEditing )
            {
                Target = m_OldTargetAntigen;
                ComponentType = m_OldComponentType;
                Comment = m_szOldComment;
                ComponentName = m_szOldName;
            }

            m_bEditing = false;
        }

        public void EndEdit()
        {
            m_bEditing = false;
        }

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of the serialized graph.
        /// </summary>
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
