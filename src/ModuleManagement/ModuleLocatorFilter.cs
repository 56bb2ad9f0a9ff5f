/*
 * One ModuleLocator criterion: a filter type plus a value whose runtime type must match the cast
 * in MatchesFilter, such as a string, ModuleType or bool. By default the type is Name and the
 * value is null.
 */
using System;

namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleLocatorFilter.
	/// </summary>
	public class ModuleLocatorFilter
	{
		//attributes
		private ModuleFilterType	m_ModuleFilterType;
		private object				m_Value;

		public ModuleLocatorFilter()
		{
			m_ModuleFilterType = ModuleFilterType.Name;
		}

		public ModuleLocatorFilter( ModuleFilterType moduleFilterType, object value )
		{
			m_ModuleFilterType = moduleFilterType;
			m_Value = value;
		}

		public object Value
		{
			get {return m_Value;}
			set {m_Value = value;}
		}

		public ModuleFilterType Type
		{
			get {return m_ModuleFilterType;}  
			set {m_ModuleFilterType = value;}
		}
	}
}
