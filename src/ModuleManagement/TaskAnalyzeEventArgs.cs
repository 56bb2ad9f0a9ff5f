/*
 * Event data for an analysis request: a command code, a baseline method code, a quality threshold,
 * an optional array of Ct thresholds, an optional DataSet and a manual-threshold flag. Each
 * constructor sets every field, leaving the ones it does not take as null, zero or false. Every
 * value can also be changed afterwards through its property.
 */
using System;

namespace ModuleManagement
{
    public class TaskAnalyzeEventArgs : EventArgs
    {
        private int m_nCommand;
        private int m_nBaselineMethod;
        private double[] m_dCtThreshold;
        private double m_dQualityThreshold;
        private System.Data.DataSet m_DataSet;
        private bool m_InitManualThreshold;

        public TaskAnalyzeEventArgs()
        {
            this.m_nCommand = 0;
            this.m_nBaselineMethod = 0;
            this.m_dCtThreshold = null;
            this.m_dQualityThreshold = 0;
            this.m_DataSet = null;
            this.m_InitManualThreshold = false;
        }

        /// <summary>
        /// Leaves CtThreshold and DataSet null, so handlers must check both before using them.
        /// </summary>
        public TaskAnalyzeEventArgs(int nCommand, int nBaselineMethod, double dQualityThreshold)
        {
            this.m_nCommand = nCommand;
            this.m_nBaselineMethod = nBaselineMethod;
            this.m_dCtThreshold = null;
            this.m_dQualityThreshold = dQualityThreshold;
            this.m_DataSet = null;
            this.m_InitManualThreshold = false;
        }

        /// <summary>
        /// Keeps the caller's array reference rather than a copy, so later changes to that array
        /// show through CtThreshold.
        /// </summary>
        public TaskAnalyzeEventArgs(int nCommand, int nBaselineMethod, double dQualityThreshold, double[] dCtThreshold)
        {
            this.m_nCommand = nCommand;
            this.m_nBaselineMethod = nBaselineMethod;
            this.m_dCtThreshold = dCtThreshold;
            this.m_dQualityThreshold = dQualityThreshold;
            this.m_DataSet = null;
            this.m_InitManualThreshold = false;
        }

        /// <summary>
        /// The only constructor that sets DataSet and InitManualThreshold; CtThreshold stays null
        /// here.
        /// </summary>
        public TaskAnalyzeEventArgs(int nCommand, int nBaselineMethod, double dQualityThreshold, System.Data.DataSet dataSet, bool InitManualThreshold)
        {
            this.m_nCommand = nCommand;
            this.m_nBaselineMethod = nBaselineMethod;
            this.m_dCtThreshold = null;
            this.m_dQualityThreshold = dQualityThreshold;
            this.m_DataSet = dataSet;
            this.m_InitManualThreshold = InitManualThreshold;
        }

        public double[] CtThreshold
        {
            get { return m_dCtThreshold; }
            set { this.m_dCtThreshold = value; }
        }

        public double QualityThreshold
        {
            get { return this.m_dQualityThreshold; }
            set { this.m_dQualityThreshold = value; }
        }

        public System.Data.DataSet DataSet
        {
            get { return this.m_DataSet; }
            set { this.m_DataSet = value; }
        }

        public int Command
        {
            get { return this.m_nCommand; }
            set { this.m_nCommand = value; }
        }

        public int BaselineMethod
        {
            get { return this.m_nBaselineMethod; }
            set { this.m_nBaselineMethod = value; }
        }

        public bool InitManualThreshold
        {
            get { return this.m_InitManualThreshold; }
            set { this.m_InitManualThreshold = value; }
        }
    }
}
