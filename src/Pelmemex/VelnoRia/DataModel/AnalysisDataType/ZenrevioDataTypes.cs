/*
 * Defines the serializable typed grids that analysis results are kept in, and the gzip binary
 * reader and writer for them. Each container copies a dimension list at construction and allocates
 * its array only when Init is called. Init reads the sizes it needs from fixed positions in that
 * list and returns an error code rather than throwing. The box-data grid of grids flattens itself
 * around binary serialization through its serializing and deserialized hooks. DeepCopy and
 * ZenrevioDataSrialization both need every reachable type to carry the Serializable attribute.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.DataModel.AnalysisDataType
{
    // Base of the analysis data containers: the dimension list given at construction sizes m_data in Init.
    [Serializable]
    public abstract class ZenrevioData_base
    {
        protected ArrayList m_dim;
        private string m_strMeasureName;

        public ArrayList Dim
        {
            get { return m_dim; }
        }

        public string MeasureName
        {
            get { return m_strMeasureName; }
            set { m_strMeasureName = value; }
        }

        protected void InitDim(ArrayList al)
        {
            // Copies the list so later changes to the caller's ArrayList do not change this
            // container's sizes.
            m_dim = new ArrayList(al);
        }

        public abstract eAnalysisERROR Init();

        /// <summary>
        /// Round-trips srcObj through BinaryFormatter in memory, giving an independent copy of its
        /// whole object graph; a non-serializable type anywhere in it throws
        /// SerializationException.
        /// </summary>
        public virtual object DeepCopy(object srcObj)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                formatter.Serialize(ms, srcObj);
                // Rewinds to the start; otherwise Deserialize would begin reading at the end of
                // what was just written.
                ms.Position = 0;
                return formatter.Deserialize(ms);
            }
        }
    }

    [Serializable]
    public class CBoxData
    {
        public bool bwellfound;
        public ushort quality;
        public ushort wellx;
        public ushort welly;
        public ushort bkgndx;
        public ushort bkgndy;
        public ushort ave;
        public ushort median;
        public ushort stderrWell;
        public ushort aveBg;
        public ushort stderrBg;
        public ushort min;
        public ushort max;

        /// <summary>
        /// MemberwiseClone copies every field, and all of them are value types, so the copy shares
        /// nothing with the original; on a CTwoDyeBoxData it returns a CTwoDyeBoxData with the
        /// extra fields too.
        /// </summary>
        public CBoxData Clone()
        {
            return (CBoxData)MemberwiseClone();
        }
    }

    [Serializable]
    public class CTwoDyeBoxData : CBoxData
    {
        public ushort aveSecondDye;
        public ushort stderrWellSecondDye;
        public double percentSpeckleInPrimaryWell;
    }

    // Two-dimensional containers are sized by dimension entries 0 and 1.
    [Serializable]
    public abstract class C2DData<T> : ZenrevioData_base
    {
        public T[,] m_data;

        public override eAnalysisERROR Init()
        {
            // Needs at least two entries; e.g. Dim {16, 24} gives a 16 by 24 array.
            if (m_dim.Count < 2)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new T[(int)m_dim[0], (int)m_dim[1]];
            }
            catch
            {
                // The catch takes any exception, so a negative or non-int entry is also reported
                // as NOT_ENOUGH_MEMORY.
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    }

    // Containers of two-dimensional containers ([shot, colour]) are sized by dimension entries 2 and 3.
    [Serializable]
    public abstract class C2D2DData<T> : ZenrevioData_base
    {
        /// <summary>
        /// Each cell holds a whole inner grid; the cells start null, and Init does not create them.
        /// </summary>
        public T[,] m_data;

        public override eAnalysisERROR Init()
        {
            // Entries 0 and 1 are skipped here, so four are needed; e.g. Dim {16, 24, 3, 2} gives
            // a 3 by 2 outer array.
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new T[(int)m_dim[2], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    }

    // One-dimensional containers are sized by dimension entry 0.
    [Serializable]
    public abstract class C1DData<T> : ZenrevioData_base
    {
        public T[] m_data;

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 1)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new T[(int)m_dim[0]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    }

    [Serializable]
    public class C2DDouble : C2DData<double>
    {
        public C2DDouble(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C2DInt : C2DData<int>
    {
        public C2DInt(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C2DBool : C2DData<bool>
    {
        public C2DBool(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C2DString : C2DData<string>
    {
        public C2DString(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C2DByte : C2DData<byte>
    {
        public C2DByte(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C2DUshort : C2DData<ushort>
    {
        public C2DUshort(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C2DTwoDyeBoxData : C2DData<CTwoDyeBoxData>
    {
        public C2DTwoDyeBoxData(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C2DBoxData : C2DData<CBoxData>
    {
        public C2DBoxData(ArrayList al) { InitDim(al); }

        // Makes this a copy of src: same dimensions, each box copied.
        public void CopyToThis(C2DBoxData src)
        {
            InitDim(src.m_dim);
            // Cleared first, so a source without data leaves this container without data rather
            // than with its previous boxes.
            m_data = null;
            if (src.m_data == null)
            {
                return;
            }
            // Sized from the source array itself rather than from the copied dimensions, so the
            // loops below always stay in range.
            m_data = new CBoxData[src.m_data.GetLength(0), src.m_data.GetLength(1)];
            for (int i = 0; i < m_data.GetLength(0); i++)
            {
                for (int j = 0; j < m_data.GetLength(1); j++)
                {
                    // Null boxes stay null; each other box is cloned, so edits to this copy never
                    // reach src.
                    if (src.m_data[i, j] != null)
                    {
                        m_data[i, j] = src.m_data[i, j].Clone();
                    }
                }
            }
        }
    }

    [Serializable]
    public class C2D2DDouble : C2D2DData<C2DDouble>
    {
        public C2D2DDouble(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C2D2DUshort : C2D2DData<C2DUshort>
    {
        public C2D2DUshort(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C2D2DBoxData : C2D2DData<C2DBoxData>
    {
        // The box grids are saved flattened into plain arrays (C2D2DBoxDataSerialization).
        private C2D2DBoxDataSerialization m_flatData;
        /// <summary>
        /// Holds the live grid aside while m_data is nulled during writing, so the grid is not
        /// written twice; NonSerialized keeps it out of the stream.
        /// </summary>
        [NonSerialized]
        private C2DBoxData[,] m_heldData;

        public C2D2DBoxData(ArrayList al) { InitDim(al); }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            m_flatData = null;
            if (m_data == null || m_data.Length == 0)
            {
                return;
            }
            // If any cell or its array is missing, flattening is skipped and the grid is written
            // in its nested form with m_flatData null.
            foreach (C2DBoxData cell in m_data)
            {
                if (cell == null || cell.m_data == null)
                {
                    return;
                }
            }
            m_flatData = C2D2DBoxDataSerialization.CreateC2D2DBoxDataSerialization(m_data);
            if (m_flatData != null)
            {
                m_heldData = m_data;
                // m_data is nulled only when flattening succeeded, so the stream holds either the
                // flat form or the nested grid, never both.
                m_data = null;
            }
        }

        [OnSerialized]
        private void OnSerialized(StreamingContext context)
        {
            // Puts the live grid back after writing, so serializing leaves the object as its owner
            // had it.
            if (m_flatData != null)
            {
                m_data = m_heldData;
                m_heldData = null;
                m_flatData = null;
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // A null m_flatData after reading means the nested grid was written and m_data is
            // already filled.
            if (m_flatData != null)
            {
                m_data = m_flatData.ReconstructC2D2DBoxData();
                m_flatData = null;
            }
        }
    }

    [Serializable]
    public class C1DDouble : C1DData<double>
    {
        public C1DDouble(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C1DString : C1DData<string>
    {
        public C1DString(ArrayList al) { InitDim(al); }
    }

    [Serializable]
    public class C1D2DString : ZenrevioData_base
    {
        public C2DString[] m_data;

        public C1D2DString(ArrayList al) { InitDim(al); }

        public override eAnalysisERROR Init()
        {
            // Only entry 3 sizes the array, so four entries are needed; the C2DString slots start
            // null.
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new C2DString[(int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    }

    // Reads and writes the analysis results file (*.Processed.bin): a gzip-compressed binary serialization.
    public static class ZenrevioDataSrialization
    {
        /// <summary>
        /// obj is assigned only on success; on every error it keeps what the caller passed in.
        /// </summary>
        public static eAnalysisERROR Read<T>(string strFile, ref T obj)
        {
            if (!File.Exists(strFile))
            {
                return eAnalysisERROR.ALGO_FILE_READ_ERROR;
            }
            object read;
            try
            {
                using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (GZipStream zs = new GZipStream(fs, CompressionMode.Decompress))
                {
                    // Decompresses and deserializes in one pass; bad gzip data, a truncated file
                    // or an unknown type all become READ_DATA_ERROR.
                    read = new BinaryFormatter().Deserialize(zs);
                }
            }
            catch
            {
                return eAnalysisERROR.READ_DATA_ERROR;
            }
            // Rejecting a graph of another type keeps the cast below from throwing.
            if (!(read is T))
            {
                return eAnalysisERROR.READ_DATA_TYPE_ERROR;
            }
            obj = (T)read;
            return eAnalysisERROR.ALGO_NO_ERROR;
        }

        public static eAnalysisERROR Write<T>(string strFile, T obj)
        {
            try
            {
                using (FileStream fs = new FileStream(strFile, FileMode.Create, FileAccess.Write))
                using (GZipStream zs = new GZipStream(fs, CompressionMode.Compress))
                {
                    // The nested usings dispose the GZipStream before the FileStream, which writes
                    // the compressed trailer before the file closes.
                    new BinaryFormatter().Serialize(zs, obj);
                }
            }
            catch
            {
                return eAnalysisERROR.ALGO_FILE_WRITE_ERROR;
            }
            return eAnalysisERROR.ALGO_NO_ERROR;
        }
    }
}
