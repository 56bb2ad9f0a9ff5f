/*
 * Declares handler signatures for a recent-file click, a recent-file removal, and a change notice
 * with plain EventArgs.
 */
using System;

namespace Pelmemex.VelnoRia.RecentFiles
{
    using ModuleManagement;

    public delegate void RecentFilesItemClickEventHandler(object sender, RecentFilesItemClickEventArgs e);
    public delegate void RecentFilesRemovedEventHandler(object sender, RecentFilesRemovedEventArgs e);
    public delegate void OnEventHubRecentFilesChanged(object sender, EventArgs arg);    
}
