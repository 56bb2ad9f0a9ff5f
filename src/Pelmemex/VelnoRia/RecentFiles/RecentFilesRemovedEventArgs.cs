/*
 * Event data naming one file; the name is set at construction and is read-only afterwards.
 */
using System;

namespace Pelmemex.VelnoRia.RecentFiles
{
	/// <summary>
	/// Summary description for RecentFilesRemovedEventArgs.
	/// </summary>
	public class RecentFilesRemovedEventArgs : EventArgs
	{
		private string filename; 

		public string Filename
		{
			get 
			{
				return filename;
			}
		}

		public RecentFilesRemovedEventArgs( string filename )
		{
			this.filename = filename;
		}
	}
}
