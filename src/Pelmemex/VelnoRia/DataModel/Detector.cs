/*
 * A Reagent whose kind is stored as an eDetectorType (Test by default) and reported as its enum
 * name, with the probe type's name as its probe name. SetTypeByName parses a name without regard
 * to case and returns false on failure, leaving detectorType unchanged.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class Detector:Reagent
    {
        public eDetectorType detectorType;
        public ProbeType probeType;

        public Detector() : base()
        {
            detectorType = eDetectorType.Test;
        }

        public override string GetTypeName()
        {
            return detectorType.ToString();
        }

        public override string GetProbeTypeName()
        {
            if (probeType != null)
            {
                return probeType.Name;
            }
            else
            {
                // With no probe type assigned the probe name is the empty string, so lookups by a
                // real probe name never match this detector.
                return "";
            }
        }

        public override bool SetTypeByName(string typeName)
        {
            bool bResult=false;
            try
            {
                // Enum.Parse also accepts a numeric string, so a number such as "7" parses without
                // error even when no member has that value.
                detectorType= (eDetectorType)Enum.Parse(typeof(eDetectorType), typeName, true);
                bResult = true;
            }
            catch (Exception)
            {
            }
            return bResult;
        }
    }
}
