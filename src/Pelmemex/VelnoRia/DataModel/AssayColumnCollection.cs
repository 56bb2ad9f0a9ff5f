/*
 * Describes an assay column (name, column ID, calibrator count and curve style) that raises
 * PropertyChanged on each property set and supports the begin, cancel and end edit steps that
 * data-bound grids call; AssayColumnCollection is a BindingList of these columns.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
	public class AssayColumn : IEditableObject, INotifyPropertyChanged
	{
		private string m_szName;
		/// <summary>
		/// The m_szOld, m_nOld fields hold the values captured by BeginEdit so CancelEdit can
		/// restore them.
		/// </summary>
		private string m_szOldName;
		private string m_szColumnID;
		private string m_szOldColumnID;
		private int m_nCalibratorCount;
		private int m_nOldCalibratorCount;
		private string m_szCurveStyle;
		private string m_szOldCurveStyle;
		private bool m_bEditing;

		/// <summary>
		/// Not part of the edit snapshot, so CancelEdit leaves the calibrator rows as they are.
		/// </summary>
		private CalibrationRowCollection m_calibrators = new CalibrationRowCollection();

		public AssayColumn()
		{
			m_szName = string.Empty;
			m_szCurveStyle = string.Empty;
		}

		#region Properties

		public CalibrationRowCollection calibrators
		{
			get { return m_calibrators; }
			set { m_calibrators = value; }
		}

		public string Name
		{
			get { return m_szName; }
			set 
			{ 
				m_szName = value;
				FirePropertyChangedNotification( "Name" );
			}
		}

		public string ColumnID
		{
			get { return m_szColumnID; }
			set 
			{ 
				m_szColumnID = value;
				FirePropertyChangedNotification( "ColumnID" );
			}
		}

		public int CalibratorCount
		{
			get { return m_nCalibratorCount; }
			set 
			{ 
				m_nCalibratorCount = value;
				// The event names the property CalibratorCount, so bindings listening for
				// CalibratorCount get the update.
				FirePropertyChangedNotification( "CalibratorCount" );
			}
		}

		public string CurveStyle
		{
			get { return m_szCurveStyle; }
			set 
			{ 
				m_szCurveStyle = value;
				FirePropertyChangedNotification( "CurveStyle" );
			}
		}

		#endregion

		#region IEditableObject implementation

		public void BeginEdit()
		{
			// Values are captured only on the first call; a second BeginEdit before EndEdit or
			// CancelEdit keeps the original snapshot instead of overwriting it.
			if ( !m_bEditing )
			{
				m_szOldName = m_szName;
				m_szOldColumnID = m_szColumnID;
				m_nOldCalibratorCount = m_nCalibratorCount;
				m_szOldCurveStyle = m_szCurveStyle;
			}
			m_bEditing = true;
		}

		public void CancelEdit()
		{
			if ( m_bEditing )
			{
				// Restores the backing fields directly, so no PropertyChanged events are raised
				// for the rolled-back values.
				m_szName = m_szOldName;
				m_szColumnID = m_szOldColumnID;
				m_nCalibratorCount = m_nOldCalibratorCount;
				m_szCurveStyle = m_szOldCurveStyle;
			}
			m_bEditing = false;
		}

		public void EndEdit()
		{
			// Keeps the current values and only clears the flag, so a later BeginEdit takes a
			// fresh snapshot.
			m_bEditing = false;
		}

		#endregion


		#region INotifyPropertyChanged Implementation
		public event PropertyChangedEventHandler PropertyChanged;

		private void FirePropertyChangedNotification( string propName )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( propName ) );
			}
		}
		#endregion
	}

	public class AssayColumnCollection : BindingList<AssayColumn>
	{
		public AssayColumnCollection()
		{
			;
		}
		public AssayColumnCollection(List<AssayColumn> assayColumns)
			: base(assayColumns)
		{
			;
		}
	}
}
