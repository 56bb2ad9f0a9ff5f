using System.Collections.Generic;
using System.Threading;

namespace Logger
    {
    /// <summary>
    /// A named logging context. It holds its own list of thread activations and a stack of nested
    /// sections, with the innermost section on top.
    /// </summary>
    public class LogContext
        {
        private string name;
        private List<LogThreadID> threadIDs = new List<LogThreadID>();
        private Stack<LogContextSection> contexts = new Stack<LogContextSection>();

        public string Name { get { return name; } }

        internal List<LogThreadID> ThreadIDs { get { return threadIDs; } }

        public Stack<LogContextSection> ContextSections { get { return contexts; } }

        public LogContext(string name)
            {
            this.name = name;
            }

        /// <summary>
        /// Not to be used directly.
        /// <seealso cref="Logger.Logger.Begin"/>
        /// </summary>
        /// <param name="section">The name of the new log context section.</param>
        public void Begin(string section)
            {
            LogContextSection context;
            // The push is under the same lock that End takes, so concurrent Begin and End calls
            // cannot interleave on the stack.
            lock (contexts)
                {
                context = new LogContextSection(section);
                contexts.Push(context);
                }
            }

        public void End()
            {
            lock (contexts)
                {
                // Ending with no open section does nothing, where Stack.Pop would throw
                // InvalidOperationException.
                if (contexts.Count > 0)
                    {
                    contexts.Pop();
                    }
                }
            }

        public void End(int levels)
            {
            lock (contexts)
                {
                // Pops at most this many sections. Levels beyond the stack depth are ignored, and
                // zero or a negative count pops nothing.
                for (int i = 0; i < levels; i++)
                    {
                    if (contexts.Count > 0)
                        {
                        contexts.Pop();
                        }
                    }
                }
            }

        /// <summary>
        /// Adds the current thread to the list of activations
        /// (only for this context section).
        /// </summary>
        public void Add()
            {
            Add(Thread.CurrentThread);
            }

        /// <summary>
        /// Removes the current thread from the list of activations
        /// (only for this context section).
        /// </summary>
        public void Remove()
            {
            Remove(Thread.CurrentThread);
            }

        /// <summary>
        /// Adds the thread to the list of activations
        /// (only for this context section).
        /// </summary>
        /// <param name="thread">The thread to be added.</param>
        public void Add(Thread thread)
            {
            Add(thread.ManagedThreadId);
            }

        /// <summary>
        /// Removes the thread from the list of activations
        /// (only for this context section).
        /// </summary>
        /// <param name="thread">The thread to be removed.</param>
        public void Remove(Thread thread)
            {
            Remove(thread.ManagedThreadId);
            }

        /// <summary>
        /// Adds the thread with the specified ID to the
        /// list of activations (only for this context section).
        /// </summary>
        /// <param name="threadID">The thread ID.</param>
        public void Add(int threadID)
            {
            // Contains uses LogThreadID equality, which treats two entries as equal when either
            // the ID or the name matches.
            LogThreadID id = new LogThreadID(threadID, null);
            if (!threadIDs.Contains(id))
                {
                threadIDs.Add(id);
                }
            }

        /// <summary>
        /// Removes the thread with the specified ID from the
        /// list of activations (only for this context section).
        /// </summary>
        /// <param name="threadID">The thread ID.</param>
        public void Remove(int threadID)
            {
            LogThreadID id = new LogThreadID(threadID, null);
            if (threadIDs.Contains(id))
                {
                threadIDs.Remove(id);
                }
            }

        /// <summary>
        /// Adds the thread with the specified name to the
        /// list of activations (only for this context section).
        /// </summary>
        /// <param name="name">The thread name.</param>
        public void Add(string name)
            {
            // "*" maps to the shared wildcard entry, whose ID is 0. Any other name gets ID -1,
            // which stands for no thread ID.
            LogThreadID id = name == "*" ?
                LogThreadID.Any :
                new LogThreadID(-1, name);

            if (!threadIDs.Contains(id))
                {
                threadIDs.Add(id);
                }
            }

        /// <summary>
        /// Removes the thread with the specified name from the
        /// list of activations (only for this context section).
        /// </summary>
        /// <param name="name">The thread name.</param>
        public void Remove(string name)
            {
            LogThreadID id = name == "*" ?
                LogThreadID.Any :
                new LogThreadID(-1, name);

            // Removing an entry that is not present does nothing.
            if (threadIDs.Contains(id))
                {
                threadIDs.Remove(id);
                }
            }
        }
}
