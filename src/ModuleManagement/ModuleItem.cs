using System;
using System.Collections.Specialized;
namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleItem.
	/// </summary>

	//Implement comparable so that Arrays and Lists can sort the data

	public class ModuleItem : IComparable
	{
		private ModuleIdentityAttribute m_ModuleIdentity;
		private bool                    m_bContainer;
		/// <summary>
		/// The constructor that takes a list replaces this default collection, so Children can be
		/// null when null is passed in.
		/// </summary>
		private StringCollection        m_scChildren= new StringCollection();
		private string                  m_szClassType;
		private string					m_szAssociationID;

		// keep the name of the dll file from which type 
		// is loaded in this string
		private string                  m_szDllName = "";

        /// <summary>
        /// Default constructor.
        /// </summary>
		public ModuleItem()
		{
			m_ModuleIdentity = new ModuleIdentityAttribute();
			m_szAssociationID = string.Empty;
		}

		public ModuleItem( ModuleIdentityAttribute ModuleIdentity, 
			StringCollection scChildren,
			bool             bContainer,
			string			 szAssociationID )
		{
			m_ModuleIdentity		= ModuleIdentity;
			m_scChildren            = scChildren;
			m_bContainer			= bContainer;
			m_szAssociationID       = szAssociationID;
		}

		public string ClassType
		{
			get {return m_szClassType;}
			set {m_szClassType = value;}
		}

		public string DllName
		{
			get {return m_szDllName;}
			set {m_szDllName = value;}
		}

		public string ID
		{
			get {return m_ModuleIdentity.ID;}
			set {m_ModuleIdentity.ID = value;}
		}

		public string Name
		{
			get {return m_ModuleIdentity.Name;}
			set {m_ModuleIdentity.Name = value;}
		}

		public ModuleType ModuleType
		{
			get {return m_ModuleIdentity.ModuleType;}
			set {m_ModuleIdentity.ModuleType = value;}
		}

		public string Product
		{
			get {return m_ModuleIdentity.Product;}
			set {m_ModuleIdentity.Product = value;}
		}

		public bool Container
		{
			get {return m_bContainer;}
			set {m_bContainer = value;}
		}

		public StringCollection Children
		{
			get {return m_scChildren;}
		}

		public string AssociationID
		{
			get {return m_szAssociationID;}
			set {m_szAssociationID = value;}
		}
		
		// Keep default compiler warning behavior to make 
		// people aware to override this function when dealing with 
		// hashable types.
		public override int GetHashCode() 
		{ 
			return base.GetHashCode(); 
		} 


		/// <summary>
		/// Two items are equal when their names match ignoring case, so different modules sharing a
		/// name count as the same item in Contains, IndexOf and Remove; a non-ModuleItem argument
		/// throws InvalidCastException.
		/// </summary>
		public override bool Equals(object obj)
		{
			//assume ModuleItem was passed in
			ModuleItem item = (ModuleItem)obj;
			string szItemName = item.Name;
			string szThisITem = this.Name;

			if (string.Compare(szThisITem, szItemName, true) == 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Orders by name ignoring case, consistent with Equals; a null name sorts before any other
		/// name.
		/// </summary>
		public int CompareTo( object obj )
		{
			//assume ModuleItem was passed in
			ModuleItem item = (ModuleItem)obj;
			string szItemName = item.Name;
			string szThisITem = this.Name;

			return string.Compare(szThisITem, szItemName, true);
		}
	}
}
