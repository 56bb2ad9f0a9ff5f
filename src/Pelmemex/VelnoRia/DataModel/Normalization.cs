/*
 * Serializable pairing of two dyes with a SurfaceModel; UniformityNormalization picks a model by
 * matching both dyes' filter wavelengths.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public class Normalization
    {
        public Dye Dye1;
        public Dye Dye2;
        public SurfaceModel SurfaceModel;

        /// <summary>
        /// Creates fresh Dye objects instead of editing the current ones, so any earlier Dye1 and
        /// Dye2 are replaced outright.
        /// </summary>
        public void SetFilterWaveLengths(double dExcitationFilterWaveLength1, double dEmissionFilterWaveLength1, double dExcitationFilterWaveLength2, double dEmissionFilterWaveLength2)
        {
            this.Dye1 = new Dye();
            this.Dye1.dExcitationFilterWaveLength = dExcitationFilterWaveLength1;
            this.Dye1.dEmissionFilterWaveLength = dEmissionFilterWaveLength1;
            this.Dye2 = new Dye();
            this.Dye2.dExcitationFilterWaveLength = dExcitationFilterWaveLength2;
            this.Dye2.dEmissionFilterWaveLength = dEmissionFilterWaveLength2;
        }
    }
}
