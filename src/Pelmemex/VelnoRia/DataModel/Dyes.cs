/*
 * Defines dyes with their wavelengths, filter bands, intensity targets and an exposure ratio, a
 * quencher subtype, and probe types pairing a reporter dye with a quencher. Two static comparisons
 * check dyes field by field over different field sets, and a deserialization hook repairs an
 * exposure ratio left unset by the stream.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class Dye : Element
    {
        [OptionalField]
        public double d60To20ExposureRatio = 1;

        public double dEmissionWaveLength;

        public double dExcitationWaveLength;

        public bool bCanBeUsedAsPassiveReference;

        public double dPassiveReferenceDefaultExposureTime;

        public double dTargetInitialUpperIntensity;

        public double dTargetInitialDesiredIntensity;

        public double dTargetInitialLowerIntensity;

        public double dEmissionFilterWaveLength;

        public double dEmissionFilterWaveBandwidth;

        public double dExcitationFilterWaveLength;

        public double dExcitationFilterWaveBandwidth;

        //*****************************************************************************************
        [OnDeserialized]
        private void Deserialize(StreamingContext sc)
        {
            // Formatter deserialization skips field initializers, so a stream without this
            // optional field leaves it at 0; any value below 0.1, including that 0, is reset to 1.
            if (this.d60To20ExposureRatio < 0.1f)	// Simple test for fields loaded correctly...
                this.d60To20ExposureRatio = 1;		// Fix this Dye...
        }

        /// <summary>
        /// Compares name, passive-reference flag, both filter wavelengths and bandwidths, and the
        /// exposure ratio, but not the dye's own emission or excitation wavelengths; both arguments
        /// must be non-null.
        /// </summary>
        public static bool HasSameSetup(Dye dye1, Dye dye2)
        {
            if (dye1.Name != dye2.Name)
                return false;
            if (dye1.bCanBeUsedAsPassiveReference != dye2.bCanBeUsedAsPassiveReference)
                return false;
            if (dye1.dEmissionFilterWaveLength != dye2.dEmissionFilterWaveLength)
                return false;
            if (dye1.dEmissionFilterWaveBandwidth != dye2.dEmissionFilterWaveBandwidth)
                return false;
            if (dye1.dExcitationFilterWaveLength != dye2.dExcitationFilterWaveLength)
                return false;
            if (dye1.dExcitationFilterWaveBandwidth != dye2.dExcitationFilterWaveBandwidth)
                return false;
            if (dye1.d60To20ExposureRatio != dye2.d60To20ExposureRatio)
                return false;
            return true;
        }

        //*****************************************************************************************
    	public static bool IsSame(Dye d1, Dye d2)
        {
            // Unlike HasSameSetup, null on either side gives false, the dye's emission and
            // excitation wavelengths are compared, and the passive-reference flag is not; neither
            // method looks at intensity targets or exposure times.
            if (d1 == null || d2 == null)
                return false;

            // String.Compare is case-sensitive here, so names differing only in case make the dyes
            // different.
            if (String.Compare(d1.Name, d2.Name) != 0)
                return false;

            if (d1.dEmissionWaveLength != d2.dEmissionWaveLength)
                return false;

            if (d1.dExcitationWaveLength != d2.dExcitationWaveLength)
                return false;

            if (d1.dEmissionFilterWaveLength != d2.dEmissionFilterWaveLength)
                return false;

            if (d1.dEmissionFilterWaveBandwidth != d2.dEmissionFilterWaveBandwidth)
                return false;

            if (d1.dExcitationFilterWaveLength != d2.dExcitationFilterWaveLength)
                return false;

            if (d1.dExcitationFilterWaveBandwidth != d2.dExcitationFilterWaveBandwidth)
                return false;

            if (d1.d60To20ExposureRatio != d2.d60To20ExposureRatio)
                return false;

            return true;
        }
    }

    //***********************************************************

    [Serializable]
    public class Quencher : Dye
    {
        public bool bEmissionType; //otherwise Absorption
    }

    //***********************************************************

    [Serializable]
    public class ProbeType : Element
    {
        public Quencher quencher;
        public Dye ReporterDye;

        public double dDefaultExposureTime;
        public double dTargetInitialUpperIntensity;
        public double dTargetInitialDesiredIntensity;
        public double dTargetInitialLowerIntensity;

        public ProbeType()
        {

        }
        /// <summary>
        /// Makes a fresh Dye carrying only the given name; its wavelengths stay 0 and quencher
        /// stays null.
        /// </summary>
        public ProbeType(String szProbeTypeName, String szReporterDyeName)
        {
            Name = szProbeTypeName;
            ReporterDye = new Dye();
            ReporterDye.Name = szReporterDyeName;
        }

        /// <summary>
        /// The probe type takes the dye's name; a null dye leaves Name unset but is still stored as
        /// ReporterDye.
        /// </summary>
        public ProbeType(Dye objReporterDye):this()
        {
            if (objReporterDye != null)
            {
                Name = objReporterDye.Name;
            }
            ReporterDye = objReporterDye;
        }
    }
}
