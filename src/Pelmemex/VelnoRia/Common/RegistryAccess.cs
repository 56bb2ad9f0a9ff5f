/*
 * Reads and writes the program's settings as named values under a per-user and a per-machine
 * registry key. The key paths are built from the root key names plus an optional ApplicationKey,
 * and every get and set call rebuilds them. The typed getters return a success flag, with the
 * value in an out parameter. On an exception they store its message in a shared static error
 * string. The public string fields are the value names callers pass in.
 */
using System;
using Microsoft.Win32;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// This is a convenience class that accesses registry settings. There are certain settings 
	/// that require storage in the registry. All of the access methods are in this file.
	/// </summary>
	public class RegistryAccess 
	{
		/// <summary>
		/// Concatenating a RegistryKey uses its Name, so this becomes
		/// "HKEY_CURRENT_USER\SOFTWARE\Pelmemex", the full-path form that Registry.SetValue and
		/// Registry.GetValue need.
		/// </summary>
		public static string PelmemexKey = Registry.CurrentUser + "\\SOFTWARE\\Pelmemex";
		public static string PelmemexLocalMachineKey = Registry.LocalMachine + "\\SOFTWARE\\Pelmemex";
		/// <summary>
		/// Optional sub-key under VelnoRia; when set before any access, all value reads and writes
		/// move under it, so it must be assigned before settings are read.
		/// </summary>
		public static string ApplicationKey = null;
		/// <summary>
		/// Rebuilt on every get, so a change to ApplicationKey takes effect at once; with
		/// ApplicationKey "X" it yields "HKEY_CURRENT_USER\SOFTWARE\Pelmemex\VelnoRia\X", and with
		/// null or "" just "...\VelnoRia".
		/// </summary>
		public static string VelnoRiaKey
		{
			get
			{

				if( string.IsNullOrEmpty( ApplicationKey ))
				{
					return PelmemexKey + "\\VelnoRia";
				}
				else
				{
					return PelmemexKey + "\\VelnoRia\\" + ApplicationKey;
				}
			}
		}
		public static string VelnoRiaLocalMachineKey
		{
			get
			{

				if( string.IsNullOrEmpty( ApplicationKey ))
				{
					return PelmemexLocalMachineKey + "\\VelnoRia";
				}
				else
				{
					return PelmemexLocalMachineKey + "\\VelnoRia\\" + ApplicationKey;
				}
			}
		}

		/// <summary>
		/// Shared by every access method and written only when an exception is caught; it is never
		/// cleared, so it holds the last failure even after later calls succeed, and a merely
		/// missing value leaves it unchanged.
		/// </summary>
		private static string m_strErrorString;

		public static string ErrorString
		{
			get
			{
				return m_strErrorString;
			}
		}

		public enum DataExportKeys
		{
			ExportPathSelection, 
			ExportUserPath,
			Userdefined
		}

		public static string SystemConfigFileName		= "SystemConfigFileName";

		public static string HDSystem					= "HD";

		public static string SaveCalImages				= "SaveCalImages";

		public static string MaxCalibrationTemperature ="MaxAutoExposureTemperature";

		public static string ForcePCRCompensation		= "ForcePCRCompensation";

		public static string LastProjectPath			= "LastProjectPath";
		public static string LastDataCollectionProjectPath  = "LastDataCollectionProjectPath";
		public static string LastSamplePlatePath		= "LastSamplePlatePath";
		public static string LastReagentPlatePath		= "LastReagentPlatePath";
		public static string LastSampleMappingPath		= "LastSampleMappingPath";
		public static string LastReagentMappingPath		= "LastReagentMappingPath";
		public static string LastPlateMappingPath		= "LastPlateMappingPath";

		public static string LastExportPath				= "LastProjectPath";
		public static string LastProtocolPath			= "LastProtocolPath";

		public static string LastUseBarcodeAsChipRunName = "UseBarcodeAsChipRunName";
		public static string ColorLookUpTableKey		= "ColorLookUpTable";


		public static string ExportRnDData				= "ExportRnDData";
		public static string SpecialFileProcess			= "SpecialFileProcess";

		public static string ShowCompensationModel		= "ShowCompensationModel";

        public static string LastCrashedProjectPath     = "LastCrashedProjectPath";
        public static string LastCrashedChipRunFileName = "LastCrashedChipRunFileName";
        public static string LastLampFanFailure         = "LastLampFanFailure";

        // Added for Genotyping Software UI
        public static string GenotypingAssayDatabaseLocation = "GenotypingAssayDatabaseLocation";

        // Added for Export Utility
        public static string ExportCommandDirectory = "ExportCommandDirectory";
        #region Methods

		#region GenericMethods

		/// <summary>
		/// Registry.SetValue creates the key path if it does not exist; the registry type follows
		/// the object's runtime type (for example, a string is stored as a string, an int as a
		/// DWORD).
		/// </summary>
		public static bool SetValue( string strValueName, object ObjValue )
		{
			try
			{
				Registry.SetValue( VelnoRiaKey, strValueName, ObjValue);
			}
			catch(Exception e)
			{
				m_strErrorString = e.Message;
				return false;
			}
			return true;
		}
		public static bool GetValue(string strValueName, out bool bReturned)
		{
			object	objReturned		= null;

			try
			{
				object objDefault = null;
				// With a null default, a missing key and a missing value name both come back as
				// null, so the null check below covers both.
				objReturned = Registry.GetValue(VelnoRiaKey, strValueName, objDefault );
			}
			catch(Exception e)
			{
				m_strErrorString = e.Message;
				bReturned = false;
				return false;
			}

			if(objReturned == null)
			{
				bReturned = false;
				return false;
			}

			try
			{
				// Convert.ToBoolean accepts the string "True"/"False" in any case or a number
				// (nonzero is true); a string such as "1" throws and is reported as failure.
				bReturned = Convert.ToBoolean(objReturned);
			}
			catch(Exception e)
			{
				m_strErrorString = e.Message;
				bReturned = false;
				return false;
			}

			return true;
		}

		public static bool GetValue( string strValueName, out string StrReturned)
		{
			object	objReturned = null;

			try
			{
				object objDefault = null;
				objReturned = Registry.GetValue( VelnoRiaKey, strValueName, objDefault );
			}
			catch(Exception e)
			{
				m_strErrorString = e.Message;
				StrReturned = null;
				return false;
			}

			if(objReturned == null)
			{
				StrReturned = null;
				return false;
			}
			// Any stored type is turned into text here, so a DWORD 1 comes back as "1".
			StrReturned = Convert.ToString(objReturned);
			return true;
		}

		/// <summary>
		/// Only a stored value whose text is "true" in any case counts; a DWORD 1 reads as "1" and
		/// gives false here, although the bool GetValue would return true for it.
		/// </summary>
		public static bool IsValueTrue( string strValueName)
		{
			string strtemp;
			if(GetValue(strValueName, out strtemp))
			{
				if(strtemp.ToUpper() == "TRUE")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Opens or creates a writable key directly under VelnoRia, without ApplicationKey. The
		/// caller receives the RegistryKey and is responsible for disposing it.
		/// </summary>
		public static RegistryKey GetSubKey( string szSubKeyName )
		{
			return Registry.CurrentUser.CreateSubKey( @"SOFTWARE\Pelmemex\VelnoRia\" + szSubKeyName );
		}
		#endregion

		#region LocalMachine

		/// <summary>
		/// Mirrors SetValue but writes under HKEY_LOCAL_MACHINE. That hive usually needs elevated
		/// rights, so failure here is reported through the return value and ErrorString.
		/// </summary>
		public static bool SetLocalMachineValue( string strValueName, object ObjValue )
		{
			try
			{
				Registry.SetValue( VelnoRiaLocalMachineKey, strValueName, ObjValue);
			}
			catch(Exception e)
			{
				m_strErrorString = e.Message;
				return false;
			}
			return true;
		}
		public static bool GetLocalMachineValue(string strValueName, out bool bReturned)
		{
			object	objReturned		= null;

			try
			{
				object objDefault = null;
				objReturned = Registry.GetValue(VelnoRiaLocalMachineKey, strValueName, objDefault );
			}
			catch(Exception e)
			{
				m_strErrorString = e.Message;
				bReturned = false;
				return false;
			}

			if(objReturned == null)
			{
				bReturned = false;
				return false;
			}

			try
			{
				bReturned = Convert.ToBoolean(objReturned);
			}
			catch(Exception e)
			{
				m_strErrorString = e.Message;
				bReturned = false;
				return false;
			}

			return true;
		}

		public static bool GetLocalMachineValue( string strValueName, out string StrReturned)
		{
			object	objReturned = null;

			try
			{
				object objDefault = null;
				objReturned = Registry.GetValue( VelnoRiaLocalMachineKey, strValueName, objDefault );
			}
			catch(Exception e)
			{
				m_strErrorString = e.Message;
				StrReturned = null;
				return false;
			}

			if(objReturned == null)
			{
				StrReturned = null;
				return false;
			}
			StrReturned = Convert.ToString(objReturned);
			return true;
		}

		public static bool GetLocalMachineValue( string strValueName, out int iReturned)
		{
			object	objReturned = null;

			try
			{
				object objDefault = null;
				objReturned = Registry.GetValue( VelnoRiaLocalMachineKey, strValueName, objDefault );
			}
			catch(Exception e)
			{
				m_strErrorString = e.Message;
				iReturned = 0;
				return false;
			}

			if(objReturned == null)
			{
				iReturned = 0;
				return false;
			}
			// DWORD values and numeric strings convert; the null check above means a missing value
			// yields 0 and false.
			iReturned = Convert.ToInt32(objReturned);
			return true;
		}
		/// <summary>
		/// Same as GetSubKey but under HKEY_LOCAL_MACHINE; it also ignores ApplicationKey.
		/// </summary>
		public static RegistryKey GetLocalMachineSubKey( string szSubKeyName )
		{
			return Registry.LocalMachine.CreateSubKey( @"SOFTWARE\Pelmemex\VelnoRia\" + szSubKeyName );
		}
		#endregion

		#endregion
    }
}
