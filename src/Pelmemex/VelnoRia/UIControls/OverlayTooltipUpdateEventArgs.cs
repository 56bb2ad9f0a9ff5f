/*
 * Event data carrying a graphic overlay and a separate sender object, both null by default.
 */
using System;
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia.UIControls
{
	public class OverlayTooltipUpdateEventArgs : EventArgs
	{
		public ImageWidgetGraphicOverlay	overlay	= null;
		public object				sender	= null;
	}
}
