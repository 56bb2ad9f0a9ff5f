/*
 * Holds the thermocycler's temperature limits, identity, defaults and ramp-rate table, all filled
 * by LoadSystemConfiguration from two XML files. The system file supplies the range, model name
 * and optional defaults; the model name then selects the ramp-rate file, whose entries become
 * RampRateDefinition objects. Each file is read as plain XML when present, otherwise from an
 * encoded .XMX variant decoded through Cipher. The lookup methods then search RampRates by the
 * integer StoredRampRate.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.Common
{
    public class ProtocolSystemConfiguration
    {
        /// <summary>
        /// Filled in file order by LoadSystemConfiguration; it is appended to and never cleared, so
        /// a second load adds every entry again.
        /// </summary>
        public List<RampRateDefinition> RampRates = new List<RampRateDefinition>();
        /// <summary>
        /// These defaults last only until a successful load, which requires both temperature
        /// attributes.
        /// </summary>
        public double TemperatureMax = 100;
        public double TemperatureMin = 0;

        public string ModelName = String.Empty;
        public string SerialNumber = String.Empty;
        public double DefaultTemperature = 0;
        public double DefaultRampRate = 0;

        public double ReadingTolerance = 0;
        public double ReadingDelay = 0;
        public Int32 TemperatureExpiredTime = 0;//seconds

        /// <summary>
        /// One ramp-rate entry; StoredRampRate is the integer key all lookups match on, and
        /// ToString returns Name.
        /// </summary>
        public class RampRateDefinition
        {
            public string Name = String.Empty;
            public string DisplayName = String.Empty;
            public double ActualRampRate = 0;
            public Int32 StoredRampRate = 0;

            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Linear search returning the first definition whose StoredRampRate equals rate, so with
        /// duplicates the earlier one in file order wins; null when none matches.
        /// </summary>
        public RampRateDefinition GetRampRate(int rate)
        {
            foreach (RampRateDefinition definition in this.RampRates)
                if (definition.StoredRampRate == rate)
                    return definition;
            return null;
        }

        /// <summary>
        /// Returns the entry at the nearer end only when rate lies outside the stored range; any
        /// rate inside it, matched or not, gives null. Example: stored rates 10, 20, 30: rate 5
        /// gives the 10 entry, 35 the 30 entry, 20 or 25 null. With an empty list every rate gives
        /// null, since GetRampRate finds nothing.
        /// </summary>
        public RampRateDefinition GetClippedRampRate(int rate)
        {
            int lowest = Int32.MaxValue; 
            int highest = Int32.MinValue;
            foreach (RampRateDefinition definition in this.RampRates)
            {
                lowest = Math.Min(definition.StoredRampRate, lowest);
                highest = Math.Max(definition.StoredRampRate, highest);
            }

            // clipping
            if (rate < lowest)
                return GetRampRate(lowest);
            if (rate > highest)
                return GetRampRate(highest);

            return null;
        }

        /// <summary>
        /// True when rate lies between the lowest and highest StoredRampRate inclusive, whether or
        /// not an entry has that exact value: with rates 10 and 30, 20 is in range. With an empty
        /// list the bounds stay at Int32.MaxValue and Int32.MinValue, so every rate returns false.
        /// </summary>
        public bool IsRampRateInRange(int rate)
        {
            int lowest = Int32.MaxValue;
            int highest = Int32.MinValue;
            foreach (RampRateDefinition definition in this.RampRates)
            {
                lowest = Math.Min(definition.StoredRampRate, lowest);
                highest = Math.Max(definition.StoredRampRate, highest);
            }

            // clipping
            if ((rate < lowest) || (rate > highest))
                return false;

            return true;
        }

        /// <summary>
        /// Throws on a missing file or a missing required element or attribute; numbers are parsed
        /// with Convert, which follows the current culture.
        /// </summary>
        public void LoadSystemConfiguration()
        {
            // 1, load device related parameters from SystemConfiguration.xml
            XmlDocument systemDoc = new XmlDocument();

            string strSystemConfig = XML_FILE_PATH.strSystemXmlFile;
            if (File.Exists(strSystemConfig))
            {
                systemDoc.Load(strSystemConfig);
            }
            else
            {
                // Fallback: the path is uppercased, .XML becomes .XMX, and that file's stream is
                // decoded by Cipher into XML text.
                strSystemConfig = strSystemConfig.ToUpper().Replace(".XML", ".XMX");
                if (!File.Exists(strSystemConfig)) throw new Exception("Could not location system configuration file: " + strSystemConfig);
                string strEncrypted;
                using (FileStream fs = new FileStream(strSystemConfig, FileMode.Open, FileAccess.Read))
                { strEncrypted = Cipher.ReadEncodedFile(fs, Cipher.Scheme.VelnoriaScheme); }
                systemDoc.LoadXml(strEncrypted);
            }

            XmlNode baseNodeSys = systemDoc.SelectSingleNode("//SysConfig_XML/Instruments/ThermoCycler");
            if (baseNodeSys == null) throw new Exception("Could not locate ThermoCycler element in system configuration xml file.");
            // Maximum temperature, minimum temperature and ModelName are required; SerialNo and
            // the attributes read below are optional.
            if (baseNodeSys.Attributes["dMaximumTemperature"] == null) throw new Exception("Could not locate minimum temperature attribute in system configuration xml file.");
            if (baseNodeSys.Attributes["dMinimumTemperature"] == null) throw new Exception("Could not locate minimum temperature attribute in system configuration xml file.");
            if (baseNodeSys.Attributes["ModelName"] == null) throw new Exception("Could not locate minimum temperature attribute in system configuration xml file.");

            // Information like minimum/maximum, bcp, serial no, etc --- this are not in Ramprates.xml anymore
            double maxTemperature = Convert.ToDouble(baseNodeSys.Attributes["dMaximumTemperature"].Value);
            double minTemperature = Convert.ToDouble(baseNodeSys.Attributes["dMinimumTemperature"].Value);
            this.ModelName = baseNodeSys.Attributes["ModelName"].Value;
            this.TemperatureMax = maxTemperature;
            this.TemperatureMin = minTemperature;

            if (baseNodeSys.Attributes["SerialNo"] != null)
                this.SerialNumber = baseNodeSys.Attributes["SerialNo"].Value;

            // these attr may not present, we will use default values
            // they were added in Dec 15, 2006
            try
            {
                // The shared empty catch makes one bad value end the optional reads silently: a
                // malformed dDefaultRampRate keeps the DefaultTemperature already read but leaves
                // tolerance, delay and expiry time at their defaults.
                if (baseNodeSys.Attributes["dDefaultTemperature"] != null)
                    this.DefaultTemperature = Convert.ToDouble(baseNodeSys.Attributes["dDefaultTemperature"].Value);

                if (baseNodeSys.Attributes["dDefaultRampRate"] != null)
                    this.DefaultRampRate = Convert.ToDouble(baseNodeSys.Attributes["dDefaultRampRate"].Value);

                if (baseNodeSys.Attributes["dReadingTolerance"] != null)
                    this.ReadingTolerance = Convert.ToDouble(baseNodeSys.Attributes["dReadingTolerance"].Value);

                if (baseNodeSys.Attributes["dReadingDelay"] != null)
                    this.ReadingDelay = Convert.ToDouble(baseNodeSys.Attributes["dReadingDelay"].Value);

                if (baseNodeSys.Attributes["iTemperatureExpiredTime"] != null)
                    this.TemperatureExpiredTime = Convert.ToInt32(baseNodeSys.Attributes["iTemperatureExpiredTime"].Value);
            }
            catch
            { }

            // 2, load ramp rates from RampRates.xml
            XmlDocument ratesDoc = new XmlDocument();

            // Built from ModelName, so this must come after the system file is read. For example,
            // model M1 gives "<prefix>M1_RampRates.xml".
            string strConfig = Path.Combine(XML_FILE_PATH.ConfigPrefixPath, this.ModelName + "_RampRates.xml");

            string strPath;
            if (File.Exists(strConfig))
            {
                ratesDoc.Load(strConfig);
            }
            else
            {
                // Same encoded fallback as for the system file; the replacement applies to every
                // XML in the uppercased path.
                strPath = strConfig.ToUpper().Replace("XML", "XMX");
                if (!File.Exists(strPath)) throw new Exception("Could not locate system ramp rate file");
                string strEncrypted;
                using (FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.Read))
                { strEncrypted = Cipher.ReadEncodedFile(fs, Cipher.Scheme.VelnoriaScheme); }
                ratesDoc.LoadXml(strEncrypted);
            }


            XmlNode baseNode = ratesDoc.SelectSingleNode("//RampRatesConfiguration/Rates");
            if (baseNode == null)
                throw new Exception("Could not locate Rates element in thermocycler configuration xml file.");

            // Each child of Rates becomes one definition; missing or empty ActualRampRate,
            // StoredRampRate or Name children keep the field defaults, and a missing DisplayName
            // falls back to Name.
            foreach (XmlNode node in baseNode.ChildNodes)
            {
                RampRateDefinition rate = new RampRateDefinition();

                XmlNode nodeTmp = node.SelectSingleNode("ActualRampRate");
                if (nodeTmp != null && nodeTmp.FirstChild != null)
                    rate.ActualRampRate = Convert.ToDouble(nodeTmp.FirstChild.Value);

                nodeTmp = node.SelectSingleNode("StoredRampRate");
                if (nodeTmp != null && nodeTmp.FirstChild != null)
                    rate.StoredRampRate = Convert.ToInt32(nodeTmp.FirstChild.Value);

                nodeTmp = node.SelectSingleNode("Name");
                if (nodeTmp != null && nodeTmp.FirstChild != null)
                    rate.Name = nodeTmp.FirstChild.Value;

                nodeTmp = node.SelectSingleNode("DisplayName");
                if (nodeTmp != null && nodeTmp.FirstChild != null)
                {
                    rate.DisplayName = nodeTmp.FirstChild.Value;
                }
                else
                {
                    rate.DisplayName = rate.Name;
                }

                this.RampRates.Add(rate);
            }
        }
    }
}
