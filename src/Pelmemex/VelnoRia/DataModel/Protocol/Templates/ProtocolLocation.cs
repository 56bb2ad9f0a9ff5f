/*
 * Serializable record locating one point in several forms of a protocol: segment, slice and repeat
 * in the original, segment and slice in the compensated and translated forms, plus an instruction
 * index.
 */
namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    using System;

    [Serializable]
    public struct ProtocolLocation
    {
        public int OriginalProtocolSegmentIndex;
        public int OriginalProtocolSliceIndex;
        public int OriginalProtocolRepeat;
        public int CompensatedProtocolSegmentIndex;
        public int CompensatedProtocolSliceIndex;
        public int TranslatedProtocolSegmentIndex;
        public int TranslatedProtocolSliceIndex;
        public int InstructionIndex;
    }
}
