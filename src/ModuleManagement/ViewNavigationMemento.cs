/*
 * Keeps back and forward history of ViewNavigationState snapshots in two stacks, each capped at
 * ten. A push onto a full stack drops the oldest entry first, and a null push is ignored. Each
 * successful push, pop or clear raises OnViewNavigationMementoEvent, while peeking does not.
 * Pushing a back state leaves the forward stack untouched, so callers that want a new navigation
 * to discard forward history must call ClearForwardNavigationStack themselves.
 */
using System;
using System.Collections.Generic;

namespace ModuleManagement
{
    using Toolbar;

    public class ViewNavigationMemento
    {	
        private Stack<ViewNavigationState> m_stackBack = new Stack<ViewNavigationState>();
        private Stack<ViewNavigationState> m_stackForward = new Stack<ViewNavigationState>();

        private int nMaItemxCount = 10;

        private readonly string SEPARATOR = "------------------------------";

        public ViewNavigationMemento()
        {
        }

        //History count of the back stack.
        public int CountBack
        {
            get
            {
                return m_stackBack.Count;
            }                        
        }

        //History count of the forward stack.
        public int CountForward
        {
            get
            {
                return m_stackForward.Count;
            }                        
        }

        /// <summary>
        /// Exposes the live stack; pushing on it directly bypasses the ten-entry cap and raises no
        /// event.
        /// </summary>
        public Stack<ViewNavigationState> BackStack
        {
            get
            {
                return m_stackBack;
            }
        }
        
        public Stack<ViewNavigationState> ForwardStack
        {
            get
            {
                return m_stackForward;
            }
        }

        /// <summary>
        /// Clears both stacks and raises the event once, even when they were already empty.
        /// </summary>
        public void ClearAll()
        {
            this.m_stackBack.Clear();
            this.m_stackForward.Clear();

            if(this.viewNavigationMementoEvent != null)
                this.viewNavigationMementoEvent(this, EventArgs.Empty);
        }

        public void ClearForwardNavigationStack()
        {
            this.m_stackForward.Clear();

            if (this.viewNavigationMementoEvent != null)
                this.viewNavigationMementoEvent(this, EventArgs.Empty);
        }

        public void PushBackState(ViewNavigationState state)
        {
            if (state == null) { return; }

            if (m_stackBack.Count == nMaItemxCount) {
                //Remove the bottom item in the stack.
                ViewNavigationState[] a_removestates = m_stackBack.ToArray();
                // With ten entries ToArray returns newest first at index 0 and oldest at index 9;
                // re-pushing indexes 8 down to 0 rebuilds the stack without the oldest, and the
                // push below brings it back to ten.
                this.m_stackBack.Clear();
                for(int i = a_removestates.Length-2; i >= 0;i--)
                {
                    this.m_stackBack.Push(a_removestates[i]);
                }
            }

            this.m_stackBack.Push(state);

            if (this.viewNavigationMementoEvent != null) {
                this.viewNavigationMementoEvent(this, EventArgs.Empty);
            }
        }
        
        public ViewNavigationState PopBackState()
        {
            // An empty stack gives null and no event.
            if (m_stackBack.Count == 0) { return null; }

            ViewNavigationState vns = this.m_stackBack.Pop();

            if (this.viewNavigationMementoEvent != null)
                this.viewNavigationMementoEvent(this, EventArgs.Empty);

            return vns;
        }

        public void PushForwardState(ViewNavigationState state)
        {
            if (state == null) { return; }

            if (m_stackForward.Count == nMaItemxCount) {
                //Remove the bottom item in the stack.
                ViewNavigationState[] a_removestates = m_stackForward.ToArray();
                this.m_stackForward.Clear();
                for (int i = a_removestates.Length - 2; i >= 0; i--) {
                    this.m_stackForward.Push(a_removestates[i]);
                }
            }

            this.m_stackForward.Push(state);

            if (this.viewNavigationMementoEvent != null)
                this.viewNavigationMementoEvent(this, EventArgs.Empty);
        }

        public ViewNavigationState PopForwardState()
        {
            // Returns null on an empty forward stack, raising no event.
            if (this.CountForward > 0) {
                ViewNavigationState bvn = this.m_stackForward.Pop();

                if (this.viewNavigationMementoEvent != null)
                    this.viewNavigationMementoEvent(this, EventArgs.Empty);

                return bvn;
            }

            return null;
        }

        /// <summary>
        /// There is no matching peek for the forward stack; its top can be read through
        /// ForwardStack.
        /// </summary>
        public ViewNavigationState PeekBackState()
        {
            if (m_stackBack.Count > 0) {
                return m_stackBack.Peek();
            }

            return null;
        }
        
        /// <summary>
        /// Private backing delegate with explicit add and remove accessors, so outside code can
        /// subscribe but only this class can raise it.
        /// </summary>
        private event EventHandler viewNavigationMementoEvent;
        public event EventHandler OnViewNavigationMementoEvent
        {
            add { this.viewNavigationMementoEvent += value; }
            remove { this.viewNavigationMementoEvent -= value; }
        }        
    }
}
