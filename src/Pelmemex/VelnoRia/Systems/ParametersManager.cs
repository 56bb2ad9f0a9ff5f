/*
 * Supplies the fixed tables of excitation filters, emission filters and the image types built from
 * them, plus a few free-form run strings. ImportParameters fills all three public arrays from
 * values written in the code. It fills the ten excitation and five emission filters first, then
 * nine image types that take entries out of those two arrays, so the filter tables must come
 * first. The arrays stay null until ImportParameters runs, and each call replaces them. The counts
 * that size the arrays are fixed and read-only, and GetSingleton hands out one shared instance.
 */
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.Systems
{
    public class ParametersManager     // singleton class
    {
        #region private variables

        /// <summary>
        /// These sizes must match the hand-written entries in ImportParameters. Changing one
        /// without changing those entries leaves default elements or writes past the end of an
        /// array.
        /// </summary>
        private int m_iNumberOfImageTypes = 9;
        private int m_iNumberOfExcitationFilters = 10;
        private int m_iNumberOfEmissionFilters = 5;

        /// <summary>
        /// These arrays are public and ImportParameters replaces them wholesale, so a caller
        /// holding an earlier array still sees the old contents after a re-import.
        /// </summary>
        public IMAGE_TYPE[] ImageTypeArray;
        public FILTER_INFO[] ExFilterArray;
        public FILTER_INFO[] EmFilterArray;

        /// <summary>
        /// Plain stored strings with no checks, and nothing in this class reads them.
        /// </summary>
        string m_ChipBarCode;
        string m_DyeAndExposureTime;
        string m_ProtocolName;

        #endregion

        #region Public Properties
        public int NumberOfImageTypes
        {
            get  { return m_iNumberOfImageTypes; }
        }

        public int NumberOfExcitationFilters
        {
            get { return m_iNumberOfExcitationFilters; }
        }

        public int NumberOfEmissionFilters
        {
            get { return m_iNumberOfEmissionFilters; }
        }

        public string ChipBarCode
        {
            get { return m_ChipBarCode; }
            set { m_ChipBarCode = value; }
        }

        public string DyeAndExposureTime
        {
            get { return m_DyeAndExposureTime; }
            set { m_DyeAndExposureTime = value; }
        }
        
        public string ProtocolName
        {
            get { return m_ProtocolName; }
            set { m_ProtocolName = value; }
        }


        #endregion

        #region Public Funcitons
        public ParametersManager()
        {
        }
        #endregion

        #region Public Functions


        /// <summary>
        /// Always returns 1; every table below is built from values written in the code.
        /// </summary>
        public int ImportParameters(string strFileName)
        {
            #region excitation filter
            //excitation filter configuration//excitation filter configuration//excitation filter configuration
            ExFilterArray = new FILTER_INFO[m_iNumberOfExcitationFilters];

            // In every filter entry FilterPosIdx equals the array index, so a filter's position
            // can be read from either one.
            int iNdx = 0;
            ExFilterArray[iNdx].FilterName = "ROX";
            ExFilterArray[iNdx].FilterAlien = "(01)580-25"; 
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 0.500;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 1;
            ExFilterArray[iNdx].FilterName = "VIC";
            ExFilterArray[iNdx].FilterAlien = "(02)530-20";
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 0.500;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 2;
            ExFilterArray[iNdx].FilterName = "FAM";
            ExFilterArray[iNdx].FilterAlien = "(03)480-20";
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 0.500;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 3;
            // Entries 3 to 5 pair with entries 0 to 2: the same dye name plus "dim 10X", a
            // suffixed alias, and an exposure of 1.000 instead of 0.500.
            ExFilterArray[iNdx].FilterName = "ROX dim 10X";
            ExFilterArray[iNdx].FilterAlien = "(04)580-25/OD1";
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 1.000;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 4;
            ExFilterArray[iNdx].FilterName = "VIC dim 10X";
            ExFilterArray[iNdx].FilterAlien = "(05)530-20/Od1";
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 1.000;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 5;
            ExFilterArray[iNdx].FilterName = "FAM dim 10X";
            ExFilterArray[iNdx].FilterAlien = "(06)480-20/OD1";
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 1.000;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 6;
            // Positions 6 to 9 are filled with generic names and zero exposure.
            ExFilterArray[iNdx].FilterName = "Filter7";
            ExFilterArray[iNdx].FilterAlien = "(07) Filter7";
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 0.000;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 7;
            ExFilterArray[iNdx].FilterName = "Filter8";
            ExFilterArray[iNdx].FilterAlien = "(08) Filter8";
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 0.000;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 8;
            ExFilterArray[iNdx].FilterName = "Filter9";
            ExFilterArray[iNdx].FilterAlien = "(09) Filter9";
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 0.000;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 9;
            ExFilterArray[iNdx].FilterName = "Filter10";
            ExFilterArray[iNdx].FilterAlien = "(10) Filter10";
            ExFilterArray[iNdx].FilterType = eFilterType.EXCITATION_FILTER;
            ExFilterArray[iNdx].ExposureTime = 0.000;
            ExFilterArray[iNdx].FilterPosIdx = iNdx;
            #endregion

            #region emission filter
            //emission filter configuration//emission filter configuration//emission filter configuration
            EmFilterArray = new FILTER_INFO[m_iNumberOfEmissionFilters];

            // Emission filters keep ExposureTime at 0. Exposure for emission-only image types is
            // set later through each image type's EmFilterInfo.
            iNdx = 0;
            EmFilterArray[iNdx].FilterName = "ROX";
            EmFilterArray[iNdx].FilterAlien = "(01)645-75";
            EmFilterArray[iNdx].FilterType = eFilterType.EMISSION_FILTER;
            EmFilterArray[iNdx].ExposureTime = 0.000;
            EmFilterArray[iNdx].FilterPosIdx = iNdx;
            // Only this entry sets WaveLength, so the other emission entries keep its default
            // value.
            EmFilterArray[iNdx].WaveLength = 645;

            iNdx = 1;
            EmFilterArray[iNdx].FilterName = "VIC";
            EmFilterArray[iNdx].FilterAlien = "(02)570-30";  
            EmFilterArray[iNdx].FilterType = eFilterType.EMISSION_FILTER;
            EmFilterArray[iNdx].ExposureTime = 0.000;
            EmFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 2;
            EmFilterArray[iNdx].FilterName = "FAM";
            EmFilterArray[iNdx].FilterAlien = "(03)525-25";
            EmFilterArray[iNdx].FilterType = eFilterType.EMISSION_FILTER;
            EmFilterArray[iNdx].ExposureTime = 0.000;
            EmFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 3;
            // Positions 3 and 4 get generic names and no dye.
            EmFilterArray[iNdx].FilterName = "Filter4";
            EmFilterArray[iNdx].FilterAlien = "(04)Filter4";
            EmFilterArray[iNdx].FilterType = eFilterType.EMISSION_FILTER;
            EmFilterArray[iNdx].ExposureTime = 0.000;
            EmFilterArray[iNdx].FilterPosIdx = iNdx;

            iNdx = 4;
            EmFilterArray[iNdx].FilterName = "Filter5";
            EmFilterArray[iNdx].FilterAlien = "(05)Filter5";
            EmFilterArray[iNdx].FilterType = eFilterType.EMISSION_FILTER;
            EmFilterArray[iNdx].ExposureTime = 0.000;
            EmFilterArray[iNdx].FilterPosIdx = iNdx;
            #endregion
            
            #region image types
            //image types configuration//image types configuration//image types configuration
            ImageTypeArray = new IMAGE_TYPE[m_iNumberOfImageTypes];
 
            // Image types are assembled from the filter arrays by index, so those arrays must
            // already be filled. The ambient entries use only an emission filter and set the
            // excitation FilterPosIdx to -1, outside the 0 to 9 excitation range.
            iNdx = 0;
            // Uses emission position 2 (FAM), with exposure 0.500 set through this image type's
            // EmFilterInfo.
            ImageTypeArray[iNdx].ImageTypeName = "Ambient - Fluorescein";
            ImageTypeArray[iNdx].EmFilterInfo = EmFilterArray[2];
            ImageTypeArray[iNdx].EmFilterInfo.ExposureTime = 0.500;
            ImageTypeArray[iNdx].ExFilterInfo.FilterPosIdx = -1;

            iNdx = 1;
            // Uses emission position 0 (ROX), with exposure 0.250.
            ImageTypeArray[iNdx].ImageTypeName = "Ambient - Red";
            ImageTypeArray[iNdx].EmFilterInfo = EmFilterArray[0];
            ImageTypeArray[iNdx].EmFilterInfo.ExposureTime = 0.250;
            ImageTypeArray[iNdx].ExFilterInfo.FilterPosIdx = -1;

            iNdx = 2;
            // Both positions are set to -1, so neither array supplies a filter, and every other
            // field keeps its default.
            ImageTypeArray[iNdx].ImageTypeName = "Dark";
            ImageTypeArray[iNdx].ExFilterInfo.FilterPosIdx = -1;
            ImageTypeArray[iNdx].EmFilterInfo.FilterPosIdx = -1;

            // Each dye image type pairs an excitation and an emission filter of the same dye. For
            // example, FAM takes ExFilterArray[2] and EmFilterArray[2], both named "FAM".
            iNdx = 3;
            ImageTypeArray[iNdx].ImageTypeName = "FAM";
            ImageTypeArray[iNdx].ExFilterInfo = ExFilterArray[2];
            ImageTypeArray[iNdx].EmFilterInfo = EmFilterArray[2];

            iNdx = 4;
            // The dim variants reuse the plain dye's emission filter and change only the
            // excitation filter, here position 5.
            ImageTypeArray[iNdx].ImageTypeName = "FAM dim 10X";
            ImageTypeArray[iNdx].ExFilterInfo = ExFilterArray[5];
            ImageTypeArray[iNdx].EmFilterInfo = EmFilterArray[2];

            iNdx = 5;
            ImageTypeArray[iNdx].ImageTypeName = "ROX";
            ImageTypeArray[iNdx].ExFilterInfo = ExFilterArray[0];
            ImageTypeArray[iNdx].EmFilterInfo = EmFilterArray[0];

            iNdx = 6;
            ImageTypeArray[iNdx].ImageTypeName = "ROX dim 10X";
            ImageTypeArray[iNdx].ExFilterInfo = ExFilterArray[3];
            ImageTypeArray[iNdx].EmFilterInfo = EmFilterArray[0];

            iNdx = 7;
            ImageTypeArray[iNdx].ImageTypeName = "VIC";
            ImageTypeArray[iNdx].ExFilterInfo = ExFilterArray[1];
            ImageTypeArray[iNdx].EmFilterInfo = EmFilterArray[1];

            iNdx = 8;
            ImageTypeArray[iNdx].ImageTypeName = "VIC dim 10X";
            ImageTypeArray[iNdx].ExFilterInfo = ExFilterArray[4];
            ImageTypeArray[iNdx].EmFilterInfo = EmFilterArray[1];
            #endregion

            return (1);
        }

        #endregion

        #region Singleton

        private static object syncLock = new object();
        private static object instance;

        /// <summary>
        /// Uses the same double-checked locking as the other parameter singletons. A new instance
        /// holds only the fixed counts, so ImportParameters must run before its arrays can be used.
        /// </summary>
        public static ParametersManager GetSingleton()    // singleton
        {
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                    {
                        instance = new ParametersManager();  
                    }
                }
            }
            return (ParametersManager)instance;
        }

        /// <summary>
        /// Clears the shared reference, so the next GetSingleton returns a new instance with null
        /// arrays and unset strings, while references already held keep working.
        /// </summary>
        public static void ReleaseSingleton()
        {
            lock (syncLock)
            {
                instance = null;
            }
        }
        #endregion
    }
}
