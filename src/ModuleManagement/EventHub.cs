using System;
using System.Collections;
using System.Collections.Generic;
using Pelmemex.VelnoRia.Common;


namespace ModuleManagement
{
    /// <summary>
    /// Generic event payload; Handled and Tag are left for handlers to mark and annotate, and
    /// nothing here reads them.
    /// </summary>
    public class EventArg<T> : EventArgs
    {
        private bool handled = false;
        private object tag = null;
        private T eventData;

        public EventArg(T data)
        {
            eventData = data;
        }        

        public T Data
        {
            set { eventData = value; }
            get { return eventData; }
        }

        public bool Handled
        {
            set { handled = value; }
            get { return handled; }
        }

        public object Tag
        {
            set { tag = value; }
            get { return tag; }
        }
    }

#region WeakDelegateCollection

    /// <summary>
    /// Exists as a collection of WeakDelegates.  The benefit is that these delegates
    /// will not inadvertantly cause memory leaks
    /// </summary>
    public class WeakDelegateCollection : List<WeakDelegate>
    {
        /// <summary>
        /// Appends a weak reference delegate to the existing collection of delegates
        /// </summary>
        /// <param name="source">The original collection</param>
        /// <param name="add">The new delegate to be added</param>
        /// <returns></returns>
        public static WeakDelegateCollection Append(WeakDelegateCollection source, Delegate add)
        {
            if (source == null)
                source = new WeakDelegateCollection();
            source.Add(new WeakDelegate(add));
            return source;
        }

        /// <summary>
        /// Removes a weak delegate from a collection of delegates
        /// </summary>
        /// <param name="source">The collection of delegates</param>
        /// <param name="remove">The delegate to remove from the collection</param>
        /// <returns></returns>
        public static WeakDelegateCollection Remove(WeakDelegateCollection source, Delegate remove)
        {
            // Matching is by method and target object equality, not by delegate identity, so an
            // equal delegate created elsewhere also removes the entry.
            if (source == null)
                return null;
            for (int i = 0; i < source.Count; i++)
            {
                // Every matching entry is removed, so a handler added twice is removed entirely by
                // one call.
                if (source[i].Method == remove.Method && object.Equals(remove.Target, source[i].Target.Target))
                {
                    source.RemoveAt(i);
                    // Step back after RemoveAt so the element shifted into slot i is not skipped.
                    i--;
                }
            }
            // An empty collection becomes null so the owning table can drop or replace its entry.
            if (source.Count == 0)
                return null;
            return source;
        }

        public static void Invoke(WeakDelegateCollection source, object sender, EventArgs e)
        {
            if (source == null)
                return;

            // Handlers whose target has been collected are pruned during the same pass that fires
            // the rest.
            WeakDelegate[] snapshot = source.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                // Invoke returns false only for a dead target; a handler that throws stops the
                // loop and leaves later handlers uncalled.
                if (!snapshot[i].Invoke(sender, e))
                {
                    source.Remove(snapshot[i]);
                }
            }
        }
    }

#endregion

#region WeakDelegate

    /// <summary>
    /// Implements a virtual delegate that doesn't indefinately keep the 
    /// original subscriber object alive or cause circular reference and
    /// memory leaks.
    /// </summary>
    public class WeakDelegate
    {
        private WeakReference target = null;
        private System.Reflection.MethodBase method = null;
        // a compiler-made closure, which only the delegate refers to, lives as long as this entry
        private object closure = null;

        public WeakReference Target
        {
            get { return target; }
        }
        
        public System.Reflection.MethodBase Method
        {
            get { return method; }
        }

        /// <summary>
        /// A null delegate leaves target null, and a later Invoke on this entry then throws.
        /// </summary>
        public WeakDelegate(Delegate del)
        {
            if (del != null)
            {
                method = del.Method;
                // Only the target is held weakly; the MethodBase is held strongly, which does not
                // keep the subscriber alive. A closure's target is also held strongly, else it
                // would be collected while subscribed.
                target = new WeakReference(del.Target);
                if (del.Target != null && Attribute.IsDefined(del.Target.GetType(), typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)))
                    closure = del.Target;
            }
        }

        public bool Invoke(object sender, EventArgs e)
        {
            bool wasInvoked = false;
            try
            {
                // IsAlive is checked before the call, so the target is not touched once it has
                // been collected.
                if (!target.IsAlive)
                {
                    wasInvoked = false;
                }
                else
                {
                    wasInvoked = true;
                    object[] o = new object[] { sender, e };
                    // The handler is called through reflection, so it must take exactly (object,
                    // EventArgs-compatible) parameters; any exception it throws comes back wrapped
                    // in TargetInvocationException.
                    method.Invoke(target.Target, o);                    
                }
            }
            catch (Exception excp)
            {
                throw excp;
            }
            return wasInvoked;
        }
    }

#endregion

#region EventHandlerSet

    public class EventHandlerSet : IDisposable
    {
        protected Hashtable m_events = new Hashtable();

        /// <summary>
        /// Returns null when the key has no handlers.
        /// </summary>
        public virtual WeakDelegateCollection this[object eventKey]
        {
            get { return (WeakDelegateCollection)m_events[eventKey]; }
            set { m_events[eventKey] = value; }
        }

        public void AddHandler(object eventKey, Delegate handler)
        {
            // Append creates the collection on first use, so a key needs no registration before
            // AddHandler.
            m_events[eventKey] = WeakDelegateCollection.Append((WeakDelegateCollection)m_events[eventKey], handler);
        }

        public void RemoveHandler(object eventKey, Delegate handler)
        {
            // Remove returns null once the last handler is gone, which stores null under the key.
            m_events[eventKey] = WeakDelegateCollection.Remove((WeakDelegateCollection)m_events[eventKey], handler);
        }

        public virtual void FireEvent(object eventKey, object sender, EventArgs e)
        {
            WeakDelegateCollection delegates = (WeakDelegateCollection)m_events[eventKey];
            if (delegates != null)
            {
                WeakDelegateCollection.Invoke(delegates, sender, e);
                // Once every target has died, the key is dropped so the table does not keep empty
                // lists.
                if (delegates.Count == 0)
                    m_events.Remove(eventKey);
            }
            else
                m_events.Remove(eventKey);
        }

        public void Dispose()
        {
            m_events = null;
        }
    }

#endregion

#region EventHub

    /// <summary>
    /// A process-wide static facade over one lazily created instance; framework events and
    /// string-named custom events live in separate tables, so the same name used in both never
    /// collides.
    /// </summary>
    public class EventHub : IDisposable
    {
        private EventHandlerSet events = new EventHandlerSet();
        private EventHandlerSet customEvents = new EventHandlerSet();
        private static object instance = null;
        private static object syncLock = new object();

        /// <summary>
        /// Return a reference to the singleton instance.  Generate instance if the object doesn't exit
        /// </summary>

        private static EventHub GetSingleton
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock on every access
                // once the instance exists.
                if (instance == null)
                {
                    lock (syncLock)
                    {
                        if (instance == null)
                            instance = new EventHub();
                    }
                }
                return instance as EventHub;
            }
        }

        /// <summary>
        /// Always release the instance upon disposal of the object
        /// </summary>

        private static void ReleaseSingleton()
        {
            // A later GetSingleton call that finds no instance creates a new one.
            lock (syncLock)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Dispose clears the static instance as well as this object's tables.
        /// </summary>
        public void Dispose()
        {
            ReleaseSingleton();
            events = null;
            customEvents = null;
        }

        public static void AddHandler(FrameworkEvent eventType, Delegate handler)
        {
            GetSingleton.events.AddHandler(eventType, handler);
        }

        public static void AddHandler(string eventType, Delegate handler)
        {
            GetSingleton.customEvents.AddHandler(eventType, handler);
        }

        public static void RemoveHandler(FrameworkEvent eventType, Delegate handler)
        {
            GetSingleton.events.RemoveHandler(eventType, handler);
        }

        public static void RemoveHandler(string eventType, Delegate handler)
        {
            GetSingleton.customEvents.RemoveHandler(eventType, handler);
        }

        public static void Fire(object sender, FrameworkEvent eventType, EventArgs e)
        {
            GetSingleton.events.FireEvent(eventType, sender, e);
        }

        public static void Fire(object sender, string eventType, EventArgs e)
        {
            GetSingleton.customEvents.FireEvent(eventType, sender, e);
        }
    }
#endregion

}
