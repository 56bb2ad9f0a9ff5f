/*
 * Contract for adding a file name to a recent list, removing one, and announcing removals.
 */
namespace Pelmemex.VelnoRia.RecentFiles
{
    public interface IRecentFiles
    {
        void Add(string filename);
        void Remove(object sender, string filename);
        event RecentFilesRemovedEventHandler RecentFilesRemovedEvent;
    }    
}
