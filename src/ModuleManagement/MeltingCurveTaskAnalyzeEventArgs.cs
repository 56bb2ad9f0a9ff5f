/*
 * Event arguments that carry melting curve analysis settings to handlers: a confidence threshold,
 * a peak sensitivity, a baseline method index and a flag that forces auto detection. Every value
 * can be changed through its property after construction.
 */
using System;
using System.Windows.Forms;

namespace ModuleManagement
{
	public class MeltingCurveTaskAnalyzeEventArgs : EventArgs
	{
		private double m_dConfidenceThreshold;
		private int m_nPeakSensitivity;
		private int m_nbaselineMethodIndex;
		private bool m_bForceAutoDetection;

		/// <summary>
		/// Defaults: confidence threshold 99.0, peak sensitivity 7, baseline method index 0 and no
		/// forced auto detection.
		/// </summary>
		public MeltingCurveTaskAnalyzeEventArgs()
		{
			m_dConfidenceThreshold = 99.0;
			m_nPeakSensitivity = 7;
			m_nbaselineMethodIndex = 0;
			m_bForceAutoDetection = false;
		}
		/// <summary>
		/// Stores every argument as given, with no range checks.
		/// </summary>
		public MeltingCurveTaskAnalyzeEventArgs( double dConfidenceThreshold, int nPeakSensitivity, int nbaselineMethodIndex, bool bForceAutoDetection )
		{
			m_dConfidenceThreshold = dConfidenceThreshold;
			m_nPeakSensitivity = nPeakSensitivity;
			m_nbaselineMethodIndex = nbaselineMethodIndex;
			m_bForceAutoDetection = bForceAutoDetection;
		}

		public double ConfidenceThreshold
		{
			get
			{ 
				return m_dConfidenceThreshold;
			}
			set 
			{ 
				m_dConfidenceThreshold = value;
			}
		}
		public int PeakSensitivity
		{
			get { return m_nPeakSensitivity; }
			set { m_nPeakSensitivity = value; }
		}
		/// <summary>
		/// Exposes the stored integer index, not a method name.
		/// </summary>
		public int BaselineMethod
		{
			get { return m_nbaselineMethodIndex; }
			set { m_nbaselineMethodIndex = value; }
		}
		public bool ForceAutoDetection
		{
			get { return m_bForceAutoDetection; }
			set { m_bForceAutoDetection = value; }
		}
	}
}
