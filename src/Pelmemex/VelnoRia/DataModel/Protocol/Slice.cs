/*
 * One protocol step: slice type, target temperature, hold time, ramp rate, capture mode, and PCR
 * cycle and message indices.
 */
namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    public struct Slice
    {
        public string Name;
        public eSliceType SliceType;
        public int Holding_Time;
        public bool Wait_For_Reach_Target;
        public double Target_Temperature;
        public int Ramp_Rate;
        public int PCRCycleIndex;
        public int MessageIndex;
        public eCaptureMode CaptureMode;
    }
}
