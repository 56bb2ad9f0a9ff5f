/*
 * Holds one named setting as a tree of values, selections and child settings, and converts it to
 * and from an XML element. CreateXmlNode writes every value with the invariant culture under one
 * Type attribute. ReadXmlNode converts each attribute back through that type, so numbers stay
 * typed after a save and reload on any locale. Update merges a second definition by filling only
 * the gaps, walking sub-parameters by name at every depth.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// A named analysis setting kept in a ParameterCollection: a value, an upper value, a divide
    /// value, a list of selections and named sub-parameters. In XML:
    /// &lt;Parameter Name="" Type="Double" Value="" MaxValue="" DivideValue="" NeedsInitialization=""&gt;
    /// &lt;Selection Value="" [Type=""]/&gt;… &lt;Parameter …/&gt;… &lt;/Parameter&gt;
    /// Type is a TypeCode name (default String) and applies to the values and the selections.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        private string name;
        private object value;
        private object maxValue;
        private object divideValue;
        private bool needsInitialization;
        /// <summary>
        /// Starts empty and is never null, so Update, CreateXmlNode and users of SelectionValues
        /// can enumerate it without a check.
        /// </summary>
        private ArrayList selectionValues = new ArrayList();
        private ParameterCollection parameters = new ParameterCollection();

        public Parameter(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name { get { return name; } set { name = value; } }
        public object Value { get { return value; } set { this.value = value; } }
        public object MaxValue { get { return maxValue; } set { maxValue = value; } }
        public object DivideValue { get { return divideValue; } set { divideValue = value; } }
        public bool NeedsInitialization { get { return needsInitialization; } set { needsInitialization = value; } }
        public ArrayList SelectionValues { get { return selectionValues; } }
        public ParameterCollection Parameters { get { return parameters; } }

        public double DoubleValue { get { return Convert.ToDouble(value, CultureInfo.InvariantCulture); } }
        public double MaxDoubleValue { get { return Convert.ToDouble(maxValue, CultureInfo.InvariantCulture); } }
        public double DivideDoubleValue { get { return Convert.ToDouble(divideValue, CultureInfo.InvariantCulture); } }
        /// <summary>
        /// Convert.ToInt32 rounds a stored double to the nearest even integer on ties, so 2.5 reads
        /// as 2 and 3.5 as 4.
        /// </summary>
        public int IntValue { get { return Convert.ToInt32(value, CultureInfo.InvariantCulture); } }

        /// <summary>Sub-parameter by name (case-insensitive), or null.</summary>
        public Parameter this[string name] { get { return parameters[name]; } }

        /// <summary>
        /// Blends another definition of this parameter in: values and selections this one lacks are
        /// taken from it, missing sub-parameters are added and existing ones updated in turn.
        /// </summary>
        public void Update(Parameter p)
        {
            // Only empty slots are filled, so a value already set here wins even when p holds a
            // different one.
            if (value == null) { value = p.value; }
            if (maxValue == null) { maxValue = p.maxValue; }
            if (divideValue == null) { divideValue = p.divideValue; }
            // Selections are taken as a whole, and only when this list is empty; two non-empty
            // lists are never merged.
            if (selectionValues.Count == 0) { selectionValues.AddRange(p.selectionValues); }
            foreach (Parameter sub in p.parameters)
            {
                Parameter own = parameters[sub.Name];
                if (own == null)
                {
                    parameters.Add(sub);
                }
                else
                {
                    own.Update(sub);
                }
            }
        }

        public XmlNode CreateXmlNode(XmlDocument doc)
        {
            XmlElement node = doc.CreateElement("Parameter");
            node.SetAttribute("Name", name);
            // The first non-null of value, maxValue, divideValue and the first selection decides
            // the one Type written for all three values; e.g. Value 3.0 with nothing else set
            // gives Type Double.
            object typed = value ?? maxValue ?? divideValue ?? (selectionValues.Count > 0 ? selectionValues[0] : null);
            // With nothing set the type is String, the same default ReadXmlNode assumes when Type
            // is absent.
            node.SetAttribute("Type", (typed == null ? TypeCode.String : Type.GetTypeCode(typed.GetType())).ToString());
            SetValueAttribute(node, "Value", value);
            SetValueAttribute(node, "MaxValue", maxValue);
            SetValueAttribute(node, "DivideValue", divideValue);
            node.SetAttribute("NeedsInitialization", needsInitialization.ToString());
            foreach (object selection in selectionValues)
            {
                XmlElement sel = doc.CreateElement("Selection");
                // Each selection records its own type, so one whose type differs from the
                // parameter's still reads back as itself.
                sel.SetAttribute("Type", Type.GetTypeCode(selection.GetType()).ToString());
                SetValueAttribute(sel, "Value", selection);
                node.AppendChild(sel);
            }
            foreach (Parameter sub in parameters)
            {
                node.AppendChild(sub.CreateXmlNode(doc));
            }
            return node;
        }

        private static void SetValueAttribute(XmlElement node, string attribute, object val)
        {
            // A null value writes no attribute at all, which ReadValue turns back into null rather
            // than an empty string.
            if (val != null)
            {
                node.SetAttribute(attribute, Convert.ToString(val, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Reads a Parameter element; returns null when it has no Name or a value does not convert.
        /// </summary>
        public static Parameter ReadXmlNode(XmlNode node)
        {
            XmlElement element = node as XmlElement;
            if (element == null || !element.HasAttribute("Name"))
            {
                return null;
            }
            try
            {
                // Enum.Parse with ignoreCase accepts double as well as Double; an unknown type
                // name throws, and the catch returns null.
                TypeCode type = element.HasAttribute("Type") ? (TypeCode)Enum.Parse(typeof(TypeCode), element.GetAttribute("Type"), true) : TypeCode.String;
                Parameter param = new Parameter(element.GetAttribute("Name"), ReadValue(element, "Value", type));
                param.maxValue = ReadValue(element, "MaxValue", type);
                param.divideValue = ReadValue(element, "DivideValue", type);
                // A missing attribute means false; an attribute that is present but not a boolean
                // throws, and the whole parameter is dropped.
                param.needsInitialization = element.HasAttribute("NeedsInitialization") && bool.Parse(element.GetAttribute("NeedsInitialization"));
                // SelectNodes with a bare name matches only direct children, so selections of
                // nested parameters stay with those parameters.
                foreach (XmlElement sel in element.SelectNodes("Selection"))
                {
                    TypeCode selType = sel.HasAttribute("Type") ? (TypeCode)Enum.Parse(typeof(TypeCode), sel.GetAttribute("Type"), true) : type;
                    param.selectionValues.Add(ReadValue(sel, "Value", selType));
                }
                param.parameters = ParameterCollection.ReadXmlNode(element);
                return param;
            }
            catch (Exception)
            {
                // Any exception while reading gives null rather than a partly filled parameter.
                return null;
            }
        }

        private static object ReadValue(XmlElement element, string attribute, TypeCode type)
        {
            if (!element.HasAttribute(attribute))
            {
                return null;
            }
            // Convert.ChangeType with the invariant culture parses "1.5" to 1.5 for Double, and
            // for String keeps the text as it is.
            return Convert.ChangeType(element.GetAttribute(attribute), type, CultureInfo.InvariantCulture);
        }
    }
}
