/*
 * Holds a set of points with their cluster labels, per-point confidences and cluster centres, plus
 * the cluster-count settings used to fit them. Assigning dataPoints or a positive
 * numSpecifiedClusters sizes the label, confidence and centre arrays to match, discarding earlier
 * contents. ConvertToCartesian and ConvertToPolar build new instances with converted points and
 * centres, and ComputeClusterCenters recomputes each centre as the mean of the points carrying
 * that label.
 */
using System;
using System.IO;

namespace Pelmemex.VelnoRia.Common.ImagingProcessing
{
    public class ClusterInfo
    {
        private double[][] dataPointsPrivate;
        
        /// <summary>
        /// -1 and null mark every count and result as not yet set; the setters treat a count of
        /// zero or less as unknown and allocate nothing for it.
        /// </summary>
        public ClusterInfo()
        {
            dataPoints = null;
            numDimensions = -1;
            numPoints = -1;
            numAutoClusters = -1;
            numMinClusters = -1;
            numMaxClusters = -1;
            valid  = false ;
            distanceWeights = null ;
            pointLabels = null ;
            clusterCenters = null ;
            clusterAlleleType = null ;
            clusterConfidence = -1 ;
            callConfidence = null ;            
        }

        public double[][] dataPoints 
        {
            get { return dataPointsPrivate; }                        
            // The dimension count comes from the first row only, and the point count from the
            // number of rows. Assigning null keeps the old counts and arrays.
            set 
            {
                dataPointsPrivate = value;
                if (value != null)
                {
                    numDimensions = dataPointsPrivate[0].Length;
                    numPoints = dataPointsPrivate.GetLength(0);
                    initializeArrays();
                }
            }            
        }

        public int numDimensions;
        public int numPoints;
        int numSpecifiedClustersPrivate;
        public int numAutoClusters;
        public int numMinClusters;
        public int numMaxClusters;
        public bool valid;
        
        /// <summary>
        /// Write-only; unlike numSpecifiedClusters, it sets the count without allocating cluster
        /// centres or resetting labels.
        /// </summary>
        public int SpecifiedNumberOfClusters
        {
            set
            {
                numSpecifiedClustersPrivate = value;
            }
        }

        public int numSpecifiedClusters
        {
            get
            {
                return numSpecifiedClustersPrivate;
            }
            // A positive value reallocates pointLabels and callConfidence as well as
            // clusterCenters, so any labels already assigned are lost.
            set
            {
                numSpecifiedClustersPrivate = value;
                if (numSpecifiedClustersPrivate <= 0) return;
                initializeArrays();   
            }
        }

        /// <summary>
        /// The order matters: dataPoints is set first to size the arrays, and labels and
        /// confidences are copied last because setting numSpecifiedClusters reallocates them.
        /// Converted centres replace the zeroed ones that setter allocated.
        /// </summary>
        public ClusterInfo ConvertToCartesian()
        {
            ClusterInfo CI = new ClusterInfo();
            CI.dataPoints = Clustering.ConvertToCartesianCoordinates(dataPoints);
            CI.numSpecifiedClusters = numSpecifiedClusters;
            CI.numAutoClusters = numAutoClusters;
            CI.numMinClusters = numMinClusters;
            CI.numMaxClusters = numMaxClusters;
            CI.valid = valid;
            if (distanceWeights != null) CI.distanceWeights = (double[])distanceWeights.Clone();
            if (pointLabels != null) Array.Copy(pointLabels, CI.pointLabels, pointLabels.Length);
            if (clusterCenters != null) CI.clusterCenters = Clustering.ConvertToCartesianCoordinates(clusterCenters);
            if (clusterAlleleType != null) CI.clusterAlleleType = (Clustering.CallTypes[])clusterAlleleType.Clone();
            CI.clusterConfidence = clusterConfidence;
            if (callConfidence != null) Array.Copy(callConfidence, CI.callConfidence, callConfidence.Length);            
            return CI;
        }

        /// <summary>
        /// Same sequence as ConvertToCartesian, with points and centres converted the other way;
        /// labels, weights, call types and confidences pass through unchanged.
        /// </summary>
        public ClusterInfo ConvertToPolar()
        {
            ClusterInfo CI = new ClusterInfo();
            CI.dataPoints = Clustering.ConvertToPolarCoordinates(dataPoints);
            CI.numSpecifiedClusters = numSpecifiedClusters;
            CI.numAutoClusters = numAutoClusters;
            CI.numMinClusters = numMinClusters;
            CI.numMaxClusters = numMaxClusters;
            CI.valid = valid;
            if (distanceWeights != null) CI.distanceWeights = (double[])distanceWeights.Clone();
            if (pointLabels != null) Array.Copy(pointLabels, CI.pointLabels, pointLabels.Length);
            if (clusterCenters != null) CI.clusterCenters = Clustering.ConvertToPolarCoordinates(clusterCenters);
            if (clusterAlleleType != null) CI.clusterAlleleType = (Clustering.CallTypes[])clusterAlleleType.Clone();
            CI.clusterConfidence = clusterConfidence;
            if (callConfidence != null) Array.Copy(callConfidence, CI.callConfidence, callConfidence.Length);
            return CI;
        }
        
        public double[] distanceWeights ;		 
        public int[] pointLabels ;		 
        public double[][] clusterCenters ;		 
        public Clustering.CallTypes[] clusterAlleleType ;		 
        public double clusterConfidence ;		 
        public double[] callConfidence ;       

        /// <summary>
        /// Point arrays need a positive numPoints. Centres also need a known dimension count, so
        /// they are only allocated once both the points and the cluster count are set.
        /// </summary>
        private void initializeArrays()
        {
            if (numPoints > 0) pointLabels = new int[numPoints];  
            if (numPoints > 0) callConfidence = new double[numPoints]; 
            if (numDimensions > 0 && numSpecifiedClustersPrivate > 0) 
            {
                clusterCenters = new double[numSpecifiedClustersPrivate][];
                for (int c = 0; c < numSpecifiedClustersPrivate; c++) clusterCenters[c] = new double[numDimensions];
            }
        }          

        /// <summary>
        /// Writes four header lines (point count, dimension count, cluster count and
        /// Clustering.radiusWeight), then one line per point, then one line per centre. Only the
        /// first two coordinates are written, and labels, confidences and centres must already be
        /// allocated.
        /// </summary>
        public void SaveInFile(string filename)
        {
            StreamWriter sw = new StreamWriter(filename, false);
            sw.Write(numPoints);
            sw.WriteLine();
            sw.Write(numDimensions);
            sw.WriteLine();
            sw.Write(numSpecifiedClusters);
            sw.WriteLine();
            sw.Write(Clustering.radiusWeight);
            sw.WriteLine();
            for (int p = 0; p < numPoints; p++)
            {
                sw.Write(dataPoints[p][0]);
                sw.Write(" ");
                sw.Write(dataPoints[p][1]);
                sw.Write(" ");
                sw.Write(pointLabels[p]);
                sw.Write(" ");
                sw.Write(callConfidence[p]);
                sw.WriteLine();
            }
            for (int c = 0; c < numSpecifiedClusters; c++)
            {
                sw.Write(clusterCenters[c][0]);
                sw.Write(" ");
                sw.Write(clusterCenters[c][1]);
                sw.WriteLine();
            }
            sw.Close();
        }

        /// <summary>
        /// Centre i is the mean of the points labelled i. For example, labels [0,0,1] on (0,0),
        /// (2,4), (5,5) give centre 0 = (1,2) and centre 1 = (5,5).
        /// </summary>
        public void ComputeClusterCenters()
        {
            for (int i = 0; i < numSpecifiedClusters; i++)
            {
                double[] sumX = new double[numDimensions];
                for (int j = 0; j < numDimensions; j++)
                {
                    sumX[j] = 0;
                }
                double count = 0;
                for (int n = 0; n < numPoints; n++)
                {
                    if (pointLabels[n] != i) continue;
                    for (int j = 0; j < numDimensions; j++)
                    {
                        sumX[j] += dataPoints[n][j];
                    }
                    count++;
                }
                for (int j = 0; j < numDimensions; j++)
                {
                    // A cluster with no points keeps whatever centre it had before.
                    if (count > 0) clusterCenters[i][j] = sumX[j] / count;
                }
            }
        }

    }
}
