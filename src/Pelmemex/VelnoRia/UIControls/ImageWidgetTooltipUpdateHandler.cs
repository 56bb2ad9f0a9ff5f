/*
 * Signature for handlers of overlay tooltip update events.
 */
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia.UIControls
{
	public delegate void OverlayTooltipUpdateEventHandler(object sender, OverlayTooltipUpdateEventArgs e);
}
