/*
 * Hands out small shared icons for sample types, detector types and classification calls, and maps
 * a classification icon back to a sort position. Each icon has its own static field that stays
 * null until the first request. On that request it is filled from Resource1, and every later
 * request returns that same object, so all callers get one Image instance per kind. The string
 * overloads parse the name into the enum and pass it to the enum overloads.
 * GetClassificationImageSortingID depends on that caching, because it recognises an icon by
 * comparing it with the cached instances.
 */
using System;
using System.Drawing;

using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// All members are static, so the cache is process-wide and lasts as long as the application.
    /// Nothing ever sets a field back to null.
    /// </summary>
    public class IconManager
    {
        #region members
        /// <summary>
        /// The r fields cache sample-type icons, the d fields cache detector-type icons and the c
        /// fields cache classification icons. Each field holds the first object obtained for its
        /// case and is assigned only inside its own null check.
        /// </summary>
        static private Image rNone = null;
        static private Image rBlank = null;
        static private Image rControl = null;
        static private Image rNAC = null;
        static private Image rNTC = null;
        static private Image rReference = null;
        static private Image rStandard = null;
        static private Image rUnknown = null;

        static private Image dNone = null;
        static private Image dNRC = null;
        static private Image dTest = null;
        static private Image dReference = null;
        static private Image dBlank = null;

        static private Image cNone = null;
        static private Image cAutoPass = null;
        static private Image cAutoFail = null;
        static private Image cAutoNoCall = null;
        static private Image cManualPass = null;
        static private Image cManualNoCall = null;
        static private Image cManualFail = null;
        static private Image cHit = null;
        static private Image cNoHit = null;
        static private Image cClearUser = null;
        static private Image cClearAllUser = null;
        static private Image cUseClassifier = null;
        static private Image cNotUseClassifier = null;

        /// <summary>
        /// Selects an icon in GetClassificationImage. The members take the default values 0 to 11
        /// in declared order, so eUserNoCall is 11 even though its case in GetClassificationImage
        /// sits next to the other user calls.
        /// </summary>
        public enum eClassificationImages
        {
            eTargetHit,
            eTargetNoHit, 
            eUserCallPass,
            eUserCallFail,
            eAutoCallPass,
            eAutoCallFail,
            eAutoNoCall,
            eClearUserCall,
            eClearAllUserCalls,
            eUseClassifier,
            eNotUseClassifier,
            eUserNoCall,
        }
        #endregion members

        #region methods
        /// <summary>
        /// Enum.Parse is case-sensitive here and throws for null, empty or unknown names. The catch
        /// turns each of those failures into a null result, whereas the enum overload falls back to
        /// a blank icon. A numeric string such as "42" parses to an undefined value and so yields
        /// the blank default icon instead of null.
        /// </summary>
        public static Image GetSampleTypeImage(string sampleType, VelnoRiaApplications appType)
        {
            try
            {
                eDNASampleType t = (eDNASampleType)Enum.Parse(typeof(eDNASampleType), sampleType);
                return GetSampleTypeImage(t, appType);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Lazily fills the matching r field and returns it. Control and Reference load the same
        /// blue circle resource but are cached in separate fields. Any value no case matches,
        /// including an undefined numeric value, gets the blank icon cached in rNone.
        /// </summary>
        public static Image GetSampleTypeImage(eDNASampleType sampleType, VelnoRiaApplications appType)
        {
            Image iconImage = null;
            switch (sampleType)
            {
                case eDNASampleType.Blank:
                    if (rBlank == null)
                    {
                        rBlank = Resource1.Circle_Grey_16x16;
                    }
                    iconImage = rBlank;
                    break;
                case eDNASampleType.Control:
                    if (rControl == null)
                    {
                        rControl = Resource1.Circle_Blue_16x16;
                    }
                    iconImage = rControl;
                    break;
                case eDNASampleType.NAC:
                    if (rNAC == null)
                    {
                        rNAC = Resource1.Circle_Orange_16x16;
                    }
                    iconImage = rNAC;
                    break;
                case eDNASampleType.NTC:
                    if (rNTC == null)
                    {
                        rNTC = Resource1.Circle_Yellow_16x16;
                    }
                    iconImage = rNTC;
                    break;
                case eDNASampleType.Reference:
                    if (rReference == null)
                    {
                        rReference = Resource1.Circle_Blue_16x16;
                    }
                    iconImage = rReference;
                    break;
                case eDNASampleType.Standard:
                    if (rStandard == null)
                    {
                        rStandard = Resource1.Circle_Purple_16x16;
                    }
                    iconImage = rStandard;
                    break;
                case eDNASampleType.Unknown:
                    if (rUnknown == null)
                    {
                        rUnknown = Resource1.Circle_Green_16x16;
                    }
                    iconImage = rUnknown;
                    break;
                default:
                    if (rNone == null)
                    {
                        rNone = Resource1.Blank_16x16;
                    }
                    iconImage = rNone;
                    break;
            }

            return iconImage;
        }

        /// <summary>
        /// Uses the same parse-and-catch pattern as the sample-type overload: a name that
        /// Enum.Parse rejects gives null rather than the blank icon.
        /// </summary>
        public static Image GetDetectorTypeImage(string detectorType, VelnoRiaApplications appType)
        {
            try
            {
                eDetectorType t = (eDetectorType)Enum.Parse(typeof(eDetectorType), detectorType);
                return GetDetectorTypeImage(t, appType);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Detector types use square icons where sample types use circles. Any value no case
        /// matches returns the blank icon cached in dNone.
        /// </summary>
        public static Image GetDetectorTypeImage(eDetectorType detectorType, VelnoRiaApplications appType)
        {
            Image iconImage = null;
            switch (detectorType)
            {
                case eDetectorType.NRC:
                    if (dNRC == null)
                    {
                        dNRC = Resource1.Square_Yellow_16x16;
                    }
                    iconImage = dNRC;
                    break;
                case eDetectorType.Test:
                    if (dTest == null)
                    {
                        dTest = Resource1.Square_Green_16x16;
                    }
                    iconImage = dTest;
                    break;
                case eDetectorType.Reference:
                    if (dReference == null)
                    {
                        dReference = Resource1.Square_Blue_16x16;
                    }
                    iconImage = dReference;
                    break;
                case eDetectorType.Blank:
                    if (dBlank == null)
                    {
                        dBlank = Resource1.Square_Grey_16x16;
                    }
                    iconImage = dBlank;
                    break;
                default:
                    if (dNone == null)
                    {
                        dNone = Resource1.Blank_16x16;
                    }
                    iconImage = dNone;
                    break;
            }

            return iconImage;
        }

        /// <summary>
        /// On first load each icon's Tag is set to a caption. Both pass icons get "Pass", both fail
        /// icons get "Fail" and both no-call icons get "No Call", so the Tag alone does not tell
        /// the automatic and user versions apart. The two clear icons get a null Tag, and the
        /// default blank icon's Tag is left untouched. Tag is written on the shared cached object,
        /// so a caller that changes it changes it for every later caller.
        /// </summary>
        public static Image GetClassificationImage(eClassificationImages classificationType, VelnoRiaApplications appType)
        {
            Image iconImage = null;
            switch (classificationType)
            {
                case eClassificationImages.eAutoCallFail:
                    if (cAutoFail == null)
                    {
                        cAutoFail = Resource1.Fail;
                        cAutoFail.Tag = "Fail";
                    }
                    iconImage = cAutoFail;
                    break;
                case eClassificationImages.eAutoCallPass:
                    if (cAutoPass == null)
                    {
                        cAutoPass = Resource1.Pass;
                        cAutoPass.Tag = "Pass";
                    }
                    iconImage = cAutoPass;
                    break;
                case eClassificationImages.eTargetHit:
                    if (cHit == null)
                    {
                        cHit = Resource1.Target_Hit2;
                        cHit.Tag = "Hit";
                    }
                    iconImage = cHit;
                    break;
                case eClassificationImages.eTargetNoHit:
                    if (cNoHit == null)
                    {
                        cNoHit = Resource1.Target_NoHit;
                        cNoHit.Tag = "No Hit";
                    }
                    iconImage = cNoHit;
                    break;
                case eClassificationImages.eUserCallFail:
                    if (cManualFail == null)
                    {
                        cManualFail = Resource1.pawn_delete;
                        cManualFail.Tag = "Fail";
                    }
                    iconImage = cManualFail;
                    break;
                case eClassificationImages.eUserCallPass:
                    if (cManualPass == null)
                    {
                        cManualPass = Resource1.pawn_check;
                        cManualPass.Tag = "Pass";
                    }
                    iconImage = cManualPass;
                    break;
                case eClassificationImages.eUserNoCall:
                    if (cManualNoCall == null)
                    {
                        cManualNoCall = Resource1.pawn_glass_white_forbidden;
                        cManualNoCall.Tag = "No Call";
                    }
                    iconImage = cManualNoCall;
                    break;
                case eClassificationImages.eAutoNoCall:
                    if (cAutoNoCall == null)
                    {
                        cAutoNoCall = Resource1.forbidden;
                        cAutoNoCall.Tag = "No Call";
                    }
                    iconImage = cAutoNoCall;
                    break;
                case eClassificationImages.eClearUserCall:
                    if (cClearUser == null)
                    {
                        cClearUser = Resource1.pawn_glass_white;
                        cClearUser.Tag = null;
                    }
                    iconImage = cClearUser;
                    break;
                case eClassificationImages.eClearAllUserCalls:
                    if (cClearAllUser == null)
                    {
                        cClearAllUser = Resource1.pawn_glass_white_all;
                        cClearAllUser.Tag = null;
                    }
                    iconImage = cClearAllUser;
                    break;
                case eClassificationImages.eUseClassifier:
                    if (cUseClassifier == null)
                    {
                        cUseClassifier = Resource1.database4;
                        cUseClassifier.Tag = "Kmean and Assay Reference Library";
                    }
                    iconImage = cUseClassifier;
                    break;
                case eClassificationImages.eNotUseClassifier:
                    if (cNotUseClassifier == null)
                    {
                        cNotUseClassifier = Resource1.cluster1;
                        cNotUseClassifier.Tag = "Kmean only";
                    }
                    iconImage = cNotUseClassifier;
                    break;
                // Every enum member has its own case, so this branch runs only for integers cast
                // to the enum outside 0 to 11.
                default:
                    if (cNone == null)
                    {
                        cNone = Resource1.Blank_16x16;
                    }
                    iconImage = cNone;
                    break;
            }

            return iconImage;
        }
        /// <summary>
        /// Sets sorting_id to 0 for the user pass icon, 1 for user fail, 2 for automatic pass and 3
        /// for automatic fail, and returns true. Any other bitmap, including the hit, no-call and
        /// clear icons, leaves it at -1 and returns false. Image does not override Equals, so only
        /// the exact cached objects from GetClassificationImage match, and an identical-looking
        /// bitmap loaded separately does not. The lookups also load and cache any of the four icons
        /// not yet cached.
        /// </summary>
        public static bool GetClassificationImageSortingID(System.Drawing.Bitmap bmp, ref int sorting_id)
        {
            bool found = false;
            // Reset before the null check so the caller sees -1 on every false result.
            sorting_id = -1;
            if (bmp == null)
            {
                return false;
            }

            if (bmp.Equals(IconManager.GetClassificationImage(IconManager.eClassificationImages.eUserCallPass, VelnoRiaApplications.DID)))
            {
                sorting_id = 0;
                found = true;
            }
            else if (bmp.Equals(IconManager.GetClassificationImage(IconManager.eClassificationImages.eUserCallFail, VelnoRiaApplications.DID)))
            {
                sorting_id = 1;
                found = true;
            }
            else if (bmp.Equals(IconManager.GetClassificationImage(IconManager.eClassificationImages.eAutoCallPass, VelnoRiaApplications.DID)))
            {
                sorting_id = 2;
                found = true;
            }
            else if (bmp.Equals(IconManager.GetClassificationImage(IconManager.eClassificationImages.eAutoCallFail, VelnoRiaApplications.DID)))
            {
                sorting_id = 3;
                found = true;
            }

            return found;
        }
        #endregion methods
    }
}
