/*
 * Groups points with k-means into a fixed number of clusters, working in place on the arrays of
 * the ClusterInfo held in Cluster, which must be set before running. RunSeveralTimes drives the
 * flow. It first labels 3 the points that sit in a separate low group of the second coordinate or
 * outside a range of the first, and labels -1 the isolated points. It then runs many passes of
 * seeding centers followed by Run, which alternates ComputeNewClusterLabels and
 * ComputeNewCentroids. Each pass is scored with Clustering helpers and the best labels and centers
 * are kept. Finally it drops per-cluster distance outliers and relabels as 3 any point nearer the
 * origin than to every center.
 */
using System;

namespace Pelmemex.VelnoRia.Common.ImagingProcessing
{
    public class kMeansClusteringAlgo
    {
        /// <summary>
        /// Set by SetClusterCenters; when true, each pass of RunSeveralTimes starts from the saved
        /// centers plus a small random shift instead of fresh random seeds.
        /// </summary>
        private bool usePreDefinedCenters = false;
        /// <summary>
        /// Upper bound on relabel/recentroid rounds in Run, which can stop earlier once labels stop
        /// changing.
        /// </summary>
        private int numOfIterations = 32;
        private ClusterInfo cluster = null;
        /// <summary>
        /// Fixed seed, so the same input and call order give the same seeds and perturbations every
        /// time.
        /// </summary>
        private Random myRdn = new Random(10);
        /// <summary>
        /// Stays at its default of two zeros in this class, so ConstrainedCenterGrouping measures
        /// each point's distance to the origin of the Cartesian copy.
        /// </summary>
        private double[] constrainedClusterCenter = new double[2];

        public kMeansClusteringAlgo()
        {
            cluster = null;
            numOfIterations = 32;
            usePreDefinedCenters = false;
        }

        public ClusterInfo Cluster
        {
            get
            {
                return cluster;
            }
            set
            {
                cluster = value;
            }
        }

        public int NumberOfIterations
        {
            get
            {
                return numOfIterations;
            }
            set
            {
                numOfIterations = value;
            }
        }

        /// <summary>
        /// Copies the first numSpecifiedClusters rows, numDimensions values each, into the existing
        /// center arrays, so Cluster must be set and each row must be at least that long; passing
        /// null only switches back to heuristic seeding and leaves the centers as they are.
        /// </summary>
        public void SetClusterCenters(double[][] predefinedClusters)
        {
            if (predefinedClusters != null)
            {
                for (int i = 0; i < cluster.numSpecifiedClusters; i++)
                {
                    Array.Copy(predefinedClusters[i], cluster.clusterCenters[i], cluster.numDimensions);
                }
                usePreDefinedCenters = true;
            }
            else
            {
                usePreDefinedCenters = false;
            }
        }

        // It does several (but only if needed) times and picks the best of the ones it ran. Quite
        // expensive but ok for now
        public void RunSeveralTimes(int numMinPasses)
        {
            // Label convention used throughout: 0 to numSpecifiedClusters-1 are cluster members,
            // -1 is an outlier and 3 is a point kept out of clustering. The best* arrays hold the
            // winning pass, and savedClusterCenters keeps the incoming centers so predefined
            // starts can be restored before each pass.
            int[] bestLabels = new int[cluster.numPoints];
            double[][] bestClusterCenters = new double[cluster.numSpecifiedClusters][];
            double[][] savedClusterCenters = new double[cluster.numSpecifiedClusters][];
            int i;

            for (i = 0; i < cluster.numSpecifiedClusters; i++)
            {
                bestClusterCenters[i] = new double[cluster.numDimensions];
                savedClusterCenters[i] = new double[cluster.numDimensions];
            }

            // Sentinel so the first pass with a finite scatter counts as better; bestCallScore
            // starts at 0, so a pass needs a score above -1 to be considered at all.
            double bestScatter = 1.0e49;
            double bestCallScore = 0.0;
            int j;

            // Every label is reset to 0 so the two marking steps see every point as a candidate;
            // their order matters, because the nearest-neighbour test skips points already labeled
            // 3.
            for (j = 0; j < cluster.numPoints; j++)
            {
                cluster.pointLabels[j] = 0;
            }

            MarkPointsWhichAreTooCloseToOriginRadiusClustering();
            MarkOutliersToDiscardFromClustering();

            // Mark all points except the informative ones as do not cluster
            int[] discardLabels = new int[cluster.numPoints];
            // Snapshot of the exclusion marks; each pass restores it so labels from an earlier
            // pass never carry into the next.
            Array.Copy(cluster.pointLabels, discardLabels, cluster.numPoints);

            // check if there are not at least numSpecifiedClusters (3 typically) clusterable
            // points. if not, give up and mark all points as unknown, so they won't be displayed
            int informativePoints = 0;
            for (int k = 0; k < cluster.numPoints; k++)
            {
                if (cluster.pointLabels[k] != -1 && cluster.pointLabels[k] != 3)
                {
                    informativePoints++;
                }
            }

            // Computed once from the marked labels and used as the minimum spacing between seeded
            // centers.
            double distanceAt30Percentile = GetKthDistance(0.30);
            bool goAheadAndCluster = true;
            // With fewer usable points than clusters the pass loop is skipped, which also keeps
            // InitializeClusterCentersHeuristically from drawing among too few unmarked points;
            // the marked labels and incoming centers then go straight to the final cleanup.
            if (informativePoints < cluster.numSpecifiedClusters)
            {
                goAheadAndCluster = false;
            }

            // The best result starts as the unclustered state, so a run where no pass is accepted
            // still writes back consistent labels and centers.
            Array.Copy(cluster.pointLabels, bestLabels, cluster.numPoints);
            for (int k = 0; k < cluster.numSpecifiedClusters; k++)
            {
                Array.Copy(cluster.clusterCenters[k], bestClusterCenters[k], cluster.numDimensions);
            }

            for (int k = 0; k < cluster.numSpecifiedClusters; k++)
            {
                Array.Copy(cluster.clusterCenters[k], savedClusterCenters[k], cluster.numDimensions);
            }

            int numRuns = GuesstimateNumberOfNeededPasses(numMinPasses, cluster.numPoints);

            for (int passes = 0; goAheadAndCluster && passes < numRuns; passes++)
            {
                Array.Copy(discardLabels, cluster.pointLabels, cluster.numPoints);

                // initialize this in each iteration, unless using presdefined cluster inits
                if (!usePreDefinedCenters)
                {
                    InitializeClusterCentersHeuristically(distanceAt30Percentile);
                }
                else
                {
                    // The caller's centers are restored before perturbing, otherwise the random
                    // shifts would accumulate across passes.
                    for (int k = 0; k < cluster.numSpecifiedClusters; k++)
                    {
                        Array.Copy(savedClusterCenters[k], cluster.clusterCenters[k], cluster.numDimensions);
                    }
                    // slightly perturb the cluster centers
                    PerturbPredefinedClusterCenters();
                }

                Run();

                // weight both ln (1 + rox) and raw rox into this measure

                double callScore = 0.5 * Clustering.AverageAutoCallConfidence(cluster) + 0.5 * Clustering.AverageAutoCallConfidence(cluster.ConvertToCartesian());

                double overlap = Clustering.ClusterOverlapAmount(cluster.ConvertToCartesian());

                // A pass is considered only when its score is no more than 1 below the best; a
                // score exactly equal to the best is ignored.
                if ((callScore > bestCallScore - 1.0) && (bestCallScore - callScore != 0.0))
                {
                    // Scatter is averaged over both coordinate forms, like the score. A pass is
                    // accepted when its scatter beats the best, or when its score is higher and
                    // its scatter is within 5% of the best. For example, with a best scatter of
                    // 10.0 and a higher score, 10.4 is kept and 10.6 is not, so the stored scatter
                    // can rise by up to 5%.
                    double average = 0.5 * Clustering.ComputeWithinScatterPerPair(cluster.ConvertToCartesian()) + 0.5 * Clustering.ComputeWithinScatterPerPair(cluster);
                    bool isGoodSample = average < 1.05 * bestScatter;
                    bool isGreatSample = (average < bestScatter);

                    if (isGreatSample || (callScore > bestCallScore && isGoodSample == true))
                    {
                        Array.Copy(cluster.pointLabels, bestLabels, cluster.numPoints);
                        for (int k = 0; k < cluster.numSpecifiedClusters; k++)
                        {
                            Array.Copy(cluster.clusterCenters[k], bestClusterCenters[k], cluster.numDimensions);
                        }

                        bestScatter = average;
                        bestCallScore = callScore;
                    }
                }
            }

            // The winning pass is written back before the final cleanup, which works on these
            // labels and centers.
            Array.Copy(bestLabels, cluster.pointLabels, cluster.numPoints);
            for (int k = 0; k < cluster.numSpecifiedClusters; k++)
            {
                Array.Copy(bestClusterCenters[k], cluster.clusterCenters[k], cluster.numDimensions);
            }

            // MarkOutliers measures against the winning centers; ConstrainedCenterGrouping runs
            // last, so its label 3 overrides any earlier label, including -1.
            MarkOutliers();
            ConstrainedCenterGrouping();
        }

        /// <summary>
        /// Gives one batch of 16 passes per started block of 48 points, capped at 1000 but never
        /// below numMinPasses. For example, 100 points gives 100/48+1 = 3 batches and 48 passes,
        /// while 5000 points gives 105*16 = 1680, capped to 1000; a numMinPasses above the cap
        /// still wins.
        /// </summary>
        private int GuesstimateNumberOfNeededPasses(int numMinPasses, int numPoints)
        {
            int numRuns;
            int kExpectedNumPointsPerPass = 48;
            int numPasses = (numPoints / kExpectedNumPointsPerPass) + 1;

            numRuns = numPasses * 16;
            numRuns = Math.Min(numRuns, 1000);
            numRuns = Math.Max(numMinPasses, numRuns);

            return numRuns;
        }

        /// <summary>
        /// Stores the squared, unweighted distance of every ordered pair of usable points, each
        /// point paired with itself included, in an array sized numPoints squared. Unfilled slots
        /// stay zero and sort to the front along with the self-pairs. The element at one third of
        /// the array length is returned as a plain distance: 10 points give 100 slots, index 33,
        /// then its square root.
        /// </summary>
        private double GetKthDistance(double k)
        {
            double[] distances = new double[cluster.numPoints * cluster.numPoints];

            int count = 0;
            for (int i = 0; i < cluster.numPoints; i++)
            {
                if ((cluster.pointLabels[i] != -1) && (cluster.pointLabels[i] != 3))
                {
                    for (int j = 0; j < cluster.numPoints; j++)
                    {
                        if ((cluster.pointLabels[j] != -1) && (cluster.pointLabels[j] != 3))
                        {
                            distances[count] = Clustering.SquaredEuclideanDistance(cluster.dataPoints[i], cluster.dataPoints[j],null);
                            ++count;
                        }
                    }
                }
            }

            Array.Sort(distances);

            int index = (int)((double)(distances.Length) / 3.0);
            	
	        double distance = distances[index];
	        distance = Math.Sqrt(distance);

            return distance;
        }

        /// <summary>
        /// Relabels as 3 every point, whatever its current label, that lies closer to
        /// constrainedClusterCenter than to its nearest cluster center, using unweighted distances
        /// in the copy returned by ConvertToCartesian; centers are not moved.
        /// </summary>
        private void ConstrainedCenterGrouping()
        {
            ClusterInfo cluster1 = cluster.ConvertToCartesian();

            for (int i = 0; i < cluster.numPoints; i++)
            {
                // find the cluster center which is closes to this point (other than the origin)
                double minDistance = Clustering.EuclideanDistance(cluster1.dataPoints[i], cluster1.clusterCenters[0],null);
                for (int j = 1; j < cluster.numSpecifiedClusters; j++)
                {
                    double distance2 = Clustering.EuclideanDistance(cluster1.dataPoints[i], cluster1.clusterCenters[j],null);
                    if (distance2 < minDistance)
                    {
                        minDistance = distance2;
                    }
                }

                double distanceToConstrainedCenter = Clustering.EuclideanDistance(cluster1.dataPoints[i], constrainedClusterCenter,null);
                if (distanceToConstrainedCenter < minDistance)
                {
                    cluster.pointLabels[i] = 3;
                }
            }
        }

        /// <summary>
        /// Finds, for each point not labeled 3, the distance to its nearest other such point in the
        /// Cartesian copy, then labels -1 any point whose distance exceeds the mean by more than 8
        /// population standard deviations. For example, a mean of 1.0 and a deviation of 0.5 put
        /// the cutoff at 5.0.
        /// </summary>
        private void MarkOutliersToDiscardFromClustering()
        {
            ClusterInfo cluster1 = cluster.ConvertToCartesian();
            double sum = 0.0;
            double sumSquared = 0.0;
            double sumPoints = 0.0;

            double[] myDistances = new double[cluster.numPoints];

            for (int i = 0; i < cluster.numPoints; i++)
            {
                // If no other usable point exists, the sentinel 1e49 stays as that point's
                // distance.
                double minDistance = 1.0e49;

                if (cluster.pointLabels[i] != 3)
                {
                    for (int j = 0; j < cluster.numPoints; j++)
                    {
                        if (i != j)
                        {
                            if (cluster.pointLabels[j] != 3)
                            {
                                double distance = Clustering.EuclideanDistance(cluster1.dataPoints[i], cluster1.dataPoints[j],null);
                                if (distance < minDistance)
                                {
                                    minDistance = distance;
                                }
                            }
                        }
                    }

                    myDistances[i] = minDistance;
                    sumPoints++;
                }
                else
                {
                    myDistances[i] = 0.0;
                }
            }

            for (int i = 0; i < cluster.numPoints; i++)
            {
                if (cluster.pointLabels[i] != 3)
                {
                    sum += myDistances[i];
                    sumSquared += myDistances[i] * myDistances[i];
                }
            }

            if (sumPoints > 0)
            {
                double mean = sum / sumPoints;
                // Despite its name, this ends as the population standard deviation, computed as
                // the sum of squares minus n times the mean squared.
                double variance = sumSquared - sumPoints * mean * mean;
                variance = Math.Sqrt(variance / sumPoints);

                for (int i = 0; i < cluster.numPoints; i++)
                {
                    if (cluster.pointLabels[i] != 3 && myDistances[i] > 8.0 * variance + mean)
                    {
                        cluster.pointLabels[i] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Splits the points by log(1 + second coordinate) into a low group and the rest, and
        /// labels the low group 3 unless Clustering.VarianceTestForClusterCloseToNTC returns true;
        /// afterwards any point whose first coordinate is outside [-30, 120] is also labeled 3.
        /// Needs at least one point, because the smallest sorted value is read without a check.
        /// </summary>
        private void MarkPointsWhichAreTooCloseToOriginRadiusClustering()
        {
            double[] clusterRatio = new double[cluster.numPoints];
            int[] indexRatio = new int[cluster.numPoints];

            for (int i = 0; i < cluster.numPoints; i++)
            {
                double ratio = Math.Log(1.0 + cluster.dataPoints[i][1]);
                clusterRatio[i] = ratio;
                indexRatio[i] = i;
            }

            // The original indices are sorted along with the log values so marks can be written
            // back to the right points.
            Array.Sort(clusterRatio, indexRatio);

            double minimizer = 1.0e49;
            int minIndex = -1;
            bool done = false;

            // Tries split positions i = 0, 1, ... where the first i sorted values form the low
            // group. The score is each group's sum of absolute differences over all ordered pairs,
            // divided by its size. The search stops at the first i whose score does not improve,
            // so it finds the first local minimum. minIndex is the low group's last index, or -1
            // for an empty group, and each step costs numPoints squared.
            for (int i = 0; (done == false && i < cluster.numPoints); i++)
            {
                double distCluster1 = 0.0, distCluster2 = 0.0;
                for (int j = 0; j < cluster.numPoints; j++)
                {
                    for (int k = 0; k < cluster.numPoints; k++)
                    {
                        if (j < i && k < i)
                        {
                            distCluster1 += Math.Abs(clusterRatio[j] - clusterRatio[k]);
                        }

                        if (j >= i && k >= i)
                        {
                            distCluster2 += Math.Abs(clusterRatio[j] - clusterRatio[k]);
                        }
                    }
                }

                double distSoFar = 0.0;
                if (i > 0)
                {
                    distSoFar += distCluster1 / i;
                }

                if (cluster.numPoints - i > 0)
                {
                    distSoFar += distCluster2 / (cluster.numPoints - i);
                }

                if (distSoFar < minimizer)
                {
                    minimizer = distSoFar;
                    minIndex = i - 1;
                }
                else
                {
                    done = true;
                }
            }

            double clusterMin1 = clusterRatio[0];
            double clusterMax1 = 0.0;

            // Gap between the top of the low group and the next value, or 0 when the low group is
            // empty.
            if (minIndex < cluster.numPoints - 1 && minIndex >= 0)
            {
                clusterMax1 = clusterRatio[minIndex + 1] - clusterRatio[minIndex];
            }

            double maxChange = clusterMax1;
            int maxIndex = minIndex;
            
            // Finds the widest gap between neighbouring sorted values up to the split boundary;
            // with >=, a later gap of equal width wins, and maxIndex becomes the last index below
            // it. Example: sorted 0.1, 0.15, 1.0, 2.0 with minIndex 1 gives gaps 0.05 and 0.85, so
            // maxIndex is 1 and maxChange is 0.85.
            for (int i = 0; i <= minIndex; i++)
            {
                if (clusterRatio[i+1] - clusterRatio[i] >= maxChange)
                {
                    maxIndex = i;
                    maxChange = clusterRatio[i+1] - clusterRatio[i];
                }
            }

            bool doNotDeleteTheseFirstFewCluterMembers = false;

            // The low group is a candidate only when its smallest value is below the widest gap,
            // as with 0.1 < 0.85 above; ratios then holds the sorted values 0 to maxIndex for the
            // variance test.
            if (clusterMin1 < maxChange)
            {
                double[] ratios = new double[maxIndex + 1];
                for (int i = 0; i <= maxIndex; i++)
                {
                    ratios[i] = clusterRatio[i];
                }

                doNotDeleteTheseFirstFewCluterMembers = Clustering.VarianceTestForClusterCloseToNTC(ratios, maxChange);
            }

            // Points are labeled 3 only when the group is a candidate and the test returns false.
            if (clusterMin1 < maxChange && doNotDeleteTheseFirstFewCluterMembers == false)
            {
                for (int i = 0; i <= maxIndex; i++)
                {
                    cluster.pointLabels[indexRatio[i]] = 3;
                }
            }

            // Applied regardless of the split result.
            for (int i = 0; i < cluster.numPoints; i++)
            {
                if (cluster.dataPoints[i][0] < -30.0 || cluster.dataPoints[i][0] > 120.0)
                {
                    cluster.pointLabels[i] = 3;
                }
            }
        }

        /// <summary>
        /// Labels -1 the points whose second coordinate is below min(mean - 2.5*sd, 0.3*mean); the
        /// mean and population sd come only from points whose first coordinate is in [0, 90]. With
        /// bCheckForWithinQuadrant set, points outside that range are labeled -1 as well. For
        /// example, a mean of 100 and an sd of 20 give min(50, 30) = 30. If no point is in range,
        /// nothing changes.
        /// </summary>
        private void MarkOutliersWhichAreTooCloseToOrigin(bool bCheckForWithinQuadrant)
        {
            double sum = 0.0;
            double mean = 0.0;
            double sumSquared = 0.0;
            double sumPoints = 0.0;

            for (int i = 0; i < cluster.numPoints; i++)
            {
                if (cluster.dataPoints[i][0] >= 0.0 && cluster.dataPoints[i][0] <= 90.0)
                {
                    double pixel = cluster.dataPoints[i][1];
                    sum += pixel;
                    sumSquared += pixel * pixel;
                    sumPoints += 1.0;
                }
            }

            if (sumPoints > 0.0)
            {
                mean = sum / sumPoints;
                double variance = sumSquared - sumPoints * mean * mean;
                variance = Math.Sqrt(variance / sumPoints);

                for (int i = 0; i < cluster.numPoints; i++)
                {
                    if (cluster.dataPoints[i][1] < Math.Min(mean - 2.5 * variance, mean * 0.30) || (bCheckForWithinQuadrant && (cluster.dataPoints[i][0] < 0.0 || cluster.dataPoints[i][0] > 90.0)))
                    {
                        cluster.pointLabels[i] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// For each cluster, computes the mean and population standard deviation of weighted member
        /// distances to its center. Members whose distance differs from the mean by more than 3
        /// deviations, on either side, are labeled -1. For example, a mean of 2.0 and an sd of 0.5
        /// keep distances within [0.5, 3.5]. Centers are not recomputed afterwards.
        /// </summary>
        private void MarkOutliers()
        {
            // if you see it in a cluster beyond 3 std, get rid of it!
            double numSigmaMarginToDiscardOutliers = 3.0;

            for (int j = 0; j < cluster.numSpecifiedClusters; j++)
            {
                double sum = 0.0;
                double sumPoints = 0.0;
                for (int i = 0; i < cluster.numPoints; i++)
                {
                    if (cluster.pointLabels[i] == j)
                    {
                        double distance = Clustering.EuclideanDistance(cluster.dataPoints[i], cluster.clusterCenters[j], cluster.distanceWeights);
                        sum += distance;

                        sumPoints += 1.0;
                    }
                }

                // Clusters with three or fewer members are left untouched.
                if (sumPoints > 3.0)
                {
                    double mean = sum / sumPoints;
                    sum = 0.0;

                    for (int i = 0; i < cluster.numPoints; i++)
                    {
                        if (cluster.pointLabels[i] == j)
                        {
                            double distance = Clustering.EuclideanDistance(cluster.dataPoints[i], cluster.clusterCenters[j], cluster.distanceWeights);
                            sum += ((distance - mean) * (distance - mean));
                        }
                    }

                    double stdev = Math.Sqrt(sum / sumPoints);

                    for (int i = 0; i < cluster.numPoints; i++)
                    {
                        if (cluster.pointLabels[i] == j)
                        {
                            double distance = Clustering.EuclideanDistance(cluster.dataPoints[i], cluster.clusterCenters[j], cluster.distanceWeights);
                            if (Math.Abs(distance - mean) > numSigmaMarginToDiscardOutliers * stdev)
                            {
                                cluster.pointLabels[i] = -1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Standard k-means loop on the current labels and centers: relabel, then recompute
        /// centroids, stopping once a round leaves every label unchanged or after numOfIterations
        /// rounds. Labels -1 and 3 are never touched here. Returns without changes when data,
        /// dimensions or cluster count is missing.
        /// </summary>
        public void Run()
        {
            if (cluster.dataPoints == null || cluster.numDimensions == 0 || cluster.numSpecifiedClusters == 0)
            {
                return;
            }

            int[] labels = new int[cluster.numPoints];
            bool allMatched = false;
            for (int i = 0; i < numOfIterations && !allMatched; i++)
            {
                // The copy is taken before relabeling so the comparison below sees the previous
                // round's labels.
                Array.Copy(cluster.pointLabels, labels, cluster.numPoints);
                ComputeNewClusterLabels();
                ComputeNewCentroids();
                allMatched = true;
                for (int j = 0; j < cluster.numPoints; j++)
                {
                    if (labels[j] != cluster.pointLabels[j])
                    {
                        allMatched = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks numSpecifiedClusters distinct random points as centers, marked points included.
        /// With fewer points than clusters, center i copies point min(i, numPoints - 1) instead, so
        /// the later centers repeat the last point.
        /// </summary>
        public void InitializeClusterCentersRandomly()
        {
            if (cluster.dataPoints == null || cluster.numDimensions == 0 || cluster.numSpecifiedClusters == 0)
            {
                return;
            }

            if (cluster.numPoints >= cluster.numSpecifiedClusters)
            {
                bool[] used = new bool[cluster.numPoints];

                for (int i = 0; i < cluster.numPoints; i++)
                {
                    used[i] = false;
                }

                for (int i = 0; i < cluster.numSpecifiedClusters; i++)
                {
                    int number = myRdn.Next(cluster.numPoints);
                    // Redraws until an unused index comes up; this ends because at least
                    // numSpecifiedClusters indices exist.
                    while (used[number] == true)
                    {
                        number = myRdn.Next(cluster.numPoints);
                    }
                    used[number] = true;
                    for (int j = 0; j < cluster.numDimensions; j++)
                    {
                        cluster.clusterCenters[i][j] = cluster.dataPoints[number][j];
                    }
                }
            }
            else
            {
                for (int i = 0; i < cluster.numSpecifiedClusters; i++)
                {
                    for (int j = 0; j < cluster.numDimensions; j++)
                    {
                        cluster.clusterCenters[i][j] = cluster.dataPoints[Math.Min(cluster.numPoints - 1, i)][j];
                    }
                }
            }
        }

        /// <summary>
        /// Shifts only the first two coordinates of each center by uniform random amounts, up to ±5
        /// in the first and ±0.1*Clustering.radiusWeight in the second. With fewer points than
        /// clusters, it instead overwrites the centers with points, as random seeding does.
        /// </summary>
        public void PerturbPredefinedClusterCenters()
        {
            if (cluster.dataPoints == null || cluster.numDimensions == 0 || cluster.numSpecifiedClusters == 0)
            {
                return;
            }

            double distortionAmountX = 5.0;
            double distortionAmountY = 0.1 * Clustering.radiusWeight;

            if (cluster.numPoints >= cluster.numSpecifiedClusters)
            {
                for (int i = 0; i < cluster.numSpecifiedClusters; i++)
                {
                    double distortion1 = myRdn.NextDouble();
                    // Maps [0, 1) onto [-5, 5): for example, 0.75 gives 0.75*10 - 5 = 2.5.
                    distortion1 = distortion1 * 2.0 * distortionAmountX - distortionAmountX;

                    cluster.clusterCenters[i][0] += distortion1;

                    double distortion2 = myRdn.NextDouble();
                    distortion2 = distortion2 * 2.0 * distortionAmountY - distortionAmountY;
                    cluster.clusterCenters[i][1] += distortion2;
                }
            }
            else
            {
                for (int i = 0; i < cluster.numSpecifiedClusters; i++)
                {
                    for (int j = 0; j < cluster.numDimensions; j++)
                    {
                        cluster.clusterCenters[i][j] = cluster.dataPoints[Math.Min(cluster.numPoints - 1, i)][j];
                    }
                }
            }
        }

        /// <summary>
        /// Repeatedly draws distinct random points not labeled 3 or -1 as centers until every pair
        /// of centers is at least oneThirdDistance apart, using unweighted distance. The used marks
        /// are reset for each draw. It relies on at least numSpecifiedClusters unmarked points,
        /// which RunSeveralTimes checks before calling, and it keeps drawing until the spacing
        /// holds.
        /// </summary>
        public void InitializeClusterCentersHeuristically(double oneThirdDistance)
        {
            if (cluster.dataPoints == null || cluster.numDimensions == 0 || cluster.numSpecifiedClusters == 0)
            {
                return;
            }

            bool goAhead = true;

            if (cluster.numPoints >= cluster.numSpecifiedClusters)
            {
                bool[] used = new bool[cluster.numPoints];
                while (goAhead)
                {
                    for (int i = 0; i < cluster.numPoints; i++)
                    {
                        // keep the discarded points unused
                        if (cluster.pointLabels[i] == 3 || cluster.pointLabels[i] == -1)
                        {
                            used[i] = true;
                        }
                        else
                        {
                            used[i] = false;
                        }
                    }

                    for (int i = 0; i < cluster.numSpecifiedClusters; i++)
                    {
                        int number = myRdn.Next(cluster.numPoints);
                        while (used[number] == true)
                        {
                            number = myRdn.Next(cluster.numPoints);
                        }

                        used[number] = true;
                        for (int j = 0; j < cluster.numDimensions; j++)
                        {
                            cluster.clusterCenters[i][j] = cluster.dataPoints[number][j];
                        }
                    }

                    bool moveOn = false;
                    for (int i = 0; i < Cluster.numSpecifiedClusters; i++)
                    {
                        for (int j = i + 1; j < Cluster.numSpecifiedClusters; j++)
                        {
                            double distance = Clustering.EuclideanDistance(cluster.clusterCenters[i], cluster.clusterCenters[j],null);
                            // break only leaves the inner loop, and a single close pair is enough
                            // to force another draw.
                            if (distance < oneThirdDistance)
                            {
                                moveOn = true;
                                break;
                            }
                        }
                    }

                    if (moveOn == false)
                    {
                        goAhead = false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < cluster.numSpecifiedClusters; i++)
                {
                    for (int j = 0; j < cluster.numDimensions; j++)
                    {
                        cluster.clusterCenters[i][j] = cluster.dataPoints[Math.Min(cluster.numPoints - 1, i)][j];
                    }
                }
            }
        }

        /// <summary>
        /// Assigns each point not labeled -1 or 3 to its nearest center by weighted distance; on a
        /// tie the lower index keeps the point, because only a strictly smaller distance replaces
        /// the current best.
        /// </summary>
        public void ComputeNewClusterLabels()
        {
            cluster.ConvertToCartesian();
            for (int i = 0; i < cluster.numPoints; i++)
            {
                if (cluster.pointLabels[i] == -1 || cluster.pointLabels[i] == 3)
                {
                    continue;
                }

                double minDistance = Clustering.EuclideanDistance(cluster.dataPoints[i], cluster.clusterCenters[0], cluster.distanceWeights);
                int label = 0;
                for (int j = 1; j < cluster.numSpecifiedClusters; j++)
                {
                    double distance = Clustering.EuclideanDistance(cluster.dataPoints[i], cluster.clusterCenters[j], cluster.distanceWeights);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        label = j;
                    }
                }

                cluster.pointLabels[i] = label;
            }
        }

        /// <summary>
        /// Moves each center to the mean of the points carrying its label; a cluster with no
        /// members keeps its previous center because of the count check below.
        /// </summary>
        public void ComputeNewCentroids()
        {
            for (int i = 0; i < cluster.numSpecifiedClusters; i++)
            {
                double[] newCenter = new double[cluster.numDimensions];
                for (int j = 0; j < cluster.numDimensions; j++)
                {
                    newCenter[j] = 0.0;
                }

                double count = 0.0;
                for (int j = 0; j < cluster.numPoints; j++)
                {
                    if (cluster.pointLabels[j] == i)
                    {
                        for (int k = 0; k < cluster.numDimensions; k++)
                        {
                            newCenter[k] += cluster.dataPoints[j][k];
                        }
                        count++;
                    }
                }

                for (int j = 0; j < cluster.numDimensions; j++)
                {
                    if (count > 0.0)
                    {
                        cluster.clusterCenters[i][j] = (double)(newCenter[j]) / count;
                    }
                }
            }
        }
    }
}
