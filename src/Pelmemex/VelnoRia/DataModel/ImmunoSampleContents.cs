/*
 * Builds an inclusion list with one entry for each value of eImmunoSampleType, in the order
 * Enum.GetValues returns them, which is sorted by underlying value. Every entry starts with
 * bIncluded set to true. PassiveReferenceName starts null. Both constructors build the same list.
 */
using System;
using System.Collections;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoSampleContents
    {
        [Serializable]
        public class ImmunoSampleTypeContent
        {
            public eImmunoSampleType SampleType;
            public bool bIncluded;
            /// <summary>
            /// This is not serialized, so after deserialization it is null in every entry and must
            /// be set again before use.
            /// </summary>
            [NonSerialized]
            public Object workingObject;

        }

        public ArrayList TypeContents;
        public string PassiveReferenceName;

        public ImmunoSampleContents()
        {
            ImmunoSampleTypeContent sampleTypeContent;
            Array itemValues = System.Enum.GetValues(typeof(eImmunoSampleType));
            TypeContents = new ArrayList();

            for (int index = 0; index < itemValues.Length; ++index)
            {
                sampleTypeContent = new ImmunoSampleTypeContent();
                sampleTypeContent.SampleType = (eImmunoSampleType)itemValues.GetValue(index);
                sampleTypeContent.bIncluded = true;
                TypeContents.Add(sampleTypeContent);
            }

        }

        public ImmunoSampleContents(VelnoRiaApplications appType)
        {
            ImmunoSampleTypeContent sampleTypeContent;
            Array itemValues = System.Enum.GetValues(typeof(eImmunoSampleType));
            TypeContents = new ArrayList();

            for (int index = 0; index < itemValues.Length; ++index)
            {
                sampleTypeContent = new ImmunoSampleTypeContent();
                sampleTypeContent.SampleType = (eImmunoSampleType)itemValues.GetValue(index);
                sampleTypeContent.bIncluded = true;
                TypeContents.Add(sampleTypeContent);
            }

        }
    }
}
