/*
 * Event data with one optional object of any type, null from the parameterless constructor and
 * read-only afterwards.
 */
using System;

namespace ModuleManagement
{
    public class VelnoRiaProgressCancelledEventArgs : EventArgs
    {
        protected object m_oAdditionalInformation;

        public VelnoRiaProgressCancelledEventArgs()
        {
            m_oAdditionalInformation = null;
        }

        public VelnoRiaProgressCancelledEventArgs(object oAdditionalInformation)
        {
            m_oAdditionalInformation = oAdditionalInformation;
        }

        public object AdditionalInformation
        {
            get
            {
                return m_oAdditionalInformation;
            }
        }
    }
}
