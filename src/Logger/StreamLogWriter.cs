using System.Text;
using System;

namespace Logger
    {
    /// <summary>
    /// This class can stream out log event content to text
    /// format via an object of a class that inherits the
    /// <see cref="System.IO.TextWriter"/> class.
    /// </summary>
    public class StreamLogWriter : LogWriter
        {
        private string separator = "; ";

        /// <summary>
        /// The stream writer.
        /// </summary>
        protected System.IO.StreamWriter sw;

        /// <summary>
        /// If AlwaysFlush is enabled, the Flush method will be called
        /// any time Write is called for LogEvents or LogHeaders.
        /// </summary>
        private static bool alwaysFlush = true;

        /* OVERRIDES */

        /// <summary>
        /// Returns the separator string that is used when an event is
        /// serialized. This helps viewers to distinguish the event
        /// name from the source name, etc.
        /// </summary>
        public string Separator
            {
            get { return separator; }
            set { separator = value; }
            }

        /// <summary>
        /// Writes a LogEvent out to the destination. This is the heart
        /// of the behavior that differentiates destinations. This particular
        /// LogWriter writes the LogEvent out in a formatted fashion via a
        /// text stream.
        /// </summary>
        /// <param name="ev">The LogEvent to be written.</param>
        public override void Write(LogEvent ev)
            {
            // Line layout: [time]; contexts; source; name; thread; content items, with every "; "
            // being the Separator value.
            StringBuilder sb = new StringBuilder();
            // In a custom format ':' is replaced by the current culture's time separator. The
            // brackets, '-' and '@' are copied as written.
            sb.Append(ev.Time.ToString("[yyyy-MM-dd@HH:mm:ss]"));
            sb.Append(separator);
            for (int i = 0; i < ev.Contexts.Count; i++)
                {
                LogContext context = ev.Contexts[i];

                sb.Append(context.Name);

                if (context.ContextSections.Count > 0)
                    {
                    sb.Append('.');
                    // Stack.ToArray returns items in pop order, top first. Walking it backwards
                    // writes the outermost section first, so sections pushed A then B print as
                    // "Ctx.A.B".
                    LogContextSection[] sections = context.ContextSections.ToArray();
                    for (int j = sections.Length - 1; j >= 0; j--)
                        {
                        LogContextSection section = sections[j];
                        sb.Append(section.Name);
                        if (j > 0)
                            {
                            sb.Append(".");
                            }
                        }
                    }

                // Several contexts are joined with ':', for example "Ctx1.A:Ctx2".
                if (i < ev.Contexts.Count - 1)
                    {
                    sb.Append(":");
                    }
                }
            // A null source drops both the field and its separator, so the number of fields on a
            // line is not fixed.
            if (ev.Source != null)
                {
                sb.Append(separator);
                sb.Append(ev.Source);
                }
            sb.Append(separator);
            sb.Append(ev.Name);
            sb.Append(separator);
            // The thread name is preferred; the numeric ID is written only for unnamed threads.
            if (ev.ThreadName == null)
                {
                sb.Append(ev.ThreadID);
                }
            else
                {
                sb.Append(ev.ThreadName);
                }
            sb.Append(separator);
            for (int i = 0; i < ev.Content.Count; i++)
                {
                object dataItem = ev.Content[i];
                // A ContentElement becomes two fields, name then value. Any other item is written
                // through its ToString.
                if (dataItem is ContentElement)
                    {
                    ContentElement ce = dataItem as ContentElement;
                    sb.Append(ce.Name);
                    sb.Append(separator);
                    sb.Append(ce.Value);
                    }
                else
                    {
                    sb.Append(dataItem);
                    }
                if (i < ev.Content.Count - 1)
                    {
                    sb.Append(separator);
                    }
                }

            // sw is never assigned in this class; a subclass such as FileLogWriter must open it
            // before the first Write.
            sw.WriteLine(sb.ToString());

            if (alwaysFlush)
                {
                sw.Flush();
                }
            }

        /// <summary>
        /// Writes a LogHeader out to the destination.
        /// This method is the opposite of Read(LogReader).
        /// </summary>
        /// <param name="header">The LogHeader to be written.</param>
        public override void Write(LogHeader header)
            {
            int charCount = 0;
            int maxCharCount = 0;
            // Measures the longest header line to size the star borders. An empty header gives 0
            // and a 10-star border.
            for (int i = 0; i < header.Header.Length; i++)
                {
                if (header.Header[i] == '\n'
                    || i == header.Header.Length - 1)
                    {
                    maxCharCount = Math.Max(charCount, maxCharCount);
                    charCount = 0;
                    }
                else
                    {
                    charCount++;
                    }
                }
            StringBuilder sb = new StringBuilder();
            // The border is 10 stars wider than the measured line length.
            for (int i = 0; i < maxCharCount + 10; i++)
                {
                sb.Append('*');
                }
            sb.AppendLine();
            sb.AppendLine();
            sb.Append("      ");
            sb.Append(header.Name);
            sb.AppendLine();
            sb.Append(header.Header);
            sb.AppendLine();
            sb.AppendLine();
            for (int i = 0; i < maxCharCount + 10; i++)
                {
                sb.Append('*');
                }
            sb.AppendLine();
            // Write rather than WriteLine, because the block already ends with a line break.
            sw.Write(sb.ToString());

            if (alwaysFlush)
                {
                sw.Flush();
                }
            }
        }
    }
