/*
 * Delegate for handlers receiving a sender and an ItemClickEventArgs.
 */
using System;

namespace Pelmemex.VelnoRia.PanelBox
{
    public delegate void ItemClickEventHandler(Object sender, ItemClickEventArgs e);
}
