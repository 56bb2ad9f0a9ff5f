/*
 * Event data for an overlay click, holding the graphic overlay and mouse button, and for an
 * overlay move, holding the overlay and its new location.
 */
using System;
using System.Drawing;
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia.UIControls
{
	public class OverlayClickedEventArgs : EventArgs
	{
		public ImageWidgetGraphicOverlay overlay = null;
		public System.Windows.Forms.MouseButtons button;

	}
	public class OverlayMovedEventArgs : EventArgs
	{
        public object overlay = null;
        public Point NewLocation = new Point(0,0);
    }
}
