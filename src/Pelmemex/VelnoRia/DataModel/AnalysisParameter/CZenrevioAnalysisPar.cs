using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Pelmemex.VelnoRia.ErrorHandle;


namespace Pelmemex.VelnoRia.DataModel.AnalysisParameter
{
    // RippingPars
    public class ZenrevioRippingPars
    {
        /**
        * file name of current image
        *
        */
        public string m_strFileName;

        /**
        * start points of corners
        *
        */
        public Point [] m_ptCorners;

        /**
        * estimate the corner by algorithm or not
        *
        */
        public bool m_bAutoCorner;
        /**
        * adaptive algorithm for missing well or not
        *
        */
        public bool m_bAdaptive;
        /**
        * use reference color or not
        *
        */
        public bool m_bUseRefereceColor;


        /**
        * all images processed or not
        *
        */
        public bool m_bAllProcessed;
        /**
        * numbers of cols in image array
        *
        */
        public int m_iNumXWells;
        /**
        * numbers of rows in image array
        *
        */
        public int m_iNumYWells;
        /**
        * numbers of image for SNP Chip
        *
        */
        public int m_iSNPImageNumber;
        /**
        * numbers of cols per block
        *
        */
        public int m_iXWellDim;
        /**
        * numbers of rows per block
        *
        */
        public int m_iYWellDim;
        /**
        * numbers of cols missed at left of image
        *
        */
        public int m_iMissingColumnsAtLeft;
        /**
        * numbers of rows missed at top of image
        *
        */
        public int m_iMissingRowsAtTop;
        /**
        * current pressed color
        *
        */
        public int m_iCurrentColor;
        /**
        * current pressed shoot
        *
        */
        public int m_iCurrentShoot;
        /**
        * average wells bounding box height
        *
        */
        public int m_iAveWellHeight;
        /**
        * average wells bounding box width
        *
        */
        public int m_iAveWellWidth;
        /**
        * count completed images
        *
        */
        public int m_iProcessed;
        /**
        * which algorithm to be used
        *
        */
        public int m_iAlgorithm;
        /**
        * total numbers of all images
        *
        */
        public int m_iTotalImages;
        /**
        * size of background
        *
        */
        public int m_iSizeBackground;
        /**
        * algorithm to be used for background estimation
        *
        */
        public int m_iAlgBackground;

        public ZenrevioRippingPars()
        {
            Init();
        }

        // Private Method
        private void Init()
        {
            // File name starts empty, not null, so string operations on it do not need a null
            // check.
            m_strFileName = "";
            m_bAutoCorner = true;
            m_bAdaptive = true;
            m_bUseRefereceColor = false;

            m_bAllProcessed = false;
            m_iNumXWells = 0;
            m_iNumYWells = 0;
            m_iSNPImageNumber = 0;
            m_iXWellDim = 0;
            m_iYWellDim = 0;
            m_iMissingColumnsAtLeft = 0;
            m_iMissingRowsAtTop = 0;
            m_iCurrentColor = 0;
            m_iCurrentShoot = 0;
            // These are starting values for the average well bounding box in pixels, 15 high and 8
            // wide, and are used until measured values replace them.
            m_iAveWellHeight = 15;
            m_iAveWellWidth = 8;
            m_iProcessed = 0;
            m_iAlgorithm = 0;
            m_iTotalImages = 0;
            // Background region size defaults to 6, together with background algorithm 0.
            m_iSizeBackground = 6;
            m_iAlgBackground = 0;

            // Always four corner points, all starting at (0, 0). Automatic corner finding is on by
            // default.
            m_ptCorners = new Point[4];
            for (int i = 0; i < 4; i++)
            {
                // Assigning through a ref writes straight into the array slot. Copying the Point
                // struct into a local would leave the array unchanged.
                ref Point tmpPt = ref m_ptCorners[i];
                tmpPt = new Point(0, 0);
            }
        }

        public Point[] GetCornerPoints()
        {
            // Returns the internal array itself, not a copy, so changes made by the caller change
            // these settings.
            return m_ptCorners;
        }
    }//RippingPars

    //PreprocessingPars
    public class ZenrevioPreProcessingPars
    {
        /**
         * qualify wells in prepocessing step
         */
        public bool m_bIntraWellUniformity;
        public bool m_bSaturation;
        public bool m_bMisalignment;
        public bool m_bDimWell;
        public bool m_bOutlier;

        public ZenrevioPreProcessingPars()
        {
            Init();
        }

        // Private Method
        private void Init()
        {
            // Every well quality check is off by default.
            m_bIntraWellUniformity = false;
            m_bSaturation = false;
            m_bDimWell = false;
            m_bMisalignment = false;
            m_bOutlier = false;
        }
    } //PreprocessingPars

    //ProcessingPars

    public class ZenrevioProcessingPars
    {
        /**
         * use background image to get rid of background
         */
        public bool m_bBgAveCorrection;

        /**
         *  the index of reference color, -1 if disabled
         */
        public int m_iRefColor;

        /**
         *  ntc fore file name for mean intensity correction, "" if not set
         */
        public string m_strNTCFileName;

        public ZenrevioProcessingPars()
        {
            Init();
        }

        // Private Method
        private void Init()
        {
            m_bBgAveCorrection = false;
            // -1 means no reference color is used. An empty NTC file name means that correction is
            // not set.
            m_iRefColor = -1;
            m_strNTCFileName = "";
        }
    } //ProcessingPars

    // CtPars
    public class ZenrevioCtPars
    {
        /** whether Ct value should be estimated based on delta Rn or sigmoidal fit */
        public bool m_bDeltaRN;

        /** decide if there is trend in negative control, only work when bDeltaRN = false */
        public bool m_bRemoveTrend;

        /** remove background from negative control, only work when bDeltaRN = false */
        public bool m_bPreprocessBadWells;

        /** remove the bad curves from negative control, only work when bDeltaRN = false */
        public bool m_bRemoveBadCurves;

        /** Do we need to do chip average correction to eliminate chip variations */
        public bool m_bChipAveCorrection;

        /** the beginning cycle for delta Rn */
        public int m_iDeltaRNBegin;

        /** the end cycle for delta Rn */
        public int m_iDeltaRNEnd;

        /** the beginning cycle for baseline calculation */
        public int m_iBaselineBegin;

        /** the end cycle for baseline calculation */
        public int m_iBaselineEnd;

        /** multiple of negative controls average to pass to drop the negative curves at the end */
        public double m_dMultipleAve;

        /** multiple of negative controls standard deviation to pass to drop the negative curves at
            the end
         */
        public double m_dMultipleSD;

        /** offset from base curve average to determine Ct to use absolute threshold */
        public double m_dOffset;

        public ZenrevioCtPars()
        {
            Init();
        }

        // Private Method
        private void Init()
        {
            // The sigmoidal-fit path is the default. The trend, bad-well and bad-curve options
            // below only apply when m_bDeltaRN is false.
            m_bDeltaRN = false;
            m_bRemoveTrend = false;
            m_bPreprocessBadWells = false;
            m_bRemoveBadCurves = false;
            m_bChipAveCorrection = false;

            // The delta Rn window and the baseline window both default to cycles 3 through 15.
            m_iDeltaRNBegin = 3;
            m_iDeltaRNEnd = 15;
            m_iBaselineBegin = 3;
            m_iBaselineEnd = 15;
            // These defaults drop negative curves using 1 times the negative-control average and 5
            // standard deviations, with no offset added to the threshold.
            m_dMultipleAve = 1.0;
            m_dMultipleSD = 5.0;
            m_dOffset = 0.0;
        }
    }//CtPars

    //DeltaCtPars

    public class ZenrevioDeltaCtPars
    {
        public ZenrevioDeltaCtPars()
        {
        }
    }

    //BaselinePars

    public class ZenrevioBaselinePars
    {
        public ZenrevioBaselinePars()
        {
        }
    }

    //CtWellQualifyPars
    public class ZenrevioCtWellQualifyPars
    {
        public ZenrevioCtWellQualifyPars()
        {
        }
    }


}
