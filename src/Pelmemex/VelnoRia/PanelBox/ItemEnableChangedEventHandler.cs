/*
 * Delegate for handlers taking a sender and plain EventArgs.
 */
using System;

namespace Pelmemex.VelnoRia.PanelBox
{
    public delegate void ItemEnableChangedEventHandler(object sender, EventArgs e);
}
