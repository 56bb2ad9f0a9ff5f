using System;

namespace Logger
    {
    /// <summary>
    /// To represent a particular thread,
    /// where either the thread ID or the name may be provided.
    /// </summary>
    internal struct LogThreadID : IEquatable<LogThreadID>
        {
        public int ID;
        public string Name;

        /// <summary>
        /// Wildcard entry. LogWriter.IsActive treats its presence as active for every thread.
        /// </summary>
        public static LogThreadID Any = new LogThreadID(0, "*");

        public override bool Equals(object obj)
            {
            return (obj != null) && (obj is LogThreadID) &&
                Equals((LogThreadID)obj);
            }

        /// <summary>
        /// One hash code for every entry: Equals matches on the ID or on the name, so two equal
        /// entries may differ in either.
        /// </summary>
        public override int GetHashCode()
            {
            return 0;
            }

        public bool Equals(LogThreadID other)
            {
            // Equal when the IDs match or the (non-null) names match, so a name-only entry with
            // ID -1 can match a thread carrying that name.
            return other.ID == ID || (Name != null && other.Name == Name);
            }

        public LogThreadID(int id, string name)
            {
            ID = id;
            Name = name;
            }
        }
    }
