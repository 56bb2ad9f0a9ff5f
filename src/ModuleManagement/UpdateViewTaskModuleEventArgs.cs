using System;

namespace ModuleManagement
{
    /// <summary>
    /// Generic class to inform the Main Application's control client
    /// that an event that it has subscribed to has occurred 
    /// </summary>
    public class UpdateViewTaskModuleEventArgs : EventArgs
    {
        // Additional information sent with the event
        // to be casted via c#'s "as" operator if necessary
        // within/by the handler
        protected object m_oAdditionalInformation;

        /// <summary>
        /// With this constructor AdditionalInformation is null, and handlers using "as" will get
        /// null for any target type.
        /// </summary>
        public UpdateViewTaskModuleEventArgs()
        {
            m_oAdditionalInformation = null;
        }

        public UpdateViewTaskModuleEventArgs(object oAdditionalInformation)
        {
            m_oAdditionalInformation = oAdditionalInformation;
        }

        /// <summary>
        /// There is no setter, so the payload is fixed for the lifetime of the event object.
        /// </summary>
        public object AdditionalInformation
        {
            get
            {
                return m_oAdditionalInformation;
            }
        }
      }
}
