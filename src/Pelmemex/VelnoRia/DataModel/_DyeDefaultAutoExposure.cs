/*
 * Serializable auto-exposure defaults: a passive-reference exposure time and the upper, desired
 * and lower initial target intensities.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public struct _DyeDefaultAutoExposure
    {
        public double dPassiveReferenceDefaultExposureTime;
        public double dTargetInitialUpperIntensity;
        public double dTargetInitialDesiredIntensity;
        public double dTargetInitialLowerIntensity;
    }
}
