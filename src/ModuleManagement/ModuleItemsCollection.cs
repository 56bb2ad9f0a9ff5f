/*
 * Typed list of ModuleItem over CollectionBase; ModuleLocator fills it and ModuleEnumerator copies
 * it. Contains, IndexOf and Remove go through ModuleItem.Equals, which compares only Name ignoring
 * case, so two items with the same name but different IDs count as equal.
 */
using System;
using System.Collections;

namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleItemsCollection.
	/// </summary>
	/// 
	public class ModuleItemsCollection : CollectionBase
	{
		public ModuleItemsCollection()
		{
		}

		//Methods
		public int Add( ModuleItem moduleItem ) 
		{
			return( List.Add( (Object)moduleItem ) );
		}

		public void Insert( int index, ModuleItem moduleItem ) 
		{
			List.Insert( index, moduleItem );
		}
		
		public void Remove( ModuleItem moduleItem ) 
		{
			List.Remove( moduleItem );
		}

		public bool Contains( ModuleItem moduleItem ) 
		{
			// For example, an item named "Viewer" is found when the list holds one named "VIEWER".
			return( List.Contains( moduleItem ) );
		}

		public int IndexOf( ModuleItem moduleItem ) 
		{
			return( List.IndexOf( moduleItem ) );
		}

		public void CopyTo( ModuleItem[] array, int index) 
		{
			List.CopyTo( array, index);
		}
		
		public ModuleItem this[int index] {
			get {
				return( (ModuleItem)List[index] );
			}
			set {
				List[index] = value;
			}
		}
	}
}
