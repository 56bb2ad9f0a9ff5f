/*
 * Holds heater hardware calibration data and reads and writes it as XML through XmlSerializer.
 * HardwareCalibrationConfiguration carries temperature tables, a polynomial degree, ambient and
 * adjustment values, and per-heater coefficients, and computes two ushort codes from them. Load
 * goes through Storage.LoadXml. LoadXml reads the given path as plain XML, or, if that file is
 * missing, a sibling file whose name ends in 'x', decoded through Cipher. SaveXml writes plain
 * XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

using Pelmemex.VelnoRia.Common;

namespace Systems.SystemConfigManager
{
    public class HeaterInfo
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Index { get; set; }
    }

    [Serializable]
    public class HeaterCalibration
    {
        /// <summary>
        /// GetCode2 sums A, B and C of every entry whatever its Index.
        /// </summary>
        public int Index { get; set; }
        public decimal A { get; set; }
        public decimal B { get; set; }
        public decimal C { get; set; }        
    }

    [Serializable]
    public class HardwareCalibrationConfiguration
    {
        /// <summary>
        /// ChipTemps must be at least as long as ChuckTemps, since GetCode1 indexes both up to
        /// ChuckTemps.Length; DefaultTemps takes no part in either code.
        /// </summary>
        public decimal[] DefaultTemps { get; set; }
        public decimal[] ChuckTemps { get; set; }
        public decimal[] ChipTemps { get; set; }

        public int PolynomialDegree { get; set; }

        public decimal AmbientTemp { get; set; }

        public decimal HeatingAdjust { get; set; }
        public decimal CoolingAdjust { get; set; }

        public decimal CoolingRampRateDelta { get; set; }
        public decimal HeatingRampRateDelta { get; set; }

        /// <summary>
        /// Initialised so a new instance starts with an empty list rather than null.
        /// </summary>
        private List<HeaterCalibration> heaterCalibrations = new List<HeaterCalibration>();
        public List<HeaterCalibration> HeaterCalibrations 
        {
            get
            {
                return heaterCalibrations;
            }
            set
            {
                heaterCalibrations = value;
            }
        }

        // This is the checksum for the whole section
        public ushort GetCode1()
        {
            // Adds each chuck temperature and its paired chip temperature, then scales by 100;
            // with the defaults, 200 + 200 = 400 gives 40000. Convert.ToUInt16 rounds to the
            // nearest integer, ties to even, and throws OverflowException when the scaled sum
            // rounds outside 0 to 65535, roughly a raw sum above 655.35.
            double sum = 0;

            ushort code = 0;

            for(int i = 0; i < ChuckTemps.Length; i++)
            {
                sum += (double)ChuckTemps[i];
                sum += (double)ChipTemps[i];
            }

            code = Convert.ToUInt16(sum*100.0);
            
            return code;
        }

        // This is the checksum for the whole section
        public ushort GetCode2()
        {
            double sum = 0;

            ushort code = 0;

            for (int i = 0; i < HeaterCalibrations.Count; i++)
            {
                sum += (double) HeaterCalibrations[i].A;                
                sum += (double) HeaterCalibrations[i].B;
                sum += (double) HeaterCalibrations[i].C;
            }

            // The fixed 40.0 makes an empty list give 40 * 1000 = 40000. With one entry of A =
            // 0.01, B = 0.002 and C = 0, the sum is 40.012 and the code is 40012. The coefficients
            // together may add only about 25.5 before Convert.ToUInt16 throws OverflowException.
            sum += 40.0;

            code = Convert.ToUInt16(sum * 1000.0);

            return code;
        }

        /// <summary>
        /// Fills every table with the same four temperatures, so GetCode1 and GetCode2 both return
        /// 40000 for the result; Clear finds the list already empty on a new instance.
        /// </summary>
        public static HardwareCalibrationConfiguration CreateDefaultConfiguration()
        {
            HardwareCalibrationConfiguration config = new HardwareCalibrationConfiguration();

            config.DefaultTemps = new decimal[] {95.0m, 60.0m, 35.0m, 10.0m};
            config.ChuckTemps = new decimal[] {95.0m, 60.0m, 35.0m, 10.0m};
            config.ChipTemps = new decimal[] {95.0m, 60.0m, 35.0m, 10.0m};

            config.PolynomialDegree = 2;

            config.AmbientTemp = 25.0m;

            config.HeatingAdjust = 0;
            config.CoolingAdjust = 0;

            config.HeatingRampRateDelta = config.CoolingRampRateDelta = 0;
            config.HeaterCalibrations.Clear();

            return config;
        }

        public static HardwareCalibrationConfiguration Load(string calibrationFileName)
        {
            // Returns null when neither the given file nor its 'x'-ending counterpart exists;
            // malformed XML surfaces from XmlSerializer as InvalidOperationException.
            return (HardwareCalibrationConfiguration) Storage.LoadXml<HardwareCalibrationConfiguration>(calibrationFileName);            
        }
    }

    public class Storage
    {
        private static XmlReaderSettings CreateReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Ignore lets a file containing a DOCTYPE load instead of failing under the default
            // Prohibit, and a null resolver stops external resources from being fetched.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            return settings;
        }

        /// <summary>
        /// Follows the same steps as the generic overload below, so a change to one has to be
        /// repeated in the other.
        /// </summary>
        public static object LoadXml(Type objType, string path)
        {
            XmlSerializer ser = new XmlSerializer(objType);
            object obj = null;

            if (File.Exists(path))
            {
                using (FileStream fs = File.OpenRead(path))
                using (XmlReader xmlReader = XmlReader.Create(fs, CreateReaderSettings()))
                {
                    obj = ser.Deserialize(xmlReader);
                }
            }
            else
            {
                // try encrypted version
                string newPath = string.Copy(path);
                // Swaps the final character for 'x', so "cal.xml" becomes "cal.xmx"; the ending is
                // not checked, and an empty path makes Remove throw ArgumentOutOfRangeException.
                newPath = newPath.Remove(newPath.Length - 1, 1);    // take off the 'l'
                newPath += 'x';                                     // add the 'x'

                if(File.Exists(newPath))
                {
                    // The decoded text is parsed with the same reader settings as a plain file.
                    string str = Cipher.ReadEncodedFile(newPath, Cipher.Scheme.AES);
                    StringReader reader = new StringReader(str);
                    obj = ser.Deserialize(XmlReader.Create(reader, CreateReaderSettings()));  
                }
            }

            return obj;            
        }

        public static T LoadXml<T>(string path)
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            object obj = null;

            if (File.Exists(path))
            {
                using (FileStream fs = File.OpenRead(path))
                using (XmlReader xmlReader = XmlReader.Create(fs, CreateReaderSettings()))
                {
                    obj = ser.Deserialize(xmlReader);
                }
            }
            else
            {
                // try encrypted version
                string newPath = string.Copy(path);
                newPath = newPath.Remove(newPath.Length - 1, 1);    // take off the 'l'
                newPath += 'x';                                     // add the 'x'

                if (File.Exists(newPath))
                {
                    string str = Cipher.ReadEncodedFile(newPath, Cipher.Scheme.AES);
                    StringReader reader = new StringReader(str);
                    obj = ser.Deserialize(XmlReader.Create(reader, CreateReaderSettings()));
                }
            }

            // For a reference type T, a missing file gives null; for a value type T, unboxing null
            // throws NullReferenceException.
            return (T)obj;
        }

        public static void SaveXml(object o, string path)
        {
            XmlSerializer ser = new XmlSerializer(o.GetType());
            // FileMode.Create truncates any existing file before writing, and the output is always
            // plain XML at the given path, never the encoded form.
            using (FileStream fs = new FileStream(path, FileMode.Create, 
                                FileAccess.Write))
                ser.Serialize(fs, o);
        }
    }
}
