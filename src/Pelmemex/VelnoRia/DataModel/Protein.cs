/*
 * A protein entry with an absolute concentration, a unit, a comment and a name; ProteinName maps
 * onto the inherited Name. Each setter raises PropertyChanged with its own property name. It
 * supports edit-and-cancel from a bound grid: BeginEdit takes a snapshot, CancelEdit restores it,
 * and EndEdit keeps the current values. Assigning the inherited Name directly raises no
 * notification.
 */
using System;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// Description of Protein
	/// </summary>
    [Serializable]
    public class Protein : Chemitry, IEditableObject, INotifyPropertyChanged
	{
        private double m_dAbsoluteConcentration;
        private eConcentrationUnit m_eConcentrationUnit;
        private string m_szComment;

        private double m_dOldAbsoluteConcentration;
        private eConcentrationUnit m_eOldConcentrationUnit;
        private string m_szOldComment;
        private string m_szOldName;
        private bool m_bEditing = false;

        #region override
        public override string ToString()
        {
            return Name;
        }
        #endregion


        #region Public properties

        public double AbsoluteConcentration
        {
            get { return m_dAbsoluteConcentration; }
            set { m_dAbsoluteConcentration = value; FirePropertyChangedNotification("AbsoluteConcentration"); }
        }

        public eConcentrationUnit ConcentrationUnit
        {
            get { return m_eConcentrationUnit; }
            set { m_eConcentrationUnit = value;  FirePropertyChangedNotification("ConcentrationUnit"); }
        }

        public string Comment 
        {
            get { return m_szComment; }
            set { m_szComment = value; FirePropertyChangedNotification("Comment"); }
        }

        public string ProteinName
        {
            get { return Name; }
            set { Name = value; FirePropertyChangedNotification("ProteinName"); }
        }
        #endregion

       

        #region IEditableObject Members

        public void BeginEdit()
        {
            // A second BeginEdit before EndEdit or CancelEdit keeps the first snapshot, so
            // cancelling returns to the state before the first call.
            if (!m_bEditing)
            {
                m_dOldAbsoluteConcentration = this.m_dAbsoluteConcentration;
                m_eOldConcentrationUnit = this.m_eConcentrationUnit;
                m_szOldComment = this.m_szComment;
                m_szOldName = Name;
            }

            m_bEditing = true;
        }

        public void CancelEdit()
        {
            if (m_bEditing)
            {
                // The values are restored through the setters, so listeners get four change
                // notifications, even for values that did not change.
                this.AbsoluteConcentration = m_dOldAbsoluteConcentration;
                this.ConcentrationUnit = m_eOldConcentrationUnit;
                this.Comment = m_szOldComment;
                this.ProteinName = m_szOldName;
            }
            m_bEditing = false;
        }

        public void EndEdit()
        {
            m_bEditing = false;
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Serialized with the object (its backing field has no NonSerialized mark), as saved
        /// runs that hold proteins expect.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = null;

        private void FirePropertyChangedNotification(string propName)
        {

            // With no handler attached, no event is raised.
            if (PropertyChanged != null)

                PropertyChanged(this, new PropertyChangedEventArgs(propName));

        }

        #endregion
   }
}
