/*
 * Maps one or two category variables to colors. Each value of var1, and optionally of var2, has a
 * position, and a cell's key is index1*16 + index2. The colorLookupTable hashtable is a cache that
 * GenerateLookupTable rebuilds from scratch after every change. The rebuild first writes each var1
 * value's base color into all of its cells, then lets the explicit per-cell colors in
 * DefinedColors overwrite them. The variables and DefinedColors are persisted; the hashtable is
 * not. Lookups and setters throw an exception, rather than returning a default, when a variable is
 * undefined or a value name is unknown.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ColorLookupTable
    {
        /// <summary>
        /// Key stride per var1 value. Keys stay distinct only while var2 has at most 16 values; for
        /// example, i=1 and y=2 give key 18.
        /// </summary>
        const int MAXVARIABLES = 16;
        [XmlIgnore()]
        Hashtable colorLookupTable;
        /// <summary>
        /// Returned for cells that have no cache entry, and used for values that have no base
        /// color.
        /// </summary>
        Color DEFAULTCOLOR = Color.Black;
        ArrayList arDefinedColors = new ArrayList();
        /// <summary>
        /// var1 starts as an empty variable named "Var". var2 starts null, which makes the table
        /// one-dimensional.
        /// </summary>
        ColorLookupTableVariable var1=new ColorLookupTableVariable();
        ColorLookupTableVariable var2;
        string name = "Color Table";
        string labelColor = "Color";      
        public ColorLookupTable()
        {
        }
        /// <summary>
        /// Example: var1 values are Lo (red) and Hi (blue), and var2 has 3 values. Keys 0, 1 and 2
        /// become red and keys 16, 17 and 18 become blue. A defined color with key 17 then turns
        /// that one cell green.
        /// </summary>
        private void GenerateLookupTable()
        {
            colorLookupTable = new Hashtable();
            if(var1!=null)
            {
                for(int i=0; i<var1.Variables.Count; i++)
                {
                    ColorLookupTableValue value;
                    value = var1.Variables[i] as ColorLookupTableValue;
                    if(value!=null)
                    {
                        if(var2!=null)
                        {
                            for(int y=0; y<var2.Variables.Count; y++)
                            {
                                // Only var1 base colors fill the grid; the base colors of var2
                                // values never enter the table.
                                if(value.BaseColor ==null)
                                {                                   
                                    colorLookupTable[i*MAXVARIABLES+y]=DEFAULTCOLOR;                                  
                                }
                                else
                                {                                 
                                    colorLookupTable[i*MAXVARIABLES+y]=value.BaseColor.color;                                 
                                }
                            }
                        }
                        else
                        {
                            // Without var2, each var1 value gets a single cell at i*16, so Lo maps
                            // to 0 and Hi to 16.
                            if(value.BaseColor ==null)
                            {                               
                                colorLookupTable[i*MAXVARIABLES]=DEFAULTCOLOR;                               
                            }
                            else
                            {                              
                                colorLookupTable[i*MAXVARIABLES]=value.BaseColor.color;                                
                            }
                        }
                    }
                }
            }

            // Explicit colors are applied after the base colors so they take priority. Any key is
            // accepted here, even one outside the current grid.
            for (int i = 0; i < DefinedColors.Count; i++)
            {
                ColorLookupTableColor color;
                color = DefinedColors[i] as ColorLookupTableColor;
                if (color != null)
                {
                    colorLookupTable[color.Key] = color.Color.color;
                }
            }
        }
        [XmlArrayItemAttribute(typeof(ColorLookupTableColor))]
        public ArrayList DefinedColors
        {
            get { return arDefinedColors; }
        }
        /// <summary>
        /// Assigning a whole variable also rebuilds the cache.
        /// </summary>
        public ColorLookupTableVariable Variable1
        {
            get { return var1; }
            set 
            { 
                var1 = value;
                GenerateLookupTable();
            }
        }
        public ColorLookupTableVariable Variable2
        {
            get { return var2; }
            set 
            { 
                var2 = value;
                GenerateLookupTable();
            }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string ColorLabel
        {
            get { return labelColor; }
            set { labelColor = value; }
        }
        /// <summary>
        /// After Clear, var1 is null, so every lookup or setter throws until SetLookupVar1 is
        /// called.
        /// </summary>
        public void Clear()
        {
            var1 = null;
            var2 = null;
            DefinedColors.Clear();
            GenerateLookupTable();
        }
        /// <summary>
        /// Replaces var1 with a new, empty variable and drops its old values. DefinedColors keys
        /// are positional and are not cleared, so they apply to whatever values later land at the
        /// same positions.
        /// </summary>
        public void SetLookupVar1(string strName)
        {
            if (strName == null)
            {
                throw new Exception("Variable name cannot be null");
            }
            var1 = new ColorLookupTableVariable();
            var1.Name = strName;
            GenerateLookupTable();
        }
        public void SetLookupVar2(string strName)
        {
            if (strName == null)
            {
                throw new Exception("Variable name cannot be null");
            }
            var2 = new ColorLookupTableVariable();
            var2.Name = strName;
            GenerateLookupTable();
        }
        /// <summary>
        /// A duplicate name is ignored silently, and the first value and its color are kept. Append
        /// order fixes each value's index, and so its key.
        /// </summary>
        public void  AddVar1Value(string strValue, Color baseColor)
        {
            if(var1==null)
            {
                throw new Exception("Variable not defined");
            }
            ColorLookupTableValue value;
            for(int i=0; i<var1.Variables.Count; i++)
            {
                value = var1.Variables[i] as ColorLookupTableValue;
                if(value!=null)
                    if(value.Name == strValue)
                        return;
            }
            value = new ColorLookupTableValue();
            value.Name = strValue;
            value.BaseColor = new SerializableColor(baseColor);
            var1.Variables.Add(value);
            GenerateLookupTable();

        }
         /// <summary>
         /// Mirrors AddVar1Value for the second variable; throws when var2 has not been defined.
         /// </summary>
         public void  AddVar2Value(string strValue, Color baseColor)
        {
            if(var2==null)
            {
                throw new Exception("Variable not defined");
            }
            ColorLookupTableValue value;
            for(int i=0; i<var2.Variables.Count; i++)
            {
                value = var2.Variables[i] as ColorLookupTableValue;
                if(value!=null)
                    if(value.Name == strValue)
                        return;
            }
            value = new ColorLookupTableValue();
            value.Name = strValue;
            value.BaseColor = new SerializableColor(baseColor);
            var2.Variables.Add(value);
            GenerateLookupTable();

        }
        /// <summary>
        /// Example: if Hi is at index 1 of var1 and "b" is at index 1 of var2, the key is 1*16+1 =
        /// 17. When var2 is null, the key is just the var1 index, or -1 if the value is not found.
        /// When var2 is defined, a null second value throws, and an unknown second value returns
        /// -1.
        /// </summary>
        private int GetLookupKey(string strValue1, string strValue2)
        {
            if(var1==null)
            {
                throw new Exception("Variable 1 not initialized");
            }
            if(strValue1==null)
            {
                throw new Exception("Variable 1 not initialized");
            }
            int key1=-1;
            for(int i=0; i<var1.Variables.Count; i++)
            {
                ColorLookupTableValue value;
                value = var1.Variables[i] as ColorLookupTableValue;
                if(value!=null)
                    if(value.Name == strValue1)
                    {
                        key1 = i;
                        break;
                    }
            }
            if(var2==null)
            {
                return key1;
            }
            if(strValue2==null)
            {
                throw new Exception("Variable 2 not initialized");
            }
            int key2=-1;
            for(int i=0; i<var2.Variables.Count; i++)
            {
                ColorLookupTableValue value;
                value = var2.Variables[i] as ColorLookupTableValue;
                if(value!=null)
                    if(value.Name == strValue2)
                    {
                        key2 = i;
                        break;
                    }
            }
            if(key2<0)
                return -1;

            return key1*MAXVARIABLES+key2;
        }
        /// <summary>
        /// Passes null for the second value, so this form works only while var2 is null; otherwise
        /// GetLookupKey throws.
        /// </summary>
        public Color GetLookupColor(string strValue)
        {
            return GetLookupColor(strValue, null);
        }
        
         /// <summary>
         /// Linear search of DefinedColors by key; returns null when no override exists.
         /// </summary>
         private ColorLookupTableColor GetTableLookupColor(int nIndex)
        {
            for (int i = 0; i < DefinedColors.Count; i++)
            {
                ColorLookupTableColor color;
                color = DefinedColors[i] as ColorLookupTableColor;
                if (color != null)
                {
                    if(color.Key == nIndex)
                        return color;
                }
            }
            return null;
        }
        /// <summary>
        /// Throws when var1 is missing, when a second value is given but var2 is not defined, or
        /// when the key is negative. Returns DEFAULTCOLOR when the cache has no entry for the key.
        /// </summary>
        public Color GetLookupColor(string strValue1, string strValue2)
        {           
            Color clr = DEFAULTCOLOR;
            if (var1 == null)
            {
                throw new Exception("Variable 1 not initialized");
            }
            if (strValue2 != null && var2==null)
            {
                throw new Exception("Variable 2 not initialized");
            }
            int key = GetLookupKey(strValue1, strValue2);
            if (key < 0)
            {
                throw new Exception("Variables not found");
            }
            if (colorLookupTable.ContainsKey(key))
            {
                clr = ((Color)colorLookupTable[key]);
            }

            return clr;
        }

        /// <summary>
        /// Any earlier override for the same key is removed first, so DefinedColors holds at most
        /// one color per cell. The cache is then rebuilt.
        /// </summary>
        public void SetLookupColor(string strValue1, string strValue2, Color clrColor)
        {         
            if (var1 == null)
            {
                throw new Exception("Variable 1 not initialized");
            }
            if (strValue2 != null && var2 == null)
            {
                throw new Exception("Variable 2 not initialized");
            }
            int key = GetLookupKey(strValue1, strValue2);
            if (key < 0)
            {
                throw new Exception("Variables not found");
            }
            ColorLookupTableColor pcolor =GetTableLookupColor(key);
            if (pcolor != null)
                DefinedColors.Remove(pcolor);

            ColorLookupTableColor pNewColor = new ColorLookupTableColor();
            pNewColor.Color = new SerializableColor(clrColor);
            pNewColor.Key = key;
            DefinedColors.Add(pNewColor);
            GenerateLookupTable();
        }
        /// <summary>
        /// Single-variable form; passes null as the second value, with the same rules as
        /// GetLookupColor(string).
        /// </summary>
        public void SetLookupColor(string strValue, Color clrColor)
        {
            SetLookupColor(strValue, null, clrColor);
        }
        /// <summary>
        /// The out list is null when var1 is unset, which differs from an empty list. Names come in
        /// index order, matching the key positions.
        /// </summary>
        public void GetVar1Values(out List<string> lsValues)
        {
            lsValues = null;
            if (var1 != null)
            {
                lsValues = new List<string>();
                for (int i = 0; i < var1.Variables.Count; i++)
                {
                    ColorLookupTableValue value;
                    value = var1.Variables[i] as ColorLookupTableValue;
                    if (value != null)
                        lsValues.Add(value.Name);
                }
            }
        }
        /// <summary>
        /// Same as GetVar1Values, for var2.
        /// </summary>
        public void GetVar2Values(out List<string> lsValues)
        {
            lsValues = null;
            if (var2 != null)
            {
                lsValues = new List<string>();
                for (int i = 0; i < var2.Variables.Count; i++)
                {
                    ColorLookupTableValue value;
                    value = var2.Variables[i] as ColorLookupTableValue;
                    if (value != null)
                        lsValues.Add(value.Name);
                }
            }

        }
        /// <summary>
        /// Width is the number of var1 values and Height the number of var2 values; a missing
        /// variable counts as 0.
        /// </summary>
        public Size GetMatrixSize()
        {
            Size pSize = new Size(0, 0);
            if (var1 != null)
                pSize.Width = var1.Variables.Count;
            if (var2 != null)
                pSize.Height = var2.Variables.Count;
            return pSize;
        }
#region inner class
        /// <summary>
        /// A value's base color may be null, in which case GenerateLookupTable uses DEFAULTCOLOR.
        /// </summary>
        [Serializable]
        public class ColorLookupTableValue
        {
            string name="Value";
            SerializableColor baseColor;
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            public SerializableColor BaseColor
            {
                get { return baseColor; }
                set { baseColor = value; }
            }
        }
        /// <summary>
        /// A variable is a name plus an ordered list of values; a value's position in the list is
        /// the index used in keys.
        /// </summary>
        [Serializable]
        public class ColorLookupTableVariable
        {
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            [XmlArrayItemAttribute(typeof(ColorLookupTableValue))]
            public ArrayList Variables
            {
                get { return arVariables; }
            }
            string name = "Var";
            ArrayList arVariables = new ArrayList();
        }
        /// <summary>
        /// One explicit cell color. Key stays -1 until it is set.
        /// </summary>
        [Serializable]
        public class ColorLookupTableColor
        {
            private int key = -1;
            private SerializableColor color;
            public int Key
            {
                get { return key; }
                set {key = value;}
            }
            public SerializableColor Color
            {
                get { return color; }
                set { color = value; }
            }
        }
#endregion

    }
}
