/*
 * Declares the contract for objects that can report one of their anchor points as a PointF.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    // Interface for drawing anchors
    public interface IChipControlAnchor
    {
        PointF GetAnchorPoint(AnchorPosition.Point anchor);
    }

}
