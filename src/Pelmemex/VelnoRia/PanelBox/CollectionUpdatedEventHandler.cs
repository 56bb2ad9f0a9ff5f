/*
 * Delegate for handlers taking a sender and plain EventArgs.
 */
using System;

namespace Pelmemex.VelnoRia.PanelBox
{
    public delegate void CollectionUpdatedEventHandler(object sender, EventArgs e);
}
