/*
 * Sample containers are plates whose wells hold Sample objects, found by 1-based column and row
 * under the container's indexing order. A FICC container is complete when every well has a sample.
 * Any other container is complete when it has a dispense recording whose entries are all WellMaps,
 * and a well counts as used when some WellMap takes it as its source. DNA containers keep which
 * DNA sample types are included and the passive reference name. Detector containers build
 * per-probe-type reference lists from their reagent mixes and rebind detectors to the run's
 * ProbeType objects by name.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class SampleContainer : ContainerBase, IParameterStore
    {
        public Sample[] SampleArray;
        /// <summary>
        /// For non-FICC containers, this mapping, not SampleArray, decides whether the contents are
        /// defined and which wells are used.
        /// </summary>
        public DispenseRecording ToChipContainerMapping;

        #region IParameterStore Members
        /// <summary>
        /// OptionalField lets data saved without this field still deserialize, leaving the
        /// collection null.
        /// </summary>
        [OptionalField]
        private ParameterCollection parameters;

        public ParameterCollection Params
        {
            set { parameters = value; }
            get { return parameters; }
        }
        #endregion

        /// <summary>
        /// Indices are 1-based; an index outside the wells gives null.
        /// </summary>
        public Sample GetSample(int col_index, int row_index)
        {
            if (SampleArray == null || SampleArray.Length < 1)
                return null;

            int wellIndex;
            // Example: row by row with 12 columns, column 3 row 2 gives (2-1)*12 + (3-1) = 14;
            // column by column with 8 rows, the same well gives (3-1)*8 + (2-1) = 17.
            if (this.IndexedMethod == eIndexedMethod.RowByRow)
            {
                wellIndex = (row_index - 1) * iNumberOfColumns + (col_index - 1);
            }
            else
            {
                wellIndex = (col_index - 1) * this.iNumberOfRows + (row_index - 1);
            }

            // Checked against both the declared well count and the array length, so an index past
            // either bound gives null instead of an exception.
            if (wellIndex >= 0 && wellIndex < this.iNumberOfWells && wellIndex < SampleArray.Length)
            {
                return this.SampleArray[wellIndex];
            }
            return null;
        }

        public override bool IsContentDefined()
        {
            // Every container first needs exactly one array slot per well.
            if (this.SampleArray == null || this.SampleArray.Length != this.iNumberOfWells) return false;

            if (this.ContainerType == eContainerType.FICC)
            {
                for (int i = 0; i < this.SampleArray.Length; i++)
                {
                    if (this.SampleArray[i] == null)
                        return false;
                }
                return true;
            }
            // Non-FICC containers ignore the samples and only require a mapping; an empty WellMaps
            // list passes.
            if (this.ToChipContainerMapping == null || this.ToChipContainerMapping.WellMaps == null)
                return false;
            for (int i = 0; i < this.ToChipContainerMapping.WellMaps.Count; i++)
            {
                if (!(this.ToChipContainerMapping.WellMaps[i] is WellMap))
                    return false;
            }
            return true;
        }

        public override bool IsWellUsed(int colIndex, int rowIndex)
        {
            // Every well of a FICC container counts as used.
            if (this.ContainerType == eContainerType.FICC)
                return true;
            if (this.ToChipContainerMapping == null)
                return false;

            for (int i = 0; i < this.ToChipContainerMapping.WellMaps.Count; i++)
            {
                WellMap wMap = this.ToChipContainerMapping.WellMaps[i] as WellMap;
                // The source well's ColumnIndex and RowNumericIndex are compared with the
                // arguments exactly as given.
                if (wMap != null && wMap.SourceWell.ColumnIndex == colIndex && wMap.SourceWell.RowNumericIndex == rowIndex)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The base versions do nothing and report false; DNASampleContainer overrides
        /// UpdatePassiveReference.
        /// </summary>
        public virtual bool RefreshReferenceContents()
        {
            return false;
        }

        public virtual void UpdatePassiveReference(Dye passiveReference)
        {
        }
    }

    [Serializable]
    public class DNASampleContents
    {
        [Serializable]
        public class DNASampleTypeContent
        {
            public eDNASampleType SampleType;
            public bool bIncluded;
            /// <summary>
            /// NonSerialized, so workingObject is null after a saved container is loaded.
            /// </summary>
            [NonSerialized]
            public object workingObject;
        }

        public ArrayList TypeContents;
        public string PassiveReferenceName;

        public DNASampleContents()
        {
            TypeContents = new ArrayList();
            // One entry for every eDNASampleType value, each one included by default.
            foreach (eDNASampleType type in Enum.GetValues(typeof(eDNASampleType)))
            {
                DNASampleTypeContent content = new DNASampleTypeContent();
                content.SampleType = type;
                content.bIncluded = true;
                TypeContents.Add(content);
            }
        }
    }

    [Serializable]
    public class DNASampleContainer : SampleContainer
    {
        public DNASampleContents dnaSampleContents = new DNASampleContents();

        public override void UpdatePassiveReference(Dye passiveReference)
        {
            // Only the dye's name is kept; a null dye clears it.
            dnaSampleContents.PassiveReferenceName = passiveReference == null ? null : passiveReference.Name;
        }
    }

    [Serializable]
    public class DNASample : Sample
    {
        public eDNASampleType SampleType = eDNASampleType.Unknown;
        private double dRelativeConcentration = Chemitry.DefaultRelativeConcentration();

        public override string GetTypeName()
        {
            return SampleType.ToString();
        }

        public override bool SetTypeByName(string typeName)
        {
            try
            {
                // Parsing ignores case; when the name does not parse, SampleType keeps its old
                // value and false is returned.
                SampleType = (eDNASampleType)Enum.Parse(typeof(eDNASampleType), typeName, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override double GetRelativeConcentration()
        {
            return dRelativeConcentration;
        }

        public override void SetRelativeConcentration(double conv)
        {
            dRelativeConcentration = conv;
        }
    }

    [Serializable]
    public class DetectorContainer : ReagentContainer
    {
        public DetectorMixContents detectorMixContents = new DetectorMixContents();

        /// <summary>
        /// Lists, per probe type, the names of the detectors whose type is Reference.
        /// </summary>
        public override bool RefreshReferenceContents()
        {
            if (detectorMixContents == null || detectorMixContents.ProbeTypeNames == null)
                return false;
            // Each probe type is refreshed on its own; a failure for one name does not change the
            // true returned here.
            for (int i = 0; i < detectorMixContents.ProbeTypeNames.Count; i++)
            {
                RefreshReferenceContents((string)detectorMixContents.ProbeTypeNames[i]);
            }
            return true;
        }

        public override bool RefreshReferenceContents(string ProbeTypeName)
        {
            DetectorContent content = detectorMixContents.GetDetectorContent(ProbeTypeName);
            if (content == null || ReagentMixArray == null)
                return false;
            // The list is rebuilt from scratch on each call, so a reference that is no longer in
            // any mix drops out.
            content.References = new ArrayList();
            foreach (ReagentMix mix in ReagentMixArray)
            {
                Reagent r = mix == null ? null : mix.GetReagent(ProbeTypeName);
                // Only reagents whose type name is a reference name are kept, and each name
                // appears once even when several mixes hold it.
                if (r != null && Chemitry.IsReferenceName(r.GetTypeName()) && !content.References.Contains(r.Name))
                {
                    content.References.Add(r.Name);
                }
            }
            return true;
        }

        /// <summary>
        /// objInfo is the run's ProbeType[]: each detector takes the probe type of its name.
        /// </summary>
        public override void UpdateProbeTypes(object objInfo)
        {
            ProbeType[] probeTypes = objInfo as ProbeType[];
            if (probeTypes == null || ReagentMixArray == null)
                return;
            foreach (ReagentMix mix in ReagentMixArray)
            {
                if (mix == null || mix.ReagentArray == null)
                    continue;
                foreach (Reagent r in mix.ReagentArray)
                {
                    Detector d = r as Detector;
                    if (d == null || d.probeType == null)
                        continue;
                    foreach (ProbeType pt in probeTypes)
                    {
                        // The detector's own object is replaced by the run's instance of the same
                        // name, so the detector then shares that object. A detector with no match
                        // keeps its own, and if several entries share a name, the last one wins.
                        if (pt.Name == d.probeType.Name)
                            d.probeType = pt;
                    }
                }
            }
        }
    }
}
