using System.Collections;
using System.Windows.Forms;
namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleEnumerator.
	/// </summary>
	/// 
	public class ModuleEnumerator : IEnumerator
	{
		//Enumerators are positioned before the first element
		//until the first MoveNext() call.
		int position;
		
		// attributes
		ArrayList alModuleList;

		public ModuleEnumerator()
		{
			position = -1;
            alModuleList = new ArrayList();
			alModuleList.Clear();
		}

		/// <summary>
		/// Takes a snapshot of the items at construction, so later changes to the source collection
		/// do not show up in this enumeration.
		/// </summary>
		public ModuleEnumerator( ModuleItemsCollection items)
		{
			position = -1;
            alModuleList = new ArrayList();
			alModuleList.Clear();
            foreach (ModuleItem pModuleItem in items )
            {
                alModuleList.Add(pModuleItem);
            }
		}

		/// <summary>
		/// Returns current element in collection
		/// </summary>
		public object Current
		{
			get
			{
				// Only an empty list gives null; reading Current before the first MoveNext or
				// after Reset indexes at -1 and throws.
				if (alModuleList.Count > 0)
				{
					return ( (ModuleItem)(alModuleList[ position ] ));
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Moves to the next element in the collection.
		/// </summary>
		/// <returns>true if the enumerator moved to the next element,
		/// false if there are no more elements left.</returns>
		public bool MoveNext()
		{
			// Stops at the last index, so once the end is reached position stays there and further
			// calls keep returning false.
			if ( position < alModuleList.Count - 1)
			{
				position++;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Resets the position to the location where
		/// MoveNext() must be called for the first time.
		/// </summary>
		public void Reset()
		{
			position = -1;
		}
	}
}
