/*
 * Keeps the process-wide writers and named contexts. CreateWriter copies the caller's settings and
 * builds a processed copy in which "@SessionLogName" is replaced. It then opens the writer and
 * registers it. Write attaches to an event every context that lists the current thread or any
 * thread. It then hands the event to each open, active writer whose sections fit. Close empties
 * the list.
 */
using System.Collections.Generic;
using System.Threading;
using Pelmemex.VelnoRia.Common;

namespace Logger
    {
    /// <summary>
    /// Facade of the log framework: creates the writers, computes their processed configuration,
    /// keeps the named contexts and hands each event to the writers that are active for it.
    /// </summary>
    public static class Logger
        {
        private static List<LogWriter> writers = new List<LogWriter>();
        private static Dictionary<string, LogContext> contexts = new Dictionary<string, LogContext>();
        /// <summary>
        /// Composed once, on first use of the class, from the machine name, "Log" and "txt" with a
        /// time stamp at the front, so every writer in the process shares it.
        /// </summary>
        private static string sessionLogName = Utilities.ComposeFileName(System.Environment.MachineName, "Log", "txt", Utilities.eTimeStamp.eTimeStampAtFront);

        /// <summary>
        /// File name of this session's log; a configuration value "@SessionLogName" stands for it.
        /// </summary>
        public static string SessionLogName
            {
            get { return sessionLogName; }
            // A new name reaches only configurations processed later; open writers keep the old
            // path until UpdateWriter reopens them.
            set { sessionLogName = value; }
            }

        public static List<LogWriter> Writers { get { return writers; } }

        /// <summary>
        /// Creates a writer with the given configuration, opens it and adds it to the writers.
        /// </summary>
        public static T CreateWriter<T>(ConfigurationDictionary config) where T : LogWriter, new()
            {
            T writer = new T();
            if (config != null)
                {
                foreach (KeyValuePair<string, string> pair in config)
                    {
                    writer.Configurations[pair.Key] = pair.Value;
                    }
                }
            // Raw values stay in Configurations so UpdateWriter can reprocess them;
            // "Log/@SessionLogName" becomes "Log/" plus the session name here.
            writer.ProcessedConfigurations = ProcessConfigurations(writer.Configurations);
            writer.Open();
            lock (writers)
                {
                writers.Add(writer);
                }
            return writer;
            }

        /// <summary>
        /// Re-reads the writer's configuration; reopens it when the processed values changed.
        /// </summary>
        public static void UpdateWriter(LogWriter writer)
            {
            ConfigurationDictionary processed = ProcessConfigurations(writer.Configurations);
            // The writer decides whether the change matters; if it says no, it keeps its old
            // processed values.
            if (writer.RequiresUpdate(writer.ProcessedConfigurations, processed))
                {
                writer.Close();
                writer.ProcessedConfigurations = processed;
                writer.Open();
                }
            }

        private static ConfigurationDictionary ProcessConfigurations(ConfigurationDictionary config)
            {
            ConfigurationDictionary processed = new ConfigurationDictionary();
            foreach (KeyValuePair<string, string> pair in config)
                {
                // A plain replace on every value, so the token may stand anywhere and repeat; null
                // values stay null.
                processed[pair.Key] = pair.Value == null ? null : pair.Value.Replace("@SessionLogName", sessionLogName);
                }
            return processed;
            }

        /// <summary>
        /// Opens a section in the named context for the current thread.
        /// </summary>
        public static void Begin(string context, string section)
            {
            LogContext ctx = GetContext(context);
            ctx.Add();
            ctx.Begin(section);
            }

        /// <summary>
        /// Closes the innermost section of the named context.
        /// </summary>
        public static void End(string context)
            {
            LogContext ctx = GetContext(context);
            ctx.End();
            // The context is removed only when its last section closes, so Begin and End must pair
            // up; its dictionary entry stays either way.
            if (ctx.ContextSections.Count == 0)
                {
                ctx.Remove();
                }
            }

        public static LogContext GetContext(string name)
            {
            lock (contexts)
                {
                LogContext ctx;
                // An unknown name creates and stores a context that stays for the rest of the
                // process.
                if (!contexts.TryGetValue(name, out ctx))
                    {
                    ctx = new LogContext(name);
                    contexts.Add(name, ctx);
                    }
                return ctx;
                }
            }

        public static void Write(LogEvent ev)
            {
            LogThreadID id = new LogThreadID(Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.Name);
            lock (contexts)
                {
                foreach (LogContext ctx in contexts.Values)
                    {
                    if (ctx.ThreadIDs.Contains(id) || ctx.ThreadIDs.Contains(LogThreadID.Any))
                        {
                        ev.Contexts.Add(ctx);
                        }
                    }
                }
            // Writers are collected under the lock but written outside it, so a slow writer does
            // not hold up CreateWriter or Close.
            foreach (LogWriter writer in ActiveWriters(ev.ActivationSection))
                {
                writer.Write(ev);
                }
            }

        public static void Write(LogHeader header)
            {
            foreach (LogWriter writer in ActiveWriters(null))
                {
                writer.Write(header);
                }
            }

        private static List<LogWriter> ActiveWriters(string section)
            {
            List<LogWriter> active = new List<LogWriter>();
            lock (writers)
                {
                foreach (LogWriter writer in writers)
                    {
                    // A writer has to be open and active, globally or on its own; a null section
                    // skips the ActivationSections check.
                    if (writer.IsOpen && (writer.IsGlobalActive || writer.IsActive)
                        && (section == null || writer.ActivationSections.Contains(section)))
                        {
                        active.Add(writer);
                        }
                    }
                }
            return active;
            }

        /// <summary>
        /// Closes and drops every writer.
        /// </summary>
        public static void Close()
            {
            lock (writers)
                {
                foreach (LogWriter writer in writers)
                    {
                    writer.Close();
                    }
                // Until CreateWriter adds a writer, Write finds none and events go nowhere.
                writers.Clear();
                }
            }
        }
    }
