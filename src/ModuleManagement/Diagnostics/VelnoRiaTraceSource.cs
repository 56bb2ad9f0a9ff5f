/*
 * Wraps a System.Diagnostics TraceSource and flushes it after every trace call, so each message
 * reaches the listeners straight away.
 */
using System.Diagnostics;

namespace ModuleManagement.Diagnostics
{
    public class VelnoRiaTraceSource
    {
        private TraceSource m_traceSource;

        /// <summary>
        /// Leaves the source null, so the TraceSource property must be set before any trace method
        /// is called, or the call throws a NullReferenceException.
        /// </summary>
        public VelnoRiaTraceSource()
        {
        }

        public VelnoRiaTraceSource(TraceSource traceSource)
        {
            m_traceSource = traceSource;
        }

        public TraceSource TraceSource
        {
            get { return m_traceSource; }
            set { m_traceSource = value; }
        }

        public void TraceInformation(string szMessage)
        {
            m_traceSource.TraceInformation(szMessage);
            m_traceSource.Flush();
        }

        public void TraceData(TraceEventType type, int nID, object obj)
        {
            m_traceSource.TraceData(type, nID, obj);
            m_traceSource.Flush();
        }

        public void TraceEvent(TraceEventType type, int nID, string szMessage)
        {
            m_traceSource.TraceEvent(type, nID, szMessage);
            m_traceSource.Flush();
        }
    }
}
