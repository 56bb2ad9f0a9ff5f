using System;
using System.Collections;
using System.Collections.Generic;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.DataModel;
using System.Drawing;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework {
	public partial class ChamberFinder {

		//removes FAM and ROX dye baseline for each individual color and
		//computes the derivative of the data for each existing color
		public eAnalysisERROR BaselineIndvLinearRemoval(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			//Pre-check: if the last processing used the same quality metrics as now,
			//the output is still valid - no need to run this again
			if (szLastBaselineRemoveMethod == "Indv Linear" && dLastQualityScore == m_fw.QualityThreshold())
			{
				// Returns without touching the outputs when the last run used the same method and
				// quality threshold, so the derivative and threshold arrays from that run are kept
				// as they are.
				return eAnalysisERROR.ANALYSIS_SUCCESS;
			}
		
			//Cache the data set
			szLastBaselineRemoveMethod = "Indv Linear";
			// The cache is updated before the native call, so the next call with the same
			// threshold returns early even if this run stops partway.
			dLastQualityScore = m_fw.QualityThreshold();
		
			//-----------------------
			//Prepare the input
			//-----------------------
			C2D2DDouble m_rawData = (C2D2DDouble)input[0];
			// input[1] is the set of excluded wells and input[2] the constants to remove; both are
			// passed unchanged to the native routine.
			C1D2DInt m_ExcludedData = (C1D2DInt)input[1];
			C1D2DDouble m_ContantsToRemove = (C1D2DDouble)input[2];

			//-----------------------
			//Prepare the output
			//-----------------------
			C2D2DDouble m_DerivativeData = (C2D2DDouble)output[0];
			// Both outputs must already hold arrays sized [shoots, colors] and [colors]; only
			// their empty slots are filled below.
			C1D2DDouble m_ThresholdData = (C1D2DDouble)output[1];

			//-----------------------
			//Allocate internal DS
			//-----------------------
			//Get well dimension. To create the 2d data array
			ArrayList dim = ((C2DDouble)m_rawData.m_data[0, 1]).Dim;
			//As many 2d arrays for Data and Threshold as (Shoots x Extra colors)
			//Don't allocate for the Reference color: so, start at color 1
			for (int color = 1; color < m_iNumColors; color++ ) {
				// Slot 0 is the reference color and is never allocated here; readers of these
				// outputs must begin at color 1.
				for (int shoot = 0; shoot < m_iNumShoots; shoot++ ) {
					// Arrays already present are reused and not reset, so the native call must
					// write every element it relies on.
					if (m_DerivativeData.m_data[shoot,color] == null) {
						m_DerivativeData.m_data[shoot,color] = new C2DDouble(dim);
						((C2DDouble)m_DerivativeData.m_data[shoot,color]).Init();
					}
				}
				if (m_ThresholdData.m_data[color] == null) {
					m_ThresholdData.m_data[color] = new C2DDouble(dim);
					((C2DDouble)m_ThresholdData.m_data[color]).Init();
				}
			}

			//-----------------------
			//Compute the baseline removal
			//-----------------------
			bool bRemoveFAMRealtimeBaseline = true;
			bool bExportRnDData = false;
			string szTmp;
			if (RegistryAccess.GetValue(RegistryAccess.ExportRnDData, out szTmp) &&
				szTmp == "True")
				bExportRnDData = true;
			// The FAM baseline is kept only when Ctrl alone is held and the ExportRnDData registry
			// value is the string "True"; in every other case it is removed.
			if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
			{
				if (bExportRnDData) {
					bRemoveFAMRealtimeBaseline = false;
				}
			}
			// Processes shoots 0 to m_iNumShoots in one call and fills the derivative and
			// threshold arrays in place.
			m_chiprunWrapper.DerivativeConstantRemovalAndThresholds(0, m_iNumShoots, bRemoveFAMRealtimeBaseline,
				m_rawData, m_ExcludedData, m_ContantsToRemove, m_DerivativeData, m_ThresholdData);

			//-----------------------
			//Successfull processing
			//-----------------------
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}
				
		//Ratio threshold for each color is calculated automatically from the max and min signals
		//of the (passive) reference dye normalized assay data.  This
		//threshold is calculated for each color, and then broadcast to the 2d array size of the wells, 
		//using the same threshold val for every well.
		public eAnalysisERROR RatioAutoThresholdGlobal(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C2D2DDouble normalized_data = (C2D2DDouble)input[0];       //Ratio normalized data
			C1D2DByte usable_data = (C1D2DByte)input[1];            //Which wells of data are usable
			double fPercentileUsed = (double)pars[0];           //Percentile parameter
			C1D2DDouble threshold = (C1D2DDouble)output[0];        //Per-color threshold; to be broadcast to all wells

			//allocate for a 2d array that can hold the threshold data for a single color for all wells
			ArrayList well_dim = new ArrayList();
			well_dim.Add(m_iNumXWells);
			well_dim.Add(m_iNumYWells);
			for (int color = 1; color < m_iNumColors; color++)
			{
				if (threshold.m_data[color] == null)
				{
					threshold.m_data[color] = new C2DDouble(well_dim);
					((C2DDouble)threshold.m_data[color]).Init();
				}
				//calculate the threshold for this color
				double normalized_max = 0.0;
				double normalized_min = 0.0;
				GetRatioMaxMin(normalized_data, usable_data, color, ref normalized_max, ref normalized_min);
				// One threshold per color is computed over the whole well area, from 0,0 to the
				// last well, using that color's usable-data max and min.
				double cur_threshold = CalculateRatioThreshold(normalized_data, usable_data, color, 0, 0, m_iNumXWells - 1, m_iNumYWells - 1, normalized_max, normalized_min, true);
				//broadcast the threshold to every well location of this colors own 2d array
				for (int x = 0; x < m_iNumXWells; x++)
				{
					for (int y = 0; y < m_iNumYWells; y++)
					{
						// Every well gets the same value, so later steps can read the threshold
						// per well without knowing that it is global.
						threshold.m_data[color].m_data[x, y] = cur_threshold;
					}
				}
			}
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}
		public eAnalysisERROR RatioUserThresholdGlobal(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C1D2DDouble threshold = (C1D2DDouble)output[0];        //Threshold; pre-assigned per-color; inject to all wells

			ArrayList well_dim = new ArrayList();
			well_dim.Add(m_iNumXWells);
			well_dim.Add(m_iNumYWells);
			for (int color = 1; color < m_iNumColors; color++)
			{
				//allocate for a 2d array that can hold the threshold data for a single color for all wells
				if (threshold.m_data[color] == null)
				{
					threshold.m_data[color] = new C2DDouble(well_dim);
					((C2DDouble)threshold.m_data[color]).Init();
				}
				//broadcast the threshold to every well location of this colors own 2d array
				double cur_threshold = (double)pars[Math.Min(color - 1, pars.Count - 1)];
				for (int x = 0; x < m_iNumXWells; x++)
				{
					for (int y = 0; y < m_iNumYWells; y++)
					{
						threshold.m_data[color].m_data[x, y] = cur_threshold;
					}
				}
			}
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}

		//returns null if chipRun == null, otherwse ChipAssaysIterator should always return a value != null
		public ChipAssaysIterator ChipAssaysIterator {
			get {	
				// Returns null only when no chip run is loaded.
				return (m_chipRun != null) ? m_chipRun.ChipAssaysIterator : null;
			}
		}

		//FillSNPInfo is called after the ChipRun has been loaded and the ChipAssaysIterator has been updated.
		//This process does nothing.
		public eAnalysisERROR FillSNPInfo(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			// Kept as a pipeline step so its signature matches the others; it returns success and
			// has no effect.
			return eAnalysisERROR.ANALYSIS_SUCCESS;;
		}

		//FillSNPSampleInfo is called after the ChipRun has been loaded and the ChipAssaysIterator has been updated.
		//For each SNP, this function queries the ChipRun class for each chamber's sample name and reagent name,
		//from the previously loaded barcode file.

		public eAnalysisERROR FillSNPSampleInfo(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			// Sample and reagent lookups all go through the chip run, so nothing can be filled
			// without one.
			if (m_chipRun == null)
				return eAnalysisERROR.ERROR_INPUT_DATA_MISSING;

			C2DString sample_name = (C2DString)output[0];
			C2DString sample_type = (C2DString)output[1];
			C2DString mix_name = (C2DString)output[2];
			C1D2DString reagent_name = (C1D2DString)output[3];
			C2DString chamber_ID = (C2DString)output[4];
			C2DString sub_chiprun_Name = null;
			C2DString sub_chiprun_BarCode = null;
			// The sub-chip-run name and barcode outputs are read only when the output list has
			// more than six entries.
			if (output.Count > 6)
			{
				sub_chiprun_Name = (C2DString)output[5];
				sub_chiprun_BarCode = (C2DString)output[6];
			}
			ArrayList well_dim = new ArrayList();
			// The chamber's position within a composite run is taken from y when assays run along
			// columns and from x otherwise.
			bool assayIsColumn = IsAssayAsColumn();
			//x is number of columns y is the number of well rows
			well_dim.Add(m_iNumXWells);
			well_dim.Add(m_iNumYWells);
			for (int color = 1; color < m_iNumColors; color++)
			{
				if (reagent_name.m_data[color] == null)
				{
					reagent_name.m_data[color] = new C2DString(well_dim);
					((C2DString)reagent_name.m_data[color]).Init();
				}
			}
			//these are the reagent names corresponding to the color indices
			string[] reference_names = new string[10];

			// Probe names are stored from index 1 so that they line up with color indices; index
			// 0, the reference color, stays empty. There is room for at most 9 probe types.
			int i = 1; //color
			foreach (ProbeType dye in m_chipRun.probeTypeArray)
			{
				reference_names[i] = dye.Name;
				i++;
			}

			//Get Genotype app data
			GenoTypeAppData gtAppData = m_chipRun.ApplicationData as GenoTypeAppData;
			for (int x = 0; x < m_iNumXWells; x++)
			{
				for (int y = 0; y < m_iNumYWells; y++)
				{
					sample_name.m_data[x, y] = m_chipRun.GetSampleName(x, y);
					sample_type.m_data[x, y] = m_chipRun.GetSampleTypeName(x, y);
					mix_name.m_data[x, y] = m_chipRun.GetReagentMixName(x, y);
					chamber_ID.m_data[x, y] = m_chipRun.GetChamberID(x, y);
					for (int color = 1; color < m_iNumColors; color++)
					{
						// Each color's reagent name is looked up by the probe name that shares its
						// index.
						reagent_name.m_data[color].m_data[x, y] = m_chipRun.GetReagentName(x, y, reference_names[color]);
					}
					if (gtAppData != null && gtAppData.CompositeChipRun != null 
						&& gtAppData.CompositeChipRun.ChipRunNames != null
						&& gtAppData.CompositeChipRun.ChipRunBarcodes != null)
					{
						// The rows are split evenly among the sub-chip runs. For example, 48 rows
						// and 2 names give 24 rows per run; y = 30 maps to index 2 - 1 - 1 = 0, so
						// the last name covers the lowest rows.
						int numChipInColumn = m_iNumYWells / gtAppData.CompositeChipRun.ChipRunNames.Length;
						int chipRunRowIndex = gtAppData.CompositeChipRun.ChipRunNames.Length - 1 - Math.Min(y / numChipInColumn, gtAppData.CompositeChipRun.ChipRunNames.Length - 1);
						if (!assayIsColumn)
						{
							// The same split is applied along x when assays are not laid out as
							// columns.
							numChipInColumn = m_iNumXWells / gtAppData.CompositeChipRun.ChipRunNames.Length;
							chipRunRowIndex = gtAppData.CompositeChipRun.ChipRunNames.Length - 1 - Math.Min(x / numChipInColumn, gtAppData.CompositeChipRun.ChipRunNames.Length - 1);
						}
						sub_chiprun_Name.m_data[x,y] = gtAppData.CompositeChipRun.ChipRunNames[chipRunRowIndex];
						sub_chiprun_BarCode.m_data[x,y] = gtAppData.CompositeChipRun.ChipRunBarcodes[chipRunRowIndex];
					}
					else if (gtAppData != null && gtAppData.CompositeChipRun != null)
					{
						// A composite run without name or barcode lists gives empty strings
						// instead of leaving the cells unset.
						sub_chiprun_Name.m_data[x,y] = "";
						sub_chiprun_BarCode.m_data[x,y] = "";
					}
				}
			}	
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}
		public eAnalysisERROR InitializeManualCalls(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C2DInt manual_calls = (C2DInt)output[0];            //List of per-well manual calls
			ArrayList well_dim = new ArrayList();
			well_dim.Add(m_iNumXWells);
			well_dim.Add(m_iNumYWells);
			if (manual_calls == null)
			{
				manual_calls = new C2DInt(well_dim);                //Manual call per well

				manual_calls.Init();
			}
			for (int x = 0; x < m_iNumXWells; x++)
			{
				for (int y = 0; y < m_iNumYWells; y++)
				{
					// Every well is reset to UNCALLED, which discards any earlier manual calls.
					manual_calls.m_data[x, y] = (int)VELNORIAMANUALCALL.UNCALLED;
				}
			}
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}
		public eAnalysisERROR SNPRatioOfReferences(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C2D2DUshort m_data = (C2D2DUshort)input[0];            //Raw data from scanner
			C2D2DDouble m_ratio = (C2D2DDouble)output[0];          //Now we calculate the ratio of each color compared to the passive reference dye
			ArrayList wellDim = new ArrayList();
			wellDim.Add(m_iNumXWells);
			wellDim.Add(m_iNumYWells);
			for (int shoot = 0; shoot < m_iNumShoots; shoot++)
			{
				for (int color = 0; color < m_iNumColors; color++)
				{
					if (m_ratio.m_data[shoot, color] == null)
					{
						// Slots are allocated for all colors, including color 0, but the ratio
						// loop below writes only colors 1 and up.
						m_ratio.m_data[shoot, color] = new C2DDouble(wellDim);
						((C2DDouble)m_ratio.m_data[shoot, color]).Init();
					}
				}
			}
			//For each shoot
			for (int shoot = 0; shoot < m_iNumShoots; shoot++)
			{
				//For each color: No ratios are produced for the reference color
				for (int color = 1; color < m_iNumColors; color++)
				{
					for (int x = 0; x < m_iNumXWells; x++)
					{
						for (int y = 0; y < m_iNumYWells; y++)
						{
							// A ratio is computed only when the reference pixel is positive. For
							// example, 1200 over 400 gives 3.0; a reference of 0 copies the raw
							// value through unchanged.
							if (m_data.m_data[shoot, 0].m_data[x, y] > 0)
							{
								m_ratio.m_data[shoot, color].m_data[x, y] = ((double)m_data.m_data[shoot, color].m_data[x, y] / m_data.m_data[shoot, 0].m_data[x, y]);
							}
							else
							{
								//If the reference pixel was 0, just leave the data as is, because it was saturated and we should ignore it.
								m_ratio.m_data[shoot, color].m_data[x, y] = m_data.m_data[shoot, color].m_data[x, y];
							}

						}
					}
				}
			}
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}
		public eAnalysisERROR SelectCyclePoint(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C2D2DDouble m_settle = (C2D2DDouble)input[0];            //Raw data from scanner
			int m_iCycleNum = (int)pars[0];        //Cycle to select; -1 selects the last one
			// -1 selects the last shoot. For example, with 40 shoots it reads index 39. Any other
			// value is used directly as the shoot index.
			if (m_iCycleNum == -1)
			{
				m_iCycleNum = m_iNumShoots - 1;
			}
			C1D2DDouble m_selected = (C1D2DDouble)output[0];          //selected cycle data

			ArrayList wellDim = new ArrayList();
			wellDim.Add(m_iNumXWells);
			wellDim.Add(m_iNumYWells);
			for (int color = 0; color < m_iNumColors; color++)
			{
				if (m_selected.m_data[color] == null)
				{
					m_selected.m_data[color] = new C2DDouble(wellDim);
					((C2DDouble)m_selected.m_data[color]).Init();
				}
			}

			for (int color = 0; color < m_iNumColors; color++)
			{
				for (int x = 0; x < m_iNumXWells; x++)
				{
					for (int y = 0; y < m_iNumYWells; y++)
					{
						// All colors, including the reference at 0, are copied from the chosen
						// shoot.
						m_selected.m_data[color].m_data[x, y] = m_settle.m_data[m_iCycleNum, color].m_data[x, y];
					}
				}
			}
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}

		public eAnalysisERROR SNPRatioDataNormalization(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			int PseudoNormalization = (int)pars[0];
			// switch to the approriate normalization function
			if (PseudoNormalization == (int)SNPNormalizationMethod.NO_NORMALIZATION) {
				return (SNPRatioNoNormalization(input, ref output));
			} else if (PseudoNormalization == (int)SNPNormalizationMethod.NTC_NORMALIZATION) {
				return (SNPRatioNTCNormalization(input, ref output));
			} else {
				// Any value other than the two named methods falls through to chip-by-chip NTC
				// normalization.
				return (SNPRatioNTCChipByChipNormalization(input, ref output));
			}
		}

		public eAnalysisERROR SNPRatioDataIdentityComputation(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C1D2DDouble m_ratio = (C1D2DDouble)input[0];            //Ratio normalized data
			C1D2DDouble m_identity = (C1D2DDouble)output[0];        //Identity; pass through all dyes

			ArrayList wellDim = new ArrayList();
			wellDim.Add(m_iNumXWells);
			wellDim.Add(m_iNumYWells);
			for (int color = 0; color < m_iNumColors; color++)
			{
				if (m_identity.m_data[color] == null)
				{
					m_identity.m_data[color] = new C2DDouble(wellDim);
					((C2DDouble)m_identity.m_data[color]).Init();
				}
			}
			for (int color = 0; color < m_iNumColors; color++)
			{
				for (int x = 0; x < m_iNumXWells; x++)
				{
					for (int y = 0; y < m_iNumYWells; y++)
					{
						// This is a plain copy of every color for every well; the data are not
						// changed.
						m_identity.m_data[color].m_data[x, y] = m_ratio.m_data[color].m_data[x, y];
					}
				}
			}
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}
		public eAnalysisERROR SNPRatioDataManualCorrection(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C1D2DDouble m_ratio = (C1D2DDouble)input[0];            //Ratio normalized data
			C1D2DDouble m_autocall = (C1D2DDouble)output[0];        //Pass through all dyes
			// The four FAM axis parameters are read by enum position, so pars must hold at least
			// that many entries even though the copy below does not use them.
			double FAMLowX = (double)pars[(int)ManualAxisTransform.FAMLowX];
			double FAMLowY = (double)pars[(int)ManualAxisTransform.FAMLowY];
			double FAMHighX = (double)pars[(int)ManualAxisTransform.FAMHighX];
			double FAMHighY = (double)pars[(int)ManualAxisTransform.FAMHighY];

			ArrayList wellDim = new ArrayList();
			wellDim.Add(m_iNumXWells);
			wellDim.Add(m_iNumYWells);
			for (int color = 0; color < m_iNumColors; color++)
			{
				if (m_autocall.m_data[color] == null)
				{
					m_autocall.m_data[color] = new C2DDouble(wellDim);
					((C2DDouble)m_autocall.m_data[color]).Init();
				}
			}
			for (int color = 0; color < m_iNumColors; color++)
			{
				for (int x = 0; x < m_iNumXWells; x++)
				{
					for (int y = 0; y < m_iNumYWells; y++)
					{
						m_autocall.m_data[color].m_data[x, y] = m_ratio.m_data[color].m_data[x, y];
					}
				}
			}
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}
		//
		//Our k-means clustering algorithm.
		//For each assay: the data points are prepared (NTCs removed and centered, bad chambers excluded),
		//clustered, and the results are post-processed into the cluster model.
		//
		public eAnalysisERROR kMeansClustering(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C1D2DDouble snpRatioData = (C1D2DDouble)input[0];                       //input ratio data
			C2DInt snpManualCalls = (C2DInt)input[1];                               //input manual calls
			C2DString sampleType = (C2DString)input[2];                             //input special chamber/NTC info
			C2DClusterModel snpClusterModel = (C2DClusterModel)output[0];           //output autocalls
			
			bool badChamberDataExists = false;
			C2DBool badChambers = null;
			// The bad-chamber map is optional and is used only when a fourth input is present.
			if (input.Count >= 4) {
				badChamberDataExists = true;
				badChambers = (C2DBool)input[3];
			}
			// This flag defines if the information from the assay classifier is used
			bool useDataBaseToGuideKmeans = false;
			// This default of 256 applies unless a third parameter is given.
			int minimumSizeForDownsamplingOfClusters = 256;
			if (pars.Count >= 2) {
				if ((int)pars[1] == (int)DATABASE_USE.ALWAYS_USE_DATABASE) {
					useDataBaseToGuideKmeans = true;
				} 
				if (pars.Count >= 3) {
					minimumSizeForDownsamplingOfClusters = (int)pars[2];
				}
			}

			AssayClassifiers assayDatabase = null;
			bool useAssayDatabase = false;
			GetAssayDatabaseAndUsage(ref useAssayDatabase, out assayDatabase);

			ForEachAssay((snp, assayChambersIterator) => {
				int numPointsTotal = assayChambersIterator.ChamberLocations.Count;
				//number of NTCs and dataPoints after NTCs have been removed 
				double[][] dataPoints = null;
				int numNTC = 0;
				double[][] NTCData = null;
				AssayClusterInfo snpInfoInDatabase = null;
				// convert the data to double arrays. Remove data from bad chambers. Subtract NTC, etc
				if (!ClusteringPreProcessing(snp, assayChambersIterator, numPointsTotal, snpRatioData, sampleType, snpManualCalls, snpClusterModel, badChamberDataExists, badChambers, ref snpInfoInDatabase, ref dataPoints, ref numNTC, ref NTCData, useAssayDatabase, assayDatabase)) {
					// Returning false skips clustering for this assay. ForEachAssay still advances
					// the index, so snp stays aligned with the iterator order.
					return false; // next assay
				}

				bool validCluster = true;
				ClusterInfo kmeansReturned = null;
				SamplingCluster finalDownsampledNTCs = null;
				ClusterInfo classifier = new ClusterInfo();

				// Polar coordinates are computed once here and passed to both clustering and
				// post-processing.
				double[][] dataPointsInPolarCoord = Clustering.ConvertToPolarCoordinates(dataPoints); // because kmeans will always sort by angles when initializing, it would be weird to not do the sorting now!

				ClusteringDataPoints(dataPoints, dataPointsInPolarCoord, classifier, minimumSizeForDownsamplingOfClusters, snpInfoInDatabase, useAssayDatabase, useDataBaseToGuideKmeans, assayDatabase, ref validCluster, out kmeansReturned, out finalDownsampledNTCs);

				ClusteringPostProcessing(assayChambersIterator, snp, numPointsTotal, numNTC, dataPointsInPolarCoord, sampleType, snpManualCalls, snpClusterModel, badChamberDataExists, badChambers, snpInfoInDatabase, classifier, ref validCluster, kmeansReturned, finalDownsampledNTCs, NTCData);

				return true;
			});
			return eAnalysisERROR.ANALYSIS_SUCCESS;
		}

		private void GetAssayDatabaseAndUsage(ref bool useAssayDatabase, out AssayClassifiers assayDatabase) {
			assayDatabase = null;
			GenoTypeAppData gtAppData = m_chipRun.ApplicationData as GenoTypeAppData;
			if (gtAppData != null) {
				assayDatabase = gtAppData.ChipRunAssayClassifiers;
				useAssayDatabase = (assayDatabase != null && assayDatabase.UseDatabase);
			}
		}

		private void ForEachAssay(AssayDelegate assayDelegate) {
			ChipAssaysIterator cai = ChipAssaysIterator;
			ChipIteratorOrdering ordering = cai.Ordering;
			// Assay ordering is forced so that each item is one assay's chambers. The caller's
			// ordering is restored afterwards, but not if the delegate throws.
			cai.Ordering = ChipIteratorOrdering.ChamberOrder;
			int snp = 0;
			foreach (AssayChambersIterator assayChambersIterator in cai) {
				if (!assayDelegate(snp, assayChambersIterator)) {
					snp++;
					continue;
				}
				snp++;
			}
			cai.Ordering = ordering; // restore
		}

		//
		// This method derives data points for clustering: it computes the NTC mean, collects the NTCs
		// centered on that mean, excludes the chambers that are marked as bad or excluded in the manual calls,
		// and subtracts the NTC mean from the remaining points.
		// If no points are left, the assay is set empty and false is returned.
		//
		private bool ClusteringPreProcessing(int snp, AssayChambersIterator assayChambersIterator, int numPointsTotal, 
		                                       C1D2DDouble snpRatioData, C2DString sampleType, C2DInt snpManualCalls,
		                                       C2DClusterModel snpClusterModel, bool badChamberDataExists, C2DBool badChambers,
		                                       ref AssayClusterInfo snpInfoInDatabase, ref double[][] dataPoints, ref int numNTC, ref double[][] NTCData,
		                                       bool useAssayDatabase, AssayClassifiers assayDatabase) 
		{
			// 1. calculate mean of all NTCs: where does the cluster for NTCs lie? NTC mean gets subracted from all points in defining dataPoints for clustering.
			double meanNTC_X = 0.0;                              //Initialize distribution center for no template control
			double meanNTC_Y = 0.0;                              //Initialize distribution center for no template control
			int numPointsMinusNTC = 0;                           //number of points left for clustering
			CalculateMeanOfNTCs(assayChambersIterator, numPointsTotal, snpRatioData, sampleType, snpManualCalls, badChamberDataExists, badChambers, ref numNTC, ref numPointsMinusNTC, ref meanNTC_X, ref meanNTC_Y);

			// 2. The object NTCDataset is ready to go. NTC should not contribute to the clustering results because they belong to a separate category of their own.
			NTCData = CollecteNTCsCenteredOnMean(assayChambersIterator, snpRatioData, sampleType, snpManualCalls, badChamberDataExists, badChambers, numNTC, meanNTC_X, meanNTC_Y);
		
			// 3. Remove excluded points and bad chambers.
			ExcludeInvalidPoints(assayChambersIterator, snpRatioData, sampleType, snpManualCalls, badChamberDataExists, badChambers, ref numPointsMinusNTC);
			// When every non-NTC chamber is excluded or bad, the assay is filled with NTC or
			// excluded labels and is not clustered.
			if (numPointsMinusNTC < 1) {
				SetEmptyAssay(snp, assayChambersIterator, numPointsTotal, sampleType, snpClusterModel);
				//all chambers were bad or marked as ignore, donot cluster
				return false;
			}

			// 4. dataPoints are NTC mean corrected vectors
			dataPoints = NTCSubtraction(assayChambersIterator, snpRatioData, sampleType, snpManualCalls, badChamberDataExists, badChambers, numPointsMinusNTC, meanNTC_X, meanNTC_Y);

            // 5. An assay classifier [maintained as an assay, in a db] tells us what the allele separation for homozygote - heterozygote should look like in cartesian coordinates
			snpInfoInDatabase = OptionallyUseDatabaseNTC(assayChambersIterator, snpRatioData, sampleType, snpManualCalls, badChamberDataExists, badChambers, dataPoints, snp, numNTC, useAssayDatabase, assayDatabase);

			return true;
		}

		private void CalculateMeanOfNTCs(AssayChambersIterator assayChambersIterator, int numPointsTotal, C1D2DDouble snpRatioData, C2DString sampleType, C2DInt snpManualCalls, bool badChamberDataExists, C2DBool badChambers, ref int numNTC, ref int numPointsMinusNTC, ref double meanNTC_X, ref double meanNTC_Y) {
			// Starts from the total count, and each usable NTC is subtracted. For example, 96
			// chambers with 8 usable NTCs leave 88 and give numNTC = 8.
			numPointsMinusNTC = numPointsTotal;
			int x, y;
			//Loop through all points to avoid including NTCs in the clustering
			//Modify this loop if you don't want to exlude NTCs under certain conditions
            foreach (Point point in assayChambersIterator) { 
				x = point.X;
				y = point.Y;
				//Locate NTCs
				if ((sampleType.m_data[x, y] == ((eDNASampleType)eDNASampleType.NTC).ToString()) && (snpManualCalls.m_data[x, y] != (int)VELNORIAMANUALCALL.EXCLUDED)) {
					// NTCs in bad chambers are left out of both the count and the mean.
					if (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[x, y])) {
						numPointsMinusNTC--;
						meanNTC_X += snpRatioData.m_data[(int)DYE_INDICES.FAM1_INDEX].m_data[x, y];
						meanNTC_Y += snpRatioData.m_data[(int)DYE_INDICES.FAM2_INDEX].m_data[x, y];
					}
				}
			} //x and y hold last point
			numNTC = numPointsTotal - numPointsMinusNTC;
			//Determine NTC distribution center
			if (numNTC > 0) {
				// Dividing only when numNTC > 0 avoids division by zero; with no NTCs the mean
				// stays 0,0, so points are not shifted.
				meanNTC_X /= numNTC;
				meanNTC_Y /= numNTC;
			}
		}

		private double[][] CollecteNTCsCenteredOnMean(AssayChambersIterator assayChambersIterator, C1D2DDouble snpRatioData, C2DString sampleType, C2DInt snpManualCalls, bool badChamberDataExists, C2DBool badChambers, int numNTC, double meanNTC_X, double meanNTC_Y) {
			// Collect the NTCData for output, if requested
			double[][] NTCData = null;
			if (numNTC > 0) {
				// The array length is numNTC, so the filter below must match the one used in
				// CalculateMeanOfNTCs exactly, or index will run past the end or leave null rows.
				NTCData = new double[numNTC][];
				int index = 0;
				int x, y;
				foreach (Point point in assayChambersIterator) {
					x = point.X;
					y = point.Y;
					if (sampleType.m_data[x, y] == ((eDNASampleType)eDNASampleType.NTC).ToString()) {
						if ((snpManualCalls.m_data[x, y] != (int)VELNORIAMANUALCALL.EXCLUDED) && (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[x, y]))) {
							NTCData[index] = new double[2]; // the two dye values of this NTC	
							NTCData[index][0] = snpRatioData.m_data[(int)DYE_INDICES.FAM1_INDEX].m_data[x, y] - meanNTC_X;
							NTCData[index][1] = snpRatioData.m_data[(int)DYE_INDICES.FAM2_INDEX].m_data[x, y] - meanNTC_Y;
							index++;
						}
					}
				}
			}
			return NTCData;
		}

		private void ExcludeInvalidPoints(AssayChambersIterator assayChambersIterator, C1D2DDouble snpRatioData, C2DString sampleType, C2DInt snpManualCalls, bool badChamberDataExists, C2DBool badChambers, ref int numPointsMinusNTC) {
			int x, y;
			foreach (Point point in assayChambersIterator) {
				x = point.X;
				y = point.Y;
				// NTCs excluded or bad here were never counted as NTCs, so each chamber is
				// subtracted only once across the two passes.
				if ((snpManualCalls.m_data[x, y] == (int)VELNORIAMANUALCALL.EXCLUDED) //voided during manual call, so exclude it. 
				    || (badChamberDataExists && badChambers.m_data[x, y])) { //chamber designated as bad chamber, so exclude it. 
					numPointsMinusNTC--;
				}
			} 
		}

		private void SetEmptyAssay(int snp, AssayChambersIterator assayChambersIterator, int numPointsTotal, C2DString sampleType, C2DClusterModel snpClusterModel) {
			//set empty assay with all points labeled as NTC or excluded
			snpClusterModel.m_data[snp] = new ClustersInSingleSNP();
			// The labels are sized to every chamber in the iterator and filled in the same order,
			// so index matches chamber order in the other results.
			snpClusterModel.m_data[snp].m_pointLabels = new int[numPointsTotal];
			snpClusterModel.m_data[snp].m_autoCallConfidence = new double[numPointsTotal];
			int index = 0;
			int x, y;
			foreach (Point point in assayChambersIterator) {
				x = point.X;
				y = point.Y;
				if (sampleType.m_data[x, y] == ((eDNASampleType)eDNASampleType.NTC).ToString()) {
					snpClusterModel.m_data[snp].m_pointLabels[index] = (int)VELNORIACALL.NTC_CALL;
					// NTCs get full confidence (100) and every other chamber gets 0 with an
					// excluded call.
					snpClusterModel.m_data[snp].m_autoCallConfidence[index] = 100;
				} else {
					snpClusterModel.m_data[snp].m_pointLabels[index] = (int)VELNORIACALL.EXCLUDED_CALL;
					snpClusterModel.m_data[snp].m_autoCallConfidence[index] = 0;
				}
				index++;
			}
			snpClusterModel.m_data[snp].m_clusteringConfidence = 0;
			snpClusterModel.m_data[snp].m_numAutoClusters = 0;
		}
	}
}
