/*
 * Declares the delegate types that module-management events are built on. Every one except
 * ReportProgressDelegate takes a sender object first and an argument object second. The interfaces
 * in the module-management namespaces use these delegates both for their events and for the
 * handler methods that match them.
 */
using System;
using Pelmemex.VelnoRia.Common;
using System.Collections.Generic;

namespace ModuleManagement 
{
	/// <summary>
	/// EventHandler for ModuleManagement
	/// </summary>
	public delegate void ViewChanging(Object sender, EventArgs ea);
    public delegate void UpdateDataValueByKey( Object sender, GenericMessageEventArgs ea );
    public delegate void UserCallChangedEvent( Object sender, UserCallEventArgs ea );
    /// <summary>
    /// The second parameter is a plain list of toolbars rather than an EventArgs type.
    /// IUpdateContextMenu.UpdateContextMenuForViewModules has exactly this signature, so it can be
    /// attached as a handler.
    /// </summary>
    public delegate void OnUpdateContextMenuForViewModules( Object sender, List<ModuleManagement.Toolbar.VelnoRiaToolbar> e );

	public delegate void SelectionChangedEvent( Object sender, SelectionChangedEventArgs ea );
	public delegate void SelectionChangedReflect( Object sender, SelectionEventArgs ea );
	public delegate void ParameterChangedEvent( Object sender, EventArg<Parameter> ea );
	public delegate void ObjectQueryEvent( Object sender, EventArgs ea );
	public delegate void SelectionChangedBroadcastEvent( Object sender, SelectionChangedBroadcastEventArgs ea );
	public delegate void NewFileEvent( Object sender, EventArgs ea );
	public delegate void OpenFileEvent(Object sender, EventArg<String> ea);
    public delegate void OnVelnoRiaReportProgress(object sender, VelnoRiaProgressEventArgs e);
    public delegate void OnVelnoRiaReportProgressCancelled(object sender, VelnoRiaProgressCancelledEventArgs e);
    public delegate void ParentViewUpdateChildView(object sender, ParentViewListenerEventArgs e);
    public delegate void ProbeTypeChangedEvent(object sender, ProbeTypeChangedEventArgs e);
    /// <summary>
    /// Carries a percentage and a message with no sender. IEngineModule exposes it as
    /// ReportProgressEvent, alongside its sender-based OnVelnoRiaReportProgress events.
    /// </summary>
    public delegate void ReportProgressDelegate(int progressPercentage, string progressMessage);
    public delegate void UpdateDataViaControllerEvent(object sender, UpdateDataViaControllerEventArgs ea);
    public delegate void UpdateViewTaskModuleEvent(object sender, UpdateViewTaskModuleEventArgs ea);
}
