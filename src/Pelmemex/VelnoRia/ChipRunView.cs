/*
 * Base class for the chip run views: it wraps engine requests, tracks whether the shown run is out
 * of date, and exchanges chamber selections and user calls with the other views through EventHub.
 * A view is stale until RenderView runs. Engine updates and user-call changes mark it stale again;
 * it re-renders at once only while active, and otherwise on the next MakeViewActive. Each render
 * loads the run through the subclass's LoadRun and then asks for the current selection, whose
 * answer comes back through OnSelectionResponse to ShowSelection.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// What the views of the open chip run share: the IViewModule members, data from the engine, and the chamber
    /// selection through EventHub (keys are ChipRun.GetChamberID). A view loads the run when it is first shown
    /// and again, when shown, after the engine or controller reports a change, and then shows the current selection.
    /// </summary>
    public abstract class ChipRunView : UserControl, IViewModule
    {
        /// <summary>
        /// Set by AddEngineInterface; while it is null, Get and GetAt return null and Set does
        /// nothing.
        /// </summary>
        private IEngineModule m_Engine;
        protected Image m_Image = SystemIcons.Application.ToBitmap();
        /// <summary>
        /// Stale starts true so that the first activation renders; active is set and cleared by
        /// MakeViewActive and MakeViewInactive.
        /// </summary>
        private bool m_bActive, m_bStale = true;
        /// <summary>
        /// True while ShowSelection runs for another view's selection; FireSelection checks it, so
        /// reflecting a selection never sends it back out as a new one.
        /// </summary>
        protected bool m_bReflecting;

        protected ChipRunView(string szName)
        {
            TreeNodeName = szName;
            EventHub.AddHandler(FrameworkEvent.SelectionChangedReflect, new SelectionChangedReflect(OnSelectionReflect));
            EventHub.AddHandler(FrameworkEvent.UserCallChanged, new UserCallChangedEvent(OnUserCallChanged));
            EventHub.AddHandler(FrameworkEvent.BroadcastSelectionResponse, new BroadcaseSelectionEvent(OnSelectionResponse));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // New delegates for the same target and method compare equal to the ones added in
                // the constructor, which lets them be removed.
                EventHub.RemoveHandler(FrameworkEvent.SelectionChangedReflect, new SelectionChangedReflect(OnSelectionReflect));
                EventHub.RemoveHandler(FrameworkEvent.UserCallChanged, new UserCallChangedEvent(OnUserCallChanged));
                EventHub.RemoveHandler(FrameworkEvent.BroadcastSelectionResponse, new BroadcaseSelectionEvent(OnSelectionResponse));
            }
            base.Dispose(disposing);
        }

        public Image Image { get { return m_Image; } }
        public string TreeNodeName { get; set; }
        public string AttributeName { get; set; }
        public int AttributeID { get; set; }
        public string Tag1 { get; set; }
        public string Tag2 { get; set; }
        public string SelectionProvider { get; set; }

        public bool AddEngineInterface(IEngineModule engineModule)
        {
            m_Engine = engineModule;
            return true;
        }

        public bool Initialize()
        {
            // Forces a render on the next activation even if the view has already rendered.
            m_bStale = true;
            return true;
        }

        public bool RenderView()
        {
            // Cleared before loading, so a change reported during LoadRun marks the view stale
            // again.
            m_bStale = false;
            LoadRun(Run);
            // The request goes out after the run is loaded, so the answer is applied to the run
            // now shown.
            EventHub.Fire(this, FrameworkEvent.BroadcastSelectionRequest, new SelectionEventArgs(SelectionProvider ?? string.Empty, null));
            return true;
        }

        public bool UpdateView()
        {
            // Renders whether or not the view is active, unlike engine updates.
            return RenderView();
        }

        public void ClearView()
        {
            // Shows no run but leaves the stale flag unchanged.
            LoadRun(null);
        }

        public void OnUpdateViewTaskModuleEvent(object sender, UpdateViewTaskModuleEventArgs ea)
        {
            // While the view is inactive only the flag is set, so several updates cost a single
            // render on the next MakeViewActive.
            m_bStale = true;
            if (m_bActive)
            {
                RenderView();
            }
        }

        public void MakeViewActive()
        {
            m_bActive = true;
            if (m_bStale)
            {
                RenderView();
            }
        }

        public void MakeViewInactive()
        {
            m_bActive = false;
        }

        protected ChipRun Run
        {
            // Fetched fresh on every use; null when no engine is attached, when no file is open,
            // or when the engine returns something other than a ChipRun.
            get { return Get(CommonCommand.CMD_GetChipRunObject) as ChipRun; }
        }

        protected object Get(string szData)
        {
            object o = null;
            // The engine's return code is ignored; callers see only o.
            if (m_Engine != null)
            {
                m_Engine.GetData(szData, ModuleUtility.ModuleGUID(this), out o);
            }
            return o;
        }

        protected object GetAt(string szData, string szKey)
        {
            object o = null;
            if (m_Engine != null)
            {
                m_Engine.GetDataAt(szData, szKey, ModuleUtility.ModuleGUID(this), out o);
            }
            return o;
        }

        protected void Set(string szData, object o)
        {
            if (m_Engine != null)
            {
                m_Engine.SetData(szData, ModuleUtility.ModuleGUID(this), o);
            }
        }

        // tells the other views which chambers this one selected
        protected void FireSelection(List<KeyData> keys)
        {
            if (!m_bReflecting)
            {
                EventHub.Fire(this, FrameworkEvent.ChangeSelection, new SelectionEventArgs(SelectionProvider ?? string.Empty, keys));
            }
        }

        private void OnSelectionReflect(object sender, SelectionEventArgs ea)
        {
            // Skips events this view fired itself, null selections and selections from another
            // provider; a null provider counts as the empty one, so views with no provider share
            // selections.
            if (sender == this || ea.Selection == null || (ea.SelectionProvider ?? string.Empty) != (SelectionProvider ?? string.Empty))
            {
                return;
            }
            List<string> keys = new List<string>();
            foreach (KeyData key in ea.Selection)
            {
                if (key != null)
                {
                    keys.Add(key.Key);
                }
            }
            // Set around ShowSelection and cleared in finally, so an exception there does not
            // leave this view's outgoing selections muted.
            m_bReflecting = true;
            try
            {
                ShowSelection(keys);
            }
            finally
            {
                m_bReflecting = false;
            }
        }

        // the controller's answer to this view's request for the current selection
        private void OnSelectionResponse(object sender, SelectionEventArgs ea)
        {
            if (sender == this)
            {
                // Passed with a null sender so that the own-event check in OnSelectionReflect lets
                // it through.
                OnSelectionReflect(null, ea);
            }
        }

        // an edit, or its undo / redo, changes what the view shows
        private void OnUserCallChanged(object sender, UserCallEventArgs ea)
        {
            // Treated as an engine update: the view is marked stale and rendered now only if it is
            // active.
            OnUpdateViewTaskModuleEvent(sender, null);
        }

        // a user call on chambers: the controller has the engine store it as one undoable edit
        internal void FireUserCall(object call, string szName, List<KeyData> keys)
        {
            // An empty key list sends nothing, so no empty edit is recorded.
            if (keys.Count > 0)
            {
                EventHub.Fire(this, FrameworkEvent.ChangeUserCall, new UserCallEventArgs(call, szName) { Keys = keys });
            }
        }

        internal bool IsFailedByUser(string szKey)
        {
            // True only when the stored value is the boolean false; true, a missing value or any
            // other type gives false. The DATA_PREFIX name makes the engine answer it from its
            // user-value store.
            return false.Equals(GetAt(ChipRunEngine.DATA_PREFIX + ChipRunEngine.CALL_MANUAL_QUALITY, szKey));
        }

        // shows the run (null: none)
        protected abstract void LoadRun(ChipRun run);

        // marks the chambers another view selected
        protected virtual void ShowSelection(List<string> keys)
        {
        }
    }
}
