/*
 * Keeps a process-wide list of auto-exposure settings looked up by dye name, plus a shared
 * image-formatting hook. InsertAutoExposureSet appends to a static list that is created on the
 * first insert. The two lookup methods scan that list in insertion order for the first entry whose
 * DyeName matches, and ClearParameters empties it. Because the list and its count are static, they
 * survive ReleaseSingleton. Only ComposeBMImage needs an instance, and it forwards to the
 * AutoFocusParameters singleton.
 */
using System;
using System.Collections;

//Standard VelnoRia Class Libraries.
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.Systems.AutoFocus;

namespace Pelmemex.VelnoRia.Systems.AutoExposure
{
    public class AutoExposureParameters     // singleton class
    {

        private static ArrayList m_AutoExposureSetArrayList;
        /// <summary>
        /// Counts inserts separately from the list: InsertAutoExposureSet raises it by one,
        /// ClearParameters sets it to zero, and the setter overwrites it without touching the list.
        /// </summary>
        static private int m_iNumOfElements = 0;

        private SystemCamera ObjSystemCamera;

        public static int NumOfElements
        {
            get
            {
                return m_iNumOfElements;
            }
            set
            {
                m_iNumOfElements = value;                
            }
        }

        /// <summary>
        /// Keeps the list object once it exists but empties it, so later inserts reuse it.
        /// </summary>
        public static void ClearParameters()
        {
            if (m_AutoExposureSetArrayList != null)
            {
                m_AutoExposureSetArrayList.Clear();
            }
            m_iNumOfElements = 0;
        }
        
       #region Constructor, Destructor
        public AutoExposureParameters()
        {
            ObjSystemCamera = SystemCamera.GetSingleton();
        }
       #endregion

        #region Public Methods

        public static bool InsertAutoExposureSet(AutoExposureSet autoExposureSet)
        {
            if (m_AutoExposureSetArrayList == null)
            {
                m_AutoExposureSetArrayList = new ArrayList();
            }
            // Duplicate dye names are accepted, but lookups return the earliest one, so a later
            // entry with the same name is never found.
            m_AutoExposureSetArrayList.Add(autoExposureSet);
            m_iNumOfElements++;

            return true;
        }
        
        /// <summary>
        /// Returns false and leaves dExposureTimeInSec unchanged when nothing has been inserted or
        /// no name matches, so callers should preset it or check the result.
        /// </summary>
        public static bool GetRecommendedExposureTime_3_InSec(string DyeName, ref double dExposureTimeInSec)
        {
            if (m_AutoExposureSetArrayList == null)
            {
                return false;
            }

            foreach (Object s in m_AutoExposureSetArrayList)
            {
                string DyeNameInAutoExposureSet = ((AutoExposureSet)s).DyeName;
                // String.Compare is case-sensitive, so "FAM" and "fam" differ, and a null DyeName
                // matches only an entry whose DyeName is also null.
                if (String.Compare(DyeNameInAutoExposureSet, DyeName) == 0)
                {
                    dExposureTimeInSec = ((AutoExposureSet)s).dRecommendedExposureTime_3_InSec;
                    return true;
                }
            }

            return false;
        }

        public static bool GetRecommendedExposureTime_2_InSec(string DyeName, ref AutoExposureSet autoExposureSet)
        {
            if (m_AutoExposureSetArrayList == null)
            {
                return false;
            }

            foreach (Object s in m_AutoExposureSetArrayList)
            {
                string DyeNameInAutoExposureSet = ((AutoExposureSet)s).DyeName;
                if (String.Compare(DyeNameInAutoExposureSet, DyeName) == 0)
                {
                    // Hands back the stored set itself rather than a new one.
                    autoExposureSet = (AutoExposureSet)s;

                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Compose BMImage of a FocusImage.
        /// </summary>
        /// <param name="bmImag"></param>
        /// <returns></returns>
        public bool ComposeBMImage(ref BMImage bmImag)
        {
            AutoFocusParameters objAutoFocusParameters = AutoFocusParameters.GetSingleton();
            // Delegates so that exposure images get the same camera-derived geometry and format as
            // the focus images.
            return (objAutoFocusParameters.ComposeBMImage(ref bmImag));
        }

        #endregion
        
        #region Singleton

        private static object syncLock = new object();
        private static object instance;

        /// <summary>
        /// Double-checked locking: the unlocked test skips the lock once the instance exists, and
        /// the second test inside the lock stops two threads that both saw null from each creating
        /// one.
        /// </summary>
        public static AutoExposureParameters GetSingleton()    // singleton
        {
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                    {
                        instance = new AutoExposureParameters();
                    }
                }
            }
            return (AutoExposureParameters)instance;
        }

        /// <summary>
        /// Only drops the shared reference, so the next GetSingleton builds a new instance while
        /// references callers already hold keep the old one.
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
