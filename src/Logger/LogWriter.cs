using System.Collections.Generic;
using System.Threading;
using Pelmemex.VelnoRia.Common;
using System;

namespace Logger
    {
    /// <summary>
    /// This class represents one <b>log destination</b>, for example,
    /// a log file, a DB table, a log console or a fax number.<br />
    /// It is the base class for all classes that will write log records
    /// (instances of <see cref="LogEvent"/>)
    /// and headers (instances of <see cref="LogHeader"/>) to log readers.
    /// Developers may inherit from this class to extend the possible
    /// destinations for log records.
    /// </summary>
    public class LogWriter
        {
        /// <summary>
        /// The list of threads that have "IsActive" set to <c>true</c>.
        /// </summary>
        private List<LogThreadID> threadActivations = new List<LogThreadID>();

        /// <summary>
        /// Holds the last-known correct settings for this log writer.
        /// Initialized to the empty collection.
        /// </summary>
        private ConfigurationDictionary configurations = new ConfigurationDictionary();

        /// <summary>
        /// The list of activation section names (such as
        /// "Administration" or "ExperimentStatus", or similar).
        /// <br />
        /// <c>IsActive</c> of this log writer is <c>true</c>
        /// if this list has an item that equals the activation section
        /// name <see cref="LogEvent.ActivationSection">associated with a <see cref="LogEvent"/></see>
        /// of this log writer.
        /// <seealso cref="IsActive"/>
        /// </summary>
        protected List<string> activationSections = new List<string>();
        
        /* PROPERTIES */

        private bool isOpen;

        /// <summary>
        /// <c>true</c> means this log writer is ready for service;
        /// <c>false</c> means not;
        /// </summary>
        public bool IsOpen { get { return isOpen; } }

        private LogWriterConfigurationTrigger configurationTrigger;

        /// <summary>
        /// Determines what event type causes this log writer
        /// to re-examine the configuration settings - see
        /// <see cref="Configurations"/>.
        /// </summary>
        public LogWriterConfigurationTrigger ConfigurationTrigger
            {
            get { return configurationTrigger; }
            set { configurationTrigger = value; }
            }

        private bool isGlobalActive;

        /// <summary>
        /// Determines whether this log writer is <b>globally</b> activated.
        /// This means that if new threads are created,
        /// there is no need to call <see cref="AddThreadActivation"/>.
        /// The alternative way to activate a log writer is thread-
        /// (or thread-group-) specific: <see cref="AddThreadActivation(string)"/>
        /// and <see cref="AddThreadActivation(int)"/>.
        /// </summary>
        public bool IsGlobalActive
            {
            get { return isGlobalActive; }
            set { isGlobalActive = value; }
            }

        /// <summary>
        /// <c>true</c> means the current thread (the one
        /// from which the request is made) is on the list
        /// of thread activations;
        /// <c>false</c> means it isn't.
        /// </summary>
        public bool IsActive
            {
            get
                {
                bool isActive = false;
                // The probe carries this thread's managed ID and name, so entries stored by ID,
                // by name or by the setter all match it.
                LogThreadID id = new LogThreadID();
                id.ID = Thread.CurrentThread.ManagedThreadId;
                id.Name = Thread.CurrentThread.Name;
                lock (threadActivations)
                    {
                    // Active when this thread's ID, its name or the "*" wildcard is listed. IsGlobalActive
                    // is not consulted here.
                    isActive = threadActivations.Contains(id) ||
                        threadActivations.Contains(LogThreadID.Any);
                    }
                return isActive;
                }
            set
                {
                LogThreadID id;
                lock (threadActivations)
                    {
                    // The setter records both the name and the ID, so a later removal by either
                    // one can match this entry.
                    id = new LogThreadID();
                    id.Name = Thread.CurrentThread.Name;
                    id.ID = Thread.CurrentThread.ManagedThreadId;
                    // Setting false removes one matching entry. Setting true adds only when no
                    // equal entry exists, so repeated sets leave a single entry.
                    if (!value && threadActivations.Contains(id))
                        {
                        threadActivations.Remove(id);
                        }
                    if (value && !threadActivations.Contains(id))
                        {
                        threadActivations.Add(id);
                        }
                    }
                }
            }

        /// <summary>
        /// Adds a new thread by ID to the activation list.
        /// </summary>
        /// <param name="threadID">The thread ID.</param>
        public void AddThreadActivation(int threadID)
            {
            LogThreadID id;
            lock (threadActivations)
                {
                id = new LogThreadID();
                id.Name = null;
                id.ID = threadID;
                if (!threadActivations.Contains(id))
                    {
                    threadActivations.Add(id);
                    }
                }
            }

        /// <summary>
        /// Adds a new thread by name to the activation list.
        /// </summary>
        /// <param name="threadName">The thread name.</param>
        public void AddThreadActivation(string threadName)
            {
            LogThreadID id;
            lock (threadActivations)
                {
                id = new LogThreadID();
                id.Name = threadName;
                // "*" gets ID 0, the same values as LogThreadID.Any, so it satisfies the wildcard
                // check in IsActive. Other names use -1 as no ID.
                id.ID = threadName == "*" ? 0 : -1;
                if (!threadActivations.Contains(id))
                    {
                    threadActivations.Add(id);
                    }
                }
            }

        /// <summary>
        /// Removes a thread by ID from the activation list.
        /// </summary>
        /// <param name="threadID">The thread ID.</param>
        public void RemoveThreadActivation(int threadID)
            {
            LogThreadID id;
            lock (threadActivations)
                {
                id = new LogThreadID();
                id.Name = null;
                id.ID = threadID;
                if (threadActivations.Contains(id))
                    {
                    threadActivations.Remove(id);
                    }
                }
            }

        /// <summary>
        /// Removes a thread by name from the activation list.
        /// </summary>
        /// <param name="threadName">The thread name.</param>
        public void RemoveThreadActivation(string threadName)
            {
            LogThreadID id;
            lock (threadActivations)
                {
                id = new LogThreadID();
                id.Name = threadName;
                // The key must be built exactly as in AddThreadActivation(string), or Contains
                // will not find the stored entry.
                id.ID = threadName == "*" ? 0 : -1;
                if (threadActivations.Contains(id))
                    {
                    threadActivations.Remove(id);
                    }
                }
            }

        /// <summary>
        /// Adds one of the known predefined log activations to be
        /// tracked by this log writer.
        /// </summary>
        /// <param name="section">The activation to be tracked.</param>
        public void AddActivationSection(KnownLogActivations section)
            {
            // The enum member name becomes the section key, so KnownLogActivations.Fan and "Fan"
            // refer to the same entry.
            AddActivationSection(section.ToString());
            }

        /// <summary>
        /// Adds an activation to be tracked by this log writer.
        /// </summary>
        /// <param name="section">The activation to be tracked.</param>
        public void AddActivationSection(string section)
            {
            lock (activationSections)
                {
                // List.Contains compares strings ordinally and case-sensitively, so "fan" and
                // "Fan" are kept as two sections.
                if (!activationSections.Contains(section))
                    {
                    activationSections.Add(section);
                    }
                }
            }

        /// <summary>
        /// Removes a known predefined log activation from the
        /// list of sections to be tracked by this log writer.
        /// </summary>
        /// <param name="section">Log activation to be removed from log writer.</param>
        public void RemoveActivationSection(KnownLogActivations section)
            {
            RemoveActivationSection(section.ToString());
            }

        /// <summary>
        /// Removes an activation from the list of sections to be
        /// tracked by this log writer.
        /// </summary>
        /// <param name="section">Activation to be removed from log writer.</param>
        public void RemoveActivationSection(string section)
            {
            lock (activationSections)
                {
                // Removing a section that is not tracked does nothing.
                if (activationSections.Contains(section))
                    {
                    activationSections.Remove(section);
                    }
                }
            }

        /// <summary>
        /// Returns the live list. Changes made through it do not take the lock used by the methods
        /// above.
        /// </summary>
        internal List<LogThreadID> ThreadActivations { get { return threadActivations; } }

        /// <summary>
        /// The configuration of this log writer.
        /// </summary>
        public ConfigurationDictionary Configurations
            {
            get { return configurations; }
            }

        /// <summary>
        /// Holds dynamically calculated configuration content
        /// that may reference run-time items.
        /// </summary>
        private ConfigurationDictionary processedConfigurations;

        /// <summary>
        /// Holds dynamically calculated configuration content
        /// that may reference run-time items.
        /// </summary>
        internal ConfigurationDictionary ProcessedConfigurations
            {
            // This must be set before FileLogWriter.Open, which reads "mode", "path" and
            // "alternatepath" from it.
            get { return processedConfigurations; }
            set { processedConfigurations = value; }
            }

        /// <summary>
        /// The list of section identifiers that will be tracked by this log writer.
        /// </summary>
        internal List<string> ActivationSections { get { return activationSections; } }

        /* METHODS */

        /// <summary>
        /// Examines the content under both keys and decides
        /// if the two dictionaries differ.
        /// </summary>
        /// <param name="oldConfig">Dictionary 1.</param>
        /// <param name="newConfig">Dictionary 2.</param>
        /// <returns>
        /// <c>true</c> means the contents differ in some way;
        /// <c>false</c> means the contents are the same.
        /// </returns>
        public virtual bool RequiresUpdate
            (
            ConfigurationDictionary oldConfig,
            ConfigurationDictionary newConfig
            )
            {
            // A trigger of None reports no update regardless of how the contents differ.
            if (configurationTrigger == LogWriterConfigurationTrigger.None)
                {
                return false;
                }
            // Keys are matched through the dictionary's case-insensitive comparer, while values
            // are compared with case-sensitive string inequality. For example, "Path"="a" against
            // "path"="a" needs no update, but "a" against "A" does.
            foreach (string key in oldConfig.Keys)
                {
                if (!newConfig.ContainsKey(key))
                    {
                    return true;
                    }
                if (oldConfig[key] != newConfig[key])
                    {
                    return true;
                    }
                }
            // This second pass catches keys that exist only in newConfig. Keys missing from
            // newConfig were already caught above.
            foreach (string key in newConfig.Keys)
                {
                if (!oldConfig.ContainsKey(key))
                    {
                    return true;
                    }
                }
            return false;
            }

        /// <summary>
        /// More initialization steps before <see cref="Write(LogEvent)"/>
        /// can occur. Developers may over-ride this method for custom
        /// initialization tasks.
        /// </summary>
        public virtual void Open()
            {
            // The base class only sets the flag. FileLogWriter calls this after its StreamWriter
            // exists, so IsOpen stays false when opening fails.
            isOpen = true;
            }

        /// <summary>
        /// Clean-up steps. No re-write is allowed after this method
        /// has completed. Developers may over-ride this method for custom
        /// initialization tasks.
        /// </summary>
        public virtual void Close()
            {
            isOpen = false;
            }

        /// <summary>
        /// If the log writer uses any buffers, content should be
        /// written to persistent media when this method is called.
        /// </summary>
        public virtual void Flush()
            {
            }

        /// <summary>
        /// Every inherited log writer should overwrite this method
        /// to take care of writing this log event in some way to the
        /// log destination. This method does nothing in this base class.
        /// </summary>
        /// <param name="ev">The log event to be written.</param>
        public virtual void Write(LogEvent ev)
            {

            }

        /// <summary>
        /// Every inherited log writer should overwrite this method
        /// to take care of writing this log header in some way to the
        /// log destination. This method does nothing in this base class.
        /// </summary>
        /// <param name="header">The log header to be written.</param>
        public virtual void Write(LogHeader header)
            {

            }
        }
    }
