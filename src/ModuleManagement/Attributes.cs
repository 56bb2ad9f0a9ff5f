/*
 * Two marker attributes for classes and interfaces: one may be applied many times and holds a
 * string ID, the other may appear only once and carries no data.
 */
using System;

namespace ModuleManagement
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class ModuleAssociationAttribute : Attribute
    {
        private string m_szID;
        public string ID
        {
            get { return m_szID; }
            set { m_szID = value; }
        }
        /// <summary>
        /// Without an argument the ID is an empty string, not null.
        /// </summary>
        public ModuleAssociationAttribute()
        {
            m_szID = string.Empty;
        }


        /// <summary>
        /// Stores the given ID as is, so it can be null.
        /// </summary>
        public ModuleAssociationAttribute(string szID)
        {
            m_szID = szID;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    public sealed class ModuleContainerAttribute : Attribute
    {
        public ModuleContainerAttribute()
        {
        }
    }
}
