/*
 * Turns the chamber readouts of one SNP into polar-coordinate k-means clusters and writes a
 * per-chamber call table into the SNP's cluster model. First, NTCSubtraction collects every usable
 * sample chamber as an (X, Y) allele-readout point, offset by the mean of the run's NTC chambers.
 * If the run has no NTC chambers, OptionallyUseDatabaseNTC re-centres those points on a stored NTC
 * centre instead. ClusteringDataPoints then picks a cluster count, downsampling large sets first,
 * seeds the centres and runs k-means. ClusteringPostProcessing upsamples the labels, computes
 * confidences and fills the output. Every chamber loop uses the same filters, so row z of the data
 * arrays always refers to the same chamber.
 */
using System;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using System.Drawing;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder
    {
        /// <summary>
        /// Builds one row per chamber that is not NTC, not excluded from analysis and not marked
        /// bad, in iterator order. Each row holds the X and Y allele readouts minus the NTC means.
        /// The caller sizes the array by numPointsMinusNTC, which must cover every chamber that
        /// passes the filter. Example: a readout of (0.8, 0.3) with NTC means (0.1, 0.1) gives the
        /// row (0.7, 0.2).
        /// </summary>
        private double[][] NTCSubtraction(AssayChambersIterator assayChambersIterator, C1D2DDouble snpRatioData,
            C2DString sampleType, C2DInt snpManualCalls, bool badChamberDataExists, C2DBool badChambers, int numPointsMinusNTC,
            double meanNTC_X,double meanNTC_Y)
        {

            double[][] dataPoints = new double[numPointsMinusNTC][];
            int chamberCounter = 0;
            foreach (Point p in assayChambersIterator)
            {
                int chamberX = p.X;
                int chamberY = p.Y;

                // NTC chambers are kept out of the data set because they are the reference being
                // subtracted. Excluded chambers are dropped so manual exclusions never influence
                // clustering.
                if (sampleType.m_data[chamberX, chamberY] != eDNASampleType.NTC.ToString() &&
                    snpManualCalls.m_data[chamberX, chamberY] != (int)eManualCallType.ExcludedFromAnalysis)
                {
                    // Because of short-circuit evaluation, badChambers is read only when
                    // badChamberDataExists is true, so it is consulted only in that case.
                    if (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[chamberX, chamberY]))
                    {
                        dataPoints[chamberCounter] = new double[2];

                        dataPoints[chamberCounter][0] = snpRatioData.m_data[(int)eSNPInChamberPositions.X_AlleleReadout]
                        .m_data[chamberX, chamberY] - meanNTC_X;
       
                        dataPoints[chamberCounter][1] = snpRatioData.m_data[(int)eSNPInChamberPositions.Y_AlleleReadout].
                        m_data[chamberX, chamberY] - meanNTC_Y;
          
                        chamberCounter++;
                    }
                }
            }
            return dataPoints;
        }

        /// <summary>
        /// Re-centres the existing rows on the database NTC centre, but only when the run has no
        /// NTC chambers, useAssayDatabase is set, a classifier is found for this SNP's reagent, and
        /// that classifier has NTC points. The rows must already be allocated, because they are
        /// overwritten in place rather than created. The return value is the database entry, which
        /// can be non-null even when no re-centring happened. It is null whenever the run has NTC
        /// chambers or the database is off.
        /// </summary>
        private AssayClusterInfo OptionallyUseDatabaseNTC(AssayChambersIterator assayChambersIterator, 
            C1D2DDouble snpRatioData, C2DString sampleType, C2DInt snpManualCalls, 
            bool badChamberDataExists, C2DBool badChambers , double[][] dataPoints, 
            int snp, int numNTC, bool useAssayDatabase, AssayClassifiers assayDatabase)
        {
            AssayClusterInfo snpInfoInDatabase = null;
            if (numNTC == 0)
            {
                if (useAssayDatabase)
                {
                    // The database is keyed by inlet (reagent), so the image index snp is first
                    // mapped to a reagent index.
                    int reagentIndex = GetReagentIndexFromImageIndex(snp);
                    snpInfoInDatabase = assayDatabase.GetClassifierByInletIndex(reagentIndex);
                    if (snpInfoInDatabase != null && snpInfoInDatabase.NTC.numPoints > 0)
                    {
                        double[] NTCcenter = snpInfoInDatabase.NTC.AlleleBasedCenter;
                        int dataPointCounter = 0;
                        // Uses the same filter and iteration order as NTCSubtraction, so
                        // dataPointCounter walks the same rows that method wrote.
                        foreach (Point p in assayChambersIterator)
                        {
                            int chamberX = p.X;
                            int chamberY = p.Y;
                            if (sampleType.m_data[chamberX, chamberY] != eDNASampleType.NTC.ToString() && 
                                snpManualCalls.m_data[chamberX, chamberY] != (int)eManualCallType.ExcludedFromAnalysis)
                            {
                                if (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[chamberX, chamberY]))
                                {
                                    dataPoints[dataPointCounter][0] = 
                                        snpRatioData.m_data[(int)eSNPInChamberPositions.X_AlleleReadout].m_data[chamberX, chamberY] - NTCcenter[0];
                                    dataPoints[dataPointCounter][1] = 
                                        snpRatioData.m_data[(int)eSNPInChamberPositions.Y_AlleleReadout].m_data[chamberX, chamberY] - NTCcenter[1];
                                    dataPointCounter++;
                                }
                            }
                        }
                        
                    }
                }
            }
            return snpInfoInDatabase;
        }

        /// <summary>
        /// Clusters the polar points into 1 to 3 clusters. numPointsAreFew is only ever cleared
        /// here, never set, so the caller must pass true for small sets to take the full-set path.
        /// Example: with a threshold of 500, 400 points cluster directly, while 600 points go
        /// through downsampling. The Cartesian dataPoints are used only to estimate database seeds;
        /// clustering itself runs on the polar points.
        /// </summary>
        private void ClusteringDataPoints(double[][] dataPoints, double[][] dataPointsPolar, ClusterInfo clusterObj, int minimumSizeForDownsamplingOfClusters,
            AssayClusterInfo snpInfoInDatabase, bool useAssayDatabase, bool useDataBaseToGuideKmeans, AssayClassifiers assayDatabase, ref bool numPointsAreFew,
            out ClusterInfo downsampledClusterPolar, out SamplingCluster bigSmallClusters)
        {
            clusterObj.dataPoints = dataPointsPolar;
            clusterObj.numMinClusters = 1;
            clusterObj.numMaxClusters = 3;

            if (dataPoints.Length > minimumSizeForDownsamplingOfClusters)
            {
                numPointsAreFew = false;
            }

            SetOptimalNumberOfClusters(clusterObj, numPointsAreFew, out downsampledClusterPolar, out bigSmallClusters);

            kMeansClusteringAlgo clusteringAlgo = new kMeansClusteringAlgo();

            // The algorithm clusters whichever object is assigned here. Post-processing later
            // reads labels from that same object: clusterObj on the small path,
            // downsampledClusterPolar otherwise.
            if (numPointsAreFew)
            {
                clusteringAlgo.Cluster = clusterObj;
            }
            else
            {
                clusteringAlgo.Cluster = downsampledClusterPolar;
            }

            // Seeds must be set after the cluster count is chosen, because database guidance can
            // override that count.
            SetClusterCenters(clusteringAlgo, dataPoints, clusterObj, snpInfoInDatabase, useAssayDatabase, useDataBaseToGuideKmeans, assayDatabase);

            clusteringAlgo.RunSeveralTimes(50);
        }

        /// <summary>
        /// Estimates the number of clusters from point angles. On the small path this runs on the
        /// full polar set, and the estimate also becomes the specified count. On the large path the
        /// points are moved to Cartesian form for SamplingCluster, downsampled, converted back to
        /// polar and estimated there. Both out values stay null on the small path, which UpSampling
        /// relies on never being asked for.
        /// </summary>
        private void SetOptimalNumberOfClusters(ClusterInfo clusterObj, bool numPointsAreFew,out ClusterInfo downsampledClusterPolar, out SamplingCluster bigSmallClusters)
        {
            downsampledClusterPolar = null;
            bigSmallClusters = null;

            if (numPointsAreFew)
            {
                Clustering.FindNumberOfClustersAngleBased(ref clusterObj);
                clusterObj.numSpecifiedClusters = clusterObj.numAutoClusters;
            }
            else
            {
                bigSmallClusters = new SamplingCluster();
                bigSmallClusters.MegaCluster = clusterObj.ConvertToCartesian();
                bigSmallClusters.DownSample();
                downsampledClusterPolar = bigSmallClusters.SmallCluster.ConvertToPolar();
                Clustering.FindNumberOfClustersAngleBased(ref downsampledClusterPolar);
            }
        }

        /// <summary>
        /// Of the five possible outcomes, only one seeds k-means from the database: the database
        /// and guidance are both enabled, an entry exists, and it yields at least one cluster.
        /// Every other case passes null to SetClusterCenters.
        /// </summary>
        private void SetClusterCenters(kMeansClusteringAlgo clusterAlgo, double[][] dataPoints,
            ClusterInfo clusterObj, AssayClusterInfo snpInfoInDatabase, bool useAssayDatabase,
            bool useDataBaseToGuideKmeans, AssayClassifiers assayDatabase)
        {
            
            if (useAssayDatabase)
            {
                if (useDataBaseToGuideKmeans)
                {
                    if (snpInfoInDatabase != null)
                    {
                        int numAutoClustersDatabase;
                        double[][] seedsDatabase;
                        // The database seeds come out in the same Cartesian frame as dataPoints.
                        // They are converted to polar below because k-means runs on polar points.
                        EstimateKmeansInitialSeedsAndClustersFromDatabase(snpInfoInDatabase,
                            assayDatabase.AlignNTCs, dataPoints, out numAutoClustersDatabase, out seedsDatabase);
                        if (numAutoClustersDatabase > 0)
                        {
                            // The database estimate replaces the angle-based cluster count on
                            // clusterObj.
                            clusterObj.numSpecifiedClusters = numAutoClustersDatabase;
                            clusterObj.numAutoClusters = numAutoClustersDatabase;
                            clusterAlgo.SetClusterCenters(
                                Clustering.ConvertToPolarCoordinates(seedsDatabase));
                        }
                        else
                        {
                            clusterAlgo.SetClusterCenters(null);
                        }
                    }
                    else
                    {
                        clusterAlgo.SetClusterCenters(null);
                    }
                }
                else
                {
                    clusterAlgo.SetClusterCenters(null);
                }
            }
            else
            {
                clusterAlgo.SetClusterCenters(null);
            }
        }

        /// <summary>
        /// Runs the steps after clustering in a fixed order: upsample labels when downsampling was
        /// used, compute confidences on a Cartesian copy, then write the output table. badData
        /// starts false and can only become true when the run has NTC chambers.
        /// </summary>
        private void ClusteringPostProcessing(AssayChambersIterator assayChamberIterator,
            int snp,int numPointsTotal, int numNTC, double[][] dataPointsPolar, 
            C2DString sampleType, C2DInt snpManualCalls, 
            C2DClusterModel snpClusterModel, bool badChamberDataExists, C2DBool badChambers,
            AssayClusterInfo snpInfoInDatabase, ClusterInfo clusterObj, 
            ref bool numPointsAreFew, ClusterInfo downsampledClusterPolar, 
            SamplingCluster bigSmallClusters, double[][] NTCData)
        {
            if (!numPointsAreFew)
            {
                // UpSampling reassigns the local clusterObj, so the confidence and output steps
                // below work on the full-size upsampled result.
                UpSampling(ref clusterObj, downsampledClusterPolar, bigSmallClusters);
            }

            bool badData = false;
            ClusterInfo clusterObjCart = clusterObj.ConvertToCartesian();
            CalculateDataConfidenceAndClusterConfidence(numNTC, NTCData, ref badData, clusterObjCart, 
                clusterObj);
            SetClusteringOutputData(assayChamberIterator, snp, numPointsTotal, numNTC, dataPointsPolar, badData, sampleType, 
                snpManualCalls, badChamberDataExists, badChambers, snpInfoInDatabase,
                clusterObj, snpClusterModel);
        }

        /// <summary>
        /// Copies the downsampled labels, count and centres into SamplingCluster's small set. The
        /// centres are converted to Cartesian because that class holds Cartesian data. UpSample
        /// then carries the labels back to the full set, which becomes the new polar clusterObj.
        /// The ref means the caller's variable points to that new object, and the cluster counts
        /// are copied onto it afterwards.
        /// </summary>
        private void UpSampling(ref ClusterInfo clusterObj, ClusterInfo downsampledClusterPolar, 
            SamplingCluster bigSmallClusters)
        {
            bigSmallClusters.SmallCluster.pointLabels = downsampledClusterPolar.pointLabels;
            bigSmallClusters.SmallCluster.SpecifiedNumberOfClusters = downsampledClusterPolar.numSpecifiedClusters;
            bigSmallClusters.SmallCluster.clusterCenters = downsampledClusterPolar.ConvertToCartesian().clusterCenters;
            bigSmallClusters.UpSample();
            clusterObj = bigSmallClusters.MegaCluster.ConvertToPolar();
            clusterObj.SpecifiedNumberOfClusters = downsampledClusterPolar.numSpecifiedClusters;
            clusterObj.numAutoClusters = downsampledClusterPolar.numAutoClusters; 
        }

        /// <summary>
        /// Confidence is computed on the Cartesian copy and then copied back onto the polar object,
        /// which is the one the output step reads. Bad-data detection needs actual NTC readouts, so
        /// it is skipped when numNTC is 0.
        /// </summary>
        private void CalculateDataConfidenceAndClusterConfidence(int numNTC, double[][] NTCData, ref bool badData, ClusterInfo clusterObjCart, ClusterInfo clusterObj)
        {
            Clustering.ComputeClusteringConfidence(clusterObjCart);
            clusterObj.clusterConfidence = clusterObjCart.clusterConfidence;

            Clustering.ComputeAutoCallConfidence(clusterObjCart);
            if (numNTC > 0)
            {
                badData = Clustering.DetectBadDataOrBadNTC(clusterObjCart, NTCData);
            }

            // Array.Copy needs clusterObj.callConfidence to exist already and to be at least as
            // long as the source. When there is no call confidence, the polar object keeps
            // whatever values it had.
            if (null != clusterObjCart.callConfidence)
            {
                Array.Copy(clusterObjCart.callConfidence, clusterObj.callConfidence, clusterObjCart.callConfidence.Length);
            }
        }

        

        /// <summary>
        /// Replaces the SNP's ClustersInSingleSNP with a table that has one label and one
        /// confidence per chamber, indexed in iterator order over all numPointsTotal chambers, NTC
        /// and excluded chambers included. Cluster centres are copied in polar form.
        /// </summary>
        private void SetClusteringOutputData(AssayChambersIterator assayChambersIterator, int snp, int numPointsTotal, int numNTC, double[][] dataPointsPolar, bool badData, 
            C2DString sampleType, C2DInt snpManualCalls, bool badChamberDataExists, C2DBool badChambers,
            AssayClusterInfo snpInfoInDatabase, ClusterInfo clusterObj, C2DClusterModel snpClusterModel)
        {
            snpClusterModel.m_data[snp] = new ClustersInSingleSNP();

            snpClusterModel.m_data[snp].m_clusterCenter = new double[clusterObj.numSpecifiedClusters][];
            snpClusterModel.m_data[snp].m_pointLabels = new int[numPointsTotal];
            snpClusterModel.m_data[snp].m_autoCallConfidence = new double[numPointsTotal];

            snpClusterModel.m_data[snp].m_clusterAlleleIdentification = new int[clusterObj.numSpecifiedClusters];
 

            for (int i = 0; i < clusterObj.numSpecifiedClusters; i++)
            {
                snpClusterModel.m_data[snp].m_clusterCenter[i] = new double[2];
                snpClusterModel.m_data[snp].m_clusterCenter[i][0] = (double)clusterObj.clusterCenters[i][0];
                snpClusterModel.m_data[snp].m_clusterCenter[i][1] = (double)clusterObj.clusterCenters[i][1];
            }

            // Clustering is discarded when the NTC check flags bad data, or when there is no NTC
            // reference at all, neither on chip nor in the database. In that case every non-NTC
            // chamber, excluded ones included, becomes LOW_SIGNAL with confidence 0, and NTC
            // chambers become CLASS_NTC with 100.
            if (badData || (numNTC == 0 && (snpInfoInDatabase == null || snpInfoInDatabase.NTC == null || snpInfoInDatabase.NTC.numPoints == 0)))
            {
                int pointCounter = 0;
                foreach (Point p in assayChambersIterator)
                {
                    int chamberX = p.X;
                    int chamberY = p.Y;
                    if (sampleType.m_data[chamberX, chamberY] != eDNASampleType.NTC.ToString())
                    {
                        snpClusterModel.m_data[snp].m_pointLabels[pointCounter] = (int)snpCallType.LOW_SIGNAL;
                        snpClusterModel.m_data[snp].m_autoCallConfidence[pointCounter] = 0;
                    }
                    else if (sampleType.m_data[chamberX, chamberY] == eDNASampleType.NTC.ToString())
                    {
                        snpClusterModel.m_data[snp].m_pointLabels[pointCounter] = (int)snpCallType.CLASS_NTC;
                        snpClusterModel.m_data[snp].m_autoCallConfidence[pointCounter] = 100;
                    }
                    pointCounter++;
                }
                snpClusterModel.m_data[snp].m_clusteringConfidence = 0;
                snpClusterModel.m_data[snp].m_numAutoClusters = 0;
                snpClusterModel.m_data[snp].m_clusterCenter = null;
                snpClusterModel.m_data[snp].m_clusterAlleleIdentification = null;
                return;
            }

            double sumOfConfidence = 0;

            // t indexes every chamber in the output arrays. z advances only for clustered
            // chambers, matching the rows of dataPointsPolar and clusterObj.pointLabels.
            int t = 0, z = 0;
            foreach (Point p in assayChambersIterator)
            {
                int chamberX = p.X;
                int chamberY = p.Y;

                if (sampleType.m_data[chamberX, chamberY] != eDNASampleType.NTC.ToString() &&
                    snpManualCalls.m_data[chamberX, chamberY] != (int)eManualCallType.ExcludedFromAnalysis)
                {
                    if (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[chamberX, chamberY]))
                    {
                        // Points whose polar radius (element 1) is within this band keep their
                        // label but get zero confidence. Example: if radiusWeight were 1, the band
                        // is 0.02, so a radius of 0.015 gives confidence 0 and a radius of 0.3
                        // keeps its computed confidence.
                        double thresholdBandClustering = 0.02 * Clustering.radiusWeight;
                        int label = clusterObj.pointLabels[z];
                        // A label of -1 from clustering becomes LOW_SIGNAL, 3 becomes OUTLIER, and
                        // any other label is stored as is.
                        if (-1 != label)
                        {
                            if (3 != label)
                            {
                                snpClusterModel.m_data[snp].m_pointLabels[t] = label;

                                double dataPointPolarRadium = dataPointsPolar[z][1];
                                if (dataPointPolarRadium > thresholdBandClustering)
                                {
                                    double confidence = clusterObj.callConfidence[z];
                                    snpClusterModel.m_data[snp].m_autoCallConfidence[t] = confidence;
                                }
                                else
                                {
                                    snpClusterModel.m_data[snp].m_autoCallConfidence[t] = 0;
                                }
                            }
                            //if an outlier is identified 
                            else
                            {
                                snpClusterModel.m_data[snp].m_pointLabels[t] = (int)snpCallType.OUTLIER;
                                snpClusterModel.m_data[snp].m_autoCallConfidence[t] = 0;
                            }
                        }
                        else
                        {
                            snpClusterModel.m_data[snp].m_pointLabels[t] = (int)snpCallType.LOW_SIGNAL;
                            snpClusterModel.m_data[snp].m_autoCallConfidence[t] = 0;
                        }
                        z++;
                    }
                    else
                    {
                        //bad chamber
                        if (snpManualCalls.m_data[chamberX, chamberY] == (int)eManualCallType.ExcludedFromAnalysis)
                        {
                            snpClusterModel.m_data[snp].m_pointLabels[t] = (int)snpCallType.CLASS_DOT_BF;
                            snpClusterModel.m_data[snp].m_autoCallConfidence[t] = 0;
                        }
                        else if (sampleType.m_data[chamberX, chamberY] == eDNASampleType.NTC.ToString())
                        {
                            snpClusterModel.m_data[snp].m_pointLabels[t] = (int)snpCallType.CLASS_NTC;
                            snpClusterModel.m_data[snp].m_autoCallConfidence[t] = 100;
                        }
                        else
                        {
                            snpClusterModel.m_data[snp].m_pointLabels[t] = (int)snpCallType.CLASS_DOT_BF;
                            snpClusterModel.m_data[snp].m_autoCallConfidence[t] = 0;
                        }
                    } 
                }
                else if (snpManualCalls.m_data[chamberX, chamberY] == (int)eManualCallType.ExcludedFromAnalysis)
                {
                    snpClusterModel.m_data[snp].m_pointLabels[t] = (int)snpCallType.CLASS_DOT_BF;
                    snpClusterModel.m_data[snp].m_autoCallConfidence[t] = 0;
                }
                else if (sampleType.m_data[chamberX, chamberY] == eDNASampleType.NTC.ToString())
                {
                    snpClusterModel.m_data[snp].m_pointLabels[t] = (int)snpCallType.CLASS_NTC;
                    snpClusterModel.m_data[snp].m_autoCallConfidence[t] = 100;
                }
                else
                {
                    snpClusterModel.m_data[snp].m_pointLabels[t] = (int)snpCallType.CLASS_DOT_BF;
                    snpClusterModel.m_data[snp].m_autoCallConfidence[t] = 0;
                }

                sumOfConfidence = sumOfConfidence + snpClusterModel.m_data[snp].m_autoCallConfidence[t];
                t++;
            }
            // The mean is taken over all chambers, so each NTC chamber adds 100. Example: two NTC
            // chambers plus calls of 80 and 0 give (100+100+80+0)/4 = 70.
            snpClusterModel.m_data[snp].m_clusteringConfidence = sumOfConfidence / (double)numPointsTotal;
            snpClusterModel.m_data[snp].m_numAutoClusters = clusterObj.numAutoClusters;
        }
    }
}
