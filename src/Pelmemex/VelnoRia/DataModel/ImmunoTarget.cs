/*
 * A named target with a comment and a Guid, convertible to and from its name through implicit
 * operators. Setters raise PropertyChanged and the IEditableObject methods snapshot name and
 * comment only. Converting a string builds a new target with a new Guid, so two conversions of the
 * same name give two distinct targets.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoTarget : Chemitry, IEditableObject, INotifyPropertyChanged
    {
        public ImmunoTarget() : base()
        {
            Guid = System.Guid.NewGuid().ToString();
        }

        // Copy Constructor
        public ImmunoTarget(ImmunoTarget rhs)
        {
            if (string.IsNullOrEmpty(rhs.Name))
                Name = string.Empty;
            else
                Name = string.Copy(rhs.Name);

            // Only null becomes empty; an empty comment is copied as it is. A source with no Guid
            // throws ArgumentException.
            if (rhs.Comment == null)
                Comment = string.Copy(string.Empty);
            else
                Comment = string.Copy(rhs.Comment);

            if (string.IsNullOrEmpty(rhs.Guid))
                throw new System.ArgumentException("Rhs Guid is null");
            Guid = string.Copy(rhs.Guid);
        }

        public override string ToString()
        {
            return Name;
        }

        public static implicit operator ImmunoTarget(string szName)
        {
            // The constructor already assigns a Guid, and the lines below replace it with another
            // fresh one. Example: ImmunoTarget t = "CD3" gives Name CD3, a null comment and a new
            // Guid.
            ImmunoTarget retVal = new ImmunoTarget();

            retVal.Name = szName;
            System.Guid newGuid = System.Guid.NewGuid();
            retVal.Guid = newGuid.ToString();

            return retVal;
        }

        public static implicit operator string(ImmunoTarget target)
        {
            // A null target throws NullReferenceException here, so the argument must not be null.
            return target.Name;
        }

        // Impl
        private string m_szComment;
        private string m_szOldComment;
        private string m_szOldName;
        private bool m_bEditing;
        private string m_szGuid;
        private string m_szOldGuid;

        // Properties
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

        public string TargetName
        {
            get
            {
                return Name;
            }

            set
            {
                Name = value;
                FirePropertyChangedNotification("TargetName");
            }
        }

        //  Implements IEditableObject
        public void BeginEdit()
        {
            if ( !m_bEditing )
            {
                // Reads the fields directly, so taking the snapshot raises no events; only the
                // first call saves.
                m_szOldComment = m_szComment;
                m_szOldName = Name;
            }

            m_bEditing = true;
        }

        public void CancelEdit()
        {
            if ( m_bEditing )
            {
                // Name is restored through TargetName, so the event carries TargetName rather than
                // Name.
                Comment = m_szOldComment;
                TargetName = m_szOldName;
            }

            m_bEditing = false;
        }

        public void EndEdit()
        {
            m_bEditing = false;
        }

        //  Implements INotifyPropertyChanged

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
