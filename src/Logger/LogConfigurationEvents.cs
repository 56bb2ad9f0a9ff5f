using System;

namespace Logger
{
	/// <summary>
	/// Handler signature for ProcessConfigurationTagEvent.
	/// </summary>
	public delegate void ProcessConfigurationTagHandler(object sender, 
	    								 ProcessConfigurationTagArgs args);

	// Event implementation for per Class/Module/Method/Tag Scoped Log Items
	public class ProcessConfigurationTagEvents
	{
		/// <summary>
		/// A static event shared by the whole AppDomain, like ProcessConfigurationEvent.
		/// </summary>
		static public event ProcessConfigurationTagHandler ProcessConfigurationTagEvent;
	}

	/// <summary>
	/// Use this class to attach your already captured tag scope configuration
	/// to a ProcessConfigurationTagEvent.  Assign this class to the DataText variable
	/// then pass the class as an EventArgs argument for the ProcessConfigurationTag
	/// Event.  This will cause the captured configuration information to be 
	/// passed to all internal logging objects that are listening for the event.
	/// Objects that handle the logging system will capture this information and
	/// can write the information to the LogFile before the data is logged.  
	/// This configuration information is cleared after it is logged - which means
	/// all spawned threads will be cleared before their next loggin attempt.
	/// </summary>
	public class ProcessConfigurationTagArgs : EventArgs
	{
		public LogTaggedConfiguration TagData;

		public ProcessConfigurationTagArgs(LogTaggedConfiguration data)
		{
			this.TagData = data;
		}
		/// <summary>
		/// TagData is null here, so handlers must check it before use.
		/// </summary>
		public ProcessConfigurationTagArgs()
		{
			this.TagData = null;
		}
	}
}
