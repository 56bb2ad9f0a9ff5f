/*
 * Records, for each probe type, which detector types are included, plus a list of references.
 * DetectorMixContents keeps two lists that grow together: the probe type names and one
 * DetectorContent per name, both filled by AddProbeTypeName. GetDetectorContent finds an entry by
 * name. Each DetectorContent is built with one DetectorTypeContent per allowed detector type, each
 * marked included, and an empty References list; the application type passed in decides which
 * detector types are allowed.
 */
using System;
using System.Collections;

namespace Pelmemex.VelnoRia.DataModel
{

    [Serializable]
    public class DetectorContent
    {
        public string ProbeTypeName;
        public ArrayList References;
        public ArrayList TypeContents;

        /// <summary>
        /// One detector type and its included flag. workingObject is NonSerialized, so it comes
        /// back null after deserialization and has to be set again by whoever uses it.
        /// </summary>
        [Serializable]
        public class DetectorTypeContent
        {
            public eDetectorType DetectorType;
            public bool bIncluded;
            [NonSerialized]
            public object workingObject;
            public DetectorTypeContent()
            {
            }
        }

        /// <summary>
        /// DID gets Test, NRC and Blank, in that order. MeltingCurve gets Test and NRC. Any other
        /// application gets every eDetectorType value except Blank, in enum order.
        /// </summary>
        public DetectorContent(VelnoRiaApplications appType)
        {
            DetectorTypeContent anItem;
            Array types = Enum.GetValues(typeof(eDetectorType));

            this.TypeContents = new ArrayList();
            if (appType == VelnoRiaApplications.DID) {
                anItem = new DetectorTypeContent();
                anItem.DetectorType = eDetectorType.Test;
                anItem.bIncluded = true;
                this.TypeContents.Add(anItem);
                anItem = new DetectorTypeContent();
                anItem.DetectorType = eDetectorType.NRC;
                anItem.bIncluded = true;
                this.TypeContents.Add(anItem);
                anItem = new DetectorTypeContent();
                anItem.DetectorType = eDetectorType.Blank;
                anItem.bIncluded = true;
                this.TypeContents.Add(anItem);
            } else if (appType == VelnoRiaApplications.MeltingCurve) {
                anItem = new DetectorTypeContent();
                anItem.DetectorType = eDetectorType.Test;
                anItem.bIncluded = true;
                this.TypeContents.Add(anItem);
                anItem = new DetectorTypeContent();
                anItem.DetectorType = eDetectorType.NRC;
                anItem.bIncluded = true;
                this.TypeContents.Add(anItem);
            } else {
                // types holds the enum's values sorted by their numeric value, so the list follows
                // that order.
                for (int i = 0; i < types.Length; i++)
                {
                    if ((eDetectorType)types.GetValue(i) != eDetectorType.Blank)
                    {
                        anItem = new DetectorTypeContent();
                        anItem.DetectorType = (eDetectorType)types.GetValue(i);
                        anItem.bIncluded = true;
                        this.TypeContents.Add(anItem);
                    }
                }
            }
            this.References = new ArrayList();
        }
        /// <summary>
        /// Unlike the application-specific constructor, this one includes every eDetectorType
        /// value, Blank among them. The AddProbeTypeName overload without an application type uses
        /// it.
        /// </summary>
        public DetectorContent()
        {
            DetectorTypeContent anItem;
            Array types = Enum.GetValues(typeof(eDetectorType));

            this.TypeContents = new ArrayList();
            for (int i = 0; i < types.Length; i++)
            {
                anItem = new DetectorTypeContent();
                anItem.DetectorType = (eDetectorType)types.GetValue(i);
                anItem.bIncluded = true;
                this.TypeContents.Add(anItem);
            }
            this.References = new ArrayList();
        }

    }

    [Serializable]
    public class DetectorMixContents
    {
        public ArrayList ProbeTypeNames;
        public ArrayList DetectorContents;

        public DetectorMixContents()
        {
            this.ProbeTypeNames = new ArrayList();
            this.DetectorContents = new ArrayList();
        }
        /// <summary>
        /// The name goes into both lists, so index i of ProbeTypeNames matches index i of
        /// DetectorContents. Duplicate names are not checked; adding a name twice leaves
        /// GetDetectorContent returning only the first. A null name throws ArgumentNullException
        /// from string.Copy before either list changes.
        /// </summary>
        public void AddProbeTypeName(string pt_name, VelnoRiaApplications appType)
        {
            this.ProbeTypeNames.Add(string.Copy(pt_name));
            DetectorContent detectorContent = new DetectorContent(appType);
            detectorContent.ProbeTypeName = string.Copy(pt_name);
            this.DetectorContents.Add(detectorContent);
        }
        public void AddProbeTypeName(string pt_name)
        {
            this.ProbeTypeNames.Add(string.Copy(pt_name));
            DetectorContent detectorContent = new DetectorContent();
            detectorContent.ProbeTypeName = string.Copy(pt_name);
            this.DetectorContents.Add(detectorContent);
        }
        /// <summary>
        /// A linear scan comparing names with ==, which is ordinal and case-sensitive. Entries that
        /// are not DetectorContent are skipped. Returns null when the list is null or nothing
        /// matches.
        /// </summary>
        public DetectorContent GetDetectorContent(string ProbeTypeName)
        {
            if (this.DetectorContents == null) return null;
            DetectorContent content;
            for (int i = 0; i < this.DetectorContents.Count; i++)
            {
                content = this.DetectorContents[i] as DetectorContent;
                if (content != null)
                {
                    if (content.ProbeTypeName == ProbeTypeName)
                    {
                        return this.DetectorContents[i] as DetectorContent;
                    }
                }
            }

            return null;
        }
    }

}
