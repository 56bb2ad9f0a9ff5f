/*
 * Stores a name and a version string for an algorithm; the constructor sets both, and the Name and
 * Version properties read or replace them with no checks.
 */
namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public class CAlgorithmVersionInfo
    {
        private string m_strName;
        private string m_strVersion;

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public string Version
        {
            get { return m_strVersion; }
            set { m_strVersion = value; }
        }

        public CAlgorithmVersionInfo(string Name, string version)
        {
            m_strName = Name;
            m_strVersion = version;
        }
    }
}
