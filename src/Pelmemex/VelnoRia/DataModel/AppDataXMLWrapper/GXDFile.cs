using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper
{
	/// <summary>
	/// Summary description for GXDElement.
	/// </summary>
	public class GXDElement
	{
		/// <summary>
		/// Name of this element
		/// </summary>
		private string name = "";
		/// <summary>
		/// Data stored by the element
		/// </summary>
		private string data = "";

        
        
		/// <summary>
		/// Array storing any attributes to this element
		/// </summary>
		private ArrayList attributes = new ArrayList();
		/// <summary>
		/// Array storing any subelements
		/// </summary>
		private ArrayList elements = new ArrayList();
		/// <summary>
		/// Array storing any comments
		/// </summary>
		private ArrayList comments = new ArrayList();



        #region constructor related functions & overrides
        /// <summary>
        /// Create a new element with the given name
        /// </summary>
        /// <param name="name"></param>
        public GXDElement(string name) { this.name = name; }
        public GXDElement() { }
        #endregion constructor related functions & overrides
        

        #region properties
        /// <summary>
        /// Get\Set the Name of this element
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Get\Set the GXD Element
        /// </summary>
        public string Data
        {
            get { return data; }
            set { data = value; }
        }

		public XmlNode GetAsXmlNode(XmlDocument xmldoc)
		{
			// The element name must be a valid XML name or CreateElement throws; Data becomes the
			// text content, set before any child is appended.
			XmlNode node = xmldoc.CreateElement(this.name);
			node.InnerText = this.data;

			// Output order is attributes, then comments, then child elements, so any comment is
			// written ahead of the subelements whatever order it was read in.
			for(int i=0;i<this.Attributes.Length;i++)
			{
				XmlAttribute att = xmldoc.CreateAttribute(this.Attributes[i].Name);
				att.Value = this.Attributes[i].Value;
				node.Attributes.Append(att);
			}
			for(int i=0;i<this.Comments.Length;i++)
			{
				XmlComment comment = xmldoc.CreateComment(this.Comments[i].Value);
				node.AppendChild(comment);
			}
			for(int i=0;i<this.Elements.Length;i++)
			{
				XmlNode innernode = this.Elements[i].GetAsXmlNode(xmldoc);
				node.AppendChild(innernode);
			}

			return node;
		}



		#endregion properties

        #region attribute related functions
        /// <summary>
        /// Get the array of all attributes belonging to this element
        /// </summary>
		public GXDAttribute[] Attributes
		{
			// Each call copies the list into a new array, so loops that index Attributes
			// repeatedly build one copy per access.
			get { return (GXDAttribute[])attributes.ToArray(typeof(GXDAttribute)); }
		}

		public GXDAttribute GetGXDAttribute(string name)
		{
			GXDAttribute att = null;
			return att;
		}


        /// <summary>
        /// Add an attribute to the element. They must have unique names or the call will fail and return false 
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
		public bool AddAttribute(GXDAttribute attribute)
		{//make sure no 2 attributes have the same name
			// Duplicate names are refused rather than replaced, so the first attribute with a
			// given name wins and the caller sees false.
			foreach(GXDAttribute attr in this.Attributes)
			{
				if(attr.Name == attribute.Name)
					return false;
			}
			attributes.Add(attribute);
			return true;
		}


        /// <summary>
        /// Set an attribute by name. If it is missing and create is true, it is added.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="create"></param>
        /// <returns></returns>
		public GXDAttribute SetAttribute(string name, string value, bool create)
		{
			// With create false and no match this returns null and nothing is stored.
			GXDAttribute attr = GetAttribute(name, create);
			if(attr != null)
				attr.Value = value;
			return attr;
		}


		public GXDAttribute GetAttribute(string name, bool create)
		{
			foreach(GXDAttribute attr in this.Attributes)
			{
				if(attr.Name == name)
					return attr;
			}
			if(create)
			{
				// A created attribute has no value until the caller sets one; it is added without
				// the duplicate check in AddAttribute, which is unneeded because the search above
				// found no match.
				GXDAttribute attr = new GXDAttribute();
				attr.Name = name;
				attributes.Add(attr);
				return attr;
			}
			return null;
		}


		public int GetAttributeValueAsInt(string name)
		{
			// A missing attribute raises GXDFindException and a bad value raises
			// GXDConvertException, so callers can tell the two cases apart.
			GXDAttribute att = this.GetAttribute(name, false);
			if(att == null)
				throw new GXDFindException();
			int ret = 0;
			try
			{
				// Convert.ToInt32 uses the current culture and throws on text like "1.5" or on
				// values outside the int range; both become GXDConvertException.
				ret = Convert.ToInt32(att.Value);
			}
			catch
			{
				throw new GXDConvertException();
			}
			return ret;
		}

		public double GetAttributeValueAsDouble(string name)
		{
			GXDAttribute att = this.GetAttribute(name, false);
			if(att == null)
				throw new GXDFindException();
			double ret = 0;
			try
			{
				// Parsing follows the current culture, so a decimal separator written under
				// another culture may fail or be misread.
				ret = Convert.ToDouble(att.Value);
			}
			catch
			{
				throw new GXDConvertException();
			}
			return ret;
		}

		public bool GetAttributeValueAsBool(string name)
		{
			GXDAttribute att = this.GetAttribute(name, false);
			if(att == null)
				throw new GXDFindException();
			bool ret = false;
			try
			{
				// Only "True" or "False" in any letter case is accepted; "1" or "yes" raise
				// GXDConvertException.
				ret = Convert.ToBoolean(att.Value);
			}
			catch
			{
				throw new GXDConvertException();
			}
			return ret;
		}

		public string GetAttributeValueAsString(string name)
		{
			GXDAttribute att = this.GetAttribute(name, false);
			if(att == null)
				throw new GXDFindException();
			return att.Value;
		}

        #endregion attribute realted functions

        #region comments
        /// <summary>
        /// Get the array of all comments belonging to this element
        /// </summary>
		public Comment[] Comments
		{
			get { return (Comment[])comments.ToArray(typeof(Comment)); }
		}

		public bool AddComment(Comment comment)
		{
			comments.Add(comment);
			return true;
		}
        #endregion comments

        #region element management
        /// <summary>
        /// Get the array of all elements
        /// </summary>
		public GXDElement[] Elements
		{
			// Child names are unique within one element because AddElement and GetElement both
			// match by name.
			get { return (GXDElement[])elements.ToArray(typeof(GXDElement)); }
		}
        /// <summary>
        /// Remove an element by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
		public bool RemoveElement(string name)
		{
			// Only the first child with this name is removed; a missing name returns false without
			// throwing.
			GXDElement ele = this.GetElement(name, false);
			if(ele==null)
				return false;
			elements.Remove(ele);
			return true;
		}
 
        /// <summary>
        /// Add an element to this element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
		public bool AddElement(GXDElement element)
		{
			//make sure no 2 elements have the same name
			foreach(GXDElement ele in this.Elements)
			{
				// A child whose name is already present is dropped and false is returned, so
				// repeated sibling tags in a file keep only the first.
				if(ele.Name == element.Name)
					return false;
			}
			elements.Add(element);
			return true;
		}

        /// <summary>
        /// Get an element by name.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="create"></param>
        /// <returns></returns>
		public GXDElement GetElement(string name, bool create)
		{
			foreach(GXDElement ele in this.Elements)
			{
				if(ele.Name == name)
					return ele;
			}
			if(create)
			{
				GXDElement ele = new GXDElement();
				ele.Name = name;
				elements.Add(ele);
				return ele;
			}
			return null;
		}
        #endregion element management


    }


	public class GXDException : Exception
	{
		/// <summary>
		/// The text is kept in this field, not passed to the base constructor, so Exception.Message
		/// shows the default text.
		/// </summary>
		public string message = "";
		public GXDException(string msg)
		{
			message = msg;
		}
	}
	public class GXDConvertException : GXDException
	{
		public GXDConvertException() : base("Failed to convert value to type"){}
	}
	public class GXDFindException : GXDException
	{
		public GXDFindException() : base("Failed to find value"){}
	}

	/// <summary>
	/// Summary description for GXDFile.
	/// </summary>
	public class GXDFile
	{
		/// <summary>
		/// The root element of any file written with this library
		/// </summary>
		private GXDElement rootElement = new GXDElement("Root");

		public GXDFile()
		{
		}

		public GXDElement GetElement(string name, bool create)
		{
			return rootElement.GetElement(name, create);
		}


		public void WriteFile(string filepath)
		{
			try
			{
				XmlTextWriter writer = new XmlTextWriter(filepath, System.Text.Encoding.UTF8);
				XmlDocument xmldoc = new XmlDocument();

				// Children of the hidden Root element are written as document nodes; more than one
				// child makes AppendChild throw, since a document can have only one root element,
				// and this surfaces as GXDException.
				for(int i=0;i<rootElement.Elements.Length;i++)
				{
					XmlNode node = rootElement.Elements[i].GetAsXmlNode(xmldoc);
					xmldoc.AppendChild(node);
				}
				xmldoc.WriteContentTo(writer);
				// The writer is closed only on success; on an exception it stays open until
				// collected.
				writer.Close();
			}
			catch
			{
				// Any failure, including an invalid element name, is reported with this one
				// message and the inner exception is lost.
				throw new GXDException("Error writing file");
			}
		}

		public void ReadFile(string filepath)
		{
			string xml;
			try
			{
				StreamReader reader = new StreamReader(filepath);
				xml = reader.ReadToEnd();
				reader.Close();
			}
			catch
			{
				throw new GXDException("Error reading file");
			}

            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops external entities and DTD references from being fetched
                // while parsing.
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                // Top-level nodes go under the hidden Root element, matching WriteFile, which
                // skips Root on output.
                ReadXMLNodes(doc.ChildNodes, rootElement);
            }
            catch
            {
                throw new GXDException("Error parsing xml file");
            }
        }




        private void ReadXMLNodes(XmlNodeList nodes, GXDElement ele)
        {
            for (int i=0; i<nodes.Count; i++)
            {
                ReadXMLNode(nodes[i], ele);
            }
        }


        private void ReadXMLNode(XmlNode node, GXDElement ele)
        {
            // Exact type matching means whitespace, CDATA and processing-instruction nodes are
            // ignored.
            Type t = node.GetType();

            if (t == typeof(XmlElement))
            {
                ProcessElement(node, ele);
            }

            else if (t == typeof(XmlComment))
            {
                ProcessComment(node, ele);
            }
            
            else if (t == typeof(XmlText))
            {
                // When several text nodes sit in one element, the last one overwrites Data.
                ele.Data = node.InnerText;
            }

           
        }

        private void ProcessComment(XmlNode node, GXDElement ele)
        {
            XmlComment comment = (XmlComment)node;
            Comment com = new Comment(comment.InnerText);
			ele.AddComment(com);
        }

        private void ProcessElement(XmlNode node, GXDElement ele)
        {
            XmlElement element = (XmlElement)node;
            GXDElement newele = new GXDElement();
            newele.Name = element.Name;
			// The new element is added before it is filled; if a sibling of the same name already
			// exists, AddElement returns false and this subtree is read but discarded.
			ele.AddElement(newele);
            if (element.HasAttributes)
            {
                foreach (XmlAttribute xatt in element.Attributes)
                {
                    newele.AddAttribute(new GXDAttribute(xatt.Name,xatt.Value));
                }
            }
			// An element with no child nodes has empty InnerText, so Data ends up empty; text
			// content is picked up through the XmlText branch instead.
			if(element.HasChildNodes)
				this.ReadXMLNodes(element.ChildNodes, newele);
			else
				newele.Data = node.InnerText;
			return;

            
        }



		public void BuildTree(TreeView tree)
		{
			// The hidden Root element gets no node of its own; its attributes, comments and
			// children appear at the top level.
			tree.Nodes.Clear();
			AddNodes(this.rootElement, tree.Nodes);
		}

		private void AddNodes(GXDElement node, TreeNodeCollection treenode)
		{
			for(int i=0;i<node.Attributes.Length;i++)
			{
				treenode.Add("A : " + node.Attributes[i].Name + " = " + node.Attributes[i].Value);
			}
			for(int i=0;i<node.Comments.Length;i++)
			{
				treenode.Add("C : " + node.Comments[i].Value);
			}
			for(int i=0;i<node.Elements.Length;i++)
			{
				TreeNode newnode = null;
                // Elements with data show as "Name = Data"; empty ones show only the name.
                if (node.Elements[i].Data == "")
                    newnode = treenode.Add(node.Elements[i].Name);
                else
                    newnode = treenode.Add(node.Elements[i].Name + " = " + node.Elements[i].Data);
				AddNodes(node.Elements[i], newnode.Nodes);
			}
		}
	}
}
