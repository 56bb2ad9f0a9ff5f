/*
 * Event data carrying one optional object of extra information. The parameterless form leaves it
 * null; after construction only derived classes can change it, through the protected field.
 */
using System;

namespace ModuleManagement
{
	/// <summary>
	/// Summary description for SelectionChangedEventArgs.
	/// </summary>

	public class SelectionChangedEventArgs : EventArgs
	{
		protected object m_oAdditionalInformation;
			
		//constructors
		public SelectionChangedEventArgs()
		{
			m_oAdditionalInformation = null;
		}

		public SelectionChangedEventArgs(object oAdditionInformation)
		{
			m_oAdditionalInformation = oAdditionInformation;
		}

		//properties
		public object AdditionalInformation
		{
			get {return m_oAdditionalInformation;}
		}
	}
}
