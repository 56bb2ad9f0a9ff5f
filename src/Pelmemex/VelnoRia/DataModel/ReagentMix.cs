/*
 * A mix of reagents that can be looked up by probe type name. Lookup skips null entries. The mix
 * counts as defined only when the array exists and every entry is non-null and itself defined.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
	public class ReagentMix : Chemitry
	{
        public Reagent[] ReagentArray;

        public Reagent GetReagent(string ProbeTypeName)
        {
            if (ReagentArray == null) return null;

            for(int i=0; i< ReagentArray.Length; i++)
            {
                if(ReagentArray[i] != null)
                {
                    if(ReagentArray[i].GetProbeTypeName() == ProbeTypeName)
                        return ReagentArray[i];
                }
            }

            return null;
        }


       public bool IsReagentMixDefined()
        {
            bool bDefined = true;
            if (ReagentArray == null) return false;

            // The loop stops at the first null or undefined reagent. An empty array counts as
            // defined.
            for (int i = 0; (i < ReagentArray.Length)&&(bDefined!=false); i++)
            {
                if (ReagentArray[i] == null || !ReagentArray[i].IsReagentDefined())
                {
                    bDefined = false;
                }
            }

            return bDefined;
        }
	}
}
