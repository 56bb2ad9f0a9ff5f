namespace Pelmemex.VelnoRia.DataModel.RexDyeNormalization
{
    /// <summary>
    /// Region of a chamber image whose intensities a rex group holds.
    /// </summary>
    public enum ROIType
    {
        Background,
        CoreSample
    }

    /// <summary>
    /// How a group's scale is taken; Auto takes it from the group's own sequence.
    /// </summary>
    public enum SampleType
    {
        Auto
    }
}
