/*
 * Serializable set of Normalization entries for one system with a setup time, plus lookup of a
 * SurfaceModel by dye pair.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;
    using System.Collections;
    using System.Diagnostics.CodeAnalysis;

    [Serializable]
    public class UniformityNormalization
    {
        public string SystemID;
        public DateTime SetupTime;
        public ArrayList Normalizations;

        /// <summary>
        /// Walks Normalizations in order and returns the first match, or null if none; dye1 must
        /// match Dye1 and dye2 Dye2, so a swapped pair is not found.
        /// </summary>
        public SurfaceModel GetSurfModel(Dye dye1, Dye dye2)
        {
            SurfaceModel surfaceModel = null;
            foreach (object obj2 in this.Normalizations)
            {
                // Each element must be a Normalization, or the cast throws.
                Normalization normalization = (Normalization) obj2;
                if (this.IsSameDye(normalization.Dye1, dye1) && this.IsSameDye(normalization.Dye2, dye2))
                {
                    surfaceModel = normalization.SurfaceModel;
                    break;
                }
            }
            return surfaceModel;
        }

        /// <summary>
        /// Dyes match when both filter wavelengths differ by less than 1.0: 520 and 520.6 match,
        /// 520 and 521 do not.
        /// </summary>
        private bool IsSameDye(Dye dye1, Dye dye2)
        {
            double num = Math.Abs(dye1.dExcitationFilterWaveLength - dye2.dExcitationFilterWaveLength);
            double num2 = Math.Abs(dye1.dEmissionFilterWaveLength - dye2.dEmissionFilterWaveLength);
            return ((num < 1.0) && (num2 < 1.0));
        }
    }
}
