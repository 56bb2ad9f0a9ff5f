/*
 * Holds a free-text message and an arbitrary extra object for a controller task. Unlike the other
 * argument types here, it does not derive from EventArgs.
 */
using System;

namespace ModuleManagement
{
    public class ControllerTaskArgs
    {
        protected object m_oAdditionalInformation;
        protected String m_szMessage;

        public object AdditionalInformation
        {
            get { return m_oAdditionalInformation; }
            set { m_oAdditionalInformation = value; }
        }

        public String Message
        {
            get { return m_szMessage; }
            set { m_szMessage = value; }
        }
    }
}
