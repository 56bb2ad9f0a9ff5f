using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Logger
    {
    /// <summary>
    /// Provides quick access to name/value pairs, case-insensitive
    /// but case-retentive. This dictionary implements IXmlSerializable
    /// for the purpose of facilitating writing the contents to disk.
    /// </summary>
    public class ConfigurationDictionary
        : Dictionary<string, string>, IXmlSerializable
        {
        /// <summary>
        /// InvariantCultureIgnoreCase makes "Path" and "PATH" the same key. The spelling first
        /// inserted is the one kept.
        /// </summary>
        public ConfigurationDictionary()
            : base(StringComparer.InvariantCultureIgnoreCase)
            {
            }

        /// <summary>
        /// Because this class implements the <see cref="IXmlSerializable"/> interface,
        /// serializing an instance of this class will call <see cref="WriteXml"/>
        /// once. Conversely, deserializing an instance of this class will call
        /// <see cref="ReadXml"/>. Therefore, this method provides no additional
        /// information and should return null. 
        /// <seealso cref="ReadXml"/>
        /// <seealso cref="WriteXml"/>
        /// <br />
        /// Implementation details are <a target="_blank" href="http://msdn2.microsoft.com/en-us/library/system.xml.serialization.ixmlserializable%28VS.80%29.aspx">here</a>.
        /// </summary>
        /// <returns>Always returns null.</returns>
        public XmlSchema GetSchema()
            {
            return null;
            }

        /// <summary>
        /// Because this class implements the <see cref="IXmlSerializable"/> interface,
        /// serializing an instance of this class will call <see cref="WriteXml"/>
        /// once. The "reader" object passed-in is expected to provide the XML such that
        /// this dictionary may be written to.<br />
        /// Implementation details are <a target="_blank" href="http://msdn2.microsoft.com/en-us/library/system.xml.serialization.ixmlserializable%28VS.80%29.aspx">here</a>.
        /// <seealso cref="WriteXml" />
        /// </summary>
        /// <param name="reader">This object can read an XML stream.</param>
        public void ReadXml(XmlReader reader)
            {
            // Each string goes through XmlSerializer, so its text sits inside a <string> element
            // within Name or Value.
            XmlSerializer keySerializer = new XmlSerializer(typeof(string));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(string));

            // don't really need the parent element name
            // wasEmpty is a trick that accounts for either
            // one <ParentElement></ParentElement> open-close pair
            // or just one instance of <ParentElement />
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
                {
                return;
                }

            // Loops until the wrapper's end tag. Each entry must be Entry, Name, Value in exactly
            // that order, otherwise ReadStartElement throws XmlException.
            while (reader.NodeType != XmlNodeType.EndElement)
                {
                reader.ReadStartElement("Entry");
                reader.ReadStartElement("Name");
                string key = (string)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("Value");
                string value = (string)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws ArgumentException on a repeated key, including keys that differ only
                // by case.
                base.Add(key, value);
                reader.ReadEndElement();

                // Skips whitespace and comments so the NodeType check sees either the next Entry
                // or the wrapper's end tag.
                reader.MoveToContent();
                }
            // Consumes the wrapper's end tag, leaving the reader after this element as
            // IXmlSerializable requires.
            reader.ReadEndElement();
            }

        /// <summary>
        /// Because this class implements the <see cref="IXmlSerializable"/> interface,
        /// serializing an instance of this class will call this method
        /// once. The "writer" object passed-in is expected to take care of
        /// faithfully writing the XML to an output stream of some sort.
        /// This method calculates and registers the XML without committing
        /// it to the stream.<br />
        /// Implementation details are <a target="_blank" href="http://msdn2.microsoft.com/en-us/library/system.xml.serialization.ixmlserializable%28VS.80%29.aspx">here</a>.
        /// </summary>
        /// <param name="writer">
        /// Used by this method to construct XML content under a ConfigurationDictionary
        /// node.</param>
        public void WriteXml(XmlWriter writer)
            {
            XmlSerializer keySerializer = new XmlSerializer(typeof(string));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(string));
            // The wrapper element is written by the caller; only Entry children are written here,
            // in dictionary enumeration order.
            foreach (string key in this.Keys)
                {
                writer.WriteStartElement("Entry");

                writer.WriteStartElement("Name");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();
                writer.WriteStartElement("Value");
                string value = base[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
                }
            }
        }
    }
