/*
 * Event data carrying a progress percentage and a progress text, both read-only after
 * construction.
 */
using System;

namespace ModuleManagement
{
    public class VelnoRiaProgressEventArgs : EventArgs
    {
        protected int m_nProgressPercentage;
        protected String m_szProgressText;

        public VelnoRiaProgressEventArgs()
        {
            // With no arguments the event reports 100 percent and empty text, which reads as
            // finished.
            m_nProgressPercentage = 100;
            m_szProgressText = String.Empty;
        }

        /// <summary>
        /// There is no range check, so a percentage below 0 or above 100 passes through unchanged.
        /// </summary>
        public VelnoRiaProgressEventArgs(int nProgressPercentage, String szProgressText)
        {
            m_nProgressPercentage = nProgressPercentage;
            m_szProgressText = szProgressText;
        }

        public int ProgressPercentage
        {
            get
            {
                return m_nProgressPercentage;
            }
        }

        public String ProgressText
        {
            get
            {
                return m_szProgressText;
            }
        }
    }
}
