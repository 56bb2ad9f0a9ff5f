/*
 * Contract for attaching a click handler to a given RecentFilesProvider.
 */
namespace Pelmemex.VelnoRia.RecentFiles
{
    public interface IRegisterItemClickEvent
    {
        void RegisterItemClickEvent(
            RecentFilesProvider recentFilesProvider,
            RecentFilesItemClickEventHandler recentFilesItemClickHandler);
    }    
}
