using System;
using System.ComponentModel;            // for interface 'IEditableObject'
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// This class defines the data that will in each row of the DataGrid that displays the list
    /// of rows of each Calibrator, aka StdSample, contained in a ChipRun
    /// </summary>
    public class CalibratorRow : IEditableObject, INotifyPropertyChanged
    {
#region Variables_And_Accessors

        /// <summary>
        /// Each value has an Old copy that BeginEdit fills and CancelEdit restores. Key, RowID,
        /// ChamberID and ShowCalibrator have no copy, so a cancel keeps whatever was set on them
        /// during the edit.
        /// </summary>
        private string m_szName, m_szOldName;
        private Int32 m_nIntensity, m_nOldIntensity;
        private double m_dCtValue, m_dOldCtValue;
        private double m_dConcentration, m_dOldConcentration;
        private string m_szUnit, m_szOldUnit;
        private Int32 m_nIncluded, m_nOldIncluded;
        private double m_dError, m_dOldError;

        private bool m_bEditing;
        private Int32 m_nRowID; // of the std sample as it exists in the std samples file
  
        private bool m_bShowCalibrator;

        /// <summary>
        /// Key is a bit that tells you where this row came from and generally is equivelnet to 'short'
        /// </summary>
        private string m_szKey;
        /// <summary>
        /// ChamberID used in the final result file to export a calibration
        /// </summary>
        private string m_szChamberID;

        /// <summary>
        /// Default constructor: Ensures the string Name is instantiated and is ready for dynamic operations
        /// </summary>
        public CalibratorRow()
        {
            // Only Name starts non-null. Unit, Key and ChamberID stay null until assigned.
            m_szName = string.Empty;
        }
        /// <summary>
        /// Defines the key that determines where the calibrator came from, either the 'clumps' file or the Camera
        /// </summary>
        public string Key { get { return m_szKey; } set { m_szKey = value; } }
        /// <summary>
        /// Name as it was created in the Reagent configuration page for this run
        /// </summary>
        public string Name 
        { 
            get 
            { 
                return m_szName; 
            } 
            set 
            {
                m_szName = value;
                // Every notifying setter raises PropertyChanged even when the new value equals the
                // old one, so a bound grid refreshes on each assignment.
                FirePropertyChangedNotification("Name");
            } 
        }
        /// <summary>
        /// The concentration unit that will be displayed to the user. 
        /// </summary>
        public string ConcentrationUnit
        {
            get
            {
                return m_szUnit;
            }
            set
            {
                m_szUnit = value;
                FirePropertyChangedNotification("ConcentrationUnit");
            }
        }
        /// <summary>
        /// Fluorescence measurement for this calibrator
        /// </summary>
        public Int32 Intensity
        {
            get
            {
                return m_nIntensity;
            }
            set
            {
                m_nIntensity = value;
                FirePropertyChangedNotification("Intensity");
            }
        }
        /// <summary>
        /// What is the difference between the calibrated concentration and actual concentration
        /// </summary>
        public double Error
        {
            get
            {
                return m_dError;
            }
            set
            {
                m_dError = value;
                FirePropertyChangedNotification("Error");
            }
        }
        /// <summary>
        ///  Calibrator concentration for this run
        /// </summary>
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
        /// <summary>
        /// Ct value for this calibrator
        /// </summary>
        public double CtValue
        {
            get
            {
                return m_dCtValue;
            }
            set
            {
                m_dCtValue = value;
                FirePropertyChangedNotification("CtValue");
            }
        }
        /// <summary>
        /// Value is 0 or 1 for not included or included in the calibration process
        /// </summary>
        public Int32 IncludedState
        {
            get
            {
                return m_nIncluded;
            }
            set
            {
                m_nIncluded = value;
                FirePropertyChangedNotification("IncludedState");
            }
        }
        /// <summary>
        /// an ID for this standard sample as listed in the standard configuration (clumps) file
        /// </summary>
        public Int32 RowID
        {
            get
            {
                return m_nRowID;
            }
            set
            {
                // RowID and ChamberID raise no PropertyChanged, so a bound grid is not told when
                // they change.
                m_nRowID = value;
            }
        }
        /// <summary>
        /// the chamber ID used in the final result file to export a calibration
        /// </summary>
        public string ChamberID
        {
            get
            {
                return m_szChamberID;
            }
            set
            {
                m_szChamberID = value;
            }
        }
        /// <summary>
        /// tells any selector associated with this data if you are allowed to select the row containing this row
        /// </summary>
        public bool ShowCalibrator
        {
            get
            {
                return m_bShowCalibrator;
            }
            set
            {
                m_bShowCalibrator = value;
                FirePropertyChangedNotification("ShowCalibrator");
            }
        }
#endregion Variables_And_Accessors

#region IEditableObject_Implementation

        /// <summary>
        /// Holds all the starting values of any items in the row (useful for CANCEL during 
        /// an EDIT operation)
        /// </summary>
        public void BeginEdit()
        {
            // The guard keeps the first snapshot when BeginEdit is called again before EndEdit or
            // CancelEdit. A second snapshot would hold already-edited values, and a cancel could
            // no longer return to the starting state.
            if (m_bEditing == false) // row wasn't already in the Editing state
            {
                // Copy all of the current data in that row to some other place just in case the Editing stuff gets CANCELLED
                m_szOldName = m_szName;
                m_nOldIntensity = m_nIntensity;
                m_dOldConcentration = m_dConcentration;
                m_dOldCtValue = m_dCtValue;
                m_szOldUnit = m_szUnit;
                m_dOldError = m_dError;
                m_nOldIncluded = m_nIncluded;
            }
        m_bEditing = true;
        }
        /// <summary>
        /// Restore the data that are now in the RowStateData instance to the oldstate backed up in the 'BeginEdit()' method
        /// </summary>
        public void CancelEdit()
        {
            // Without a prior BeginEdit the Old fields hold defaults or an earlier snapshot, so
            // nothing is restored.
            if (m_bEditing == true)
            {
                // Restore the last saved values
                m_szName = m_szOldName;
                m_nIntensity = m_nOldIntensity;
                m_dConcentration = m_dOldConcentration;
                m_dCtValue = m_dOldCtValue;
                m_szUnit = m_szOldUnit;
                m_dError = m_dOldError;
                m_nIncluded = m_nOldIncluded;
            }
            m_bEditing = false;
        }
        /// <summary>
        /// Clears the editing RowStateData BEGINEDIT-took-a-snapshot-of-the-state-of-this-row flag
        /// </summary>
        public void EndEdit()
        {
            // The edited values stay. Clearing the flag only lets the next BeginEdit take a fresh
            // snapshot.
            m_bEditing = false;
        }
#endregion IEditableObject_Implementation

#region INotifyPropertyChanged_Implementation

        private PropertyChangedEventHandler m_propertyChangedHandler;

        /// <summary>
        /// Attaches an event to this instance that fires when PropertyChanged is notified
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribe and unsubscribe are serialized on this instance. Firing reads the delegate
            // without taking the lock.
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
