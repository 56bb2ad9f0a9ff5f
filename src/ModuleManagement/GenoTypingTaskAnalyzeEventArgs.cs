/*
 * Event arguments that carry genotyping analysis settings to handlers: a command number, a
 * confidence threshold, a cycle index, a normalization method name and an assay database option.
 * Every value can be read and replaced through its property after construction.
 */
using System;

using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;

namespace ModuleManagement
{
	public class GenoTypingTaskAnalyzeEventArgs : EventArgs
	{
		private int m_nCommand;
		private double m_dConfidenceThreshold;
		private int m_nCycleIndexForAnalysis;
		private string m_szNormalizationMethod;
		private AssayDatabaseOptions m_assayDatabaseOption;
		/// <summary>
		/// NormalizationMethod is not set here, so it stays null. Confidence threshold starts at
		/// 99.0, cycle index at -1, command at 0 and assay database option at None.
		/// </summary>
		public GenoTypingTaskAnalyzeEventArgs()
		{
			m_nCommand = 0;
			m_dConfidenceThreshold = 99.0;
			m_nCycleIndexForAnalysis = -1;
			m_assayDatabaseOption = AssayDatabaseOptions.None;
		}
		/// <summary>
		/// Stores every argument as given, with no range or null checks.
		/// </summary>
		public GenoTypingTaskAnalyzeEventArgs( int nCommand, double dConfidenceThreshold, int nCycleIndexForAnalysis, string szNormalizationMethod, AssayDatabaseOptions assayDatabaseOption )
		{
			m_nCommand = nCommand;
			m_dConfidenceThreshold = dConfidenceThreshold;
			m_nCycleIndexForAnalysis = nCycleIndexForAnalysis;
			m_szNormalizationMethod = szNormalizationMethod;
			m_assayDatabaseOption = assayDatabaseOption;
		}
		public int Command
		{
			get
			{
				return m_nCommand;
			}
			set
			{
				m_nCommand = value;
			}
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
		public int CycleIndexForAnalysis
		{
			get
			{
				return m_nCycleIndexForAnalysis;
			}
			set
			{
				m_nCycleIndexForAnalysis = value;
			}
		}
		public string NormalizationMethod
		{
			get
			{
				return m_szNormalizationMethod;
			} 
			set
			{
				m_szNormalizationMethod = value;
			}
		}
		public AssayDatabaseOptions AssayDatabaseOption
		{
			get
			{
				return m_assayDatabaseOption;
			}
			set
			{
				m_assayDatabaseOption = value;
			}
		}
	}
}
