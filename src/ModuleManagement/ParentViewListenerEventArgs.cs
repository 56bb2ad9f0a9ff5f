/*
 * Event data that carries one optional object of any type; the parameterless constructor leaves it
 * null, and it cannot be changed after construction.
 */
using System;

namespace ModuleManagement
{
    public class ParentViewListenerEventArgs : EventArgs
    {
        protected object m_oAdditionalInformation;

        public ParentViewListenerEventArgs()
        {
            m_oAdditionalInformation = null;
        }

        public ParentViewListenerEventArgs(object oAdditionInformation)
        {
            m_oAdditionalInformation = oAdditionInformation;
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
