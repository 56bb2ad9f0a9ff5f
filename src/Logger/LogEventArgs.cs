using System;

namespace Logger
{
	/// <summary>
	/// Handler signature for ProcessConfigurationEvent.
	/// </summary>
	public delegate void ProcessConfigurationHandler(object sender, 
	    								 ProcessConfigurationArgs args);

	// event implementation for parent process configuration
	public class ProcessConfigurationEvents
	{
		/// <summary>
		/// A static event: handlers stay attached for the whole AppDomain until they remove
		/// themselves.
		/// </summary>
		static public event ProcessConfigurationHandler ProcessConfigurationEvent;
	}

	/// <summary>
	/// Use this class to attach your already captured tag scope configuration
	/// to a ProcessConfigurationEvent.  Assign this class to the DataText variable
	/// then pass the class as an EventArgs argument for the ProcessConfiguration
	/// Event.  This will cause the captured configuration information to be 
	/// passed to all internal logging objects that are listening for the event.
	/// Objects that handle the logging system will capture this information and
	/// can write the information to the LogFile before the data is logged.  
	/// This configuration information is cleared after it is logged - which means
	/// all spawned threads will be cleared before their next loggin attempt.
	/// </summary>
	public class ProcessConfigurationArgs : EventArgs
	{
		public LogProcessConfiguration DataList;

		public ProcessConfigurationArgs(LogProcessConfiguration data)
		{
			this.DataList = data;
		}
		/// <summary>
		/// DataList is null here, so handlers must allow for an empty payload.
		/// </summary>
		public ProcessConfigurationArgs()
		{
			this.DataList = null;
		}
	}
}
