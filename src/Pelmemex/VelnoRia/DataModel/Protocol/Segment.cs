/*
 * One protocol segment: a name, repeat and slice counts, and its slices.
 */
namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    public struct Segment
    {
        public string Name;
        public int iNumOfRepeats;
        public int iNumOfSlices;
        public Slice[] SliceArray;
    }
}
