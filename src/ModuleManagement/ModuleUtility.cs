using System;
using System.Reflection;

namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleUtility.
	/// </summary>
	public class ModuleUtility
	{

		/// <summary>
		/// This object should have a ModuleIdentity attribute, the guid is extracted from the attribute.
		/// If there is no attribute, and empty string is returned.
		/// </summary>
		public static string ModuleGUID(object obj)
		{
			//extract the type from the object.
			Type type = obj.GetType();
			MemberInfo memberInfo = type;
			if ( memberInfo != null)
			{
				object[] attributes 
					= memberInfo.GetCustomAttributes( typeof( ModuleIdentityAttribute ) , false);

				int length = attributes.GetLength(0);
							
				if(length > 0)
				{
					//item must have module identity
					ModuleIdentityAttribute moduleIdentity = (ModuleIdentityAttribute)attributes[0];
					return moduleIdentity.ID;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns everything before the last backslash, for example C:\a\b.txt gives C:\a; a path
		/// with no backslash gives .\ instead.
		/// </summary>
		public static string GetFolderPath(string szFullPath)
		{				
			string szValue = System.IO.Path.DirectorySeparatorChar.ToString();
				
			//determine where the last seperator is, so we can take everything up to and 
			//including it.
			int iCount = 0;
			int iLastSeparatorIndex = -1;
				
			while(iCount < szFullPath.Length)
			{
				string szCurrentCharacter = szFullPath[iCount].ToString();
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
				int iNumberOfCharaterstToRemove = szFullPath.Length - iLastSeparatorIndex;
				szFullPath = szFullPath.Remove(iLastSeparatorIndex, iNumberOfCharaterstToRemove);
			}
			else
			{
				szFullPath = ".\\";
			}
			return szFullPath;
		}

		public static string GetFile(string szFullPath)
		{				
			string szValue = "\\";
				
			//determine where the last seperator is, so we can take everything up to and 
			//including it.
			int iCount = 0;
			int iLastSeparatorIndex = -1;
				
			while(iCount < szFullPath.Length)
			{
				string szCurrentCharacter = szFullPath[iCount].ToString();
				if( szValue == szCurrentCharacter)
				{
					iLastSeparatorIndex = iCount;
				}
				++iCount;
			}
				
			if( iLastSeparatorIndex >= 0)
			{
				// Keeps the text from the last backslash on, then replaces backslashes with spaces
				// and trims, for example C:\a\b.txt gives b.txt; this also removes leading and
				// trailing spaces in the name itself.
				szFullPath = szFullPath.Remove(0, iLastSeparatorIndex);
				szFullPath = szFullPath.Replace('\\',' ');
				szFullPath = szFullPath.Trim();
			}
			return szFullPath;
		}

		/// <summary>
		/// Cuts at the last dot, for example a.b.txt gives a.b; a name with no dot is returned
		/// unchanged.
		/// </summary>
		public static string GetNameWithoutExtension(string szFileName)
		{				
			string szValue = ".";
				
			//determine where the last seperator is, so we can take everything up to and 
			//including it.
			int iCount = 0;
			int iLastSeparatorIndex = -1;
				
			while(iCount < szFileName.Length)
			{
				string szCurrentCharacter = szFileName[iCount].ToString();
				if( szValue == szCurrentCharacter)
				{
					iLastSeparatorIndex = iCount;
				}
				++iCount;
			}
				
			if( iLastSeparatorIndex >= 0)
			{
				int iNumberOfCharaterstToRemove = szFileName.Length - iLastSeparatorIndex;
				szFileName = szFileName.Remove(iLastSeparatorIndex, iNumberOfCharaterstToRemove);
			}
			return szFileName;
		}
	}
}
