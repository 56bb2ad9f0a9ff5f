/*
 * The base reagent whose virtual hooks subclasses override; by default they return TestName, false
 * and an empty string.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class Reagent : Chemitry
    {
        public virtual string GetTypeName()
        {
            return TestName;
        }

        public virtual bool SetTypeByName(string typeName)
        {
            return false;
        }

        public virtual string GetProbeTypeName()
        {
            return "";
        }

        public virtual bool IsReagentDefined()
        {
            bool bValid = true;
            // Null and empty names fail this check; a name of only whitespace passes.
            if (this.Name == null || this.Name.Length < 1)
            {
                bValid = false;
            }

            return bValid;
        }
    }
}
