using System.Collections.Generic;

namespace Pelmemex.VelnoRia.RecentFiles
{
	/// <summary>
	/// Summary description for RecentFilesListItems.
	/// </summary>
	public class RecentFilesListItems : List<string>
	{
		private int maximumItems; 

		public int MaximumItems 
		{
			get
			{
				return maximumItems;
			}

			set
			{
				maximumItems = value;
				TrimToMaximumItems();
			}
		}

		/// <summary>
		/// The constructor does not trim, so the limit takes effect with the first Add or the next
		/// MaximumItems assignment.
		/// </summary>
		public RecentFilesListItems( int maximumItems )
		{
			this.maximumItems = maximumItems;
		}

		/// <summary>
		/// Hides List.Add, so a call made through a List&lt;string&gt; reference skips the move to
		/// the front and the trim; duplicates are matched case-sensitively.
		/// </summary>
		public new int Add( string value )
		{
			// Search this collection to see if string already exists
			int index = IndexOf( value );
			if ( index == 0 )
			{
				// string exists at front of list, nothing to do
				return -1;
			}
			else if ( index > 0 )
			{
				// string exists in list, but not at front. Remove it
				// so it can be added to top.
				RemoveAt( index );
			}

			// Add it to top of list
			base.Insert( 0, value );

			// Check for maximum items
			TrimToMaximumItems();

			// Returns 0 after moving or adding, and -1 when the name was already at the front.
			return 0;
		}

		private void TrimToMaximumItems()
		{
			if ( Count > maximumItems )
			{
				for ( int i = Count - 1; i >= maximumItems; i-- )
				{
					// Deleting at the cap index repeatedly drops the tail, for example a count of
					// 7 with a limit of 5 removes two entries; a negative limit makes RemoveAt
					// throw.
					RemoveAt( maximumItems );
				}
			}
		}
	}
}
