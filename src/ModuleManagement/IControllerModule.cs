using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace ModuleManagement
{
    using Interfaces;
	/// <summary>
	/// This interface will be used by the ControllerModule, and should 
	/// be used by the Frame to plug in additional modules.
	/// </summary>
	public interface IControllerModule
	{
        /// <summary>
        /// SelectionChangedBroadcast Event for using publish and subscribe pattern to re-publish 
        /// selection event from ObservableCollection because the controller was not able to get the name 
        /// for collection by sender.
        /// </summary>
        event SelectionChangedBroadcastEvent SelectionChangedBroadcast;

		/// <summary>
		/// This function will propagate the SelectionChangedEvent message to
		/// any and all View modules.
		/// </summary>
		void OnSelectionChangedEvent(object sender, SelectionChangedEventArgs ea);

		/// <summary>
		/// This function will propagate the genericMessage event to any and all
		/// View modules.
		/// </summary>
		void OnGenericMessageEvent(object sender, GenericMessageEventArgs ea);

        /// <summary>
        /// Closes the currently open file; the interface does not say whether an unsaved file is
        /// saved first.
        /// </summary>
        void CloseFile();

        void OnUpdateDataEvent(object sender, UpdateDataViaControllerEventArgs ea);

        void OnUpdateViewTaskModuleEvent(object sender, UpdateViewTaskModuleEventArgs ea);

        event UpdateViewTaskModuleEvent UpdateModules;

		// Frame will provide plugins to allow additional modules to be 
		// attached.  For Engine

		bool AddEngineInterface(IEngineModule engineModule);

        bool AddApplicationInterface(IApplicationModule applicationModule);

		bool AddProgressBarInCorner(BackgroundWorker backgroundWorkerProgressInCorner);

		bool AddProgressBarWorker( BackgroundWorker backgroundWorkerProgress );

		bool AddProgressDialog( System.Windows.Forms.Form form );

        bool AddConsole(IConsole console);

        void RemoveSelectionChangedBroadcastEventHandlers();
        /// <summary>
        /// Registers a handler under a selection name, since the sender alone does not identify
        /// which collection raised the event.
        /// </summary>
        void AddSelectionChangedBroadcast(string szSelectionName, SelectionChangedBroadcastEvent scbe);

        /// <summary>
        /// Returns a Hashtable of selection providers for the given view module.
        /// </summary>
        Hashtable GetSelectionProvider(IViewModule viewModule);

        string GetSelectionProviderName(IViewModule viewModule);

	}

}
