/*
 * Declares delegate signatures for menu, user-call, selection, generic-message,
 * controller-message, audit and view-change notifications, each taking a sender and a matching
 * argument object.
 */
using System;

namespace ModuleManagement
{
    //These two are the public definitions for application implement.
    public delegate void AppMenuItemClickedEvent(object sender, AppMenuItemClickedEventArgs ea);
    public delegate void AppMenuItemUpdateEvent(object sender, AppMenuItemUpdateEventArgs ea);

    //This is the public definition to the external applications.
    public delegate void ChangeUserCallEvent(object sender, UserCallEventArgs ea);

    public delegate void ChangeSelectionEvent(object sender, SelectionEventArgs ea);

    public delegate void BroadcaseSelectionEvent(object sender, SelectionEventArgs ea);

    public delegate void GenericMessagePropagateEvent(object sender, GenericMessageEventArgs ea);

    /// <summary>
    /// Has no parameters and returns a bool; it is the only delegate in this file that returns a
    /// value instead of taking event arguments.
    /// </summary>
    public delegate bool CancellationPendingDelegate();

    public delegate void ControllerMessageEvent(object sender, ControllerMessageEventArgs ea);

    public delegate void AuditAppViewStructureEvent(object sender, EventArgs args);

    public delegate void ChangingViewViaControllerEvent(object sender, ChangingViewViaControllerEventArgs e);
}
