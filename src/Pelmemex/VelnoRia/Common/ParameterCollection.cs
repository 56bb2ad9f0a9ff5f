using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;			
using System.Xml;
using System.IO;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Serializable Collection of Parameter objects
    /// </summary>
    [Serializable]
	public class ParameterCollection : CollectionBase 
	{
        /// <summary>
        /// ParameterCollection Constructor
        /// </summary>
        public ParameterCollection() : base() { }

        /// <summary>
        /// Get a Parameter by name.
        /// </summary>
        /// <param name="name">Name of the Parameter to get.</param>
        /// <returns>Parameter with given name or null.</returns>
        public Parameter GetParameter(string name)
        {
            foreach (Parameter param in this.List)
            {
                // Case-insensitive match through ToUpper. A null name, or a parameter with a null
                // Name, throws NullReferenceException here.
                if (param.Name.ToUpper() == name.ToUpper())
                {
                    return param;
                }
            }
            return null;
        }

        /// <summary>
        /// Accesor - Assumption: maintenance of param.Name = param.p.Name
        /// </summary>
        /// <param name="name">name of parameter</param>
        /// <returns>requested param or null</returns>
        public Parameter this[string name]
        {
            get
            {
                foreach (Parameter param in this.List)
                {
                    // A null name matches the first parameter whose Name is null. Otherwise the
                    // first case-insensitive match in list order wins.
                    if ((param.Name == null) && (name == null)) {
                        return param;
                    }
                    if ((param.Name != null) && (param.Name.ToUpper() == name.ToUpper()))
                    {
                        return param;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Enumeration accessor.
        /// </summary>
        public Parameter this[BaseParameters paramName]
        {
            get
            {
                // The enum member name is the lookup key.
                return this[paramName.ToString()];
            }
        }

        /// <summary>
        /// Add a Parameter.
        /// </summary>
        /// <param name="value">Parameter to add.</param>
        /// <returns></returns>
        public int Add(Parameter value)
        {
            // Duplicate names are accepted; name lookups return the earliest one.
            return this.List.Add(value);
        }

        /// <summary>
        /// Get index of Parameter.
        /// </summary>
        /// <param name="value">Parameter to get index of.</param>
        /// <returns></returns>
        public int IndexOf(Parameter value)
        {
            return this.List.IndexOf(value);
        }

        /// <summary>
        /// Check if collection contains Parameter with the given name key.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Contains(string name)
        {
            foreach (Parameter param in this.List)
            {
                if ((param.Name == null) && (name == null))
                {
                    return true;
                }
                if ((param.Name != null) && (param.Name.ToUpper() == name.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Insert Parameter at index.
        /// </summary>
        /// <param name="index">Index of Insert.</param>
        /// <param name="value">Parameter to insert.</param>
        public void Insert(int index, Parameter value)
        {
            this.List.Insert(index, value);
        }

        /// <summary>
        /// Remove a Parameter from the ParameterCollection.
        /// </summary>
        /// <param name="value">Parameter to remove.</param>
        public void Remove(Parameter value)
        {
            this.List.Remove(value);
        }

        /// <summary>
        /// Check if collection contains a given Parameter.
        /// </summary>
        /// <param name="value">Parameter to check for.</param>
        /// <returns></returns>
        public bool Contains(Parameter value)
        {
            return this.List.Contains(value);
        }

        #region CollectionBase overrides
        /// <summary>
        /// These hooks are empty, so inserts, removals and sets have no side effects beyond the
        /// list change.
        /// </summary>
        protected override void OnInsert(int index, Object value) { }
        protected override void OnRemove(int index,Object value) {}
        protected override void OnSet(int index,Object oldValue,Object newValue) {}
        /// <summary>
        /// Exact type check, so instances of classes derived from Parameter are rejected. A null
        /// value throws NullReferenceException from GetType.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            if (value.GetType() != typeof(Parameter))
            {
                throw new System.ArgumentException("value must be of type Parameter.", "value");
            }
        }
        #endregion CollectionBase overrides

        #region Xml Support
        /// <summary>
        /// Save the ParameterCollection to an Xml file.
        /// </summary>
        /// <param name="filename">Filename of output Xml file.</param>
        public void SaveXmlToFile(string filename)
        {
			// Failures are shown in a message box and not thrown, so the caller cannot tell that
			// the save failed.
			try
			{
                XmlDocument doc = new XmlDocument();
                XmlNode paramsNode = CreateXmlNode(doc);
                doc.AppendChild(paramsNode);
                doc.Save(filename);
             }
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
			}
        }

        /// <summary>
        /// Read in a ParameterCollection from an Xml file.
        /// </summary>
        /// <param name="filename">Name of Xml file to read in.</param>
        /// <returns></returns>
        public static ParameterCollection ReadXmlFromFile(string filename)
        {
            string fn = filename;
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTD and entity references are not fetched from outside the
            // document.
            doc.XmlResolver = null;
            if (!File.Exists(fn))
            {
                // Falls back to the encoded variant. The whole path is lowercased first, so
                // "Params.XML" becomes "params.xmx".
                fn = fn.ToLower().Replace(".xml", ".xmx");
                if (!File.Exists(fn))
                {
                    return null;
                }
            }

            string contents;
            try
            {
                // ".xmx" files are decoded through Cipher.ReadEncodedFile and then parsed; any
                // other file is loaded directly.
                if (Path.GetExtension(fn).ToUpper() == ".XMX")
                {
                    contents = Cipher.ReadEncodedFile(fn, Cipher.Scheme.VelnoriaScheme);
                    doc.LoadXml(contents);
                }
                else {
                    doc.Load(fn);
                }
            }
            catch {
                // Any read or parse failure returns null, the same result as a missing file.
                return null;
            }

            // find the ParameterStore node
			try
			{
                // ParameterStore is the document element (as SaveXmlToFile writes it) or a direct
                // child of it. If it is absent the method returns null.
                XmlNode paramsNode = doc.DocumentElement.Name == "ParameterStore" ? doc.DocumentElement : doc.DocumentElement.SelectSingleNode("ParameterStore");
                if (paramsNode != null)
                {
                    return ParameterCollection.ReadXmlNode(paramsNode);
                }
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
            return null;
        }

        /// <summary>
        /// Create an XmlNode that represents this ParameterCollection.
        /// </summary>
        /// <param name="doc">The XmlDocument to use for element creation.</param>
        /// <returns></returns>
        public XmlNode CreateXmlNode(XmlDocument doc)
        {
            XmlElement rootNode = doc.CreateElement("ParameterStore");

            // loop through Parameters and create Parameter
            // nodes and add to root node.
            for (int i = 0; i < this.List.Count; i++)
            {
                // OnValidate admits only Parameter, so this cast does not yield null.
                Parameter param = this.List[i] as Parameter;

                XmlNode paramNode = param.CreateXmlNode(doc);
                rootNode.AppendChild(paramNode);
            }
            return rootNode;
        }

        /// <summary>
        /// Read in a ParameterCollection from the given XML Node.
        /// </summary>
        /// <param name="rootNode">XmlNode to read from.</param>
        /// <returns></returns>
        public static ParameterCollection ReadXmlNode(XmlNode rootNode)
        {
            ParameterCollection paramCollection = new ParameterCollection();

            // Only direct Parameter children are read, and nodes that Parameter.ReadXmlNode
            // returns null for are skipped.
            XmlNodeList paramNodes = rootNode.SelectNodes("Parameter");
            foreach ( XmlNode node in paramNodes)
            {
                Parameter param = Parameter.ReadXmlNode(node);
                if (param != null)
                {
                    paramCollection.Add(param);
                }
            }

            return paramCollection;
        }
        #endregion Xml Support
    }
}
