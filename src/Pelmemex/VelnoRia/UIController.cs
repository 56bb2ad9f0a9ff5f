/*
 * Coordinates selection, user calls, undo and redo, and view navigation between view modules, an
 * engine and a console tree. Selections are kept as KeyData tables. Views without a selection
 * provider name share one core table, and each named provider has its own table, with the provider
 * names held in a parallel list that lookups consult before the tables. A user call is applied
 * through the engine for each selected key, and can be recorded as a change list that is pushed
 * with the current view state, so undo and redo can navigate back, replay or reverse the changes
 * and restore the selection. Handlers are kept in one EventHandlerList under string keys, and
 * InitModule and UninitModule attach the controller to the EventHub and detach it. The engine and
 * console must be supplied through AddEngineInterface and AddConsole before user calls or
 * navigation are used, because SetUserCall and GetCurrentViewState read them without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

/* 
******************************************************************************
*    File Name:  UIController.cs
*    DESCRIPTION:   A basic simple framework
*****************************************************************************
*/

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// UIController
    /// </summary>
    public class UIController : ModuleManagement.IControllerModule, 
        ModuleManagement.Interfaces.IStoreKeyHashtable, ModuleManagement.Interfaces.IUndoRedoCall,
        ModuleManagement.INavigationMomentoNavigate, 
        ModuleManagement.IFrameworkInit
    {
        /// <summary>
        /// EventHandlerList
        /// </summary>
        protected EventHandlerList m_eventHandlerList = new EventHandlerList();

        /// <summary>
        /// m_szSelectionProviders
        /// </summary>
        protected List<string> m_szSelectionProviders = new List<string>();

        /// <summary>
        /// Engine object
        /// </summary>
        protected ModuleManagement.IEngineModule m_Engine = null;

        /// <summary>
        /// Console object
        /// </summary>
        protected ModuleManagement.IConsole m_Console = null;

        /// <summary>
        /// Core key hashtable.
        /// </summary>
        protected Hashtable m_keyHashtable = new Hashtable();

        /// <summary>
        /// m_hashListForCategoryKeys
        /// </summary>
        protected List<HashtableWithName> m_hashListForCategoryKeys = new List<HashtableWithName>();

        /// <summary>
        /// m_szEventName
        /// </summary>
        private string m_szEventName = string.Empty;

        /// <summary>
        /// m_undoMemento
        /// </summary>
        protected ModuleManagement.UndoMemento m_undoMemento = new ModuleManagement.UndoMemento();

        /// <summary>
        /// m_navigationMemento
        /// </summary>
        protected ModuleManagement.ViewNavigationMemento m_navigationMemento = new ModuleManagement.ViewNavigationMemento();

        /// <summary>
        /// BackgroundWorker
        /// </summary>
        protected BackgroundWorker m_BackgroundWorker = null;

        /// <summary>
        /// progressDialog
        /// </summary>
        protected Form m_ProgressDialog = null;


        /// <summary>
        /// Set either by the ApplicationModule setter or by AddApplicationInterface. Both simply
        /// replace the reference.
        /// </summary>
        private ModuleManagement.Interfaces.IApplicationModule m_ApplicationInterface = null;
        /// <summary>
        /// True only while NavigateTo is changing the console tree node. If ViewChanging runs
        /// during that change, it returns at once instead of pushing the view being left onto the
        /// back stack, so undo, redo and back/forward jumps leave the navigation history alone.
        /// </summary>
        protected bool m_bNavigationChanging = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public UIController()
        {
        }

        /// <summary>
        /// ApplicationModule
        /// </summary>
        public ModuleManagement.Interfaces.IApplicationModule ApplicationModule
        {
            get
            {
                return m_ApplicationInterface;
            }
            set
            {
                m_ApplicationInterface = value;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~UIController()
        {
        }


        /// <summary>
        /// Add an application interface to the object
        /// </summary>
        /// <param name="applicationModule"></param>
        /// <returns></returns>
        public bool AddApplicationInterface(ModuleManagement.Interfaces.IApplicationModule applicationModule)
        {
            // Always reports success; a null module is accepted and clears the stored reference.
            m_ApplicationInterface = applicationModule;
            return true;
        }

        /// <summary>
        /// Add the console to the object
        /// </summary>
        /// <param name="console"></param>
        /// <returns></returns>
        public virtual bool AddConsole(ModuleManagement.IConsole console)
        {
            // error for null.
            if (console == null)
            {
                // A null console is refused and any console set earlier stays in place.
                return false;
            }
            if (console != null)
            {
                // GetCurrentViewState and NavigateTo use the stored console, so recording and
                // restoring view states depend on this call.
                m_Console = console;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Change the engine object suppored by this module
        /// </summary>
        /// <param name="engineModule"></param>
        /// <returns></returns>
        public virtual bool AddEngineInterface(ModuleManagement.IEngineModule engineModule)
        {
            // error for null.
            if (engineModule == null)
            {
                // A null engine is refused and any engine set earlier stays in place.
                return false;
            }
            if (engineModule != null)
            {
                // The engine receives the data written by SetUserCall. When it also implements
                // IRecordUndoableEvents, it records the changes and later replays or reverses
                // them.
                m_Engine = engineModule;
                return true;
            }
            m_undoMemento = new ModuleManagement.UndoMemento();
            m_navigationMemento = new ModuleManagement.ViewNavigationMemento();
            return false;
        }
        
        /// <summary>
        /// AddProgressBarInCorner
        /// </summary>
        /// <param name="backgroundWorkerProgressInCorner"></param>
        /// <returns></returns>
        public virtual bool AddProgressBarInCorner(BackgroundWorker backgroundWorkerProgressInCorner)
        {
            // error for null.
            if (backgroundWorkerProgressInCorner == null)
            {
                // Only the null check happens here: a non-null worker gets true, and no field is
                // set from it.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add a back ground worker for the module
        /// </summary>
        /// <param name="backgroundWorkerProgress"></param>
        /// <returns></returns>
        public virtual bool AddProgressBarWorker(BackgroundWorker backgroundWorkerProgress)
        {
            // error for null.
            if (backgroundWorkerProgress == null)
            {
                return false;
            }

            // Kept for the module; a null worker returns false and any earlier worker stays.
            m_BackgroundWorker = backgroundWorkerProgress;
            return true;
        }

        public virtual bool AddProgressDialog(Form form)
        {
            // The form is stored as given, null included, and true is always returned.
            m_ProgressDialog = form;
            return true;
        }

        /// <summary>
        /// OnGenericMessageEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        public virtual void OnGenericMessageEvent(object sender, ModuleManagement.GenericMessageEventArgs ea)
        {
            // Handlers for this path are stored under the string key "GenericMessage" in
            // m_eventHandlerList. With none registered, the call does nothing.
            Delegate eventDelegate = m_eventHandlerList["GenericMessage"];
            if (eventDelegate == null)
            {
                return;
            }
            // Each delegate in the invocation list is invoked on its own with the same sender and
            // arguments, in the order the handlers were added.
            Delegate[] handlers = eventDelegate.GetInvocationList();
            if (handlers == null || handlers.Length == 0)
            {
                return;
            }
            foreach (Delegate del in handlers)
            {
                string name = ModuleManagement.ModuleUtility.ModuleGUID(sender);
                string nametwo = ModuleManagement.ModuleUtility.ModuleGUID(del.Target);
                ModuleManagement.GenericMessagePropagateEvent scb1 = del as ModuleManagement.GenericMessagePropagateEvent;
                if (del != null)
                {
                    scb1(sender, ea);
                }
            }
        }

        /// <summary>
        /// BroadcastSelectionChangedEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="szSelectionProvider"></param>
        /// <param name="lKeys"></param>
        [Obsolete]
        protected virtual void BroadcastSelectionChangedEvent(object sender, string szSelectionProvider, List<ModuleManagement.KeyData> lKeys)
        {
            int index = 0;
            if (!string.IsNullOrEmpty(szSelectionProvider))
            {
                index = m_szSelectionProviders.IndexOf(szSelectionProvider);
            }
            // With an empty provider name index stays 0, so the first registered provider is used.
            // An unknown name, or no provider at all, leaves nothing to broadcast to.
            if (index < 0 || index >= m_szSelectionProviders.Count)
            {
                return;
            }
            // Handlers for a provider are stored under the provider's own name as the key, which
            // is how AddSelectionChangedBroadcast registers them.
            Delegate eventHandlers = m_eventHandlerList[m_szSelectionProviders[index]];
            if (eventHandlers == null)
            {
                return;
            }
            // A new SelectionChangedBroadcastEventArgs is built from lKeys for each handler in
            // turn.
            Delegate[] eventhandlers = eventHandlers.GetInvocationList();
            if (eventhandlers == null || eventhandlers.Length == 0)
            {
                return;
            }
            foreach (Delegate del in eventhandlers)
            {
                string name = ModuleManagement.ModuleUtility.ModuleGUID(sender);
                string nametwo = ModuleManagement.ModuleUtility.ModuleGUID(del.Target);
                ModuleManagement.SelectionChangedBroadcastEvent scb1 = del as ModuleManagement.SelectionChangedBroadcastEvent;
                if (del != null)
                {
                    scb1(sender, new ModuleManagement.SelectionChangedBroadcastEventArgs(lKeys));
                }
            }
        }

        /// <summary>
        /// FindTable
        /// </summary>
        /// <param name="szSelectionProvider"></param>
        /// <returns></returns>
        private Hashtable FindTable(string szSelectionProvider)
        {
            // null return m_keyHashtable
            if (string.IsNullOrEmpty(szSelectionProvider))
            {
                // A null or empty provider name maps to the core table shared by every view
                // without a provider.
                return m_keyHashtable;
            }

            // The name must first be registered in m_szSelectionProviders, and the table is then
            // found by matching HashtableWithName.Name. Example: after
            // AddSelectionChangedBroadcast("Map", h), FindTable("Map") returns that entry's table,
            // while a name never registered, such as "Grid", gives null.
            int index = m_szSelectionProviders.IndexOf(szSelectionProvider);
            if (index >= 0)
            {
                string szCategory = m_szSelectionProviders[index];
                if (string.IsNullOrEmpty(szCategory))
                {
                    return null;
                }
                foreach (HashtableWithName hashtable in m_hashListForCategoryKeys)
                {
                    if (hashtable.Name == szCategory)
                    {
                        return hashtable.Table;
                    }
                }
            }
            // Error category not in table return null for an error
            return null;
        }

        /// <summary>
        /// CreateTable
        /// </summary>
        /// <param name="szSelectionProvider"></param>
        /// <returns></returns>
        private Hashtable CreateTable(string szSelectionProvider)
        {
            // No table is created for an empty name, because an empty name already stands for the
            // core table.
            if (string.IsNullOrEmpty(szSelectionProvider))
            {
                return null;
            }

            HashtableWithName hw = new HashtableWithName(szSelectionProvider);
            // The name and the table are appended together so the provider list and the category
            // table list stay in step, since FindTable needs the name in both.
            m_szSelectionProviders.Add(szSelectionProvider);
            m_hashListForCategoryKeys.Add(hw);
            return hw.Table;
        }

        /// <summary>
        /// UpdateSelectionTable
        /// </summary>
        /// <param name="lKeys"></param>
        /// <param name="szSelectionProvider"></param>
        protected virtual void UpdateSelectionTable(List<ModuleManagement.KeyData> lKeys, string szSelectionProvider)
        {
            // FindTable returns null for an unknown name, and this method then registers a new
            // table for it, so every non-empty provider ends up with a table after its first
            // update.
            Hashtable tList = FindTable(szSelectionProvider);
            if (tList == null && !string.IsNullOrEmpty(szSelectionProvider))
            {
                tList = CreateTable(szSelectionProvider);
            }
            if (tList != null)
            {
                // The selection is replaced, not merged: the old contents are cleared first, and a
                // null key list leaves the table empty.
                tList.Clear();
                if (lKeys != null)
                {
                    foreach (ModuleManagement.KeyData kd in lKeys)
                    {
                        // Each KeyData is stored as the value under its Key. Hashtable.Add throws
                        // ArgumentException when two items share a Key, so lKeys must hold
                        // distinct keys.
                        tList.Add(kd.Key, kd);
                    }
                }
            }
        }

        /// <summary>
        /// OnSelectionChangedEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        [Obsolete]
        public virtual void OnSelectionChangedEvent(object sender, ModuleManagement.SelectionChangedEventArgs ea)
        {
            // Without event args there is nothing to store or broadcast.
            if (ea == null)
            {
                return;
            }

            // Only a List of KeyData in AdditionalInformation counts as a selection. Anything else
            // gives null, which empties the provider's table in UpdateSelectionTable.
            List<ModuleManagement.KeyData> lKeys = ea.AdditionalInformation as List<ModuleManagement.KeyData>;
            string szSelectionProvider = string.Empty;
            // A sender that is not a view module is treated as having no provider, so its
            // selection goes to the core table.
            ModuleManagement.IViewModule viewModule = sender as ModuleManagement.IViewModule;
            if (viewModule != null)
            {
                szSelectionProvider = viewModule.SelectionProvider;
            }
            // The stored table is updated before the broadcast, so handlers that read the table
            // see the new selection.
            UpdateSelectionTable(lKeys, szSelectionProvider);

            BroadcastSelectionChangedEvent(sender, szSelectionProvider, lKeys);
        }

        /// <summary>
        /// OnUpdateDataEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        public virtual void OnUpdateDataEvent(object sender, ModuleManagement.UpdateDataViaControllerEventArgs ea)
        {

        }

        /// <summary>
        /// OnUpdateViewTaskModuleEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        public virtual void OnUpdateViewTaskModuleEvent(object sender, ModuleManagement.UpdateViewTaskModuleEventArgs ea)
        {
            // Handlers come from the "UpdateModules" key filled by the UpdateModules event. With
            // none registered, the method returns before the EventHub event below is fired as
            // well.
            Delegate eventDelegate = m_eventHandlerList["UpdateModules"];
            if (eventDelegate == null)
            {
                return;
            }
            Delegate[] handlers = eventDelegate.GetInvocationList();
            if (handlers == null || handlers.Length == 0)
            {
                return;
            }
            foreach (Delegate del in handlers)
            {
                // A direct cast is used, so every delegate under this key must be an
                // UpdateViewTaskModuleEvent; any other type throws InvalidCastException.
                ModuleManagement.UpdateViewTaskModuleEvent uvtme = (ModuleManagement.UpdateViewTaskModuleEvent)del;
                // Each local handler receives a newly built UpdateViewTaskModuleEventArgs, not ea.
                ModuleManagement.UpdateViewTaskModuleEventArgs uvtmea = new ModuleManagement.UpdateViewTaskModuleEventArgs();
                uvtme(sender, uvtmea);
            }
            // After the local handlers have run, the original ea is passed on to the
            // framework-wide UpdateViewTaskModule event.
            ModuleManagement.EventHub.Fire(this, ModuleManagement.FrameworkEvent.UpdateViewTaskModule, ea);
        }

        /// <summary>
        /// RemoveSelectionChangedBroadcastEventHandlers
        /// </summary>
        public virtual void RemoveSelectionChangedBroadcastEventHandlers()
        {
            // When nothing is registered under the general key, the method returns at once and
            // handlers stored under provider names are left in place.
            Delegate eventHandlers = m_eventHandlerList["SelectionChangedBroadcast"];
            if (eventHandlers == null)
            {
                return;
            }
            // Handlers under the general key are removed first, through the
            // SelectionChangedBroadcast event's remove accessor.
            DeleteDelegates(eventHandlers, "SelectionChangedBroadcast");
            foreach (string szString in m_szSelectionProviders)
            {
                // m_szEventName must be set before DeleteDelegates, because the CategoryEvent
                // remove accessor uses it as the key. Without it, removal would look under
                // whatever name was set last.
                m_szEventName = szString;
                Delegate eh1 = m_eventHandlerList[szString];
                if (eh1 != null)
                {
                    DeleteDelegates(eh1, m_szEventName);
                }
            }
        }

        /// <summary>
        /// DeleteDelegates
        /// </summary>
        /// <param name="removeDelegate"></param>
        /// <param name="szDelegateName"></param>
        private void DeleteDelegates(Delegate removeDelegate, string szDelegateName)
        {
            // GetInvocationList returns a separate array, so removing handlers from the list while
            // looping over this array does not disturb the loop.
            Delegate[] eventhandlers = removeDelegate.GetInvocationList();
            if (eventhandlers == null || eventhandlers.Length == 0)
            {
                return;
            }
            if (eventhandlers.Length > 0)
            {
                foreach (Delegate del in eventhandlers)
                {
                    // Only delegates of type SelectionChangedBroadcastEvent are removed; any other
                    // delegate stays under its key.
                    ModuleManagement.SelectionChangedBroadcastEvent scb1 = del as ModuleManagement.SelectionChangedBroadcastEvent;
                    if (scb1 != null)
                    {
                        // The general key goes through the SelectionChangedBroadcast event. Any
                        // other name goes through CategoryEvent, which takes its key from
                        // m_szEventName rather than from szDelegateName.
                        if (szDelegateName == "SelectionChangedBroadcast")
                        {
                            this.SelectionChangedBroadcast -= scb1;
                        }
                        else
                        {
                            this.CategoryEvent -= scb1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CategoryEvent
        /// </summary>
        public virtual event ModuleManagement.SelectionChangedBroadcastEvent CategoryEvent
        {
            add
            {
                // The key is whatever m_szEventName holds at this moment. It starts as the empty
                // string and is changed only by RemoveSelectionChangedBroadcastEventHandlers.
                m_eventHandlerList.AddHandler(m_szEventName, value);
            }
            remove
            {
                m_eventHandlerList.RemoveHandler(m_szEventName, value);
            }
        }

        /// <summary>
        /// SelectionChangedBroadcast
        /// </summary>
        [Obsolete]
        public virtual event ModuleManagement.SelectionChangedBroadcastEvent SelectionChangedBroadcast
        {
            add
            {
                // This is the same key AddSelectionChangedBroadcast uses for an empty selection
                // name, so both routes add to one handler chain.
                m_eventHandlerList.AddHandler("SelectionChangedBroadcast", value);
            }
            remove
            {
                m_eventHandlerList.RemoveHandler("SelectionChangedBroadcast", value);
            }
        }

        /// <summary>
        /// AddSelectionChangedBroadcast
        /// </summary>
        /// <param name="szSelectionName"></param>
        /// <param name="scbe"></param>
        [Obsolete]
        public virtual void AddSelectionChangedBroadcast(string szSelectionName, ModuleManagement.SelectionChangedBroadcastEvent scbe)
        {
            int index = 0;
            if (string.IsNullOrEmpty(szSelectionName))
            {
                // Each call with an empty name appends "SelectionChangedBroadcast" to the provider
                // list again and creates no named table for it. FindTable and
                // GetSelectionProviderName therefore give null for that name.
                m_szSelectionProviders.Add("SelectionChangedBroadcast");
                m_eventHandlerList.AddHandler("SelectionChangedBroadcast", scbe);
            }
            else
            {
                // A new name gets a provider entry, an empty named table and its first handler.
                // The check reads only m_szSelectionProviders, so for a name already registered
                // there, for example through GetKeyHashtable, only the handler is added.
                if (!m_szSelectionProviders.Contains(szSelectionName))
                {
                    m_szSelectionProviders.Add(szSelectionName);
                    m_hashListForCategoryKeys.Add(new HashtableWithName(szSelectionName));
                    m_eventHandlerList.AddHandler(szSelectionName, scbe);
                }
                else
                {
                    // For a known name, the handler is chained onto the handlers already stored
                    // under that key.
                    index = m_szSelectionProviders.IndexOf(szSelectionName);
                    m_eventHandlerList.AddHandler(m_szSelectionProviders[index], scbe);
                }
            }
        }

        /// <summary>
        /// UpdateModules
        /// </summary>
        public virtual event ModuleManagement.UpdateViewTaskModuleEvent UpdateModules
        {
            add
            {
                m_eventHandlerList.AddHandler("UpdateModules", value);
            }
            remove
            {
                m_eventHandlerList.RemoveHandler("UpdateModules", value);
            }
        }
        
        #region IStoreKeyHashtable Members

        /// <summary>
        /// GetKeyHashtable
        /// </summary>
        /// <param name="selectionProvider"></param>
        /// <returns></returns>
        public virtual Hashtable GetKeyHashtable(string selectionProvider)
        {
            // An empty provider name selects the core table.
            if (string.IsNullOrEmpty(selectionProvider))
            {
                return m_keyHashtable;
            }

            // This lookup goes straight to the table list and never gives null for a non-empty
            // name: an unknown name is registered with a new empty table. Example: calling
            // GetKeyHashtable("Grid") twice creates the table on the first call and returns the
            // same table on the second.
            foreach (HashtableWithName hashMark in m_hashListForCategoryKeys)
            {
                if (hashMark.Name == selectionProvider)
                {
                    return hashMark.Table;
                }
            }
            HashtableWithName hashMark1 = new HashtableWithName(selectionProvider);
            // The name and the table are added together, as CreateTable does, so the two lists
            // stay matched.
            m_szSelectionProviders.Add(selectionProvider);
            m_hashListForCategoryKeys.Add(hashMark1);

            return hashMark1.Table;
        }

        /// <summary>
        /// GetKeyHashtable
        /// </summary>
        /// <param name="viewModule"></param>
        /// <returns></returns>
        public virtual Hashtable GetKeyHashtable(ModuleManagement.IViewModule viewModule)
        {
            // A null view gives null here, whereas GetSelectionProvider falls back to the core
            // table.
            if (viewModule == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(viewModule.SelectionProvider))
            {
                return m_keyHashtable;
            }

            // Same lookup and on-demand registration as the string overload, keyed by the view's
            // SelectionProvider.
            foreach (HashtableWithName hashMark in m_hashListForCategoryKeys)
            {
                if (hashMark.Name == viewModule.SelectionProvider)
                {
                    return hashMark.Table;
                }
            }
            HashtableWithName hashMark1 = new HashtableWithName(viewModule.SelectionProvider);
            m_szSelectionProviders.Add(viewModule.SelectionProvider);
            m_hashListForCategoryKeys.Add(hashMark1);

            return hashMark1.Table;
        }

        /// <summary>
        /// function to clear the module of all key information
        /// </summary>
        public void ClearAllKeyHashtable()
        {
            // The contents are emptied, but every provider name and table object stays registered.
            // Tables handed out earlier by GetKeyHashtable are still the live ones.
            m_keyHashtable.Clear();
            foreach (HashtableWithName hashMark in m_hashListForCategoryKeys)
            {
                hashMark.Table.Clear();
            }
        }

        #endregion

        #region IUndoRedoCall Members
        /// <summary>
        /// SetUserCall
        /// </summary>
        /// <param name="param"></param>
        /// <param name="szKey"></param>
        /// <param name="call"></param>
        public virtual bool SetUserCall(string szKey, string param, Object call)
        {
            // An empty key is refused before the engine is used.
            if (string.IsNullOrEmpty(szKey))
            {
                return false;
            }

            // m_Engine must already be set by AddEngineInterface. The data path is "DATA::"
            // followed by param and is tagged with this controller's module GUID. Example: param
            // "Color" and key "K7" lead to SetDataAt("DATA::Color", "K7", guid, call).
            int result = m_Engine.SetDataAt("DATA::" + param, szKey, ModuleManagement.ModuleUtility.ModuleGUID(this), call);
            // Only a negative engine result counts as failure; zero and positive results succeed.
            if (result < 0) 
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// RelayUserCall
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        public virtual void RelayUserCall(object sender, ModuleManagement.UserCallEventArgs ea)
        {
            if (ea == null)
            {
                return;
            }
            Hashtable hKeys = null;
            // Keys carried by the event take priority. They are copied into a fresh table keyed by
            // KeyData.Key, so a later item with the same Key replaces an earlier one.
            if (ea.Keys != null)
            {
                hKeys = new Hashtable();
                for (int i = 0; i < ea.Keys.Count; i++)
                {
                    hKeys[ea.Keys[i].Key] = ea.Keys[i];
                }
            }
            else
            {
                // Without explicit keys, the sender's stored selection table is used. A null
                // sender, a sender without a provider or an unregistered provider falls back to
                // the core table.
                hKeys = GetSelectionProvider(sender as ModuleManagement.IViewModule);
            }
            if (hKeys == null)
            {
                return;
            }

            // Recording starts before any key is changed, so the engine's change list covers every
            // SetUserCall made in this relay.
            ModuleManagement.IRecordUndoableEvents recordEvents = m_Engine as ModuleManagement.IRecordUndoableEvents;
            if (recordEvents != null)
            {
                recordEvents.BeginRecordingUndoableEvents();
            }

            IDictionaryEnumerator values = hKeys.GetEnumerator();
            bool bAll = false;
            // Every key is tried even if an earlier one fails; a failed key stops neither the loop
            // nor the events that follow.
            while (values.MoveNext())
            {
                string szKey = values.Key.ToString();
                bool bResult = SetUserCall(szKey, ea.Parameters, ea.Call);
                if (!bResult)
                {
                    bAll = true;
                }
            }
            if (recordEvents != null)
            {
                // The current view and the affected keys are stored with the change list, so undo
                // and redo can navigate back and restore the selection before replaying. Recording
                // always stops; with no current view there is no state to push.
                ModuleManagement.ViewNavigationState vns = GetCurrentViewState();
                List<object> changeList = recordEvents.StopRecordingUndoableEvents();
                if (vns != null)
                {
                    vns.ChangeList = changeList;
                    vns.SelectionProvider = GetSelectionProviderName(sender as ModuleManagement.IViewModule);
                    vns.Selection = GetKeyListByValueFromTable(hKeys);
                    vns.DisplayAction = "Call";
                    vns.DisplayName = "key";
                    // A new undo state clears the redo stack, so states undone before this call
                    // can no longer be redone.
                    UndoMemento.PushUndo(vns);
                    UndoMemento.ClearRedo();
                }
            }
            // always fire this event
            ModuleManagement.UserCallEventArgs ee = new ModuleManagement.UserCallEventArgs(ea.Call, ea.Parameters);
            // The outgoing event lists the keys taken from hKeys and the sender's provider name,
            // which is null for a provider that has no named table.
            ee.SelectionProvider = GetSelectionProviderName(sender as ModuleManagement.IViewModule);
            ee.Keys = GetKeyListByValueFromTable(hKeys);
            // Fired with the original sender, whether or not an undo state was recorded.
            ModuleManagement.EventHub.Fire(sender, ModuleManagement.FrameworkEvent.UserCallChanged, ee);
        }

        /// <summary>
        /// GetKeyListByValueFromTable
        /// </summary>
        /// <param name="table"></param>
        /// <returns> List<ModuleManagement.KeyData></returns> 
        /// <remarks>Translates the hashtable into a generic list)</remarks>
        protected List<ModuleManagement.KeyData> GetKeyListByValueFromTable(Hashtable table)
        {
            // 
            // We are doing it this way because of an issue with passing 
            // the hash table around which uses an IEqualityComparer inside 
            // the hash table implementation
            //
            List<ModuleManagement.KeyData> keyList = new List<ModuleManagement.KeyData>();
            // Values are cast directly to KeyData, so a table holding any other value type throws
            // InvalidCastException. The list follows the Hashtable's enumeration order, not the
            // order in which keys were added.
            IDictionaryEnumerator values = table.GetEnumerator();
            while (values.MoveNext())
            {
                ModuleManagement.KeyData kd = (ModuleManagement.KeyData)values.Value;
                keyList.Add(kd);
            }
            
            return keyList;
        }

        /// <summary>
        /// GetKeyListByStringKeyFromTable
        /// </summary>
        /// <param name="table"></param>
        /// <returns> List<ModuleManagement.KeyData></returns> 
        /// <remarks>Translates the hashtable into a generic list)</remarks>    
        protected List<ModuleManagement.KeyData> GetKeyListByStringKeyFromTable(Hashtable table)
        {
            //
            // We are doing it this way because of an issue with passing the hash table around which uses an
            // IEquality comparer inside the hash table implementation
            //
            List<ModuleManagement.KeyData> keyList = new List<ModuleManagement.KeyData>();
            IDictionaryEnumerator values = table.GetEnumerator();
            while (values.MoveNext())
            {
                // Only the keys are kept: each entry becomes a new KeyData built from the key's
                // string form, and the stored values are ignored.
                keyList.Add(new ModuleManagement.KeyData(values.Key.ToString()));
            }

            return keyList;
        }

        /// <summary>
        /// GetSelectionProviderName
        /// </summary>
        /// <param name="viewModule"></param>
        /// <returns></returns>
        public string GetSelectionProviderName(ModuleManagement.IViewModule viewModule)
        {
            // error
            if (viewModule == null)
            {
                // A null view has no provider name.
                return null;
            }

            string szSelectionProvider = viewModule.SelectionProvider;
            if (string.IsNullOrEmpty(szSelectionProvider))
            {
                // A null or empty provider name is returned unchanged and stands for the core
                // table.
                return szSelectionProvider;
            }
            // a provider that has had no selection yet has no table
            int index = m_szSelectionProviders.IndexOf(szSelectionProvider);
            if (index < 0)
            {
                return null;
            }
            szSelectionProvider = m_szSelectionProviders[index];
            if (string.IsNullOrEmpty(szSelectionProvider))
            {
                return null;
            }
            // The name is returned only if a named table exists for it. A provider registered
            // through the empty-name path of AddSelectionChangedBroadcast has no table and gives
            // null. Example: a view whose provider "Map" has a table gets "Map".
            foreach (HashtableWithName hashMark in m_hashListForCategoryKeys)
            {
                if (hashMark.Name == szSelectionProvider)
                {
                    return hashMark.Name;
                }
            }
            // fatal error here all lists should be pointed to in the key category
            // array;
            return null;
        }

        /// <summary>
        /// GetSelectionProvider
        /// </summary>
        /// <param name="viewModule"></param>
        /// <returns></returns>
        public Hashtable GetSelectionProvider(ModuleManagement.IViewModule viewModule)
        {
            // prevent crashing
            if (viewModule == null)
            {
                // Unlike GetSelectionProviderName and FindTable, every miss in this method returns
                // the core table instead of null.
                return m_keyHashtable;
            }
            string szSelectionProvider = viewModule.SelectionProvider;
            if (string.IsNullOrEmpty(szSelectionProvider))
            {
                return m_keyHashtable;
            }
            int index = m_szSelectionProviders.IndexOf(szSelectionProvider);
            if (index < 0)
            {
                return m_keyHashtable;
            }
            szSelectionProvider = m_szSelectionProviders[index];
            if (string.IsNullOrEmpty(szSelectionProvider))
            {
                return m_keyHashtable;
            }
            foreach(HashtableWithName hashMark in m_hashListForCategoryKeys)
            {
                if (hashMark.Name == szSelectionProvider)
                {
                    return hashMark.Table;
                }
            }
            // fatal error here all lists should be pointed to in the key category
            // array;
            return m_keyHashtable;    
        }

        /// <summary>
        /// UndoMemento
        /// </summary>
        public virtual ModuleManagement.UndoMemento UndoMemento
        {
            get
            {
                return m_undoMemento;
            }
        }

        /// <summary>
        /// UndoCall
        /// </summary>
        /// <param name="dt"></param>
        public void UndoCall(DateTime dt)
        {
            if (m_undoMemento == null)
            {
                return;
            }

            // An empty undo stack leaves nothing to undo.
            if (m_undoMemento.UndoStack.Count == 0)
            {
                return;
            }

            // States are undone from the top until the one stamped with dt is on top, and then
            // that one is undone as well. Example: with the stack A(t3), B(t2), C(t1) from top to
            // bottom, UndoCall(t2) undoes A and then B, leaving C.
            ModuleManagement.ViewNavigationState vns = m_undoMemento.PeekUndo();
            // TimeStamp is compared for exact equality. If no state carries dt, the loop continues
            // until PeekUndo yields null.
            while (vns != null && vns.TimeStamp != dt)
            {
                UndoCall();
                vns = m_undoMemento.PeekUndo();
            }

            UndoCall();

        }

        /// <summary>
        /// UndoCall
        /// </summary>
        public void UndoCall()
        {
            // An empty stack makes this a no-op.
            if (m_undoMemento == null || m_undoMemento.UndoStack.Count == 0)
            {
                return;
            }

            // The state is popped here and handed to UndoCall(vns), which pushes it onto the redo
            // stack.
            ModuleManagement.ViewNavigationState vns = m_undoMemento.UndoStack.Pop();
            if (vns != null)
            {
                UndoCall(vns);
            }
        }

        /// <summary>
        /// RedoCall
        /// </summary>
        /// <param name="dt"></param>
        public void RedoCall(DateTime dt)
        {
            if (m_undoMemento == null)
            {
                return;
            }

            if (m_undoMemento.RedoStack.Count == 0)
            {
                return;
            }

            ModuleManagement.ViewNavigationState vns = m_undoMemento.PeekRedo();
            // States are redone from the top until the one stamped with dt is on top, and then
            // that state is redone too.
            while (vns != null && vns.TimeStamp != dt)
            {
                RedoCall();
                vns = m_undoMemento.PeekRedo();
            }

            // After the loop, this redoes the state stamped with dt; with an empty redo stack,
            // RedoCall() does nothing.
            RedoCall();
        }

        /// <summary>
        /// RedoCall
        /// </summary>
        public void RedoCall()
        {
            if (m_undoMemento == null || m_undoMemento.RedoStack.Count == 0)
            {
                return;
            }

            // Popped here and passed to RedoCall(vns), which pushes it back onto the undo stack.
            ModuleManagement.ViewNavigationState vns = m_undoMemento.RedoStack.Pop();
            if (vns != null)
            {
                RedoCall(vns);
            }
        }

        /// <summary>
        /// UndoCall
        /// </summary>
        /// <param name="vns"></param>
        public virtual void UndoCall(ModuleManagement.ViewNavigationState vns)
        {
            // Without an engine, the call returns before either stack is touched.
            if (m_Engine == null)
            {
                return;
            }
            if (vns == null)
            {
                return;
            }
            // The state moves to the redo stack before it is applied, so RedoCall can replay it
            // later.
            m_undoMemento.PushRedo(vns);

            // The view where the change was made is shown first. NavigateTo sets
            // m_bNavigationChanging, so this jump is not recorded as back navigation.
            NavigateTo(vns);
            ModuleManagement.IRecordUndoableEvents recordEvents = m_Engine as ModuleManagement.IRecordUndoableEvents;
            if (recordEvents != null && vns.ChangeList != null)
            {
                // The engine reverses the recorded change list. A state without a change list only
                // restores the view and the selection.
                recordEvents.UndoRecordedUndoableEvents(vns.ChangeList);
            }
            // The stored selection is written back into its provider's table, and
            // SelectionChangedReflect then passes it on to the other modules.
            UpdateSelectionTable(vns.Selection, vns.SelectionProvider);
            ModuleManagement.EventHub.Fire(this, ModuleManagement.FrameworkEvent.SelectionChangedReflect,
                new ModuleManagement.SelectionEventArgs(vns.SelectionProvider, vns.Selection));
            // The UserCallChanged event here carries -1 as the call and null parameters, together
            // with the provider name and the restored keys.
            ModuleManagement.UserCallEventArgs ee = new ModuleManagement.UserCallEventArgs(-1, null);
            ee.SelectionProvider = vns.SelectionProvider;
            ee.Keys = vns.Selection;
            ModuleManagement.EventHub.Fire(this, ModuleManagement.FrameworkEvent.UserCallChanged, ee);

        }

        /// <summary>
        /// RedoCall
        /// </summary>
        /// <param name="vns"></param>
        public virtual void RedoCall(ModuleManagement.ViewNavigationState vns)
        {
            if (m_Engine == null)
            {
                return;
            }

            if (vns == null)
            {
                return;
            }
            // Mirrors UndoCall(vns): the state goes back onto the undo stack, and the redo stack
            // is not cleared, before the recorded changes are replayed.
            m_undoMemento.PushUndo(vns);

            // Same order as undo: navigate to the view, replay the changes, restore the selection
            // table, then notify.
            NavigateTo(vns);
            ModuleManagement.IRecordUndoableEvents recordEvents = m_Engine as ModuleManagement.IRecordUndoableEvents;
            if (recordEvents != null && vns.ChangeList != null)
            {
                recordEvents.RedoRecordedUndoableEvents(vns.ChangeList);
            }
            UpdateSelectionTable(vns.Selection, vns.SelectionProvider);
            ModuleManagement.EventHub.Fire(this, ModuleManagement.FrameworkEvent.SelectionChangedReflect,
                new ModuleManagement.SelectionEventArgs(vns.SelectionProvider, vns.Selection));
            ModuleManagement.UserCallEventArgs ee = new ModuleManagement.UserCallEventArgs(-1, null);
            ee.SelectionProvider = vns.SelectionProvider;
            ee.Keys = vns.Selection;
            ModuleManagement.EventHub.Fire(this, ModuleManagement.FrameworkEvent.UserCallChanged, ee);
        }
        #endregion

        #region INavigationMomentoNavigate Members

        /// <summary>
        /// NavigationMemento
        /// </summary>
        public ModuleManagement.ViewNavigationMemento NavigationMemento
        {
            get
            {
                return m_navigationMemento;
            }
        }

        /// <summary>
        /// getCurrentView
        /// </summary>
        /// <returns></returns>
        public ModuleManagement.ViewNavigationState GetCurrentViewState()
        {
            // Stays null, and is returned as null, when no tree node is selected or the node's Tag
            // is not a ModuleInstance.
            ModuleManagement.ViewNavigationState vns = null;

            // m_Console must already be set by AddConsole, since it is read here without a null
            // check.
            TreeNode selectedNode = m_Console.TreeView.SelectedNode;
            if (selectedNode != null)
            {
                ModuleManagement.ModuleInstance mdlInstance = selectedNode.Tag as ModuleManagement.ModuleInstance;
                if (mdlInstance == null)
                {
                    return vns;
                }

                // The view type is always left empty here.
                string szViewType = string.Empty;
                string szGuid = ModuleManagement.ModuleUtility.ModuleGUID(mdlInstance.ModuleObject);

                // The state is built from the selected node's text and the GUID of the node's
                // module object.
                vns = new ModuleManagement.ViewNavigationState(selectedNode.Text, szViewType, szGuid);
                // Convert to the Interfaces namespace so that we won't get compilation errors when someone else doesn't like this
                // convention as we will have larger numbers of modules.
                ModuleManagement.Interfaces.IPopulateViewNavigationState iPopulateViewNavigState = mdlInstance.ModuleObject as ModuleManagement.Interfaces.IPopulateViewNavigationState;
                // A module that implements IPopulateViewNavigationState can add its own data to
                // the state; any other module leaves the state as built.
                if (iPopulateViewNavigState != null)
                {
                    iPopulateViewNavigState.PopulateViewNavigationData(vns);
                }
            }
            return vns;
        }

        /// <summary>
        /// NavigateTo
        /// </summary>
        /// <param name="vns"></param>
        protected void NavigateTo(ModuleManagement.ViewNavigationState vns)
        {
            if (vns == null)
            {
                return;
            }

            // Without a console there is no tree to navigate.
            if (m_Console == null)
            {
                return;
            }

            // The flag brackets the tree change, so that ViewChanging, if it runs during
            // ChangeTreeNode, neither pushes a back state nor clears the forward stack.
            m_bNavigationChanging = true;
            m_Console.ChangeTreeNode(vns.ViewNodeName, vns.Guid, vns.ViewState);

            m_bNavigationChanging = false;
        }

        /// <summary>
        /// NavigateBack
        /// </summary>
        public void NavigateBack()
        {
            if (m_navigationMemento == null)
            {
                return;
            }

            if (m_navigationMemento.BackStack.Count == 0)
            {
                return;
            }

            // The target is popped first. The view being left is then captured, while the console
            // still shows it, and pushed onto the forward stack, so NavigateForward can return to
            // it.
            ModuleManagement.ViewNavigationState vnsCurrent = m_navigationMemento.PopBackState();
            if (vnsCurrent != null)
            {                
                ModuleManagement.ViewNavigationState vns = GetCurrentViewState();
                if (vns != null)
                {
                    m_navigationMemento.PushForwardState(vns);
                }
                NavigateTo(vnsCurrent);
            }
        }

        /// <summary>
        /// NavigateBack
        /// </summary>
        /// <param name="tm"></param>
        public void NavigateBack(DateTime tm)
        {
            if (m_navigationMemento == null)
            {
                return;
            }

            if (m_navigationMemento.BackStack.Count == 0)
            {
                return;
            }

            // States newer than the one stamped with tm are popped and dropped. Example: with the
            // back stack X(t5), Y(t4), Z(t3) from top to bottom, NavigateBack(t4) drops X,
            // navigates to Y and leaves Z. Unlike the parameterless overload, the view being left
            // is not pushed onto the forward stack.
            ModuleManagement.ViewNavigationState vnsCurrent = m_navigationMemento.PopBackState();
            // If no state matches, the loop runs until PopBackState yields null, and no navigation
            // takes place.
            while (vnsCurrent != null && vnsCurrent.TimeStamp != tm)
            {
                vnsCurrent = m_navigationMemento.PopBackState();
            }
            
            if (vnsCurrent != null)
            {
                NavigateTo(vnsCurrent);
            }
        }

        /// <summary>
        /// NavigateForward
        /// </summary>
        public void NavigateForward()
        {
            if (m_navigationMemento == null)
            {
                return;
            }

            if (m_navigationMemento.ForwardStack.Count == 0)
            {
                return;
            }
            // Popped from ForwardStack directly. The view being left is saved on the back stack
            // before navigating, so NavigateBack can return to it.
            ModuleManagement.ViewNavigationState vnsCurrent = m_navigationMemento.ForwardStack.Pop();
            if (vnsCurrent != null)
            {                
                ModuleManagement.ViewNavigationState vns = GetCurrentViewState();
                if (vns != null)
                {
                    m_navigationMemento.PushBackState(vns);
                }

                NavigateTo(vnsCurrent);
            }
        }

        /// <summary>
        /// NavigateForward
        /// </summary>
        /// <param name="tm"></param>
        public void NavigateForward(DateTime tm)
        {
            if (m_navigationMemento == null)
            {
                return;
            }

            if (m_navigationMemento.ForwardStack.Count == 0)
            {
                return;
            }

            // Mirrors NavigateBack(tm): forward states above the one stamped with tm are dropped,
            // and the view being left is not saved.
            ModuleManagement.ViewNavigationState vnsCurrent = m_navigationMemento.PopForwardState();
            while (vnsCurrent != null && vnsCurrent.TimeStamp != tm)
            {
                vnsCurrent = m_navigationMemento.PopForwardState();
            }
            if (vnsCurrent != null)
            {
                NavigateTo(vnsCurrent);
            }
        }

        #endregion

        /// <summary>
        /// ViewChanging
        /// </summary>
        public void ViewChanging()
        {
            if (m_navigationMemento == null)
            {
                return;
            }

            // Skipped while NavigateTo is changing the view, so undo, redo and back/forward jumps
            // add no entries.
            if (m_bNavigationChanging)
            {
                return;
            }

            // The view about to be left is pushed onto the back stack. The forward stack is then
            // cleared, so NavigateForward has nothing to return to after a view change made this
            // way.
            ModuleManagement.ViewNavigationState vns = GetCurrentViewState();
            if (vns != null)
            {
                m_navigationMemento.PushBackState(vns);
                m_navigationMemento.ClearForwardNavigationStack();
            }
        }

        /// <summary>
        /// OnEventHubChangeSelection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        public void OnEventHubChangeSelection(object sender, ModuleManagement.SelectionEventArgs ea)
        {
            //
            // This will get called once for each category of selection
            // in this event.
            //
            if (ea == null || ea.Selection == null)
            {
                // A missing selection list is ignored, whereas a null list passed to
                // UpdateSelectionTable would empty the table.
                return;
            }
            // system level message.
            // Populate hash table
            //
            UpdateSelectionTable(ea.Selection, ea.SelectionProvider);

            // Info event for other modules to process
            //
            ModuleManagement.EventHub.Fire(sender, ModuleManagement.FrameworkEvent.SelectionChangedReflect, ea);
        }

        /// <summary>
        /// OnEventHubBroadcastSelection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        public void OnEventHubBroadcastSelection(object sender, ModuleManagement.SelectionEventArgs ea)
        {
            // error
            if (ea == null)
            {
                return;
            }
            // Get the selection table for this provider
            //
            Hashtable keys = FindTable(ea.SelectionProvider);
            // FindTable gives null for an unregistered provider name, and then no response event
            // is fired; an empty name answers from the core table.
            if (keys != null)
            {
                List<ModuleManagement.KeyData> lKeys = new List<ModuleManagement.KeyData>();
                IDictionaryEnumerator values = keys.GetEnumerator();
                while (values.MoveNext())
                {
                    // Values are read with as, so a value that is not a KeyData becomes a null
                    // entry in the list.
                    ModuleManagement.KeyData kd = values.Value as ModuleManagement.KeyData;
                    lKeys.Add(kd);
                }
                // Reload the selection event args
                //
                ModuleManagement.SelectionEventArgs ea1 = new ModuleManagement.SelectionEventArgs(ea.SelectionProvider, lKeys);
                // The category systemwide event
                //
                ModuleManagement.EventHub.Fire(sender, ModuleManagement.FrameworkEvent.BroadcastSelectionResponse, ea1);
            }
        }

        /// <summary>
        /// Subscribes the controller to the EventHub events ChangeSelection, ChangeUserCall,
        /// ViewChanging and BroadcastSelectionRequest, routing them to the handler methods of this
        /// class.
        /// </summary>
        public virtual void InitModule()
        {
            ModuleManagement.EventHub.AddHandler(ModuleManagement.FrameworkEvent.ChangeSelection,
                new ModuleManagement.ChangeSelectionEvent(OnEventHubChangeSelection));
            ModuleManagement.EventHub.AddHandler(ModuleManagement.FrameworkEvent.ChangeUserCall,
                new ModuleManagement.ChangeUserCallEvent(OnChangedUserCallEvent));
            ModuleManagement.EventHub.AddHandler(ModuleManagement.FrameworkEvent.ViewChanging,
                new ModuleManagement.ViewChanging(OnViewChanging));
            ModuleManagement.EventHub.AddHandler(ModuleManagement.FrameworkEvent.BroadcastSelectionRequest,
                new ModuleManagement.BroadcaseSelectionEvent(OnEventHubBroadcastSelection));
        }

        /// <summary>
        /// Removes the same four subscriptions by passing new delegates that point to the same
        /// methods on this instance.
        /// </summary>
        public virtual void UninitModule()
        {
            ModuleManagement.EventHub.RemoveHandler(ModuleManagement.FrameworkEvent.ChangeSelection,
                new ModuleManagement.ChangeSelectionEvent(OnEventHubChangeSelection));
            ModuleManagement.EventHub.RemoveHandler(ModuleManagement.FrameworkEvent.ChangeUserCall,
                new ModuleManagement.ChangeUserCallEvent(OnChangedUserCallEvent));
            ModuleManagement.EventHub.RemoveHandler(ModuleManagement.FrameworkEvent.ViewChanging,
                new ModuleManagement.ViewChanging(OnViewChanging));
            ModuleManagement.EventHub.RemoveHandler(ModuleManagement.FrameworkEvent.BroadcastSelectionRequest,
                new ModuleManagement.BroadcaseSelectionEvent(OnEventHubBroadcastSelection));

        }

        /// <summary>
        /// OnViewChanging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        public void OnViewChanging(object sender, EventArgs ea)
        {   
            // system level message.
            ViewChanging();
        }

        /// <summary>
        /// OnChangedUserCallEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        public void OnChangedUserCallEvent(object sender, ModuleManagement.UserCallEventArgs ea)
        {
            // A null payload stops here; otherwise the call is handed to RelayUserCall, which
            // applies it and fires UserCallChanged.
            if (ea == null)
            {
                return;
            }
            // Propagate to other modules
            //

            RelayUserCall(sender, ea);
        }

        /// <summary>
        /// CloseFile
        /// </summary>
        public virtual void CloseFile()
        {
            // clear view states
            m_szSelectionProviders.Clear();
            // Provider names and named tables are dropped, not just emptied, so later selections
            // register their providers again. Because the list is already empty,
            // ClearAllKeyHashtable then only has the core table left to clear.
            m_hashListForCategoryKeys.Clear();
            ClearAllKeyHashtable();
            // The undo, redo and navigation histories are reset as well, while handlers stored
            // under provider names in m_eventHandlerList are left as they are.
            m_undoMemento.Clear();
            m_navigationMemento.ClearAll();
            
        } 

#region Simple Hashtable with Name to hold key and categories
        /// <summary>
        /// Hashtable with a name
        /// </summary>
        public class HashtableWithName
        {
            private Hashtable m_hashtable;
            private string m_szName = string.Empty;

            /// <summary>
            /// Contructor
            /// </summary>
            /// <param name="szName"></param>
            public HashtableWithName(string szName)
            {
                // Each instance starts with its own empty Hashtable. Lookups compare Name with the
                // string == operator, which is a case-sensitive ordinal comparison.
                m_szName = szName;
                m_hashtable = new Hashtable();
            }
            /// <summary>
            /// Name
            /// </summary>
            /// <returns></returns>
            public string Name
            {
                get
                {
                    return m_szName;
                }
                set
                {
                    m_szName = value;
                }
            }

            /// <summary>
            /// Table
            /// </summary>
            /// <returns></returns>
            public Hashtable Table
            {
                get
                {
                    return m_hashtable;
                }
                set
                {
                    // Replacing the table changes what FindTable, GetKeyHashtable and
                    // GetSelectionProvider return for this name from then on, since they hand out
                    // this reference.
                    m_hashtable = value;
                }
            }
        }
        #endregion
    }
}
