/*
 * Holds a set of named colors and a list of color lookup tables, and saves and loads them as XML
 * with XmlSerializer. Named colors are found by a linear scan over an untyped list. When a name is
 * missing, the scheme's default color is returned, which is black unless it has been set.
 * SetColorVariable and AddColorVariable both keep names unique, but SetColorVariable updates an
 * entry in place while AddColorVariable moves it to the end of the list. Lookup tables are stored
 * as ColorLookupTable objects and fetched by name, and the first match wins.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Runtime.Serialization;


namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ColorLookupScheme
    {
        /// <summary>
        /// OptionalField lets the binary and SOAP formatters load older streams that lack this
        /// member; in that case it stays null.
        /// </summary>
        [OptionalField]
        ColorSpectrumDefinition spectrumDefinition;
        /// <summary>
        /// The list holds ColorLookupSchemeVariable entries. It is an untyped ArrayList, so the
        /// XmlArrayItem attribute on the matching property is what tells the serializer the element
        /// type.
        /// </summary>
        ArrayList arColorVariables = new ArrayList();
        ArrayList arColorLookupTables = new ArrayList();
        SerializableColor defaultColor = new SerializableColor(Color.Black);

        public ColorLookupScheme()
        {
            // Clear replaces the lists the field initializers already created; the default color
            // and the spectrum definition are left as they are.
            Clear();
        }
        /// <summary>
        /// New lists are assigned instead of emptying the old ones. A caller that took a reference
        /// through ColorVariables or ColorLookupTables before the call still sees the old contents.
        /// </summary>
        public void Clear()
        {
            arColorVariables = new ArrayList();
            arColorLookupTables = new ArrayList();
        }
        /// <summary>
        /// There is no setter, so on deserialization XmlSerializer adds items to the list returned
        /// by the getter.
        /// </summary>
        [XmlArrayItemAttribute(typeof(ColorLookupSchemeVariable))]
        public ArrayList ColorVariables
        {
            get { return arColorVariables; }
        }
        public ColorSpectrumDefinition SpectrumDefinition
        {
            set { spectrumDefinition = value; }
            get { return spectrumDefinition; }
        }
        [XmlArrayItemAttribute(typeof(ColorLookupTable))]
        public ArrayList ColorLookupTables
        {
            get { return arColorLookupTables; }
        }
        public SerializableColor DefaultColor
        {
            set { defaultColor = value; }
            get { return defaultColor; }
        }
        /// <summary>
        /// Names are compared with string ==, which is exact and case-sensitive. Entries of other
        /// types are skipped, the first match is returned, and null means the name was not found.
        /// </summary>
        private ColorLookupSchemeVariable GetColorVariable(string strName)
        {
            for(int i=0; i<ColorVariables.Count; i++)
            {
                ColorLookupSchemeVariable variable;
                variable = ColorVariables[i] as ColorLookupSchemeVariable;
                if(variable!=null)
                {
                    if(variable.Name == strName)
                        return variable;
                }
            }
            return null;
        }
        /// <summary>
        /// The out color is set to the default before the lookup, so the caller always gets a
        /// usable color. The return value is true only when the name exists; for example, an
        /// unknown name gives black and false.
        /// </summary>
        public bool GetVariableColor(String strName, out Color clr)
        {
            clr = defaultColor.color;
            ColorLookupSchemeVariable variable = GetColorVariable(strName);
            if(variable!=null)
            {
                clr = variable.Color.color;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike the overload above, a stored color equal to the default cannot be told apart from
        /// a missing name.
        /// </summary>
        public Color GetVariableColor(String strName)
        {
            Color clr = defaultColor.color;
            ColorLookupSchemeVariable variable = GetColorVariable(strName);
            if(variable!=null)
            {
                clr = variable.Color.color;
            }
            return clr;
        }
        /// <summary>
        /// An existing entry keeps its position in the list and gets a new SerializableColor.
        /// Otherwise a new entry is appended.
        /// </summary>
        public void SetColorVariable(string strName, Color clrColor)
        {
            ColorLookupSchemeVariable variable;
            variable = GetColorVariable(strName);
            if(variable!=null)
            {
                variable.Color = new SerializableColor(clrColor);
                return;
            }
            else
            {
                variable = new ColorLookupSchemeVariable();
                variable.Name = strName;
                variable.Color = new SerializableColor(clrColor);
                ColorVariables.Add(variable);
            }
        }
        /// <summary>
        /// The old entry is removed by reference before a new one is appended, so re-adding a name
        /// moves it to the end of the list.
        /// </summary>
        public void AddColorVariable(string strName, Color clrColor)
        {
            ColorLookupSchemeVariable variable = GetColorVariable(strName);
            if (variable != null)
            {
                ColorVariables.Remove(variable);
            }
            variable = new ColorLookupSchemeVariable();
            variable.Name = strName;
            variable.Color = new SerializableColor(clrColor);
            ColorVariables.Add(variable);
        }
        /// <summary>
        /// Same first-match, case-sensitive scan as GetColorVariable, applied to the table list by
        /// Name; returns null when no table has that name.
        /// </summary>
        public ColorLookupTable GetLookupTable(string strName)
        {
            for(int i=0; i<ColorLookupTables.Count; i++)
            {
                ColorLookupTable pT;
                pT = ColorLookupTables[i] as ColorLookupTable;
                if(pT!=null)
                {
                    if(pT.Name == strName)
                        return pT;
                }
            }
            return null;
        }
        /// <summary>
        /// Any failure, such as a missing file or malformed XML, is swallowed, and the method
        /// returns null.
        /// </summary>
        public static ColorLookupScheme ReadFromFile(string strXMLFile)
        {
            ColorLookupScheme pScheme = null;
            try
            {
                FileStream fs = new FileStream(strXMLFile, FileMode.Open, FileAccess.Read);
            
                XmlSerializer xmlSer = new XmlSerializer(typeof(ColorLookupScheme));
                pScheme = (ColorLookupScheme) xmlSer.Deserialize(fs);
            
                fs.Close();
            }
            catch
            {
                pScheme = null;
            }

            return pScheme;
        }
        /// <summary>
        /// StreamWriter overwrites an existing file. Exceptions are shown to the user in an error
        /// message box instead of being passed to the caller.
        /// </summary>
        public bool SaveToFile(string strXMLFile)
        {
            try
            {
                TextWriter writer = new StreamWriter(strXMLFile);
                XmlSerializer xmlSer = new XmlSerializer(typeof(ColorLookupScheme));
                xmlSer.Serialize(writer, this);
                writer.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message,"File Save", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            return true;
        }

        /// <summary>
        /// A pair of a name and a color. XmlSerializer needs the parameterless constructor.
        /// </summary>
        [Serializable]
        public class ColorLookupSchemeVariable
        {
            string name = "";
            SerializableColor color;

            public ColorLookupSchemeVariable()
            {
            }

            public ColorLookupSchemeVariable(string strName, Color clrColor)
            {
                name = strName;
                color = new SerializableColor(clrColor);
            }

            public string Name 
            {
                get { return name; }
                set { name = value; }
            }

            public SerializableColor Color
            {
                get { return color; }
                set { color = value; }
            }
        }

        /// <summary>
        /// Holds an HSL interpolation flag, a color for invalid values and an ordered list of
        /// colors.
        /// </summary>
        [Serializable]
        public class ColorSpectrumDefinition
        {
            bool hslInterpolation = false;
            SerializableColor invalidColor;
            ArrayList arColorVariables = new ArrayList();

            public ColorSpectrumDefinition()
            {
            }

            public bool HSLInterpolation
            {
                get { return hslInterpolation; }
                set { hslInterpolation = value; }
            }
            public SerializableColor InvalidColor
            {
                get { return invalidColor; }
                set { invalidColor = value; }
            }

            /// <summary>
            /// Declares the untyped list elements as SerializableColor so the XML element type is
            /// known.
            /// </summary>
            [XmlArrayItemAttribute(typeof(SerializableColor))]
            public ArrayList ColorVariables
            {
                get { return arColorVariables; }
            }
        }

    }
}
