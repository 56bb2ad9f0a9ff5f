/*
 * Declares a serializable chemistry element with three ID strings, static checks that sort a name
 * into the reference or data-name groups, and a subclass pairing a sample with reagent mixes.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class Chemitry : Element
    {
        public const string ReferenceName = "Reference";
        public const string UnknownName = "Unknown";
        public const string TestName = "Test";
        public string CompareRefID;
        public string CompareRefToID;
        public string IDKey;

        public static bool IsReferenceName(string typeName)
        {
            if (typeName == null) return false;
            if (typeName == Chemitry.ReferenceName) return true;
            return false;
        }

        /// <summary>
        /// True only for the exact names Unknown or Test; null gives false.
        /// </summary>
        public static bool IsDataName(string dataName)
        {
            if (dataName == null) return false;
            if (dataName == Chemitry.UnknownName || dataName == Chemitry.TestName) return true;
            return false;
        }
        public static double DefaultRelativeConcentration()
        {
            return 1.0;
        }
    }

    //***********************************************************

    [Serializable]
    public class SampleReagentMix : Chemitry
    {
        public Sample sample;
        public ReagentMix[] ReagentMixArray;
    }
}
