/*
 * One ingredient of a solution mix: a component at a given concentration and unit, plus a comment.
 * Each setter raises PropertyChanged, and grid editing works through IEditableObject with a
 * one-level snapshot. A default instance holds a new ImmunoComponent with its own Guid,
 * concentration 0 and the unit enum's default value, while the copy constructor duplicates the
 * component and keeps its Guid.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoComponentSolution : Chemitry, IEditableObject, INotifyPropertyChanged
    {
        public ImmunoComponentSolution ( )
            : base ( )
        {
            m_Component = new ImmunoComponent();
        }

        // Copy Constructor
        public ImmunoComponentSolution(ImmunoComponentSolution rhs)
        {
            if (!string.IsNullOrEmpty(rhs.Name))
                Name = string.Copy(rhs.Name);
            else
                Name = string.Empty;

            if (!string.IsNullOrEmpty(rhs.Comment))
                Comment = string.Copy(rhs.Comment);
            else
                Comment = string.Empty;

            Concentration = rhs.Concentration;

            ConcentrationUnit = rhs.ConcentrationUnit;

            // Deep copy through the component's copy constructor, which throws ArgumentException
            // if that component has no Guid; the new component keeps the source Guid.
            IncludedComponent = new ImmunoComponent(rhs.IncludedComponent);
        }


        public override string ToString()
        {
            return Name;
        }

        private ImmunoComponent m_Component;
        private ImmunoComponent m_OldComponent;
        private double m_dConcentration;
        private double m_dOldConcentration;
        private eConcentrationUnit m_Unit;
        private eConcentrationUnit  m_OldUnit;
        private bool m_bEditing;
        /// <summary>
        /// Starts null in a new instance; only the copy constructor turns a missing comment into an
        /// empty string.
        /// </summary>
        private string m_szComment;
        private string m_szOldComment;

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

        public ImmunoComponent IncludedComponent
        {
            get
            {
                return m_Component;
            }
            set
            {
                m_Component = value;
                FirePropertyChangedNotification("IncludedComponent");
            }
        }

        public double Concentration
        {
            get
            {
                return m_dConcentration;
            }
            set
            {
                m_dConcentration = value;
                FirePropertyChangedNotification("Concentration");
            }
        }

        public eConcentrationUnit ConcentrationUnit
        {
            get
            {
                return m_Unit;
            }
            set
            {
                m_Unit = value;
                FirePropertyChangedNotification("ConcentrationUnit");
            }
        }

        public void BeginEdit()
        {
            if ( !m_bEditing )
            {
                // Snapshot taken only on the first call. IncludedComponent is kept by reference,
                // so a cancel puts back the same component object rather than an earlier copy of
                // its contents.
                m_OldComponent = IncludedComponent;
                m_dOldConcentration = Concentration;
                m_OldUnit = ConcentrationUnit;
                m_szOldComment = Comment;
            }

            m_bEditing = true;
        }

        public void CancelEdit()
        {
            if ( m_bEditing )
            {
                // Restoring through the setters raises PropertyChanged for each of the four
                // properties.
                IncludedComponent = m_OldComponent;
                Concentration = m_dOldConcentration;
                ConcentrationUnit = m_OldUnit;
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
