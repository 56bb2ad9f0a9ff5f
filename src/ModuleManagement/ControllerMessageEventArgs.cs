/*
 * Bundles one controller message into a mutable event-data object: a message type from the nested
 * enum, an integer value, a custom type string, a selection provider name, an extra object, and
 * references to a view module and a task module. Every field has a public getter and setter. A
 * sender creates the object, fills in only what its message type needs, and passes it to handlers.
 */
using System;

namespace ModuleManagement
{
    public class ControllerMessageEventArgs : EventArgs
    {
        protected object m_oAdditionalInformation;
        protected string m_szCustomMessageType;
        protected string m_szSelectionProvider;
        protected IViewModule m_iViewModule;
        protected ITaskModule m_iTaskModule;
        protected eMessageType m_eMessageType;
        protected int m_iMessageValue;

        /// <summary>
        /// The object starts as a Noop message with no modules and no extra information. The two
        /// string fields stay null and iValue stays 0, because they are not assigned here.
        /// </summary>
        public ControllerMessageEventArgs()
        {
            m_oAdditionalInformation = null;
            m_eMessageType = eMessageType.Noop;
            m_iViewModule = null;
            m_iTaskModule = null;
        }

        public object AdditionalInformation
        {
            get { return m_oAdditionalInformation; }
            set { m_oAdditionalInformation = value; }
        }

        public eMessageType MessageType
        {
            get { return m_eMessageType; }
            set { m_eMessageType = value; }
        }

        public IViewModule ViewModule
        {
            get { return m_iViewModule; }
            set { m_iViewModule = value; }
        }

        public ITaskModule TaskModule
        {
            get { return m_iTaskModule; }
            set { m_iTaskModule = value; }
        }

        public string CustomMessageType
        {
            get { return m_szCustomMessageType; }
            set { m_szCustomMessageType = value; }
        }

        public string SelectionProvider
        {
            get { return m_szSelectionProvider; }
            set { m_szSelectionProvider = value; }
        }

        public int iValue
        {
            get { return m_iMessageValue; }
            set { m_iMessageValue = value; }
        }

        // Message Type
        public enum eMessageType
        {
            /// <summary>
            /// Noop is 0, the same value an unassigned enum field of this type would hold.
            /// </summary>
            Noop = 0,
            Custom = 1,
            Refresh = 2,
            CallChange = 3,
        }
    }
}
