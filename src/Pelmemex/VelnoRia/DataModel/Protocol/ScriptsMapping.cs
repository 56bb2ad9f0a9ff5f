using System.Collections;

namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    /// <summary>
    /// One instrument command of a translated protocol: its script ID, name and parameters.
    /// </summary>
    public class ScriptsMapping
    {
        public int iScriptID;
        public string ScriptName;
        public int iNumberOfParameters;
        public ArrayList ParameterList = new ArrayList();
    }
}
