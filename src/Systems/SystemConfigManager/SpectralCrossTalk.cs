/*
 * Holds the spectral crosstalk measured between dye pairs for one system and saves it as a SOAP
 * file named after the system ID. Components are added with AddComp and looked up by source dye
 * and reading channel through SpectralCrossTalkComponent.IsSame. GetSpectralCrossTalkSlope then
 * scales the matching component's stored slope by the current dose-meter readings. SaveAs and
 * GetSpectralCrossTalk write and read the whole object, SystemID and component list included, at
 * path/systemID.spc. CalcSpectralCrossTalk fits the straight line from which a slope and offset
 * can be taken.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Soap;
using System.Collections;
using Pelmemex.VelnoRia.DataModel;

namespace Systems.SystemConfigManager
{
    [Serializable]
    public class SpectralCrossTalk
    {
        public string SystemID;
        
        /// <summary>
        /// Created on the first AddComp; while it is null every lookup treats the system as having
        /// no crosstalk.
        /// </summary>
        ArrayList arComps;

        public SpectralCrossTalk()
        {
        }

        public bool SpectralCrossTalkExist(Dye source, Dye reading)
        {
            if (arComps == null)
                return false;

            for (int i = 0; i < arComps.Count; i++)
            {
                SpectralCrossTalkComponent comp = arComps[i] as SpectralCrossTalkComponent;
                if (comp.IsSame(source, reading))
                    return true;
            }
            return false;
        }
        public void AddComp(SpectralCrossTalkComponent item)
        {
            // Null items are dropped silently, so the list never holds a null entry.
            if (item == null)
                return;

            if (arComps == null)
                arComps = new ArrayList();

            arComps.Add(item);
        }
        /// <summary>
        /// Returns 0 both when nothing matches and when the matching component itself yields 0, so
        /// callers cannot tell the two apart.
        /// </summary>
        public double GetSpectralCrossTalkSlope(Dye source, double sourceDoseMeter, Dye reading, double readingDoseMeter)
        {
            SpectralCrossTalkComponent component = null;

            if (arComps == null)
                return 0;

            for (int i = 0; i < arComps.Count; i++)
            {
                SpectralCrossTalkComponent comp = arComps[i] as SpectralCrossTalkComponent;
                // The loop does not stop at a match, so when several components share a dye pair
                // the one added last is used.
                if (comp.IsSame(source, reading))
                {
                    component = comp; 
                }
            }

            if (component == null)
                return 0;
            
            return component.GetSpectralCrossTalkSlope(sourceDoseMeter, readingDoseMeter);
        }
        public bool SaveAs(string systemID, string path)
        {
            Stream stream = null;
            bool bRetval = true;
            // The file is the system ID plus .spc inside path, the same name GetSpectralCrossTalk
            // opens.
            string m_sFilePath = System.IO.Path.Combine(path, systemID + ".spc");

            try
            {
                // FileMode.Create overwrites any existing file for this system.
                stream = new FileStream(m_sFilePath, FileMode.Create);
                SoapFormatter formatter = new SoapFormatter();
                formatter.Serialize(stream, this);
            }
            catch (Exception exc)
            {
                string str = "Error to serialize " + m_sFilePath + " \nException: " + exc.Message;
                System.Diagnostics.Trace.WriteLine(str);
                bRetval = false;
                // The failure is traced and then rethrown, so the caller sees a failed save as the
                // exception.
                throw;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return bRetval;
        }
        public static SpectralCrossTalk GetChipRunSpectralCrossTalk(ChipRun chipRun)
        {
            if (chipRun == null)
                return null;

            // Reads from the Data folder beside the chip run's file and passes create as false, so
            // it returns null when no file is found.
            return GetSpectralCrossTalk(chipRun.SystemID, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(chipRun.Filename), "Data"), false);
        }
        public static SpectralCrossTalk GetSpectralCrossTalk(string systemID, string path, bool create)
        {
            SpectralCrossTalk spc = null;
            Stream stream = null;
            string m_sFilePath = System.IO.Path.Combine(path, systemID + ".spc");
            try
            {
                // Any failure, such as a missing file, unreadable content or a different root type
                // from the as cast, leaves spc null instead of throwing.
                stream = new FileStream(m_sFilePath, FileMode.Open, FileAccess.Read);
                SoapFormatter formatter = new SoapFormatter();
                spc = formatter.Deserialize(stream) as SpectralCrossTalk;
            }
            catch (Exception exc)
            {
                string str = "Error to deserialize " + m_sFilePath + " \nException: " + exc.Message;
                System.Diagnostics.Trace.WriteLine(str);
                spc = null;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            // With create set, a missing or unreadable file yields a new empty object whose
            // SystemID is unset; without create the caller gets null.
            if (spc == null && create)
            {
                spc = new SpectralCrossTalk();
            }
            return spc;
        }

        #region Static Utility functions

        // source_ints -- x axis, reading_ints -- y-axis,  use least square fit to get line y = mx + b,
        // m -- slope, b -- offset
        public static bool CalcSpectralCrossTalk(double[] source_ints, double[] reading_ints, out double slope, out double offset)
        {
            // The outputs are zeroed first so they are defined even when the input check fails.
            slope = offset = 0;

            if (source_ints == null || reading_ints == null || source_ints.Length != reading_ints.Length)
                return false;

            double sourceAvg = 0;
            double readingAvg = 0;
            double denom = 0;
            double numerator = 0;
            double s1 = 0;

            for (int j = 0; j < source_ints.Length; j++)
            {
                sourceAvg += source_ints[j];
                readingAvg += reading_ints[j];
            }

            // Empty arrays of equal length pass the check above and make both averages NaN (0/0),
            // which then carries into slope and offset.
            sourceAvg /= source_ints.Length;
            readingAvg /= source_ints.Length;

            for (int j = 0; j < source_ints.Length; j++)
            {
                // denominator
                denom += (source_ints[j] - sourceAvg) * (source_ints[j] - sourceAvg);

                // numerator
                numerator += (source_ints[j] - sourceAvg) * (reading_ints[j] - readingAvg);

                // S1
                s1 += (reading_ints[j] - readingAvg) * (reading_ints[j] - readingAvg);
            }

            // Example: source {1,2,3} and reading {2,4,6} give averages 2 and 4, a numerator of 4
            // and a denominator of 2, so the slope is 2 and the offset is 4 − 2·2 = 0. When every
            // source value is equal the denominator is 0 and the slope is not finite.
            slope = numerator / denom;
            offset = readingAvg - (slope * sourceAvg);

            return true;
        }

        #endregion Static Utility Functions
    }
}
