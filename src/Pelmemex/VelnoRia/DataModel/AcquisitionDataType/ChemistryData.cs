/*
 * Holds shared static tables of dyes, quenchers, probe types, detectors and active probe types,
 * and finds probe types and dyes by name with a linear scan. Every table starts null, and while a
 * table is null its lookup returns null.
 */
namespace Pelmemex.VelnoRia.DataModel.AcquisitionDataType
{
    using Pelmemex.VelnoRia.Common;
    using Pelmemex.VelnoRia.ErrorHandle;
    using System.Runtime.Serialization.Formatters.Soap;

    public class ChemistryData
    {
        public static Dye[] DyeArray = null;
        public static Quencher[] QuencherArray = null;
        public static ProbeType[] ProbeTypeArray = null;
        public static Detector[] DetectorArray = null;
        public static ActiveProbeType[] ActiveProbeTypeArray = null;

        public static ProbeType FindProbeType(string strProbeTypeName)
        {
            if (ProbeTypeArray == null)
            {
                return null;
            }

            for (int i = 0; i < ProbeTypeArray.Length; i++)
            {
                // The comparison is case-sensitive and culture-aware, and the scan stops at the
                // first matching name, so a later entry with the same name is never returned.
                if (string.Compare(strProbeTypeName, ProbeTypeArray[i].Name) == 0)
                {
                    return ProbeTypeArray[i];
                }
            }

            return null;
        }

        public static Dye FindDye(string strDyeName)
        {
            if (DyeArray == null)
            {
                return null;
            }

            for (int i = 0; i < DyeArray.Length; i++)
            {
                // Same rule as the probe-type lookup: the first dye whose name matches exactly
                // wins, and no match gives null.
                if (string.Compare(strDyeName, DyeArray[i].Name) == 0)
                {
                    return DyeArray[i];
                }
            }

            return null;
        }
    }

    public class ActiveProbeType
    {
        public ProbeType probeType;
        public double dExposureTimeInSec;
    }
}
