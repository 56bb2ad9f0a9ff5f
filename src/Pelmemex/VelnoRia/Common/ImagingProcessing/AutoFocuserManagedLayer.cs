/*
 * Holds the state for an autofocus run over a stack of same-sized images, plus an auto-exposure
 * subclass that adds exposure tracking. The first two constructors set up the inputs and start
 * processing at once, through RunWithImageInMemory or RunWithImageOnDisk. The four-argument
 * constructor only prepares an empty stack. Callers fill it through InsertBMImageData, which grows
 * the array and rejects images that do not match the size, depth or pixel resolution already set.
 * Results come back through the getters, and Dispose frees the unmanaged grid-finder output block.
 * AutoExposureManagedLayer reuses this stack and adds exposure history, retry limits and a clamped
 * proportional exposure estimate.
 */
using System;
using System.Runtime.InteropServices;

using Pelmemex.VelnoRia.DataModel.Images;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;

namespace Pelmemex.VelnoRia.Common.ImagingProcessing
{
    public partial class AutoFocuserManagedLayer : IDisposable
    {

        /* since autoexposure derives from us, and needs to get access to these, these are declared protected */
        protected double SobelScore;
        /// <summary>
        /// Index into BMImageStack; GetRecommendedExposureTimeOnFocusedImage reads the image at
        /// this slot without any bounds check against the stack count.
        /// </summary>
        protected int BestFocusIndex;
        protected String FileName;
        protected int Width;
        protected int Height;
        protected int Depth;
        protected double MicronsPerPixelX;
        protected double MicronsPerPixelY;
        protected int StackDepth;
        protected bool UseGridFinder;
        /// <summary>
        /// Caller-owned pixel pointer, stored as given; nothing in this class frees it, so the
        /// buffer must outlive the run.
        /// </summary>
        protected unsafe byte* ImageData;
        /// <summary>
        /// Number of images currently stored in BMImageStack, always the next free slot.
        /// </summary>
        protected int DynamicImageStackHeight;
        /// <summary>
        /// Capacity of BMImageStack; InsertBMImageData raises it in steps of 100.
        /// </summary>
        protected int MaxDynamicImageStackHeight;
        /* dynamic array of images */
        protected BMImage[] BMImageStack;
        /* for collecting diagnostic data we expose these */
        protected double[] FirstPassResults;
        protected double[] SecondPassResults;

        protected ChamberInfo ChamberInfo;
        protected ValueType RoiRect;
        protected EAlgorithmType AlgoType;
        /// <summary>
        /// Unmanaged block released by Dispose through GridFinderBlockOutputsMemory; null means
        /// there is nothing to free.
        /// </summary>
        protected unsafe VelnoRiaGridFinderBlockOutputs* ArrayOfGridFinderBlockOutputs;

        /// <summary>
        /// Both branches release the same pointer and then null it, so a second Dispose finds null
        /// and does nothing.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                VelnoRiaGridFinderBlockOutputs* t;

                t = ArrayOfGridFinderBlockOutputs;
                if (t != null)
                {
                    GridFinderBlockOutputsMemory.DestroyGridFinderBlockOutputs(t);
                    GridFinderBlockOutputsMemory.Free(t);
                }
                ArrayOfGridFinderBlockOutputs = null;
            }
            else
            {
                ReleaseGridFinderBlockOutputs();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already released the unmanaged block, so no finalization work is
            // left for this object.
            GC.SuppressFinalize(this);
        }

        private unsafe
        void ReleaseGridFinderBlockOutputs()
        {
            VelnoRiaGridFinderBlockOutputs* t;

            t = ArrayOfGridFinderBlockOutputs;
            if (t != null)
            {
                GridFinderBlockOutputsMemory.DestroyGridFinderBlockOutputs(t);
                GridFinderBlockOutputsMemory.Free(t);
            }
            ArrayOfGridFinderBlockOutputs = null;
        }

        /* enum */
        public enum EAutoFocuserResults
        {
            eNoError = 0,
            eCouldNotUseGridFinder = 1,
            ePointerIsNULL = 2,
            eAlgorithmFailure = 3
        }

        /* enum */
        public enum EAlgorithmType
        {
            eTwoPassWithGridFinder = 0,
            eOnePassNoGridFinder = 1
        }

        /* constructors */
        public unsafe
        AutoFocuserManagedLayer(
            int width, int height, int depth,
            byte* imagedata,
            [MarshalAs(UnmanagedType.U1)]
            bool usegridfinder)
        {
            /* init locals */
            this.SobelScore = -1.0;
            this.Width = width;
            this.Height = height;
            this.Depth = depth;
            this.UseGridFinder = usegridfinder;
            this.ImageData = imagedata;
            // A null RoiRect means no region has been set; SetRoiRect replaces it with a boxed
            // value.
            this.RoiRect = null;
            /* per the 'image in memory' (immitating how interface may to it) case, we known how to load up the image and call the method */
            RunWithImageInMemory();
        }


        /* constructors */
        public unsafe
        AutoFocuserManagedLayer(
            string filename,
            [MarshalAs(UnmanagedType.U1)]
            bool usegridfinder)
        {
            /* init locals */
            this.SobelScore = -1.0;
            this.FileName = filename;
            this.UseGridFinder = usegridfinder;
            this.ImageData = null;
            this.RoiRect = null;
            RunWithImageOnDisk();
        }
        /* constructor for use by Autoexposure where we cannot present the image */
        public unsafe
        AutoFocuserManagedLayer(
            int width,
            int height,
            int depth,
            int stackdepth)
        {
            this.Width = width;
            this.Height = height;
            this.Depth = depth;
            this.MicronsPerPixelX = 0.0;
            this.MicronsPerPixelY = 0.0;
            this.DynamicImageStackHeight = 0;
            // The stackdepth argument becomes the initial capacity; a negative value makes the
            // array allocation below throw.
            this.MaxDynamicImageStackHeight = stackdepth;
            this.FirstPassResults = null;
            this.SecondPassResults = null;
            this.ChamberInfo = null;
            this.RoiRect = null;
            // Two-pass with grid finder is the default until SetAlgorithmType changes it.
            this.AlgoType = EAlgorithmType.eTwoPassWithGridFinder;
            ArrayOfGridFinderBlockOutputs = null;
            BMImageStack = new BMImage[MaxDynamicImageStackHeight];
        }

        /* public methods */
        public unsafe void SetChamberInfo(ChamberInfo chInf)
        {
            ChamberInfo = chInf;
        }

        public unsafe void SetRoiRect(ValueType rect)
        {
            RoiRect = rect;
        }

        public unsafe void SetAlgorithmType(EAlgorithmType aType)
        {
            AlgoType = aType;
        }

        public unsafe void ClearBMImageData()
        {
            // Only the count is reset; old references stay in the array and are overwritten by
            // later inserts.
            DynamicImageStackHeight = 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe
        bool InsertBMImageData(BMImage bmImg)
        {
            if (bmImg == null)
            {
                return false;
            }

            int __DynamicImageStackHeight = DynamicImageStackHeight;
            int __MaxDynamicImageStackHeight = MaxDynamicImageStackHeight;

            // Growth runs before the image is validated, so a rejected image can still enlarge the
            // array. For example, with capacity 10 and 9 images stored, 9+1>=10 makes the capacity
            // 110 and the 9 entries are copied across. A capacity of 0 grows to 100 on the first
            // call.
            if (__DynamicImageStackHeight + 1 >= __MaxDynamicImageStackHeight)
            {
                int newSize = __MaxDynamicImageStackHeight + 100;
                MaxDynamicImageStackHeight = newSize;
                BMImage[] bmImageStack = new BMImage[newSize];
                int indexI;
                for (indexI = 0; indexI < __DynamicImageStackHeight; ++indexI)
                {
                    bmImageStack[indexI] = BMImageStack[indexI];
                }
                BMImageStack = new BMImage[MaxDynamicImageStackHeight];
                for (indexI=0; indexI < DynamicImageStackHeight; ++indexI)
                {
                    BMImageStack[indexI] = bmImageStack[indexI];
                }
            }
            // Any image whose width or height differs from the constructor's values is rejected
            // and not stored.
            if (bmImg.size.Width == Width &&
                bmImg.size.Height == Height)
            {
                // A matching size alone is not enough; the bit depth must also equal the
                // constructor's depth.
                if (bmImg.BitsPerColorPlane != Depth)
                {
                    return false;
                }
                else if (MicronsPerPixelX != 0.0 && MicronsPerPixelY != 0.0)
                {
                    if (bmImg.PixelResolution.X != MicronsPerPixelX ||
                        bmImg.PixelResolution.Y != MicronsPerPixelY)
                        return false;
                }
                else
                {
                    MicronsPerPixelX = bmImg.PixelResolution.X;
                    MicronsPerPixelY = bmImg.PixelResolution.Y;
                }
                // The image is stored at the current count before the count is incremented, which
                // keeps the count equal to the next free slot.
                BMImageStack[DynamicImageStackHeight] = bmImg;
                DynamicImageStackHeight++;
                return true;
            }
            else
                return false;
        }

        public unsafe
        double GetSobelScore()
        {
            return SobelScore;
        }

        public unsafe
        int GetBestFocusIndex()
        {
            return BestFocusIndex;
        }

        /// <summary>
        /// Both arrays are sized to the current capacity, not to the number of inserted images.
        /// Until this is called, the getters below return null.
        /// </summary>
        public unsafe void CollectDiagnostics()
        {
            int stackHeight = MaxDynamicImageStackHeight;
            FirstPassResults = new double[stackHeight];
            SecondPassResults = new double[stackHeight];
        }

        public unsafe
        double[] GetFirstPassResults()
        {
            /* expose this array only if we've been asked to gather results in an array */
            return FirstPassResults;
        }

        public unsafe
        double[] GetSecondPassResults()
        {
            return SecondPassResults;
        }
    }

    /* class AutoExposureManagedLayer */
    /* AutoExposureManagedLayer is a specialization of its base class which has all the package level
       access methods */
    public partial class AutoExposureManagedLayer : AutoFocuserManagedLayer
    {

        /* additional members needed to be tracked for autoexposure */
        private int[] Histogram;
        private double LowestExposureTime;
        private double HighestExposureTime;
        private int RetryCounter;
        private int MaxRetryCount;
        /* storage to hold historical values to help us converge to target */
        private double[] HistoryExposureTimes;
        private double[] HistoryIntensities;
        /* stuff to help us inform whoever what went wrong */
        private bool[][,] TooBrightOrTooDimFlags;
        private bool IsConsistentLowOrHigh;
        private EIntensityTestStatus PreviousIntensityStatus;

        /* enum */
        private enum EIntensityTestStatus
        {
            eBegin = 0,
            eIntensityInRange,
            eIntensityBelowRange,
            eIntensityAboveRange
        }

        /* enum */
        public enum EAutoExposureStatusResults
        {
            eSuccess = 0,
            eTryAgain,
            eFailedTooDim,
            eFailedTooBright,
            eFailedTooManyAttempts,
            eWrongParameters,
            eReconfirmationFailed
        }

        /* constructors - if initialization does not complete, the base class releases its memory */
        public AutoExposureManagedLayer(int width,
                                        int height,
                                        int depth,
                                        int stackdepth)
            : base(width,
                   height,
                   depth,
                   stackdepth)
        {
            // claimOK stays false if any allocation in the try block throws. The finally block
            // then disposes the base part before the exception propagates.
            bool claimOK = false;
            try
            {
                /* begin init local data */
                LowestExposureTime = 0.0;
                HighestExposureTime = 1.0E+99; /* anything per our base class perspective */
                // The two history arrays get 16 slots. ClearRetryCounter caps MaxRetryCount at
                // this same 16.
                MaxRetryCount = 16; /* max slots we have for objects */
                HistoryExposureTimes = new double[MaxRetryCount];
                HistoryIntensities = new double[MaxRetryCount];
                RetryCounter = 0;
                PreviousIntensityStatus = EIntensityTestStatus.eBegin;
                IsConsistentLowOrHigh = true;
                TooBrightOrTooDimFlags = null;
                /* it means we got all the allocations necessary to properly complete constructor */
                claimOK = true;
                /* end init local data */
            }
            finally
            {
                if (!claimOK)
                {
                    base.Dispose(true); /* will call dtors indirectly */
                }
            }
        }
        /* end constructors */

        /* begin public methods */
        public void SetValidExposureTimeRange(double low, double high)
        {
            LowestExposureTime = low;
            HighestExposureTime = high;
        }

        public void BeginAutoExposureTesting()
        {
            // This sets a limit of 10 and resets the counter and status tracking, but leaves both
            // history arrays untouched.
            MaxRetryCount = 10;
            RetryCounter = 0;
            PreviousIntensityStatus = EIntensityTestStatus.eBegin;
            IsConsistentLowOrHigh = true;
        }

        public void ClearRetryCounter(int MaxCount)
        {
            // The value is capped at 16 to match the history slots: 20 becomes 16, 5 stays 5, and
            // a negative value passes through unchanged.
            MaxRetryCount = MaxCount < 16 ? MaxCount : 16;

            RetryCounter = 0;
        }

        public int[] GetHistogram()
        {
            return Histogram;
        }

        public EAutoExposureStatusResults GetRecommendedExposureTimeOnFocusedImage(
                               double givenExpTime,
                               double targetIntensityLow,
                               double targetIntensityDesired,
                               double targetIntensityHigh,
                               [MarshalAs(UnmanagedType.U1)] bool wellUniformityExpected,
                               ref double recommendExpTime)
        {
            // BestFocusIndex is used as given: RunWithImageStack sets it; without that call it is zero.
            int fImageIndx = BestFocusIndex;
            // The focused image is passed on with the third argument set to true, together with
            // the caller's targets and the ref result.
            return GetRecommendedExposureTime(BMImageStack[fImageIndx], givenExpTime, true,
                   targetIntensityLow, targetIntensityDesired, targetIntensityHigh, wellUniformityExpected, ref recommendExpTime);
        }

        private double GetNewExpTime(double targetIntensity,
                           double currentIntensity,
                           double currentExpoTime,
                           [MarshalAs(UnmanagedType.U1)] bool imageIsSaturated)
        {
            double newExpTime;

            // This branch assumes intensity scales linearly with exposure. For example, target
            // 200, current 100 and exposure 10 give 200*10/100 = 20.
            if (currentIntensity > 0)
            {
                newExpTime = targetIntensity * currentExpoTime / currentIntensity;

                // When the image is saturated, the measured intensity understates the true level,
                // so the estimate is never allowed to grow. With current 10 and estimate 20 the
                // result becomes 10/1.05 ≈ 9.52; an estimate already below 10 is divided by 1.05
                // as well.
                if (imageIsSaturated)
                {
                    if (currentExpoTime < newExpTime)
                        newExpTime = currentExpoTime / 1.05;
                    else
                        newExpTime = newExpTime / 1.05;
                }
            }
            else
            {
                // A zero or negative intensity gives no ratio to scale by, so the exposure is
                // quadrupled instead.
                newExpTime = currentExpoTime * 4.0;
            }

            // The comparison is negated, so NaN also fails it and is replaced by the upper limit,
            // which is 1.0E+99 by default.
            if (!(newExpTime < HighestExposureTime))
                newExpTime = HighestExposureTime;

            // The lower limit is applied last, so if the low bound exceeds the high bound, the low
            // bound wins.
            if (!(newExpTime > LowestExposureTime))
                newExpTime = LowestExposureTime;

            return newExpTime;
        }
        /* end public methods */

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // This class holds no unmanaged resources of its own. Both branches only forward the
            // same disposing flag to the base class.
            if (disposing)
            {
                /* try ... finally */
                try
                {

                }
                finally
                {
                    /* we may rely on visibility into our base classes dtor since nothing to explicitly release in this context */
                    base.Dispose(true);
                }
            }
            else
            {
                /* try ... finally */
                try
                {
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
