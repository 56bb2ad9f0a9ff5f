/*
 * Capture modes valued 1 and 2, with CAPTURE_MODE_NONE as -1.
 */
namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    public enum eCaptureMode
    {
        EXPERT_TIME = 1,
        SMART_TIME = 2,
        CAPTURE_MODE_NONE = -1
    }
}
