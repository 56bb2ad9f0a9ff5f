/*
 * Holds one module discovery record as a mutable value type of ten fields, each read and written
 * through a plain get/set property with no checks. Because it is a struct, assigning or passing it
 * copies every field, so setting a property on a copy leaves the source unchanged.
 */
using System;

namespace ModuleManagement.AppXmlReader
{
	/// <summary>
	/// A default instance has every string null and both flags false, since no constructor fills
	/// them.
	/// </summary>
	public struct ModuleDiscoveryTarget
    {
        private string m_szGuid;
        private string m_szProduct;
        private string m_szModuleType;
        private string m_szModuleName;
        private bool m_bRootView;
        private string m_szName;
        private bool m_bSplitView;
        private string m_szTag1;
        private string m_szTag2;
        private string m_szDisplayName;

        public string Guid
        {
            get { return this.m_szGuid; }
            set { this.m_szGuid = value; }
        }

        public string Product
        {
            get { return this.m_szProduct; }
            set { this.m_szProduct = value; }
        }

        public string ModuleType
        {
            get { return this.m_szModuleType; }
            set { this.m_szModuleType = value; }
        }

        public string ModuleName
        {
            get { return this.m_szModuleName; }
            set { this.m_szModuleName = value; }
        }

        /// <summary>
        /// Stored as given; nothing ties IsRootView and IsSplitView together, so both may be true
        /// at once.
        /// </summary>
        public bool IsRootView
        {
            get { return this.m_bRootView; }
            set { this.m_bRootView = value; }
        }

        public bool IsSplitView
        {
            get { return this.m_bSplitView; }
            set { this.m_bSplitView = value; }
        }

        public string Name
        {
            get { return this.m_szName; }
            set { this.m_szName = value; }
        }

        public string Tag1
        {
            get { return this.m_szTag1; }
            set { this.m_szTag1 = value; }
        }

        public string Tag2
        {
            get { return this.m_szTag2; }
            set { this.m_szTag2 = value; }
        }

        public string DisplayName
        {
            get { return this.m_szDisplayName; }
            set { this.m_szDisplayName = value; }
        }
    }
}
