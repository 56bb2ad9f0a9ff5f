/*
 * Provides static numerics for two-channel cluster analysis of PCR data: polar/Cartesian
 * conversion, 2x2 covariance algebra, weighted and Mahalanobis distances, cluster validity tests,
 * ellipse overlap measures, fuzzy call confidences, and angle-based call assignment. Most public
 * methods read from and write to a ClusterInfo, using its dataPoints, pointLabels, clusterCenters
 * and cluster counts, and set fields such as valid, numAutoClusters or callConfidence on it. A
 * separate path, CurveBottomUpClustering, groups whole curves: it builds one BottomUpCluster per
 * curve, merges them agglomeratively, picks a clustering at an elbow of the scatter curve, and
 * then assigns genotypes and confidences. Polar data puts the angle in degrees at index 0 and the
 * radius at index 1.
 */
using System;
using DotNetMatrix;
using System.Collections;

namespace Pelmemex.VelnoRia.Common.ImagingProcessing
{
	/// <summary>
	/// Clustering is a class that groups together a number of static methods to be
	/// used in the analysis of dataPoints from realtime PCR applications.
	///
	/// The class does not internally store dataPoints. The standard procedure is
	/// to build a class called ClusterInfo which stores dataPoints and members of
	/// the class contain some basic functions which refer to Clustering. See also
	/// ClusterInfo. 
	///
	/// </summary>
	public class Clustering
	{
		/// <summary>
		/// Scales the radius in the array overloads only: ConvertToPolarCoordinates(double[][])
		/// multiplies by it and ConvertToCartesianCoordinates(double[][]) divides by it, so
		/// changing it between the two calls breaks a round trip. The single-point overloads ignore
		/// it.
		/// </summary>
		public static double radiusWeight = 10;

		/// <summary>
		/// Converts each (x, y) row to (angle in degrees, weighted radius); returns null for an
		/// empty array or rows that are not two wide, judged by row 0 only.
		/// </summary>
		public static double[][] ConvertToPolarCoordinates(double[][] data)
		{
			int numberOfRows = data.GetLength(0);
			if (numberOfRows == 0)
				return null;
			int numberOfColumns = data[0].Length;
			if (numberOfColumns != 2)
				return null;
			double[][] output = new double[numberOfRows][];
			for (int i = 0; i < numberOfRows; i++)
			{
				output[i] = new double[numberOfColumns];
				// Math.Atan(1.0) is pi/4, so multiplying by 45 / Atan(1) turns radians into
				// degrees; for example (3, 4) gives about 53.13 degrees, and the result lies in
				// (-180, 180].
				output[i][0] = Math.Atan2(data[i][1], data[i][0]) * 45 / Math.Atan(1.0);
				output[i][1] = Math.Sqrt(data[i][0] * data[i][0] + data[i][1] * data[i][1]);
				// With the default weight of 10, (3, 4) ends up with a radius of 5 * 10 = 50, so
				// radius differences count ten times as much as degree differences in later
				// distances.
				output[i][1] *= radiusWeight;
			}

			return output;
		}

		/// <summary>
		/// Single-point form of the conversion; unlike the array overload it does not apply
		/// radiusWeight, so (3, 4) gives radius 5, and any length other than 2 returns null.
		/// </summary>
		public static double[] ConvertToPolarCoordinates(double[] data)
		{
			int numberOfColumns = data.Length;
			if (numberOfColumns != 2)
				return null;
			double[] output = new double[2];
			output[0] = Math.Atan2(data[1], data[0]) * 45 / Math.Atan(1.0);
			output[1] = Math.Sqrt(data[0] * data[0] + data[1] * data[1]);

			return output;
		}

		/// <summary>
		/// Inverse of the array polar conversion: the degree angle is turned back into radians and
		/// the radius is divided by radiusWeight, so (53.13, 50) maps back to about (3, 4).
		/// </summary>
		public static double[][] ConvertToCartesianCoordinates(double[][] data)
		{
			int numberOfRows = data.GetLength(0);
			if (numberOfRows == 0)
				return null;
			int numberOfColumns = data[0].Length;
			if (numberOfColumns != 2)
				return null;
			double[][] output = new double[numberOfRows][];
			for (int i = 0; i < numberOfRows; i++)
			{
				output[i] = new double[numberOfColumns];
				output[i][0] = (data[i][1] / Clustering.radiusWeight) * Math.Cos(data[i][0] * Math.Atan(1.0) / 45);
				output[i][1] = (data[i][1] / Clustering.radiusWeight) * Math.Sin(data[i][0] * Math.Atan(1.0) / 45);
			}

			return output;
		}

		/// <summary>
		/// Single-point inverse that uses the radius as given, matching the unweighted single-point
		/// polar overload.
		/// </summary>
		public static double[] ConvertToCartesianCoordinates(double[] data)
		{
			int numberOfColumns = data.Length;
			if (numberOfColumns != 2)
				return null;
			double[] output = new double[2];
			output[0] = data[1] * Math.Cos(data[0] * Math.Atan(1.0) / 45);
			output[1] = data[1] * Math.Sin(data[0] * Math.Atan(1.0) / 45);

			return output;
		}

		/// <summary>
		/// This function computes the slope for a sample dataPoints (data). The slope is
		/// computed by minimizing the regression by fitting a straight line
		/// Y = a + b*X to the dataPoints. We use the basic statistics formulae.
		/// b is value of slope.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="isXX">true to regress column 1 on column 0, false to regress column 0 on column 1</param>
		/// <returns></returns>
		public static double ComputeSlope(double[,] data, bool isXX)
		{
			int numberOfRows = data.GetLength(0);
			GeneralMatrix At = new GeneralMatrix(numberOfRows, 2);
			GeneralMatrix Y = new GeneralMatrix(numberOfRows, 1);
			
			// The purpose is to solve for inv(A'A) A'Y
			int idx;
			for (idx = 0; idx < numberOfRows; idx++)
			{
				At.Array[idx][0] = 1;
				if (isXX)
				{
					At.Array[idx][1] = data[idx, 0];
					Y.Array[idx][0] = data[idx, 1];
				}
				else
				{
					At.Array[idx][1] = data[idx, 1];
					Y.Array[idx][0] = data[idx, 0];
				}
			}

			// The design matrix has a column of ones and a column of regressors and is not square,
			// so Inverse here gives the least-squares pseudo-inverse; the product is [intercept,
			// slope]. For example, rows (0,1), (1,3), (2,5) with isXX true give slope 2.
			GeneralMatrix Ypred = At.Inverse() * Y;
			double slope = Ypred.Array[1][0];

			return slope;
		}

		/// <summary>
		/// This function computes the inverse of 2x2 covariance matrix of dataPoints.
		/// pointLabels identifies the cluster number (clusterNumber) that the dataPoints
		/// belong to.
		/// </summary>
		/// <param name="cluster"></param>
		/// <param name="clusterIdx"></param>
		/// <returns></returns>
		public static double[,] InverseCovarianceMatrix2x2(ClusterInfo cluster, int clusterIdx)
		{
			// First pass counts the points that carry this label so that the extract array can be
			// sized exactly; the second pass fills it.
			int idx = 0;
			int i;
			for (i = 0; i < cluster.numPoints; i++) {
				if (cluster.pointLabels[i] == clusterIdx) {
					idx++;
				}
			}

			double[][] dataPts = new double[idx][];
			idx = 0;
			for (i = 0; i < cluster.numPoints; i++) {
				if (cluster.pointLabels[i] == clusterIdx) {
					// The row arrays are shared with cluster.dataPoints and are not copied, so the
					// callee must not modify them.
					dataPts[idx] = cluster.dataPoints[i];
					idx++;
				}
			}

			double[,] invCovarianceMat = Clustering.InverseCovarianceMatrix2x2(dataPts);
			return invCovarianceMat;
		}

		/// <summary>
		/// Computes the 2x2 covariance matrix of the data points.
		/// A null input gives a zero matrix.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double[,] CovarianceMatrix2x2(double[][] data)
		{
			if (data == null) {
				double[,] temp = new double[2,2];
				temp[0,0] = 0;
				temp[1,0] = 0;
				temp[0,1] = 0;
				temp[1,1] = 0;
				return temp;
			}
			double sumX = 0.0;
			double sumY = 0.0;

			int rows = data.GetLength(0);
			int i;
			for (i=0; i<rows; i++)
			{
				sumX += data[i][0];
				sumY += data[i][1];
			}

			// An empty, non-null array divides by zero rows, which makes every entry NaN rather
			// than raising an exception.
			sumX = sumX / rows;
			sumY = sumY / rows;

			double sumXX = 0, sumYY = 0, sumXY = 0;
			int j;
			for (j = 0; j<rows; j++)
			{
				sumXX += (data[j][0] - sumX) * (data[j][0] - sumX);
				sumYY += (data[j][1] - sumY) * (data[j][1] - sumY);
				sumXY += (data[j][0] - sumX) * (data[j][1] - sumY);
			}

			double[,] retMat = new double[2,2];
			// Divides by n rather than n - 1 (population covariance); for points (0,0) and (2,2)
			// every entry is 1.
			retMat[0,0] = sumXX / rows;
			retMat[0,1] = sumXY / rows;
			retMat[1,0] = sumXY / rows;
			retMat[1,1] = sumYY / rows;
	
			return retMat;
		}
		
		/// <summary>
		/// Clusters whole curves (rows of data) into at most three groups and writes one genotype
		/// label and one confidence per curve. labels and confidences must have at least
		/// data.Length entries, and data must not be empty because row 0 sets the curve length.
		/// dThre is the minimum relative scatter increase used to pick the elbow in
		/// SelectBestClustering.
		/// </summary>
		public static bool CurveBottomUpClustering(double[][] data, ref int[] labels, ref double[] confidences, out int numClusters, double dThre)
		{
			ArrayList bCluster = new ArrayList();
			numClusters = 1;
			int n = data.Length;
			int m = data[0].Length;

			// label all the points to be background curves
			int i;
			// Every curve is first labelled 0 so that the early return below still leaves defined
			// labels.
			for (i = 0; i < n; i++) {
				labels[i] = 0;
			}

			// With fewer than three curves no clustering is attempted: the method reports success
			// with one cluster, all labels 0, and confidences left untouched.
			if (n < 3) {
				return true;
			}

			// all the points are trajectories.
			// each point is a cluster
			// the cluster center is the trajectory!
			int k;
			// Each curve starts as its own cluster whose average curve is a copy of the row, so
			// later merging never alters data.
			for (k = 0; k < n; k++) {
				BottomUpCluster b = new BottomUpCluster();
				b.memberIndices = new ArrayList();
				b.memberIndices.Add(k);
				b.averageCurve = new double[m];
				for (int j = 0; j < m; j++) {
					b.averageCurve[j] = data[k][j];
				}
				// distances from clusters to this cluster. 
				b.distances = new ArrayList();
				// intialization
				b.callConfidences = new double[1];
				// callConfidences is given a one-element array so that BottomUpCluster.Copy, which
				// copies this array, works on snapshots taken before confidences are computed.
				bCluster.Add(b);
			}
			
			// compute distances between clusters
			int k1;
			// Builds the full n x n distance matrix, stored row by row in each cluster's distances
			// list, with the list index equal to the cluster's position in bCluster; the diagonal
			// is 0.
			for (k1 = 0; k1 < n; k1++) {
				BottomUpCluster b1 = (BottomUpCluster) bCluster[k1];
				int k2;
				for (k2 = 0; k2 < n; k2++) {
					BottomUpCluster b2 = (BottomUpCluster) bCluster[k2];
					double curveToCurveDistance = L2distance(b1.averageCurve, b2.averageCurve);
					b1.distances.Add(curveToCurveDistance);
				}
			}

			// perform hierarchical agglomerative clustering.
			ArrayList ListOfClusterings1 = new ArrayList();

			// Merges down to one cluster and records a snapshot for every state with three or
			// fewer clusters, ordered from most to fewest clusters.
			bool success = Clustering.HierarchicalAgglomerative(ref bCluster, ref ListOfClusterings1, 3);

			if (success == false) {
				return false;
			}

			// select the best clustering.
			ArrayList bestClustering = null;
			// Chooses one of the recorded snapshots by the scatter elbow; bestClustering refers to
			// a copy, not to the clusters in bCluster.
			success = Clustering.SelectBestClustering(ref data, ref ListOfClusterings1, ref bestClustering, dThre);

			if (success == false) {
				return false;
			}

			// The confidence and genotype steps below must run in this order: the first replaces
			// callConfidences with one value per member, which the loop below indexes by member
			// position.
			numClusters = bestClustering.Count;

			// compute call for melting curves
			Clustering.ComputeMeltingCurveCallConfidences(data, bestClustering);
			Clustering.ComputeGenotypeOfCurve(bestClustering);
			// assign call to melt curves and compute confidences
			for (int kk = 0; kk < bestClustering.Count; kk++) {
				BottomUpCluster bb = (BottomUpCluster) bestClustering[kk];
				for (int pp = 0; pp < bb.memberIndices.Count; pp++) {
					int belongingpoints = (int) bb.memberIndices[pp];
					// A member index outside 0..n-1 aborts with false, possibly after some labels
					// have already been overwritten.
					if (belongingpoints >= 0 && belongingpoints < n) {
						labels[belongingpoints] = (int) bb.alleleType;
						confidences[belongingpoints] = bb.callConfidences[pp];
					} else {
						return false;
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// compute the two most prominent values at two ends of a curve and judge the signals. 
		/// </summary>
		/// <param name="clusters">clusters</param>
		private static void ComputeGenotypeOfCurve(ArrayList clusters) {
			// Genotypes each cluster from its average curve: the peak positions of all clusters
			// define a split index and a window, the mean signal on each side of the split is
			// compared, and a greedy step gives every cluster a different genotype.
			double[] lowTempAverageSignal = new double[clusters.Count];
			double[] highTempAverageSignal = new double[clusters.Count];
			double[] maxSignal = new double[clusters.Count];
			int[] maxSignalIndex = new int[clusters.Count];
			// compute max signal and its index.
			for (int j = 0; j < clusters.Count; j++) {
				BottomUpCluster b = (BottomUpCluster) clusters[j];
				// Finds the first index of the maximum of each average curve; on ties the earliest
				// index is kept because of the strict comparison.
				maxSignal[j] = b.averageCurve[0];
				maxSignalIndex[j] = 0;
				for (int jj = 0; jj < b.averageCurve.Length; jj++) {
					if (b.averageCurve[jj] > maxSignal[j]) {
						maxSignal[j] = b.averageCurve[jj];
						maxSignalIndex[j] = jj;
					}
				}
			}

			// compute the two window regions for two ends of melting curves.
			int[] indexcopy = new int[clusters.Count];
			int[] indexIndices = new int[clusters.Count];
			for (int j = 0; j < clusters.Count; j++) {
				indexcopy[j] = maxSignalIndex[j];
				indexIndices[j] = j;
			}
			// Sorting the peak indices gives the smallest at index 0 and the largest at the end,
			// for example peaks at 12, 20 and 30 sorted as 12, 20, 30.
			Array.Sort(indexcopy, indexIndices);
			// The split index is the midpoint of the extreme peaks; for peaks 12 and 30 it is 21
			// and the window width is 18.
			int meltTempIndex = (indexcopy[clusters.Count - 1] + indexcopy[0]) / 2;
			int halfWindowWidth = indexcopy[clusters.Count - 1] - indexcopy[0];
			// compute window means
			for (int j = 0; j < clusters.Count; j++) {
				BottomUpCluster bb = (BottomUpCluster) clusters[j];
				highTempAverageSignal[j] = 0;
				// high
				int max1 = meltTempIndex;
				int min1 = max1 + halfWindowWidth;
				min1 = Math.Min(min1, bb.averageCurve.Length);
				int max2 = max1 - halfWindowWidth;
				max2 = Math.Max(0, max2);
				for (int k = max2; k < max1; k++) {
					highTempAverageSignal[j] += bb.averageCurve[k];
				}
				highTempAverageSignal[j] = highTempAverageSignal[j] / (max1 - max2);
				
				// low
				lowTempAverageSignal[j] = 0;
				for (int k = max1; k < min1; k++) {
					lowTempAverageSignal[j] += bb.averageCurve[k];
				}
				lowTempAverageSignal[j] = lowTempAverageSignal[j] / (min1 - max1);
			}
			
			// assign genotypes and compute confidences.
			// 3 genotypes, 11, 22, and 12.
			double[,] distances = new double[clusters.Count, 3];
			// Scores for the three genotypes: column 0 is the min/max ratio of the two window
			// means (near 1 when both sides are alike), and the complement 1 - ratio goes to
			// column 1 when the split-to-end window is lower, otherwise to column 2. Means 2 and 8
			// give ratio 0.25, so scores are (0.25, 0.75, 0) or (0.25, 0, 0.75).
			for (int j = 0; j < clusters.Count; j++) {
				double dtemp = Math.Min(lowTempAverageSignal[j], highTempAverageSignal[j]) / Math.Max(lowTempAverageSignal[j], highTempAverageSignal[j]);
				distances[j, 0] = dtemp;
				if (lowTempAverageSignal[j] < highTempAverageSignal[j]) {
					distances[j, 1] = 1 - dtemp;
					distances[j, 2] = 0;
				} else {
					distances[j, 2] = 1 - dtemp;
					distances[j, 1] = 0;
				}
			}
			// assignment.
			int iTemp = 0;
			// exclude marks cluster/genotype pairs already ruled out so that each genotype column
			// and each cluster is used at most once.
			bool[,] exclude = new bool[clusters.Count, 3];
			for (int jj=0; jj<clusters.Count; jj++) {
				for (int kk = 0; kk < 3; kk++) {
					exclude[jj, kk] = false;
				}
			}
			// Each pass takes the highest remaining score over all clusters and genotypes, assigns
			// that genotype, then excludes the cluster's row and the genotype's column; with up to
			// three clusters each gets a distinct genotype.
			while (iTemp < clusters.Count) {
				double ddtemp = -1;
				int kktemp = 0; int jjtemp = 0;
				for (int j = 0; j < clusters.Count; j++) {
					for (int k = 0; k < 3; k++) {
						if ((distances[j, k] > ddtemp) && (! exclude[j, k])) {
							ddtemp = distances[j, k];
							kktemp = j; 
							jjtemp = k;
						}
					}
				}
				BottomUpCluster bb = (BottomUpCluster) clusters[kktemp];
				// Column 0 maps to Allele12, column 1 to Allele11 and column 2 to Allele22, so
				// column numbers and enum values differ.
				switch (jjtemp) {
					case 0:
						bb.alleleType = Clustering.MCAClusteringGenotypingDiploidCallDefinition.Allele12;
						break;
					case 1:
						bb.alleleType = Clustering.MCAClusteringGenotypingDiploidCallDefinition.Allele11;
						break;
					case 2:
						bb.alleleType = Clustering.MCAClusteringGenotypingDiploidCallDefinition.Allele22;
						break;
				}
				for (int j = 0; j < clusters.Count; j++) {
					for (int k = 0; k < 3; k++) {
						if ((j == kktemp) || (k == jjtemp)) {
							exclude[j, k] = true;
						}
					}
				}
				iTemp++;
			}
		}

		/// <summary>
		/// Given the clusters, compute the call confidences.
		/// </summary>
		/// <param name="clusters"></param>
		private static void ComputeMeltingCurveCallConfidences(double[][] data, ArrayList clusters) {
			// Gives every member curve a confidence in its own cluster: 100 divided by the sum
			// over clusters of (own distance / distance to that cluster)^2, where distances are
			// the squared L2 values from L2distance.
			double[] distances = new double[clusters.Count];
			for (int i = 0; i < clusters.Count; i++) {
				BottomUpCluster b1 = (BottomUpCluster) clusters[i];
				b1.callConfidences = new double[b1.memberIndices.Count];
				for (int j = 0; j < b1.memberIndices.Count; j++) {
					int k;
					for (k = 0; k < clusters.Count; k++) {
						BottomUpCluster temp = (BottomUpCluster)clusters[k];
						// Distances are taken from the original curve in data to each cluster's
						// average curve; distances is reused per member, so its entries are only
						// meaningful within this iteration.
						distances[k] = Clustering.L2distance(data[(int) b1.memberIndices[j]], temp.averageCurve);
					}
					double dd = 0;
					// Clusters at distance 0 are skipped in the sum; if the curve lies exactly on
					// its own average the sum stays 0 and the confidence becomes 100.
					if (distances[i] > 0) {
						for (int jj = 0; jj < clusters.Count; jj++) {
							if (distances[jj] > 0) {
								dd += Math.Pow(distances[i] / distances[jj], 2);
							}
						}
					}
					double tempsss = 1;
					if (dd > 0) {
						tempsss = 1 / dd;
					}
					// For example, own distance 1 and other distances 2 and 4 give 1 + 0.25 +
					// 0.0625 = 1.3125, so the confidence is about 76.2.
					b1.callConfidences[j] = tempsss * 100;
				}
			}
		}

		/// <summary>
		/// Repeatedly merges the two closest clusters in place until one remains, updating the
		/// distance lists so that each list index keeps matching the cluster's position in
		/// clusters. Snapshots (deep copies) are appended to ListOfClusterings whenever the count
		/// after a merge is at most max_num_clusters. Returns false when no pair with a finite
		/// distance below the sentinel can be found.
		/// </summary>
		private static bool HierarchicalAgglomerative(ref ArrayList clusters, ref ArrayList ListOfClusterings, int max_num_clusters)
		{
			// start with all points having their own cluster, iteratively combine the minimal distance,
			while (clusters.Count > 1)
			{
				// 1E+49 acts as "no pair found yet"; only the upper triangle (k2 > k) is scanned,
				// so cindex1 is always less than cindex2.
				double minDist = 1E+49;
				int cindex1 = -1;
				int cindex2 = -1;
				for (int k = 0; k < clusters.Count; k++)
				{
					BottomUpCluster b1 = (BottomUpCluster) clusters[k];
					for (int k2 = k+1; k2 < clusters.Count; k2++) {
						double temp = (double) b1.distances[k2];
						if (temp < minDist) {
							minDist = temp;
							cindex1 = k; cindex2 = k2;
						}
					}
				}
				if (cindex1 < 0 || cindex2 < 0) {
					return false;
				}
				// combine clusters.
				BottomUpCluster b1Temp = (BottomUpCluster) clusters[cindex1];
				// The surviving cluster is the one at the lower index; the one at cindex2 is
				// removed after its data has been merged in.
				BottomUpCluster b2Temp = (BottomUpCluster) clusters[cindex2];
				int count1 = b1Temp.memberIndices.Count;
				int count2 = b2Temp.memberIndices.Count;
				// The new average is the size-weighted mean of the two curves; merging 3 members
				// with 1 gives weights 0.75 and 0.25.
				double weight1 = ((double)count1)/((double) (count1 + count2));
				for (int j = 0; j < b1Temp.averageCurve.Length; j++) {
					b1Temp.averageCurve[j] = weight1 * b1Temp.averageCurve[j] + (1 - weight1) * b2Temp.averageCurve[j];
				}
				// combine belonging points.
				for (int j = 0; j < b2Temp.memberIndices.Count; j++) {
					b1Temp.memberIndices.Add(b2Temp.memberIndices[j]);
				}
				// update the distance matrix.
				for (int j = 0; j < clusters.Count; j++) {
					// Recomputes the distance from the merged curve to every cluster in both
					// directions, so the merged row and column stay symmetric; the entry for the
					// soon-removed cluster is dropped below.
					BottomUpCluster b = (BottomUpCluster) clusters[j];
					double curveToCurveDistance = Clustering.L2distance(b1Temp.averageCurve, b.averageCurve);
					b1Temp.distances[j] = curveToCurveDistance;
					b.distances[cindex1] = curveToCurveDistance;
				}

				// remove cluster 2
				clusters.RemoveAt(cindex2);
				// Removing column cindex2 from every remaining list keeps list indices aligned
				// with cluster positions; because cindex1 < cindex2, the merged cluster's index
				// does not shift.
				for (int j = 0; j < clusters.Count; j++) {
					BottomUpCluster b = (BottomUpCluster) clusters[j];
					b.distances.RemoveAt(cindex2);
				}
				
				// With three starting curves the first snapshot already has two clusters, since
				// states are recorded only after a merge; with four or more the list holds three,
				// two and one clusters.
				if (clusters.Count <= max_num_clusters) {
					// Add
					ArrayList evaluateListOfClusters = new ArrayList();
					for (int j = 0; j < clusters.Count; j++) {
						BottomUpCluster bb = (BottomUpCluster) clusters[j];
						// Copies are stored because the live clusters keep changing in later
						// merges.
						BottomUpCluster bCopy = bb.Copy(); 
						evaluateListOfClusters.Add(bCopy);
					}
					ListOfClusterings.Add(evaluateListOfClusters);
				}
			}
			return true;
		}


		/// <summary>
		/// Scores each recorded clustering by the summed mean within-cluster squared L2 distance,
		/// normalises by the last clustering, and picks the first clustering where moving to the
		/// next one raises the scatter by more than MIN_ELBOW_DROP relative to that next value. If
		/// no step exceeds it, the first (most clusters) is chosen.
		/// </summary>
		private static bool SelectBestClustering(ref double[][] data, ref ArrayList ListOfClusterings, ref ArrayList bestCluster, double MIN_ELBOW_DROP)
		{	
			double[] scatters = new double[ListOfClusterings.Count];
			for (int i =0; i < ListOfClusterings.Count; i++) {
				ArrayList temp = (ArrayList) ListOfClusterings[i];
				scatters[i] = 0;
				for (int j = 0; j < temp.Count; j++)
				{
					double avSum = 0;
					BottomUpCluster tempcluster = (BottomUpCluster) temp[j];
					// compute within scatter
					for (int k = 0; k < tempcluster.memberIndices.Count; k++) {
						avSum += Clustering.L2distance(data[(int) tempcluster.memberIndices[k]], tempcluster.averageCurve);
					}
					// Each cluster holds at least one member, so this division is never by zero.
					avSum /= tempcluster.memberIndices.Count;
					scatters[i] += avSum;
				}
			}

			// normalize
			for (int i = 0; i < scatters.Length; i++) {
				// Dividing by the final entry (the fewest-cluster snapshot, usually one cluster)
				// scales it to 100.
				scatters[i] = (scatters[i] / scatters[scatters.Length - 1]) * 100;
			}

			double[] drop_rates = new double[ListOfClusterings.Count - 1];
			for (int i = 0; i < scatters.Length - 1; i++) {
				// For scatters 10, 20 and 100 the rates are (20 - 10) / 20 = 0.5 and (100 - 20) /
				// 100 = 0.8; with a threshold of 0.6 the elbow is index 1.
				drop_rates[i] = (scatters[i+1] - scatters[i])/scatters[i+1];
			}

			// Defaults to index 0 when no rate exceeds the threshold.
			int elbow_point = 0;
			for(int i =0; i < drop_rates.Length; i++) {
				if (drop_rates[i] > MIN_ELBOW_DROP) {
					elbow_point = i;
					break;
				}
			}

			int bestClusteringIndex = elbow_point;
			bestCluster = (ArrayList) ListOfClusterings[bestClusteringIndex];
			
			return true;
		}

		/// <summary>
		/// Returns the squared Euclidean distance (no square root) over x's length; y must be at
		/// least as long.
		/// </summary>
		private static double L2distance(double[] x, double[] y) {
			double ret = 0.0;
			for (int i = 0; i < x.Length; i++)
			{
				ret += (x[i] - y[i]) * (x[i] - y[i]);
			}

			return ret;
		}		

		/// <summary>
		/// Predicts the three cluster centers from the means and found centers in polar form: the
		/// radius is fitted as one scale factor times the mean radius, and the angle as a line
		/// (slope and offset) in the mean angle. The fitted values are converted back to Cartesian
		/// points. Any exception, such as a null from an input that is not two elements long, makes
		/// the method return false and leaves the outputs untouched.
		/// </summary>
		public static bool PredictionOfClusterCenters(double[] meanXX, double[] meanXY, double[] meanYY,
			                                         double[] foundCenterXX, double[] foundCenterXY, double[] foundCenterYY,
			                                         ref double[] predictedXX, ref double[] predictedXY, ref double[] predictedYY)
		{
			try{
				double[] meanXXPolar = ConvertToPolarCoordinates(meanXX);
				double[] meanXYPolar = ConvertToPolarCoordinates(meanXY);
				double[] meanYYPolar = ConvertToPolarCoordinates(meanYY);
				double[] foundCenterXXPolar = ConvertToPolarCoordinates(foundCenterXX);
				double[] foundCenterXYPolar = ConvertToPolarCoordinates(foundCenterXY);
				double[] foundCenterYYPolar = ConvertToPolarCoordinates(foundCenterYY);	

				// Solve for the radius
				GeneralMatrix A1 = new GeneralMatrix(3, 1);
				// A1 is 3 x 1, so its pseudo-inverse times Y1 is the least-squares scale; mean
				// radii 1, 2, 3 and found radii 2, 4, 6 give scale 2.
				GeneralMatrix Y1 = new GeneralMatrix(3, 1);
				A1.Array[0][0] = meanXXPolar[1];
				A1.Array[1][0] = meanXYPolar[1];
				A1.Array[2][0] = meanYYPolar[1];
				Y1.Array[0][0] = foundCenterXXPolar[1];
				Y1.Array[1][0] = foundCenterXYPolar[1];
				Y1.Array[2][0] = foundCenterYYPolar[1];
				GeneralMatrix S1 = A1.Inverse() * Y1;

				// Solve for the angle
				GeneralMatrix A2 = new GeneralMatrix(3, 2);
				// The second column of ones lets the angle fit include an offset, so S2 holds
				// [slope, offset].
				GeneralMatrix Y2 = new GeneralMatrix(3, 1);
				A2.Array[0][0] = meanXXPolar[0];
				A2.Array[1][0] = meanXYPolar[0];
				A2.Array[2][0] = meanYYPolar[0];
				A2.Array[0][1] = 1;
				A2.Array[1][1] = 1;
				A2.Array[2][1] = 1;
				Y2.Array[0][0] = foundCenterXXPolar[0];
				Y2.Array[1][0] = foundCenterXYPolar[0];
				Y2.Array[2][0] = foundCenterYYPolar[0];
				GeneralMatrix S2 = A2.Inverse() * Y2;

				// Multiplying the design matrices by the fitted parameters gives the fitted radius
				// and angle for each of the three rows, in the order XX, XY, YY.
				GeneralMatrix estPolarCoordinates1 = A1 * S1;
				GeneralMatrix estPolarCoordinates2 = A2 * S2;
				double[] est1 = new double[2];
				double[] est2 = new double[2];
				double[] est3 = new double[2];
				est1[0] = estPolarCoordinates2.Array[0][0];
				est2[0] = estPolarCoordinates2.Array[1][0];
				est3[0] = estPolarCoordinates2.Array[2][0];
				est1[1] = estPolarCoordinates1.Array[0][0];
				est2[1] = estPolarCoordinates1.Array[1][0];
				est3[1] = estPolarCoordinates1.Array[2][0];

				// The single-point converter does not divide by radiusWeight, matching the
				// unweighted single-point polar values used above.
				predictedXX = ConvertToCartesianCoordinates(est1);
				predictedXY = ConvertToCartesianCoordinates(est2);
				predictedYY = ConvertToCartesianCoordinates(est3);

				return true;
				}
				catch{return false;}
		}

		/// <summary>
		/// This function computes the inverse covariance matrix 
		///	of the dataPoints contained in the sample. 
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double[,] InverseCovarianceMatrix2x2(double[][] data)
		{
			try{
				double sumX = 0.0;
				double sumY = 0.0;

				// Works on the raw sums of centred products, not divided by the row count, so the
				// result equals the inverse of the covariance matrix divided by the number of
				// rows.
				int rows = data.GetLength(0);
				int i;
				for (i=0; i<rows; i++)
				{
					sumX += data[i][0];
					sumY += data[i][1];
				}
				sumX = sumX / rows;
				sumY = sumY / rows;

				double sumXX = 0, sumYY = 0, sumXY = 0;
				int j;
				for (j = 0; j<rows; j++)
				{
					sumXX += (data[j][0] - sumX) * (data[j][0] - sumX);
					sumYY += (data[j][1] - sumY) * (data[j][1] - sumY);
					sumXY += (data[j][0] - sumX) * (data[j][1] - sumY);
				}
				double[,] retMat = new double[2,2];
				retMat[0,0] = 0;
				retMat[0,1] = 0;
				retMat[1,0] = 0;
				retMat[1,1] = 0;

				// Only a determinant above 1E-20 is inverted; a singular, negative or NaN
				// determinant (empty input gives NaN means) leaves the zero matrix.
				double det = sumXX * sumYY - sumXY * sumXY;
				double eps = 1E-20;
				if (det > eps) {
					retMat[0,0] =  sumYY / det;
					retMat[1,1] =  sumXX / det;
					retMat[0,1] = -sumXY / det;
					retMat[1,0] = -sumXY / det;
				}
		
				return retMat;
			}
			catch
			{
				// Any exception, for example a row shorter than two, also yields the zero matrix,
				// so callers must treat all zeros as "not invertible".
				double[,] retMat = new double[2,2];
				retMat[0,0] = 0;
				retMat[0,1] = 0;
				retMat[1,0] = 0;
				retMat[1,1] = 0;

				return retMat;
			}
		}

		/// <summary>
		/// Builds the 2x2 Pearson correlation matrix of a and b, with ones on the diagonal; b must
		/// be at least as long as a.
		/// </summary>
		public static double[,] ComputeCorrelationMatrix(double[] a, double[] b)
		{
			
			double sumA = 0.0;
			double sumB = 0.0;
			double sumASq = 0.0;
			double sumBSq = 0.0;
			double sumAB = 0.0;
			int numA = a.Length;

			for(int i = 0; i < numA; i++) {
				double valueA = a[i];
				double valueB = b[i];
				sumA += valueA;
				sumB += valueB;
				sumASq += valueA * valueA;
				sumBSq += valueB * valueB;
				sumAB += valueA * valueB;
			}

			double numberOfEntries = (double)a.Length;
			// Uses the one-pass form r = (Sab - Sa*Sb/n) / sqrt((Saa - Sa^2/n)(Sbb - Sb^2/n)); for
			// a = (1,2,3) and b = (2,4,6) this gives r = 1.
			double r = (sumAB - (sumA * sumB) / numberOfEntries) / Math.Sqrt((sumASq - (sumA * sumA) / numberOfEntries) * (sumBSq - (sumB * sumB) / numberOfEntries));

			double[,] retMat = new double[2,2];
			retMat[0,0] = 1;
			retMat[1,0] = r;
			retMat[0,1] = r;
			retMat[1,1] = 1;

			return retMat;
		}

		/// <summary>
		/// This function computes the inverse of a 2x2 matrix.
		/// A zero matrix is returned when the determinant is not positive.
		/// </summary>
		/// <param name="A"></param>
		/// <returns></returns>
		public static double[,] InverseMatrix2x2(double[,] A)
		{
			try{

				double[,] retMat = new double[2,2];
				retMat[0,0] = 0;
				retMat[0,1] = 0;
				retMat[1,0] = 0;
				retMat[1,1] = 0;

				// For a symmetric matrix this is the usual adjugate divided by the determinant;
				// for [[2,1],[1,2]] the determinant is 3 and the inverse is
				// [[2/3,-1/3],[-1/3,2/3]].
				double det = A[0,0] * A[1,1] - A[0,1] * A[1,0];
				double eps = 1E-20;
				// Matrices with a determinant at or below 1E-20 return the zero matrix, which
				// SquaredMahalanobisDistance recognises and reports as -1.
				if (det > eps) {
					retMat[0,0] =  A[1,1] / det;
					retMat[1,1] =  A[0,0] / det;
					retMat[0,1] = -A[1,0] / det;
					retMat[1,0] = -A[0,1] / det;
				}
				return retMat;
			}
			catch
			{
				double[,] retMat = new double[2,2];
				retMat[0,0] = 0;
				retMat[0,1] = 0;
				retMat[1,0] = 0;
				retMat[1,1] = 0;

				return retMat;
			}
		}

		/// <summary>
		/// Builds a 2x2 matrix from the singular value decomposition of A with each singular value
		/// replaced by its square root, then recombines it with the U and V factors.
		/// </summary>
		public static double[,] SquareRootMatrix2x2(double[,] A)
		{
			GeneralMatrix Gm = new GeneralMatrix(2,2);
			Gm.Array[0][0] = A[0,0];
			Gm.Array[0][1] = A[0,1];
			Gm.Array[1][0] = A[1,0];
			Gm.Array[1][1] = A[1,1];
		
			SingularValueDecomposition mySVD = new SingularValueDecomposition(Gm);
			GeneralMatrix Sigma = mySVD.S;
			// Only the diagonal of Sigma is changed; for A = diag(4, 9) the diagonal becomes 2 and
			// 3.
			Sigma.Array[0][0] = Math.Sqrt(Sigma.Array[0][0]);
			Sigma.Array[1][1] = Math.Sqrt(Sigma.Array[1][1]);

			GeneralMatrix Minv = mySVD.GetU() * Sigma * mySVD.GetV();
				
			double[,] retMat = new double[2,2];
			retMat[0,0] = Minv.Array[0][0];
			retMat[1,0] = Minv.Array[1][0];
			retMat[0,1] = Minv.Array[0][1];
			retMat[1,1] = Minv.Array[1][1];

			return retMat;
		}	

		/// <summary>
		/// Returns the principal axes of a 2x2 matrix as rows: row 0 is the eigenvector of the
		/// larger eigenvalue and row 1 that of the other, each scaled by the square root of its
		/// eigenvalue. For a covariance diag(4, 1) the rows are (2, 0) and (0, 1) up to sign.
		/// </summary>
		public static double[,] ComputeMajorMinorAxis(double[,] A)
		{
			GeneralMatrix Gm = new GeneralMatrix(2, 2);
			Gm.Array[0][0] = A[0,0];
			Gm.Array[0][1] = A[0,1];
			Gm.Array[1][0] = A[1,0];
			Gm.Array[1][1] = A[1,1];

			EigenvalueDecomposition evd = new EigenvalueDecomposition(Gm);
			GeneralMatrix ev = evd.D;
			GeneralMatrix evect = evd.GetV();
			double scale = 1;
			double[,] ret = new double[2,2];

			double e1sqrt;
			// Negative eigenvalues are clamped to zero length so that no square root of a negative
			// number is taken.
			if (ev.Array[0][0] >= 0)
				e1sqrt = Math.Sqrt(ev.Array[0][0]);
			else
				e1sqrt = 0;
			double e2sqrt;
			if (ev.Array[1][1] >= 0)
				e2sqrt = Math.Sqrt(ev.Array[1][1]);
			else
				e2sqrt = 0;

			// The branch swaps rows so that row 0 always holds the larger eigenvalue's axis,
			// whatever order the decomposition returns.
			if (ev.Array[0][0] > ev.Array[1][1]) {
				ret[0,0] = evect.Array[0][0] * e1sqrt * scale;
				ret[0,1] = evect.Array[1][0] * e1sqrt * scale;
				ret[1,0] = evect.Array[0][1] * e2sqrt * scale;
				ret[1,1] = evect.Array[1][1] * e2sqrt * scale;
			} else {
				ret[1,0] = evect.Array[0][0] * e1sqrt * scale;
				ret[1,1] = evect.Array[1][0] * e1sqrt * scale;
				ret[0,0] = evect.Array[0][1] * e2sqrt * scale;
				ret[0,1] = evect.Array[1][1] * e2sqrt * scale;
			}
			return ret;
		}

		public static double[,] PoolCovarianceMatrices(double[,] G, double[,] A, int Gsize, int Asize, double Gwt, double Awt)
		{
			double[,] Po = new double[2,2];
			Po[0,0] = 0;
			Po[1,0] = 0;
			Po[0,1] = 0;
			Po[1,1] = 0;
			if (Gwt * Gsize + Awt * Asize > 0) {
				Po[0,0] = (Gwt * Gsize * G[0,0] + Awt * Asize * A[0,0]) / (Gwt * Gsize + Awt * Asize);
				Po[1,0] = (Gwt * Gsize * G[1,0] + Awt * Asize * A[1,0]) / (Gwt * Gsize + Awt * Asize);
				Po[0,1] = (Gwt * Gsize * G[0,1] + Awt * Asize * A[0,1]) / (Gwt * Gsize + Awt * Asize);
				Po[1,1] = (Gwt * Gsize * G[1,1] + Awt * Asize * A[1,1]) / (Gwt * Gsize + Awt * Asize);
			} 
			return Po;
		}

		public static void CrossTalkDecorrelation(double[] a, double[] b, ref double[] aData, ref double[] bData) {
			// Transforms the samples with the square root of the inverse correlation of a and b;
			// both arrays are modified in place.
			double[,] correlation = ComputeCorrelationMatrix(a, b);
			double[,] inverse = Clustering.InverseMatrix2x2(correlation);
			double[,] squareRoot = Clustering.SquareRootMatrix2x2(inverse);
			// bData must be at least as long as aData, which sets the loop length.
			for (int i = 0, temp = aData.Length; i < temp; i++) {
				double newValuePart1 = (aData[i] * squareRoot[0, 0]) + (bData[i] * squareRoot[1, 0]);
				double newValuePart2 = (aData[i] * squareRoot[1, 0]) + (bData[i] * squareRoot[1, 1]);
				// Negative transformed values are clamped to 0, so outputs are never negative.
				if (newValuePart1 < 0) {
					newValuePart1 = 0;
				}
				if (newValuePart2 < 0) {
					newValuePart2 = 0;
				}
				aData[i] = newValuePart1;
				bData[i] = newValuePart2;
			}
		}

		/// <summary>
		/// Sums (a[i] - b[i])^2, each multiplied by weights[i] when weights is given; the loop runs
		/// over a's length, so b and weights must be at least that long.
		/// </summary>
		public static double SquaredEuclideanDistance(double[] a, double[] b, double[] weights)
		{
			double distance = 0.0;
			for(int i = 0; i < a.Length; i++) {
				if(weights == null)
				{
					distance += ((double)a[i] - (double)b[i]) * ((double)a[i] - (double)b[i]);
				}
				else
				{
					distance += weights[i] * ((double)a[i] - (double)b[i]) * ((double)a[i] - (double)b[i]);
				}
			}
			return distance;
		}

		/// <summary>
		/// Square root of the possibly weighted squared distance; with weights (1, 4), (0,0) to
		/// (1,1) gives sqrt(5).
		/// </summary>
		public static double EuclideanDistance(double[] a, double[] b, double[] weights)
		{
			double distance = SquaredEuclideanDistance(a, b, weights);
			distance = Math.Sqrt(distance);
			return distance;
		}

		/// <summary>
		/// weights is expected to be an inverse covariance matrix; null falls back to the plain
		/// squared Euclidean distance over all dimensions, while a matrix uses only the first two
		/// coordinates.
		/// </summary>
		public static double SquaredMahalanobisDistance(double[] a, double[] b, double[,] weights)
		{
			double distance = 0.0;
			if (weights == null)
			{
				for(int i = 0; i < a.Length; i++) {
					distance += ((double)a[i] - (double)b[i]) * ((double)a[i] - (double)b[i]);
				}
			}
			else if(weights[0,0] == 0 && weights[0,1] == 0 && weights[1,0] == 0 && weights[1,1] == 0)
			{
				// An all-zero matrix, which InverseMatrix2x2 returns for singular input, yields
				// the sentinel -1 instead of a distance.
				distance = -1;
			}
			else
			{
				double aCheese = a[0] - b[0];
				double bCheese = a[1] - b[1];
				distance = aCheese * weights[0,0] * aCheese + aCheese * (weights[0,1] + weights[1,0]) * bCheese + bCheese * weights[1,1] * bCheese;
			}

			return distance;
		}

		public static double MahalanobisDistance(double[] a, double[] b, double[,] weights)
		{
			double distance = SquaredMahalanobisDistance(a, b, weights);
			// The -1 sentinel is passed through unchanged rather than square-rooted.
			if (distance >= 0)
			{
				distance = Math.Sqrt(distance);
			}

			return distance;
		}

		/// <summary>
		/// Where points are not already assigned to groups with an index! We should be more
		///		generous in our Cluster assignments of points.
		/// </summary>
		/// <param name="cluster"></param>
		public static void AssignOutliersToClusters(ClusterInfo cluster)
		{
			// Only points labelled -1 are changed; labelled points keep their labels.
			for(int index = 0; index < cluster.numPoints; index++) {
				if ( cluster.pointLabels[index] == -1 )
				{
					// Distances use cluster.distanceWeights, and the nearest of the first
					// numSpecifiedClusters centers wins; on ties the lower index is kept because
					// of the strict comparison.
					double minimumDistance = Clustering.EuclideanDistance(cluster.dataPoints[index], cluster.clusterCenters[0], cluster.distanceWeights);
					int minimumDistanceIndex = 0;
					for(int j = 1; j < cluster.numSpecifiedClusters; j++) {
						double distance = Clustering.EuclideanDistance(cluster.dataPoints[index], cluster.clusterCenters[j], cluster.distanceWeights);
						if (distance < minimumDistance) {
							minimumDistance = distance;
							minimumDistanceIndex = j;
						}
					}
					cluster.pointLabels[index] = minimumDistanceIndex;
				}
			}
		}

		/// <summary>
		/// 
		/// When there are multiple clusters, identify the cluster each point
		/// belongs to and compute the intracluster compactness.  Note that the distances in
		/// point to point distance are weighted by the inverse variances of all the data points
		/// </summary>
		/// <param name="cluster"></param>
		/// <returns></returns>
		public static double ComputeWithinScatter(ClusterInfo cluster)
		{
			double ans = 0;

			// Weights each axis by the inverse variance over all points, so both coordinates
			// contribute on a common scale.
			double[,] phiD = CovarianceMatrix2x2(cluster.dataPoints);
			double[] distanceWeights = new double[2];
			distanceWeights[0] = 1.0 / phiD[0,0];
			distanceWeights[1] = 1.0 / phiD[1,1];

			// For each cluster the weighted distance is summed over every ordered pair of its
			// members (including a point with itself, which adds 0) and divided by the member
			// count; clusters without members add nothing.
			for(int i = 0; i < cluster.numSpecifiedClusters; i++)
			{
				double intraClusterDistance = 0;
				int numPoints = 0;
				for(int j = 0; j < cluster.numPoints; j++) {
					if(cluster.pointLabels[j] == i) {
						numPoints++;
						for(int k = 0; k < cluster.numPoints; k++) {
							if(cluster.pointLabels[k] == i) {
								double distance = Clustering.EuclideanDistance(cluster.dataPoints[j], cluster.dataPoints[k], distanceWeights);
								if(distance > 0)
								{
									intraClusterDistance += distance;
								}
								else
								{
									intraClusterDistance += 0;
								}
							}
						}
					}
				}

				if (numPoints > 0) {
					ans += intraClusterDistance/numPoints;
				}
			}

			// Halving removes the double count of ordered pairs: two points at distance d
			// contribute 2d / 2 = d, then 0.5 * d in total.
			ans = 0.5 * ans;
			
			return ans;
		}

		/// <summary>
		/// Unweighted variant of the within scatter that divides by the number of ordered pairs
		/// rather than by the member count.
		/// </summary>
		public static double ComputeWithinScatterPerPair(ClusterInfo cluster)
		{
			double ans = 0;

			for(int i = 0; i < cluster.numSpecifiedClusters; i++)
			{
				double intraClusterDistance = 0;
				int numPoints = 0;
				for(int j = 0; j < cluster.numPoints; j++) {
					if(cluster.pointLabels[j] == i) {
						for(int k = 0; k < cluster.numPoints; k++) {
							if(cluster.pointLabels[k] == i) {
								double distance = Clustering.EuclideanDistance(cluster.dataPoints[j], cluster.dataPoints[k], null);
								if( distance > 0)
								{
									intraClusterDistance += distance;
								}
								else
								{
									intraClusterDistance += 0;
								}
								// numPoints counts ordered pairs, so a cluster of two points at
								// distance d gives 2d / 4 = d / 2 before halving, and d / 4 in
								// total.
								numPoints++;
							}
						}
					}
				}

				if (numPoints > 0) {
					ans += intraClusterDistance/numPoints;
				}
			}

			ans = 0.5 * ans;

			return ans;
		}

		/// <summary>
		/// Generate a uniform random distribution over the data range.
		/// </summary>
		/// <param name="numDimensions">Number of dimensions</param>
		/// <param name="numPoints">Number of points</param>
		/// <param name="mean">Lower bound of each dimension</param>
		/// <param name="spread">Range of the data</param>
		/// <returns></returns>
		public static double[][] GenerateRandomData(int numDimensions, int numPoints, double[] mean, double[] spread)
		{
			// Each value is uniform in [mean[c], mean[c] + spread[c]) because NextDouble returns
			// values in [0, 1); mean and spread need numDimensions entries.
			double[][] data = new double[numPoints][];
			int i;
			for (i = 0; i < numPoints; i++) {
				data[i] = new double[numDimensions];
			}
			Random r = new Random();
			for (int row = 0; row < numPoints; row++) {
				for(int column = 0; column < numDimensions; column++) {
					double aRandomNumber = r.NextDouble();
					aRandomNumber = aRandomNumber * spread[column] + mean[column];
					data[row][column] = aRandomNumber;
				}
			}

			return data;

		}

		/// <summary>
		/// Returns the points of cluster c in the coordinates stored in cluster.dataPoints, sharing
		/// the row arrays; the result is empty when no point carries label c.
		/// </summary>
		private static double[][] ExtractSingleClusterCartesianData(ClusterInfo cluster, int c){
			int idx = 0;
			int i;
			for (i = 0; i < cluster.numPoints; i++)
				if (cluster.pointLabels[i] == c)
					idx++;

			double[][] dataPts = new double[idx][];
			idx = 0;
			for (i = 0; i < cluster.numPoints; i++) {
				if (cluster.pointLabels[i] == c) {
					dataPts[idx] = cluster.dataPoints[i];
					idx++;
				}
			}
			return dataPts;
		}

		/// <summary>
		/// Computes features of the ellipse described by the 2x2 covariance matrix of the data.
		/// 
		/// The major and minor axes are taken from the eigen decomposition of the
		/// covariance matrix. The area is the product of the axis lengths and the
		/// thinness measure is defined as (major-minor) / (major+minor).
		/// Both are zero when the covariance matrix is singular.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="area"></param>
		/// <param name="thinness"></param>
		private static void EllipseFeatures(double[][] data, ref double area, ref double thinness) {
			// Takes the area and thinness from the covariance ellipse of the given points.
			double[,] chordMatrix = Clustering.CovarianceMatrix2x2(data);
			double det = chordMatrix[0,0] * chordMatrix[1,1] - chordMatrix[1,0] * chordMatrix[0,1];
			// A determinant below 1e-10 in magnitude means the points lie almost on a line, and
			// both outputs are set to 0.
			if (Math.Abs(det) < 1e-10) {
				area = 0;
				thinness = 0;
				return;
			}
			double[,] U = Clustering.ComputeMajorMinorAxis(chordMatrix);

			// Row lengths of the axis matrix are the square roots of the eigenvalues; eigenvalues
			// 4 and 1 give m = 2 and n = 1.
			double m = U[0,0] * U[0,0] + U[0,1] * U[0,1];
			double n = U[1,0] * U[1,0] + U[1,1] * U[1,1];
			m = Math.Sqrt(m);
			n = Math.Sqrt(n);
			area = m * n;

			// For m = 2 and n = 1 the area is 2 and the thinness (2 - 1) / (2 + 1) = 1/3; a circle
			// gives thinness 0.
			thinness = (m - n) / (m + n);
		}

		/*
		* This function performs 4 tests to assess whether a given clustering could be
		* a valid one amongst the losing and WS clusterings
		* 
		* Test 1: the clusters must have a minimum number of samples to be valid
		* Test 2: the cluster centers must be separated in angle by at least angleSeparationThreshold
		* Test 3: the clusters should not overlap on the angle scale (amount of overlap dictated by angleSeparationThreshold)
		* Test 4: if their angles are close to each other then the clusters should not be normally distributed
		* 
		* clusterings that do not satisfy these conditions are labeled invalid
		* invalid clusters are rejected as false positives
		* 
		* invalid clusters are a signal of perfect ellipse clusters or NTC clusters across the 10-45-80 line
		* 
		*/
		public static double ValidCluster(ClusterInfo cluster, ClusterInfo clusterCart, double angleSeparationThreshold) {

			// Test 1 
			const double minPopulationSize = 1;
			// cluster holds the polar points, with angle at index 0, and clusterCart the same
			// points in Cartesian form with matching order; labels are read from cluster only.
			// valid starts true and any failing test clears it, and the returned value sums the
			// Hotelling statistics of adjacent cluster pairs.
			bool valid = true;
			double sumofOverlapping = 0.0;
			for (int i = 0; i < cluster.numSpecifiedClusters; i++) {
				int location = 0;
				for (int j = 0; j < cluster.numPoints; j++) {
					if (cluster.pointLabels[j] == i) {
						location = location + 1;
					}
				}

				// Test 1: with a minimum of 1, a cluster fails only when no point carries its
				// label.
				if (location < minPopulationSize)
				{
					valid = false;
				}
			}

			// Not Gaussian measures which will be used to assess if a cluster is Gaussian
			double[] area = new double[cluster.numSpecifiedClusters];
			// Area and thinness are filled only when every cluster has a member; clusters with two
			// or fewer points keep 0.
			double[] thinness = new double[cluster.numSpecifiedClusters];
			if (valid) {
				for (int i = 0; i < cluster.numSpecifiedClusters; i++) {

					int location = 0;
					int j;
					for (j = 0; j < cluster.numPoints; j++) {
						if (cluster.pointLabels[j] == i) {
							location = location + 1;
						}
					}

					double[][] clusterdataPointsCart = new double[location][];
					int index = 0;
					for (j = 0; j < cluster.numPoints; j++)
					{
						if (cluster.pointLabels[j] == i) {
							clusterdataPointsCart[index] = clusterCart.dataPoints[j];
							index = index + 1;
						}
					}
					
					double area1 = 0.0;
					double thinness1 = 0.0;
					if (location > 2) {
						Clustering.EllipseFeatures(clusterdataPointsCart, ref area1, ref thinness1);
					}
					area[i] = area1;
					thinness[i] = thinness1;
				}
			}

			// Test 2 and 3
			double[] clusterCenterAngles = new double[cluster.numSpecifiedClusters];
			// clusterIndex travels with the sort, so after sorting clusterIndex[i] is the label of
			// the cluster with the i-th smallest center angle.
			int[] clusterIndex = new int[cluster.numSpecifiedClusters]; 
			for (int i = 0; i < cluster.numSpecifiedClusters; i++) {
				clusterCenterAngles[i] = cluster.clusterCenters[i][0];
				clusterIndex[i] = i;
			}

			Array.Sort(clusterCenterAngles, clusterIndex);
			for (int i = 0; i < cluster.numSpecifiedClusters-1; i++) {

				double temp = angleSeparationThreshold;
				// Test 2: adjacent center angles must differ by at least the threshold; with
				// threshold 10, centers at 20 and 28 degrees fail.
				if (clusterCenterAngles[i+1]-clusterCenterAngles[i] < temp)
				{
					valid = false;
				}
			}

			// create three clusterThresholds to be used
			double[] clusterThresholds = new double[3];
			// Band limits in degrees used by ClusterBasedOnAngles to place a center angle in band
			// 0, 1 or 2.
			clusterThresholds[0] = 10;
			clusterThresholds[1] = 45;
			clusterThresholds[2] = 80;

			// compute PhiD
			double[,] phiD = Clustering.CovarianceMatrix2x2(clusterCart.dataPoints);
			
			// Tests 3 and 4 compare each pair of clusters adjacent in angle, using the sorted
			// labels from above.
			for (int i = 0; i < cluster.numSpecifiedClusters-1; i++) {

				// apply test 3
				int cluster1 = clusterIndex[i];
				int cluster2 = clusterIndex[i+1];

				
				// The member counts size the per-pair arrays exactly before they are filled.
				int size1 = 0; int size2 = 0;
				int k;
				for (k = 0; k < cluster.numPoints; k++) {
					if (cluster.pointLabels[k] == cluster1) {
						size1++;
					}
					if (cluster.pointLabels[k] == cluster2) {
						size2++;
					}
				}

				double[] cluster1Ratio = new double[size1];
				double[][] pts1 = new double[size1][];
				double[] cluster2Ratio = new double[size2];
				double[][] pts2 = new double[size2][];
				int index1 = 0;
				int index2 = 0;
				for (k = 0; k < cluster.numPoints; k++) {
					if (cluster.pointLabels[k] == cluster1) {
						pts1[index1] = new double[2];
						// Cartesian coordinates are divided by the variance of that axis over all
						// points before the Hotelling test.
						pts1[index1][0] = clusterCart.dataPoints[k][0] / phiD[0,0];
						pts1[index1][1] = clusterCart.dataPoints[k][1] / phiD[1,1];
						// The t test compares the angles (polar index 0) of the two clusters.
						cluster1Ratio[index1++] = cluster.dataPoints[k][0];
					}
					if (cluster.pointLabels[k] == cluster2) {
						pts2[index2] = new double[2];
						pts2[index2][0] = clusterCart.dataPoints[k][0] / phiD[0,0];
						pts2[index2][1] = clusterCart.dataPoints[k][1] / phiD[1,1];
						cluster2Ratio[index2++] = cluster.dataPoints[k][0];
					}
				}

				// Both flags start true; a test that returns -1 for a sample with fewer than 2
				// points leaves its flag true.
				bool significant = true;
				double studentTstat = StudentTtest(cluster1Ratio, cluster2Ratio, ref significant);
				bool significantHotelling = true;
				double hotellingT2stat = Clustering.HotellingT2test(pts1, pts2, ref significantHotelling);
				// A -1 from a small sample is added as well, so the sum can fall below zero.
				sumofOverlapping += hotellingT2stat;
				Array.Sort(cluster1Ratio);
				Array.Sort(cluster2Ratio);
				
				// After sorting, the gap between the lowest angle of the upper cluster and the
				// highest angle of the lower cluster must reach the threshold; angles 40..52 and
				// 58..70 with threshold 10 have a gap of 6 and are not separated.
				bool separated = true;
				if ((cluster1Ratio.Length >= 1) && (cluster2Ratio.Length >= 1))
				{
					if (cluster2Ratio[0] - cluster1Ratio[cluster1Ratio.Length-1] < angleSeparationThreshold) {
						separated = false;
					}
				} 
				

				// Test 3 fails a pair only when the angle ranges are not separated, a test
				// returned a positive statistic with its flag set, and the centers are less than
				// three thresholds apart; such a pair skips test 4.
				if (! (separated)
					&& (( (studentTstat > 0) && significant ) || ((hotellingT2stat > 0) && significantHotelling)) ) {
					// clusters too close to each other and not significantly different, so reject as false cluster
					if (clusterCenterAngles[i+1]-clusterCenterAngles[i] < 3.0 * angleSeparationThreshold) {
						valid = false;
						continue;
					}
				} 
				
				// apply test 4
				int cIdx = ClusterBasedOnAngles(clusterCenterAngles[i], clusterThresholds);
				int cIdx2 = ClusterBasedOnAngles(clusterCenterAngles[i+1], clusterThresholds);
				// Test 4 applies only when both centers fall in the same angle band; it then fails
				// when either flag is set and the centers are less than 1.35 thresholds apart.
				if (cIdx == cIdx2)
				{
					if (significantHotelling || significant) {
						if (clusterCenterAngles[i+1]-clusterCenterAngles[i] < 1.35 * angleSeparationThreshold) {
							valid = false;
						}
					}
				}
			}
			// The result is written to both objects; FindNumberOfClustersAngleBased reads it from
			// the Cartesian one.
			cluster.valid = valid;
			clusterCart.valid = valid;
			return sumofOverlapping;
		}

		/// <summary>
		/// From the maximum number of clusters to the minimum number of clusters,
		/// we assess if these clusterings are valid.
		/// 
		/// The first clustering that is valid is automatically accepted.
		/// </summary>
		/// <param name="cluster"></param>
		public static void FindNumberOfClustersAngleBased(ref ClusterInfo cluster)
		{
			// Falls back to one cluster when no tested count passes ValidCluster.
			int autoClustering = 1;
			// The Cartesian copy is built once; ValidCluster reads its points while taking labels
			// from cluster, so only cluster's labels change between iterations.
			ClusterInfo dataPointsCart = cluster.ConvertToCartesian();
			// Tries counts from numMaxClusters down to numMinClusters + 1; numMinClusters itself
			// is never clustered here.
			for (int i = cluster.numMaxClusters; i >= cluster.numMinClusters + 1; --i) {
				kMeansClusteringAlgo kmeansAlgo = new kMeansClusteringAlgo();
				cluster.numSpecifiedClusters = i;
				kmeansAlgo.Cluster = cluster;
				kmeansAlgo.RunSeveralTimes(50);
				
				// The threshold of 10 is in degrees, matching the polar angle at index 0.
				Clustering.ValidCluster(cluster, dataPointsCart, 10);
				if(dataPointsCart.valid)
				{
					autoClustering = i;
					break;
				}
			}

			// Both the automatic and the specified count are set to the chosen value, so later
			// calls use it.
			cluster.numAutoClusters = autoClustering;
			cluster.numSpecifiedClusters = autoClustering;
		}

		public static void ComputeClusteringConfidence(ClusterInfo cluster)
		{
			// Compares the within scatter of the clustering with that of a single cluster made of
			// an evenly spaced 7 x 7 grid spanning the data's x and y ranges.
			double targetVariance = ComputeWithinScatter(cluster);
			
			// Row 0 seeds the minimum and maximum, so dataPoints must not be empty.
			double minX = cluster.dataPoints[0][0];
			double minY = cluster.dataPoints[0][1];
			double maxX = cluster.dataPoints[0][0];
			double maxY = cluster.dataPoints[0][1];
			
			for (int i = 0; i < cluster.numPoints; i++) {
				if (cluster.dataPoints[i][0] < minX) {
					minX = cluster.dataPoints[i][0];
				}
				if (cluster.dataPoints[i][1] < minY) {
					minY = cluster.dataPoints[i][1];
				}
				if (cluster.dataPoints[i][0] > maxX) {
					maxX = cluster.dataPoints[i][0];
				}
				if (cluster.dataPoints[i][1] > maxY) {
					maxY = cluster.dataPoints[i][1];
				}
			}
			
			int Nx = 7; int Ny = 7;
			// Six steps cover each range, so for x from 0 to 12 the grid x values are 0, 2, ...,
			// 12.
			double dx = ((double) (maxX - minX) / (Nx-1));
			double dy = ((double) (maxY - minY) / (Ny-1));
			ClusterInfo newCluster = new ClusterInfo();
			double[][] newData = new double[Nx*Ny][];
			int i5;
			for (i5 = 0; i5 < Nx*Ny; i5++) {
				newData[i5] = new double[2];
			}
			for (int i = 0; i < Nx; i++) {
				for (int j = 0; j < Ny; j++) {
					// Grid coordinates start at 0, not at minX or minY; only the extent of the
					// data is used.
					newData[i*Ny+j][0] = i * dx;
					newData[i*Ny+j][1] = j * dy;
				}
			}
			
			newCluster.dataPoints = newData;
			newCluster.numSpecifiedClusters = 1;
			for (i5  = 0; i5 < Nx*Ny; i5++) {
				// Assumes the new ClusterInfo already has a pointLabels array of at least 49
				// entries.
				newCluster.pointLabels[i5] = 0;
			}
			
			double newVariance = ComputeWithinScatter(newCluster);
			// A grid scatter of 50 and a data scatter of 10 give (50 - 10) / 50 * 100 = 80.
			double conf = (newVariance - targetVariance) / newVariance * 100;
			// The confidence never goes below 2, even when the data is more spread out than the
			// grid.
			conf = Math.Max(2, conf);
			
			cluster.clusterConfidence = conf;
		}
		
		// Main module to compute NTC corruption on the fly.
		// Compute if NTC data was correctly measured.
		public static bool DetectBadDataOrBadNTC(ClusterInfo cluster, double[][] NTCdata) {
			// Reports bad data when any NTC point is nearer to a cluster center than to the
			// origin, or when any two cluster ellipses overlap by EllipseOverlap2.
			bool bad = false;
			for (int i = 0; i < NTCdata.GetLength(0); i++) {
				double minDist = 1E+49;
				for (int j = 0; j < cluster.numSpecifiedClusters; j++) {
					double dist = Clustering.EuclideanDistance(NTCdata[i], cluster.clusterCenters[j],null);
					if (dist < minDist) {
						minDist = dist;
					}
				}
				// Distances are unweighted Euclidean in the coordinates of the centers and the NTC
				// data.
				double[] ntc = {0,0};
				double distNTC= Clustering.EuclideanDistance(NTCdata[i], ntc, null);
				if (minDist < distNTC) {
					bad = true;
				}
			}
			
			// Axes come from each cluster's covariance; the outer loop stops one short because
			// every pair is handled by the inner loop.
			for(int i = 0; i < cluster.numSpecifiedClusters - 1; i++) {
				double[][] dataPts1 = ExtractSingleClusterCartesianData(cluster, i);
				double[,] cov1 = CovarianceMatrix2x2(dataPts1);
				double[,] axis1 = ComputeMajorMinorAxis(cov1);
				for (int j = i+1; j < cluster.numSpecifiedClusters; j++) {
					double[][] dataPts2 = ExtractSingleClusterCartesianData(cluster, j);
					double[,] cov2 = CovarianceMatrix2x2(dataPts2);
					double[,] axis2 = ComputeMajorMinorAxis(cov2);
					if (EllipseOverlap2(axis1, axis2, cluster.clusterCenters[i], cluster.clusterCenters[j])) {
						bad = true;
					}
				}
			} 
			return bad;
		}
		
		// sums how far the cluster ellipses overlap each other and the origin
		public static double ClusterOverlapAmount(ClusterInfo cluster) {
			// Adds, for clusters 0 to numSpecifiedClusters - 2, the depth at which the origin lies
			// in that cluster's ellipse, plus the larger sampled overlap of every cluster pair.
			double amount = 0;
			for (int i = 0; i < cluster.numSpecifiedClusters - 1; i++) {
				double[][] dataPts1 = ExtractSingleClusterCartesianData(cluster, i);
				double[,] cov1 = CovarianceMatrix2x2(dataPts1);
				double[,] axis1 = ComputeMajorMinorAxis(cov1);
				double[] ntc = {0,0};
				amount += PointInsideTheEllipse(axis1, cluster.clusterCenters[i], ntc);
				for (int j = i+1; j < cluster.numSpecifiedClusters; j++) {
					double[][] dataPts2 = ExtractSingleClusterCartesianData(cluster, j);
					double[,] cov2 = CovarianceMatrix2x2(dataPts2);
					double[,] axis2 = ComputeMajorMinorAxis(cov2);
					double decrement = 0;
					MoreExactEllipseOverlap2(axis1, axis2, cluster.clusterCenters[i], cluster.clusterCenters[j], out decrement);
					amount += decrement;
				}
			} 
			return amount;
		}
		
		public static bool EllipseOverlap(double[,] axisXX, double[,] axisXY, double[,] axisYY,
			                                 double[] centerXX, double[] centerXY, double[] centerYY) {
			// Checks the pairs XX-XY, XX-YY and XY-YY in turn and stops at the first overlap.
			bool overlap = false;
			overlap = EllipseOverlap2(axisXX, axisXY, centerXX, centerXY);
			if (!overlap) {
				overlap = EllipseOverlap2(axisXX, axisYY, centerXX, centerYY);
				if (!overlap) {
					overlap = EllipseOverlap2(axisXY, axisYY, centerXY, centerYY);
				}
			}

			return overlap;
		}

		public static bool EllipseOverlap2(double[,] axis, double[,] axis1, double[] cen, double[] cen1){
			bool overlap = false;

			// Row 0 of an axis matrix is the major axis and row 1 the minor one, so l and m are
			// the major and minor lengths.
			double l1 = axis[0,0] * axis[0,0] + axis[0,1] * axis[0,1];
			double m1 = axis[1,0] * axis[1,0] + axis[1,1] * axis[1,1];
			l1 = Math.Sqrt(l1);
			m1 = Math.Sqrt(m1);

			double l2 = axis1[0,0] * axis1[0,0] + axis1[0,1] * axis1[0,1];
			double m2 = axis1[1,0] * axis1[1,0] + axis1[1,1] * axis1[1,1];
			l2 = Math.Sqrt(l2);
			m2 = Math.Sqrt(m2);

			double distance = Clustering.EuclideanDistance(cen, cen1, null);
			// Overlap is declared when the centers are closer than the larger minor-axis length;
			// minor lengths 1 and 2 with centers 1.5 apart overlap.
			if (distance < Math.Max(m1, m2)) {
				overlap = true;
			}
			return overlap;
		}

		/// <summary>
		/// Check overlap amount using sampling points in the family of ellipses
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="axis1"></param>
		/// <param name="cen"></param>
		/// <param name="cen1"></param>
		/// <returns></returns>
		public static bool MoreExactEllipseOverlap2(double[,] axis, double[,] axis1, double[] cen, double[] cen1, out double overlapAmount){
			
			bool overlap = false;
			overlapAmount = 0.0;
			// Samples lie at three times the axis vectors from the center, matching the scale of 3
			// used by PointInsideTheEllipse.
			double eps = 3;
			double[] point = new double[2];
			double overlapAmount1 = 0.0;
			// For each ellipse the two ends of both axes and its center are tested against the
			// other ellipse, and the depths are summed.
			point[0] = cen[0] - axis[0,0]*eps;
			point[1] = cen[1] - axis[0,1]*eps;
			overlapAmount1 += Clustering.PointInsideTheEllipse(axis1, cen1, point);
			point[0] = cen[0] + axis[0,0]*eps;
			point[1] = cen[1] + axis[0,1]*eps;
			overlapAmount1 += Clustering.PointInsideTheEllipse(axis1, cen1, point);
			point[0] = cen[0] - axis[1,0]*eps;
			point[1] = cen[1] - axis[1,1]*eps;
			overlapAmount1 += Clustering.PointInsideTheEllipse(axis1, cen1, point);
			point[0] = cen[0] + axis[1,0]*eps;
			point[1] = cen[1] + axis[1,1]*eps;	
			overlapAmount1 += Clustering.PointInsideTheEllipse(axis1, cen1, point);
			overlapAmount1 += Clustering.PointInsideTheEllipse(axis1, cen1, cen);

			double overlapAmount2 = 0.0;
			point[0] = cen1[0] - axis1[0,0]*eps;
			point[1] = cen1[1] - axis1[0,1]*eps;
			overlapAmount2 += Clustering.PointInsideTheEllipse(axis, cen, point);
			point[0] = cen1[0] + axis1[0,0]*eps;
			point[1] = cen1[1] + axis1[0,1]*eps;
			overlapAmount2 += Clustering.PointInsideTheEllipse(axis, cen, point);
			point[0] = cen1[0] - axis1[1,0]*eps;
			point[1] = cen1[1] - axis1[1,1]*eps;
			overlapAmount2 += Clustering.PointInsideTheEllipse(axis, cen, point);
			point[0] = cen1[0] + axis1[1,0]*eps;
			point[1] = cen1[1] + axis1[1,1]*eps;	
			overlapAmount2 += Clustering.PointInsideTheEllipse(axis, cen, point);
			overlapAmount2 += Clustering.PointInsideTheEllipse(axis, cen, cen1);

			// The larger of the two directed sums is reported, and any positive amount counts as
			// overlap.
			overlapAmount = Math.Max(overlapAmount1, overlapAmount2);
			
			if (overlapAmount > 0) {
				overlap = true;
			}
			return overlap;
		}
		
		/// <summary>
		/// Returns how deep point lies in the ellipse given by the axis rows scaled by 3: 2a / (d1
		/// + d2) - 1, where a is the scaled semi-major length and d1, d2 are distances to the foci.
		/// It is 0 on or outside the boundary.
		/// </summary>
		private static double PointInsideTheEllipse(double[,] axis, double[] cen, double[] point) {
			double out1 = 0;
			double eps = 3;
			
			double l1 = Math.Sqrt(axis[0,0] * axis[0,0] + axis[0,1] * axis[0,1]);
			double m1 = Math.Sqrt(axis[1,0] * axis[1,0] + axis[1,1] * axis[1,1]);
			// The ellipse is three times the axis lengths; for covariance axes that is three
			// standard deviations.
			l1 = l1 * eps; m1 = m1 * eps; // eps controls size of ellipse
			// Returns 0 when row 0 is shorter than row 1, since the focus distance would need the
			// square root of a negative number.
			if (l1 * l1 - m1 * m1 < 0) {
				return 0;
			}
			double fFocus = Math.Sqrt(l1 * l1 - m1 * m1);
			if (l1 == 0) {
				return 0;
			}
			// Eccentricity places the foci at fFocus from the center along row 0: axis * eps has
			// length a, and times ecc it has length fFocus.
			double ecc = fFocus / l1;

			double[] focus1 = new double[2];
			double[] focus2 = new double[2];
			focus1[0] = cen[0] - axis[0,0] * eps * ecc;
			focus1[1] = cen[1] - axis[0,1] * eps * ecc;
			focus2[0] = cen[0] + axis[0,0] * eps * ecc;
			focus2[1] = cen[1] + axis[0,1] * eps * ecc;
			double meas1 = Clustering.EuclideanDistance(point, focus1, null);
			double meas2 = Clustering.EuclideanDistance(point, focus2, null);
			// For axes (1, 0) and (0, 0.6), a = 3, b = 1.8 and the focus distance is 2.4; at the
			// center d1 + d2 = 4.8, so the depth is 6 / 4.8 - 1 = 0.25.
			out1 = 2 * l1/(meas1 + meas2);
			out1 -= 1;
			out1 = Math.Max(0, out1);
			return out1;
		}

		/// <summary>
		/// Computes the call confidence of every point from its weighted distances to all
		/// cluster centers. Outliers and NTC points get a confidence of 2.
		/// </summary>
		/// <param name="cluster"></param>
		public static void ComputeAutoCallConfidence(ClusterInfo cluster)
		{
			// Fills callConfidence for every point from inverse-variance weighted distances to all
			// centers; labels other than Outlier and CallNTC must be below numSpecifiedClusters
			// because they index the distance table.
			double[,] distances = new double[cluster.numPoints, cluster.numSpecifiedClusters];
			double[,] phiD = CovarianceMatrix2x2(cluster.dataPoints);
			double[] distanceWeights = new double[2];
			distanceWeights[0] = 1.0 / phiD[0,0];
			distanceWeights[1] = 1.0 / phiD[1,1];

			for (int i = 0; i < cluster.numSpecifiedClusters; i++) {
				for (int j = 0; j < cluster.numPoints; j++) {
					distances[j, i] = Clustering.EuclideanDistance(cluster.dataPoints[j], cluster.clusterCenters[i], distanceWeights);
				}
			}

			double power = 2;
			for (int i = 0; i < cluster.numPoints; i++) {
				// The CallTypes values -1 and 3 are compared with raw labels, so label 3 is
				// treated as NTC even when a fourth cluster exists.
				if (cluster.pointLabels[i] != (int) CallTypes.Outlier && cluster.pointLabels[i] != (int) CallTypes.CallNTC) {
					double ownDistance = distances[i, cluster.pointLabels[i]];
					double membership;
					if (ownDistance < 0) {
						membership = 1;
					} else {
						double sum = 0;
						for (int k = 0; k < cluster.numSpecifiedClusters; k++) {
							double ratio = 0;
							// A point on a center that is also its own center contributes 1;
							// another center at distance 0 while the own distance is positive
							// contributes 0.
							if (distances[i, k] == 0 && ownDistance == 0) {
								ratio = 1;
							} else if (distances[i, k] > 0) {
								ratio = ownDistance / distances[i, k];
							}
							ratio = Math.Pow(ratio, power);
							sum += ratio;
						}
						// Membership is 1 over the sum of squared distance ratios; own distance 1
						// with others 2 and 3 gives 1 / (1 + 0.25 + 0.111) = about 73.5 percent.
						membership = 1 / sum;
					}
					membership = Math.Min(1, membership);
					membership = Math.Max(0, membership);
					cluster.callConfidence[i] = membership * 100;
				} else {
					// Outliers and NTC points get a fixed confidence of 2.
					cluster.callConfidence[i] = 2;
				}
			}
		}

		public static Clustering.QuadrantCallTypes RecomputeAutoCalls(double x, double y, double[] centerXX, double[] centerXY, double[] centerYY, double[,] covXX, double[,] covXY, double[,] covYY)
		{
			double[] point = {x, y};
			// Distances are squared in unweighted polar space, mixing degrees and radius on one
			// scale through the single-point converter.
			double distXX = SquaredEuclideanDistance(ConvertToPolarCoordinates(point), ConvertToPolarCoordinates(centerXX), null);
			double distXY = SquaredEuclideanDistance(ConvertToPolarCoordinates(point), ConvertToPolarCoordinates(centerXY), null);
			double distYY = SquaredEuclideanDistance(ConvertToPolarCoordinates(point), ConvertToPolarCoordinates(centerYY), null);

			QuadrantCallTypes call = QuadrantCallTypes.Other;
			// A strict minimum picks XX or XY; every tie and every other case falls to Call01.
			if (distXX < distXY && distXX < distYY) {
				call = QuadrantCallTypes.Call10;
			} else if (distXY < distXX && distXY < distYY) {
				call = QuadrantCallTypes.Call11;
			} else {
				call = QuadrantCallTypes.Call01;
			}
			return call;
		}

		public static double AverageAutoCallConfidence(ClusterInfo cluster)
		{
			double sum = 0;
			for (int i = 0; i < cluster.numPoints; i++) {
				int label = cluster.pointLabels[i];
				// Outlier and NTC points add nothing but still count in the divisor below, which
				// lowers the average.
				if (label != (int) CallTypes.Outlier && label != (int) CallTypes.CallNTC) {
					double membership = AverageFuzzyMembership(cluster.dataPoints[i], label, cluster.clusterCenters);
					sum += membership;
				}
			}
			double average = sum / cluster.numPoints;
			return average;
		}

		/// <summary>
		/// Returns the fuzzy membership of pt in the given cluster on a 0 to 100 scale, with power
		/// 2 over unweighted Euclidean distances to all centers.
		/// </summary>
		public static double AverageFuzzyMembership(double[] pt, int cluster, double[][] centers)
		{
			int numCenters = centers.GetLength(0);
			double[] distances = new double[numCenters];
			for (int i = 0; i < numCenters; i++) {
				double[] center = centers[i];
				distances[i] = EuclideanDistance(pt, center, null);
			}
			double ownDistance = distances[cluster];

			double membership;
			if (ownDistance < 0) {
				membership = 0;
			} else {
				double power = 2;
				double sum = 0;
				for (int k = 0; k < numCenters; k++) {
					// The own term is always 1 when the own distance is positive, so the
					// membership is at most 1 before scaling.
					sum += Math.Pow(ownDistance / distances[k], power);
				}
				// A sum that is not positive, including NaN, gives membership 0.
				if (sum > 0) {
					membership = 1 / sum;
				} else {
					membership = 0;
				}
				membership = Math.Min(1, membership);
				membership = Math.Max(0, membership);
				membership *= 100;
			}
			return membership;
		}

		public static double AutoCallConfidenceBasedOnCenters(double x, double y, int cluster, double[] centerXX, double[] centerXY, double[] centerYY, double[,] covXX, double[,] covXY, double[,] covYY)
		{
			// Averages a polar-distance and a Cartesian-distance confidence, both with power 3.
			double polarConfidence = CalculateConfidenceBasedOnCenters(x, y, cluster, centerXX, centerXY, centerYY, covXX, covXY, covYY, 1, 3);
			double cartesianConfidence = CalculateConfidenceBasedOnCenters(x, y, cluster, centerXX, centerXY, centerYY, covXX, covXY, covYY, 2, 3);
			double confidence = 0.5 * polarConfidence + 0.5 * cartesianConfidence;
			return confidence;
		}

		public static double AutoCallConfidenceBasedOnCenters(double x, double y, int cluster, double[] centerXX, double[] centerXY, double[] centerYY, double[,] covXX, double[,] covXY, double[,] covYY, bool validXX, bool validXY, bool validYY)
		{
			int numValid = 0;
			if (validXX) {
				numValid++;
			}
			if (validXY) {
				numValid++;
			}
			if (validYY) {
				numValid++;
			}
			// No valid center gives 0 and a single valid center gives 100 without any distance
			// computation.
			if (numValid == 0) {
				return 0;
			}
			if (numValid == 1) {
				return 100;
			}

			double confidence = 0;
			if (numValid == 3) {
				double polarConfidence = CalculateConfidenceBasedOnCenters(x, y, cluster, centerXX, centerXY, centerYY, covXX, covXY, covYY, 1, 3);
				double cartesianConfidence = CalculateConfidenceBasedOnCenters(x, y, cluster, centerXX, centerXY, centerYY, covXX, covXY, covYY, 2, 3);
				confidence = 0.5 * polarConfidence + 0.5 * cartesianConfidence;
			} else if (numValid == 2) {
				// With exactly two valid centers the restricted overload leaves the invalid one
				// out of the sum.
				double polarConfidence = CalculateConfidenceBasedOnCenters(x, y, cluster, centerXX, centerXY, centerYY, covXX, covXY, covYY, 1, 3, validXX, validXY, validYY);
				double cartesianConfidence = CalculateConfidenceBasedOnCenters(x, y, cluster, centerXX, centerXY, centerYY, covXX, covXY, covYY, 2, 3, validXX, validXY, validYY);
				confidence = 0.5 * polarConfidence + 0.5 * cartesianConfidence;
			}
			return confidence;
		}

		/// <summary>
		/// Computes a membership confidence of the point (x, y) for the given cluster.
		/// method 1 uses polar distances, method 2 cartesian distances and
		/// method 3 squared Mahalanobis distances.
		/// </summary>
		private static double CalculateConfidenceBasedOnCenters(double x, double y, int cluster, double[] centerXX, double[] centerXY, double[] centerYY, double[,] covXX, double[,] covXY, double[,] covYY, int method, double dpower)
		{
			// Measures the point's distance to the three centers by the chosen method and returns
			// 100 / sum of (own / other)^power, clamped to 0 to 100; cluster 0, 1 and 2 select XX,
			// XY and YY as the own center.
			double[] point = {x, y};
			double distXX = 0;
			double distXY = 0;
			double distYY = 0;
			// Any other method leaves all distances 0, so the own distance is 0, each term is 1,
			// and the result is 33.3.
			switch (method) {
				case 1:
					distXX = EuclideanDistance(ConvertToPolarCoordinates(point), ConvertToPolarCoordinates(centerXX), null);
					distXY = EuclideanDistance(ConvertToPolarCoordinates(point), ConvertToPolarCoordinates(centerXY), null);
					distYY = EuclideanDistance(ConvertToPolarCoordinates(point), ConvertToPolarCoordinates(centerYY), null);
					break;
				case 2:
					distXX = EuclideanDistance(point, centerXX, null);
					distXY = EuclideanDistance(point, centerXY, null);
					distYY = EuclideanDistance(point, centerYY, null);
					break;
				case 3:
					distXX = SquaredMahalanobisDistance(point, centerXX, InverseMatrix2x2(covXX));
					distXY = SquaredMahalanobisDistance(point, centerXY, InverseMatrix2x2(covXY));
					distYY = SquaredMahalanobisDistance(point, centerYY, InverseMatrix2x2(covYY));
					break;
			}

			// A cluster index outside 0..2 keeps -1 and gives confidence 0.
			double ownDistance = -1;
			if (cluster == 0) {
				ownDistance = distXX;
			} else if (cluster == 1) {
				ownDistance = distXY;
			} else if (cluster == 2) {
				ownDistance = distYY;
			}

			double confidence;
			// A negative own distance comes from the -1 Mahalanobis sentinel when the own
			// covariance is not invertible, and gives confidence 0.
			if (ownDistance < 0) {
				confidence = 0;
			} else {
				double power = dpower;
				double termXX = 0;
				double termXY = 0;
				double termYY = 0;
				// A negative distance to another center adds no term, so a non-invertible
				// covariance removes that center from the sum.
				if (distXX > 0) {
					termXX = Math.Pow(ownDistance / distXX, power);
				} else if (distXX == 0 && ownDistance == 0) {
					termXX = Math.Pow(1.0, power);
				}
				if (distXY > 0) {
					termXY = Math.Pow(ownDistance / distXY, power);
				} else if (distXY == 0 && ownDistance == 0) {
					termXY = Math.Pow(1.0, power);
				}
				if (distYY > 0) {
					termYY = Math.Pow(ownDistance / distYY, power);
				} else if (distYY == 0 && ownDistance == 0) {
					termYY = Math.Pow(1.0, power);
				}
				// With own distance 1, others 2 and 4, and power 3: 1 + 0.125 + 0.015625 =
				// 1.140625, so the confidence is about 87.7.
				double sum = termXX + termXY + termYY;
				confidence = 1 / sum;
				confidence = Math.Min(1, confidence);
				confidence = Math.Max(0, confidence);
				confidence *= 100;
			}
			return confidence;
		}

		/// <summary>
		/// Same as above, but only the centers flagged as valid take part.
		/// </summary>
		private static double CalculateConfidenceBasedOnCenters(double x, double y, int cluster, double[] centerXX, double[] centerXY, double[] centerYY, double[,] covXX, double[,] covXY, double[,] covYY, int method, double dpower, bool validXX, bool validXY, bool validYY)
		{
			// Distances to invalid centers stay 0 and their terms are skipped by the flag checks
			// below.
			double[] point = {x, y};
			double distXX = 0;
			double distXY = 0;
			double distYY = 0;
			switch (method) {
				case 1:
					if (validXX) {
						distXX = EuclideanDistance(ConvertToPolarCoordinates(point), ConvertToPolarCoordinates(centerXX), null);
					}
					if (validXY) {
						distXY = EuclideanDistance(ConvertToPolarCoordinates(point), ConvertToPolarCoordinates(centerXY), null);
					}
					if (validYY) {
						distYY = EuclideanDistance(ConvertToPolarCoordinates(point), ConvertToPolarCoordinates(centerYY), null);
					}
					break;
				case 2:
					if (validXX) {
						distXX = EuclideanDistance(point, centerXX, null);
					}
					if (validXY) {
						distXY = EuclideanDistance(point, centerXY, null);
					}
					if (validYY) {
						distYY = EuclideanDistance(point, centerYY, null);
					}
					break;
				case 3:
					if (validXX) {
						distXX = SquaredMahalanobisDistance(point, centerXX, InverseMatrix2x2(covXX));
					}
					if (validXY) {
						distXY = SquaredMahalanobisDistance(point, centerXY, InverseMatrix2x2(covXY));
					}
					if (validYY) {
						distYY = SquaredMahalanobisDistance(point, centerYY, InverseMatrix2x2(covYY));
					}
					break;
			}

			double ownDistance = -1;
			if (cluster == 0) {
				ownDistance = distXX;
			} else if (cluster == 1) {
				ownDistance = distXY;
			} else if (cluster == 2) {
				ownDistance = distYY;
			}

			double confidence;
			if (ownDistance < 0) {
				confidence = 0;
			} else {
				double power = dpower;
				double termXX = 0;
				double termXY = 0;
				double termYY = 0;
				if (validXX) {
					if (distXX > 0) {
						termXX = Math.Pow(ownDistance / distXX, power);
					} else if (distXX == 0 && ownDistance == 0) {
						termXX = Math.Pow(1.0, power);
					}
				}
				if (validXY) {
					if (distXY > 0) {
						termXY = Math.Pow(ownDistance / distXY, power);
					} else if (distXY == 0 && ownDistance == 0) {
						termXY = Math.Pow(1.0, power);
					}
				}
				if (validYY) {
					if (distYY > 0) {
						termYY = Math.Pow(ownDistance / distYY, power);
					} else if (distYY == 0 && ownDistance == 0) {
						termYY = Math.Pow(1.0, power);
					}
				}
				// Only valid centers contribute; with centers XX and XY valid, own distance 1 and
				// the other 3, power 3 gives 1 / (1 + 1/27), about 96.4.
				double sum = termXX + termXY + termYY;
				confidence = 1 / sum;
				confidence = Math.Min(1, confidence);
				confidence = Math.Max(0, confidence);
				confidence *= 100;
			}
			return confidence;
		}

		/// <summary>
		/// Returns the angles of the cluster centers in ascending order.
		/// </summary>
		public static double[] AllelicAngleBasedThresholds(ClusterInfo cluster)
		{
			// Returns a sorted copy of the center angles; the index array that moved with them is
			// discarded.
			int numClusters = cluster.numSpecifiedClusters;
			double[] angles = new double[numClusters];
			for (int i = 0; i < numClusters; i++) {
				angles[i] = cluster.clusterCenters[i][0];
			}
			int[] indices = new int[numClusters];
			for (int i = 0; i < numClusters; i++) {
				indices[i] = i;
			}
			Array.Sort(angles, indices);
			return angles;
		}

		/// <summary>
		/// Returns true when the first value of a is large compared with the spread of a and above
		/// a third of gap; fewer than two values give false.
		/// </summary>
		public static bool VarianceTestForClusterCloseToNTC(double[] a, double gap)
		{
			bool closeToNTC = false;
			double n = a.Length;
			if (n < 2) {
				return closeToNTC;
			}
			double sum = 0;
			for (int k = 0; k < n; k++) {
				sum += a[k];
			}
			double mean = sum / n;

			double sumFourth = 0;
			for (int k = 0; k < n; k++) {
				sumFourth += Math.Pow(a[k] - mean, 4);
			}
			// Spread is the fourth root of the summed fourth powers of deviations over n - 1; for
			// (10, 10.5) this is about 0.297.
			double spread = Math.Pow(sumFourth / (n - 1), 0.25);
			double first = a[0];
			// a[0] is used as given, so the caller sets which value comes first; for (10, 10.5)
			// and gap 27, 10 exceeds both 2.38 and 9, so the result is true.
			if (first > 8 * spread && first > gap / 3) {
				closeToNTC = true;
			}
			return closeToNTC;
		}

		/// <summary>
		/// Two sample t statistic of the means. significant is set when the statistic is
		/// below the tabulated threshold. Returns -1 when a sample has fewer than 2 values.
		/// </summary>
		private static double StudentTtest(double[] a, double[] b, ref bool significant)
		{
			// Samples with fewer than two values return -1 and leave significant unchanged.
			double n1 = a.Length;
			double n2 = b.Length;
			if (n1 < 2 || n2 < 2) {
				return -1;
			}

			double sumSq = 0;
			double sum = 0;
			for (int k = 0; k < n1; k++) {
				sumSq += a[k] * a[k];
				sum += a[k];
			}
			double mean1 = sum / n1;
			// Sample variance from sums: (sum of squares - n * mean^2) / (n - 1).
			double variance1 = (sumSq - mean1 * mean1 * n1) / (n1 - 1);

			sumSq = 0;
			sum = 0;
			for (int k = 0; k < n2; k++) {
				sumSq += b[k] * b[k];
				sum += b[k];
			}
			double mean2 = sum / n2;
			double variance2 = (sumSq - mean2 * mean2 * n2) / (n2 - 1);

			// The pooled variance is divided by n1 + n2 - 1 and multiplied by 1/n1 + 1/n2 before
			// its square root is taken.
			double pooled = ((n1 - 1) * variance1 + (n2 - 1) * variance2) / (n1 + n2 - 1) * (1 / n1 + 1 / n2);
			pooled = Math.Sqrt(pooled);
			double tStat = Math.Abs(mean1 - mean2) / pooled;

			// Table entries are read by degrees of freedom and multiplied by 1.5 to give the
			// threshold.
			double[] tTable = {636, 31, 13, 8.6, 6.8, 5.9, 5.4, 5, 4.8, 4.6, 4.43, 4.32, 4, 3};
			double scale = 1.5;
			int degreesOfFreedom = (int)(n1 + n2 - 2);
			double threshold;
			// For n1 = n2 = 3 the degrees of freedom are 4 and the threshold is 8.6 * 1.5 = 12.9;
			// 12 to 24 use entry 11 and 25 or more use entry 12.
			if (degreesOfFreedom <= 11) {
				threshold = tTable[degreesOfFreedom - 1] * scale;
			} else if (degreesOfFreedom < 25) {
				threshold = tTable[11] * scale;
			} else {
				threshold = tTable[12] * scale;
			}

			// The flag is set when the statistic is below the threshold.
			if (tStat < threshold) {
				significant = true;
			} else {
				significant = false;
			}
			return tStat;
		}

		/// <summary>
		/// Two sample Hotelling T2 statistic (as F value) of 2D points. significant is set
		/// when the statistic is below the tabulated threshold. Returns -1 when a sample
		/// has fewer than 2 points.
		/// </summary>
		private static double HotellingT2test(double[][] a, double[][] b, ref bool significant)
		{
			// Samples with fewer than two points return -1 and leave significant unchanged.
			double n1 = a.Length;
			double n2 = b.Length;
			if (n1 < 2 || n2 < 2) {
				return -1;
			}

			double sumX1 = 0;
			double sumY1 = 0;
			double sumX2 = 0;
			double sumY2 = 0;
			for (int k = 0; k < n1; k++) {
				sumX1 += a[k][0];
				sumY1 += a[k][1];
			}
			for (int k = 0; k < n2; k++) {
				sumX2 += b[k][0];
				sumY2 += b[k][1];
			}
			double meanX1 = sumX1 / n1;
			double meanY1 = sumY1 / n1;
			double meanX2 = sumX2 / n2;
			double meanY2 = sumY2 / n2;
			double diffX = meanX1 - meanX2;
			double diffY = meanY1 - meanY2;

			double[,] cov1 = CovarianceMatrix2x2(a);
			double[,] cov2 = CovarianceMatrix2x2(b);
			// The two population covariances are added and divided by n1 + n2 - 2 to form the
			// pooled matrix.
			double[,] pooled = new double[2,2];
			for (int r = 0; r < 2; r++) {
				for (int c = 0; c < 2; c++) {
					pooled[r, c] = cov1[r, c] + cov2[r, c];
					pooled[r, c] = pooled[r, c] / (n1 + n2 - 2);
				}
			}
			// A singular pooled matrix gives the zero inverse, so the statistic is 0 and the flag
			// is set.
			double[,] inverse = InverseMatrix2x2(pooled);

			double prod1 = diffX * inverse[0,0] + diffY * inverse[1,0];
			double prod2 = diffX * inverse[0,1] + diffY * inverse[1,1];
			double mahalanobis = prod1 * diffX + prod2 * diffY;
			// T2 = n1 n2 / (n1 + n2) times the squared Mahalanobis distance between the means.
			double t2 = n1 * n2 / (n1 + n2) * mahalanobis;
			int numDimensions = 2;
			// Converts T2 to an F value with p = 2: F = T2 (n1 + n2 - 3) / (2 (n1 + n2 - 2)).
			double fStat = t2 * (n1 + n2 - numDimensions - 1) / ((n1 + n2 - 2) * numDimensions);

			double[] fTable = {5000, 100, 30, 18, 14, 9.5, 8.6, 8, 7.5, 7.2, 6.9, 6, 5};
			// Degrees of freedom are n1 + n2 - 3, so two points each read entry 0 and three each
			// read entry 2, which is 30.
			int degreesOfFreedom = (int)(n1 + n2 - 1 - numDimensions);
			double scale = 1;
			double threshold;
			if (degreesOfFreedom <= 11) {
				threshold = fTable[degreesOfFreedom - 1] * scale;
			} else if (degreesOfFreedom < 25) {
				threshold = fTable[11] * scale;
			} else {
				threshold = fTable[12] * scale;
			}

			// The flag is set when the F value is below the threshold.
			if (fStat < threshold) {
				significant = true;
			} else {
				significant = false;
			}
			return fStat;
		}

		/// <summary>
		/// Places an angle in band 0, 1 or 2 by three linear scores built from the thresholds and
		/// picks the largest, with ties going to the lower band. With 10, 45, 80: 30 degrees scores
		/// (0.43, 0.57, -0.43) and gives band 1, while 70 scores (-0.71, 0.29, 0.71) and gives band
		/// 2.
		/// </summary>
		private static int ClusterBasedOnAngles(double angle, double[] clusterThresholds) {
			double val10 = (clusterThresholds[1] - angle) / (clusterThresholds[1] - clusterThresholds[0]);
			double val11;
			if (angle < clusterThresholds[1]) {
				val11 = 1 - (clusterThresholds[1] - angle) / (clusterThresholds[1] - clusterThresholds[0]);
			} else {
				val11 = 1 - (angle - clusterThresholds[1]) / (clusterThresholds[2] - clusterThresholds[1]);
			}
			double val01 = (angle - clusterThresholds[1]) / (clusterThresholds[2] - clusterThresholds[1]);
			int idx;
			// The band boundaries fall halfway between thresholds, here at 27.5 and 62.5 degrees.
			double maxVal = Math.Max(val10, Math.Max(val11, val01));
			if (val10 == maxVal) {
				idx = 0;
			} else if (val11 == maxVal) {
				idx = 1;
			} else {
				idx = 2;
			}
			return idx;
		}

		/// <summary>
		/// Gives each found cluster the call of the nearest database center.
		/// </summary>
		public static Clustering.QuadrantCallTypes[] AllelicDatabaseCenterMatching(int numDBcenters, int numFoundClusters, double[][] centersDB, double[][] centersFound, Clustering.QuadrantCallTypes[] callsDB, Clustering.QuadrantCallTypes[] callsFound)
		{
			// Found calls are the default and are returned unchanged when the database is empty.
			QuadrantCallTypes[] calls = new QuadrantCallTypes[numFoundClusters];
			for (int i = 0; i < numFoundClusters; i++) {
				calls[i] = callsFound[i];
			}
			if (numDBcenters == 0) {
				return calls;
			}
			// Each found cluster takes the call of the nearest database center by Euclidean
			// distance, so several found clusters may receive the same call.
			for (int i = 0; i < numFoundClusters; i++) {
				double minDist = 1E+49;
				int nearest = -1;
				for (int j = 0; j < numDBcenters; j++) {
					double dist = EuclideanDistance(centersFound[i], centersDB[j], null);
					if (dist < minDist) {
						minDist = dist;
						nearest = j;
					}
				}
				// nearest stays -1 only when no distance is below the 1E+49 sentinel, and then the
				// found call is kept.
				if (nearest != -1) {
					calls[i] = callsDB[nearest];
				} else {
					calls[i] = callsFound[i];
				}
			}
			return calls;
		}

		/// <summary>
		/// Assigns calls to the clusters from the angles of their centers.
		/// </summary>
		public static Clustering.QuadrantCallTypes[] AllelicAngleBasedHeuristic(double[][] centers, ref int numClusters, double[] thresholds)
		{
			// Entries not set by the switch stay at the enum default 0, which is Call10.
			QuadrantCallTypes[] calls = new QuadrantCallTypes[numClusters];
			double[] angles = new double[numClusters];
			for (int i = 0; i < numClusters; i++) {
				angles[i] = centers[i][0];
			}
			int[] indices = new int[numClusters];
			for (int i = 0; i < numClusters; i++) {
				indices[i] = i;
			}
			// Sorting carries the original cluster positions, so calls are written back by index
			// to the right clusters.
			Array.Sort(angles, indices);

			QuadrantCallTypes[] callOrder = new QuadrantCallTypes[3];
			callOrder[0] = QuadrantCallTypes.Call10;
			callOrder[1] = QuadrantCallTypes.Call11;
			callOrder[2] = QuadrantCallTypes.Call01;

			// Three clusters are called 10, 11, 01 in order of increasing angle; one cluster takes
			// the call of its band.
			switch (numClusters) {
				case 3:
					calls[indices[0]] = callOrder[0];
					calls[indices[1]] = callOrder[1];
					calls[indices[2]] = callOrder[2];
					break;
				case 2:
					int first = ClusterBasedOnAngles(angles[0], thresholds);
					int second = ClusterBasedOnAngles(angles[1], thresholds);
					// When both clusters fall in the same band the pair is split. Band 0 turns the
					// second into 11. Band 2 turns the first into 11, and the band-1 rule then
					// keeps 11/01 if the first angle is closer to 45, else gives 10/11. Angles 70
					// and 85 give 11 and 01; 40 and 50 are equally close, giving 10 and 11.
					if (first == second) {
						if (first == 0) {
							second = 1;
						}
						if (first == 2) {
							first = 1;
						}
						if (first == 1) {
							if (Math.Abs(angles[0] - 45) < Math.Abs(angles[1] - 45)) {
								second = 2;
							} else {
								first = 0;
							}
						}
					}
					calls[indices[0]] = callOrder[first];
					calls[indices[1]] = callOrder[second];
					break;
				case 1:
					int only = ClusterBasedOnAngles(angles[0], thresholds);
					calls[indices[0]] = callOrder[only];
					break;
			}
			return calls;
		}

		/// <summary>
		/// Point labels used by the confidence code; Outlier (-1) and CallNTC (3) are the values it
		/// skips.
		/// </summary>
		public enum CallTypes
		{
			Outlier = -1,
			Call0 = 0,
			Call1 = 1,
			Call2 = 2,
			CallNTC = 3
		}

		/// <summary>
		/// Call10, Call11 and Call01 (0 to 2) line up with the band indices from
		/// ClusterBasedOnAngles and with callOrder in AllelicAngleBasedHeuristic.
		/// </summary>
		public enum QuadrantCallTypes
		{
			Other = -1,
			Call10 = 0,
			Call11 = 1,
			Call01 = 2,
			CallNTC = 3,
			CallNoCall = 4,
			CallInvalid = 5
		}

		// Point labels of a genotype clustering, numbered as the quadrant calls.
		public enum ClusterLabel
		{
			A1A1 = 0,
			A1A2 = 1,
			A2A2 = 2,
			NTC = 3,
			NoCall = 4,
			Invalid = 5
		}

		/// <summary>
		/// CurveBottomUpClustering writes the 0 to 2 allele values as curve labels.
		/// </summary>
		public enum MCAClusteringGenotypingDiploidCallDefinition
		{
			Blank = -4,
			Invalid = -3,
			NTC = -2,
			NoCall = -1,
			Allele11 = 0,
			Allele12 = 1,
			Allele22 = 2
		}

		/// <summary>
		/// One group of curves during agglomerative clustering.
		/// </summary>
		private class BottomUpCluster {
			/// <summary>
			/// Boxed int indices into the data rows; after confidences are computed,
			/// callConfidences lines up with this list by position.
			/// </summary>
			public ArrayList memberIndices;
			/// <summary>
			/// Size-weighted mean of the member curves, updated in place on each merge.
			/// </summary>
			public double[] averageCurve;
			/// <summary>
			/// Boxed double distances to every cluster, indexed by the other cluster's current
			/// position in the cluster list.
			/// </summary>
			public ArrayList distances;
			public double[] callConfidences;
			public MCAClusteringGenotypingDiploidCallDefinition alleleType;
			/// <summary>
			/// Independent copy: the arrays are copied element by element, and the cloned lists
			/// hold boxed numbers, which cannot change, so later merges do not affect the copy;
			/// alleleType is left at its default.
			/// </summary>
			public BottomUpCluster Copy() {
				BottomUpCluster bCopy = new BottomUpCluster();
				bCopy.memberIndices = (ArrayList) this.memberIndices.Clone();
				bCopy.averageCurve = new double[this.averageCurve.Length];
				Array.Copy(this.averageCurve, bCopy.averageCurve, this.averageCurve.Length);
				bCopy.callConfidences = new double[this.callConfidences.Length];
				Array.Copy(this.callConfidences, bCopy.callConfidences, this.callConfidences.Length);
				bCopy.distances = (ArrayList) this.distances.Clone();
				return bCopy;
			}
		}

		/// <summary>
		/// Picks an automatic cluster count with a gap statistic: the within scatter of the data
		/// for each count from numMinClusters to numMaxClusters is compared with the mean scatter
		/// of five uniform random data sets in the unit square, rescaled so both agree at the
		/// smallest count. The three arrays are replaced with new arrays of one entry per tested
		/// count.
		/// </summary>
		public static void FindNumberOfClustersGapStatisticBased(ClusterInfo cluster, 
			ref double[] logWithinClusterScatter, ref double[] logRefScatter, ref double[] gapStatistic) {
			logWithinClusterScatter = new double[cluster.numMaxClusters - cluster.numMinClusters + 1];
			gapStatistic = new double[cluster.numMaxClusters - cluster.numMinClusters + 1];
			logRefScatter = new double[cluster.numMaxClusters - cluster.numMinClusters + 1];
			
			// The data is re-clustered with k-means for each count and its within scatter from
			// ComputeWithinScatter is stored by count offset.
			kMeansClusteringAlgo temp = new kMeansClusteringAlgo();
			temp.Cluster = cluster;
			for (int i = cluster.numMinClusters; i <= cluster.numMaxClusters; i++) {
				temp.Cluster.numSpecifiedClusters = i;
				temp.RunSeveralTimes(20);
				double val = ComputeWithinScatter(cluster);
				logWithinClusterScatter[i - cluster.numMinClusters] = val;
			}

			double[] muMinVal = new double[cluster.numDimensions];
			double[] muMaxVal = new double[cluster.numDimensions];
			for (int j = 0; j < cluster.numDimensions; j++) {
				muMinVal[j] = 0;
				muMaxVal[j] = 1;
			}
			kMeansClusteringAlgo temp1 = new kMeansClusteringAlgo();
			ClusterInfo clusterBis = new ClusterInfo();
			double[] stdError = new double[cluster.numMaxClusters - cluster.numMinClusters + 1];
			// clusterBis and temp1 are reused across all reference runs, and each run replaces the
			// simulated points.
			for (int i = cluster.numMinClusters; i <= cluster.numMaxClusters; i++) {
				double sum = 0; double sqsum = 0;
				for (int j = 0; j < 5; j++) {
					double[][] simulatedData = Clustering.GenerateRandomData(cluster.numDimensions, cluster.numPoints, muMinVal, muMaxVal);
					clusterBis.dataPoints = simulatedData;
					temp1.Cluster = clusterBis;
					temp1.Cluster.numSpecifiedClusters = i;
					temp1.RunSeveralTimes(1);
					double val = Clustering.ComputeWithinScatter(clusterBis);
					sum += val; sqsum += val * val;
				}
				logRefScatter[i - cluster.numMinClusters] = sum / 5;
				// Standard error is the population standard deviation of the five reference
				// scatters times sqrt(1.2).
				stdError[i - cluster.numMinClusters] = Math.Sqrt((sqsum - sum * sum / 5) / 5);
				stdError[i - cluster.numMinClusters] *= Math.Sqrt(1.2);
			}
			// The scale factor makes the first reference value equal to the first data value, so
			// the first gap is always 0.
			double scaleFactor = logWithinClusterScatter[0] / logRefScatter[0];
			int k;
			for (k = 0; k < logRefScatter.Length; k++) {
				logRefScatter[k] = logRefScatter[k] * scaleFactor;
				gapStatistic[k] = logRefScatter[k] - logWithinClusterScatter[k];
				stdError[k] = stdError[k] * scaleFactor;
			}

			// output
			int value1 = cluster.numMaxClusters;
			int j1;
			// value1 is the first count whose gap is at least the next count's gap minus that
			// count's standard error; it stays numMaxClusters if none qualifies.
			for (j1 = cluster.numMinClusters; j1 < cluster.numMaxClusters; j1++) {
				if (gapStatistic[j1 - cluster.numMinClusters] >= gapStatistic[j1 - cluster.numMinClusters + 1] - stdError[j1 - cluster.numMinClusters + 1]) {
					value1 = j1;
					break;
				}
			}
			int value2 = 0;
			double maxgap = -1E+49;
			for (j1 = cluster.numMinClusters; j1 <= cluster.numMaxClusters; j1++) {
				// value2 is the count with the largest gap; the >= lets later counts win ties.
				if (gapStatistic[j1 - cluster.numMinClusters] >= maxgap) {
					value2 = j1;
					maxgap = gapStatistic[j1 - cluster.numMinClusters];
				}
			}
			// compute correlation coefficient
			double first  = 0;
			double second = 0;
			double firstsq = 0;
			double secondsq = 0;
			double firstsecond  = 0;
			for (int j2 = cluster.numMinClusters; j2 <= cluster.numMaxClusters; j2++) {
				double first1 = logRefScatter[j2 - cluster.numMinClusters];
				double second2 = logWithinClusterScatter[j2 - cluster.numMinClusters];
				first += first1;
				second += second2;
				firstsq += first1 * first1;
				secondsq += second2 * second2;
				firstsecond += first1 * second2;
			}
			double cardinality = (double) logWithinClusterScatter.Length;
			// Pearson correlation between the rescaled reference curve and the data curve over all
			// tested counts.
			double correlatedVal = (firstsecond - first * second/cardinality)/
				Math.Sqrt((firstsq - first * first/cardinality) * (secondsq - second * second/ cardinality));
			int bestValue = 0;
			// A reference and data curve that move together (correlation above 0.99) with value1
			// at the minimum count mean no clear structure, so the minimum is taken; otherwise the
			// largest gap decides.
			if ((correlatedVal > 0.99) && (value1 == cluster.numMinClusters)) {
				bestValue = cluster.numMinClusters;
			} else {
				bestValue = value2;
			}
			cluster.numAutoClusters = bestValue;
		}
	}
}
