/*
 * Holds the containers for analysis results. Each class derived from ZenrevioData_base records its
 * dimension list through InitDim in its constructor, but allocates its typed m_data array only
 * when Init is called, so Init must run before m_data is read. Init does not throw. It returns
 * DIMENTION_MISMATCH when the dimension list is too short and NOT_ENOUGH_MEMORY when allocation
 * throws. C2D2DBoxDataSerialization flattens a grid of C2DBoxData, each holding a 2D CBoxData
 * array, into parallel flat arrays and rebuilds an equivalent grid from them. CRippedImage and
 * ClustersInSingleSNP are plain field holders with no logic.
 */
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;
using CImage = Pelmemex.VelnoRia.DataModel.Images.BMImage;
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO.Compression;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel.AnalysisParameter;

namespace Pelmemex.VelnoRia.DataModel.AnalysisDataType
{
    /// <summary>
    /// Flat copy of a C2DBoxData[,] grid that a formatter can store. The constructor copies values
    /// out, ReconstructC2D2DBoxData copies them back into new objects, and
    /// CreateC2D2DBoxDataSerialization wraps the constructor so that a failure yields null instead
    /// of an exception.
    /// </summary>
    [Serializable]
    public class C2D2DBoxDataSerialization 
    {
        /// <summary>
        /// nDim1 and nDim2 are the outer grid sizes. nDim3 and nDim4 are the inner CBoxData array
        /// sizes, read only from grid cell [0,0]. Reconstruction relies on all four, so they must
        /// be set before any slot is read.
        /// </summary>
        private Int32 nDim1 = 0;
        private Int32 nDim2 = 0;
        private Int32 nDim3 = 0;
        private Int32 nDim4 = 0;

        /// <summary>
        /// One array per CBoxData field, thirteen in all, each of length nDim1*nDim2*nDim3*nDim4.
        /// The same index in every array refers to the same inner cell. Because the class is marked
        /// Serializable, these private fields are what a runtime formatter writes and reads.
        /// </summary>
        private bool[] bwellfound = null;
        private ushort[] quality = null;
        private ushort[] wellx = null;
        private ushort[] welly = null;
        private ushort[] bkgndx = null;
        private ushort[] bkgndy = null;
        private ushort[] ave = null;
        private ushort[] median = null;
        private ushort[] stderrWell = null;
        private ushort[] aveBg = null;
        private ushort[] stderrBg = null;
        private ushort[] min = null;
        private ushort[] max = null;

        public C2D2DBoxDataSerialization(C2DBoxData[,] BoxData2D)
        {
            nDim1 = BoxData2D.GetLength(0);
            nDim2 = BoxData2D.GetLength(1);
            // Inner sizes come from cell [0,0] alone. Every other cell's m_data must be at least
            // this large, or the indexing below throws. Rows or columns beyond these sizes are
            // silently not copied.
            nDim3 = BoxData2D[0, 0].m_data.GetLength(0);
            nDim4 = BoxData2D[0, 0].m_data.GetLength(1);
            // For example, a 2 by 3 grid of 4 by 5 inner arrays gives 2*3*4*5 = 120 slots in each
            // of the thirteen arrays.
            int numberElements = nDim1 * nDim2 * nDim3 * nDim4;
            bwellfound = new bool[numberElements];
            quality = new ushort[numberElements];
            wellx = new ushort[numberElements];
            welly = new ushort[numberElements];
            bkgndx = new ushort[numberElements];
            bkgndy = new ushort[numberElements];
            ave = new ushort[numberElements];
            median = new ushort[numberElements];
            stderrWell = new ushort[numberElements];
            aveBg = new ushort[numberElements];
            stderrBg = new ushort[numberElements];
            min = new ushort[numberElements];
            max = new ushort[numberElements];

            // i advances in row-major order, so inner cell [j3,j4] of grid cell [j1,j2] lands at
            // ((j1*nDim2 + j2)*nDim3 + j3)*nDim4 + j4. With the sizes above, grid cell [1,2] and
            // inner cell [3,4] give ((1*3+2)*4+3)*5+4 = 119, the last slot.
            int i = 0;
            for (int j1 = 0; j1 < nDim1; j1++)
            {
                for (int j2 = 0; j2 < nDim2; j2++)
                {
                    // A grid cell whose m_data is null is tolerated here. Its slots are skipped by
                    // the null test below rather than causing an exception.
                    CBoxData[,] cData = BoxData2D[j1, j2].m_data;
                    for (int j3 = 0; j3 < nDim3; j3++)
                    {
                        for (int j4 = 0; j4 < nDim4; j4++)
                        {


                            // Null inner entries are skipped, and their slots keep the array
                            // defaults of false and 0. After reconstruction they therefore come
                            // back as objects holding zeros, not as nulls.
                            if (cData != null && cData[j3, j4] != null)
                            {
                                bwellfound[i] = cData[j3, j4].bwellfound;
                                quality[i] = cData[j3, j4].quality;
                                wellx[i] = cData[j3, j4].wellx;
                                welly[i] = cData[j3, j4].welly;
                                bkgndx[i] = cData[j3, j4].bkgndx;
                                bkgndy[i] = cData[j3, j4].bkgndy;
                                ave[i] = cData[j3, j4].ave;
                                median[i] = cData[j3, j4].median;
                                stderrWell[i] = cData[j3, j4].stderrWell;
                                aveBg[i] = cData[j3, j4].aveBg;
                                stderrBg[i] = cData[j3, j4].stderrBg;
                                min[i] = cData[j3, j4].min;
                                max[i] = cData[j3, j4].max;
                            }//if value not null
                            // Incremented outside the null test so that every position consumes
                            // exactly one slot. Otherwise a single null cell would shift all later
                            // cells onto the wrong indexes.
                            i++;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh grid from the stored sizes, walking the indexes in the same nested order
        /// as the constructor so that slot i maps back to the cell it came from. If anything
        /// throws, the message is traced and null is returned, so callers must check the result.
        /// </summary>
        public C2DBoxData[,] ReconstructC2D2DBoxData( )
        {
            C2DBoxData[,] BoxData2D = null;
            try
            {
                BoxData2D = new C2DBoxData[nDim1, nDim2];

                // The inner sizes are passed to C2DBoxData as a two-entry ArrayList, in the order
                // nDim3, then nDim4.
                ArrayList alDim = new ArrayList();
                alDim.Add(nDim3);
                alDim.Add(nDim4);
  
                int i = 0;
                for (int j1 = 0; j1 < nDim1; j1++)
                {
                    for (int j2 = 0; j2 < nDim2; j2++)
                    {
                        // Init's return code is not examined. If it leaves m_data null, the inner
                        // loops still run and advance i, so later cells stay aligned, but this
                        // cell ends up without box data.
                        BoxData2D[j1, j2] = new C2DBoxData(alDim);
                        BoxData2D[j1, j2].Init();
                        CBoxData[,] cData = BoxData2D[j1, j2].m_data;
                        for (int j3 = 0; j3 < nDim3; j3++)
                        {
                            for (int j4 = 0; j4 < nDim4; j4++)
                            {
                                if (cData != null)
                                {
                                    // Every inner position gets a new CBoxData, including
                                    // positions that were null when the grid was flattened. Those
                                    // come back with bwellfound false and every number 0.
                                    cData[j3, j4] = new CBoxData();
                                    cData[j3, j4].bwellfound = bwellfound[i];
                                    cData[j3, j4].quality = quality[i];
                                    cData[j3, j4].wellx = wellx[i];
                                    cData[j3, j4].welly = welly[i];
                                    cData[j3, j4].bkgndx = bkgndx[i];
                                    cData[j3, j4].bkgndy = bkgndy[i];
                                    cData[j3, j4].ave = ave[i];
                                    cData[j3, j4].median = median[i];
                                    cData[j3, j4].stderrWell = stderrWell[i];
                                    cData[j3, j4].aveBg = aveBg[i];
                                    cData[j3, j4].stderrBg = stderrBg[i];
                                    cData[j3, j4].min = min[i];
                                    cData[j3, j4].max = max[i];
                                }//if value not null
                                i++;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The failure goes to the "Serialization" trace source and to the Trace listeners.
                // The exception is not rethrown.
                TraceSource tracer = new System.Diagnostics.TraceSource("Serialization");
                string strMsg = "Error to reconstruct C2D2DBoxData " + " \n" + "Exception: " + e.Message;
                tracer.TraceInformation(strMsg);
                tracer.Flush();
                Trace.WriteLine(strMsg);
                BoxData2D = null;
            }
            return BoxData2D;
        }//ReconstructC2D2DBoxData

        /// <summary>
        /// Guards the constructor. It returns null for a null grid, for a null m_data in cell
        /// [0,0], or, after tracing, when the constructor throws. The result is never an exception,
        /// so callers must check for null.
        /// </summary>
        public static C2D2DBoxDataSerialization  CreateC2D2DBoxDataSerialization(C2DBoxData[,] BoxData)
        {
            if (BoxData == null)
            {
                return null;
            }
            // Only cell [0,0] is checked because the constructor reads the inner sizes from it.
            // Null m_data in any other cell is handled inside the constructor loop.
            if (BoxData[0, 0].m_data == null)
            {
                return null;
            }
            C2D2DBoxDataSerialization c2d2DBoxDataSerialization = null;
            try
            {
                c2d2DBoxDataSerialization = new C2D2DBoxDataSerialization (BoxData);
            }
            catch (Exception e)
            {
                TraceSource tracer = new System.Diagnostics.TraceSource("Serialization");
                string strMsg = "Error to create C2D2DBox Serialization Data " + " \n" + "Exception: " + e.Message;
                tracer.TraceInformation(strMsg);
                tracer.Flush();
                Trace.WriteLine(strMsg);
                c2d2DBoxDataSerialization = null;
            }
            return c2d2DBoxDataSerialization;
        }//CreateC2D2DBoxDataSerialization
    }//class C2D2DBoxDataSerialization 

    [Serializable]
    public class C2D2DTwoDyeBoxData : ZenrevioData_base
    {
        /// <summary>
        /// After Init this has the shape [m_dim[2], m_dim[3]]. Its elements stay null until the
        /// caller assigns C2DTwoDyeBoxData objects.
        /// </summary>
        public C2DTwoDyeBoxData[,] m_data;

        public C2D2DTwoDyeBoxData(ArrayList al)
        {
            InitDim(al);
        }
        /// <summary>
        /// Requires at least four dimension entries but sizes the array only from entries 2 and 3.
        /// Entries 0 and 1 are not read here.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                // Any exception from this allocation is turned into NOT_ENOUGH_MEMORY by the bare
                // catch below, including an OverflowException from a negative size. The same
                // pattern applies in every Init in this file.
                m_data = new C2DTwoDyeBoxData[(int)m_dim[2], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C2D2DTwoDyeBoxData

    [Serializable]
    public class C4DBoxData : ZenrevioData_base
    {
        /// <summary>
        /// After Init this is a four-dimensional grid sized directly by m_dim[0] through m_dim[3].
        /// Every element is a null reference until filled.
        /// </summary>
        public CBoxData[, , ,] m_data;

        public C4DBoxData(ArrayList al)
        {
            InitDim(al);
        }
        /// <summary>
        /// Returns null for any source, so no copy can be obtained through this override. The other
        /// DeepCopy overrides in this file behave the same way.
        /// </summary>
        public override object DeepCopy(object srcObj)
        {
            return null;
        }
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new CBoxData[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C4DBoxData

    [Serializable]
    public class C4DTwoDyeBoxData : ZenrevioData_base
    {
        /// <summary>
        /// Same shape rules as C4DBoxData. The elements are null CTwoDyeBoxData references until
        /// assigned.
        /// </summary>
        public CTwoDyeBoxData[, , ,] m_data;

        public C4DTwoDyeBoxData(ArrayList al)
        {
            InitDim(al);
        }
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new CTwoDyeBoxData[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C4DTwoDyeBoxData

    [Serializable]
    public class C4DBool : ZenrevioData_base
    {
        /// <summary>
        /// Sized by all four dimensions. A newly allocated bool array starts with every element
        /// false.
        /// </summary>
        public bool[, , ,] m_data;

        public C4DBool(ArrayList al)
        {
            InitDim(al);
        }
        public override object DeepCopy(object srcObj)
        {
            return null;
        }
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new bool[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C4DBool

    [Serializable]
    public class C4DInt : ZenrevioData_base
    {
        /// <summary>
        /// Sized by all four dimensions, with every element 0 after Init.
        /// </summary>
        public int[, , ,] m_data;

        public C4DInt(ArrayList al)
        {
            InitDim(al);
        }
        public override object DeepCopy(object srcObj)
        {
            return null;
        }
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new int[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C4DInt

    [Serializable]
    public class C3DDouble : ZenrevioData_base
    {
        public double[,,] m_data;

        public C3DDouble(ArrayList al)
        {
            InitDim(al);
        }
        public override object DeepCopy(object srcObj)
        {
            return null;
        }
        /// <summary>
        /// Still demands four dimension entries, but builds only a three-dimensional array from
        /// entries 0, 1 and 3, skipping entry 2. For example, dimensions {10, 20, 2, 40} give a 10
        /// by 20 by 40 array.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new double[(int)m_dim[0], (int)m_dim[1], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C3DDouble

    [Serializable]
    public class C3DBool : ZenrevioData_base
    {
        /// <summary>
        /// Uses the same index pattern as C3DDouble: dimension entry 2 is dropped. Every element is
        /// false after Init.
        /// </summary>
        public bool[, ,] m_data;

        public C3DBool(ArrayList al)
        {
            InitDim(al);
        }
        public override object DeepCopy(object srcObj)
        {
            return null;
        }
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new bool[(int)m_dim[0], (int)m_dim[1], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C3DBool

    [Serializable]
    public class C3DByte : ZenrevioData_base
    {
        /// <summary>
        /// Uses the same three dimension entries as C3DDouble, with every byte 0 after Init.
        /// </summary>
        public byte[, ,] m_data;

        public C3DByte(ArrayList al)
        {
            InitDim(al);
        }
        public override object DeepCopy(object srcObj)
        {
            return null;
        }
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new byte[(int)m_dim[0], (int)m_dim[1], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C3DByte

    [Serializable]
    public class C4DDouble : ZenrevioData_base
    {
        /// <summary>
        /// Sized by all four dimension entries, with every element 0.0 after Init.
        /// </summary>
        public double[, , ,] m_data;

        public C4DDouble(ArrayList al)
        {
            InitDim(al);
        }
        public override object DeepCopy(object srcObj)
        {
            return null;
        }
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new double[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C4DDouble

    [Serializable]
    public class C4DPoint : ZenrevioData_base
    {
        /// <summary>
        /// Point is a value type, so every element is Point(0,0) right after Init, with no
        /// per-element construction needed.
        /// </summary>
        public Point[, , ,] m_data;

        public C4DPoint(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new Point[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C4DPoint

    // CRippedImage
    [Serializable]
    public class CRippedImage
    {
        ///
        /// 
        /// expanded ripped image for extra well analysis
        ///
        CImage bmImage;			//2D bitmap image object
        string fileName;		//Ripped image file name
        C2DBoxData boxData;		//Extracted Box data from the 2D bitmap image
        /// <summary>
        /// Plain accessor with no validation. Image, FileName and BoxData are set independently,
        /// and nothing here keeps boxData consistent with bmImage.
        /// </summary>
        public CImage Image
        {
            get
            {
                return bmImage;
            }
            set
            {
                bmImage = value;
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public C2DBoxData BoxData
        {
            get
            {
                return boxData;
            }
            set
            {
                boxData = value;
            }
        }
    } //CRippedImage

    [Serializable]
    public class C1DRippedImage : ZenrevioData_base
    {
        public CRippedImage[] m_data;

        public C1DRippedImage(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        /// <summary>
        /// Requires four dimension entries but sizes the array by entry 0 alone. Every slot is a
        /// null CRippedImage until the caller assigns one.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new CRippedImage[(int)m_dim[0]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C1DRippedImage

    [Serializable]
    public class C1D2DBool : ZenrevioData_base
    {
        /// <summary>
        /// One C2DBool per index of the last dimension entry, m_dim[3]. Entries are null until the
        /// caller creates them, each with its own dimension list.
        /// </summary>
        public C2DBool[] m_data;

        public C1D2DBool(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new C2DBool[(int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C1D2DBool

    [Serializable]
    public class C1DInt : ZenrevioData_base
    {
        public int[] m_data;

        public C1DInt(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        /// <summary>
        /// The only type here that accepts a single dimension entry. Only m_dim[0] is read.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 1)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new int[(int)m_dim[0]];
                // A new int array is already zero-filled by the runtime, so after this loop every
                // element is 0 either way.
                for (int i = 0; i < (int)m_dim[0]; i++)
                {
                    m_data[i] = 0;
                }
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C1DInt

    [Serializable]
    public class C1D1DInt : ZenrevioData_base
    {
        public C1DInt[] m_data;

        public C1D1DInt(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        /// <summary>
        /// Sized by m_dim[3], like C1D2DBool. Each slot is null until a C1DInt is created for it,
        /// and that object carries its own dimension list and needs its own Init.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new C1DInt[(int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C1D1DInt

    [Serializable]
    public class C1D1DDouble : ZenrevioData_base
    {
        public C1DDouble[] m_data;

        public C1D1DDouble(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        /// <summary>
        /// Same layout as C1D1DInt, holding C1DDouble objects, one per index of m_dim[3]. All slots
        /// are null after Init.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new C1DDouble[(int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C1D1DDouble

    [Serializable]
    public class C1D2DInt : ZenrevioData_base
    {
        public C2DInt[] m_data;

        public C1D2DInt(ArrayList al)
        {
            InitDim(al);
        }
        public override object DeepCopy(object srcObj)
        {
            return null;
        }
        /// <summary>
        /// One C2DInt slot per index of m_dim[3], each null after Init.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new C2DInt[(int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C1D2DInt

    [Serializable]
    public class C1D2DByte : ZenrevioData_base
    {
        public C2DByte[] m_data;

        public C1D2DByte(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        /// <summary>
        /// One C2DByte slot per index of m_dim[3], each null after Init.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new C2DByte[(int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C1D2DByte

    [Serializable]
    public class C1D2DDouble : ZenrevioData_base
    {
        public C2DDouble[] m_data;

        public C1D2DDouble(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        /// <summary>
        /// One C2DDouble slot per index of m_dim[3], each null after Init.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new C2DDouble[(int)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C1D2DDouble

    [Serializable]
    public class ClustersInSingleSNP
    {
        /// <summary>
        /// There is no constructor, so every array field starts null and every numeric field starts
        /// 0 until a caller fills them. The arrays' lengths are not tied to each other by any code
        /// here.
        /// </summary>
        public double[][] m_clusterCenter;
        public int[] m_clusterAlleleIdentification;
        public int[] m_pointLabels;
        public double m_clusteringConfidence;
        public double[] m_autoCallConfidence;
        public int m_numAutoClusters;

        public int m_numberOfPointsXX;
        public int m_numberOfPointsXY;
        public int m_numberOfPointsYY;

        public double[] m_majorAxisXX;
        public double[] m_minorAxisXX;

        public double[] m_majorAxisXY;
        public double[] m_minorAxisXY;
        public double[] m_majorAxisYY;
        public double[] m_minorAxisYY;

        public double[] m_predictedCenterXX;
        public double[] m_predictedCenterXY;
        public double[] m_predictedCenterYY;
    }

    [Serializable]
    public class C2DClusterModel : ZenrevioData_base
    {
        public ClustersInSingleSNP[] m_data;

        public C2DClusterModel(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        /// <summary>
        /// Requires at least two dimension entries but reads only m_dim[0]. The result is one null
        /// ClustersInSingleSNP slot per index.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new ClustersInSingleSNP[(int)m_dim[0]];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C2DClusterModel

    [Serializable]
    public class C2DCalibrationModel : ZenrevioData_base
    {
        public double[][] m_data;

        public C2DCalibrationModel(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object srcObj)
        {
            return null;
        }

        /// <summary>
        /// Allocates only the outer array of the jagged structure, with length m_dim[0]. Each row
        /// is null and gets whatever length its filler chooses, so rows may differ in length.
        /// m_dim[1] is checked for presence but not used.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2)
            {
                return eAnalysisERROR.DIMENTION_MISMATCH;
            }
            try
            {
                m_data = new double[(int)m_dim[0]][];
            }
            catch
            {
                return eAnalysisERROR.NOT_ENOUGH_MEMORY;
            }
            return eAnalysisERROR.ERR_NONE;
        }
    } // C2DCalibrationModel
}
