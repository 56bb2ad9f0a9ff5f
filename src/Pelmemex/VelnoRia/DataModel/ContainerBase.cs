/*
 * Describes a well container, such as a plate or chip, and saves and loads it with the SOAP
 * formatter, either singly or as a sequence preceded by a count. FirstInletLocation is stored as
 * comma-separated text, optionally with "type::location" tokens. After deserialization it is
 * parsed into ActualInletLocations and ActualInletTypes and replaced by the first location. The
 * serialization callbacks put the full text back before writing and parse it again afterwards. The
 * row count is not persisted; it is recomputed from the well and column counts. Heat map labels
 * are built from the grid size: numbered for FICC containers and lettered otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;


using System.Runtime.Serialization; 
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters.Binary; 

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ContainerBase : Element
    {
        public eContainerType ContainerType;
        public eContainerFormat ContainerFormat;
        public int iNumberOfUsedWells;
        public int iNumberOfColumns;
        public int iNumberOfWells;
        /// <summary>
        /// Derived in CalculateNoSerializedData as wells divided by columns, so it is not written
        /// to the stream.
        /// </summary>
        [NonSerialized] 
        public int iNumberOfRows;
        
        [NonSerialized] 
        public string[] ActualInletLocations;
        
        [NonSerialized] 
        public string[] ActualInletTypes;
        
        /// <summary>
        /// Keeps the unparsed comma-separated text so it can be written back when saving. It stays
        /// null until a value with more than one token has been parsed.
        /// </summary>
        [NonSerialized] 
        string originalFirstInletLocationData;
        public string FirstInletLocation; //if container type is FICC, this is none
                                           // it is comma separated

        public eIndexedMethod IndexedMethod;


        public _WellContent[] WellContent;

        [Serializable]
        public enum eIndexedMethod
        {
            RowByRow,//[e.g., used in Pathogen ID] [default]
            ColumnByColumn, //older EP
        } ;

        [Serializable]
        public struct _WellContent
        {
            int iWellIndex;
            Object ObjectKey;
        };


        /// <summary>
        /// OptionalField lets streams that lack this member still load; the field is then null.
        /// </summary>
        [OptionalField]
        public string ContainerTypeName;

        /// <summary>
        /// Requires FirstInletLocation to be non-null. Example: "A-D1::A1,B2,X::C3" gives types
        /// [A-D1, A-D1, X] and locations [A1, B2, C3], and FirstInletLocation becomes "A1". A token
        /// without "::" inherits the last type seen.
        /// </summary>
        public void ParseFirstInletLocationData()
        {
            char[] seperator = { ',' };
            String[] firstInletLocationTokens =
                FirstInletLocation.Split(seperator);
            
            // A single location is left as it is, and ActualInletLocations and the saved original
            // are not touched.
            if (firstInletLocationTokens.Length <= 1)
                return;

            //parse the ActualInletLocation
            if(FirstInletLocation.Contains("::"))
            {
                ActualInletLocations = new string[firstInletLocationTokens.Length];
                ActualInletTypes = new string[firstInletLocationTokens.Length];
                string firstType = string.Empty;
                
                string[] subSeperator = { "::" };
                for (int i = 0; i < firstInletLocationTokens.Length; i++)
                {
                    // the string should be like "A-D1::A1"
                    String[] subTokens =
                        firstInletLocationTokens[i].Split(subSeperator, StringSplitOptions.None);
                    if (subTokens.Length == 2)
                    {
                        firstType = subTokens[0];
                        ActualInletTypes[i] = subTokens[0];
                        ActualInletLocations[i] = subTokens[1];
                    }
                    else
                    {
                        ActualInletTypes[i] = firstType;
                        ActualInletLocations[i] = subTokens[0];
                    }

                }
            }
            else
            {
                // Without "::", the tokens become the locations as they are, and ActualInletTypes
                // is not assigned.
                ActualInletLocations = firstInletLocationTokens;
            }

            // override the FirstInletLocation field
            originalFirstInletLocationData = FirstInletLocation;
            // After this assignment the field holds one token, so parsing it again does nothing.
            // That is why SaveFirstInletLocationData must restore the full text before
            // RestoreFirstInletLocationData parses it again.
            FirstInletLocation = ActualInletLocations[0];

        }

        /// <summary>
        /// Returns the leading run of ASCII letters as written, so "AB12" gives "AB". An empty
        /// location gives "A". A null location throws.
        /// </summary>
        public string FirstLocationRowIndex()
        {
            if (FirstInletLocation == "") return "A";
            string strChamberCoordinate = "";
            for (int i = 0; i < FirstInletLocation.Length; i++)
            {
                char ch = FirstInletLocation[i];
                if ((ch >= 'A' && ch <= 'Z') ||
                    (ch >= 'a' && ch <= 'z'))
                {
                    strChamberCoordinate = strChamberCoordinate + ch;
                    continue;
                }
                
                strChamberCoordinate.ToUpper(); 
                break;
            }
            
            return strChamberCoordinate;
        }

        /// <summary>
        /// Parses the digits that follow the leading letters, so "B7" gives 7. An empty location, a
        /// location with no remainder, or a remainder that is not a number gives 1.
        /// </summary>
        public int FirstLocationColumnIndex()
        {

            if (FirstInletLocation == "") return 1;

            String rowIndex = FirstLocationRowIndex(); 
            String firstLocationWithoutRowIndex = 
                FirstInletLocation.Substring(rowIndex.Length);

            if (firstLocationWithoutRowIndex == "") return 1;


            //column start number from 1 
            int column = 1;
            // Convert.ToInt32 throws on input such as "7x"; the exception is swallowed and the
            // column stays 1.
            try
            {
                column = System.Convert.ToInt32(firstLocationWithoutRowIndex);
            }
            catch { }
            
            return column; 

        }

        /// <summary>
        /// Base defaults for subclasses to override: content is always reported as defined.
        /// </summary>
        public virtual bool IsContentDefined()
        {
            return true;
        }
        /// <summary>
        /// FICC example with 4 columns: row 0 is "1,...,4" and row 1 is "5,...,8"; with one column
        /// the labels are just "1", "2" and so on. Other container types are labelled A, B, C and
        /// so on by row.
        /// </summary>
        public virtual string[] GetRowLabels()
        {
            if (iNumberOfRows < 1 && FirstInletLocation == null)
                return null;

            // Initialize the HeatMap row labels and column labels.
            string[] rowLabels = new string[iNumberOfRows];
            if (ContainerType == eContainerType.FICC)
            {
                for (int j = 0; j < iNumberOfRows; j++)
                {
                    int start = iNumberOfColumns * j + 1;
                    int end = iNumberOfColumns * (j + 1);
                    if (start == end)
                    {
                        rowLabels[j] = start.ToString();
                    }
                    else
                    {
                        rowLabels[j] = start.ToString() + ",...," + end.ToString();
                    }
                }
            }
            else
            {
                for (int j = 0; j < iNumberOfRows; j++)
                {
                    int charA = System.Convert.ToInt32('A') + j;
                    char charI = System.Convert.ToChar(charA);
                    rowLabels[j] = charI.ToString();
                }

            }

            return rowLabels;
        }

        /// <summary>
        /// FICC columns are labelled "C1" to "Cn"; other types are labelled "1" to "n".
        /// </summary>
        public virtual string[] GetColumnLabels()
        {
            if (iNumberOfColumns < 1 && FirstInletLocation == null)
                return null;

            // Initialize the HeatMap row labels and column labels.
            string[] columnLabels = new string[iNumberOfColumns];
            if (ContainerType == eContainerType.FICC)
            {
                for (int j = 1; j <= iNumberOfColumns; j++)
                {
                    columnLabels[j - 1] = "C" + j.ToString();
                }
            }
            else
            {
                for (int j = 1; j <= iNumberOfColumns; j++)
                {
                    columnLabels[j - 1] = j.ToString();
                }
            }

            return columnLabels;
        }

        /// <summary>
        /// Base default: every well counts as used.
        /// </summary>
        public virtual bool IsWellUsed(int colIndex, int rowIndex)
        {
            return true;
        }


        /// <summary>
        /// Base default: no data type is defined.
        /// </summary>
        public virtual bool IsTypeDefined(int dataType)
        {
            return false;
        }
        #region Serialization

        /// <summary>
        /// Runs after the formatter has restored the fields. Integer division gives, for example,
        /// 96 wells / 12 columns = 8 rows. With zero columns, the row count stays 0.
        /// </summary>
        [OnDeserialized()]
        void CalculateNoSerializedData(StreamingContext sc)
        {
            if (iNumberOfColumns > 0)
            {
                iNumberOfRows = iNumberOfWells / iNumberOfColumns;
            }

            ParseFirstInletLocationData();
        }


        /// <summary>
        /// Puts the full comma-separated list back so the stream keeps every inlet, not only the
        /// first one.
        /// </summary>
        [OnSerializing()]
        void SaveFirstInletLocationData(StreamingContext sc)
        {
            if (originalFirstInletLocationData != null)
            {
                FirstInletLocation = originalFirstInletLocationData;
            }
        }

        /// <summary>
        /// After writing, parses again to restore the split in-memory form.
        /// </summary>
        [OnSerialized()]
        void RestoreFirstInletLocationData(StreamingContext sc)
        {
            ParseFirstInletLocationData();
        }
        #endregion Serialization

        #region Serialization

        /// <summary>
        /// FileMode.Create truncates an existing file. Only SerializationException is caught and
        /// turned into a false result; I/O exceptions reach the caller. The stream is closed in
        /// every case.
        /// </summary>
        public static bool SaveAs(ContainerBase objContainer, string strFileName)
        {
            Stream stream = null; ;
            bool success = true;
            try
            {

                stream = new FileStream(strFileName, FileMode.Create); 
                
                SoapFormatter serializer = new
                       SoapFormatter();


                serializer.Serialize(stream, objContainer);
            }
            catch (SerializationException e)
            {
                String msg = "Error to serialize " + strFileName + " \nException: " + e.Message;
                Trace.WriteLine(msg);
                
                success = false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return success;
        }

        /// <summary>
        /// Writes the count as its own SOAP object, then each container in turn; Open(out List)
        /// reads back this exact layout.
        /// </summary>
        public static bool SaveAs(List<ContainerBase> objContainers, string strFileName)
        {
            Stream stream = null; ;
            bool success = true;
            try
            {
                stream = new FileStream(strFileName, FileMode.Create); 
                
                SoapFormatter serializer = new
                       SoapFormatter();
                serializer.Serialize(stream,objContainers.Count);
                for (int i = 0; i < objContainers.Count; i++)
                {
                    serializer.Serialize(stream, objContainers[i]);
                }
            }
            catch (SerializationException e)
            {
                String msg = "Error to serialize " + strFileName + " \nException: " + e.Message;
                Trace.WriteLine(msg);

                success = false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return success;
        }

        /// <summary>
        /// Any exception is written to Trace and null is returned. The result is also null when the
        /// root object is not a ContainerBase.
        /// </summary>
        public static ContainerBase Open(string strFileName)
        {

            ContainerBase container = null;
            Stream stream = null; 
            try
            {
                stream = new FileStream(strFileName,
                    FileMode.Open, FileAccess.Read);

                SoapFormatter serializer = new
                       SoapFormatter();
                container = serializer.Deserialize(stream) as ContainerBase;
            }
            catch (Exception e)
            {
                String msg = "Error to deserialize " + strFileName + " \nException: " + e.Message;
                Trace.WriteLine(msg);

            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return container;
        }

        /// <summary>
        /// Reads the count, then that many objects. If a read fails, the list keeps the containers
        /// read so far and the return value is their number. An entry is null when its object is
        /// not a ContainerBase.
        /// </summary>
        public static int Open(out List<ContainerBase> containers, string strFileName)
        {

            containers = new List<ContainerBase>();
            Stream stream = null;
            try
            {
                stream = new FileStream(strFileName,
                    FileMode.Open, FileAccess.Read);

                SoapFormatter serializer = new
                       SoapFormatter();
                int length = (int)serializer.Deserialize(stream);
                for (int i = 0; i < length; i++)
                {
                    ContainerBase container = new ContainerBase();
                    container = serializer.Deserialize(stream) as ContainerBase;
                    containers.Add(container);
                }
            }
            catch (Exception e)
            {
                String msg = "Error to deserialize " + strFileName + " \nException: " + e.Message;
                Trace.WriteLine(msg);

            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return containers.Count;
        }
        #endregion Serialization
    }
}
