/*
 * Event arguments with one optional object for handlers; it is null without an argument and
 * read-only after construction.
 */
using System;

namespace ModuleManagement
{
	public class UpdateDataViaControllerEventArgs : EventArgs
	{
		/// <summary>
		/// Protected, so derived classes can change it.
		/// </summary>
		protected object m_oAdditionalInformation;
		public UpdateDataViaControllerEventArgs()
		{
			m_oAdditionalInformation = null;
		}
        public UpdateDataViaControllerEventArgs(object oAdditionInformation)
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
