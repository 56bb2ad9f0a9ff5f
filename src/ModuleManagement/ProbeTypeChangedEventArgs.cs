/*
 * Event data carrying a probe type string that can be changed after construction; the
 * parameterless constructor sets it to an empty string rather than null.
 */
using System;

namespace ModuleManagement
{
    public class ProbeTypeChangedEventArgs : EventArgs
    {
        private string m_szProbeType;

        public ProbeTypeChangedEventArgs()
        {
            this.m_szProbeType = "";
        }

        public ProbeTypeChangedEventArgs(string szProbeType)
        {
            this.m_szProbeType = szProbeType;
        }

        public string ProbeType
        {
            get { return this.m_szProbeType; }
            set { this.m_szProbeType = value; }
        }
    }
}
