/*
 * Clusters the sample columns of a numeric input with a Bayesian hierarchical clustering, then
 * labels each cluster as one of three genotype indices or as no-call, and gives each sample a
 * confidence. AdaptData transposes and scales the input into X and projects each column of X onto
 * two Gaussian bumps to get the two-row matrix x. RunAlgorithm then sets the priors from x, builds
 * the tree into root, and picks the cluster top nodes. It assigns genotypes from the left and
 * right peaks of each cluster's mean curve and computes leaf confidences. SetResults then copies
 * labels and confidences out by leaf ID, so the calls must run in that order, sharing priors and
 * root.
 */
using System;
using DotNetMatrix;
using System.Collections.Generic;
using Pelmemex.VelnoRia.AnalysisEngine.HierarchicalClustering;
using System.Runtime.InteropServices;


namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public class BayesianHierarchicalClusteringAlgorithm
    {
        /// <summary>
        /// Hyperparameters for the Gaussian-Wishart model, filled by SetupPriorHyperParameters and
        /// read both when Run builds the tree and when CalculateDataConfidencesPerCluster scores
        /// leaves; m_0 holds one prior mean per genotype, indexed by the same cluster index 0, 1 or
        /// 2 that IdentifyGenotypes assigns.
        /// </summary>
        class Priors
        {
            // alpha0: concentration parameter in dirichlet distribution
            public double alpha_0 { get; set; }
            // nu0: degrees of freedom in Wishart distribution
            // beta: scaling parameter in Gaussian prior, the larger it is, 
            // the posterior mean asymptotically approaches prior mean.
            // m0: prior mean mu~N(m0, (beta0*W))
            public List<GeneralMatrix> m_0 { get; set; }
            // w0: scale _inverse_ matrix in Wishart distribution
            // This is the precsion matrix to be used for generating mu~N(m0, (beta0*W)).
            // ie. mu ~ N( mu | m_0, (beta_0*W_(-1))_(-1) )
            public GeneralMatrix W_0_inv { get; set; }
            public double beta_0 { get; set; }
            public double nu_0 { get; set; }
        }

        /// <summary>
        /// Cluster index given to samples that get no genotype; such leaves get confidence 0 and
        /// SetResults writes -1 into their label slot.
        /// </summary>
        private const int noCallIndex = -1;
        /// <summary>
        /// Used in three roles: floor for the larger peak area in the heterozygous ratio, the
        /// starting maximum that any probability must beat in SearchHighestProbability, and the
        /// no-call cutoff in AssignTopTreeNodeClusterIndex.
        /// </summary>
        private const double EPSILON = 1e-12;
        /// <summary>
        /// A half-curve whose summed signal is below 5% of the triangle under its end-to-end chord
        /// is flagged in the peak deviation table as having no usable peak.
        /// </summary>
        private const double SIGNAL_NOISE_RATIO_THRESHOLD = 0.05;
        /// <summary>
        /// One instance for the object's life; each RunAlgorithm call overwrites all its values.
        /// </summary>
        Priors priors = new Priors();
        /// <summary>
        /// Tree from the last Run; stays null if no run has happened or Merge threw, and then
        /// SetFinalClusterIndices returns 0 and SetResults returns false.
        /// </summary>
        BayesianTreeNode root;

        /// <summary>
        /// Both flags default to false; DetectBumps subtracts a linear baseline when only the first
        /// is true, while peak heights and peak areas subtract it only when both are true.
        /// </summary>
        bool linearBackgroundSubtraction;
        bool useLinearBackgroundSubtractionToCalculateProbability;

        bool LinearBackgroundSubtraction
        {
            get { return linearBackgroundSubtraction; }
            set { linearBackgroundSubtraction = value; }
        }

        /// <summary>
        /// Must run before RunAlgorithm, which needs both outputs: X is the transposed input scaled
        /// so its largest value is 1, and x has two rows and one column per column of X, holding
        /// each column's weights on the two bumps.
        /// </summary>
        public void AdaptData(double[][] data, out GeneralMatrix X, out GeneralMatrix x)
        {
            X = SetData(data);
            // Perform dimensional reduction.
            x = DimensionalReduction(X);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="X"></param>
        /// <param name="x"></param>
        /// <param name="numberOfClusters">number of clusters, usually 4.</param>
        /// <returns></returns>
        public bool RunAlgorithm(GeneralMatrix X, GeneralMatrix x, ref int numberOfClusters)
        {
            bool successful = true;
            // Any exception from the three steps, including the "No cluster has been found" and
            // "Peak spacing error" throws further down, ends here as false, and numberOfClusters
            // then keeps the caller's value.
            try
            {
                // Run hands the priors to the clustering object, so they must be set before it.
                SetupPriorHyperParameters(x);

                successful = Run(X, x);

                // Works on the tree that Run left in root; the returned count includes top nodes
                // that end up as no-call.
                numberOfClusters = SetFinalClusterIndices(X);
            }
            catch
            {
                successful = false;
                return successful;
            }

            return successful;
        }

        /// <summary>
        /// Only elements are written, so labels and confidences must already be allocated with a
        /// slot for every leaf ID; an ID past the end throws IndexOutOfRangeException, which is not
        /// caught here.
        /// </summary>
        public bool SetResults(ref int[] labels, ref double[] confidences)
        {
            if (null == root)
            {
                return false;
            }

            SetTreeNodeResults(root, ref labels, ref confidences);
            return true;
        }

        #region Data preprocessing
        /// <summary>
        /// Transposes the jagged input so data[p][o] becomes row o, column p, then divides every
        /// element by the largest input value. Example: 3 inner arrays of 96 values give a 96 x 3
        /// matrix whose maximum is 1. A maximum of zero makes every element NaN or infinite.
        /// </summary>
        private GeneralMatrix SetData(double[][] data)
        {
            // ncurve_pts is the number of outer arrays and ncurve the length of the first one; a
            // shorter inner array makes the copy loop throw IndexOutOfRangeException.
            int ncurve_pts = data.GetLength(0);
            int ncurve = data[0].GetLength(0);

            // data is in feature major
            double[][] Xdata = new double[ncurve][];
            int iCurve;
            for (iCurve = 0; iCurve < ncurve; iCurve++)
            {
                Xdata[iCurve] = new double[ncurve_pts];
            }

            double maximum = double.MinValue;

            for (int iObs = 0; iObs < ncurve; iObs++)
            {
                for (int iPt = 0; iPt < ncurve_pts; iPt++)
                {
                    double value = data[iPt][iObs];
                    Xdata[iObs][iPt] = data[iPt][iObs];
                    if (value > maximum)
                    {
                        maximum = value;
                    }
                }
            }

            // Scaling needs a second pass because the maximum is known only after every value has
            // been seen.
            for (int iObs = 0; iObs < ncurve; iObs++)
            {
                for (int iPt = 0; iPt < ncurve_pts; iPt++)
                {
                    Xdata[iObs][iPt] /= maximum;
                }
            }
            // Rows come from ncurve and columns from ncurve_pts, so each column of X holds one
            // outer array of the input.
            return new GeneralMatrix(Xdata, ncurve, ncurve_pts);
        }

        #endregion

        #region Dimensional reduction methods

        // Config.dimension_reduction
        private GeneralMatrix DimensionalReduction(GeneralMatrix X)
        {
            // Perform a dimension reduction to achieve robustness to 
            // clone shift.
            List<GeneralMatrix> factorAnalyzers = DesignFactorAnalyzers(X);
            return GetSubspaceData(X, factorAnalyzers);
        }

        /// <summary>
        /// Builds two Gaussian bumps over the n row positions of X, with width mu = n / 6, centred
        /// at 1.1 * n / 4 and 1.1 * 3n / 4, each scaled so its peak is 1. Example: n = 60 gives mu
        /// = 10 and centres 16.5 and 49.5.
        /// </summary>
        private List<GeneralMatrix> DesignFactorAnalyzers(GeneralMatrix X)
        {
            int dim = X.ColumnDimension;
            int numCurves = X.RowDimension;
            List<GeneralMatrix> factorAnalyzers = new List<GeneralMatrix>();

            // center of the Gaussian bump
            double mu = numCurves / 6.0;
            // taking the derivative of the Gaussain function: constant part
            double cc = 1 / Math.Sqrt(2 * Math.PI * mu * mu);

            double basisCenter = numCurves / 4.0;
            double[][] zeta = new double[numCurves][];
            // taking the derivative of the Gaussain function: variable part
            for (int i = 0; i < numCurves; i++)
            {
                zeta[i] = new double[1];

                // dt is the distance from position i to the bump centre; the 1.1 factor shifts
                // both centres to the right of the quarter points.
                double dt = basisCenter * 1.1 - i;
                double arg = -dt * dt / (2 * mu * mu);
                double val = cc * Math.Exp(arg);
                zeta[i][0] = val;
            }

            // The constant factor cc cancels here, since dividing by the largest value leaves only
            // the shape of the exponential.
            NormalizeToUnity(ref zeta);
            factorAnalyzers.Add(new GeneralMatrix(zeta));

            // Same construction as the first bump, centred at 1.1 times the three-quarter point.
            basisCenter = numCurves * 3 / 4.0;
            zeta = new double[numCurves][];
            // taking the derivative of the Gaussain function: variable part
            for (int i = 0; i < numCurves; i++)
            {
                zeta[i] = new double[1];

                double dt = basisCenter * 1.1 - i;
                double arg = -dt * dt / (2 * mu * mu);
                double val = cc * Math.Exp(arg);
                zeta[i][0] = val;
            }
            NormalizeToUnity(ref zeta);
            factorAnalyzers.Add(new GeneralMatrix(zeta));

            return factorAnalyzers;
        }

        /// <summary>
        /// Divides the single column by its largest entry; the Gaussian values passed in are all
        /// positive, so the divisor is never zero.
        /// </summary>
        private void NormalizeToUnity(ref double[][] m)
        {
            int numPts = m.GetLength(0);

            double maxValue = double.MinValue;
            for (int i = 0; i < numPts; i++)
            {
                if (m[i][0] > maxValue)
                {
                    maxValue = m[i][0];
                }
            }

            for (int i = 0; i < numPts; i++)
            {
                m[i][0] /= maxValue;
            }
        }

        /// <summary>
        /// Solves A * c = X, where A has the two bumps as columns; for a tall A, Solve returns the
        /// least-squares fit, giving a 2 x m matrix whose column j holds the two bump weights of
        /// column j of X.
        /// </summary>
        private GeneralMatrix GetSubspaceData(GeneralMatrix X, List<GeneralMatrix> factorAnalyzers)
        {
            int d = X.RowDimension;
            GeneralMatrix A = GetCoefficientMatrix(factorAnalyzers, d);

            // Need to fat check this to be sure we don't get NaNs.
            return A.Solve(X);
        }

        /// <summary>
        /// Each factor must be a d x 1 column; factor k becomes column k of the d x numFactors
        /// result.
        /// </summary>
        private GeneralMatrix GetCoefficientMatrix(List<GeneralMatrix> factorAnalyzers, int d)
        {
            int numFactors = factorAnalyzers.Count;
            GeneralMatrix output = new GeneralMatrix(d, numFactors);
            for (int iFactor = 0; iFactor < numFactors; iFactor++)
            {
                output.SetMatrix(0, d - 1, iFactor, iFactor, factorAnalyzers[iFactor]);
            }

            return output;
        }

        #endregion

        /// <summary>
        /// Setup the prior hyper parameters
        /// </summary>
        /// <param name="x">dimensional reduction data</param>
        private void SetupPriorHyperParameters(GeneralMatrix x)
        {
            int dim = x.ColumnDimension;
            // numCurves is the row count of x, which is 2 after the two-bump projection; the mean
            // vectors below write entries 0 and 1 and so need at least two rows.
            int numCurves = x.RowDimension;

            priors.alpha_0 = 226;

            priors.W_0_inv = GeneralMatrix.Identity(numCurves, numCurves);

            // Changing precision 
            priors.W_0_inv.MultiplyEquals(0.001);

            priors.nu_0 = numCurves;

            // Scaling parameter in Gaussian prior
            // This is changed from the original value of 1.0.
            priors.beta_0 = 1E-4;

            // Three prior means in the projected space: (1, 0) for index 0, (0.5, 0.5) for index 1
            // and (0, 1) for index 2. Their order in m_0 must match the X, H and Y rows of the
            // contingency table, because confidences look up m_0 by cluster index.
            double[][] initMeanNN = new double[numCurves][];
            for (int i = 0; i < numCurves; i++)
            {
                initMeanNN[i] = new double[1];
            }
            initMeanNN[0][0] = 1.0;
            initMeanNN[1][0] = 0.0;

            double[][] initMeanBG = new double[numCurves][];
            for (int i = 0; i < numCurves; i++)
            {
                initMeanBG[i] = new double[1];
            }
            initMeanBG[0][0] = 0.5;
            initMeanBG[1][0] = 0.5;

            double[][] initMeanNA = new double[numCurves][];
            for (int i = 0; i < numCurves; i++)
            {
                initMeanNA[i] = new double[1];
            }
            initMeanNA[0][0] = 0.0;
            initMeanNA[1][0] = 1.0;

            priors.m_0 = new List<GeneralMatrix>();
            priors.m_0.Add(new GeneralMatrix(initMeanNN));
            priors.m_0.Add(new GeneralMatrix(initMeanBG));
            priors.m_0.Add(new GeneralMatrix(initMeanNA));
        }

        /// <summary>
        /// Runs the Bayesian hierarchical clustering algorithm
        /// </summary>
        /// <param name="X">The raw data</param>
        /// <param name="x">The dimensional reduced data</param>
        private bool Run(GeneralMatrix X, GeneralMatrix x)
        {
            // Initialize and run the clustering.
            BayesianHierarchicalClustering bhc = new BayesianHierarchicalClustering(priors.alpha_0, priors.nu_0,
                        priors.beta_0, priors.m_0, priors.W_0_inv);

            // The clustering object gets both the scaled raw data and its two-row projection.
            bhc.Initialize(X, x);
            ProximityMetricDelegate metricFunction = null;

            // 8/24/2010 - newHC algorithm.
            // This step is the most expensive step (runs the tree).
            root = null;
            
            // root was cleared just before, so a throw from Merge leaves it null instead of
            // holding an earlier tree; the cast is needed because later steps read N, ClusterIndex
            // and Confidence from BayesianTreeNode.
            root = (BayesianTreeNode)((IHierarchicalClustering)bhc).Merge(metricFunction);

            // Always true here; failures surface only as exceptions caught in RunAlgorithm.
            return true;
        }

        // Sets the indices of the final clusters and returns cluster count.
        // Config.num_cluster_threshold: lower number means more clusters.
        //   smaller number means more strict clustering.
        // post_clusterNoCallThreshold used to be called Config.SHOULD_EXPLORE_SUBTREE_SPLIT.
        private int SetFinalClusterIndices(GeneralMatrix X)
        {
            if (null == root)
            {
                return 0;
            }

            List<BayesianTreeNode> clusterTopTreeNodes = root.FindClusterTopTreeNodes();

            // This throw reaches RunAlgorithm's catch and makes the run report false.
            if (clusterTopTreeNodes.Count < 1)
            {
                throw new Exception("No cluster has been found.");
            }
            // Assigning genotype colors.
            if (1 == clusterTopTreeNodes.Count)
            {
                // Unusual case where we only have a single cluster.
                root.SetClusterIndices(noCallIndex);
            }
            else
            {
                // 2/4/2010 - we need to detect two cases
                // Case 1: X/X is too close to X/-
                // Case 2: X/Y is too close to -/Y
                // This is for the A replacement.
                AssignClusterIndices(X, clusterTopTreeNodes);

                CalculateDataConfidencesPerCluster(clusterTopTreeNodes);
            }

            // In the single-cluster case every sample is no-call and no confidences are computed,
            // so they keep whatever the tree holds.
            int numberOfClusters = clusterTopTreeNodes.Count;

            return numberOfClusters;
        }

        /// <summary>
        /// Assigns genotypic cluster indices to each of the clusters detected
        /// by the hierarchical clustering.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="clusterTopTreeNodes">topTreeNodes</param>
        private void AssignClusterIndices(GeneralMatrix X, List<BayesianTreeNode> clusterTopTreeNodes)
        {
            // Two here means the two peak sides, left and right, not the three genotype rows of
            // the contingency table.
            const int numGenotypes = 2;
            int numTopTreeNodes = clusterTopTreeNodes.Count;

            // table that records whether the mean curves of top tree nodes have
            // reasonably symmetrical peaks
            // peakDeviationTable[0,i] = TRUE means top tree node i has its left  
            //     peak reasonably symmetrical, and false otherwise.
            // peakDeviationTable[1,i] = TRUE means top tree node i has its right 
            //     peak reasonably symmetrical, and false otherwise.
            bool[,] peakDeviationTable = new bool[numGenotypes, numTopTreeNodes];

            // numCurves is the row count of X, which is the length of each leaf's data column and
            // of each mean curve.
            int numCurves = X.RowDimension;
            int numPts = X.ColumnDimension;

            GeneralMatrix genotypeContingencyTable = CalculateGenotypeContingencyTable(
                clusterTopTreeNodes, numCurves, numPts, ref peakDeviationTable);

            IdentifyGenotypes(clusterTopTreeNodes, genotypeContingencyTable, peakDeviationTable);
        }

        /// <summary>
        /// Builds a 3 x k table, with rows X, H and Y and one column per top node, in four steps: a
        /// mean curve per cluster, flags for weak halves, two peak positions chosen across all mean
        /// curves, and the mean signal on each side of the midpoint between them, turned into
        /// probabilities.
        /// </summary>
        private GeneralMatrix CalculateGenotypeContingencyTable(List<BayesianTreeNode> clusterTopTreeNodes,
            int numCurves, int numPts, ref bool[,] peakDeviationTable)
        {
            List<GeneralMatrix> meanCurves = CalculateMeanCurves(clusterTopTreeNodes,
                numCurves, numPts);

            DetectBumps(meanCurves, ref peakDeviationTable);

            // For VC2020_29_0001_01, AA_ce2020_EP10-004_2253_001_A_1AH05 
            // yields a better clustering when not smoothed.
            List<int> maximumPeakLocations = DetectMaximumPeakLocationsFromAllCurves(
                meanCurves);

            List<double> leftPeakAreas = new List<double>();
            List<double> rightPeakAreas = new List<double>();

            CalculateLeftAndRightPeakAreasPerCurve(numCurves, meanCurves,
                maximumPeakLocations, leftPeakAreas, rightPeakAreas);

            GeneralMatrix genotypeContingencyTable = CalculateProbabilityFromPeakAreas(
                meanCurves, leftPeakAreas, rightPeakAreas);

            return genotypeContingencyTable;
        }

        /// <summary>
        /// Row 0 of peakDeviationTable flags a weak left half and row 1 a weak right half, per top
        /// node; entries are only ever set to true, so the table must start all false.
        /// </summary>
        private void DetectBumps(List<GeneralMatrix> meanCurves, ref bool[,] peakDeviationTable)
        {
            // numGenotypes = 2
            int numGenotypes = peakDeviationTable.GetLength(0);

            int numChromosomes = peakDeviationTable.GetLength(1);

            int numPtsCurve = meanCurves[0].RowDimension;
            // Curves are split at n / 2 with integer division; for odd n the right half gets the
            // extra point.
            int peakLocationLeftPeak = numPtsCurve / 2;

            for (int iChrom = 0; iChrom < numChromosomes; iChrom++)
            {
                GeneralMatrix curve = meanCurves[iChrom];

                double yBeginLeftPeak = curve.GetElement(0, 0);
                double yEndLeftPeak = curve.GetElement(peakLocationLeftPeak, 0);
                double deltaYLeftPeak = Math.Abs(yEndLeftPeak - yBeginLeftPeak);
                // Area of the triangle between the half's end-to-end chord and its lower end.
                // Example: n = 10, y(0) = 0.2 and y(5) = 0.4 give 0.2 * 5 / 2 = 0.5, so the half
                // is flagged only if its summed signal is below 0.025.
                double areaBesideLeftPeak = deltaYLeftPeak * peakLocationLeftPeak / 2.0;
                double accumulatedAreaLeftPeak = 0;
                for (int i = 0; i < peakLocationLeftPeak; i++)
                {
                    double y = curve.GetElement(i, 0);
                    if (linearBackgroundSubtraction)
                    {
                        double dy = (double)(yEndLeftPeak - yBeginLeftPeak) * i / peakLocationLeftPeak
                            + yBeginLeftPeak;
                        y -= dy;
                    }
                    accumulatedAreaLeftPeak += y;
                }
                // When both ends are equal the area is zero, so the ratio is infinite or NaN; only
                // a negative sum then gives a value below the threshold and sets the flag.
                double ratio = accumulatedAreaLeftPeak / areaBesideLeftPeak;
                if (ratio < SIGNAL_NOISE_RATIO_THRESHOLD)
                {
                    peakDeviationTable[0, iChrom] = true;
                }

                // Process the right peak
                yBeginLeftPeak = yEndLeftPeak;
                yEndLeftPeak = curve.GetElement(numPtsCurve - 1, 0);
                deltaYLeftPeak = Math.Abs(yEndLeftPeak - yBeginLeftPeak);
                areaBesideLeftPeak = deltaYLeftPeak * peakLocationLeftPeak / 2.0;
                accumulatedAreaLeftPeak = 0;
                for (int i = peakLocationLeftPeak; i < numPtsCurve; i++)
                {
                    double y = curve.GetElement(i, 0);
                    if (linearBackgroundSubtraction)
                    {
                        double dy = (double)(yEndLeftPeak - yBeginLeftPeak) * (i - peakLocationLeftPeak)
                            / peakLocationLeftPeak + yBeginLeftPeak;
                        y -= dy;
                    }
                    accumulatedAreaLeftPeak += y;
                }
                ratio = accumulatedAreaLeftPeak / areaBesideLeftPeak;
                if (ratio < SIGNAL_NOISE_RATIO_THRESHOLD)
                {
                    peakDeviationTable[1, iChrom] = true;
                }
            }
        }

        // Calculates the mean, per cluster top tree node.
        private List<GeneralMatrix> CalculateMeanCurves(List<BayesianTreeNode> clusterTopTreeNodes,
            int numCurves, int numPts)
        {
            // Each leaf's Data must be a numCurves x 1 column, since it is added straight onto the
            // zero-filled mean.
            List<GeneralMatrix> meanCurves = new List<GeneralMatrix>();

            foreach (BayesianTreeNode clusterTopTreeNode in clusterTopTreeNodes)
            {
                List<TreeNode> leaves = new List<TreeNode>();
                clusterTopTreeNode.GetLeaves(leaves);

                // take average of all curves in this tree node cluster
                int numCurvesInTreeNodes = 1;
                // avenrage trace for all leaf nodes in this cluster,
                // where each leaf node represents one curve
                GeneralMatrix meanCurve = new GeneralMatrix(numCurves, numCurvesInTreeNodes, 0.0);

                foreach (TreeNode leave in leaves)
                {
                    meanCurve.AddEquals(leave.Data);
                }

                // Dividing the sum by the leaf count turns it into the per-point average over all
                // samples in the cluster.
                meanCurve.MultiplyEquals(1.0 / leaves.Count);

                meanCurves.Add(meanCurve);
            }

            return meanCurves;
        }

        // Counts the number of curves in each cluster
        private List<int> ClusterMemberCounts(List<BayesianTreeNode> clusterTopTreeNodes)
        {
            List<int> numCurvesInClusters = new List<int>();

            foreach (BayesianTreeNode clusterTopTreeNode in clusterTopTreeNodes)
            {
                int counter = 0;
                clusterTopTreeNode.CountLeaves(ref counter);
                numCurvesInClusters.Add(counter);
            }

            return numCurvesInClusters;
        }

        /// <summary>
        /// Detects the maximum peak locations for all curves in each cluster
        /// </summary>
        /// <param name="meanCurves"></param>
        /// <returns></returns>
        private List<int> DetectMaximumPeakLocationsFromAllCurves(List<GeneralMatrix> meanCurves)
        {
            // Row 0 of both tables holds left-half results and row 1 right-half results, with one
            // column per mean curve.
            const int numGenotypes = 2;
            int numClusterTopTreeNodes = meanCurves.Count;

            // only two genotypes
            GeneralMatrix peakContingencyTable = new GeneralMatrix(numGenotypes, numClusterTopTreeNodes);
            // locationTable records the peak location for the MLE.
            GeneralMatrix locationTable = new GeneralMatrix(numGenotypes, numClusterTopTreeNodes);

            // Use the information to detect peak. A peak is the maximum of a curve.
            DetectPeaksHeightsAndLocations(meanCurves, peakContingencyTable, locationTable);

            // different from that of MATLAB. cgimaDiff, VC2020_29_0001_01_3_1AL01, (10, 2)
            List<int> maximumPeakLocations = AssignLeftAndRightPeaksByHeights(meanCurves,
                peakContingencyTable, locationTable);

            return maximumPeakLocations;
        }

        /// <summary>
        /// Detects the peak heights and peak locations from the mean curves.
        /// </summary>
        /// <param name="meanCurves"></param>
        /// <param name="peakContingencyTable"></param>
        /// <param name="locationTable"></param>
        private void DetectPeaksHeightsAndLocations(List<GeneralMatrix> meanCurves,
            GeneralMatrix peakContingencyTable, GeneralMatrix locationTable)
        {
            // Fills peakContingencyTable with the highest value in each half of each curve and
            // locationTable with the index where it occurs; a half with no points keeps height
            // double.MinValue and location -1.
            int chromIndex = 0;
            int leftPeakGenotypeIndex = 0;
            int rightPeakGenotypeIndex = 1;

            foreach (GeneralMatrix curve in meanCurves)
            {
                int numPtsCurve = curve.RowDimension;
                // Same split at n / 2 as DetectBumps, so the flags and heights refer to the same
                // halves.
                int peakLocationLeftPeak = numPtsCurve / 2;
                double maxiLeft = double.MinValue;
                double yBeginLeftPeak = curve.GetElement(0, 0);
                double yEndLeftPeak = curve.GetElement(peakLocationLeftPeak, 0);
                int heightLocLeft = -1;
                for (int i = 0; i < peakLocationLeftPeak; i++)
                {
                    double curValue = curve.GetElement(i, 0);
                    if ((useLinearBackgroundSubtractionToCalculateProbability) && (linearBackgroundSubtraction))
                    {
                        double val = (double)(yEndLeftPeak - yBeginLeftPeak) * i / peakLocationLeftPeak
                            + yBeginLeftPeak;
                        curValue -= val;
                    }
                    if (curValue > maxiLeft)
                    {
                        maxiLeft = curValue;
                        heightLocLeft = i;
                    }
                }
                peakContingencyTable.SetElement(leftPeakGenotypeIndex, chromIndex, maxiLeft);
                locationTable.SetElement(leftPeakGenotypeIndex, chromIndex, (double)heightLocLeft);

                double maxiRight = double.MinValue;
                yBeginLeftPeak = yEndLeftPeak;

                yEndLeftPeak = curve.GetElement(numPtsCurve - 1, 0);


                int heightLocRight = -1;
                for (int i = peakLocationLeftPeak; i < numPtsCurve; i++)
                {
                    double curValue = curve.GetElement(i, 0);
                    if ((useLinearBackgroundSubtractionToCalculateProbability) && (linearBackgroundSubtraction))
                    {
                        double val = (double)(yEndLeftPeak - yBeginLeftPeak) * i / peakLocationLeftPeak
                            + yBeginLeftPeak;
                        curValue -= val;

                    }
                    if (curValue > maxiRight)
                    {
                        maxiRight = curValue;
                        heightLocRight = i;
                    }
                }
                peakContingencyTable.SetElement(rightPeakGenotypeIndex, chromIndex, maxiRight);
                locationTable.SetElement(rightPeakGenotypeIndex, chromIndex, (double)heightLocRight);

                chromIndex++;
            }
        }

        // The iLeftPeak logic is not robust yet.
        // Working with VC2020_29_0001_01_3_1AL01 and 
        // AA_ce2020_EP10-004_2253_001_A_1AH04
        /// <summary>
        /// Assigns cluster indices by peak heights. 
        /// </summary>
        /// <param name="meanCurves"></param>
        /// <param name="peakContingencyTable"></param>
        /// <param name="locationTable"></param>
        /// <returns></returns>
        private List<int> AssignLeftAndRightPeaksByHeights(List<GeneralMatrix> meanCurves,
            GeneralMatrix peakContingencyTable, GeneralMatrix locationTable)
        {
            // Greedily pairs peak sides with clusters: each step takes the largest remaining
            // height whose side and cluster are both unused, so one cluster supplies the left peak
            // and a different one the right. Example: heights [[0.9, 0.3], [0.2, 0.8]] pick left
            // from cluster 0, then right from cluster 1.
            const int numGenotypes = 2;
            int numChromosomes = meanCurves.Count;

            List<int> acceptedGenotypes = new List<int>();
            List<int> acceptedChromosomes = new List<int>();
            List<int> maximumPeakLocations = new List<int>();

            // It's safe to search twice the number of {Genotypes or Chromosomes}.
            for (int iStep = 0; acceptedChromosomes.Count < numGenotypes && iStep < 2 * numGenotypes; iStep++)
            {
                double maxMeasure = double.MinValue;
                int tempLeftPeak = -1;
                int tempRightPeak = -1;

                // Find the maximum curve (curve index) for each type.
                for (int genotype = 0; genotype < numGenotypes; genotype++)
                {
                    if (acceptedGenotypes.Contains(genotype))
                    {
                        continue;
                    }

                    for (int chromosome = 0; chromosome < numChromosomes; chromosome++)
                    {
                        if (acceptedChromosomes.Contains(chromosome))
                        {
                            continue;
                        }

                        double value = peakContingencyTable.GetElement(genotype, chromosome);
                        if (value > maxMeasure)
                        {
                            // tempLeftPeak records the row, which is the peak side, and
                            // tempRightPeak the cluster column.
                            maxMeasure = value;
                            tempLeftPeak = genotype;
                            tempRightPeak = chromosome;
                        }
                    }
                }

                if (tempLeftPeak != -1 && tempRightPeak != -1)
                {
                    acceptedGenotypes.Add(tempLeftPeak);
                    acceptedChromosomes.Add(tempRightPeak);
                    int peakLocation = Convert.ToInt32(locationTable.GetElement(tempLeftPeak, tempRightPeak));
                    maximumPeakLocations.Add(peakLocation);
                }
            }

            // Sorting makes element 0 the leftmost of the two chosen peak positions, which the
            // area step relies on.
            maximumPeakLocations.Sort();

            return maximumPeakLocations;
        }

        /// <summary>
        /// Calculates the left and right peak areas per mean curve.
        /// </summary>
        /// <param name="numPts"></param>
        /// <param name="meanCurves"></param>
        /// <param name="peakLocations"></param>
        /// <param name="leftPeakAreas"></param>
        /// <param name="rightPeakAreas"></param>
        private void CalculateLeftAndRightPeakAreasPerCurve(int numPts,
            List<GeneralMatrix> meanCurves, List<int> peakLocations,
            List<double> leftPeakAreas, List<double> rightPeakAreas)
        {
            // Needs at least two peak positions, or the indexing throws. Example: peaks at 12 and
            // 40 give xCenter 26 and xRange 14, so the windows are [12, 26) and [26, 40).
            int xCenter = (peakLocations[1] + peakLocations[0]) / 2;

            int xRange = (peakLocations[1] - peakLocations[0] + 1) / 2;
            // xRange of at least 2 means the peaks are at least 3 points apart, which keeps both
            // window widths below positive.
            if (xRange < 2)
            {
                // Might need better error handling.
                throw new Exception("Peak spacing error.");
            }

            int leftLocation = xCenter - xRange;
            int rightLocation = xCenter + xRange;

            // Clamping keeps both windows inside the curve; rightLocation may equal numPts because
            // it is an exclusive bound.
            leftLocation = Math.Max(0, leftLocation);
            rightLocation = Math.Min(numPts, rightLocation);

            foreach (GeneralMatrix curve in meanCurves)
            {
                double leftPeakArea = 0.0;

                double yBeginLeftPeak = curve.GetElement(0, 0);
                double yEndLeftPeak = curve.GetElement(xCenter, 0);

                for (int i = leftLocation; i < xCenter; i++)
                {
                    double y = curve.GetElement(i, 0);
                    if ((useLinearBackgroundSubtractionToCalculateProbability) && (linearBackgroundSubtraction))
                    {
                        double val = (double)(yEndLeftPeak - yBeginLeftPeak) * i / xCenter
                            + yBeginLeftPeak;
                        y -= val;
                    }
                    leftPeakArea += y;
                }
                // Dividing by the window width turns the sum into a mean level, so the two sides
                // can be compared even when their widths differ.
                leftPeakArea /= (xCenter - leftLocation);
                leftPeakAreas.Add(leftPeakArea);

                double rightPeakArea = 0.0;
                yBeginLeftPeak = yEndLeftPeak;
                // The right-side baseline runs from the centre point to the last point of the
                // right window.
                yEndLeftPeak = curve.GetElement(rightLocation - 1, 0);
                for (int i = xCenter; i < rightLocation; i++)
                {
                    double y = curve.GetElement(i, 0);
                    if ((useLinearBackgroundSubtractionToCalculateProbability) && (linearBackgroundSubtraction))
                    {
                        double val = (double)(yEndLeftPeak - yBeginLeftPeak) * i / xCenter
                            + yBeginLeftPeak;
                        y -= val;
                    }

                    rightPeakArea += y;
                }
                rightPeakArea /= (rightLocation - xCenter);
                rightPeakAreas.Add(rightPeakArea);
            }

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="meanCurves"></param>
        /// <param name="leftPeakAreas"></param>
        /// <param name="rightPeakAreas"></param>
        /// <returns></returns>
        private GeneralMatrix CalculateProbabilityFromPeakAreas(List<GeneralMatrix> meanCurves,
            List<double> leftPeakAreas, List<double> rightPeakAreas)
        {
            // Rows are X, H and Y; each column sums to 1, since H gets the ratio and the larger
            // side gets its complement.
            int numChromosomes = meanCurves.Count;

            const int numGenotypes = 3;

            GeneralMatrix probability = new GeneralMatrix(numGenotypes, numChromosomes, 0.0);

            for (int i = 0; i < numChromosomes; i++)
            {
                double hetProb = CalculateHeterozygousProbability(i, leftPeakAreas, rightPeakAreas);
                SetGenotypesProbabilities(i, probability, hetProb, leftPeakAreas, rightPeakAreas);
            }

            return probability;
        }

        private double CalculateHeterozygousProbability(int curveIndex,
            List<double> leftPeakAreas, List<double> rightPeakAreas)
        {
            // Ratio of the smaller to the larger side, both clipped at zero. Example: left 0.8 and
            // right 0.2 give 0.25, while a larger side below EPSILON gives 0.
            double smallValue = Math.Min(leftPeakAreas[curveIndex], rightPeakAreas[curveIndex]);
            double bigValue = Math.Max(leftPeakAreas[curveIndex], rightPeakAreas[curveIndex]);

            smallValue = Math.Max(smallValue, 0.0);
            bigValue = Math.Max(bigValue, 0.0);

            if (bigValue < EPSILON)
            {
                smallValue = 0.0;
                bigValue = EPSILON;
            }

            double heterozygousProbability = smallValue / bigValue;
            return heterozygousProbability;
        }

        private void SetGenotypesProbabilities(int curveIndex, GeneralMatrix probability,
            double heterozygousProbability, List<double> leftPeakAreas, List<double> rightPeakAreas)
        {
            const int iX = 0;
            const int iH = 1;
            const int iY = 2;

            probability.SetElement(iH, curveIndex, heterozygousProbability);
            double complementHetProbability = 1 - heterozygousProbability;
            // Ties go to Y, because only a strictly larger left area selects X. Example: H = 0.25
            // with left larger gives X = 0.75 and Y = 0.
            if (leftPeakAreas[curveIndex] > rightPeakAreas[curveIndex])
            {
                // X is to the left of Y.
                probability.SetElement(iX, curveIndex, complementHetProbability);
                probability.SetElement(iY, curveIndex, 0.0);
            }
            else
            {
                // Y is to the left of X.
                probability.SetElement(iX, curveIndex, 0.0);
                probability.SetElement(iY, curveIndex, complementHetProbability);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="clusterTopTreeNodes">topTreeNodes</param>
        /// <param name="contingencyTable">genetypeProbability</param>
        /// <param name="peakDeviationTable">goodPeaksATable</param>
        private void IdentifyGenotypes(List<BayesianTreeNode> clusterTopTreeNodes,
            GeneralMatrix contingencyTable, bool[,] peakDeviationTable)
        {
            // Assigns each genotype row to at most one top node and each top node to at most one
            // genotype, taking the best remaining probability first, so at most three clusters get
            // genotypes.
            int numGenotypes = contingencyTable.RowDimension;
            int numChromosomes = contingencyTable.ColumnDimension;

            List<int> assignedGenotypeIndices = new List<int>();
            List<int> assignedTopTreeNodeIndices = new List<int>();

            // The loop stops once every top node or every genotype is used; the iteration cap
            // bounds it when no pair qualifies, since a pass that finds nothing changes no state.
            int maxIter = numChromosomes * numGenotypes;

            // break if we assigned all genotypes
            for (int iter = 0; !((assignedTopTreeNodeIndices.Count >=
                numChromosomes) ||
                assignedGenotypeIndices.Count >= numGenotypes) && iter < 2 * maxIter; iter++)
            {
                // Recomputed each pass because the largest unassigned cluster shrinks as clusters
                // are assigned.
                int populationThreshold = GetTopTreeNodesPopulationThreshold(clusterTopTreeNodes,
                    assignedTopTreeNodeIndices);

                int genotypeIndex = -1;
                int topTreeNodeIndex = -1;
                double maximumProbability = SearchHighestProbability(ref genotypeIndex,
                    ref topTreeNodeIndex, contingencyTable, assignedGenotypeIndices,
                    assignedTopTreeNodeIndices, populationThreshold, clusterTopTreeNodes,
                    peakDeviationTable);

                // Preventing infinite loop.
                if (genotypeIndex != -1 && topTreeNodeIndex != -1)
                {
                    // Only reached when the search found a pair, which also means its probability
                    // exceeded EPSILON.
                    AssignTopTreeNodeClusterIndex(genotypeIndex, topTreeNodeIndex, maximumProbability,
                        clusterTopTreeNodes, assignedGenotypeIndices,
                        assignedTopTreeNodeIndices);
                }
            }

            // Runs after the loop so that clusters left without a genotype, and one-sample
            // clusters, become no-call.
            SetUnassignedTreeNodes(clusterTopTreeNodes, assignedTopTreeNodeIndices);
        }

        /// <summary>
        /// Returns min(5, floor(0.25 * largest unassigned cluster size)). Example: a largest size
        /// of 12 gives 3, and 40 gives 5; so small clusters can still qualify when every cluster is
        /// small.
        /// </summary>
        private int GetTopTreeNodesPopulationThreshold(List<BayesianTreeNode> clusterTopTreeNodes,
            List<int> assignedTopTreeNodeIndices)
        {
            int maximumPopulation = 0;
            int counter = 0;

            foreach (BayesianTreeNode clusterTopTreeNode in clusterTopTreeNodes)
            {
                // The post-increment keeps counter equal to the node's position even when the node
                // is skipped.
                if (assignedTopTreeNodeIndices.Contains(counter++))
                {
                    continue;
                }

                if (clusterTopTreeNode.N > maximumPopulation)
                {
                    maximumPopulation = clusterTopTreeNode.N;
                }
            }

            {
                const int threshold = 5;        // dropped this from 7 to 5

                // Dropped the percentage from 0.3 to 0.25
                const double percentage = 0.25;
                int vcThreshold = (int)(maximumPopulation * percentage);
                return Math.Min(threshold, vcThreshold);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="genotypeIndex">genotypeIndex</param>
        /// <param name="topTreeNodeIndex">topTreeIndex</param>
        /// <param name="contingencyTable">genotypeProbability</param>
        /// <param name="assignedGenotypeIndices">assignedGTs</param>
        /// <param name="assignedTopTreeNodeIndices">assignedIndices</param>
        /// <param name="populationThreshold">vcThreshold</param>
        /// <param name="clusterTopTreeNodes">topTreeNodes</param>
        /// <param name="peakDeviationTable">goodPeaksATable</param>
        /// <returns></returns>
        private double SearchHighestProbability(ref int genotypeIndex, ref int topTreeNodeIndex,
            GeneralMatrix contingencyTable, List<int> assignedGenotypeIndices,
            List<int> assignedTopTreeNodeIndices, int populationThreshold,
            List<BayesianTreeNode> clusterTopTreeNodes, bool[,] peakDeviationTable)
        {
            int numGenotypes = contingencyTable.RowDimension;
            int numChromosomes = contingencyTable.ColumnDimension;

            // Starting at EPSILON means only probabilities above it can win; if none does, EPSILON
            // is returned and both ref indices keep their incoming values.
            double maximumProbability = EPSILON;

            for (int topTreeNodeIdx = 0; topTreeNodeIdx < numChromosomes; topTreeNodeIdx++)
            {
                // Skips nodes already assigned and nodes with fewer samples than the population
                // threshold.
                if (assignedTopTreeNodeIndices.Contains(topTreeNodeIdx) ||
                    clusterTopTreeNodes[topTreeNodeIdx].N < populationThreshold)
                {
                    continue;
                }

                for (int genotypeIdx = 0; genotypeIdx < numGenotypes; genotypeIdx++)
                {
                    // hasGoodPeak means the peakDeviationTable[genotypeIdx]==false(not an entire peak)
                    // We need to detect two cases
                    // Case 1: X/X is too close to X/-
                    // Case 2: X/Y is too close to -/Y
                    // This is for the A replacement.
                    bool hasGoodPeak = HasGoodPeak(genotypeIdx, topTreeNodeIdx,
                        peakDeviationTable);

                    // A genotype is a candidate for this node only if the halves it needs are not
                    // flagged and no other node has taken it yet.
                    if (hasGoodPeak && !assignedGenotypeIndices.Contains(genotypeIdx))
                    {
                        double pro = contingencyTable.GetElement(genotypeIdx, topTreeNodeIdx);
                        if (pro > maximumProbability)
                        {
                            maximumProbability = pro;
                            genotypeIndex = genotypeIdx;
                            topTreeNodeIndex = topTreeNodeIdx;
                        }
                    }
                }
            }

            return maximumProbability;
        }

        // Determines whether a genotype's peak is good.
        private bool HasGoodPeak(int genotypeIndex, int topTreeNodeIndex,
            bool[,] peakDeviationTable)
        {
            const int leftPeak = 0;
            const int rightPeak = 1;

            const int iX = 0;
            const int iH = 1;
            const int iY = 2;

            // A true entry in peakDeviationTable marks a weak half, so a good peak is a false
            // entry; genotype indices other than 0, 1 and 2 count as good.
            bool hasGoodPeak = true;

            bool isLeftPeakGood = !peakDeviationTable[leftPeak, topTreeNodeIndex];
            bool isRightPeakGood = !peakDeviationTable[rightPeak, topTreeNodeIndex];

            if (genotypeIndex == iX)
            {
                // only needs left peak
                hasGoodPeak = isLeftPeakGood;
            }
            else if (genotypeIndex == iH)
            {
                //needs both left and right peaks
                hasGoodPeak = isLeftPeakGood && isRightPeakGood;
            }
            else if (genotypeIndex == iY)
            {
                //only needs right peak
                hasGoodPeak = isRightPeakGood;
            }

            return hasGoodPeak;
        }

        private void AssignTopTreeNodeClusterIndex(int genotypeIndex, int topTreeNodeIndex,
            double maximumProbability, List<BayesianTreeNode> clusterTopTreeNodes,
            List<int> assignedGenotypeIndices, List<int> assignedTopTreeNodeIndices)
        {
            // Both indices are marked as used before the label is set, so later searches skip this
            // node and this genotype.
            const double noCallThreshold = EPSILON;
            assignedGenotypeIndices.Add(genotypeIndex);
            assignedTopTreeNodeIndices.Add(topTreeNodeIndex);

            // The genotype index becomes the node's cluster index, which later selects the prior
            // mean in CalculateDataConfidencesPerCluster.
            if (maximumProbability > noCallThreshold)
            {
                clusterTopTreeNodes[topTreeNodeIndex].SetClusterIndices(genotypeIndex);
            }
            else
            {
                clusterTopTreeNodes[topTreeNodeIndex].SetClusterIndices(noCallIndex);
            }
        }

        /// <summary>
        /// SetAndHandleUnassignedTreeNodes
        /// </summary>
        /// <param name="clusterTopTreeNodes">topTreeNodes</param>
        /// <param name="assignedTopTreeNodeIndices">assignedIndices</param>
        private void SetUnassignedTreeNodes(List<BayesianTreeNode> clusterTopTreeNodes,
            List<int> assignedTopTreeNodeIndices)
        {
            // Top nodes that got no genotype, and assigned top nodes with only one sample, are set
            // to no-call.
            for (int i = 0; i < clusterTopTreeNodes.Count; i++)
            {
                if (assignedTopTreeNodeIndices.Contains(i))
                {
                    // single-curve tree nodes are discarded
                    if (clusterTopTreeNodes[i].N == 1)
                    {
                        clusterTopTreeNodes[i].SetClusterIndices(noCallIndex);
                    }
                    continue;
                }
                clusterTopTreeNodes[i].SetClusterIndices(noCallIndex);
            }
        }

        /// <summary>
        /// Calculates the confidence for each data tree node.
        /// </summary>
        /// <param name="clusterTopTreeNodes"></param>
        private void CalculateDataConfidencesPerCluster(List<BayesianTreeNode> clusterTopTreeNodes)
        {
            foreach (BayesianTreeNode clusterTopTreeNode in clusterTopTreeNodes)
            {
                List<TreeNode> leaves = new List<TreeNode>();
                clusterTopTreeNode.GetLeaves(leaves);

                // Set confidences.
                int clusterIndex = clusterTopTreeNode.ClusterIndex;
                // No-call clusters skip the Gaussian-Wishart step and their leaves get confidence
                // 0.
                if (clusterIndex == noCallIndex)
                {
                    foreach (TreeNode leaf in leaves)
                    {
                        (leaf as BayesianTreeNode).Confidence = 0.0;
                    }

                    continue;
                }

                // Every other cluster index must be 0, 1 or 2 so that it selects one of the three
                // prior means.
                GeneralMatrix mean = priors.m_0[clusterIndex];


                // Uses the shared priors with the genotype's own prior mean, over only this
                // cluster's leaves.
                GaussianWishartDistribution gaussian = new GaussianWishartDistribution(priors.nu_0, priors.beta_0,
                    mean, priors.W_0_inv, leaves);
                gaussian.CalculateDataConfidences();

                foreach (BayesianTreeNode leaf in leaves)
                {
                    // Treats Confidence as a percentage and raises the fraction to the power 0.1,
                    // which pulls values toward 100. Example: 50 becomes about 93.3 and 1 becomes
                    // about 63.1.
                    double normalizedConfidence = Math.Pow(leaf.Confidence / 100.0, 0.1) * 100.0;
                    leaf.Confidence = normalizedConfidence;
                }
            }
        }

        /// <summary>
        /// Depth-first walk that writes each leaf's label and confidence at the array position
        /// given by its numeric ID.
        /// </summary>
        private void SetTreeNodeResults(BayesianTreeNode treeNode, ref int[] labels, ref double[] confidences)
        {
            if (treeNode.IsLeaf)
            {
                int index = -1;
                try
                {
                    // A leaf whose ID does not convert to an integer is skipped, and its slots
                    // keep their earlier values.
                    index = Convert.ToInt32(treeNode.ID);
                }
                catch
                {
                    // The label is not setup properly.
                    return;
                }
                labels[index] = treeNode.ClusterIndex;
                confidences[index] = treeNode.Confidence;
                return;
            }

            // Child nodes are cast with as, so a child that is not a BayesianTreeNode becomes null
            // and the next IsLeaf call throws.
            SetTreeNodeResults(treeNode.Left as BayesianTreeNode, ref labels, ref confidences);
            SetTreeNodeResults(treeNode.Right as BayesianTreeNode, ref labels, ref confidences);
        }
    }
}
