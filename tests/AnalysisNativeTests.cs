/*
 * xUnit tests that drive the analysis engine's clustering, curve-quality, Ct, baseline-removal,
 * grid-finding, proximity-matrix, Tm and block-baseline code on small synthetic inputs. Sigmoid
 * builds amplification-like curves, and Crossing inverts the baseline-free curve, so expected Ct
 * values come from a closed form rather than fixed numbers. Wrapper, Curves and PerChamber build a
 * ChipRunWrapper and the nested per-shot, per-colour containers that its methods read and fill.
 * Private members of TmAlgorithm are reached through reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using DotNetMatrix;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.AnalysisEngine.HierarchicalClustering;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.DataModel.Images;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    public class AnalysisNativeTests
    {
        private static double Sigmoid(int cycle, double baseline, double slope)
        {
            // This is a baseline plus a linear drift of slope per cycle, plus a logistic step of
            // height 10 centred on cycle 20 with scale 1.5. For example, cycle 20 with baseline 0
            // and slope 0 gives 5.
            return baseline + slope * cycle + 10.0 / (1.0 + Math.Exp(-(cycle - 20) / 1.5));
        }

        // the cycle where baseline-free sigmoid 10 / (1 + exp(-(c - 20) / 1.5)) equals t
        private static double Crossing(double t)
        {
            // The threshold t must lie strictly between 0 and 10. For t = 3: 10/3 - 1 = 2.333, its
            // log is 0.847, and 20 - 1.5 * 0.847 gives 18.73.
            return 20 - 1.5 * Math.Log(10.0 / t - 1);
        }

        private static GeneralMatrix Column(params double[] v)
        {
            // Each value becomes one row of a single-column matrix; for example, Column(1, 0) is a
            // 2 x 1 vector.
            return new GeneralMatrix(v.Select(d => new[] { d }).ToArray());
        }

        [Fact]
        public void BayesianHierarchicalClusteringGivesTwoSeparatedGroupsTwoClusters()
        {
            // The fixed seed makes the jitter repeatable. Items 0-5 lie near (1, 0) and items 6-11
            // near (0, 1), each coordinate offset by less than 0.02.
            Random rnd = new Random(3);
            double[][] cols = new double[2][];
            cols[0] = new double[12];
            cols[1] = new double[12];
            for (int i = 0; i < 12; i++)
            {
                cols[0][i] = (i < 6 ? 1.0 : 0.0) + 0.02 * rnd.NextDouble();
                cols[1][i] = (i < 6 ? 0.0 : 1.0) + 0.02 * rnd.NextDouble();
            }
            List<GeneralMatrix> means = new List<GeneralMatrix> { Column(1, 0), Column(0.5, 0.5), Column(0, 1) };
            GeneralMatrix w0inv = GeneralMatrix.Identity(2, 2);
            w0inv.MultiplyEquals(0.001);
            BayesianHierarchicalClustering bhc = new BayesianHierarchicalClustering(226, 2, 1E-4, means, w0inv);
            bhc.Initialize(new GeneralMatrix(cols));

            BayesianTreeNode root = (BayesianTreeNode)bhc.Merge(null);
            // Each top cluster must hold exactly six leaves. The Distinct check over ID < 6 then
            // requires all leaves to come from the same side, so the split matches the two groups.
            List<BayesianTreeNode> clusters = root.FindClusterTopTreeNodes();

            Assert.Equal(2, clusters.Count);
            foreach (BayesianTreeNode cluster in clusters)
            {
                List<TreeNode> leaves = new List<TreeNode>();
                cluster.GetLeaves(leaves);
                Assert.Equal(6, leaves.Count);
                Assert.Single(leaves.Select(l => int.Parse(l.ID) < 6).Distinct());
            }
        }

        [Fact]
        public void KMeansSeparatesTwoGroups()
        {
            double[][] points = new double[10][];
            for (int i = 0; i < 10; i++)
                points[i] = i < 5 ? new[] { 1.0 + 0.1 * i, 1.0 } : new[] { 8.0, 9.0 + 0.1 * i };
            ClusterInfo info = new ClusterInfo();
            info.dataPoints = points;
            info.numSpecifiedClusters = 2;
            kMeansClusteringAlgo kmeans = new kMeansClusteringAlgo();
            kmeans.Cluster = info;
            // The centres start at random, so the asserts never depend on which label a group
            // receives, only on the points being split by group.
            kmeans.InitializeClusterCentersRandomly();
            kmeans.Run();

            Assert.Single(info.pointLabels.Take(5).Distinct());
            Assert.Single(info.pointLabels.Skip(5).Distinct());
            Assert.NotEqual(info.pointLabels[0], info.pointLabels[9]);
            // The centre of the first group is the mean x, (1.0 + 1.1 + 1.2 + 1.3 + 1.4) / 5 =
            // 1.2, checked to 6 decimals.
            Assert.Equal(1.2, info.clusterCenters[info.pointLabels[0]][0], 6);
        }

        [Fact]
        public void CtCurveQualityMetricScoresSigmoidAboveNoise()
        {
            Random rnd = new Random(5);
            // Both curves share one seeded generator. The sigmoid sits on a baseline of 1 with
            // jitter below 0.01, and the noise curve stays flat at 1 with the same jitter.
            double[] sigmoid = Enumerable.Range(0, 40).Select(c => Sigmoid(c, 1, 0) + 0.01 * rnd.NextDouble()).ToArray();
            double[] noise = Enumerable.Range(0, 40).Select(c => 1 + 0.01 * rnd.NextDouble()).ToArray();

            double good = new CtCurveQualityMetric().GetQualityMetric(sigmoid);
            double bad = new CtCurveQualityMetric().GetQualityMetric(noise);

            Assert.True(good > 0.9, "sigmoid " + good);
            Assert.True(good > bad + 0.3, "sigmoid " + good + " noise " + bad);
        }

        private static ChipRunWrapper Wrapper(int shots, int x, int y)
        {
            // The shot count, the grid size and two colours are written straight into the
            // wrapper's fields.
            ChipRunWrapper w = new ChipRunWrapper();
            w.m_iNumShoots = shots;
            w.m_iNumColors = 2;
            w.m_iNumXWells = x;
            w.m_iNumYWells = y;
            return w;
        }

        private static C2D2DDouble Curves(int shots, Func<int, int, double>[] curves)
        {
            // The data is indexed [shot, colour], and each cell holds a curves.Length x 1 grid
            // whose entry x is curves[x](shot, colour).
            C2D2DDouble data = new C2D2DDouble(new ArrayList { curves.Length, 1, shots, 2 });
            data.Init();
            for (int s = 0; s < shots; s++)
            {
                for (int c = 0; c < 2; c++)
                {
                    data.m_data[s, c] = new C2DDouble(new ArrayList { curves.Length, 1 });
                    data.m_data[s, c].Init();
                    for (int x = 0; x < curves.Length; x++)
                        data.m_data[s, c].m_data[x, 0] = curves[x](s, c);
                }
            }
            return data;
        }

        private static C1D2DDouble PerChamber(int n)
        {
            C1D2DDouble d = new C1D2DDouble(new ArrayList { n, 1, 40, 2 });
            d.Init();
            // Only the colour-1 slot gets a grid, and the tests read their results from m_data[1].
            d.m_data[1] = new C2DDouble(new ArrayList { n, 1 });
            d.m_data[1].Init();
            return d;
        }

        [Fact]
        public void CtOfKnownSigmoidIsItsThresholdCrossing()
        {
            ChipRunWrapper w = Wrapper(40, 2, 1);
            // Chamber 0 is the baseline-free sigmoid, while chamber 1 stays at 0.5 and never
            // reaches the threshold of 3.0 set on row 1 of the threshold grid.
            C2D2DDouble curves = Curves(40, new Func<int, int, double>[] { (s, c) => Sigmoid(s, 0, 0), (s, c) => 0.5 });
            C2DDouble threshold = new C2DDouble(new ArrayList { 2, 2 });
            threshold.Init();
            threshold.m_data[1, 0] = threshold.m_data[1, 1] = 3.0;
            C1D2DDouble ct = PerChamber(2);

            Assert.True(w.Ct(threshold, curves, ct));

            // The expected Ct is about 18.73 to one decimal. The flat chamber must report 0.
            Assert.Equal(Crossing(3.0), ct.m_data[1].m_data[0, 0], 1);
            Assert.Equal(0.0, ct.m_data[1].m_data[1, 0]);
        }

        [Fact]
        public void BaselineRemovalTakesOffTheSlopedBaselineBeforeCt()
        {
            ChipRunWrapper w = Wrapper(40, 1, 1);
            // The curve has baseline 2 and slope 0.05, and the output container starts at zeros.
            // The only chamber is given a corner value of 12.
            C2D2DDouble ratio = Curves(40, new Func<int, int, double>[] { (s, c) => Sigmoid(s, 2, 0.05) });
            C2D2DDouble removed = Curves(40, new Func<int, int, double>[] { (s, c) => 0 });
            C1D2DInt corner = new C1D2DInt(new ArrayList { 1, 1, 40, 2 });
            corner.Init();
            corner.m_data[1] = new C2DInt(new ArrayList { 1, 1 });
            corner.m_data[1].Init();
            corner.m_data[1].m_data[0, 0] = 12;
            C1D2DDouble thresholds = PerChamber(1);

            Assert.True(w.BaselineRemovalAndThresholds(0, 40, ratio, corner, PerChamber(1), removed, thresholds));

            double th = thresholds.m_data[1].m_data[0, 0];
            Assert.Equal(2.0, th, 1);
            // At shot 5 the input is about 2 + 0.05 * 5 = 2.25, with a negligible sigmoid part, so
            // after baseline removal it must be about 0.
            Assert.Equal(0.0, removed.m_data[5, 1].m_data[0, 0], 2);
            C2DDouble global = new C2DDouble(new ArrayList { 2, 1 });
            global.Init();
            global.m_data[1, 0] = th;
            C1D2DDouble ct = PerChamber(1);
            // With the baseline gone, the corrected curve's Ct at threshold th must match the pure
            // sigmoid. For th = 2.0 that gives 20 - 1.5 * ln 4, about 17.92.
            w.Ct(global, removed, ct);
            Assert.Equal(Crossing(th), ct.m_data[1].m_data[0, 0], 1);
        }

        [Fact]
        public void BoxDataIsReadAtTheChambersTheGridFinderFinds()
        {
            // 4 x 3 chambers of 10 px at a 20 px pitch, the first at (15, 12), on a background of 100
            int w = 100, h = 80;
            // Chamber (cx, cy) fills a 10 x 10 block from (15 + 20cx, 12 + 20cy) with the value
            // 1000 + 100(cx + 4cy); for example, (1, 2) gets 1900.
            ushort[] pixels = Enumerable.Repeat((ushort)100, w * h).ToArray();
            for (int cx = 0; cx < 4; cx++)
                for (int cy = 0; cy < 3; cy++)
                    for (int y = 0; y < 10; y++)
                        for (int x = 0; x < 10; x++)
                            pixels[(12 + 20 * cy + y) * w + 15 + 20 * cx + x] = (ushort)(1000 + 100 * (cx + 4 * cy));
            BMImage image = new BMImage();
            image.PixelData = pixels;
            image.size = new Size(w, h);
            // At a pixel resolution of 10, a chamber size of 100 and a spacing of 200 give the 10
            // px chambers and 20 px pitch drawn above.
            image.PixelResolution = new _PixelResolution { X = 10, Y = 10 };
            ChipDefinition.ChamberInfo info = new ChipDefinition.ChamberInfo();
            info.NumOfBlocks = new ChipDefinition.ChamberInfo.Number { X = 1, Y = 1 };
            info.NumOfChambersPerBlock = new ChipDefinition.ChamberInfo.Number { X = 4, Y = 3 };
            info.ChamberSize = new ChipDefinition.ChamberInfo.Size { dX = 100, dY = 100 };
            info.Intra_Block_ChamberSpacing = new ChipDefinition.ChamberInfo.Space { dX = 200, dY = 200 };

            GridFinderManagedLayer finder = new GridFinderManagedLayer();
            finder.SetImage(image);
            finder.SetChamberInfo(info);
            Assert.Equal(GridFinderManagedLayer.EGridFinderResults.GridFinderSuccess, finder.Run());
            GridFinderManagedLayer.GridFinderManagedVelnoRiaOutputs res = finder.GetVelnoRiaResults();
            Assert.Equal(4, res.NumberOfFoundColumns);
            Assert.Equal(3, res.NumberOfFoundRows);
            Assert.Equal(0, res.NumberOfColumnsMissingInBeginningOrEnd);

            ChipRunWrapper wrapper = new ChipRunWrapper();
            wrapper.InitDAPrerequisite(new ArrayList { 0, 0, 0, 0, 4, 3, 0, 10, 10, 0, 0, 0, 0, 2, 0, 1, 1 });
            wrapper.SetImageDimension(w, h);
            // corners top-left, bottom-left, top-right, bottom-right, pushed out to the chambers' far edges
            wrapper.InputChipCorners(new[] { res.CornerXPositions[0, 0], res.CornerYPositions[0, 0], res.CornerXPositions[0, 1], res.CornerYPositions[0, 1] + 10,
                res.CornerXPositions[1, 0] + 10, res.CornerYPositions[1, 0], res.CornerXPositions[1, 1] + 10, res.CornerYPositions[1, 1] + 10 });
            C2DBoxData boxes = new C2DBoxData(new ArrayList { 4, 3 });
            boxes.Init();

            Assert.True(wrapper.FindWellsFromBMImage(image, boxes, 4, true, true, true));

            for (int cx = 0; cx < 4; cx++)
            {
                for (int cy = 0; cy < 3; cy++)
                {
                    CBoxData box = boxes.m_data[cx, cy];
                    Assert.True(box.bwellfound);
                    Assert.Equal(15 + 20 * cx, box.wellx);
                    Assert.Equal(12 + 20 * cy, box.welly);
                    Assert.Equal(1000 + 100 * (cx + 4 * cy), box.ave);
                    // Each chamber is uniform, so the standard error must be exactly 0, and the
                    // background reads the untouched 100.
                    Assert.Equal(0, box.stderrWell);
                    Assert.Equal(100, box.aveBg);
                }
            }
        }

        [Fact]
        public void CurveBottomUpClusteringMergesByTheCurrentDistances()
        {
            // Merging curves 1 and 2 first leaves curve 0 nearest to the merged pair, not to curve 4.
            double[][] curves = { new double[] { 0, 4, 0, 0, 0 }, new double[] { 0, 10, 0, 0, 0 }, new double[] { 0, 8, 0, 0, 0 },
                new double[] { 0, 0, 0, 8, 0 }, new double[] { 0, 5, 0, 5, 0 } };
            int[] labels = new int[5];
            double[] confidences = new double[5];
            int n;

            Assert.True(Clustering.CurveBottomUpClustering(curves, ref labels, ref confidences, out n, 0.9));

            // Three clusters remain: {0, 1, 2}, and curves 3 and 4 apart from them.
            Assert.Equal(3, n);
            Assert.Equal(labels[0], labels[1]);
            Assert.Equal(labels[0], labels[2]);
            Assert.NotEqual(labels[0], labels[4]);
        }

        [Fact]
        public void RemovingAPairKeepsTheDistancesOfTheOtherItems()
        {
            foreach (int[] pair in new[] { new[] { 0, 3 }, new[] { 0, 1 } })
            {
                ProximityMatrix m = new ProximityMatrix(5);
                for (int i = 1; i < 5; i++)
                    for (int j = 0; j < i; j++)
                        m[i, j] = 10 * i + j;

                // RemovePair is given the larger index first. The pairs {0, 3} and {0, 1} cover
                // both non-adjacent and adjacent indices.
                m.RemovePair(pair[1], pair[0]);

                // The surviving items keep their order. For the pair {0, 3} they are 1, 2 and 4,
                // so the new m[2, 1] must read 42.
                int[] kept = Enumerable.Range(0, 5).Where(k => !pair.Contains(k)).ToArray();
                for (int i = 1; i < 3; i++)
                    for (int j = 0; j < i; j++)
                        Assert.Equal(10 * kept[i] + kept[j], m[i, j]);
            }
        }

        [Fact]
        public void TmRangeNormalizationTakesTheMedianOfTheNonZeroRanges()
        {
            TmAlgorithm tm = new TmAlgorithm(null, null, null, 40, 2, 1, 8, 60, 95, 0.5, false, false, true);
            // GetMedianRange is private, so it is reached through reflection as an instance
            // method.
            MethodInfo median = typeof(TmAlgorithm).GetMethod("GetMedianRange", BindingFlags.NonPublic | BindingFlags.Instance);

            // The zeros are dropped, leaving 5, 1, 4, 2 and 3, whose median is 3.
            Assert.Equal(3.0, (double)median.Invoke(tm, new object[] { new double[] { 0, 5, 0, 1, 4, 0, 2, 3 } }));
        }

        [Fact]
        public void DigitalBlockBaselineIsRefinedOverTheWholeBlockInEachPass()
        {
            // One column of three chambers with flat baselines 1.0, 1.1 and 5.0: each pass keeps all
            // three, so the block's baseline is their mean, 2.37, and comes off every chamber.
            double[] levels = { 1.0, 1.1, 5.0 };
            // This is one column of three chambers over 40 shots and 2 colours. Each chamber is a
            // flat level with a ripple of at most 0.01.
            C2D2DDouble ratio = new C2D2DDouble(new ArrayList { 1, 3, 40, 2 });
            C2D2DDouble removed = new C2D2DDouble(new ArrayList { 1, 3, 40, 2 });
            ratio.Init();
            removed.Init();
            for (int s = 0; s < 40; s++)
            {
                for (int c = 0; c < 2; c++)
                {
                    ratio.m_data[s, c] = new C2DDouble(new ArrayList { 1, 3 });
                    ratio.m_data[s, c].Init();
                    removed.m_data[s, c] = new C2DDouble(new ArrayList { 1, 3 });
                    removed.m_data[s, c].Init();
                    for (int y = 0; y < 3; y++)
                        ratio.m_data[s, c].m_data[0, y] = levels[y] + 0.01 * Math.Sin(s);
                }
            }
            C1D2DInt corner = new C1D2DInt(new ArrayList { 1, 3, 40, 2 });
            corner.Init();
            corner.m_data[1] = new C2DInt(new ArrayList { 1, 3 });
            corner.m_data[1].Init();
            C1D2DDouble thresholds = new C1D2DDouble(new ArrayList { 1, 3, 40, 2 });
            thresholds.Init();
            thresholds.m_data[1] = new C2DDouble(new ArrayList { 1, 3 });
            thresholds.m_data[1].Init();
            for (int y = 0; y < 3; y++)
                corner.m_data[1].m_data[0, y] = 30;

            Assert.True(Wrapper(40, 1, 3).DIDBlockBaselineLinearRemovalAndThresholds(0, 0, 0, 2, 1, 3, 0, 40, 5, 40, ratio, corner, thresholds, 0, removed, thresholds));

            for (int y = 0; y < 3; y++)
                Assert.Equal(levels[y] - levels.Average(), removed.m_data[20, 1].m_data[0, y], 1);
        }
    }
}
