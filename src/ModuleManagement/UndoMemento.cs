/*
 * Keeps two bounded stacks of ViewNavigationState snapshots, one for undo and one for redo, each
 * capped at ten entries. Pushing onto a full stack drops its oldest entry before adding the new
 * one, and each push, pop or clear that gets past its guard raises OnUndoMementoEvent so listeners
 * can refresh. A push does not clear the other stack; callers decide when to call ClearRedo. Peek
 * reads the top without raising the event.
 */
using System;
using System.Collections.Generic;

namespace ModuleManagement
{
    using Toolbar;

    public class UndoMemento
    {	
        private Stack<ViewNavigationState> m_stackUndo = new Stack<ViewNavigationState>();
        private Stack<ViewNavigationState> m_stackRedo = new Stack<ViewNavigationState>();

        /// <summary>
        /// Cap for each stack, enforced only inside PushUndo and PushRedo.
        /// </summary>
        private int nMaItemxCount = 10;

        private readonly string SEPARATOR = "------------------------------";

        public UndoMemento()
        {
        }

        //History count of the back stack.
        public int CountUndo
        {
            get
            {
                return m_stackUndo.Count;
            }                        
        }

        //History count of the forward stack.
        public int CountRedo
        {
            get
            {
                return m_stackRedo.Count;
            }                        
        }

        /// <summary>
        /// Returns the live stack, not a copy, so entries pushed through it skip the cap and raise
        /// no event.
        /// </summary>
        public Stack<ViewNavigationState> UndoStack
        {
            get
            {
                return m_stackUndo;
            }
        }
        
        public Stack<ViewNavigationState> RedoStack
        {
            get
            {
                return m_stackRedo;
            }
        }

        public void Clear()
        {
            this.m_stackUndo.Clear();
            this.m_stackRedo.Clear();

            if(this.undoMementoEvent != null)
                this.undoMementoEvent(this, EventArgs.Empty);

        }
        public void ClearRedo()
        {
            this.m_stackRedo.Clear();

            if (this.undoMementoEvent != null)
                this.undoMementoEvent(this, EventArgs.Empty);
        }

        public void PushUndo(ViewNavigationState state)
        {
            // A null state is ignored and raises no event, so listeners are not told about a push
            // that did not happen.
            if (state == null) { return; }

            if (m_stackUndo.Count == nMaItemxCount) {
                //Remove the bottom item in the stack.
                ViewNavigationState[] a_removestates = m_stackUndo.ToArray();
                // Trace with ten entries: ToArray lists them top first, so index 0 is the newest
                // and index 9 the oldest. After clearing, the loop pushes index 8 down to index 0,
                // rebuilding the same order without index 9, and the push below brings the count
                // back to ten.
                this.m_stackUndo.Clear();
                for(int i = a_removestates.Length-2; i >= 0;i--)
                {
                    this.m_stackUndo.Push(a_removestates[i]);
                }
            }

            this.m_stackUndo.Push(state);

            if (this.undoMementoEvent != null) {
                this.undoMementoEvent(this, EventArgs.Empty);
            }
        }

        public void PushRedo(ViewNavigationState state)
        {
            if (state == null) { return; }

            if (m_stackRedo.Count == nMaItemxCount) {
                //Remove the bottom item in the stack.
                ViewNavigationState[] a_removestates = m_stackRedo.ToArray();
                this.m_stackRedo.Clear();
                for (int i = a_removestates.Length - 2; i >= 0; i--) {
                    this.m_stackRedo.Push(a_removestates[i]);
                }
            }

            this.m_stackRedo.Push(state);

            if (this.undoMementoEvent != null)
                this.undoMementoEvent(this, EventArgs.Empty);
        }

        public ViewNavigationState PopUndo()
        {
            // An empty stack returns null without raising the event, so callers must check for
            // null.
            if (m_stackUndo.Count == 0) { return null; }

            ViewNavigationState vns = this.m_stackUndo.Pop();

            if (this.undoMementoEvent != null)
                this.undoMementoEvent(this, EventArgs.Empty);

            return vns;
        }
        public ViewNavigationState PopRedo()
        {
            if (m_stackRedo.Count == 0) { return null; }


            ViewNavigationState vns = this.m_stackRedo.Pop();

            if (this.undoMementoEvent != null)
                this.undoMementoEvent(this, EventArgs.Empty);
            
            return vns;
        }

        public ViewNavigationState PeekUndo()
        {
            if (m_stackUndo.Count > 0) {
                return m_stackUndo.Peek();
            }

            return null;
        }
        public ViewNavigationState PeekRedo()
        {
            if (m_stackRedo.Count > 0) {
                return m_stackRedo.Peek();
            }

            return null;
        }
        
        private event EventHandler undoMementoEvent;
        public event EventHandler OnUndoMementoEvent
        {
            add { this.undoMementoEvent += value; }
            remove { this.undoMementoEvent -= value; }
        }        
    }
}
