/*
 * Slice kinds valued 1 to 3, with UNKNOWN_SLICE_TYPE as -1.
 */
namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    public enum eSliceType
    {
        HOLD_TARGET = 1,
        CAPTURE_IMAGE = 2,
        CONTINUE_CAPTURE = 3,
        UNKNOWN_SLICE_TYPE = -1
    }
}
