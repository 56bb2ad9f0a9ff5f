/*
 * Declares a single contract method that implementers use to fill a supplied TooltipForm.
 */
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    public interface ICustomTooltip
    {
        void PopulateTooltipControl(TooltipForm form);
    }
}
