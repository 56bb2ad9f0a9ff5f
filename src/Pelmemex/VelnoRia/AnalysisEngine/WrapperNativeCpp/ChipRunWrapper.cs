/*
 * Bridges managed analysis code to a native image-analysis library. It reads the run layout and
 * the dye, reference and target names from a text run log, builds and configures a native
 * well-detection prerequisite object from a parameter list and chip corner points, and runs native
 * threshold-cycle and baseline-removal routines over every well of every target dye. Temporary
 * native buffers come from NativeMethods.Alloc or New and go back through Free or Delete inside
 * each method. m_pPre and m_pImage persist across calls and are released by Dispose or the
 * finalizer. LoadFileNamesFromLogFile and InitDAPrerequisite set the colour, shoot and well counts
 * that the per-well loops rely on, so they must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
 

namespace Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp
{
    [Serializable]
    public partial class ChipRunWrapper:IDisposable
    {
        private const int SmallestNameLength = 255;//length of one name entry in the log file reader
        private const int MaxNumberOfFrames = 100;//name entries reserved per target dye

        private ReportProgressDelegate m_ReportProgress;
        private CancellationPendingDelegate m_CancellationPending;
        /// <summary>
        /// Native prerequisite object, created lazily by InitDAPrerequisite or SetImageDimension,
        /// whichever runs first, and released by Cleanup or ChainFinalize. The chip corner methods
        /// dereference it, so one of those two must have run before them.
        /// </summary>
        private unsafe CDAPrerequisite* m_pPre;
        private bool m_bProcessedAlready;

        public Boolean m_bHasChipConrners;
        public Boolean m_bCornersWereManuallyFound;
        public Boolean m_bAllProcessed;

        public int m_iNumShoots;//number of images per well, all colors are included
        public int m_iNumColors;//number of colors
        public int m_iNumXWells;
        public int m_iNumYWells;

        public int m_iNumXDetectableWells;//detectable Nanowells in X direction
        /// <summary>
        /// Filled only when InitDAPrerequisite finds a manual X list in its parameters; the block
        /// comes from NativeMethods.Alloc and holds m_iNumXDetectableWells ints.
        /// </summary>
        unsafe public int* m_pXWellPositions;//well index  in X direction of detected Nanowells
        public int m_iNumYDetectableWells;//detectable Nanowells in Y directions
        /// <summary>
        /// Filled only when InitDAPrerequisite finds a manual Y list; the block holds
        /// m_iNumYDetectableWells ints.
        /// </summary>
        unsafe public int* m_pYWellPositions;//well index  in Y direction of detected Nanowells

        public int m_iNumXBlocks;
        public int m_iNumYBlocks;

        public string m_strLogFileName;
        public string m_strDataFolder;
        public string m_strBMLFolder;
        public ArrayList m_strDyeNames;
        public ArrayList m_strReferences;
        /// <summary>
        /// One list per target dye, m_iNumColors - 1 of them, because colour index 0 gets no target
        /// list. This matches the per-well loops, which also start at colour 1.
        /// </summary>
        public ArrayList[] m_strTargets;

        #region IDisposable cleanup code
 
        /// <summary>
        /// Releases the native image and then the prerequisite, each through its Release call
        /// followed by Delete. Each field is set to null afterwards, so a second call finds null
        /// and does nothing. Reached from Dispose(false), that is from the finalizer.
        /// </summary>
        unsafe private void Cleanup()//this is for release of unmanaged object pointers
        {
            CSingleImage* pImage = m_pImage;
            if (pImage != null)
            {
                NativeMethods.CSingleImage_Release(pImage);
                NativeMethods.Delete(pImage);
                m_pImage = null;
            }
            CDAPrerequisite* pPre = m_pPre;
            if (pPre != null)
            {
                NativeMethods.DAPrerequisite_Release(pPre);
                NativeMethods.Delete(pPre);
                m_pPre = null;
            }

        }
 
        /// <summary>
        /// Starts with every count at zero and every native pointer null. The null pointers are
        /// what Cleanup and ChainFinalize test, and what the lazy creation in InitDAPrerequisite
        /// and SetImageDimension checks before building m_pPre.
        /// </summary>
        public unsafe ChipRunWrapper()
        {
            m_bProcessedAlready = false;
            m_iNumShoots = 0;
            m_iNumColors = 0;
            m_iNumXWells = 0;
            m_iNumYWells = 0;
            m_iNumXBlocks = 0;
            m_iNumYBlocks = 0;
            m_iNumXDetectableWells = 0;
            m_pXWellPositions = null;
            m_iNumYDetectableWells = 0;
            m_pYWellPositions = null;
    
            m_pPre = null;            
            m_pImage = null;
            m_bAllProcessed = false;
            m_bHasChipConrners = false;
            m_bCornersWereManuallyFound = false;
        }

 
        /// <summary>
        /// Runs the same release sequence as Cleanup; this one is reached from Dispose(true), the
        /// explicit disposal path.
        /// </summary>
        unsafe private void ChainFinalize()
        {
            CSingleImage* pImage = m_pImage;
            if (pImage != null)
            {
                NativeMethods.CSingleImage_Release(pImage);
                NativeMethods.Delete(pImage);
                m_pImage = null;
            }
            CDAPrerequisite* pPre = m_pPre;
            if (pPre != null)
            {
                NativeMethods.DAPrerequisite_Release(pPre);
                NativeMethods.Delete(pPre);
                m_pPre = null;
            }
            
        }

        #endregion
        
        #region Generic Wrapper Infrastructure Code
        
        /// <summary>
        /// Native image used by the callback setters and ReleaseCppImageBlock. The callback setters
        /// write through it without a null check, so it must be non-null when they run.
        /// </summary>
        private unsafe CSingleImage* m_pImage;//for images
        private ValueType ImageData;//for images

        /// <summary>
        /// U1 return marshalling makes native callers see a one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool CancellationPendingDelegate();
        /// <summary>
        /// Managed progress signature: a number and a text, as forwarded from native code by
        /// OnReportProgress.
        /// </summary>
        public delegate void ReportProgressDelegate(int n, string s);
        /// <summary>
        /// Native-facing progress signature: the text arrives as a pointer to a zero-terminated
        /// ANSI string rather than as a managed string.
        /// </summary>
        public unsafe delegate void UnmanagedReportProgressDelegate(int n, sbyte * s);

        /// <summary>
        /// Target of the native progress function pointer. It converts the ANSI text to a string
        /// and forwards both values to the subscribers. The handler field is copied to a local
        /// first, so an unsubscribe on another thread cannot null it between the test and the call.
        /// </summary>
        public unsafe void OnReportProgress(int n, sbyte * s)
        {          
            ReportProgressDelegate rpd;
            string str = Marshal.PtrToStringAnsi(new IntPtr(s));
            rpd = m_ReportProgress;
            if (rpd != null)
                rpd(n, str);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool OnCancellationPending()
        {
            CancellationPendingDelegate cpd;
            cpd = m_CancellationPending;
            return cpd == null ? false : cpd();
        }

        /// <summary>
        /// Locks on the instance while combining or removing handlers, so concurrent subscriptions
        /// cannot overwrite each other. Readers such as OnReportProgress copy the field without
        /// taking the lock.
        /// </summary>
        public event ReportProgressDelegate ReportProgressEvent
        {
            add
            {
                lock (this)
                    m_ReportProgress = (ReportProgressDelegate)System.Delegate.Combine(m_ReportProgress, value);
            }
            remove
            {
                lock (this)
                    m_ReportProgress = (ReportProgressDelegate)System.Delegate.Remove(m_ReportProgress, value);
            }
        }

        /// <summary>
        /// Uses the same copy-then-invoke pattern as OnReportProgress, for managed callers that
        /// already hold a string.
        /// </summary>
        protected void raise_ReportProgressEvent(int value0, string value1)
        {
            ReportProgressDelegate l = m_ReportProgress;

            if (l != null)
                l(value0, value1);
        }

        public event CancellationPendingDelegate CancellationPendingEvent
        {
            add
            {
                lock (this)
                    m_CancellationPending = (CancellationPendingDelegate)System.Delegate.Combine(m_CancellationPending, value);
            }
            remove
            {
                lock (this)
                    m_CancellationPending = (CancellationPendingDelegate)System.Delegate.Remove(m_CancellationPending, value);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool raise_CancellationPendingEvent()
        {
            CancellationPendingDelegate l = m_CancellationPending;

            if (l != null)
                return l();

            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool BoxDataFromImage(CSingleImage* pImage, C2DBoxData pOutput)
        {
            return BoxDataFromImage(pImage, pOutput, false);
        }

        /// <summary>
        /// Wraps OnReportProgress in a delegate, keeps that delegate reachable with a GCHandle and
        /// stores its native function pointer in m_pImage. The returned handle must stay allocated
        /// for as long as native code may call the pointer, because once it is freed the delegate
        /// can be collected. Pass it to FreeProgressReportCallback afterwards.
        /// </summary>
        unsafe GCHandle SetProgressReportCallback()
        {
            UnmanagedReportProgressDelegate funcDelegate = new UnmanagedReportProgressDelegate(OnReportProgress);
            GCHandle gch = GCHandle.Alloc(funcDelegate);

            IntPtr ip = Marshal.GetFunctionPointerForDelegate(funcDelegate);
            m_pImage->reportProgressFunc = ip.ToPointer();
            return gch;
            
        }

        /// <summary>
        /// Frees the handle returned by SetProgressReportCallback; after this the stored native
        /// pointer must no longer be called.
        /// </summary>
        void FreeProgressReportCallback(GCHandle gch)
        {
            gch.Free();
        }

        /// <summary>
        /// Does the same as SetProgressReportCallback, but for OnCancellationPending and the cancel
        /// slot of m_pImage.
        /// </summary>
        unsafe GCHandle SetCancellationPendingCallback()
        {
            CancellationPendingDelegate funcDelegate = new CancellationPendingDelegate(OnCancellationPending);
            GCHandle gch = GCHandle.Alloc(funcDelegate);

            IntPtr ip = Marshal.GetFunctionPointerForDelegate(funcDelegate);
            m_pImage->cancel = ip.ToPointer();
            return gch;
        }

        void FreeCancellationPendingCallback(GCHandle gch)
        {
            gch.Free();
        }

        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        public bool LoadFileNamesFromLogFile(string pFileName)
        {
            //1. populate intensity data
            unsafe
            {
                sbyte* pStr;
                // Native 1024-byte buffer for the file name, passed with its size; every return
                // path below frees it.
                pStr = (sbyte*)NativeMethods.Alloc(1024);
                StrToLPSTR(pFileName, pStr, 1024);
                CTextLogFileReader* pRunLog;
                // Raw storage is allocated first and the native constructor then runs inside it.
                // If that constructor throws, bConstructed stays false and the finally block
                // deletes the raw storage before the exception propagates.
                pRunLog = (CTextLogFileReader*)NativeMethods.New((uint)sizeof(CTextLogFileReader));
         
                CTextLogFileReader* pLogFile;
                /* Exception handling: delete pRunLog if the c++ constructor call fails */
                bool bConstructed = false;
                try
                {
                    if (pRunLog != null)
                        pLogFile = NativeMethods.CTextLogFileReader_Constructor(pRunLog);
                    else pLogFile = null;//failed to allocate
                    bConstructed = true;
                }
                finally
                {
                    if (!bConstructed)
                        NativeMethods.Delete(pRunLog);
                }

                // A zero result from the native loader means the load failed, and the method gives
                // up before touching any fields.
                if (NativeMethods.CTextLogFileReader_LoadFile(pLogFile, pStr) == 0)
                {
                    NativeMethods.Free(pStr);
                    return false;
                }

                //2. populate run information
                if (pLogFile->NumberOfFrames < 0 || pLogFile->NumberOfFrames > MaxNumberOfFrames)
                {
                    NativeMethods.Free(pStr);
                    return false;
                }
                // The frame count becomes m_iNumShoots, the curve length that the Ct methods copy
                // per well.
                m_iNumShoots = pLogFile->NumberOfFrames;
                m_iNumColors = pLogFile->NumberOfChannels;
                int i;
                //allocate memory for target array
                m_strTargets = new ArrayList[m_iNumColors - 1];


                for (i = 0; i < m_iNumColors - 1; i++)
                {
                    m_strTargets[i] = new ArrayList();
                }

                //allocate memory for dye names
                m_strReferences = new ArrayList();
                // Dye names are taken first, one per colour, in the order the log stores them.
                m_strDyeNames = new ArrayList();

                //assign the dye names
                for (i = 0; i < m_iNumColors; i++)
                    m_strDyeNames.Add(new string(pLogFile->DyeSmallestNames + i * SmallestNameLength));

                //assign the reference and target names
                for (i = 0; i < m_iNumShoots; i++)
                {
                    // Name tables are flat character arrays with one SmallestNameLength slot per
                    // entry, and new string(sbyte*) reads a slot up to its terminating zero. For
                    // example, frame 3's reference name starts at 3 * 255 = 765 characters.
                    m_strReferences.Add(new string(pLogFile->ReferenceSmallestNames + i * SmallestNameLength));
                    // With two colours, the single target list can take two names per frame: one
                    // from the first block when SpotIsPresent[0] is not -1, and one from the
                    // second block when SpotIsPresent[2] is not -1. With three colours, each
                    // target dye takes one block. Any other colour count adds no targets.
                    if (m_iNumColors == 2)
                    {
                        if (pLogFile->SpotIsPresent[0] != -1)
                            m_strTargets[0].Add(new string(pLogFile->TargetSmallestNames + i * SmallestNameLength));
                        // The second target block starts MaxNumberOfFrames entries in, so frame
                        // 2's entry there is at (2 + 100) * 255 = 26010 characters.
                        if (pLogFile->SpotIsPresent[2] != -1)
                            m_strTargets[0].Add(new string(pLogFile->TargetSmallestNames + (i + MaxNumberOfFrames) * SmallestNameLength));

                    }
                    else if (m_iNumColors == 3)
                    {
                        m_strTargets[0].Add(new string(pLogFile->TargetSmallestNames + i * SmallestNameLength));
                        m_strTargets[1].Add(new string(pLogFile->TargetSmallestNames + (i + MaxNumberOfFrames) * SmallestNameLength));
                    }
                }

                //clean up memory
                NativeMethods.Free(pStr);
            }
            return true;
        }



        [return: MarshalAs(UnmanagedType.U1)]
        public bool InitDAPrerequisite(ArrayList pars)
        {
            unsafe
            {
                CFindWellPars* pFindWellPars;
                pFindWellPars = (CFindWellPars*)NativeMethods.New((uint)sizeof(CFindWellPars));
                CFindWellPars* pFWP;
                pFWP = pFindWellPars;

                pFWP->realTimeAnalysis = ((Int32)pars[0]) == 0 ? 0 : 1;
                pFWP->FreeRunUsed = ((Int32)pars[1]) == 0 ? 0 : 1;
                pFWP->RemovePhosphorscence = ((Int32)pars[2]) == 0 ? 0 : 1;
                pFWP->UseUniformWeights = ((Int32)pars[3]) == 0 ? 0 : 1;

                pFWP->XWellNum = (Int32)pars[4];
                pFWP->YWellNum = (Int32)pars[5];
                pFWP->ChipModelType = (Int32)pars[6];
                pFWP->XBlockNum = (Int32)pars[15];
                pFWP->YBlockNum = (Int32)pars[16];
                pFWP->TailOfChannel = (Int32)pars[9];
                pFWP->StartOfChannel = (Int32)pars[10];

                // The corner position and the body shifts and offsets are fixed at zero here
                // rather than taken from pars.
                pFWP->XChipCornerPosition = 0;
                pFWP->YChipCornerPosition = 0;
                pFWP->XChipCornerRegionSize = (Int32)pars[7];// the chamber box size, used as the well width
                pFWP->YChipCornerRegionSize = (Int32)pars[8];

                pFWP->WellXSize = (Int32)pars[13];
                pFWP->WellYSize = (Int32)pars[14];

                pFWP->WellBodyShiftInX = 0;
                pFWP->WellBodyShiftInY = 0;
                pFWP->XOffsetToWellBodyLeft = 0;
                pFWP->YOffsetToWellBodyTop = 0;

                // These configured counts are the grid sizes that Ct and the baseline methods
                // iterate over, independent of any manual detectable-well list.
                m_iNumXWells = pFWP->XWellNum;
                m_iNumYWells = pFWP->YWellNum;

                // Entries past index 16 hold optional manual lists: a marker, a count, then that
                // many well indices. For example, [(uint)-3, 3, 0, 5, 9] gives
                // m_iNumXDetectableWells = 3 and X positions 0, 5 and 9.
                if (pars.Count > 17)
                {
                    //(UInt32) -3 followed by the number of X wells and the X well indices: manual X wells
                    //(UInt32) -2 followed by the number of Y wells and the Y well indices: manual Y wells
                    int j = pars.Count - 2 - 17;
                    // Markers are compared as uint values, so only entries boxed as uint can match
                    // them.
                    uint value1 = unchecked((uint)-3);
                    uint value2 = unchecked((uint)-2);
                    int i;
                    for (i = 17; i < pars.Count; i++)
                    {
                        uint tmp = 0;
                        try
                        {
                            // Unboxing requires the exact boxed type, so an entry boxed as Int32,
                            // such as a count or a well index, throws here and is treated as 0.
                            // Zero matches neither marker, which is how the scan steps over list
                            // contents.
                            tmp = (uint)pars[i];
                        }
                        catch (Exception)
                        {
                            tmp = 0;
                        }
   
                        if (tmp == value1)//X well number is manually specified
                        {
                            // The count and the indices after a marker are unboxed as Int32, so
                            // they must be boxed ints, unlike the marker itself.
                            m_iNumXDetectableWells = (Int32)pars[i + 1];
                            j = m_iNumXDetectableWells;
                            int k;
                            // The block is sized from the count; with a count of 0 nothing is
                            // copied into it.
                            m_pXWellPositions = (Int32*)NativeMethods.Alloc((uint)(j * sizeof(Int32)));

                            for (k = 0; k < j; k++)
                            {
                                m_pXWellPositions[k] = (int)pars[i + 2 + k];
                            }

                        }
                        if (tmp == value2)//Y well number is manually specified
                        {
                            m_iNumYDetectableWells = (Int32)pars[i + 1];
                            j = m_iNumYDetectableWells;
                            int k;
                            m_pYWellPositions = (Int32*)NativeMethods.Alloc((uint)(j * sizeof(Int32)));
                            for (k = 0; k < j; k++)
                            {
                                m_pYWellPositions[k] = (int)pars[i + 2 + k];
                            }
                        }
                    }//end of for i
                }
                

                //2. if dapre has not been created, create it
                if (m_pPre == null)
                {
                    // Uses the same construct-in-place pattern as the log reader: raw storage from
                    // New, the native constructor run inside it, and the raw storage deleted only
                    // if that constructor throws.
                    CDAPrerequisite* pOne;
                    pOne = (CDAPrerequisite*)NativeMethods.New((uint)sizeof(CDAPrerequisite));

                    CDAPrerequisite* pCreated;
                    bool bConstructed = false;
                    try
                    {
                        if (pOne != null)
                            pCreated = NativeMethods.CDAPrerequisite_Constructor(pOne);
                        else pCreated = null;
                        bConstructed = true;
                    }
                    finally
                    {
                        if (!bConstructed)
                            NativeMethods.Delete(pOne);
                    }
                    m_pPre = pCreated;
                }

                //3. add in well detection data: 
                unsafe
                {
                    //if there is no manual override, use the configured well numbers
                    if (m_iNumXDetectableWells > 0)
                        m_pPre->XDWellNum = (Int32)m_iNumXDetectableWells;
                    else
                        m_pPre->XDWellNum = (Int32)pFWP->XWellNum;

                    if (m_iNumYDetectableWells > 0)
                        m_pPre->YDWellNum = (Int32)m_iNumYDetectableWells;
                    else
                        m_pPre->YDWellNum = (Int32)pFWP->YWellNum;

                    // The well width comes from the chamber box sizes in pars[7] and pars[8], and
                    // the well gap from TailOfChannel and StartOfChannel, which hold pars[9] and
                    // pars[10].
                    m_pPre->XWellWidth = (Int32)pFWP->XChipCornerRegionSize;
                    m_pPre->YWellWidth = (Int32)pFWP->YChipCornerRegionSize;
                    m_pPre->XWellGap = (Int32)pFWP->TailOfChannel;
                    m_pPre->YWellGap = (Int32)pFWP->StartOfChannel;

                    // Passes the block counts from pars[15] and pars[16], with zero for the two
                    // other arguments.
                    NativeMethods.DAPrerequisite_SetWellMappingPars(m_pPre, pFWP->XBlockNum, 0, pFWP->YBlockNum, 0);

                    m_pPre->XOffsetToWellBodyLeft = (Int32)pFWP->XOffsetToWellBodyLeft;
                    m_pPre->YOffsetToWellBodyTop = (Int32)pFWP->YOffsetToWellBodyTop;
                    // The box size is WellXSize clamped to at least 1, so a configured width of 0
                    // or less becomes 1.
                    int tmp = (Int32)pFWP->WellXSize;
                    if (tmp < 1) tmp = 1;
                    m_pPre->BoxSize = tmp;
                }

                // The parameter struct was only a staging area; its values now live in m_pPre and
                // the counters, so it is deleted here.
                NativeMethods.Delete(pFindWellPars);
            }//end if unsafe

            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool InputChipCorners(int[] pCorners)
        {
            unsafe
            {
                CPoint* m_pChipCorners;
                m_pChipCorners = (CPoint*)NativeMethods.Alloc((uint)(sizeof(CPoint) * 4));
                int i;
                for (i = 0; i < 8; i++)
                {
                    if (i % 2 == 0)
                        m_pChipCorners[i / 2].x = pCorners[i];
                    else
                        m_pChipCorners[i / 2].y = pCorners[i];
                }
                NativeMethods.CDAPrerequisite_SetChipCornerPositions2(m_pPre, m_pChipCorners);

                NativeMethods.CDAPrerequisite_AssignRegions(m_pPre, 0);

                NativeMethods.Free(m_pChipCorners);
            }
            return true;
        }



        [return: MarshalAs(UnmanagedType.U1)]
        public bool InputChipCornersBlockBased(int[] pCorners)
        {
            unsafe
            {
                CPoint* m_pChipCorners;
                int i;

                m_pChipCorners = (CPoint*)NativeMethods.Alloc((uint)(sizeof(CPoint) * 4 * m_iNumYBlocks * m_iNumXBlocks));
                for (i = 0; i < m_iNumYBlocks * m_iNumXBlocks * 8; i++)
                {
                    if (i % 2 == 0)
                        m_pChipCorners[i / 2].x = pCorners[i];
                    else
                        m_pChipCorners[i / 2].y = pCorners[i];
                }
                NativeMethods.CDAPrerequisite_SetChipCornerPositions(m_pPre, m_pChipCorners);
                NativeMethods.CDAPrerequisite_AssignRegions(m_pPre);

                NativeMethods.Free(m_pChipCorners);
            }
            return true;
        }

        /// <summary>
        /// Creates m_pPre on first use with the same construct-in-place pattern as
        /// InitDAPrerequisite, then records the image size. It can be called before or after that
        /// method.
        /// </summary>
        public unsafe  void SetImageDimension(int iX, int iY)
        {
            unsafe
            {
                if (m_pPre == null)
                {
                    CDAPrerequisite* pOne;
                    pOne = (CDAPrerequisite*)NativeMethods.New((uint)sizeof(CDAPrerequisite));
                    CDAPrerequisite* pCreated;
                    bool bConstructed = false;
                    try
                    {
                        if (pOne != null)
                            pCreated = NativeMethods.CDAPrerequisite_Constructor(pOne);
                        else pCreated = null;
                        bConstructed = true;
                    }
                    finally
                    {
                        if (!bConstructed)
                            NativeMethods.Delete(pOne);
                    }
                    m_pPre = pCreated;
                }
                m_pPre->XImgSize = iX;
                m_pPre->YImgSize = iY;
            } //end if unsafe
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Ct(C2DDouble pThreshold, C2D2DDouble pCurve, C1D2DDouble pCt)
        {
            bool success = true;


            int i, j, k, x, y;

            success = true;
            unsafe
            {
                int iX0, iY0;

                iX0 = m_iNumXWells;
                iY0 = m_iNumYWells;
                k = m_iNumShoots;
                double* pCurrentCurve;
                // k * 8 bytes is k doubles. The peak buffer holds k ints and serves as scratch for
                // the native call. Both buffers are reused for every well.
                pCurrentCurve = (double*)NativeMethods.Alloc((uint)(k * 8));
                int* pCurrentPeak;
                pCurrentPeak = (Int32*)NativeMethods.Alloc((uint)(k * 4));
                for (i = 1; i < m_iNumColors; i++)
                {
                    for (x = 0; x < iX0; x++)
                    {
                        for (y = 0; y < iY0; y++)
                        {
                            for (j = 0; j < k; j++)
                            {
                                // pCurve is indexed [shoot, colour] on the outside and [x, y]
                                // within, so this gathers one well's curve across all shoots.
                                pCurrentCurve[j] = pCurve.m_data[j, i].m_data[x, y];


                            }
                            // The threshold is per colour and column, pThreshold.m_data[i, x], and
                            // is shared by every y in that column.
                            pCt.m_data[i].m_data[x, y] = NativeMethods.CtThresholdInterpolationCpp2(pThreshold.m_data[i, x], k, pCurrentCurve, pCurrentPeak);
                        }
                    }
                }
                
                NativeMethods.Free(pCurrentCurve);
                NativeMethods.Free(pCurrentPeak);
            }//end for unsafe
            return success;
        }//end Ct


        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool CtPanel(double dThreshold, int iColor, int x0, int y0, int x1, int y1, C2D2DDouble pCurve, C1D2DDouble pCt)
        {
            bool success = true;

            int j, k, x, y;

            unsafe
            {
                k = m_iNumShoots;
                double* pCurrentCurve;
                pCurrentCurve = (double*)NativeMethods.Alloc((uint)(k * 8));
                int* pCurrentPeak;
                pCurrentPeak = (Int32*)NativeMethods.Alloc((uint)(k * 4));

                for (x = x0; x <= x1; x++)
                {
                    for (y = y0; y <= y1; y++)
                    {
                        for (j = 0; j < k; j++)
                        {
                            pCurrentCurve[j] = pCurve.m_data[j, iColor].m_data[x, y];
                        }
                        pCt.m_data[iColor].m_data[x, y] = NativeMethods.CtThresholdInterpolationCpp2(dThreshold, k, pCurrentCurve, pCurrentPeak);

                    }
                }

                NativeMethods.Free(pCurrentCurve);
                NativeMethods.Free(pCurrentPeak);
            }//end for unsafe


            return success;
        }//end CtPanel


        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReleaseCppImageBlock()
        {
            unsafe
            {
                CSingleImage* pImg;
                pImg = m_pImage;
                if (pImg != null)
                    NativeMethods.CSingleImage_ReleaseImage(pImg);
            }

            return true;
        }




        [return: MarshalAs(UnmanagedType.U1)]
        public  bool BaselineRemovalAndThresholds(int iB, int iE, C2D2DDouble ratio, C1D2DInt CornerPt, C1D2DDouble quality, C2D2DDouble ctcurves, C1D2DDouble ctThreshols)
        {         
            unsafe
            {


                double* pRatio;
                double* pResult;
                // iE counts samples, so ratio, ctcurves and the buffers must hold at least iE
                // shoots; iB is only passed through.
                pRatio = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                pResult = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                int i, j, k, x, y;
                for (i = 1; i < m_iNumColors; i++)
                {
                    for (x = 0; x < m_iNumXWells; x++)
                    {
                        for (y = 0; y < m_iNumYWells; y++)
                        {
                            for (k = 0; k < iE; k++)
                            {
                                pRatio[k] = ratio.m_data[k, i].m_data[x, y];
                            }
                            // CornerPt and quality are read per colour and well as
                            // m_data[i].m_data[x, y], the same layout as ctThreshols.
                            ctThreshols.m_data[i].m_data[x, y] = NativeMethods.CtBaselineRemovalAndThresholdCpp(iB, iE, CornerPt.m_data[i].m_data[x, y], quality.m_data[i].m_data[x, y], pRatio, pResult);
                            for (j = 0; j < iE; j++)
                            {
                                ctcurves.m_data[j, i].m_data[x, y] = pResult[j];
                            }//end for j
                        }//end for y
                    }//end for x
                }//into for i
                NativeMethods.Free(pRatio);
                NativeMethods.Free(pResult);

            }

             return true;
        }//end BaselineRemovalAndThresholds

        [return: MarshalAs(UnmanagedType.U1)]
        public  bool BaselineConstantRemovalAndThresholds(int iB, int iE, C2D2DDouble ratio, C1D2DInt CornerPt, C1D2DDouble quality, C2D2DDouble ctcurves, C1D2DDouble ctThreshols)
        {
            unsafe
            {


                double* pRatio;
                double* pResult;
                pRatio = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                pResult = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                int i, j, k, x, y;
                for (i = 1; i < m_iNumColors; i++)
                {
                    for (x = 0; x < m_iNumXWells; x++)
                    {
                        for (y = 0; y < m_iNumYWells; y++)
                        {
                            for (k = 0; k < iE; k++)
                            {
                                pRatio[k] = ratio.m_data[k, i].m_data[x, y];
                            }
                            ctThreshols.m_data[i].m_data[x, y] = NativeMethods.CtBaselineConstantRemovalAndThresholdCpp(iB, iE, CornerPt.m_data[i].m_data[x, y], quality.m_data[i].m_data[x, y], pRatio, pResult);
                            for (j = 0; j < iE; j++)
                            {
                                ctcurves.m_data[j, i].m_data[x, y] = pResult[j];
                            }//end for j
                        }//end for y
                    }//end for x
                }//into for i
                NativeMethods.Free(pRatio);
                NativeMethods.Free(pResult);

            }

            return true;
        }//end  BaselineConstantRemovalAndThresholds

        [return: MarshalAs(UnmanagedType.U1)]
        public  bool DerivativeConstantRemovalAndThresholds(int iB, int iE, [MarshalAs(UnmanagedType.U1)] bool bClippingAtMax, C2D2DDouble ratio, C1D2DInt CornerPt, C1D2DDouble quality, C2D2DDouble ctcurves, C1D2DDouble ctThreshols)
        {
            unsafe
            {


                double* pRatio;
                double* pResult;
                pRatio = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                pResult = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                int i, j, k, x, y;
                for (i = 1; i < m_iNumColors; i++)
                {
                    for (x = 0; x < m_iNumXWells; x++)
                    {
                        for (y = 0; y < m_iNumYWells; y++)
                        {
                            for (k = 0; k < iE; k++)
                            {
                                pRatio[k] = ratio.m_data[k, i].m_data[x, y];
                            }
                            ctThreshols.m_data[i].m_data[x, y] = NativeMethods.CtDerivativeConstantRemovalAndThresholdCpp(iB, iE, bClippingAtMax, CornerPt.m_data[i].m_data[x, y], quality.m_data[i].m_data[x, y], pRatio, pResult);
                            for (j = 0; j < iE; j++)
                            {
                                ctcurves.m_data[j, i].m_data[x, y] =pResult[j];
                            }//end for j
                        }//end for y
                    }//end for x
                }//into for i
                NativeMethods.Free(pRatio);
                NativeMethods.Free(pResult);

            }
            return true;
        }//end  DerivativeConstantRemovalAndThresholds

        [return: MarshalAs(UnmanagedType.U1)]
        public  bool BaselineLinearRemovalAndThresholds(int iB, int iE, int iMinLength, int iMaxLength, C2D2DDouble ratio, C1D2DInt CornerPt, C1D2DDouble quality, C2D2DDouble ctcurves, C1D2DDouble ctThreshols)
        {

            unsafe
            {


                double* pRatio;
                double* pResult;
                pRatio = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                pResult = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                int i, j, k, x, y;
                double sum;
                double mean;
                for (i = 1; i < m_iNumColors; i++)
                {
                    //Here we need to find out the smooth baseline shift LEVEL, and we do it
                    // by going through all the wells in this Dye,and processing each well 
                    //one to one, just like BaselineConstantRemovalAndThresholds()
                    sum = 0;

                    for (x = 0; x < m_iNumXWells; x++)

                    {
                        for (y = 0; y < m_iNumYWells; y++)
                        {

                            for (k = 0; k < iE; k++)
                                {
                                    pRatio[k] = ratio.m_data[k, i].m_data[x, y];
                                }

                            // The four-argument overload returns one level value per well, and
                            // these values are summed across the grid.
                            sum += NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, 4, pRatio);
                        }//end for y
                    }//end for x

                    // The divisor is the full grid size; for example, a sum of 12.0 over a 4 by 6
                    // grid gives a mean of 0.5.
                    mean = sum / (m_iNumXWells * m_iNumYWells);


                    for (x = 0; x < m_iNumXWells; x++)
                    {
                        for (y = 0; y < m_iNumYWells; y++)
                        {
                            for (k = 0; k < iE; k++)
                            {
                                pRatio[k] = ratio.m_data[k, i].m_data[x, y];
                            }


                            //apply the fully-functional baseline removal algorithm on the smooth baseline
                            ctThreshols.m_data[i].m_data[x, y] = NativeMethods.CtBaselineLinearRemovalAndThresholdCpp(iB, iE, iMinLength, iMaxLength, mean, CornerPt.m_data[i].m_data[x, y], quality.m_data[i].m_data[x, y], pRatio, pResult);

                            // For example, with a mean of 0.5, a threshold of 1.2 becomes 0 while
                            // 1.6 is kept.
                            if (ctThreshols.m_data[i].m_data[x, y] < mean*3)//if the signal is smaller than three time of mean, no need to output it.
                            {
                                ctThreshols.m_data[i].m_data[x, y] = 0;//actively reject the weak signal
                            }

                            for (j = 0; j < iE; j++)
                            {
                                ctcurves.m_data[j, i].m_data[x, y] = pResult[j];
                            }//end for j
                        }//end for y
                    }//end for x
                }//into for i
                NativeMethods.Free(pRatio);
                NativeMethods.Free(pResult);
 
            }

            return true;
        }//end BaselineLinearRemovalAndThresholds

        [return: MarshalAs(UnmanagedType.U1)]
        public bool BaselineSampleBasedLinearRemovalAndThresholds(int iB, int iE, int iMinLength, int iMaxLength, C2D2DDouble ratio, C1D2DInt CornerPt, C1D2DDouble quality,
            double qualityThreshold, C2D2DDouble ctcurves, C1D2DDouble ctThreshols, [MarshalAs(UnmanagedType.U1)] bool bIndvCorr)
        {

            unsafe
            {
                int i, j, k, x, y;
                double* pRatio;
                double* pResult;
                int nConstantTest;
                double sum;
                double mean;

                pRatio = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                pResult = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));

                for (i = 1; i < m_iNumColors; i++)
                {

                    //Here we need to find out the smooth baseline shift LEVEL, and we do it
                    // by going through all the wells of good quality in this Dye

                    sum = 0;
                    nConstantTest = 0;
                    for (x = 0; x < m_iNumXWells; x++)
                    {
                        for (y = 0; y < m_iNumYWells; y++)
                        {
                            // Only wells whose quality exceeds qualityThreshold contribute to the
                            // dye-wide mean.
                            if (quality.m_data[i].m_data[x, y] > qualityThreshold)
                            {
                                for (k = 0; k < iE; k++)
                                {
                                    pRatio[k] = ratio.m_data[k, i].m_data[x, y];
                                }
                                sum = sum + NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, 4, pRatio);
                                nConstantTest++;
                            }
                        }//end for y
                    }//end for x
                    // The 0.01 default keeps mean usable when no well passes the quality test. It
                    // is later passed to the native routine and used for the 3x and 2x cut-offs.
                    mean = 0.01;
                    if (nConstantTest > 0)
                        mean = sum / nConstantTest;


                    double[] myMean;
                    myMean = new double[m_iNumYWells];
                    double[] myStdDev;
                    myStdDev = new double[m_iNumYWells];
                    double TH;

                    //baseline level and spread of each row, refined in three passes
                    for (y = 0; y < m_iNumYWells; y++)
                    {
                        double rowMean = 0;
                        double rowStdDev = 0;
                        int myCount = 0;
                        // Makes three passes over the row. The first accepts every result below
                        // 100; the later ones accept only results within 1.5 standard deviations
                        // of the previous pass, so outliers drop out. For example, rowMean 2.0 and
                        // rowStdDev 0.4 keep results from 1.4 to 2.6.
                        while (myCount < 3)
                        {
                            sum = 0;
                            double sumOfSquares = 0;
                            int validateCounter = 0;
                            int myCount2 = 0;
                            for (x = 0; x < m_iNumXWells; x++)
                            {

                                for (k = 0; k < iE; k++)
                                {
                                    pRatio[k] = ratio.m_data[k, i].m_data[x, y];
                                }

                                double result;
                                // Wells at or below the quality threshold get 99999, which fails
                                // the below-100 test, so they never enter the sums; they are also
                                // not counted in validateCounter.
                                if (quality.m_data[i].m_data[x, y] > qualityThreshold)
                                {
                                    result = NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, iMinLength, iMaxLength, mean, pRatio, true);
                                    validateCounter++;
                                }
                                else
                                    result = 99999;
                                if (myCount == 0)
                                {
                                    if (result < 100)
                                    {
                                        sum = sum + result;
                                        sumOfSquares = sumOfSquares + result * result;
                                        myCount2 = myCount2 + 1;
                                    }
                                }
                                else
                                {
                                    if (result < 100)
                                    {
                                        TH = rowStdDev * 1.5;
                                        if (result >= (rowMean - TH) && result <= (rowMean + TH))
                                        {
                                            sum = sum + result;
                                            sumOfSquares = sumOfSquares + result * result;
                                            myCount2 = myCount2 + 1;
                                        }
                                    }
                                }
                            }//end for x

                            // When nothing was accepted and under 10% of the row passed quality,
                            // for example 2 of 24 wells, every well in the row is re-estimated
                            // with iMaxLength replaced by m_iNumShoots - 1, under the same
                            // acceptance rules. If 10% or more passed but none was accepted, the
                            // row ends the pass with zero level and spread.
                            if (myCount2 < 1)
                            {
                                //too few wells of good quality: use all wells of the row over the whole run
                                if ((double)validateCounter / (double)m_iNumXWells < 0.1)
                                {
                                    for (x = 0; x < m_iNumXWells; x++)
                                    {
                                        for (k = 0; k < iE; k++)
                                        {
                                            pRatio[k] = ratio.m_data[k, i].m_data[x, y];
                                        }


                                        double result;
                                        result = NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, iMinLength, m_iNumShoots - 1, mean, pRatio, true);
                                        if (myCount == 0)
                                        {
                                            if (result < 100)
                                            {
                                                sum = sum + result;
                                                sumOfSquares = sumOfSquares + result * result;
                                                myCount2 = myCount2 + 1;
                                            }
                                        }
                                        else
                                        {
                                            if (result < 100)
                                            {
                                                TH = rowStdDev * 1.5;
                                                if (result >= (rowMean - TH) && result <= (rowMean + TH))
                                                {
                                                    sum = sum + result;
                                                    sumOfSquares = sumOfSquares + result * result;
                                                    myCount2 = myCount2 + 1;
                                                }
                                            }
                                        }
                                    }//end for x
                                }
                            }

                            
                            if (myCount2 > 0)
                            {
                                rowMean = sum / myCount2;
                                // Computes the population spread from the running sums as
                                // sqrt((sum of squares - sum^2 / n) / n). For results 1, 2 and 3,
                                // sum 6 and squares 14 give sqrt((14 - 12) / 3) ≈ 0.816.
                                rowStdDev = Math.Sqrt((sumOfSquares - sum * sum / myCount2) / myCount2);
                            }
                            else
                            {
                                rowMean = 0;
                                rowStdDev = 0;
                            }
                            myCount = myCount + 1;
                        }

                        myMean[y] = rowMean;
                        myStdDev[y] = rowStdDev;
                    }//end for y



                    for (y = 0; y < m_iNumYWells; y++)
                    {
                        for (x = 0; x < m_iNumXWells; x++)
                        {
                            for (k = 0; k < iE; k++)
                            {
                                pRatio[k] = ratio.m_data[k, i].m_data[x, y];
                            }


                            double correctO;
                            double correctOB;
                            double corrcetMean;
                            double halfStdDev;
                            int tDistance;
                            // The search length is two thirds of iE, capped at 30: iE = 60 gives
                            // 40 and then 30, while iE = 30 gives 20.
                            tDistance = iE * 2 / 3;
                            //Baseline has a mean level of "mean"
                            //Curve has a mean level of "correctO"
                            correctO = myMean[y];
                            halfStdDev = myStdDev[y] * 0.5;


                            double Thrd;
                            bool bFound;
                            int myTemp;
                            if (tDistance > 30)
                                myTemp = 30;
                            else
                                myTemp = tDistance;
                            // Makes up to three attempts to find the well's own baseline, each
                            // counted as found when the result is below 100. The first uses the
                            // dye mean, the second three times the mean, and the third also puts 7
                            // in place of iMinLength.
                            corrcetMean = NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, iMinLength, myTemp, mean, pRatio, false);
                            bFound = corrcetMean < 100;
                            if (!bFound)
                            {
                                Thrd = mean * 3;
                                corrcetMean = NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, iMinLength, myTemp, Thrd, pRatio, false);
                                bFound = corrcetMean < 100;

                                if (!bFound)
                                {
                                    corrcetMean = NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, 7, myTemp, Thrd, pRatio, false);
                                    bFound = corrcetMean < 100;
                                }
                            }

                            // When no own level was found, the row mean is used unchanged.
                            if (bFound)
                            {
                                // With bIndvCorr, the well's own level replaces the row mean
                                // outright.
                                if (bIndvCorr == true)
                                {
                                    correctO = corrcetMean;
                                }
                                else
                                {
                                    // Otherwise the row mean is kept unless it lies more than half
                                    // a standard deviation above the well's own level. With row
                                    // mean 2.0 and spread 0.4 (half 0.2): a well at 1.9 keeps 2.0;
                                    // a well at 1.7 (gap 0.3) gets 2.0 + 0.2 = 2.2; a well at 1.5
                                    // (gap 0.5, over 0.4) gets 1.5 + 0.2 = 1.7.
                                    correctOB = correctO - corrcetMean;
                                    if (correctOB > halfStdDev)
                                    {
                                        if (correctOB > halfStdDev * 2)
                                            correctO = corrcetMean + halfStdDev;
                                        else
                                        {
                                            correctO = halfStdDev + correctO - corrcetMean + corrcetMean;
                                        }
                                    }
                                }
                            }

                            // The chosen level is passed with 3 to the corrected removal routine,
                            // which returns the threshold and fills pResult with iE corrected
                            // samples.
                            ctThreshols.m_data[i].m_data[x, y] = NativeMethods.CtBaselineCorrectedRemovalAndThresholdCpp(iB, iE, 3, correctO, CornerPt.m_data[i].m_data[x, y], pRatio, pResult);

                            double nLowest;
                            // Thresholds below twice the dye mean are zeroed; with a mean of 0.5
                            // that cut-off is 1.0.
                            nLowest = mean*2;
                                if (ctThreshols.m_data[i].m_data[x, y] < nLowest)
                                {
                                    ctThreshols.m_data[i].m_data[x, y] = 0;
                                }

                            for (j = 0; j < iE; j++)
                            {
                                ctcurves.m_data[j, i].m_data[x, y] = pResult[j];
                            }//end for j
                        }//end for x
                    }//end for y
                }//into for i

                NativeMethods.Free(pRatio);
                NativeMethods.Free(pResult);

            }
            return true;
        }//end BaselineSampleBasedLinearRemovalAndThresholds

        [return: MarshalAs(UnmanagedType.U1)]
        public bool DIDBlockBaselineLinearRemovalAndThresholds(int iX0, int iY0, int iX1, int iY1, int iChipXNum, int iChipYNum, int iB, int iE, int iMinLength, int iMaxLength, C2D2DDouble ratio, C1D2DInt CornerPt, C1D2DDouble quality,
                                                                        double qualityThreshold, C2D2DDouble ctcurves, C1D2DDouble ctThreshols)
        {
            unsafe
            {
                int x, y, j, n;
                double* pRatio;
                double* pResult;

                pRatio = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));
                pResult = (double*)NativeMethods.Alloc((uint)(iE * sizeof(double)));

                int iBlockNum;
                {
                    // Bounds are inclusive: columns 2 to 5 and rows 0 to 3 give 4 * 4 = 16 wells.
                    // Both buffers are freed before the early false return.
                    iBlockNum = (iX1 - iX0 + 1) * (iY1 - iY0 + 1);
                    if (iBlockNum < 1)
                    {
                        NativeMethods.Free(pRatio);
                        NativeMethods.Free(pResult);
                        return false;//not one well to be analyzed;
                    }
                }

                double sum1;
                for (n = 1; n < m_iNumColors; n++)
                {

                    //Here we need to find out the smooth baseline shift LEVEL of the block

                    sum1 = 0;
                    for (x = iX0; x <= iX1; x++)
                    {
                        for (y = iY0; y <= iY1; y++)
                        {
                            for (j = 0; j < iE; j++)
                            {
                                pRatio[j] = ratio.m_data[j, n].m_data[x, y];
                            }
                            sum1 = NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, 12, pRatio) + sum1;
                        }//end for y
                    }//end for x
                    double myMean1, TH;
                    // Block average of the quick estimate; three times this value becomes the
                    // threshold passed to the native routine in the refinement passes.
                    myMean1 = sum1 / iBlockNum;

                    //baseline level of the whole chip
                    sum1 = 0;
                    for (x = 0; x < iChipXNum; x++)
                    {
                        for (y = 0; y < iChipYNum; y++)
                        {
                            for (j = 0; j < iE; j++)
                            {
                                pRatio[j] = ratio.m_data[j, n].m_data[x, y];
                            }
                            sum1 = NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, 12, pRatio) + sum1;
                        }//end for y
                    }//end for x
                    double chipMean;
                    // Chip-wide average over columns 0 to iChipXNum - 1 and rows 0 to iChipYNum -
                    // 1, used only for the final cut-off.
                    chipMean = sum1 / (iChipXNum * iChipYNum);


                    //baseline level and spread of the block, refined in three passes
                    int count = 0;
                    double mean1 = 0, count1, sd1 = 0;
                    double sum11, sum21;
                    // The first pass accepts every result below 100; passes two and three accept
                    // only results within two standard deviations of the previous pass, so mean1
                    // 1.0 and sd1 0.25 keep 0.5 to 1.5. The whole block contributes to one level,
                    // with no fallback pass.
                    while (count < 3)
                    {
                        count = count + 1;
                        sum11 = 0;
                        sum21 = 0;
                        int tmpCount;
                        tmpCount = 0;
                        for (y = iY0; y <= iY1; y++)
                        {
                            for (x = iX0; x <= iX1; x++)
                            {
                                double result;
                                for (j = 0; j < iE; j++)
                                {
                                    pRatio[j] = ratio.m_data[j, n].m_data[x, y];
                                }


                                TH = myMean1 * 3;
                                // iE is passed as the maximum length, so the search may span every
                                // sample of the well.
                                result = NativeMethods.CtBaselineLinearRemovalClassCpp(iB, iE, iMinLength, iE, TH, pRatio, true);
                                if (count == 1)
                                {
                                    if (result < 100)
                                    {
                                        sum11 = result + sum11;
                                        sum21 = result * result + sum21;
                                        tmpCount = tmpCount + 1;
                                    }
                                }
                                else
                                {
                                    if (result < 100)
                                    {
                                        TH = sd1 * 2;
                                        if (result >= (mean1 - TH) && result <= (TH + mean1))
                                        {
                                            sum11 = result + sum11;
                                            sum21 = result * result + sum21;
                                            tmpCount = tmpCount + 1;
                                        }
                                    }
                                }
                                
                            }
                        }
                        if (tmpCount > 0)
                        {
                            count1 = tmpCount;
                            mean1 = sum11 / count1;
                            // Same population-spread formula as the row statistics, sqrt((sum of
                            // squares - sum^2 / n) / n).
                            sd1 = Math.Sqrt((sum21 - sum11 * sum11 / count1) / count1);
                        }
                        else
                        {
                            mean1 = 0;
                            sd1 = 0;
                        }
                    }
                    double TH2;
                    for (x = iX0; x <= iX1; x++)
                    {
                        for (y = iY0; y <= iY1; y++)
                        {
                            for (j = 0; j < iE; j++)
                            {
                                pRatio[j] = ratio.m_data[j, n].m_data[x, y];
                            }


                            TH2 = chipMean * 3;
                            // Every well in the block gets the same refined level, mean1, rather
                            // than a level of its own.
                            ctThreshols.m_data[n].m_data[x, y] = NativeMethods.CtBaselineCorrectedRemovalAndThresholdCpp(iB, iE, 3, mean1, CornerPt.m_data[n].m_data[x, y], pRatio, pResult);

                            // For example, a chipMean of 0.4 zeroes thresholds under 1.2.
                            if (ctThreshols.m_data[n].m_data[x, y] < TH2)//by default,"3"
                                ctThreshols.m_data[n].m_data[x, y] = 0.0; ;

                            for (j = 0; j < iE; j++)
                            {
                                ctcurves.m_data[j, n].m_data[x, y] = pResult[j];
                            }//end for j
                        }//end for y
                    }//end for x
                }//into for n
                NativeMethods.Free(pRatio);
                NativeMethods.Free(pResult);

            }

            return true;
        }//end DIDBlockBaselineLinearRemovalAndThresholds


        /// <summary>
        /// Fits a second-degree polynomial to the samples against their indices 0..nLength-1 and
        /// returns -p[1] / (2 * p[2]), the turning point of p[0] + p[1]x + p[2]x². For example,
        /// p[1] = 4 and p[2] = -0.5 give 4. The result is in sample-index units, and -1 is returned
        /// when p[2] is exactly zero.
        /// </summary>
        public unsafe double CalculateTmUseSecondDegreePolynomialFit(Double[] pPeakData, int nLength)
        {
            double dPostCPT = -1;

            double* x;
            // nLength * 8 bytes is nLength doubles, so pPeakData must hold at least nLength
            // values.
            x = (double*)NativeMethods.Alloc((uint)(nLength * 8));
            double* y;
            y = (double*)NativeMethods.Alloc((uint)(nLength * 8));
            double* p;
            p = (double*)NativeMethods.Alloc((uint)(3 * 8));
            Int32 i;
            for(i = 0; i < nLength; i ++)
            {
                x[i] = i;
                y[i] = pPeakData[i];
            }

            // Requests order 2; the native routine writes the fitted coefficients into p.
            NativeMethods.LSFPRegression(nLength, x, y, p, 2);

            if (p[2] != 0)
                dPostCPT = -(p[1] / (2 * p[2]));

            NativeMethods.Free(x);
            NativeMethods.Free(y);
            NativeMethods.Free(p);
            return dPostCPT;

        }//end CalculateTmUseSecondDegreePolynomialFit

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FiveParametersRegression(Int32 numParameters, Double[] start, Int32 numDataPoints, Double[] xdata, Double[] ydata)
        {
            double* start_c;
            double* xdata_c;
            double* ydata_c;

            start_c = (double*)NativeMethods.Alloc((uint)(numParameters * 8));
            xdata_c = (double*)NativeMethods.Alloc((uint)(numDataPoints * 8));
            ydata_c = (double*)NativeMethods.Alloc((uint)(numDataPoints * 8));

            Int32 i;
            for (i = 0; i < numParameters; i++)
            {
                start_c[i] = start[i];
            }


            for (i = 0; i < numDataPoints; i++)
            {

                xdata_c[i] = xdata[i];
                ydata_c[i] = ydata[i];
            }


            NativeMethods.FLHFitPointsNonLinearRegression(numParameters, start_c, numDataPoints, xdata_c, ydata_c);


            for (i = 0; i < numParameters; i++)
            {

                start[i] = start_c[i];

            }

            NativeMethods.Free(start_c);
            NativeMethods.Free(xdata_c);
            NativeMethods.Free(ydata_c);

            return true;
        }// end FiveParametersRegression

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool LocalPolynomialRegressionCoefficients(double[] coeff, int nl, int nr, int n, int m)
        {
            double* coeff0;
            coeff0 = (double*)NativeMethods.Alloc((uint)((nr + nl + 1) * 8));
            int i;
            for (i = 0; i < nr + nl + 1; i++)
                coeff0[i] = 0.0;

            NativeMethods.LocalPolynomialRegressionCoefficientsCpp(coeff0, nl, nr, n, m);

            for (i = 0; i < nr + nl + 1; i++)
                coeff[i] = coeff0[i];

            NativeMethods.Free(coeff0);

            return true;
        }

        /// <summary>
        /// Both branches run the same release sequence: explicit disposal goes through
        /// ChainFinalize and the finalizer through Cleanup. Each nulls the pointers it frees, so a
        /// later call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ChainFinalize();
            else
                Cleanup();
        }

        /// <summary>
        /// Suppresses finalization after the native objects are released, so the finalizer does not
        /// run the release sequence again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only when Dispose was never called, and releases the native objects through
        /// Cleanup.
        /// </summary>
        ~ChipRunWrapper()
        {
            Dispose(false);
        }

    }//end public class ChipRunWrapper
}
