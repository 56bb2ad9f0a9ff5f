/*
 * Holds the identity that a module class or interface declares on itself: ID, name, description,
 * product and module type. At most one may be applied per type. ModuleLocator reads it by
 * reflection, and a ModuleItem keeps the instance and forwards its ID, name, type and product
 * properties to it, so changing those on the item changes this attribute.
 */
using System;

namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleIdentityAttribute.
	/// </summary>
	/// 

	// Define valid usages
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple=false)]
	public sealed class ModuleIdentityAttribute : System.Attribute
	{
		//internal variables for all class attributes
		private string m_szID;
		private string m_szName;
		private string m_szDescription;
		private ModuleType m_eModuleType;
		private string m_szProduct;

		/// <summary>
		/// Strings start empty rather than null and the type starts as None; ModuleItem's
		/// parameterless constructor relies on this for items built without a declared identity.
		/// </summary>
		public ModuleIdentityAttribute()
		{
			m_szID          = string.Empty;
			m_szName        = string.Empty;
			m_szDescription = string.Empty;
			m_szProduct     = string.Empty;
			m_eModuleType   = ModuleType.None;
		}
		
		/// <summary>
		/// Positional order is ID, name, description, product, then type, which differs from the
		/// field order above.
		/// </summary>
		public ModuleIdentityAttribute( 
			string szID, string szName, string szDescription, string szProduct, ModuleType eModuleType)
		{
			m_szID          = szID;
			m_szName        = szName;
			m_szDescription = szDescription;
			m_szProduct     = szProduct;
			m_eModuleType   = eModuleType;
		}

		public string ID
		{
			get {return m_szID;}
			set {m_szID = value;}
		}

		public string Name
		{
			get {return m_szName;}
			set {m_szName = value;}
		}

		public string Description
		{
			get {return m_szDescription;}
			set {m_szDescription = value;}
		}

		public ModuleType ModuleType
		{
			get {return m_eModuleType;}
			set {m_eModuleType = value;}
		}
		
		public string Product
		{
			get {return m_szProduct;}
			set {m_szProduct = value;}
		}
	}
}
