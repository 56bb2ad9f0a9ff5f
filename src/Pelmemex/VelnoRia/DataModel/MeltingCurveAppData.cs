/*
 * Holds which melting-curve analysis a chip run uses, together with that analysis's settings.
 * Setting AnalysisType goes through MeltingCurveAnalysis.Create. Create builds the Tm subclass
 * (with a peak count) or the diploid genotyping subclass (with a method), builds a plain analysis
 * for any other type, and gives null for None. Every analysis carries a MeltingCurveCallSetup
 * whose ten call-type labels are matched to call definitions by integer value.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Melting-curve data of a chip run: the analysis chosen for it, made anew when the type changes.
    /// </summary>
    [Serializable]
    public class MeltingCurveAppData : PelmemexAppData
    {
        /// <summary>
        /// Null whenever the type is None; the AnalysisType getter turns that null back into None.
        /// </summary>
        private MeltingCurveAnalysis analysis;

        public MeltingCurveAnalysisType AnalysisType
        {
            get { return analysis == null ? MeltingCurveAnalysisType.None : analysis.AnalysisType; }
            set
            {
                // A new object is built only when the type really changes, so assigning the
                // current type again keeps settings such as NumberOfPeaks and the call labels;
                // assigning None from any type drops the analysis to null.
                if (analysis == null || analysis.AnalysisType != value)
                    analysis = MeltingCurveAnalysis.Create(value);
            }
        }

        public MeltingCurveAnalysis GetAnalysisObject()
        {
            return analysis;
        }
    }

    [Serializable]
    public class MeltingCurveAnalysis
    {
        private MeltingCurveAnalysisType analysisType;
        private MeltingCurveCallSetup callSetup = new MeltingCurveCallSetup();

        public MeltingCurveAnalysis(MeltingCurveAnalysisType type)
        {
            analysisType = type;
        }

        public MeltingCurveAnalysisType AnalysisType
        {
            get { return analysisType; }
        }

        public MeltingCurveCallSetup CallSetup
        {
            get { return callSetup; }
        }

        /// <summary>
        /// Null for None; the Tm and diploid genotyping analyses have their own settings.
        /// </summary>
        public static MeltingCurveAnalysis Create(MeltingCurveAnalysisType type)
        {
            if (type == MeltingCurveAnalysisType.None)
                return null;
            if (type == MeltingCurveAnalysisType.TmAnalysis)
                return new MeltingCurveTMAnalysis();
            if (type == MeltingCurveAnalysisType.GenotypingDiploid)
                return new MeltingCurveGenotypingDiploidAnalysis();
            // Any other type gets the base class, carrying only the call setup.
            return new MeltingCurveAnalysis(type);
        }
    }

    [Serializable]
    public class MeltingCurveTMAnalysis : MeltingCurveAnalysis
    {
        public int NumberOfPeaks = 1;

        public MeltingCurveTMAnalysis() : base(MeltingCurveAnalysisType.TmAnalysis)
        {
        }
    }

    [Serializable]
    public class MeltingCurveGenotypingDiploidAnalysis : MeltingCurveAnalysis
    {
        public MeltingCurveGenotypingAnalysisMethod MeltingCurveGenotypingAnalysisMethod = MeltingCurveGenotypingAnalysisMethod.UnlabeledProbe;

        public MeltingCurveGenotypingDiploidAnalysis() : base(MeltingCurveAnalysisType.GenotypingDiploid)
        {
        }
    }

    /// <summary>
    /// The labels of the call types Type1..Type10; the other calls are labelled by their name.
    /// </summary>
    [Serializable]
    public class MeltingCurveCallSetup
    {
        private string[] callTypeNames;

        public MeltingCurveCallSetup()
        {
            // Fixed at ten entries, so NumberOfCallTypes is always 10 and the labels start as
            // Type1 to Type10.
            callTypeNames = new string[10];
            for (int i = 0; i < callTypeNames.Length; i++)
                callTypeNames[i] = "Type" + (i + 1);
        }

        public int NumberOfCallTypes
        {
            get { return callTypeNames.Length; }
        }

        public string CallTypeName(int index)
        {
            // An index outside 0..9 throws IndexOutOfRangeException; unlike GetCallLabel, there is
            // no fallback here.
            return callTypeNames[index];
        }

        public string GetCallLabel(MeltingCurveCallDefinition call)
        {
            // The call's integer value picks the label: 0 gives Type1 and 9 gives Type10, while a
            // value below 0 or from 10 up falls through to the enum name.
            int index = (int)call;
            if (index >= 0 && index < callTypeNames.Length)
                return callTypeNames[index];
            return call.ToString();
        }
    }
}
