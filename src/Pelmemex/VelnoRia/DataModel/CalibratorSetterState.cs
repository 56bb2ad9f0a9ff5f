using System;
using System.Collections.Generic;
using System.ComponentModel;     
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// This class defines the data that will in each row of the DataGrid that displays the list
    /// of rows of each Samnple, contained in a ChipRun
    /// </summary>
    public class CalibratorSelectorStateCollection : BindingList<CalibratorSelectorState>
    {
        /// <summary>
        /// Use this constructor if you are receiving a list of calibrators in database order
        /// </summary>
        /// <param name="calibratorState">list of calibrators in database order to use as the source for binding to the datagrid</param>
        public CalibratorSelectorStateCollection(List<CalibratorSelectorState> calibratorState)
            : base(calibratorState)
        {
        }
        /// <summary>
        /// Use this default constructor if you are receiving a ordered list of calibrators in sorted by IncludedState and then concentration then name
        /// </summary>

        public CalibratorSelectorStateCollection()
        {
        }
    }

    /// <summary>
    /// This class will be used to manage the state of the CheckState for the combo boxes
    /// </summary>
    public class CalibratorSelectorState : INotifyPropertyChanged
    {
        /// <summary>
        /// The selector is valid when this calibrator also exists in a settings file
        /// </summary>
        private bool m_bValid;
        private bool m_bSelected;
        /// <summary>
        /// CheckBoxState is stored separately from IsSelected, and neither setter updates the
        /// other, so callers keep the two consistent.
        /// </summary>
        private System.Windows.Forms.VisualStyles.CheckBoxState m_checkBoxState;

        // Key is a bit that tells you where this calibrator came from and generally is equivelnet to 'short'
        private Int16 m_sKey;
        private Int32 m_nInletBasedRowID;
        private Int32 m_nChipBasedRowID;

        /// <summary>
        /// All fields start at their type defaults: false, zero, and zero for the CheckBoxState
        /// enum.
        /// </summary>
        public CalibratorSelectorState() { }

        public bool IsValid
        {
            get
            {
                return m_bValid;
            }
            set
            {
                // Each setter raises PropertyChanged on every assignment, whether or not the value
                // changed.
                m_bValid = value;
                FirePropertyChangedNotification("IsValid");
            }
        }
        public bool IsSelected
        {
            get
            {
                return m_bSelected;
            }
            set
            {
                m_bSelected = value;
                FirePropertyChangedNotification("IsSelected");
            }
        }
        public System.Windows.Forms.VisualStyles.CheckBoxState CheckBoxState
        {
            get
            {
                return m_checkBoxState;
            }
            set
            {
                m_checkBoxState = value;
                FirePropertyChangedNotification("CheckBoxState");
            }
        }
        /// <summary>
        /// KeyData is an Int16 here while CalibratorRow.Key is a string, so any match between the
        /// two is done by the caller.
        /// </summary>
        public Int16 KeyData
        {
            get
            {
                return m_sKey;
            }
            set
            {
                m_sKey = value;
                FirePropertyChangedNotification("KeyData");
            }
        }
        public Int32 InletBasedRowID
        {
            get
            {
                return m_nInletBasedRowID;
            }
            set
            {
                m_nInletBasedRowID = value;
                FirePropertyChangedNotification("InletBasedRowID");
            }
        }
        public Int32 ChipBasedRowID
        {
            get
            {
                return m_nChipBasedRowID;
            }
            set
            {
                m_nChipBasedRowID = value;
                FirePropertyChangedNotification("ChipBasedRowID");
            }
        }

        #region INotifyPropertyChanged_Implementation

        private PropertyChangedEventHandler m_propertyChangedHandler;

        /// <summary>
        /// Attaches an event to this instance that fires when PropertyChanged is notified
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribe and unsubscribe are serialized on this instance. Firing reads the delegate
            // without the lock.
            add { lock (this) m_propertyChangedHandler += value; }
            remove { lock (this) m_propertyChangedHandler -= value; }
        }
        //Does the firing when the data changes, firing to any associated followers
        private void FirePropertyChangedNotification(string propName)
        {
            // With no subscribers the delegate is null and nothing is raised.
            if (m_propertyChangedHandler != null)
            {
                m_propertyChangedHandler(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }
}
