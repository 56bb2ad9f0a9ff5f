/*
 * Discovers module classes on disk. RefreshData lists the module directory for DLL files with a
 * fixed name prefix, loads each one, and for every type carrying ModuleIdentityAttribute builds a
 * ModuleItem from its identity, parent, container and association attributes. An item is kept only
 * if it passes every filter. Filters are applied while scanning, so they must be added before
 * RefreshData or GetEnumerator. GetEnumerator rescans each time it is called.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleLocator.
	/// </summary>
	public class ModuleLocator   
	{
        //private variables 
		private ModuleItemsCollection   ModuleItems;
		/// <summary>
		/// Filters are combined with AND: an item must satisfy all of them.
		/// </summary>
		private ArrayList               m_alFilters;
		/// <summary>
		/// Cached list of matching files; null means not yet listed, and setting ModuleDirectory
		/// resets it.
		/// </summary>
		private FileInfo[]              m_aFileInfo;
		/// <summary>
		/// Empty means derive the directory lazily from the executable's folder.
		/// </summary>
		private string                  m_szModuleDirectory;

		public ModuleLocator()
		{
			ModuleItems = new ModuleItemsCollection();
			m_alFilters = new ArrayList();
			m_szModuleDirectory = string.Empty;
		}

		//Please note that the directory name must end with "\\"
		public string ModuleDirectory
		{
			get 
			{
				// Computed once and stored. For an executable at C:\App\run.exe, ExecutablePath
				// gives "C:\App" and this gives "C:\App\", ready for RefreshData to append file
				// names.
				if(m_szModuleDirectory.Length == 0 )
				{
					string szBaseDirectory = this.ExecutablePath;
					m_szModuleDirectory = szBaseDirectory + Path.DirectorySeparatorChar;
				}

				return m_szModuleDirectory;
			}
			// RefreshData concatenates directory and file name directly, so "C:\Mods" would
			// produce paths like "C:\Modsx.dll"; clearing the file cache makes the next refresh
			// list the new directory.
			set {m_szModuleDirectory = value; m_aFileInfo = null;}
		}

		public ModuleItemsCollection Modules
		{
			get {return ModuleItems;}
		}
		
		/// <summary>
		/// Each call returns a fresh GUID string; it has no link to the IDs declared by modules.
		/// </summary>
		public string NewUniqueID()
		{
			return System.Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Returns the execution path for the running EXE.
		/// Note this version will work for C# and VB
		/// </summary>
		public string ExecutablePath
		{
			get
			{			
				// The loop below records the index of the last separator in the path.
				string szValue = Path.DirectorySeparatorChar.ToString();
				string szModuleDirectory = Application.ExecutablePath.ToString();
				
				//determine where the last seperator is, so we can take everything up to and 
				//including it.
				int iCount = 0;
				int iLastSeparatorIndex = -1;
				
				while(iCount < szModuleDirectory.Length)
				{
					string szCurrentCharacter = szModuleDirectory[iCount].ToString();
					if( szValue == szCurrentCharacter)
					{
						iLastSeparatorIndex = iCount;
					}
					++iCount;
				}
				
				//The '.\' handles the situation where the front directory separatore cannot be found.
				//
				if( iLastSeparatorIndex >= 0)
				{
					// Removes everything from the last separator onward, including the separator:
					// for "C:\App\run.exe" (length 14, separator at 6), 8 characters go and
					// "C:\App" remains.
					int iNumberOfCharaterstToRemove = szModuleDirectory.Length - iLastSeparatorIndex;

					szModuleDirectory = szModuleDirectory.Remove(iLastSeparatorIndex, iNumberOfCharaterstToRemove);

				}
				else
				{
					// With no separator at all, the current directory marker is returned instead.
					szModuleDirectory = ".\\";
				}

				return szModuleDirectory;
			}
		}

		/*
		refresh the collection
		*/
		public bool RefreshData()
		{
			// Cleared first so that the result reflects only this scan and the current filters; if
			// the directory is missing, the collection is left empty.
			ModuleItems.Clear();
			
			// Only the first scan, or the first after a directory change, lists the directory;
			// later scans reuse the file list but still reload and re-analyze every assembly.
			if ( m_aFileInfo == null )
			{
				DirectoryInfo di = new DirectoryInfo( this.ModuleDirectory );	
				
				if ( di.Exists == true )
				{
					// Matching ignores case, so both .dll and .DLL files with the prefix are
					// picked up.
					m_aFileInfo = Array.FindAll(di.GetFiles("*.*"), f => f.Name.StartsWith("PELMEMEX.", StringComparison.OrdinalIgnoreCase) && f.Name.EndsWith(".DLL", StringComparison.OrdinalIgnoreCase));
				}
				else
				{
					// False only when the directory does not exist; an existing directory with no
					// matching files gives true and an empty collection.
					return false;
				}
			}

			if ( m_aFileInfo != null)
			{
				
				foreach(FileInfo fi in m_aFileInfo )
				{
					// This concatenation is why ModuleDirectory must end with a separator.
					string szFullPath = this.ModuleDirectory + fi.Name;
					AnalyzeAssembly(szFullPath);
				}
			}

			return true;
		}

		public virtual IEnumerator GetEnumerator()
		{
			// The enumerator copies the items into its own list, so a later refresh does not
			// change an enumeration already in progress.
			RefreshData ();
			return new ModuleEnumerator( ModuleItems );
		}

		public void ClearFilters()
		{
			m_alFilters.Clear();
		}

		/// <summary>
		/// Filters accumulate until ClearFilters. Two filters of the same kind must both match, so
		/// two different Name filters reject every item.
		/// </summary>
		public void AddFilter( ModuleFilterType filterType , object filterValue)
		{
			ModuleLocatorFilter mlFilter = new ModuleLocatorFilter();
			mlFilter.Type = filterType;
			mlFilter.Value = filterValue;
			m_alFilters.Add(mlFilter);
		}

		public int ModuleCount
		{
			get {return Modules.Count;}
		}

		//.............
		// Private API
		//.............
		private bool MatchesFilter( ModuleItem moduleItem )
		{
			bool bMatch = true;

			//if no filters are set, accept all
			if(m_alFilters.Count == 0)
			{
				return true;
			}

			// Stops at the first filter that fails.
			IEnumerator index = m_alFilters.GetEnumerator();
			while ( index.MoveNext() == true)
			{
				ModuleLocatorFilter filter = (ModuleLocatorFilter) index.Current;
				switch ( filter.Type )
				{
					case ModuleFilterType.Product:
					{
						string szProduct = (string)filter.Value;
						// String criteria are compared ignoring case under the current thread
						// culture.
						if( string.Compare(szProduct, moduleItem.Product, true, System.Threading.Thread.CurrentThread.CurrentCulture) != 0 )
						{
							bMatch = false;
						}
						break;
					}
					case ModuleFilterType.ModuleType :
					{
						// Each cast needs Value to hold the matching type; otherwise the exception
						// reaches AnalyzeAssembly's catch, and the rest of that assembly's types
						// are skipped.
						ModuleType type = (ModuleType) filter.Value;
						if(moduleItem.ModuleType != type)
						{
							bMatch = false;
						}
						break;
					}
					case ModuleFilterType.Name :
					{
						string szName = (string) filter.Value;
						if( string.Compare(szName, moduleItem.Name, true, System.Threading.Thread.CurrentThread.CurrentCulture) != 0 )
						{
							bMatch = false;
						}
						break;
					}
					case ModuleFilterType.Container :
					{
						bool bContainer = (bool) filter.Value;
						if(moduleItem.Container != bContainer)
						{
							bMatch = false;
						}
						break;
					}
					case ModuleFilterType.ID :
					{
						string szID = (string) filter.Value;
						if( string.Compare(szID, moduleItem.ID, true, System.Threading.Thread.CurrentThread.CurrentCulture) != 0 )
						{
							bMatch = false;
						}
						break;
					}
					case ModuleFilterType.Children :
					{
						string szChildrenParent = (string) filter.Value;
						bool bHasParent = false;
						// The Children filter passes when any entry in the item's Children, which
						// come from ModuleParentAttribute, equals the value ignoring case.
						foreach ( string szChildParent in moduleItem.Children )
						{
							if (string.Compare(szChildrenParent, szChildParent, true, System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
							{
								bHasParent = true;
							}
						}
						if(bHasParent == false)
						{
							bMatch = false;
						}
						break;
					}
					case ModuleFilterType.Association :
					{
						string szAssociationID = (string) filter.Value;
						if( string.Compare(szAssociationID, moduleItem.AssociationID, true, System.Threading.Thread.CurrentThread.CurrentCulture) != 0 )
						{
							bMatch = false;
						}
						break;
					}
				}
				if ( bMatch == false)
				{
					return bMatch;
				}
			}
			return bMatch;
		}

		/**
		  This reads all the classes, and creates a ModuleItem to 
		  hold the information
		*/
		private void AnalyzeAssembly( string szAssembly )
		{
			Assembly asmStore = null;

			try
			{
				// Any failure here, while loading, reading types or filtering, lands in the catch
				// below and abandons the rest of this assembly.
				asmStore = Assembly.LoadFrom( szAssembly );
				if ( asmStore != null)
				{
					System.Type[] onlyTypes = asmStore.GetTypes();
					foreach( System.Type CurrentType in onlyTypes)
					{
						MemberInfo memberInfo = CurrentType;
						if ( memberInfo != null)
						{
							object[] attributes 
								= memberInfo.GetCustomAttributes( typeof( ModuleIdentityAttribute ) , false);
							
							int length = attributes.GetLength(0);
							
							// Types without an identity attribute are ignored; only the first
							// attribute is read.
							if(length > 0)
							{
								//item must have module identity
								ModuleIdentityAttribute moduleIdentity = (ModuleIdentityAttribute)attributes[0];
								
								//parents (not currently used)
								System.Collections.Specialized.StringCollection scParents
									= new System.Collections.Specialized.StringCollection();

								// Parent attributes allow multiple uses, and every one of them is
								// collected.
								attributes 
									= memberInfo.GetCustomAttributes( typeof( ModuleParentAttribute ) , false);
								length = attributes.GetLength(0);
								if ( length > 0)
								{
									foreach ( object attr in attributes )
									{
										ModuleParentAttribute parent = (ModuleParentAttribute)attr;
										scParents.Add(parent.Parent);
									}
								}
							
								//item is a container (not currently used)
								bool bContainer = false;
								attributes 
									= memberInfo.GetCustomAttributes( typeof( ModuleContainerAttribute ) , false);
								length = attributes.GetLength(0);
								if ( length > 0)
								{
									// Being present is enough to mark the item as a container.
									ModuleContainerAttribute container = (ModuleContainerAttribute)attributes[0];
									if ( container != null)
									{
										bContainer = true;
									}
								}

								//item is associated with another item
								string szAssociationID = string.Empty;
								attributes 
									= memberInfo.GetCustomAttributes( typeof( ModuleAssociationAttribute ) , false);
								length = attributes.GetLength(0);
								if ( length > 0)
								{
									ModuleAssociationAttribute association = (ModuleAssociationAttribute)attributes[0];
									if ( association != null)
									{
										szAssociationID = association.ID;
									}
								}

								ModuleItem moduleItem 
									= new ModuleItem( moduleIdentity, scParents, bContainer, szAssociationID );

								// DllName keeps the full path and ClassType the full type name;
								// ModuleManager.CreateModule passes these to LoadFrom and
								// CreateInstance.
								moduleItem.DllName = szAssembly;
								moduleItem.ClassType = CurrentType.ToString();

								//Only add the item if it meets the filter criteria
								if(MatchesFilter( moduleItem ) )
								{
									ModuleItems.Add(moduleItem);
								}
                            }
                        }
					}
				}
			}
			catch(Exception ce)
			{
				// Errors are only written to the console; RefreshData still returns true.
				Console.WriteLine("Can't load {0}.  {1}",szAssembly , ce.Message);
			}
		}
	}
}
