using System;
using System.Collections.Generic;
using System.Threading;

namespace Logger
    {
    /// <summary>
    /// One log record: time, the contexts of the writing thread, source, name, thread and content
    /// items (a <see cref="ContentElement"/> is written as name and value).
    /// </summary>
    public class LogEvent
        {
        private DateTime time = DateTime.Now;
        private List<LogContext> contexts = new List<LogContext>();
        private List<object> content = new List<object>();
        private string source;
        private string name;
        private string threadName = Thread.CurrentThread.Name;
        private int threadID = Thread.CurrentThread.ManagedThreadId;
        private string activationSection;
        private LogEventLevel level = LogEventLevel.Normal;

        public LogEvent(string source, string name, params object[] content)
            {
            this.source = source;
            this.name = name;
            if (content != null)
                {
                this.content.AddRange(content);
                }
            }

        public DateTime Time { get { return time; } set { time = value; } }
        public List<LogContext> Contexts { get { return contexts; } }
        public List<object> Content { get { return content; } }
        public string Source { get { return source; } }
        public string Name { get { return name; } }
        public string ThreadName { get { return threadName; } }
        public int ThreadID { get { return threadID; } }
        public LogEventLevel Level { get { return level; } set { level = value; } }

        /// <summary>
        /// Section key (e.g. a <see cref="KnownLogActivations"/> name); null writes to every writer.
        /// </summary>
        public string ActivationSection { get { return activationSection; } set { activationSection = value; } }
        }

    /// <summary>
    /// A titled block of text written between star borders.
    /// </summary>
    public class LogHeader
        {
        private string name;
        private string header;

        public LogHeader(string name, string header)
            {
            this.name = name;
            this.header = header ?? "";
            }

        public string Name { get { return name; } }
        public string Header { get { return header; } }
        }

    /// <summary>
    /// A named value in the content of a <see cref="LogEvent"/>.
    /// </summary>
    public class ContentElement
        {
        private string name;
        private object value;

        public ContentElement(string name, object value)
            {
            this.name = name;
            this.value = value;
            }

        public string Name { get { return name; } }
        public object Value { get { return value; } }
        }

    /// <summary>
    /// Configuration items captured for a process (application, OS, user, machine...).
    /// </summary>
    [Serializable]
    public class LogProcessConfiguration
        {
        private string[] items;

        public LogProcessConfiguration(params string[] items)
            {
            this.items = items ?? new string[0];
            }

        public string[] Items { get { return items; } }

        public override string ToString()
            {
            return string.Join("; ", items);
            }
        }

    /// <summary>
    /// Configuration items captured for one tag scope (class, module, method...).
    /// </summary>
    [Serializable]
    public class LogTaggedConfiguration : LogProcessConfiguration
        {
        private string tag;

        public LogTaggedConfiguration(string tag, params string[] items)
            : base(items)
            {
            this.tag = tag;
            }

        public string Tag { get { return tag; } }

        public override string ToString()
            {
            return tag + ": " + base.ToString();
            }
        }
    }
