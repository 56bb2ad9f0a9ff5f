/*
 * Builds and draws binary merge trees over the columns of a data matrix by agglomerative
 * clustering. HierarchicalClustering turns each column into a leaf TreeNode, fills a
 * lower-triangular ProximityMatrix with a caller-supplied metric, and repeatedly merges the best
 * pair into a new parent appended to treeNodes until one root is left. It then calls
 * SetupTreeNodes on the root to place every node for drawing. BayesianHierarchicalClustering
 * replaces the metric with the log odds of merging versus splitting under Dirichlet process and
 * Gaussian-Wishart priors, and its BayesianTreeNode parents store those probabilities and their
 * log derivatives. After setup, Draw renders the tree as elbows whose x comes from Proximity and y
 * from Location, and FindClusterTopTreeNodes cuts it into clusters at nodes not flagged Split.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DotNetMatrix;

namespace Pelmemex.VelnoRia.AnalysisEngine.HierarchicalClustering
{
	/// <summary>
	/// Node of a binary merge tree: a leaf when both children are null, otherwise a parent whose
	/// Data, Proximity and N describe the merge of Left and Right.
	/// </summary>
	public class TreeNode
		{
			/// <summary>
			/// Drawing scale taken from the target rectangle; each Draw call refreshes it before
			/// GetDrawPoints reads it.
			/// </summary>
			protected float					scaleX;
			protected float					scaleY;
			private string					id = string.Empty;
			public string ID
			{
				get { return this.id; }
				set { this.id = value; }
			}
			protected Pen					blackPen	= new Pen (Color.Black);
			protected Pen					redPen		= new Pen (Color.Red);

			public TreeNode					Left {get; set;}
			public TreeNode					Right {get; set;}			
			public bool						IsLeaf
			{ 
				get 
				{
					return ((this.Left == null) && (this.Right == null)) ;
				}
			}
			/// <summary>
			/// For a leaf, its column vector; for a base parent, the size-weighted mean of its
			/// children; for a Bayesian parent, its prior mean.
			/// </summary>
			public GeneralMatrix 			Data {get; set;}
			public GeneralMatrix 			SubspaceData {get; set;}
			public GeneralMatrix			Proximities {get; set;}
			/// <summary>
			/// Before SetupTreeNodes this is the raw merge value (0 for leaves); afterwards it is a
			/// value in [0,1] used as the drawn x position.
			/// </summary>
			public double 					Proximity {get; set;}
			public bool						ReverseProximity {get; set;}
			/// <summary>
			/// Vertical position in [0,1] set by SetupTreeNodes: leaves are spread evenly and
			/// parents sit between their children.
			/// </summary>
			public double					Location {get; set;}		
			/// <summary>
			/// Span of leaf Locations under this node; for a leaf, both ends equal its own
			/// Location.
			/// </summary>
			public Range					Range {get; set;}
			public int						ClusterIndex {get; set;}
			/// <summary>
			/// Leaf count under this node: the clustering classes set 1 for leaves and the sum of
			/// the children for parents.
			/// </summary>
			public int						N {get; set;}
			/// <summary>
			/// When true, the base normalization pushes a child 0.03 below its parent's normalized
			/// proximity whenever the two are closer than that.
			/// </summary>
			public bool						ConstrainParentChild {get; set;}

			public TreeNode(GeneralMatrix data)
			{
				this.Data = data;
			}
			
			/// <summary>
			/// Appends the vector of every leaf under this node to dataList in left-to-right order,
			/// taking SubspaceData when present and Data otherwise; children are reached through
			/// BayesianTreeNode casts.
			/// </summary>
			public void GetDataList(List<GeneralMatrix> dataList)
			{
				if (!this.IsLeaf)
				{
					(this.Left as BayesianTreeNode).GetDataList(dataList);
					(this.Right as BayesianTreeNode).GetDataList(dataList);
					return;
				}
			
				GeneralMatrix data = this.SubspaceData != null ? this.SubspaceData : this.Data;
				dataList.Add(data);
			}
			
			/// <summary>
			/// Draws this node's elbow and then recurses, so one call on the root draws every
			/// parent; leaves draw nothing. Location and Proximity must already be set by
			/// SetupTreeNodes.
			/// </summary>
			public virtual void Draw(Graphics g, Rectangle rectangle)
			{
				scaleX = rectangle.Width;
				scaleY = rectangle.Height;
				
				if (!this.IsLeaf)
				{
					PointF[] drawPoints = GetDrawPoints();
					g.DrawLines(this.blackPen, drawPoints);
					
					this.Left.Draw(g, rectangle);
					this.Right.Draw(g, rectangle);
				}
			}
			
			/// <summary>
			/// Order matters: proximities are normalized first, leaves then get evenly spaced
			/// Locations, and only then can parents take positions from their children's Locations.
			/// </summary>
			public void SetupTreeNodes()
			{
				SetTreeProximities();
				SetLeavesLocations();
				SetTreeNodesLocations();
			}
			
			/// <summary>
			/// Scans the first column of every leaf's Data and widens min and max in place; the
			/// caller must seed them, for example with double.MaxValue and double.MinValue.
			/// </summary>
			public void GetDataMinMax(ref double min, ref double max)
			{
				if (this.IsLeaf)
				{
					int count = this.Data.RowDimension;
					for (int i = 0; i < count; i++)
					{
						double value = this.Data.GetElement(i, 0);
						if (value > max)
						{
							max = value;
						}
						if (value < min)
						{
							min = value;
						}
					}
					return;
				}
				
				this.Left.GetDataMinMax(ref min, ref max);
				this.Right.GetDataMinMax(ref min, ref max);					
			}

			/// <summary>
			/// Depth-first with the left child before the right, so leaves come back in the
			/// top-to-bottom order used for drawing.
			/// </summary>
			public void GetLeaves(List<TreeNode> leaves)
			{
				if (this.IsLeaf)
				{
					leaves.Add(this);
					return;
				}
				this.Left.GetLeaves(leaves);
				this.Right.GetLeaves(leaves);
			}
			
			private void SetLeavesLocations()
			{
				List<TreeNode> leaves = new List<TreeNode>();
				GetLeaves(leaves);
				
				// With 4 leaves, step is 0.25 and the Locations become 0.125, 0.375, 0.625 and
				// 0.875, each centred in its slot.
				double step = 1.0 / leaves.Count;
				double y = step / 2.0;
				for (int i = 0; i < leaves.Count; i++)
				{
					leaves[i].Location = y;
					leaves[i].Range = new Range(y, y);
					y += step;
				}
			}
			
			/// <summary>
			/// Post-order, so children are placed before their parent reads them. A parent's
			/// Location is the midpoint of its two children, not the mean of all its leaves; for
			/// children at 0.125 and 0.625 it is 0.375.
			/// </summary>
			private void SetTreeNodesLocations()
			{
				if (!IsLeaf)
				{
					this.Left.SetTreeNodesLocations();
					this.Right.SetTreeNodesLocations();
					this.Location = (this.Left.Location + this.Right.Location) / 2.0;
					this.Range = new Range(Math.Min(this.Left.Range.Min, this.Right.Range.Min), Math.Max(this.Left.Range.Max, this.Right.Range.Max)); 
				}
			}
			
			/// <summary>
			/// Maps every Proximity in the tree linearly onto [0,1], using the smallest and largest
			/// values found anywhere in the tree.
			/// </summary>
			protected virtual void SetTreeProximities()
			{
				// Seeds chosen so that the first node visited replaces both bounds.
				double max = double.MinValue;
				double min = double.MaxValue;
				GetTreeProximitiesMinMax(ref min, ref max);
				NormalizeTreeProximities(min, max);
			}
			
			/// <summary>
			/// Pre-order walk that widens min and max with this node's Proximity and with every
			/// descendant's.
			/// </summary>
			protected virtual void GetTreeProximitiesMinMax(ref double min, ref double max)
			{
				if (this.Proximity > max)
				{
					max = this.Proximity;	
				}
				if (this.Proximity < min)
				{
					min = this.Proximity;
				}
				if (!this.IsLeaf)
				{
					this.Left.GetTreeProximitiesMinMax(ref min, ref max);
					this.Right.GetTreeProximitiesMinMax(ref min, ref max);
				}
			}

			/// <summary>
			/// Each node is mapped before its children, and the ConstrainParentChild adjustment
			/// runs only after both children are mapped, so it can lower a child below the value
			/// its own subtree was mapped to.
			/// </summary>
			protected virtual void NormalizeTreeProximities(double min, double max)
			{
				MapProximity(min, max);
				if (!IsLeaf)
				{
					this.Left.NormalizeTreeProximities(min, max);
					this.Right.NormalizeTreeProximities(min, max);
					
					if (this.ConstrainParentChild)
					{
						// Example: a parent at 0.50 and a right child at 0.49 are 0.01 apart, so
						// the parent becomes 0.49 and the right child 0.46. The left check then
						// compares against the already adjusted parent.
						double distance = this.Proximity - this.Right.Proximity;
						if (distance < 0.03)
						{
							this.Proximity = this.Right.Proximity;
							this.Right.Proximity -= 0.03;
						}
						
						distance = this.Proximity - this.Left.Proximity;
						if (distance < 0.03)
						{
							this.Proximity = this.Left.Proximity;
							this.Left.Proximity -= 0.03;
						}
					}
				}
			}
			
			/// <summary>
			/// Without reversal p becomes (p - min)/(max - min); with reversal it becomes (max -
			/// p)/(max - min), so the largest raw value maps to 0. Example: min 2, max 10 and p 4
			/// give 0.25, or 0.75 reversed. If all proximities are equal, diff is 0 and the result
			/// is NaN.
			/// </summary>
			private void MapProximity(double min, double max)
			{
				double diff = max - min;
				if (!this.ReverseProximity)
				{
					this.Proximity -= min;
				}
				else
				{
					this.Proximity = max - this.Proximity;
				}
				this.Proximity /= diff;
			}
			
			/// <summary>
			/// The four points form an elbow: from the left child's x at its Location, across to
			/// this node's x, along to the right child's Location, then out to the right child's x.
			/// x is (1 - Proximity) times the width, so a proximity of 1 lands on the left edge and
			/// 0 on the right edge.
			/// </summary>
			protected virtual PointF[] GetDrawPoints()
			{
				PointF[] points = new PointF[4];
				
				points[0].X = (1 - (float)this.Left.Proximity) * scaleX;
				points[0].Y = (float)this.Left.Location * scaleY;
				points[1].X = (1 - (float)this.Proximity) * scaleX;
				points[1].Y = (float)this.Left.Location * scaleY;
				points[2].X = (1 - (float)this.Proximity) * scaleX;
				points[2].Y = (float)this.Right.Location * scaleY;
				points[3].X = (1 - (float)this.Right.Proximity)  * scaleX;
				points[3].Y = (float)this.Right.Location * scaleY;
				
				return points;
			}
		}

		/// <summary>
		/// Tree node that also carries the Dirichlet process values alpha_k and pi_k in log form,
		/// its Gaussian-Wishart log marginal likelihood, the tree-consistent log marginal
		/// probability and their log derivatives. Leaves compute these in the constructor; merged
		/// parents get them from RecalculateProbabilities after Left and Right are attached.
		/// </summary>
		public class BayesianTreeNode : TreeNode
		{
			/// <summary>
			/// Tolerance for treating log_pi_k as 0, that is, pi_k as 1.
			/// </summary>
			const double EPSILON = 0.000000000001;
			/// <summary>
			/// Gamma.Log result for N, stored by RecalculateDirichletPriorParameters and recomputed
			/// in Calculate_log_d_alpha_k.
			/// </summary>
			double logGamma_N;

			// BayesianTreeNode common properties.			
	        public bool			        Split {get; set;}
	        /// <summary>
	        /// For a leaf, its own data vector; for a merged parent, the x_bar that the
	        /// Gaussian-Wishart distribution reported for the pooled data.
	        /// </summary>
	        public GeneralMatrix 		x_bar {get; set;}

			// Prior Gaussian-Wishart Distribution parameters.
	        public double		        nu_0 {get; set;}
	        public double		        beta_0 {get; set;}
	        public GeneralMatrix 		m_0 {get; set;}
	        public GeneralMatrix 		W_0_inv {get; set;}

	        // Prior Dirichlet Process parameters.
	        public double 				alpha_0 {get; set;}
	        public double 				log_alpha_0 {get; set;}
	        public double 				log_alpha_k {get; set;}
	        public double 				log_pi_k {get; set;}
	        public double 				log_d_alpha_k {get; set;}
	        public double 				log_d_pi_k {get; set;}

	        // Tree Consistent Merge Probability derivatives and
	        // Log-Likelihood. (in formula)
	        public double 				log_d_TreeConsistentMarginalProbability {get; set;}
	        public double 				LogLikelihood {get; set;}
	        public double 				TreeConsistentLogMarginalProbability {get; set;}
	        public double				Confidence {get; set;}

			public BayesianTreeNode(
				double alpha_0, 
				double nu_0, double beta_0, 
				GeneralMatrix m_0, GeneralMatrix  W_0_inv,
				GeneralMatrix data,
				GeneralMatrix subspaceData)
				: base(data)
			{
		        // Initialize tree common parts.
		        this.Split = false;
		        
		        // Initialize priors and parameters.
		        this.alpha_0 = alpha_0;
		        this.log_alpha_0 = Math.Log(this.alpha_0);
		        this.nu_0 = nu_0;
		        this.beta_0 = beta_0;
		        this.m_0  = m_0;
		        this.W_0_inv = W_0_inv;
		        
		        // A null data marks a merged parent: its Data becomes the prior mean and leaf
		        // initialization is skipped, leaving the probabilities to
		        // RecalculateProbabilities.
		        if (data != null)
		        {
			        if (subspaceData != null)
				    {
			        	this.SubspaceData = subspaceData;
				    }
		        	// Initialize local Dirichlet process
			        // parameters. 
			        InitializeLeafDirichletPriorParameters();
			        // Initialize local probabilities with
			        // prior parameters.
			        InitializeLeafProbabilities();
        
			        // Initialize Tree Consistent Merge Probability
			        // derivatives to zero.
			        InitializeDerivatives();
		        }
		        else
		        {
		        	// Just set the mean value.
		        	this.Data = m_0;
		        }
		        this.ReverseProximity = true;
			}
			
			/// <summary>
			/// Must be called after Left and Right are set, because leaf counting and the alpha_k
			/// recursion read the children. The two likelihood values are stored before
			/// RecalculateDerivatives because it reads LogLikelihood and
			/// TreeConsistentLogMarginalProbability.
			/// </summary>
			public void RecalculateProbabilities(double logLikelihood, 
				double treeConsistentLogMarginalProbability)
			{
				// Recalculate Dirichlet process parameters.
				RecalculateDirichletPriorParameters();
		        
				// Store parameters.
		        this.LogLikelihood = logLikelihood;
		        this.TreeConsistentLogMarginalProbability = treeConsistentLogMarginalProbability;
		        
		        RecalculateDerivatives();
			}
			
			/// <summary>
			/// Adds this subtree's leaf count to count, which the caller seeds, usually with 0.
			/// </summary>
			public void CountLeaves(ref int count)
			{
				if (!this.IsLeaf)
				{
					(this.Left as BayesianTreeNode).CountLeaves(ref count);
					(this.Right as BayesianTreeNode).CountLeaves(ref count);
					return;
				}
				
				count++;
			}
			
			/// <summary>
			/// Returns the nodes treated as cluster roots; the list is empty when this node is a
			/// leaf.
			/// </summary>
			public List<BayesianTreeNode> FindClusterTopTreeNodes()
			{
				List<BayesianTreeNode> topTreeNodes = new List<BayesianTreeNode>();
				this.CollectClusterTopTreeNode(topTreeNodes);
				return topTreeNodes;
			}
			
			/// <summary>
			/// Stamps clusterIndex on this node and every descendant, overwriting any earlier
			/// indices.
			/// </summary>
			public void SetClusterIndices(int clusterIndex)
			{
				this.ClusterIndex = clusterIndex;
				
				if (!this.IsLeaf)
				{
					(this.Left as BayesianTreeNode).SetClusterIndices(clusterIndex);
					(this.Right as BayesianTreeNode).SetClusterIndices(clusterIndex);
				}
			}
			
			/// <summary>
			/// Same as the base Draw, except that connectors of nodes flagged Split use the red
			/// pen.
			/// </summary>
			public override void Draw(Graphics g, Rectangle rectangle)
			{
				scaleX = rectangle.Width;
				scaleY = rectangle.Height;
				
				if (!this.IsLeaf)
				{
					PointF[] drawPoints = GetDrawPoints();
					Pen pen = this.blackPen;
					if (Split)
					{
						pen = this.redPen;
					}
					g.DrawLines(pen, drawPoints);
					
					this.Left.Draw(g, rectangle);
					this.Right.Draw(g, rectangle);
				}
			}
			
			/// <summary>
			/// Scales proximities by leaf count rather than by min and max: max is this node's N,
			/// which on the root is the total leaf count.
			/// </summary>
			protected override void SetTreeProximities()
			{
				NormalizeTreeProximities(0.0, this.N);
			}
			
			protected override void NormalizeTreeProximities(double min, double max)
			{
				// Split must be read before Proximity is overwritten below: a negative value is a
				// log odds at which splitting is more probable than merging.
				if (Proximity < 0)
				{
					Split = true;
				}
				// Proximity becomes this node's share of all leaves. Example: with 8 leaves, a
				// parent over 3 leaves gets 0.375, a leaf gets 0.125 and the root gets 1, so the
				// root is drawn at the left edge.
				this.Proximity = N / max;
				
				if (!IsLeaf)
				{
					((BayesianTreeNode)this.Left).NormalizeTreeProximities(0.0, max);
					((BayesianTreeNode)this.Right).NormalizeTreeProximities(0.0, max);
				}
			}
			
			/// <summary>
			/// Same elbow geometry as the base class, applied to the leaf-count proximities.
			/// </summary>
			protected override PointF[] GetDrawPoints()
			{
				PointF[] points = new PointF[4];
				
				points[0].X = (1 - (float)this.Left.Proximity) * scaleX;
				points[0].Y = (float)this.Left.Location * scaleY;
				points[1].X = (1 - (float)this.Proximity) * scaleX;
				points[1].Y = (float)this.Left.Location * scaleY;
				points[2].X = (1 - (float)this.Proximity) * scaleX;
				points[2].Y = (float)this.Right.Location * scaleY;
				points[3].X = (1 - (float)this.Right.Proximity) * scaleX;
				points[3].Y = (float)this.Right.Location * scaleY;
				
				return points;
			}
			
			/// <summary>
			/// A parent not flagged Split is added whole and is not descended into. A split parent
			/// checks each child: a child that is not split and has no split child is added
			/// directly, and any other child is visited recursively, so split chains are followed
			/// down to unsplit subtrees. Leaves reached by recursion add nothing.
			/// </summary>
			private void CollectClusterTopTreeNode(List<BayesianTreeNode> topTreeNodes)
			{
				if (!IsLeaf)
				{
					if (this.Split)
					{
						// Go Left.
						BayesianTreeNode left = this.Left as BayesianTreeNode;
						if ((!left.Split) && (left.HasCoherentChildren()))
						{
							topTreeNodes.Add(left);
						}
						else
						{
							left.CollectClusterTopTreeNode(topTreeNodes);
						}
						
						// Go Right.
						BayesianTreeNode right = this.Right as BayesianTreeNode;
						if ((!right.Split) && (right.HasCoherentChildren()))
						{
							topTreeNodes.Add(right);
						}
						else
						{
							right.CollectClusterTopTreeNode(topTreeNodes);
						}
					}
					else
				    {
						topTreeNodes.Add(this);
					}
				}
			}
			
			/// <summary>
			/// True for a leaf, or when neither direct child is flagged Split; grandchildren are
			/// not examined.
			/// </summary>
			private bool HasCoherentChildren()
			{
				bool hasCoherentChildren = true;
				
				if (!IsLeaf)
				{
					hasCoherentChildren = (!((this.Left as BayesianTreeNode).Split) &&
						(!((this.Right as BayesianTreeNode).Split)));
				}
				
				return hasCoherentChildren;
			}
			
			/// <summary>
			/// Like HasCoherentChildren, but over the whole subtree; it stops descending as soon as
			/// a split child is found.
			/// </summary>
			private bool HasCoherentOffsprings()
			{
				bool hasCoherentOffsprings = true;
				
				if (!this.IsLeaf)
				{
					hasCoherentOffsprings = (!(this.Left as BayesianTreeNode).Split &&
						(!(this.Right as BayesianTreeNode).Split));
					
					if (hasCoherentOffsprings)
					{
						hasCoherentOffsprings &= (this.Left as BayesianTreeNode).HasCoherentOffsprings();
					}
					
					if (hasCoherentOffsprings)
					{
						hasCoherentOffsprings &= (this.Right as BayesianTreeNode).HasCoherentOffsprings();
					}
				}
				
				return hasCoherentOffsprings;
			}

	        /// <summary>
	        /// A leaf starts with alpha_k equal to alpha_0 and pi_k equal to 1, stored as log 0.
	        /// </summary>
	        private void InitializeLeafDirichletPriorParameters()
	        {
		        // Initialize Dirichlet process parameters.
		        log_alpha_k = log_alpha_0;
		        log_pi_k = 0;
	        }

	        private void InitializeLeafProbabilities()
	        {
		        // Calculate Leaf Log-Likelihood.
		        LogLikelihood = 
		                InitializeLeafGaussianWishartLogMarginalLikelihood();
		        // A leaf has no split alternative, so its tree-consistent probability is just its
		        // own likelihood.
		        TreeConsistentLogMarginalProbability = LogLikelihood;
        		
		        Proximity = 0;
	        }

	        private void InitializeDerivatives()
	        {
		        log_d_alpha_k = 0;
		        log_d_pi_k = 0;
		        log_d_TreeConsistentMarginalProbability = 0;
	        }
	
	        /// <summary>
	        /// Evaluates a one-point Gaussian-Wishart marginal for this leaf, using SubspaceData
	        /// when set. The prior mean passed is a zero vector with the data's row count, not this
	        /// node's m_0.
	        /// </summary>
	        private double InitializeLeafGaussianWishartLogMarginalLikelihood()
	        {
		        List<GeneralMatrix> dataList;
		        
		        dataList = new List<GeneralMatrix>();
		        GeneralMatrix data = this.SubspaceData != null ? this.SubspaceData : this.Data;
		        dataList.Add(data);
		        
		        this.x_bar = data;
		        GeneralMatrix m_0 = new GeneralMatrix(dataList[0].RowDimension, 1, 0);
		        GaussianWishartDistribution gaussianWishartDistribution = 
		                new GaussianWishartDistribution(
		                this.nu_0, 
		                this.beta_0, 
		                m_0, 
		                this.W_0_inv, 
		                dataList);
		        return gaussianWishartDistribution.CalculateLogMarginalLikelihood();
	        }

	        /// <summary>
	        /// Recomputes alpha_k = alpha_0·G + alpha_left·alpha_right, where G is exp(logGamma_N),
	        /// and pi_k = alpha_0·G / alpha_k, all in log space. The children must already hold
	        /// their log_alpha_k, and N is refreshed from a leaf count on the way.
	        /// </summary>
	        private void RecalculateDirichletPriorParameters()
	        {
       	 		// Calculate new Log-alpha_k.
       	 		int count = 0;
		        CountLeaves(ref count);
		        N = count;
		        double lg = 0;
		        logGamma_N = Gamma.Log(N, ref lg);
		        
		        // Get logs sum.
		        double log_1 = log_alpha_0 + logGamma_N;
		        double log_2 = (Left as BayesianTreeNode).log_alpha_k + 
		                (Right as BayesianTreeNode).log_alpha_k;
		        log_alpha_k = LogOfSum(log_1, log_2);
		        
		        // And pi_k.
		        log_pi_k = log_alpha_0 + logGamma_N - log_alpha_k;
	        }

	        /// <summary>
	        /// Computes the log derivatives in dependency order: log_d_alpha_k uses the children's
	        /// values, log_d_pi_k uses log_d_alpha_k, and the tree-consistent derivative uses
	        /// log_d_pi_k. All three also rely on log_pi_k and log_alpha_k from
	        /// RecalculateDirichletPriorParameters.
	        /// </summary>
	        private void RecalculateDerivatives()
	        {
		        // We need to Calculate the following:
		        // 1) d_alpha_k
		        // 2) d_pi_k
		        // 3) d TreeConsistentMarginalProbability
        		
		        if (IsLeaf)
		        {
			        // Leaves keep the zero log derivatives set by InitializeDerivatives.
			        return;
		        }
        		
		        // First, downcast object types so we don't have to do it over and over
		        // below.
		        BayesianTreeNode left = (BayesianTreeNode) this.Left;
		        BayesianTreeNode right = (BayesianTreeNode) this.Right;
        		
		        // Now, order is important, need to do this.
		        Calculate_log_d_alpha_k(left, right);
		        Calculate_log_d_pi_k(left, right);
		        Calculate_log_d_TreeConsistentMarginalProbability(left, right);
	        }

	        /// <summary>
	        /// Differentiates alpha_k = alpha_0·G + alpha_left·alpha_right with respect to alpha_0.
	        /// The product rule gives d_left·alpha_right + alpha_left·d_right, combined here in log
	        /// space, and the first term contributes G, which is added through logGamma_N.
	        /// </summary>
	        private void Calculate_log_d_alpha_k(BayesianTreeNode left, BayesianTreeNode right)
	        {
		        double log_d_logs = left.log_d_alpha_k + right.log_alpha_k;
		        double logs_log_d = left.log_alpha_k + right.log_d_alpha_k;
		        double log_d = LogOfSum(log_d_logs, logs_log_d);

		        double lg = 0;
		        logGamma_N = Gamma.Log(this.N, ref lg);
		        log_d_alpha_k = LogOfSum(logGamma_N, log_d);
	        }

	        /// <summary>
	        /// Derivative of pi_k = alpha_0·G/alpha_k, which is pi_k/alpha_0 minus
	        /// pi_k·d_alpha_k/alpha_k. LogOfSubtraction returns the log of the absolute difference,
	        /// so the sign of the result is not kept.
	        /// </summary>
	        private void Calculate_log_d_pi_k(BayesianTreeNode left, BayesianTreeNode right)
	        {
		        double log_pi_log_alpha = log_pi_k - log_alpha_0;
		        double log_pi_log_d_alpha = log_pi_k - log_alpha_k + log_d_alpha_k;
		        log_d_pi_k = LogOfSubtraction(log_pi_log_alpha, log_pi_log_d_alpha);
	        }

	        /// <summary>
	        /// Derivative of pi_k·L + (1 - pi_k)·p_left·p_right. The first part is d_pi_k·(L -
	        /// p_left·p_right); when pi_k is not 1, the terms (1 - pi_k)·(d_left·p_right +
	        /// p_left·d_right) are added. LogOfSubtraction again keeps only the magnitude.
	        /// </summary>
	        private void Calculate_log_d_TreeConsistentMarginalProbability(
		        BayesianTreeNode left, BayesianTreeNode right)
	        {
		        double log_d_pik_log_marginal = log_d_pi_k + LogLikelihood;
		        double log_d_pik_log_left_right = log_d_pi_k + 
		                left.TreeConsistentLogMarginalProbability +
		                right.TreeConsistentLogMarginalProbability;
		        double log_d_tmp1 = LogOfSubtraction(
		                log_d_pik_log_marginal, log_d_pik_log_left_right);

		        // With pi_k equal to 1 the factor (1 - pi_k) is zero and its log would be negative
		        // infinity, so the second part is dropped.
		        if (Math.Abs(log_pi_k - 0) < EPSILON)
		        {
			        log_d_TreeConsistentMarginalProbability = log_d_tmp1;
			        return;
		        }

		        double log_log_1_pik = Math.Log(1 - Math.Exp(log_pi_k));

		        double log_left = log_log_1_pik + left.log_d_TreeConsistentMarginalProbability + 
		                right.TreeConsistentLogMarginalProbability;
		        double log_right = log_log_1_pik + right.log_d_TreeConsistentMarginalProbability + 
		                left.TreeConsistentLogMarginalProbability;

		        double log_tmp = LogOfSum(log_left, log_right);

		        log_d_TreeConsistentMarginalProbability = LogOfSum(log_d_tmp1, log_tmp);
	        }

	        /// <summary>
	        /// Returns log(e^a + e^b) without overflow by factoring out the larger term, so Exp
	        /// only sees values of at most 0. Example: a = ln 2 and b = ln 6 give ln 6 + ln(1 +
	        /// 1/3) = ln 8. If both inputs are negative infinity the result is NaN.
	        /// </summary>
	        private double LogOfSum(double log_a, double log_b)
	        {
		        double max = Math.Max(log_a, log_b);
		        double min = Math.Min(log_a, log_b);
		        return Math.Log(1 + Math.Exp(min - max)) + max;
	        }

	        /// <summary>
	        /// Returns log(e^max - e^min); the inputs are reordered, so the result is the log of
	        /// the absolute difference. Example: ln 6 and ln 2 give ln 4 in either order, and equal
	        /// inputs give negative infinity.
	        /// </summary>
	        private double LogOfSubtraction(double log_a, double log_b)
	        {
		        double max = Math.Max(log_a, log_b);
		        double min = Math.Min(log_a, log_b);
		        return Math.Log(1 - Math.Exp(min - max)) + max;
	        }
        }
        
		/// <summary>
		/// Agglomerative clustering over the columns of a data matrix. Call Initialize to create
		/// one leaf per column, then Merge to build the tree. treeNodes holds the current forest,
		/// and the proximity matrix is read with the same indices as treeNodes.
		/// </summary>
		public class HierarchicalClustering : IHierarchicalClustering
		{
			public List<TreeNode> TreeNodes
			{
				get { return this.treeNodes; }
			}

			/// <summary>
			/// Copied onto every node created afterwards, so set it before Initialize and Merge.
			/// </summary>
			public bool ConstrainParentChild {get; set;}

			/// <summary>
			/// Lower-triangular: only entries [i1, i2] with i1 &gt; i2 are written and read.
			/// </summary>
			protected ProximityMatrix proximityMatrix;
			protected List<TreeNode> treeNodes = new List<TreeNode>();
			
			public HierarchicalClustering()
			{
			}
			
			/// <summary>
			/// False picks the smallest proximity as the closest pair, as for distances; true picks
			/// the largest, as for similarities or log odds.
			/// </summary>
			public bool ReverseProximity {get; set;}

			/// <summary>
			/// Each column of data becomes a leaf with N 1, Proximity 0 and its column index as ID.
			/// Nodes are appended, so a second call adds to the existing forest.
			/// </summary>
			public virtual void Initialize(GeneralMatrix data)
			{
				int columnCount = data.ColumnDimension;
				int rowCount = data.RowDimension;

				for (int i = 0; i < columnCount; i++)
				{
					GeneralMatrix matrix = data.GetMatrix(0, rowCount - 1, i, i);
					
					TreeNode treeNode = new TreeNode(matrix);
					treeNode.N = 1;
					treeNode.Proximity = 0;
					treeNode.ID = i.ToString();
					treeNode.ConstrainParentChild = ConstrainParentChild;
		
					this.treeNodes.Add(treeNode);
				}
			}

			/// <summary>
			/// Returns null when there are no nodes, and returns a single node unchanged, without
			/// SetupTreeNodes. Otherwise n nodes take n - 1 rounds; each round removes two nodes
			/// and appends their parent, so the loop ends with the root alone.
			/// </summary>
			public virtual TreeNode Merge(ProximityMetricDelegate proximityMetric)
			{
				if (this.treeNodes.Count < 1)
				{
					return null;
				}
				
				if (this.treeNodes.Count == 1)
				{
					return this.treeNodes[0];
				}
				
				CalculateProximityMatrix(proximityMetric);
				
				while (this.treeNodes.Count > 1)
				{
					int node1Index = -1;
					int node2Index = -1;
					double proximity = 0;
					FindClosetPair(ref node1Index, ref node2Index, ref proximity);
					if ((node1Index == -1) || (node2Index == -1))
					{
						// Reached when no matrix entry compares past the sentinel in
						// FindClosetPair, for example when every entry is NaN.
						throw new System.Exception("Error: can not find a closest pair!");
					}

					Merge2TreeNodes(node1Index, node2Index, proximity);
					
					// Must follow Merge2TreeNodes, which leaves the new parent as the last element
					// of treeNodes, the position this update fills.
					RecalculateProximityMatrix(node1Index, node2Index, proximityMetric);
				}
				
				this.treeNodes [0].SetupTreeNodes();

				return this.treeNodes[0];
			}

			/// <summary>
			/// Fills the lower triangle by applying proximityMetric to the nodes' Data; n nodes
			/// need n(n-1)/2 calls, for example 6 for 4 nodes.
			/// </summary>
			protected virtual void CalculateProximityMatrix(
				ProximityMetricDelegate proximityMetric)
			{
				int columnCount = this.treeNodes.Count;
				this.proximityMatrix = new ProximityMatrix(columnCount);
				for (int i1 = 0; i1 < columnCount; i1++)
				{
					for (int i2 = 0; i2 < i1; i2++)
					{
						// Column vectors.
						
						GeneralMatrix treeData1 = this.treeNodes[i1].Data.Copy();
						GeneralMatrix treeData2 = this.treeNodes[i2].Data.Copy();
						
						double proximity = 0;
						proximity = proximityMetric(treeData1, treeData2);

						proximityMatrix[i1, i2] = proximity;
					}
				}
			}
			
			/// <summary>
			/// Lays out every leaf vector under each node side by side, one column per leaf, with
			/// the row count taken from treeNode1's Data.
			/// </summary>
			private void GetDataForPearsonCorrelationProximityMetric(GeneralMatrix data1, GeneralMatrix data2,
				TreeNode treeNode1, TreeNode treeNode2)
			{
				int rowCount = treeNode1.Data.RowDimension;
				List<GeneralMatrix> dataList = new List<GeneralMatrix>();

				treeNode1.GetDataList(dataList);
				data1 = new GeneralMatrix(rowCount, dataList.Count);
				for (int k = 0; k < dataList.Count; k++)
				{
					data1.SetMatrix(0, rowCount - 1, k, k, dataList[k]);
				}
				
				dataList.Clear();
				treeNode2.GetDataList(dataList);
				data2 = new GeneralMatrix(rowCount, dataList.Count);
				for (int k = 0; k < dataList.Count; k++)
				{
					data2.SetMatrix(0, rowCount - 1, k, k, dataList[k]);
				}
			}

			/// <summary>
			/// Scans the lower triangle for the best entry. Comparisons are strict, so on ties the
			/// first pair in scan order wins, and node1Index always ends greater than node2Index.
			/// The indices stay unchanged if no entry beats the sentinel.
			/// </summary>
			protected void FindClosetPair(ref int node1Index, ref int node2Index,
				ref double proximity)
			{
				// reset proximity to invalid value, depending on its sorting criteria
				proximity = ReverseProximity ? double.MinValue : double.MaxValue;
				
				int n = this.treeNodes.Count;
				for (int i1 = 0; i1 < n; i1++)
				{
					for (int i2 = 0; i2 < i1; i2++)
					{
						double temp = this.proximityMatrix[i1, i2];
						if (!ReverseProximity)
						{
							if (temp < proximity)
							{
								proximity = temp;
								node1Index = i1;
								node2Index = i2;
							}
						}
						else
						{
							if (temp > proximity)
							{
								proximity = temp;
								node1Index = i1;
								node2Index = i2;
							}
						}
					}
				}
			}

	        /// <summary>
	        /// The new parent's Data is the size-weighted mean of its children and its Proximity is
	        /// the merge value; Left is the node at the higher index. Removal is by reference, so
	        /// the order of the two Remove calls does not change which nodes go.
	        /// </summary>
	        protected virtual void Merge2TreeNodes(int node1Index, int node2Index, double proximity)
	        {
		        TreeNode treeNode1 = this.treeNodes[node1Index];
		        TreeNode treeNode2 = this.treeNodes[node2Index];

		        // Add some computation for the merged data vector.
		        GeneralMatrix mergedData = GetWeightedAverageData(treeNode1, treeNode2);

		        TreeNode mergedTreeNode = new TreeNode(mergedData);
		        mergedTreeNode.Left = treeNode1;
		        mergedTreeNode.Right = treeNode2;
		        mergedTreeNode.N = mergedTreeNode.Left.N + mergedTreeNode.Right.N;
		        mergedTreeNode.Proximity = proximity;
		        mergedTreeNode.ConstrainParentChild = ConstrainParentChild;
		        this.treeNodes.Remove(treeNode1);
		        this.treeNodes.Remove(treeNode2);
		        this.treeNodes.Add(mergedTreeNode);
	        }

            /// <summary>
            /// Example: N1 = 3 and N2 = 1 give weights 0.75 and 0.25, so the result is the mean of
            /// all four leaf vectors when each child holds the mean of its own leaves.
            /// </summary>
            private GeneralMatrix GetWeightedAverageData(
                TreeNode treeNode1, TreeNode treeNode2)
            {
                double N1 = treeNode1.N;
                double N2 = treeNode2.N;
                double N = N1 + N2;
                double weight1 = N1 / N;
                double weight2 = N2 / N;
                GeneralMatrix data1 = treeNode1.Data.Multiply(weight1);
                GeneralMatrix data2 = treeNode2.Data.Multiply(weight2);
                return data1.Add(data2);
            }

			/// <summary>
			/// Only the new parent's row is computed: its averaged Data is compared with each
			/// remaining node, and the results go into row columnCount - 1, columns 0 to
			/// columnCount - 2.
			/// </summary>
			protected virtual void RecalculateProximityMatrix(int node1Index, int node2Index,
				ProximityMetricDelegate proximityMetric)
			{
				// RemovePair runs first, with the pre-merge indices of the two merged nodes.
				this.proximityMatrix.RemovePair(node1Index, node2Index);

				int columnCount = this.treeNodes.Count;
				GeneralMatrix mergedData = this.treeNodes[columnCount - 1].Data.Copy();
				
				for (int i = 0; i < columnCount - 1; i++)
				{
					TreeNode otherTreeNode = this.treeNodes[i];
					GeneralMatrix otherData = otherTreeNode.Data.Copy();
					double proximity = proximityMetric(mergedData, otherData);
					
					this.proximityMatrix[columnCount - 1, i] = proximity;
				}
			}
		}
		
		/// <summary>
		/// Bayesian variant that scores each pair by the log odds of merging versus keeping the two
		/// as separate subtrees, and merges the pair with the largest score. The Dirichlet and
		/// likelihood fields below are scratch values that every CalculateLogOdds call overwrites.
		/// </summary>
		public class BayesianHierarchicalClustering : HierarchicalClustering
		{
			const double EPSILON = 0.000000000001;
			
			// Common attributes.
			public GeneralMatrix SubspaceData {get; set;}

			// Prior Dirichlet parameters.
			double				logLikelihood;
			double				treeConsistentLogMarginalProbability;
			double				logMergeProbability;
			double 				logSplitProbability;
			public double 		alpha_0 {get; set;}
			public double 		log_alpha_0 {get; set;}
			public double 		log_pi_k {get; set;}

			// Prior Gaussian-Wishart parameters.
			public double 				nu_0 {get; set;}
			public double 				beta_0 {get; set;}
			/// <summary>
			/// Candidate prior means: each leaf takes the closest one, and a merged node inherits
			/// one from its larger child.
			/// </summary>
			public List<GeneralMatrix> 	m_0 {get; set;}
			public GeneralMatrix 		W_0_inv {get; set;}
			/// <summary>
			/// x_bar from the most recent Gaussian-Wishart evaluation;
			/// RecalculateMergedTreeNodePosteriorProbability copies it onto the merged node.
			/// </summary>
			public GeneralMatrix 		x_bar {get; set;}

			public BayesianHierarchicalClustering(
                double alpha_0,
                double nu_0, double beta_0,
                List<GeneralMatrix> m_0,
                GeneralMatrix W_0_inv)
            {
		        this.alpha_0 = alpha_0;
		        this.log_alpha_0 = Math.Log(alpha_0);
		        this.nu_0 = nu_0;
		        this.beta_0 = beta_0;
		        this.m_0 = m_0;
		        this.W_0_inv = W_0_inv;
		       	// Makes FindClosetPair pick the highest log odds.
		       	this.ReverseProximity = true;
            }

			public override void Initialize(GeneralMatrix data)
			{
				Initialize(data, null);
			}
			
			/// <summary>
			/// SubspaceData is replaced only when a non-null matrix is passed, so an earlier one
			/// stays in use. When set, it must have at least as many columns as data.
			/// </summary>
			public void Initialize(GeneralMatrix data, GeneralMatrix subspaceData)
			{
				int columnCount = data.ColumnDimension;
				int rowCount = data.RowDimension;
				
				if (subspaceData != null)
				{
					this.SubspaceData = subspaceData;
				}

				for (int i = 0; i < columnCount; i++)
				{
					GeneralMatrix matrix = data.GetMatrix(0, rowCount - 1, i, i);
					
					GeneralMatrix subspaceMatrix = null;
					if (this.SubspaceData != null)
					{
						int subspaceRowCount = this.SubspaceData.RowDimension;
						subspaceMatrix = this.SubspaceData.GetMatrix(0, subspaceRowCount - 1, i, i);
					}

					// Initialize the prior means for the i-th
					// data vector.
					GeneralMatrix priorMean = this.GetInitialPriorMean(matrix);
					BayesianTreeNode treeNode = new BayesianTreeNode(
						this.alpha_0, 
						this.nu_0, this.beta_0, 
						priorMean, this.W_0_inv,
						matrix,
						subspaceMatrix);
					treeNode.N = 1;
					treeNode.ID = i.ToString();
					treeNode.ConstrainParentChild = ConstrainParentChild;
					
					this.treeNodes.Add((TreeNode)treeNode);
				}
			}

			/// <summary>
			/// Lower triangle of log odds for every pair, each pair scored with the prior mean of
			/// the node with more leaves, or of the second node when N is equal.
			/// </summary>
			protected override void CalculateProximityMatrix(
				ProximityMetricDelegate proximityMetric)
			{
		        int columnCount = this.treeNodes.Count;
		        this.proximityMatrix = new ProximityMatrix(columnCount);
		        for (int i1 = 0; i1 < columnCount; i1++)
		        {
			        for (int i2 = 0; i2 < i1; i2++)
			        {
				        // Column vectors.
				        BayesianTreeNode bayesianTreeNode1 = this.treeNodes[i1] as BayesianTreeNode;
				        BayesianTreeNode bayesianTreeNode2 = this.treeNodes[i2] as BayesianTreeNode;
				        
				        GeneralMatrix mergedPriorMean = 
			        		AssignMergedTreeNodePriorMean(bayesianTreeNode1, bayesianTreeNode2);
				        
						proximityMatrix[i1, i2] = CalculateLogOdds(bayesianTreeNode1,
				        	bayesianTreeNode2, mergedPriorMean);
			        }
		        }
			}
			
			/// <summary>
			/// Scores the new parent, the last element of treeNodes, against each remaining node;
			/// each call overwrites the scratch fields.
			/// </summary>
			protected override void RecalculateProximityMatrix(
				int node1Index, int node2Index,
				ProximityMetricDelegate proximityMetric)
			{
				// Remove node1Index, node2Index out of proximityMatrix.
		        this.proximityMatrix.RemovePair(node1Index, node2Index);
        
		        int columnCount = this.treeNodes.Count;
		        BayesianTreeNode mergedBayesianTreeNode = 
		        	this.treeNodes[columnCount - 1] as BayesianTreeNode;
		        
		        for (int i = 0; i < columnCount - 1; i++)
		        {
			        // Calculate prior mean.
			        BayesianTreeNode otherBayesianTreeNode = this.treeNodes[i] as BayesianTreeNode;
			        GeneralMatrix mergedPriorMean =
			        	AssignMergedTreeNodePriorMean(mergedBayesianTreeNode, otherBayesianTreeNode);
			        
			        // Calculate merge probabiltiy.
			        this.proximityMatrix[columnCount - 1, i] = 
				        CalculateLogOdds(mergedBayesianTreeNode, otherBayesianTreeNode, mergedPriorMean);
		        }
			}
			
	        /// <summary>
	        /// The parent is built with null data, so it takes mergedPriorMean as its Data and
	        /// skips leaf initialization. Left and Right must be attached before the posterior
	        /// step, which counts leaves and reads the children's values.
	        /// </summary>
	        protected override void Merge2TreeNodes(int node1Index, int node2Index,double proximity)
	        {
		        TreeNode treeNode1 = this.treeNodes[node1Index];
		        TreeNode treeNode2 = this.treeNodes[node2Index];

		        GeneralMatrix mergedPriorMean =
		        	AssignMergedTreeNodePriorMean(
			        	treeNode1 as BayesianTreeNode, 
			        	treeNode2 as BayesianTreeNode);
		        
		        BayesianTreeNode mergedBayesianTreeNode =
			        new BayesianTreeNode(
			        alpha_0,
			        nu_0,
			        beta_0,
			        mergedPriorMean,
			        W_0_inv,
			        null,
			        null);
		        mergedBayesianTreeNode.ConstrainParentChild = ConstrainParentChild;

		        mergedBayesianTreeNode.Left = treeNode1;
		        mergedBayesianTreeNode.Right = treeNode2;
		        mergedBayesianTreeNode.N = mergedBayesianTreeNode.Left.N + mergedBayesianTreeNode.Right.N;
		        mergedBayesianTreeNode.Proximity = proximity;

				// Recalculate the new merged tree node's posterior distribution.
				RecalculateMergedTreeNodePosteriorProbability(
		        	treeNode1, 
					treeNode2, 
					mergedBayesianTreeNode);

		        this.treeNodes.Remove(treeNode1);
		        this.treeNodes.Remove(treeNode2);
		        
		        // Go to next level.
		        this.treeNodes.Add(mergedBayesianTreeNode);
	        }
	        
	        /// <summary>
	        /// Picks the nearest prior mean by squared Euclidean distance over the mean's rows;
	        /// among equal distances the first wins. Example: for column (1, 2) and means (0, 0)
	        /// and (1, 1), the distances are 5 and 1, so the second is chosen. An empty m_0 leaves
	        /// index at -1 and throws.
	        /// </summary>
	        private GeneralMatrix GetInitialPriorMean(GeneralMatrix columnData)
	        {
		        // Pick the closest prior mean to the current element's subspace.
		        double minDistance = double.MaxValue;
		        int index = -1;
		        for (int i = 0; i < this.m_0.Count; i++)
		        {
			        GeneralMatrix meanData = this.m_0[i];
			        
			        double distance = 0;
			        for (int j = 0; j < meanData.RowDimension; j++)
			        {
				        double difference = columnData.GetElement(j, 0) - meanData.GetElement(j, 0);
				        distance += (difference * difference);
			        }
			        
			        if (distance < minDistance)
			        {
				        index = i;
				        minDistance = distance;
			        }
		        }

		        if ((index < 0) || (index > this.m_0.Count - 1))
		        {
			        throw(new Exception("Can not find prior mean."));
		        }
		        
		        return this.m_0[index];
	        }

	        /// <summary>
	        /// Example: children with N 3 and 2 give the first child's m_0, and equal N gives the
	        /// second child's.
	        /// </summary>
	        private GeneralMatrix AssignMergedTreeNodePriorMean(BayesianTreeNode treeNode1, BayesianTreeNode treeNode2)
	        {
				if (treeNode1.N > treeNode2.N)
				{
					return treeNode1.m_0;
				}
				return treeNode2.m_0;
	        }

	        /// <summary>
	        /// CalculateLogOdds runs again for the chosen pair because the matrix pass left the
	        /// scratch fields holding the values of the last pair it scored. Rerunning it restores
	        /// logLikelihood, treeConsistentLogMarginalProbability and x_bar for this pair before
	        /// they are copied to the parent.
	        /// </summary>
	        private void RecalculateMergedTreeNodePosteriorProbability(
		        TreeNode treeNode1, TreeNode treeNode2,
		        BayesianTreeNode mergedTreeNode)
	        {
		        GeneralMatrix mergedPriorMean =
		        	AssignMergedTreeNodePriorMean(
		                treeNode1 as BayesianTreeNode,
		                treeNode2 as BayesianTreeNode);
		        CalculateLogOdds(
		                treeNode1 as BayesianTreeNode,
		                treeNode2 as BayesianTreeNode,
		                mergedPriorMean);

		        mergedTreeNode.x_bar = x_bar;
		        mergedTreeNode.RecalculateProbabilities(logLikelihood,
			        treeConsistentLogMarginalProbability);
	        }
	        
	        /// <summary>
	        /// Order matters: log_pi_k feeds both the merge and split terms, and logLikelihood
	        /// feeds the merge term. The result is log(pi_k·L) minus log((1 - pi_k)·p1·p2),
	        /// positive when merging is more probable and positive infinity when pi_k is 1.
	        /// </summary>
	        private double CalculateLogOdds(
		        BayesianTreeNode bayesianTreeNode1, BayesianTreeNode bayesianTreeNode2,
		        GeneralMatrix mergedPriorMean)
	        {
		        CalculateDirichletPriorParameters(bayesianTreeNode1, bayesianTreeNode2);
		        CalculateLogLikelihood(bayesianTreeNode1, bayesianTreeNode2, mergedPriorMean);
		        CalculateTreeConsistentLogMarginalProbability(bayesianTreeNode1, bayesianTreeNode2);

		        return this.logMergeProbability - this.logSplitProbability;
	        }

	        /// <summary>
	        /// Same alpha_k and pi_k recursion as in BayesianTreeNode, applied to the hypothetical
	        /// parent of the two nodes; only log_pi_k is kept.
	        /// </summary>
	        private void CalculateDirichletPriorParameters(
		        BayesianTreeNode bayesianTreeNode1, BayesianTreeNode bayesianTreeNode2)
	        {
		        // Calculate new pi_k.
        		int count = 0;
		        bayesianTreeNode1.CountLeaves(ref count);

        		int count2 = 0;
		        bayesianTreeNode2.CountLeaves(ref count2);
        		
		        int N = count + count2;
		        double lg = 0;
		        double logGamma_N = Gamma.Log(N, ref lg);

		        // Get logs sum.
		        double log_1 = log_alpha_0 + logGamma_N;
		        double log_2 = bayesianTreeNode1.log_alpha_k + bayesianTreeNode2.log_alpha_k;
		        double log_alpha_k = LogOfSum(log_1, log_2);

		        // And pi_k.
		        log_pi_k = log_alpha_0 + logGamma_N - log_alpha_k;
	        }

	        /// <summary>
	        /// Pools every leaf vector under both nodes, using SubspaceData where set, and scores
	        /// them together under the merged prior mean.
	        /// </summary>
	        private void CalculateLogLikelihood(BayesianTreeNode bayesianTreeNode1,
				BayesianTreeNode bayesianTreeNode2, GeneralMatrix mergedPriorMean)
	        {
		        List<GeneralMatrix> dataList = new List<GeneralMatrix>();
		        bayesianTreeNode1.GetDataList(dataList);
		        bayesianTreeNode2.GetDataList(dataList);
		        logLikelihood = CalculateGaussianWishartLogMarginalLikelihood(dataList, mergedPriorMean);
	        }

	        private double CalculateGaussianWishartLogMarginalLikelihood(List<GeneralMatrix> dataList, 
				GeneralMatrix mergedPriorMean)
	        {
		        GaussianWishartDistribution gaussianWishartDistribution = 
			        new GaussianWishartDistribution(
			        this.nu_0, 
			        this.beta_0, 
			        mergedPriorMean,
			        this.W_0_inv, 
			        dataList);
				
				double marginalLikelihood = gaussianWishartDistribution.CalculateLogMarginalLikelihood();
		        x_bar = gaussianWishartDistribution.x_bar;
				return marginalLikelihood;
	        }

	        /// <summary>
	        /// Sets log merge = log pi_k + logLikelihood and log split = log(1 - pi_k) + both
	        /// children's tree-consistent values, and takes the parent's tree-consistent value as
	        /// the log of their sum.
	        /// </summary>
	        private void CalculateTreeConsistentLogMarginalProbability(
	        	BayesianTreeNode bayesianTreeNode1, BayesianTreeNode bayesianTreeNode2)
	        {
		        logMergeProbability = log_pi_k + logLikelihood;

		        // When pi_k is about 1 there is no split term, and logSplitProbability is set to
		        // log 0.
		        if (Math.Abs(log_pi_k - 0) < EPSILON)
		        {
			        logSplitProbability = double.NegativeInfinity;
			        treeConsistentLogMarginalProbability = logLikelihood;
			        return;
		        }

		        // log_1_pi_k holds exp(log_pi_k), clamped to [0, 1] so that 1 minus it is never
		        // negative; a clamped value of 1 gives a log of negative infinity.
		        double log_1_pi_k = Math.Exp(log_pi_k);
		        log_1_pi_k = Math.Max(0.0, log_1_pi_k);
		        log_1_pi_k = Math.Min(1.0, log_1_pi_k);

		        double term = Math.Log(1 - log_1_pi_k);

		        logSplitProbability = term + 
			        bayesianTreeNode1.TreeConsistentLogMarginalProbability +
			        bayesianTreeNode2.TreeConsistentLogMarginalProbability;

		        treeConsistentLogMarginalProbability  = LogOfSum(logMergeProbability, logSplitProbability);
	        }

	        /// <summary>
	        /// Same log-sum as BayesianTreeNode.LogOfSum: log(e^a + e^b), computed from the larger
	        /// term.
	        /// </summary>
	        private double LogOfSum(double log_a, double log_b)
	        {
		        double max = Math.Max(log_a, log_b);
		        double min = Math.Min(log_a, log_b);
		        return Math.Log(1 + Math.Exp(min - max)) + max;
	        }		
		}
}
