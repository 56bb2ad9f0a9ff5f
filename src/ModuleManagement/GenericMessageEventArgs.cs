/*
 * Carries an arbitrary payload object together with a Type and a category string to handlers. The
 * category must be non-empty at construction. The payload is read-only, while the type and
 * category can be changed later.
 */
using System;

namespace ModuleManagement
{
    public class GenericMessageEventArgs : EventArgs
    {
        protected object m_oAdditionalInformation;
        protected Type m_type;
        protected string m_szCategory;
        public GenericMessageEventArgs(object oAdditionInformation, Type type, string szCategory)
        {
            m_oAdditionalInformation = oAdditionInformation;
            m_type = type;
            if (String.IsNullOrEmpty(szCategory))
            {
                // Both null and "" throw a plain Exception. Only the constructor enforces this;
                // the Category setter accepts any value.
                throw new Exception("Category for generic message event argument cannot be empty.");
            }
            m_szCategory = szCategory;
        }

        public object AdditionalInformation
        {
            get { return m_oAdditionalInformation; }
        }

        public Type Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string Category
        {
            get { return m_szCategory; }
            set { m_szCategory = value; }
        }
    }
}
