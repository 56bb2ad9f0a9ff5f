/*
 * Serializable struct holding an X and Y amplifier index together with a double offset and gain.
 */
namespace Pelmemex.VelnoRia.DataModel.Images
{
    using System;

    [Serializable]
    public struct _AmplifierParams
    {
        public int iAmplifierXIndex;
        public int iAmplifierYIndex;
        public double dOffset;
        public double dGain;
    }
}
