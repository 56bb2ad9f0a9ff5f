/*
 * Serializable data holders: CXMLElement is an ArrayList that also carries an element name and an
 * attribute list, and StStringPair holds a name and a value.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Pelmemex.VelnoRia.Common
{
	[Serializable ()]
	public class CXMLElement : ArrayList 
	{
		public string m_strElementName;
		public ArrayList m_arAttributes = new ArrayList();
		
		public CXMLElement(string strName)
		{
			m_strElementName = strName;
		}
	}

	[Serializable ()]
	public class StStringPair
	{
		public string m_strName;
		public string m_strValue;
		public StStringPair()
		{
		}
	}
}
