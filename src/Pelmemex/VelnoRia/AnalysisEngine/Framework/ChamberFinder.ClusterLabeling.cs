using System;

using System.Security.Cryptography;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;
using static Pelmemex.VelnoRia.Common.Utilities;
using Pelmemex.VelnoRia.AnalysisEngine.GridRegistration;

 
namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
public partial class ChamberFinder 
{
// //////////////////////////////////////////////////////////////////////////////////////////
// Method: LabelClustersBasedOnEntireChipRun
// //////////////////////////////////////////////////////////////////////////////////////////
/**
<summary>
When enough chambers have imaginary numbers indicating they are true DNA present,
this function uses the Clustering stuff to auto call chambers.

The clustering might be done once using chambers from the entire set of chambers in the chip,
then each assay uses the cluster centers to auto call its own chips. Alternatively,
it might be done assay by assay, but this requires more data in a single assay than appears to
be the case with our data: i.e., some assays don't have enough clusters of both types
in themselves for clustering.

At present, the algorithm works for the case of SNPs labeled 2.0, 5.0, 0.0, and NonReacting, with clusters
representing 2.0-2.0, 5.0-5.0, and X (i.e., one allele dropped out). Clustering is done on the ratio data
if it exists.

NEW APPROACH 12/8/2010:

This routine does clustering on the chips in their entirety to find a center for three
cluster locations: 5.0, 2.0, and 1.0 (washed out values). It then finds the centers of clusters
in each assay, and it matches them up to the allelic clusters. Whew.

INPUT
snpInputClusterModel: cluster centers and number of clusters for each SNP literally in the center fo the three
some chambers are still labeled -1; we cannot use these chambers for clustering since their expected
performance is inherently unknown.

snpRatioData: ratio input
i.e., if normalization is ON, this is normalized ratio.

OUTPUT
snpOutputClusterModel: Has autocall (called quad_labels)
NOTE THAT DELETED CLUSTERS HAVE A -1. Systematically, all then are to be called NonReacting.

</summary>
*/
    private eAnalysisERROR LabelClustersBasedOnEntireChipRun(
        C2DClusterModel snpInputClusterModel,
        ref C2DClusterModel snpOutputClusterModel,
        ref C1DInt snpClusterNumber,
        ref C1DDouble snpClusterConfidence,
            ref int dataPointCount)
    {
        // Compute the total count of clusters for all assays that have at least 2 clusters and whose
        // confidences are above 70%.

        // Loop over all assays
        ChipAssaysIterator chipIterator = this.ChipAssaysIterator;
        // The count loop below and the copy loop further down must apply the same filter (at least
        // 2 clusters and confidence above 70). Otherwise dataPoints ends up with null slots or is
        // indexed past its end.
        int numAssays =  chipIterator.NumberOfAssays;
        int numChambers =  chipIterator.NumberOfSamplesPerAssay;

        int assay = 0;
        int numClusters;

        for (assay = 0; assay < numAssays; assay++)
        {
            numClusters = snpInputClusterModel.m_data[assay].m_numAutoClusters;
            if ((numClusters >= 2) && (snpInputClusterModel.m_data[assay].m_clusteringConfidence > 70.0) )
            {
                // This adds to the dataPointCount value passed in rather than starting from zero,
                // so the caller's starting value becomes part of the total.
                dataPointCount += numClusters;
            }
        }

        // dataPoints stays null when no assay qualifies. The clustering step is then skipped and
        // the fixed thresholds are used instead.
        double[][] dataPoints = null;
        if (dataPointCount > 0)
        {
            dataPoints = new double[dataPointCount][];
        }

        // Make dataPoints from the assays that have at least 2 clusters and confidence above 70
        int counter = 0;
        for (assay = 0; assay < numAssays; assay++)
        {
            // Every assay gets a fresh output entry, even one with zero clusters, so later loops
            // can index any assay without a null check.
            snpOutputClusterModel.m_data[assay] = new ClustersInSingleSNP();

            numClusters = snpInputClusterModel.m_data[assay].m_numAutoClusters;
            snpOutputClusterModel.m_data[assay].m_numAutoClusters = numClusters;
            snpOutputClusterModel.m_data[assay].m_clusteringConfidence = snpInputClusterModel.m_data[assay].m_clusteringConfidence;
            snpOutputClusterModel.m_data[assay].m_pointLabels = new int[numChambers];
            // Labels and confidences are copied, so remapping labels below leaves the input
            // model's arrays untouched.
            Array.Copy(snpInputClusterModel.m_data[assay].m_pointLabels, snpOutputClusterModel.m_data[assay].m_pointLabels, numChambers);
            snpOutputClusterModel.m_data[assay].m_autoCallConfidence = new double[numChambers];
            Array.Copy(snpInputClusterModel.m_data[assay].m_autoCallConfidence, snpOutputClusterModel.m_data[assay].m_autoCallConfidence, numChambers);

            if (numClusters != 0)
            {
                snpOutputClusterModel.m_data[assay].m_clusterCenter = new double[numClusters][];

                int cluster;
                for (cluster = 0; cluster < numClusters; cluster++)
                {
                    snpOutputClusterModel.m_data[assay].m_clusterCenter[cluster] = new double[2];
                    snpOutputClusterModel.m_data[assay].m_clusterCenter[cluster][0] = snpInputClusterModel.m_data[assay].m_clusterCenter[cluster][0];
                    snpOutputClusterModel.m_data[assay].m_clusterCenter[cluster][1] = snpInputClusterModel.m_data[assay].m_clusterCenter[cluster][1];

                    // This must mirror the filter used when computing dataPointCount so that
                    // counter ends exactly at dataPointCount.
                    if ((dataPoints != null) && (numClusters >= 2) && (snpInputClusterModel.m_data[assay].m_clusteringConfidence > 70.0))
                    {
                        dataPoints[counter] = new double[2];
                        dataPoints[counter][0] = snpOutputClusterModel.m_data[assay].m_clusterCenter[cluster][0];
                        dataPoints[counter][1] = snpOutputClusterModel.m_data[assay].m_clusterCenter[cluster][1];
                        counter++;
                    }
                } // End for cluster over all clusters in current assay
            } // End non-zero cluster condition
        }  // End for assay over all assays

        // Perform clustering on the total set of assay. This needs to be done on a robust set of chambers
        // with at least two clusters and a high confidence and also have enough data points
        double[] autoMagicalThresholds;  // The centers are in polar coordinate radial distance.
        // This threshold is the half way between 5.0 and 2.0 in polar coordinates

        if (dataPointCount > 0)
        {
            // Each qualifying assay contributes its cluster centers as single points. The
            // chip-wide k-means with 3 clusters therefore runs on centers, not on chambers.
            int numberOfIterationsForTotal = 20;
            ClusterInfo clusterInfo = new ClusterInfo();
            kMeansClusteringAlgo kmeansAlgo = new kMeansClusteringAlgo();

            kmeansAlgo.NumberOfIterations = numberOfIterationsForTotal;
            clusterInfo.dataPoints = dataPoints;
            clusterInfo.numSpecifiedClusters = 3;
            kmeansAlgo.Cluster = clusterInfo;

            kmeansAlgo.RunSeveralTimes(50);

            // The thresholds come from the three chip-wide centers and are shared by every assay
            // below.
            autoMagicalThresholds = Clustering.AllelicAngleBasedThresholds(clusterInfo);
        }
        else
        {
            // These are the fallback thresholds used when no assay has at least 2 clusters with
            // confidence above 70.
            autoMagicalThresholds = new double[3];
            autoMagicalThresholds[0] = 10.0;
            autoMagicalThresholds[1] = 45.0;
            autoMagicalThresholds[2] = 80.0;
        }

        for (assay = 0; assay < numAssays; assay++)
        {
            numClusters = snpInputClusterModel.m_data[assay].m_numAutoClusters;
            if (numClusters != 0)
            {
                snpClusterConfidence.m_data[assay] = snpInputClusterModel.m_data[assay].m_clusteringConfidence;
                snpOutputClusterModel.m_data[assay].m_clusterAlleleIdentification = new int[numClusters];
                // The heuristic may change the cluster count through this ref copy. The original
                // numClusters is kept for sizing and filling the identification array.
                int numClustersOne = numClusters;

                Clustering.QuadrantCallTypes[] qCallType = Clustering.AllelicAngleBasedHeuristic(
                    snpOutputClusterModel.m_data[assay].m_clusterCenter, ref numClustersOne, autoMagicalThresholds);

                // The adjusted count replaces the copied one. The relabel loop below reads this
                // adjusted value, not the input count.
                snpOutputClusterModel.m_data[assay].m_numAutoClusters = numClustersOne;
                snpClusterNumber.m_data[assay] = numClustersOne;
                int cluster;
                for (cluster = 0; cluster < numClusters; cluster++)
                {
                    snpOutputClusterModel.m_data[assay].m_clusterAlleleIdentification[cluster] = (int) qCallType[cluster];
                } // End for cluster
            } // End if non-zero clusters
        } // End for assay over all assays

        for (assay = 0; assay < numAssays; assay++)
        {
            // An assay whose adjusted count is zero keeps its raw labels.
            numClusters = snpOutputClusterModel.m_data[assay].m_numAutoClusters;
            if (numClusters != 0)
            {
                int chamber;
                for (chamber = 0; chamber < numChambers; chamber++)
                {
                    // Before this loop, labels 0, 1 and 2 are indices into the assay's cluster
                    // list. After it, they hold allele identifications. Running the loop a second
                    // time would remap already-mapped values.
                    if (snpOutputClusterModel.m_data[assay].m_pointLabels[chamber] == 0)
                    {
                        // Labels 0, 1 and 2 are cluster indices here, so each reads the
                        // identification stored at the same position.
                        snpOutputClusterModel.m_data[assay].m_pointLabels[chamber] = snpOutputClusterModel.m_data[assay].m_clusterAlleleIdentification[0];
                    }
                    else if (snpOutputClusterModel.m_data[assay].m_pointLabels[chamber] == 1)
                    {
                        snpOutputClusterModel.m_data[assay].m_pointLabels[chamber] = snpOutputClusterModel.m_data[assay].m_clusterAlleleIdentification[1];
                    }
                    else if (snpOutputClusterModel.m_data[assay].m_pointLabels[chamber] == 2)
                    {
                        snpOutputClusterModel.m_data[assay].m_pointLabels[chamber] = snpOutputClusterModel.m_data[assay].m_clusterAlleleIdentification[2];
                    }
                    // else it is NR or MarkedBad, so leave it NR.
                }
            }
        }

        return eAnalysisERROR.ANALYSIS_SUCCESS;
    } // End LabelClustersBasedOnEntireChipRun

    private eAnalysisERROR ComputeGlobalCovariancesAndMeans(
        C2DClusterModel snpOutputClusterModel, C1D2DDouble snpRatioData,
    ref double[,] covXX, ref double[,] covXY, ref double[,] covYY, ref double[] meanXX, ref double[] meanXY, ref double[] meanYY,
    ref int totalNumXX, ref int totalNumXY, ref int totalNumYY)
    {
        ChipAssaysIterator chipIterator = this.ChipAssaysIterator;
        int numAssays = chipIterator.NumberOfAssays;
        int numChambers = chipIterator.NumberOfSamplesPerAssay;

        int numXX = 0;
        int numXY = 0;
        int numYY = 0;

        // Only the means are reset here. covXX, covXY and covYY keep whatever the caller passed in
        // and are pooled into below.
        meanXX[0] = 0; meanXX[1] = 0;
        meanXY[0] = 0; meanXY[1] = 0;
        meanYY[0] = 0; meanYY[1] = 0;


        // Get the covariances and means for the entire chip
        ChipIteratorOrdering chipOrderingSave = chipIterator.Ordering;
        // Ordering is switched off only for this loop and put back after it. Chamber order only
        // has to match the label order, not the chip layout.
        chipIterator.Ordering = ChipIteratorOrdering.ChamberOrder;  // don't need location; use faster approach

        int assayIndex = 0;
        foreach (AssayChambersIterator assayChambersIterator in chipIterator)
        {
            // Assays with no clusters are skipped. assayIndex must still advance so that it stays
            // aligned with the iterator.
            int numClusters = snpOutputClusterModel.m_data[assayIndex].m_numAutoClusters;
            if (numClusters == 0)
            { 
                assayIndex++;
                continue;
            }

            // Loop over all chambers in the current assay
            int numAssayXX = 0, numAssayXY = 0, numAssayYY = 0;

            int chamberIndex = 0;
            foreach (Point chamberLocation in assayChambersIterator)
            {
                // First pass: count each call type so the ratio arrays can be sized exactly. The
                // second pass must classify chambers the same way, or the arrays overflow.
                int snpCenter = snpOutputClusterModel.m_data[assayIndex].m_pointLabels[chamberIndex];
                if (snpCenter == (int) ANALYSIS_CONSTANTS.DNA2_0)
                {
                    numXX++; numAssayXX++;
                }
                    
                else if (snpCenter == (int) ANALYSIS_CONSTANTS.DNA1_5)
                {
                    numXY++; numAssayXY++;
                }
                else if (snpCenter == (int) ANALYSIS_CONSTANTS.DNA1_0)
                {
                    numYY++; numAssayYY++;
                }
                chamberIndex++;
            }

            // An array stays null when its call type is absent from this assay. That null is
            // passed on to CovarianceMatrix2x2 as is.
            double[][] ratiosXX = null;
            if (numAssayXX > 0 ) ratiosXX = new double[numAssayXX][];
            double[][] ratiosXY = null;
            if (numAssayXY > 0 ) ratiosXY = new double[numAssayXY][];
            double[][] ratiosYY = null;
            if (numAssayYY > 0) ratiosYY = new double[numAssayYY][];

            numAssayXX = 0; numAssayXY = 0; numAssayYY = 0;

            chamberIndex = 0;
            foreach (Point chamberLocation in assayChambersIterator)
            {
                // Extract the ratio values
                int x = chamberLocation.X;
                int y = chamberLocation.Y;
                int index = snpOutputClusterModel.m_data[assayIndex].m_pointLabels[chamberIndex];
                if (index == (int) ANALYSIS_CONSTANTS.DNA2_0)
                {
                    ratiosXX[numAssayXX] = new double[2];
                    ratiosXX[numAssayXX][0] = snpRatioData.m_data[1].m_data[x, y];
                    ratiosXX[numAssayXX][1] = snpRatioData.m_data[2].m_data[x, y];
                    // Sums run across all assays and are divided once at the end, so the means
                    // weight every chamber equally rather than every assay.
                    meanXX[0] += ratiosXX[numAssayXX][0]; meanXX[1] += ratiosXX[numAssayXX][1];
                    numAssayXX++;
                }
                else if (index == (int) ANALYSIS_CONSTANTS.DNA1_5)
                {
                    ratiosXY[numAssayXY] = new double[2];
                    ratiosXY[numAssayXY][0] = snpRatioData.m_data[1].m_data[x, y];
                    ratiosXY[numAssayXY][1] = snpRatioData.m_data[2].m_data[x, y];
                    meanXY[0] += ratiosXY[numAssayXY][0]; meanXY[1] += ratiosXY[numAssayXY][1];
                    numAssayXY++;
                }
                else if (index == (int) ANALYSIS_CONSTANTS.DNA1_0)
                {
                    ratiosYY[numAssayYY] = new double[2];
                    ratiosYY[numAssayYY][0] = snpRatioData.m_data[1].m_data[x, y];
                    ratiosYY[numAssayYY][1] = snpRatioData.m_data[2].m_data[x, y];
                    meanYY[0] += ratiosYY[numAssayYY][0]; meanYY[1] += ratiosYY[numAssayYY][1];
                    numAssayYY++;
                }
                chamberIndex++;
            }

            // These covariances are for this assay alone. They are merged into the running
            // chip-wide matrices next.
            double[,] covAssayXX = Clustering.CovarianceMatrix2x2(ratiosXX);
            double[,] covAssayXY = Clustering.CovarianceMatrix2x2(ratiosXY);
            double[,] covAssayYY = Clustering.CovarianceMatrix2x2(ratiosYY);

            // numXX already includes this assay, so the earlier total is numXX - numAssayXX. For
            // example, 40 earlier chambers plus 10 here gives numXX = 50, pooled as (40, 10).
            covXX = Clustering.PoolCovarianceMatrices(covXX, covAssayXX, numXX - numAssayXX, numAssayXX, 1.0, 1.0);
            covXY = Clustering.PoolCovarianceMatrices(covXY, covAssayXY, numXY - numAssayXY, numAssayXY, 1.0, 1.0);
            covYY = Clustering.PoolCovarianceMatrices(covYY, covAssayYY, numYY - numAssayYY, numAssayYY, 1.0, 1.0);

            assayIndex++;
        } // End foreach assay

        // Restore chip ordering
        chipIterator.Ordering = chipOrderingSave;

        // A call type seen in no chamber keeps a mean of (0, 0) instead of dividing by zero.
        if (numXX > 0) { meanXX[0] = meanXX[0] / numXX; meanXX[1] = meanXX[1] / numXX; }
        if (numXY > 0) { meanXY[0] = meanXY[0] / numXY; meanXY[1] = meanXY[1] / numXY;}
        if (numYY > 0) { meanYY[0] = meanYY[0] / numYY; meanYY[1] = meanYY[1] / numYY;}

        totalNumXX = numXX;
        totalNumXY = numXY;
        totalNumYY = numYY;

        return eAnalysisERROR.ANALYSIS_SUCCESS;
    } // End ComputeGlobalCovariancesAndMeans



    /// <summary>
    /// This is the single-assay version of the global routine. snp selects the model entry and must
    /// match the assay walked by assayChambersIterator.
    /// </summary>
    private eAnalysisERROR ComputeLocalCovariancesAndMeans(C2DClusterModel snpOutputClusterModel, C1D2DDouble snpRatioData,
    int snp, AssayChambersIterator assayChambersIterator, 
    ref double[,] snpCovXX, ref double[,] snpCovXY, ref double[,] snpCovYY,
    ref double[] lmeanXX, ref double[] lmeanXY, ref double[] lmeanYY,
    ref int numXX, ref int numXY, ref int numYY)
    {
        // The counts and means are reset here because they double as outputs. The counts are
        // reused as fill indices in the second pass.
        numXX = 0; numXY = 0; numYY = 0;

        lmeanXX[0] = 0; lmeanXX[1] = 0;
        lmeanXY[0] = 0; lmeanXY[1] = 0;
        lmeanYY[0] = 0; lmeanYY[1] = 0;

        // Get the covariances and means for the current assay

        int chamberIndex = 0;
        // First pass sizes the arrays. The second pass must see the chambers in the same order so
        // that chamberIndex lines up with m_pointLabels.
        foreach (Point chamberLocation in assayChambersIterator)
        {
            int snpCenter = snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex];
            if (snpCenter == (int) ANALYSIS_CONSTANTS.DNA2_0) numXX++;
            else if (snpCenter == (int) ANALYSIS_CONSTANTS.DNA1_5) numXY++;
            else if (snpCenter == (int) ANALYSIS_CONSTANTS.DNA1_0) numYY++;
            chamberIndex++;
        } // End foreach chamber in current assay

        double[][] ratiosXX = null;
        if (numXX > 0) ratiosXX = new double[numXX][];
        double[][] ratiosXY = null;
        if (numXY > 0) ratiosXY = new double[numXY][];
        double[][] ratiosYY = null;
        if (numYY > 0) ratiosYY = new double[numYY][];


        numXX = 0; numXY = 0; numYY = 0;
        chamberIndex = 0;
        foreach (Point chamberLocation in assayChambersIterator)
        {
            // Extract the ratio values
            int x = chamberLocation.X;
            int y = chamberLocation.Y;
            int snpCenter = snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex];
            if (snpCenter == (int) ANALYSIS_CONSTANTS.DNA2_0)
            {
                ratiosXX[numXX] = new double[2];
                ratiosXX[numXX][0] = snpRatioData.m_data[1].m_data[x, y];
                ratiosXX[numXX][1] = snpRatioData.m_data[2].m_data[x, y];
                lmeanXX[0] += ratiosXX[numXX][0]; lmeanXX[1] += ratiosXX[numXX][1];
                numXX++;
            }
            else if (snpCenter == (int) ANALYSIS_CONSTANTS.DNA1_5)
            {
                ratiosXY[numXY] = new double[2];
                ratiosXY[numXY][0] = snpRatioData.m_data[1].m_data[x, y];
                ratiosXY[numXY][1] = snpRatioData.m_data[2].m_data[x, y];
                lmeanXY[0] += ratiosXY[numXY][0]; lmeanXY[1] += ratiosXY[numXY][1];
                numXY++;
            }
            else if (snpCenter == (int) ANALYSIS_CONSTANTS.DNA1_0)
            {
                ratiosYY[numYY] = new double[2];
                ratiosYY[numYY][0] = snpRatioData.m_data[1].m_data[x, y];
                ratiosYY[numYY][1] = snpRatioData.m_data[2].m_data[x, y];
                lmeanYY[0] += ratiosYY[numYY][0]; lmeanYY[1] += ratiosYY[numYY][1];
                numYY++;
            }
            chamberIndex++;
        }

        // A call type absent from the assay keeps a mean of (0, 0). Its covariance is computed
        // from a null array.
        if (numXX > 0) { lmeanXX[0] = lmeanXX[0] / numXX; lmeanXX[1] = lmeanXX[1] / numXX; }
        if (numXY > 0) { lmeanXY[0] = lmeanXY[0] / numXY; lmeanXY[1] = lmeanXY[1] / numXY; }
        if (numYY > 0) { lmeanYY[0] = lmeanYY[0] / numYY; lmeanYY[1] = lmeanYY[1] / numYY; }

        // The covariances are computed from the collected ratios. The means above are derived
        // separately and are not passed in.
        snpCovXX = Clustering.CovarianceMatrix2x2(ratiosXX);
        snpCovXY = Clustering.CovarianceMatrix2x2(ratiosXY);
        snpCovYY = Clustering.CovarianceMatrix2x2(ratiosYY);

        return eAnalysisERROR.ANALYSIS_SUCCESS;

    } // End ComputeLocalCovariancesAndMeans



    /// <summary>
    /// This fills in centers whose first component equals NO_CLUSTER_FOUND. The ref arrays are
    /// replaced with new arrays, not edited in place. For any numClusters other than 1 or 2,
    /// nothing changes.
    /// </summary>
    private eAnalysisERROR MissingClusterPositionHeuristics(int numClusters,
        ref double[] foundCenterXX, ref double[] foundCenterXY, ref double[] foundCenterYY,
        double[] meanXX, double[] meanXY, double[] meanYY)
    {
            // meanXY, meanXX and meanYY are the average of the points assigned to the corresponding cluster.
            bool missingXX = foundCenterXX[0] == (int)ANALYSIS_CONSTANTS.NO_CLUSTER_FOUND;
            bool missingXY = foundCenterXY[0] == (int)ANALYSIS_CONSTANTS.NO_CLUSTER_FOUND;
            bool missingYY = foundCenterYY[0] == (int)ANALYSIS_CONSTANTS.NO_CLUSTER_FOUND;

            // With two clusters found, only the first missing type in the order XX, YY, XY is
            // filled.
            if (numClusters == 2)
            {
                // Put the missing one is a pseudo-reasonable spot. Examples are presented to follow
                // the 5.0 example: the missing 2.0 is put at the average radius and average theta of the
                // other two
                if (missingXX)
                {
                    double[] foundCenterXYPolar = Clustering.ConvertToPolarCoordinates(foundCenterXY);
                    double[] foundCenterYYPolar = Clustering.ConvertToPolarCoordinates(foundCenterYY);
                    double[] guessXX = new double[2];
                    // This reflects YY through XY in polar component 0. For example, XY = 1.0 and
                    // YY = 1.6 gives XX = 1.0 - 0.6 = 0.4. Component 1 is copied from YY.
                    guessXX[0] = foundCenterXYPolar[0] - (foundCenterYYPolar[0] - foundCenterXYPolar[0]);
                    guessXX[1] = foundCenterYYPolar[1];
                    foundCenterXX = Clustering.ConvertToCartesianCoordinates(guessXX);
                }
                else if (missingYY)
                {
                    double[] foundCenterXYPolar = Clustering.ConvertToPolarCoordinates(foundCenterXY);
                    double[] foundCenterXXPolar = Clustering.ConvertToPolarCoordinates(foundCenterXX);
                    double[] guessYY = new double[2];
                    // This is the mirror of the XX case. For example, XX = 0.4 and XY = 1.0 gives
                    // YY = 1.6. Component 1 is copied from XX.
                    guessYY[0] = foundCenterXYPolar[0] + (foundCenterXYPolar[0] - foundCenterXXPolar[0]);
                    guessYY[1] = foundCenterXXPolar[1];
                    foundCenterYY = Clustering.ConvertToCartesianCoordinates(guessYY);
                }
                else if (missingXY)
                {
                    double[] foundCenterYYPolar = Clustering.ConvertToPolarCoordinates(foundCenterYY);
                    double[] foundCenterXXPolar = Clustering.ConvertToPolarCoordinates(foundCenterXX);
                    double[] guessXY = new double[2];
                    // Component 0 is the midpoint of XX and YY. Component 1 is their midpoint
                    // scaled by 1.4.
                    guessXY[0] = (foundCenterXXPolar[0] + foundCenterYYPolar[0]) * 0.5;
                    guessXY[1] = (foundCenterXXPolar[1] + foundCenterYYPolar[1]) * 0.5 * 1.4;
                    foundCenterXY = Clustering.ConvertToCartesianCoordinates(guessXY);
                }
            }
            else if (numClusters == 1)
            {
                // With one cluster found, the other two are placed using the chip-wide means
                // passed in.
                if (!missingXX)
                {
                    double[] meanXYPolar = Clustering.ConvertToPolarCoordinates(meanXY);
                    double[] meanYYPolar = Clustering.ConvertToPolarCoordinates(meanYY);
                    double[] foundCenterXXPolar = Clustering.ConvertToPolarCoordinates(foundCenterXX);

                    double[] guessXY = new double[2];
                    guessXY[0] = meanXYPolar[0];
                    // This scales the found center's component 1 by 1.4, the same factor as the
                    // two-cluster XY case.
                    guessXY[1] = foundCenterXXPolar[1] * 1.4;

                    double[] guessYY = new double[2];
                    // For example, meanXY = 1.0 and XX = 0.4 gives YY = 1.6.
                    guessYY[0] = meanXYPolar[0] + (meanXYPolar[0] - foundCenterXXPolar[0]);
                    guessYY[1] = foundCenterXXPolar[1];

                    foundCenterXY = Clustering.ConvertToCartesianCoordinates(guessXY);
                    foundCenterYY = Clustering.ConvertToCartesianCoordinates(guessYY);
                }
                else if (!missingYY)
                {
                    double[] meanXYPolar = Clustering.ConvertToPolarCoordinates(meanXY);
                    double[] meanYYPolar = Clustering.ConvertToPolarCoordinates(meanYY);
                    double[] foundCenterYYPolar = Clustering.ConvertToPolarCoordinates(foundCenterYY);

                    double[] guessXY = new double[2];
                    guessXY[0] = meanXYPolar[0];
                    guessXY[1] = foundCenterYYPolar[1] * 1.4;

                    double[] guessXX = new double[2];
                    // guessXY[0] equals meanXYPolar[0], so this reduces to 2 * meanXY - meanYY in
                    // component 0. For example, 1.0 and 1.6 give 0.4.
                    guessXX[0] = meanXYPolar[0] - (meanYYPolar[0] - guessXY[0]);
                    guessXX[1] = foundCenterYYPolar[1];

                    foundCenterXY = Clustering.ConvertToCartesianCoordinates(guessXY);
                    foundCenterXX = Clustering.ConvertToCartesianCoordinates(guessXX);
                }
                else if (!missingXY)
                {
                    double[] meanXXPolar = Clustering.ConvertToPolarCoordinates(meanXX);
                    double[] meanYYPolar = Clustering.ConvertToPolarCoordinates(meanYY);
                    double[] foundCenterXYPolar = Clustering.ConvertToPolarCoordinates(foundCenterXY);

                    double[] guessXX = new double[2];
                    // This reduces to meanXXPolar[0]. Component 0 of XX is the chip mean, and only
                    // component 1 comes from the found XY center.
                    guessXX[0] = foundCenterXYPolar[0] - (foundCenterXYPolar[0] - meanXXPolar[0]);
                    guessXX[1] = foundCenterXYPolar[1] * 0.707;

                    double[] guessYY = new double[2];
                    // This likewise reduces to meanYYPolar[0].
                    guessYY[0] = foundCenterXYPolar[0] + (meanYYPolar[0] - foundCenterXYPolar[0]);
                    guessYY[1] = foundCenterXYPolar[1] * 0.707;

                    foundCenterXX = Clustering.ConvertToCartesianCoordinates(guessXX);
                    foundCenterYY = Clustering.ConvertToCartesianCoordinates(guessYY);
                }
            }

            return eAnalysisERROR.ANALYSIS_SUCCESS;
    }// End MissingClusterPositionHeuristic

    /// <summary>
    /// Uses the cluster centers taken from the database to annotate cluster centers
    /// </summary>
    private eAnalysisERROR AssayDatabaseForLabelingAndAutoCalls(int snp, AssayChambersIterator assayChambersIterator,
        C2DClusterModel snpOutputClusterModel, C1D2DDouble snpRatioData,
        AssayClusterInfo assayInfo, 
        ref int[] methodB_autocalls, ref double[] methodB_conf,
        ref double sumConfB, C2DBool badChambers)
    {

        // The chamber count comes from the iterator's locations. m_pointLabels must have at least
        // this many entries.
        int numChambers = assayChambersIterator.ChamberLocations.Count;
        // Count the types of clusters found in this assay.
        int numClusterTypes = 0;
        int clusterType;
        // Values 0..2 are cast to ANALYSIS_CONSTANTS and mapped to call types. A value matching no
        // case keeps UNAMBIGUOUS.
        for (clusterType = 0; clusterType <= 2; clusterType++)
        {
            Clustering.QuadrantCallTypes cif = Clustering.QuadrantCallTypes.Other;
            switch ((ANALYSIS_CONSTANTS)clusterType)
            {
                case ANALYSIS_CONSTANTS.DNA2_0: cif = Clustering.QuadrantCallTypes.Call10; break;
                case ANALYSIS_CONSTANTS.DNA1_5: cif = Clustering.QuadrantCallTypes.Call11; break;
                case ANALYSIS_CONSTANTS.DNA1_0: cif = Clustering.QuadrantCallTypes.Call01; break;
            }
            int numClusterType = 0;
            int chamberIndex;
            for (chamberIndex = 0; chamberIndex < numChambers; chamberIndex++)
            {
                if (snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex] == (int)cif) numClusterType++;
            }

            // This counts how many distinct call types occur in the assay, which sizes the arrays
            // below.
            if (numClusterType > 0) numClusterTypes++;
        } // End for clusterType

        int numClustersInSNP = 0;
        Clustering.QuadrantCallTypes[] clustersInSNP = new Clustering.QuadrantCallTypes[numClusterTypes];
        double[][] clusterCentersInSNP = new double[numClusterTypes][];

        int chamberIndex2 = 0;
        int ci;
        // This pass must use the same order and mapping as the counting loop. Entries are appended
        // in that order, and numClustersInSNP must end equal to numClusterTypes.
        for (ci = 0; ci <= 2; ci++)
        {
            Clustering.QuadrantCallTypes cif = Clustering.QuadrantCallTypes.Other;
            switch ((ANALYSIS_CONSTANTS)ci)
            {
                case ANALYSIS_CONSTANTS.DNA2_0: cif = Clustering.QuadrantCallTypes.Call10; break;
                case ANALYSIS_CONSTANTS.DNA1_5: cif = Clustering.QuadrantCallTypes.Call11; break;
                case ANALYSIS_CONSTANTS.DNA1_0: cif = Clustering.QuadrantCallTypes.Call01; break;
            }
            int numClusterType = 0;
            double averageX = 0.0, averageY = 0.0;
            chamberIndex2 = 0;
            foreach (Point chamberLocation2 in assayChambersIterator)
            {
                int px = chamberLocation2.X;
                int py = chamberLocation2.Y;
                if (snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex2] == (int)cif)
                {
                    numClusterType++;
                    averageX += snpRatioData.m_data[1].m_data[px, py];
                    averageY += snpRatioData.m_data[2].m_data[px, py];
                }
                chamberIndex2++;
            }

            if (numClusterType != 0)
            {
                clustersInSNP[numClustersInSNP] = cif;
                clusterCentersInSNP[numClustersInSNP] = new double[2];
                // The center is the mean ratio of the chambers carrying this call. Division
                // happens only when at least one chamber matched.
                clusterCentersInSNP[numClustersInSNP][0] = averageX / numClusterType;
                clusterCentersInSNP[numClustersInSNP][1] = averageY / numClusterType;
                numClustersInSNP++;
            } // End if at least one cluster type was found.
        } // End for ci

        //numClustersInSNP has # (of {QUAD_SINGLE, QUAD_HETEROZYGOUS, and QUAD_UNDERDROP}) which have a center.
        // clustersInSNP has a list of the centers to find.
        // clusterCentersInSNP has their specific x,y centers.
        {
            // Match up the computed cluster locations with the databse-stored cluster location to get quad_centers. localClusters.
            Clustering.QuadrantCallTypes[] localClusters 
                = Clustering.AllelicDatabaseCenterMatching(assayInfo.NumberOfClusters,
                    numClusterTypes, assayInfo.ClusterCenters, clusterCentersInSNP, assayInfo.ClusterCalls, clustersInSNP);

            // Use the nearest neighbor from the database centers to set the autocall for each chamber.
            // The input centers are ordered according to the database: 2.0, 5.0, then X (1.0).

            int copyIndex = 0;
            foreach (Point chamberLocation in assayChambersIterator)
            {
                int x = chamberLocation.X;
                int y = chamberLocation.Y;
                
                // Every chamber starts with its existing label and a confidence of 0. Skipped
                // chambers keep exactly that.
                methodB_autocalls[copyIndex] = snpOutputClusterModel.m_data[snp].m_pointLabels[copyIndex];
                methodB_conf[copyIndex] = 0.0;

                // Chambers flagged in badChambers, and those already labelled NONREACTING or
                // MARKED_BAD, get no database call and add nothing to sumConfB.
                if ((badChambers != null && badChambers.m_data[x, y]) 
                    || (snpOutputClusterModel.m_data[snp].m_pointLabels[copyIndex] == (int) ANALYSIS_CONSTANTS.NONREACTING)
                    || (snpOutputClusterModel.m_data[snp].m_pointLabels[copyIndex] == (int) ANALYSIS_CONSTANTS.MARKED_BAD))
                {
                    copyIndex++;
                    continue;
                }

                int cs;
                // Index cs lines clustersInSNP up with localClusters, so both must keep the order
                // they were built in.
                for (cs = 0; cs < numClusterTypes; cs++)
                {
                    if (snpOutputClusterModel.m_data[snp].m_pointLabels[copyIndex] == (int)clustersInSNP[cs])
                    {
                        methodB_autocalls[copyIndex] = (int)localClusters[cs];
                        methodB_conf[copyIndex] = snpOutputClusterModel.m_data[snp].m_autoCallConfidence[copyIndex];
                        // sumConfB is not reset here, so it adds onto the value passed in, across
                        // calls.
                        sumConfB += methodB_conf[copyIndex];
                    }
                } // End for cs

                copyIndex++;
            } // End foreach chamberLocation
            return eAnalysisERROR.ANALYSIS_SUCCESS;
        }

    } // End AssayDatabaseforLabelingAndAutoCalls

} // End Class


} // End Namespace
