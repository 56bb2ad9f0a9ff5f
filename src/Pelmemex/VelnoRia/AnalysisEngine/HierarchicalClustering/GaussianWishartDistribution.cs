/*
 * Scores a list of D×1 vectors under a Gaussian–Wishart prior and can give each leaf a confidence
 * from a fitted Gaussian. The hyperparameters nu_0, beta_0, m_0 and W_0_inv are either passed in
 * or learned by the one-list constructor, which starts from the sample mean and covariance and
 * runs exactly 30 rounds of E_Step then M_Step, with no convergence test.
 * CalculateLogMarginalLikelihood adds a π term to a ratio of gamma-function, determinant and beta
 * terms built from W_k_inv. CalculateDataConfidences fits mu_hat and sigma_hat and then scores the
 * leaves, which only the TreeNode constructor supplies.
 */
using System;
using System.Collections.Generic;
using DotNetMatrix;

namespace Pelmemex.VelnoRia.AnalysisEngine.HierarchicalClustering
{
    public class GaussianWishartDistribution
    {
        #region Constants
        const double EPSILON = 1e-12;
        const int MAXIMUM_NUMBER_OF_ITERATION = 30;
        #endregion

        #region Properties

        #region Public Properties
        public double nu_0 { get; set; }

        public double beta_0 { get; set; }

        public GeneralMatrix m_0 { get; set; }

        public GeneralMatrix W_0_inv { get; set; }

        public GeneralMatrix x_bar { get; set; }
        #endregion

        #region Private Properties
        List<GeneralMatrix> dataList;

        /// <summary>
        /// D is the length of the first vector and N the number of vectors; both are doubles and
        /// are cast to int for matrix sizes.
        /// </summary>
        double D;

        double N;

        /// <summary>
        /// Written by CalculateMaximumAPosterioriEstimates and read by
        /// SetLeafConfidencesFromBivariateNormal, so the first must run before the second.
        /// </summary>
        GeneralMatrix mu_hat;

        GeneralMatrix sigma_hat;

        List<TreeNode> leaves;

        /// <summary>
        /// Posterior values set by E_Step, with beta_k also set by the MAP step; the learning pass
        /// ends by copying m_k and W_k_inv into the prior.
        /// </summary>
        GeneralMatrix m_k;

        GeneralMatrix W_k_inv;

        double beta_k;

        double nu_k;
        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// dataList must be non-empty because D is read from its first element. leaves stays null
        /// here, so CalculateDataConfidences would fail on it.
        /// </summary>
        public GaussianWishartDistribution(List<GeneralMatrix> dataList)
        {
            this.dataList = dataList;
            N = dataList.Count;
            D = dataList[0].RowDimension;
            LearningGaussianWishartHyperParameters();
        }

        public GaussianWishartDistribution(double nu_0, double beta_0, GeneralMatrix m_0, GeneralMatrix W_0_inv, List<GeneralMatrix> dataList)
        {
            this.nu_0 = nu_0;
            this.beta_0 = beta_0;
            this.m_0 = m_0;
            this.W_0_inv = W_0_inv;
            this.dataList = dataList;
            N = dataList.Count;
            D = dataList[0].RowDimension;
        }

        /// <summary>
        /// Every leaf must be a BayesianTreeNode; for any other type the as-cast gives null and
        /// reading SubspaceData throws.
        /// </summary>
        public GaussianWishartDistribution(double nu_0, double beta_0, GeneralMatrix m_0, GeneralMatrix W_0_inv, List<TreeNode> leaves)
        {
            this.nu_0 = nu_0;
            this.beta_0 = beta_0;
            this.m_0 = m_0;
            this.W_0_inv = W_0_inv;
            this.leaves = leaves;

            dataList = new List<GeneralMatrix>();
            foreach (var node in this.leaves)
            {
                GeneralMatrix data = (node as BayesianTreeNode).SubspaceData;
                dataList.Add(data);
            }
            N = dataList.Count;
            D = dataList[0].RowDimension;
        }
        #endregion

        #region Public Methods

        public double CalculateLogMarginalLikelihood()
        {
            // Example: N = 4 vectors with D = 2 give -(8/2)·ln π = -4 ln π.
            double m1 = -(N * D / 2) * Math.Log(Math.PI);
            double m2 = CalculateLogGaussianWishartNormalizationRatio();
            double logMarginalLikelihood = m1 + m2;
            return logMarginalLikelihood;
        }

        public void CalculateDataConfidences()
        {
            CalculateMaximumAPosterioriEstimates();
            SetLeafConfidencesFromBivariateNormal();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Computes the multivariate log-gamma difference at (nu_0+N)/2 and nu_0/2, plus
        /// (nu_0/2)·ln|W_0_inv| - (nu_k/2)·ln|W_k_inv|, plus (D/2)·ln(beta_0/(beta_0+N)). Both
        /// determinants must be positive for Math.Log to give finite values.
        /// </summary>
        private double CalculateLogGaussianWishartNormalizationRatio()
        {
            double v_hat_k = nu_0 + N;

            double logGamma_D_beta_k = LogGamma_D(v_hat_k / 2.0);
            double logGamma_D_beta_p = LogGamma_D(nu_0 / 2.0);

            double m21 = logGamma_D_beta_k - logGamma_D_beta_p;

            double detW_p_inv = W_0_inv.Determinant();
            double logDetW_p_inv = Math.Log(detW_p_inv);

            double logDetW_k_inv = Calculate_logDetW_k_inv();

            double m22 = (nu_0 / 2.0) * logDetW_p_inv - (v_hat_k / 2.0) * logDetW_k_inv;

            double B_k_hat = beta_0 + N;

            double logB_0 = Math.Log(beta_0);
            double logB_k_hat = Math.Log(B_k_hat);

            double m23 = (D / 2.0) * (logB_0 - logB_k_hat);

            double r = m21 + m22 + m23;
            return r;
        }

        /// <summary>
        /// Returns D(D-1)/4·ln π plus ln Γ(alpha + (1-i)/2) for i = 1..D; e.g. D = 2 and alpha =
        /// 1.5 add ln Γ(1.5) + ln Γ(1). The sign from Gamma.Log is ignored, so only magnitudes
        /// count.
        /// </summary>
        private double LogGamma_D(double alpha)
        {
            double result = ((D * (D - 1)) / 4.0) * Math.Log(Math.PI);
            for (int i = 1; i <= D; i++)
            {
                double t = (2 * alpha + 1 - i) / 2.0;
                double sign = 0;
                result += Gamma.Log(t, ref sign);
            }

            return result;
        }

        private double Calculate_logDetW_k_inv()
        {
            GeneralMatrix W_k_inv = Calculate_W_k_inv();
            double determinant = W_k_inv.Determinant();
            return Math.Log(determinant);
        }

        /// <summary>
        /// Calculate_x_bar must run first because both scatter terms read x_bar; the result is
        /// W_0_inv plus the scatter about x_bar plus the prior-mean term.
        /// </summary>
        private GeneralMatrix Calculate_W_k_inv()
        {
            Calculate_x_bar();
            GeneralMatrix NS_k = Calculate_NS_k();
            GeneralMatrix S_prior = Calculate_S_prior();
            return W_0_inv + NS_k + S_prior;
        }

        private void Calculate_x_bar()
        {
            x_bar = new GeneralMatrix((int)D, 1, 0.0);

            if (dataList.Count == 1)
            {
                x_bar = dataList[0];
                return;
            }

            for (int k = 0; k < N; k++)
            {
                GeneralMatrix x_k = dataList[k];
                x_bar.AddEquals(x_k);
            }

            x_bar.MultiplyEquals(1.0 / N);
        }

        private GeneralMatrix Calculate_NS_k()
        {
            GeneralMatrix result = new GeneralMatrix((int)D, (int)D, 0.0);
            for (int k = 0; k < N; k++)
            {
                GeneralMatrix x_k = dataList[k];
                GeneralMatrix xk_mu = x_k.Subtract(x_bar);
                GeneralMatrix m = xk_mu.Multiply(xk_mu.Transpose());
                result.AddEquals(m);
            }
            return result;
        }

        private GeneralMatrix Calculate_S_prior()
        {
            GeneralMatrix mt_xbar = m_0.Subtract(x_bar);
            GeneralMatrix result = mt_xbar.Multiply(mt_xbar.Transpose());
            // Example: beta_0 = 2 and N = 3 give a weight of 6/5 = 1.2.
            double coefficent = (beta_0 * N) / (beta_0 + N);

            return result.MultiplyEquals(coefficent);
        }

        /// <summary>
        /// nu_0 and beta_0 keep their initial values; only mu, S and the posterior fields change
        /// from round to round.
        /// </summary>
        private void LearningGaussianWishartHyperParameters()
        {
            GeneralMatrix mu = CalculateSampleMean();
            GeneralMatrix S = CalculateSampleCovariance(mu);

            InitializeGaussianWishartHyperparameters(mu, S);

            for (int i = 0; i < MAXIMUM_NUMBER_OF_ITERATION; i++)
            {
                E_Step(mu, S);
                M_Step(mu, S);
            }
            ReCalculateInitialHyperparameters(mu, S);
        }

        private GeneralMatrix CalculateSampleMean()
        {
            double[][] dataArray = new double[(int)D][];
            for (int i = 0; i < (int)D; i++)
            {
                dataArray[i] = new double[1];
                double sum = 0;

                for (int j = 0; j < N; j++)
                {
                    sum += dataList[j].GetElement(i, 0);
                }
                dataArray[i][0] = sum / (double)N;
            }

            return new GeneralMatrix(dataArray, (int)D, 1);
        }

        private GeneralMatrix CalculateSampleCovariance(GeneralMatrix mu)
        {
            GeneralMatrix S = new GeneralMatrix((int)D, (int)D, 0.0);

            for (int i = 0; i < N; i++)
            {
                GeneralMatrix data = dataList[i];
                GeneralMatrix mx = data.Subtract(mu);
                GeneralMatrix mx_mxt = mx.Multiply(mx.Transpose());
                S.AddEquals(mx_mxt);
            }

            S.MultiplyEquals(1.0 / (double)N);

            return S;
        }

        private void InitializeGaussianWishartHyperparameters(GeneralMatrix mu, GeneralMatrix S)
        {
            m_0 = (GeneralMatrix)mu.Clone();

            // W_0_inv starts as 0.0001·I, so beta_0 = 0.0001·trace(S)/D, and nu_0 is set to D.
            W_0_inv = GeneralMatrix.Identity((int)D, (int)D);
            W_0_inv.MultiplyEquals(0.0001);

            GeneralMatrix step1 = S.Multiply(W_0_inv);
            double step2 = step1.Trace();

            beta_0 = step2 / (double)D;

            nu_0 = D;
        }

        /// <summary>
        /// Sets nu_k = nu_0+N and beta_k = beta_0+N, and m_k = (beta_0·m_0 + N·mu)/beta_k. W_k_inv
        /// is W_0_inv plus N·S plus (beta_0·N/beta_k)(m_0-mu)(m_0-mu)ᵀ.
        /// </summary>
        private void E_Step(GeneralMatrix mu, GeneralMatrix S)
        {
            nu_k = nu_0 + N;
            beta_k = beta_0 + N;

            GeneralMatrix m1 = m_0.Multiply(beta_0);
            GeneralMatrix m2 = mu.Multiply((double)N);

            m_k = m1.AddEquals(m2);
            m_k.MultiplyEquals(1.0 / beta_k);

            GeneralMatrix prm1 = S.Multiply((double)N);
            GeneralMatrix sub1 = m_0.Subtract(mu);
            GeneralMatrix sub1_s = sub1.Multiply(sub1.Transpose());
            double prm3 = beta_0 / beta_k;
            GeneralMatrix prm2 = sub1_s.MultiplyEquals(prm3 * ((double)N));

            W_k_inv = W_0_inv + prm1 + prm2;
        }

        /// <summary>
        /// Sets mu to (N·sample mean + beta_0·m_k)/beta_k. S becomes the scatter about the new mu,
        /// plus beta_0·(mu-m_k)(mu-m_k)ᵀ and W_k_inv, all divided by nu_k - D.
        /// </summary>
        private void M_Step(GeneralMatrix mu, GeneralMatrix S)
        {
            GeneralMatrix m1 = CalculateSampleMean().Multiply(N);
            GeneralMatrix m2 = m_k.Multiply(beta_0);
            // mu and S are overwritten in place, so the next round's E-step uses the updated
            // mean and covariance.
            mu.SetMatrix(0, (int)D - 1, 0, 0, m1 + m2);
            mu.MultiplyEquals(1.0 / beta_k);

            S.SetMatrix(0, (int)D - 1, 0, (int)D - 1, new GeneralMatrix((int)D, (int)D, 0.0));

            for (int i = 0; i < N; i++)
            {
                GeneralMatrix x_mu = dataList[i] - mu;
                GeneralMatrix xmu_s = x_mu.Multiply(x_mu.Transpose());
                S.AddEquals(xmu_s);
            }

            GeneralMatrix mu_m = mu.Subtract(m_k);
            GeneralMatrix mu_ms = mu_m.Multiply(mu_m.Transpose());
            mu_ms.MultiplyEquals(beta_0);
            S.AddEquals(mu_ms);
            S.AddEquals(W_k_inv);

            // Because initialization sets nu_0 = D, this divisor equals N.
            double coeff = nu_k - D;
            S.MultiplyEquals(1.0 / coeff);
        }

        private void ReCalculateInitialHyperparameters(GeneralMatrix mu, GeneralMatrix S)
        {
            m_0 = m_k;
            W_0_inv = W_k_inv;
        }

        /// <summary>
        /// sigma_hat is the scatter about mu_hat, plus a beta_k-weighted outer product of mu_hat
        /// minus (beta_0·m_0 + Σx)/beta_k, plus W_k_inv, all divided by nu_0 + 2N - D.
        /// Calculate_W_k_inv also refreshes x_bar.
        /// </summary>
        private void CalculateMaximumAPosterioriEstimates()
        {
            GeneralMatrix xSum = new GeneralMatrix((int)D, 1, 0.0);
            foreach (var data in dataList)
            {
                xSum.AddEquals(data);
            }

            beta_k = beta_0 + N;
            GeneralMatrix beta0M0 = m_0.Multiply(beta_0);
            GeneralMatrix mNumerator = beta0M0.AddEquals(xSum);

            GeneralMatrix mNumerator1 = xSum.Add(mNumerator);
            mu_hat = mNumerator1.Multiply(1.0 / (beta_k + N));

            sigma_hat = new GeneralMatrix((int)D, (int)D, 0.0);
            for (int i = 0; i < N; i++)
            {
                GeneralMatrix data = dataList[i];
                GeneralMatrix subData = data.Subtract(mu_hat);
                GeneralMatrix s = subData.Multiply(subData.Transpose());
                sigma_hat.AddEquals(s);
            }

            GeneralMatrix mNumerator2 = mNumerator.Multiply(1 / beta_k);
            GeneralMatrix mDenominator1 = mu_hat.Subtract(mNumerator2);
            GeneralMatrix mDenominator2 = mDenominator1.Multiply(mDenominator1.Transpose());
            GeneralMatrix mDenominator3 = mDenominator2.Multiply(beta_k);
            sigma_hat.AddEquals(mDenominator3);

            GeneralMatrix subWishart = Calculate_W_k_inv();
            sigma_hat.AddEquals(subWishart);

            double sigmaNominator = nu_0 + N;
            double sigmaDenominator = N + sigmaNominator - D;

            sigma_hat.MultiplyEquals(1.0 / sigmaDenominator);
        }

        /// <summary>
        /// Uses only the first two eigenvectors (rows 0 and 1) and eigenvalues, so it covers
        /// two-dimensional data. Each leaf's offset from mu_hat is projected on both eigenvectors,
        /// and each squared projection is divided by its eigenvalue. Confidence is 100·exp(-sum/2):
        /// 100 at mu_hat, and about 36.8 when the sum is 2.
        /// </summary>
        private void SetLeafConfidencesFromBivariateNormal()
        {
            EigenvalueDecomposition decomposition = sigma_hat.Eigen();
            GeneralMatrix V = decomposition.GetV();
            // This local D holds the eigenvalues and hides the dimension field D here.
            GeneralMatrix D = decomposition.D;

            GeneralMatrix v1 = V.GetMatrix(0, 1, 0, 0);
            GeneralMatrix v2 = V.GetMatrix(0, 1, 1, 1);

            double d1 = D.GetElement(0, 0);
            double d2 = D.GetElement(1, 1);

            foreach (BayesianTreeNode leaf in leaves)
            {
                GeneralMatrix x = leaf.SubspaceData;
                GeneralMatrix subVector = x - mu_hat;

                GeneralMatrix pro1 = subVector.Transpose() * v1;
                GeneralMatrix pro2 = subVector.Transpose() * v2;

                double sum = (Math.Pow(pro1.GetElement(0, 0), 2) / d1) + (Math.Pow(pro2.GetElement(0, 0), 2) / d2);
                double confidence = Math.Exp(-sum / 2) * 100;
                leaf.Confidence = confidence;
            }
        }

        #endregion
    }
}
