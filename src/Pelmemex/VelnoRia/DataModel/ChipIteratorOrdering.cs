/*
 * Lists two orderings, ChamberOrder and InletOrder, with implicit values 0 and 1.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    public enum ChipIteratorOrdering
    {
        ChamberOrder,
        InletOrder,
    }
}
