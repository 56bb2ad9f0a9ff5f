using System;
using Pelmemex.VelnoRia.Common;

namespace ModuleManagement
{
    /// <summary>
    /// Generic class to inform the Main Application's control client
    /// that an event that it has subscribed to has occurred 
    /// </summary>
    public class SelectionChangedBroadcastEventArgs : EventArgs
    {
        // Additional information sent with the event
        // to be casted via c#'s "as" operator if necessary
        // within/by the handler
        protected object m_oAdditionalInformation;

        /// <summary>
        /// With this constructor AdditionalInformation is null, so handlers must check it before
        /// casting.
        /// </summary>
        public SelectionChangedBroadcastEventArgs()
        {
            m_oAdditionalInformation = null;
        }
        
        public SelectionChangedBroadcastEventArgs(object oAdditionInformation)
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
