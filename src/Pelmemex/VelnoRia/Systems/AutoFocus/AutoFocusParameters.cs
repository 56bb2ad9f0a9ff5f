/*
 * Holds two sets of blank focus images, coarse and fine, whose size and pixel format come from the
 * camera. Setting NumOfCoarseFocusBMImages or NumOfFineFocusBMImages stores the count and at once
 * rebuilds that set. Each new BMImage is filled through ComposeBMImage from the SystemCamera
 * singleton taken in the constructor. GetBMImage hands out entries by index, and it logs through
 * ErrorHandlingManager and fails when the index is not below the stored count. ComposeBMImage is
 * public so other code, such as the auto-exposure parameters, can format its own images the same
 * way.
 */
using System;
using System.Drawing;

//Standard VelnoRia Class Libraries.
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.Systems.AutoFocus
{
    public class AutoFocusParameters     // singleton class
    {
        #region Private variables

        private SystemCamera ObjSystemCamera;

        /// <summary>
        /// Null until the matching count property is first set, and each set replaces the whole
        /// array.
        /// </summary>
        private BMImage[] ObjCoarseFocusBMImageArray;
        private BMImage[] ObjFineFocusBMImageArray;

        /// <summary>
        /// Once set through the property, each count equals the length of its array, which is what
        /// the index checks in GetBMImage depend on.
        /// </summary>
        protected int m_iNumOfCoarseFocusBMImages;
        protected int m_iNumOfFineFocusBMImages;

        #endregion

        #region Public Proterties

        public int NumOfCoarseFocusBMImages
        {
            get
            {
                return m_iNumOfCoarseFocusBMImages;
            }
            set
            {
                // The count must be stored before the rebuild, because ComposeBMImageArray sizes
                // the array from this field. Setting the same value again still discards the old
                // images and builds new ones.
                m_iNumOfCoarseFocusBMImages = value;
                ComposeBMImageArray(eFocusImageType.CoarseFocusImage);
            }
        }
        public int NumOfFineFocusBMImages
        {
            get
            {
                return m_iNumOfFineFocusBMImages;
            }
            set
            {
                m_iNumOfFineFocusBMImages = value;
                ComposeBMImageArray(eFocusImageType.FineFocusImage);
            }
        }
        #endregion

        #region Constructor, Destructor
        public AutoFocusParameters()
        {
            ObjSystemCamera = SystemCamera.GetSingleton();
        }
        #endregion

        #region Public Methods

         /// <summary>
         /// Before any count is set the count is 0, so every non-negative index is rejected with an
         /// error log and false. A focusImageType other than the two handled falls through the
         /// switch and returns true with bmImage unchanged.
         /// </summary>
         public bool GetBMImage(eFocusImageType focusImageType, int iIndex, ref BMImage bmImage)
        {
            switch (focusImageType)
            {
                case eFocusImageType.CoarseFocusImage:
                    {
                        if (iIndex >= m_iNumOfCoarseFocusBMImages)
                        {
                            ErrorHandlingManager.ErrorLog(eAcqERROR.BM_BAD_FUNCTION_ARG, "Coarse Focus Image Array Index is out of bound.");
                            return false;
                        }

                        bmImage = ObjCoarseFocusBMImageArray[iIndex];
                    }
                    break;

                case eFocusImageType.FineFocusImage:
                    {
                        if (iIndex >= m_iNumOfFineFocusBMImages)
                        {
                            ErrorHandlingManager.ErrorLog(eAcqERROR.BM_BAD_FUNCTION_ARG, "Fine Focus Image Array Index is out of bound.");
                            return false;
                        }

                        bmImage = ObjFineFocusBMImageArray[iIndex];
                    }
                    break;
            }

            return true;

        }
 
        /// <summary>
        /// Makes the same checks as the ref overload but signals failure by returning null,
        /// including for an unhandled focusImageType.
        /// </summary>
        public BMImage GetBMImage(eFocusImageType focusImageType, int iIndex)
        {
            switch (focusImageType)
            {
                case eFocusImageType.CoarseFocusImage:
                    {
                        if (iIndex >= m_iNumOfCoarseFocusBMImages)
                        {
                            ErrorHandlingManager.ErrorLog(eAcqERROR.BM_BAD_FUNCTION_ARG, "Coarse Focus Image Array Index is out of bound.");
                            return null;
                        }

                        return ObjCoarseFocusBMImageArray[iIndex];
                    }                    

                case eFocusImageType.FineFocusImage:
                    {
                        if (iIndex >= m_iNumOfFineFocusBMImages)
                        {
                            ErrorHandlingManager.ErrorLog(eAcqERROR.BM_BAD_FUNCTION_ARG, "Fine Focus Image Array Index is out of bound.");
                            return null;
                        }

                        return ObjFineFocusBMImageArray[iIndex];
                    }
            }
            
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Example: setting NumOfFineFocusBMImages to 3 builds a new three-element array and
        /// formats elements 0, 1 and 2, leaving the coarse array as it was. Always returns true.
        /// </summary>
        private bool ComposeBMImageArray(eFocusImageType focusImageType)
        {
            switch (focusImageType)
            {
                case eFocusImageType.CoarseFocusImage:
                    {
                        ObjCoarseFocusBMImageArray = new BMImage[m_iNumOfCoarseFocusBMImages];

                        for (int i = 0; i < m_iNumOfCoarseFocusBMImages; i++)
                        {
                            ObjCoarseFocusBMImageArray[i] = new BMImage();
                            // The element was created on the line above, so ComposeBMImage's null
                            // check never fails here.
                            ComposeBMImage(ref ObjCoarseFocusBMImageArray[i]);
                        }
                    }
                    break;

                case eFocusImageType.FineFocusImage:
                    {
                        ObjFineFocusBMImageArray = new BMImage[m_iNumOfFineFocusBMImages];

                        for (int i = 0; i < m_iNumOfFineFocusBMImages; i++)
                        {
                            ObjFineFocusBMImageArray[i] = new BMImage();
                            ComposeBMImage(ref ObjFineFocusBMImageArray[i]);
                        }
                    }
                    break;
            }

            return true;
        }

        public bool ComposeBMImage(ref BMImage bmImage)
        {
            // A null input is refused rather than created, because the caller supplies and keeps
            // the object being formatted.
            if (bmImage == null)
            {
                return false;
            }
 
            
            // Reads the camera values at call time, so images composed earlier keep whatever the
            // camera reported then.
            bmImage.ActiveArea = ObjSystemCamera.ActiveArea;
            bmImage.BitsPerColorPlane = ObjSystemCamera.BitsPerColorPlane;
            bmImage.ColorFormat = ObjSystemCamera.ColorFormat;
            bmImage.ElementSizeInbytes = ObjSystemCamera.ElementSizeInbytes;
            bmImage.PixelResolution = ObjSystemCamera.PixelResolution;

            // size takes only the width and height of ActiveArea, not its position.
            Size size = new Size(ObjSystemCamera.ActiveArea.Width, ObjSystemCamera.ActiveArea.Height);
            bmImage.size = size;

            bmImage.ImageRotationRelatedToChipDefinition = ObjSystemCamera.ImageRotationRelatedToChipDefinition;
            return true; 
        }
        #endregion
        
        #region Singleton

        private static object syncLock = new object();
        private static object instance;

        /// <summary>
        /// Uses the same double-checked locking as the other parameter singletons: one lock-free
        /// test, then a second test under syncLock.
        /// </summary>
        public static AutoFocusParameters GetSingleton()    // singleton
        {
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                    {
                        instance = new AutoFocusParameters();
                    }
                }
            }
            return (AutoFocusParameters)instance;
        }

        /// <summary>
        /// Clears the shared instance, so the next GetSingleton creates one with zero counts and no
        /// image arrays until the count properties are set again.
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
