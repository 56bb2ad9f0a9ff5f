/*
 * Names one section on a LogContext's stack. StreamLogWriter prints these names joined by dots,
 * oldest first.
 */
namespace Logger
    {
    public class LogContextSection
        {
        private string name;

        public string Name { get { return name; } }

        public LogContextSection(string name)
            {
            this.name = name;
            }
        }
    }
