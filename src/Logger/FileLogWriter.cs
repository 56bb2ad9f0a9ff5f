using System.IO;
using System.Xml.Serialization;
using Pelmemex.VelnoRia.Common;

namespace Logger
    {
    /// <summary>
    /// Streams out content from log events to a file via a
    /// StreamWriter.
    /// <br />
    /// Config ("path", "@<see cref="Logger.Logger.SessionLogName"/>)
    /// determines the absolute or relative path of the file
    /// where log content is output. A relative path is calculated
    /// with respect to the application root directory of
    /// the executable of the current application domain.
    /// <br />
    /// The configuration/value pair
    /// ("mode", "<b>overwrite</b>') determines if every time
    /// a logger is opened the log is clobbered or content is
    /// appended. The default behavior is to NOT overwrite.
    /// </summary>
    public class FileLogWriter : StreamLogWriter
        {
        private bool append;

        public bool Append
            {
            get { return append; }
            set { append = value; }
            }

        /// <summary>
        /// Opens a StreamWriter, calculates a real path for the
        /// log destination. Determines if the file will be appended
        /// or overwritten.<br />
        /// Config ("path", "@<see cref="Logger.Logger.SessionLogName"/>)
        /// determines the absolute or relative path of the file
        /// where log content is output. A relative path is calculated
        /// with respect to the application root directory of
        /// the executable of the current application domain.<br />
        /// The configuration/value pair
        /// ("mode", "<b>overwrite</b>') determines if every time
        /// a logger is opened the log is clobbered or content is
        /// appended. The default behavior is to NOT overwrite.
        /// </summary>
        public override void Open()
            {
            string s;
            bool append = true;
            // Keys are case-insensitive, but the value must be exactly "overwrite". Any other
            // value, or no "mode" key, appends.
            if (ProcessedConfigurations.TryGetValue("mode", out s) && s == "overwrite")
                {
                append = false;
                }
            string path;
            if (!ProcessedConfigurations.TryGetValue("path", out path))
                {
                // With no "path" key every Open picks a new random file name, so nothing is
                // appended across sessions.
                path = Path.GetRandomFileName() + ".txt";
                }

            // The directory is created first because StreamWriter fails when the folder is
            // missing. CreateDirectory does nothing if the folder exists.
            string dir = GetLogDirectory(path);
            Directory.CreateDirectory(dir);
            try
                {
                sw = new StreamWriter(Path.Combine(dir, Path.GetFileName(path)), append);
                }
            catch
                {
                // When the first path cannot be opened, it falls back to "alternatepath", or else
                // to a random "-Log.txt" name.
                if (!ProcessedConfigurations.TryGetValue("alternatepath", out path))
                    {
                    path = Path.GetRandomFileName() + "-Log.txt";
                    }

                dir = GetLogDirectory(path);
                Directory.CreateDirectory(dir);
                try
                    {
                    sw = new StreamWriter(Path.Combine(dir, Path.GetFileName(path)), append);
                    }
                catch
                    {
                    // Both attempts failed. The writer stays closed with IsOpen false, and no
                    // exception from StreamWriter reaches the caller.
                    base.Close();
                    return;
                    }                
                }
            // The open flag is set only after sw exists, so IsOpen being true implies sw is not
            // null.
            base.Open();
            }

        private string GetLogDirectory(string destination)
            {
            string d = destination;
            if (!Path.IsPathRooted(destination))
                {
                d = Path.GetFullPath(Path.Combine(XML_FILE_PATH.ConfigPrefixPath, destination));
                }

            return Path.GetDirectoryName(d);
            }

        /// <summary>
        /// Closes parent. Closes StreamWriter.
        /// </summary>
        public override void Close()
            {
            if (IsOpen)
                {
                base.Close();
                }
            // sw is closed even when IsOpen is already false. A second Close calls
            // StreamWriter.Close again, which is harmless.
            if (sw != null)
                {
                sw.Close();
                }
            }

        /// <summary>
        /// If the destination is open, the current content
        /// is then flushed.
        /// </summary>
        public override void Flush()
            {
            // Flush does nothing when the writer is closed or was never opened.
            if (IsOpen && sw != null)
                {
                sw.Flush();
                }
            }
        }
    }
