using System;

namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleParentAttribute.
	/// </summary>
	// Define valid usages
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple=true)]
	public sealed class ModuleParentAttribute : System.Attribute
	{

		//not used (= container assemblies will be specifed by other properties 
		//associated with a container module assembly 
		private string m_szParent;

		public ModuleParentAttribute()
		{
			m_szParent = string.Empty;
		}
		
		public ModuleParentAttribute( string szParent ) 
		{
			m_szParent = szParent;
		}

		public string Parent
		{
			get {return m_szParent;}
			set {m_szParent = value;}
		}
	}
}
