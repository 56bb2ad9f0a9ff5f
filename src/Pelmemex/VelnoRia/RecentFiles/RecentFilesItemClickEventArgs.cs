namespace Pelmemex.VelnoRia.RecentFiles
{
    /// <summary>
    /// The RecentFilesItemClickEventArgs class provides a class for returning
    /// the filename that was clicked by the user.
    /// </summary>
    public class RecentFilesItemClickEventArgs 
    {
        private string filename;

        public RecentFilesItemClickEventArgs(string filename)
        {
            // The file name is stored as given, so it may be null.
            this.filename = filename;
        }

        public string Filename
        {
            get { return this.filename; }
        }
    }
}
