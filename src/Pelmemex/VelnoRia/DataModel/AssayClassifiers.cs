/*
 * Builds per-genotype cluster statistics for two-channel allele intensity data, and turns a
 * genotyping assay database into one classifier slot per chip inlet. IndvClusterInfo keeps running
 * sums of count, first moments and second moments. Update turns those sums into a mean, a
 * population covariance and major/minor axes. Normalize and AlignToMeanOfNTCs rescale or shift the
 * sums algebraically, so the original points are never revisited. AssayClusterInfo groups four
 * such clusters (NTC, A1A1, A1A2, A2A2) and passes each operation to every non-null one. Callers
 * must accumulate points first and then call Update or Normalize before reading centers or axes.
 * Raw sums survive serialization, while the derived arrays are rebuilt after deserialization.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Pelmemex.VelnoRia.Common.ImagingProcessing;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// Holds one cluster's sufficient statistics rather than its points, so points can be added or
	/// removed in constant time and the geometry recomputed on demand.
	/// </summary>
	[System.Serializable()]
	public class IndvClusterInfo : ICloneable
	{
		/// <summary>
		/// Point count; zero marks the cluster as empty, which makes Update clear everything and
		/// makes Decrement, Subtract and Normalize do nothing.
		/// </summary>
		public int	numPoints = 0;
		public double	sumA1 = 0;	// sum of Allele1 values
		public double	sumA2 = 0;	// sum of Allele2 values
		/// <summary>
		/// Raw sums of squares and of the cross product, kept alongside the plain sums so Update
		/// can derive variances and covariance without the points.
		/// </summary>
		public double	sumA1A1 = 0;
		public double	sumA2A2 = 0;
		public double	sumA1A2 = 0;
		/// <summary>
		/// The ntc sums are shifted copies of the raw sums written by AlignToMeanOfNTCs; they are
		/// not serialized, so they read zero after deserialization until alignment runs again.
		/// </summary>
		[NonSerialized]
		[XmlIgnore()]
		public double	ntcSumA1 = 0;	// sum of aligned ntc Allele1 values
		[NonSerialized]
		[XmlIgnore()]
		public double	ntcSumA2 = 0;	// sum of aligned ntc Allele2 values
		[NonSerialized]
		[XmlIgnore()]
		public double	ntcSumA1A1 = 0;
		[NonSerialized]
		[XmlIgnore()]
		public double	ntcSumA2A2 = 0;
		[NonSerialized]
		[XmlIgnore()]
		public double	ntcSumA1A2 = 0;
		[NonSerialized]
		[XmlIgnore()]
		public System.Drawing.Color	drawColor;
		[NonSerialized]
		[XmlIgnore()]
		protected double[]	center;	// virtual center
		/// <summary>
		/// Layout is [0] variance of Allele1, [1] variance of Allele2, [2] their covariance; Update
		/// and GetPoolCovariance expand it into a symmetric 2x2 matrix.
		/// </summary>
		[NonSerialized]
		[XmlIgnore()]
		protected double[]	poolCovariance;
		[NonSerialized]
		[XmlIgnore()]
		protected double[]	majorAxis;
		[NonSerialized]
		[XmlIgnore()]
		protected double[]	minorAxis;
		/// <summary>
		/// The arrays must exist before Clear runs, because Clear writes into them by index.
		/// </summary>
		public		IndvClusterInfo()
		{
			center = new double[2];
			poolCovariance = new double[3];
			majorAxis = new double[2];
			minorAxis = new double[2];
			Clear();
		}
		object ICloneable.Clone()
		{
			return this.Clone();
		}
		/// <summary>
		/// Copies the arrays element by element into the clone's own arrays, so the two objects
		/// share no center, covariance or axis storage.
		/// </summary>
		public virtual IndvClusterInfo Clone()
		{
			IndvClusterInfo result	= new IndvClusterInfo();
			result.numPoints = this.numPoints;
			result.sumA1 = this.sumA1;
			result.sumA2 = this.sumA2;
			result.sumA1A1 = this.sumA1A1;
			result.sumA2A2 = this.sumA2A2;
			result.sumA1A2 = this.sumA1A2;
			
			result.ntcSumA1 = this.ntcSumA1;
			result.ntcSumA2 = this.ntcSumA2;
			result.ntcSumA1A1 = this.ntcSumA1A1;
			result.ntcSumA2A2 = this.ntcSumA2A2;
			result.ntcSumA1A2 = this.ntcSumA1A2;

			Array.Copy(this.center, result.center, this.center.Length);
			Array.Copy(this.poolCovariance, result.poolCovariance, this.poolCovariance.Length);
			Array.Copy(this.majorAxis, result.majorAxis, this.majorAxis.Length);
			Array.Copy(this.minorAxis, result.minorAxis, this.minorAxis.Length);
			return result;
		}
		public double[] AlleleBasedCenter
		{
			get
			{
				return(this.center);
			}
		}

		/// <summary>
		/// center is stored in allele order (Allele1, Allele2); when the setup puts Allele1 on the
		/// Y axis, the X coordinate is the Allele2 value. A null setup counts as Allele1 on X.
		/// </summary>
		public double GetAxisBasedCenterX(GenoTypeLabelingSetup gtlabel)
		{
			double	result	= 0;
			if (this.center != null)
			{
				if ((gtlabel == null) || (gtlabel.Allele1Axis == AlleleAxis.X))
				{
					result = this.center[0];
				}
				else
				{
					result = this.center[1];
				}
			}
			return(result);
		}
		public double GetAxisBasedCenterY(GenoTypeLabelingSetup gtlabel)
		{
			double	result	= 0;
			if (this.center != null)
			{
				if ((gtlabel == null) || (gtlabel.Allele1Axis == AlleleAxis.X))
				{
					result = this.center[1];
				}
				else
				{
					result = this.center[0];
				}
			}
			return(result);
		}
		/// <summary>
		/// In the unswapped case this returns the internal center array itself, so a caller writing
		/// into it changes this cluster; the swapped case returns a new array.
		/// </summary>
		public double[] GetAxisBasedCenter(GenoTypeLabelingSetup gtlabel)
		{
			double[]	result	= null;
			if (this.center != null)
			{
				if ((gtlabel == null) || (gtlabel.Allele1Axis == AlleleAxis.X))
				{
					result = this.center; 
				}
				else
				{
					result = new double[2];
					result[0] = this.center[1];
					result[1] = this.center[0];
				}
			}
			return(result);
		}
		/// <summary>
		/// Same swap rule as GetAxisBasedCenter, including returning the live array when no swap is
		/// needed.
		/// </summary>
		public double[] GetAxisBasedMajorAxis(GenoTypeLabelingSetup gtlabel)
		{
			double[]	result	= null;
			if (this.majorAxis != null)
			{
				if ((gtlabel == null) || (gtlabel.Allele1Axis == AlleleAxis.X))
				{
					result = this.majorAxis; 
				}
				else
				{
					result = new double[2];
					result[0] = this.majorAxis[1];
					result[1] = this.majorAxis[0];
				}
			}
			return(result);
		}
		public double[] GetAxisBasedMinorAxis(GenoTypeLabelingSetup gtlabel)
		{
			double[]	result	= null;
			if (this.minorAxis != null)
			{
				if ((gtlabel == null) || (gtlabel.Allele1Axis == AlleleAxis.X))
				{
					result = this.minorAxis; 
				}
				else
				{
					result = new double[2];
					result[0] = this.minorAxis[1];
					result[1] = this.minorAxis[0];
				}
			}
			return(result);
		}

		public bool IsEmptyClusterWithZeroPoints()
		{
			return(this.numPoints == 0);
		}
		public void Clear()
		{
			this.numPoints = 0;
			this.sumA1 = 0;
			this.sumA2 = 0;
			this.sumA1A1 = 0;
			this.sumA1A2 = 0;
			this.sumA2A2 = 0;
			this.ntcSumA1 = 0;
			this.ntcSumA2 = 0;
			this.ntcSumA1A1 = 0;
			this.ntcSumA1A2 = 0;
			this.ntcSumA2A2 = 0;

			this.center[0] = 0;
			this.center[1] = 0;
			this.poolCovariance[0] = 0;
			this.poolCovariance[1] = 0;
			this.poolCovariance[2] = 0;
			this.majorAxis[0] = 0;
			this.majorAxis[1] = 0;
			this.minorAxis[0] = 0;
			this.minorAxis[1] = 0;
		}
		/// <summary>
		/// Center is the mean and each covariance term is the population moment, sum of products
		/// minus n times the product of means, divided by n. Example: points (1,2) and (3,4) give
		/// sums 4, 6, 10, 20, 14, so center (2,3) and variances and covariance all equal 1.
		/// </summary>
		public void Update(bool alignNTCs)
		{
			if (this.IsEmptyClusterWithZeroPoints() == true)
			{
				this.Clear();
				return;
			}
			// With alignment off the raw sums are used; otherwise the shifted ntc sums, which are
			// only meaningful after AlignToMeanOfNTCs.
			if (alignNTCs == false)
			{
				this.center[0] = this.sumA1 / (double)this.numPoints;
				this.center[1] = this.sumA2 / (double)this.numPoints;
				
				this.poolCovariance[0] = (this.sumA1A1 - (double)this.numPoints * this.center[0] * this.center[0]) / (double)this.numPoints;
				this.poolCovariance[1] = (this.sumA2A2 - (double)this.numPoints * this.center[1] * this.center[1]) / (double)this.numPoints;
				this.poolCovariance[2] = (this.sumA1A2 - (double)this.numPoints * this.center[0] * this.center[1]) / (double)this.numPoints;
			}
			else
			{
				this.center[0] = this.ntcSumA1 / (double)this.numPoints;
				this.center[1] = this.ntcSumA2 / (double)this.numPoints;
				
				this.poolCovariance[0] = (this.ntcSumA1A1 - (double)this.numPoints * this.center[0] * this.center[0]) / (double)this.numPoints;
				this.poolCovariance[1] = (this.ntcSumA2A2 - (double)this.numPoints * this.center[1] * this.center[1]) / (double)this.numPoints;
				this.poolCovariance[2] = (this.ntcSumA1A2 - (double)this.numPoints * this.center[0] * this.center[1]) / (double)this.numPoints;
			}

			// Expands the three stored terms into the full symmetric matrix expected by the axis
			// computation.
			double[,] cov = new double[2,2];

			cov[0,0] = this.poolCovariance[0];
			cov[1,0] = this.poolCovariance[2];
			cov[0,1] = this.poolCovariance[2];
			cov[1,1] = this.poolCovariance[1];

			double[,] axises;
			axises = Clustering.ComputeMajorMinorAxis(cov);
			this.majorAxis[0] = axises[0,0];
			this.majorAxis[1] = axises[0,1];

			this.minorAxis[0] = axises[1,0];
			this.minorAxis[1] = axises[1,1];
		}
		/// <summary>
		/// Takes sums that were transformed outside this object but divides by this cluster's own
		/// numPoints. The stored sums are not touched, so any transform can later be redone from
		/// the raw data.
		/// </summary>
		public void Update(double sumA1Norm, double sumA2Norm, double sumA1A1Norm, double sumA2A2Norm, double sumA1A2Norm)
		{
			if (this.IsEmptyClusterWithZeroPoints() == true)
			{
				this.Clear();
				return;
			}
			this.center[0] = sumA1Norm / (double)this.numPoints;
			this.center[1] = sumA2Norm / (double)this.numPoints;
				
			this.poolCovariance[0] = (sumA1A1Norm - (double)this.numPoints * this.center[0] * this.center[0]) / (double)this.numPoints;
			this.poolCovariance[1] = (sumA2A2Norm - (double)this.numPoints * this.center[1] * this.center[1]) / (double)this.numPoints;
			this.poolCovariance[2] = (sumA1A2Norm - (double)this.numPoints * this.center[0] * this.center[1]) / (double)this.numPoints;

			double[,] cov = new double[2,2];

			cov[0,0] = this.poolCovariance[0];
			cov[1,0] = this.poolCovariance[2];
			cov[0,1] = this.poolCovariance[2];
			cov[1,1] = this.poolCovariance[1];

			double[,] axises;
			axises = Clustering.ComputeMajorMinorAxis(cov);
			this.majorAxis[0] = axises[0,0];
			this.majorAxis[1] = axises[0,1];

			this.minorAxis[0] = axises[1,0];
			this.minorAxis[1] = axises[1,1];
		}
		public double[,] GetPoolCovariance()
		{
			double[,] cov = new double[2,2];
			
			cov[0,0] = this.poolCovariance[0];
			cov[0,1] = this.poolCovariance[2];
			cov[1,0] = this.poolCovariance[2];
			cov[1,1] = this.poolCovariance[1];
			
			return(cov);
		}
		/// <summary>
		/// Adds one point to every running sum; derived values stay stale until Update is called.
		/// </summary>
		public void Increment(double a1, double a2)
		{
			this.numPoints++;
			this.sumA1 += a1;
			this.sumA2 += a2;
			this.sumA1A1 += (a1 * a1);
			this.sumA1A2 += (a1 * a2);
			this.sumA2A2 += (a2 * a2);
		}
		/// <summary>
		/// Does nothing on an empty cluster, so the count never goes negative through this path.
		/// The ntc sums are left untouched and keep reflecting the points at the last alignment.
		/// </summary>
		public void Decrement(double a1, double a2)
		{
			if (this.IsEmptyClusterWithZeroPoints() == true)
			{
				return;
			}
			this.numPoints--;
			this.sumA1 -= a1;
			this.sumA2 -= a2;
			this.sumA1A1 -= (a1 * a1);
			this.sumA1A2 -= (a1 * a2);
			this.sumA2A2 -= (a2 * a2);
		}
		/// <summary>
		/// Merges another cluster's sums, the ntc ones included, which is equivalent to pooling
		/// both point sets; call Update afterwards to refresh the geometry.
		/// </summary>
		public void Add(IndvClusterInfo clusInfo)
		{
			this.numPoints += clusInfo.numPoints;
			this.sumA1 += clusInfo.sumA1;
			this.sumA2 += clusInfo.sumA2;
			this.sumA1A1 += clusInfo.sumA1A1;
			this.sumA1A2 += clusInfo.sumA1A2;
			this.sumA2A2 += clusInfo.sumA2A2;
			this.ntcSumA1 += clusInfo.ntcSumA1;
			this.ntcSumA2 += clusInfo.ntcSumA2;
			this.ntcSumA1A1 += clusInfo.ntcSumA1A1;
			this.ntcSumA1A2 += clusInfo.ntcSumA1A2;
			this.ntcSumA2A2 += clusInfo.ntcSumA2A2;
		}
		/// <summary>
		/// Skipped entirely when this cluster is empty; otherwise the other cluster's sums are
		/// removed without comparing counts.
		/// </summary>
		public void Subtract(IndvClusterInfo clusInfo)
		{
			if (this.IsEmptyClusterWithZeroPoints() == true)
			{
				return;
			}
			this.numPoints -= clusInfo.numPoints;
			this.sumA1 -= clusInfo.sumA1;
			this.sumA2 -= clusInfo.sumA2;
			this.sumA1A1 -= clusInfo.sumA1A1;
			this.sumA1A2 -= clusInfo.sumA1A2;
			this.sumA2A2 -= clusInfo.sumA2A2;
			this.ntcSumA1 -= clusInfo.ntcSumA1;
			this.ntcSumA2 -= clusInfo.ntcSumA2;
			this.ntcSumA1A1 -= clusInfo.ntcSumA1A1;
			this.ntcSumA1A2 -= clusInfo.ntcSumA1A2;
			this.ntcSumA2A2 -= clusInfo.ntcSumA2A2;
		}
		/// <summary>
		/// Applies the per-axis map x' = A*x + B to the sums algebraically and passes the results
		/// to the sums-taking Update. The raw sums stay unchanged, so repeated calls do not
		/// compound. Example: A1 = 2, B1 = 0.5, n = 2, sumA1 = 4 gives 9, mean 4.5, which is 2 * 2
		/// + 0.5.
		/// </summary>
		public void Normalize(NormalizationInfo normInfo, bool alignNTCs)
		{
			if (this.IsEmptyClusterWithZeroPoints() == true)
			{
				return;
			}
			// A zero reference reading would divide by zero, so the method returns and leaves the
			// previously derived center and axes in place.
			if (normInfo.dosemeterRef == 0)
			{
				return;
			}
			// The scale is the configured factor times this channel's dosemeter reading relative
			// to the reference reading.
			double	A1 = normInfo.scaleA1 * normInfo.dosemeterA1 / normInfo.dosemeterRef;
			double	B1 = normInfo.transA1;
			double	A2 = normInfo.scaleA2 * normInfo.dosemeterA2 / normInfo.dosemeterRef;
			double	B2 = normInfo.transA2;
			
			if (alignNTCs == false)
			{
				// Expands the sum of (A*x + B)^2 into A^2*sum(x^2) + 2AB*sum(x) + n*B^2; the cross
				// sum expands the same way with four terms.
				double	sumA1A1_new = this.sumA1A1 * A1 * A1 + this.sumA1 * 2 * A1 * B1 + this.numPoints * B1 * B1;
				double	sumA2A2_new = this.sumA2A2 * A2 * A2 + this.sumA2 * 2 * A2 * B2 + this.numPoints * B2 * B2;
				
				double	sumA1A2_new = this.sumA1A2 * A1 * A2 + this.sumA1 * A1 * B2 + this.sumA2 * B1 * A2 + this.numPoints * B1 * B2;
				double	sumA1_new = this.sumA1 * A1 + this.numPoints * B1;
				double	sumA2_new = this.sumA2 * A2 + this.numPoints * B2;
				this.Update(sumA1_new, sumA2_new, sumA1A1_new, sumA2A2_new, sumA1A2_new);
			}
			else
			{
				// Same expansion applied to the aligned sums, so normalization sits on top of the
				// NTC shift.
				double	ntcSumA1A1_new = this.ntcSumA1A1 * A1 * A1 + this.ntcSumA1 * 2 * A1 * B1 + this.numPoints * B1 * B1;
				double	ntcSumA2A2_new = this.ntcSumA2A2 * A2 * A2 + this.ntcSumA2 * 2 * A2 * B2 + this.numPoints * B2 * B2;
				
				double	ntcSumA1A2_new = this.ntcSumA1A2 * A1 * A2 + this.ntcSumA1 * A1 * B2 + this.ntcSumA2 * B1 * A2 + this.numPoints * B1 * B2;
				double	ntcSumA1_new = this.ntcSumA1 * A1 + this.numPoints * B1;
				double	ntcSumA2_new = this.ntcSumA2 * A2 + this.numPoints * B2;
				// normalize ntc sum values
            	this.Update(ntcSumA1_new, ntcSumA2_new, ntcSumA1A1_new, ntcSumA2A2_new, ntcSumA1A2_new);
			}
		}
		/// <summary>
		/// Writes a pure translation (scale 1) of the raw sums into the ntc fields, overwriting
		/// rather than accumulating; the array needs at least two elements. Example: offset -0.2 on
		/// Allele1 with n = 2 and sumA1 = 4 gives ntcSumA1 = 3.6.
		/// </summary>
		public void AlignToMeanOfNTCs(double[] offsetsToMeanOfNTCs)
		{
			double	A1 = 1;
			double	B1 = offsetsToMeanOfNTCs[0];
			double 	A2 = 1;
			double 	B2 = offsetsToMeanOfNTCs[1];

			this.ntcSumA1 = this.sumA1 * A1 + this.numPoints * B1;
			this.ntcSumA2 = this.sumA2 * A2 + this.numPoints * B2;
			
			this.ntcSumA1A1 = this.sumA1A1 * A1 * A1 + this.sumA1 * 2 * A1 * B1 + this.numPoints * B1 * B1;
			this.ntcSumA2A2 = this.sumA2A2 * A2 * A2 + this.sumA2 * 2 * A2 * B2 + this.numPoints * B2 * B2;
			
			this.ntcSumA1A2 = this.sumA1A2 * A1 * A2 + this.sumA1 * A1 * B2 + this.sumA2 * B1 * A2 + this.numPoints * B1 * B2;
		}
		/// <summary>
		/// Runs after binary deserialization. The derived arrays are not serialized and are null at
		/// this point, so they are reallocated and rebuilt from the raw sums. Alignment is off here
		/// because the ntc sums read zero.
		/// </summary>
		[OnDeserialized()]
		private void InitNonSerializedData(StreamingContext sc)
		{
			this.center = new double[2];
			this.poolCovariance = new double[3];
			this.majorAxis = new double[2];
			this.minorAxis = new double[2];
			bool alignNTCs = false;
			this.Update(alignNTCs);
		}
	}
	/// <summary>
	/// Groups the NTC cluster and the three genotype clusters of one assay; most methods forward to
	/// each non-null cluster in the order NTC, A1A1, A1A2, A2A2.
	/// </summary>
	[System.Serializable()]
	public class AssayClusterInfo : ICloneable
	{
		public IndvClusterInfo	NTC = new IndvClusterInfo();
		public IndvClusterInfo	A1A1 = new IndvClusterInfo();
		public IndvClusterInfo	A1A2 = new IndvClusterInfo();
		public IndvClusterInfo	A2A2 = new IndvClusterInfo();

		/// <summary>
		/// Matched exactly by AssayClassifiers.GetClassifierByAssayName.
		/// </summary>
		public string			assayName = null;
		// for Analysis Compatibility Gating
		[OptionalField()]
		public double			AnalysisCompatibility = 0;

		public		AssayClusterInfo()
		{
		}
		object ICloneable.Clone()
		{
			return this.Clone();
		}
		public virtual AssayClusterInfo Clone()
		{
			AssayClusterInfo result	= new AssayClusterInfo();
			// A null name becomes an empty string in the clone rather than staying null.
			result.assayName = (this.assayName != null) ? (string)this.assayName.Clone() : string.Empty;
			result.NTC = this.NTC.Clone();
			result.A1A1 = this.A1A1.Clone();
			result.A1A2 = this.A1A2.Clone();
			result.A2A2 = this.A2A2.Clone();
			result.AnalysisCompatibility = this.AnalysisCompatibility;
			return result;
		}
		/// <summary>
		/// Routes a point to the cluster chosen by its call label; any label other than the four
		/// handled here is ignored.
		/// </summary>
		public void IncrementClusterParameters(double a1, double a2, SNPCallDefinition label)
		{
			IndvClusterInfo	cluster	= null;
           	if (label == SNPCallDefinition.Allele11)
           	{
           		cluster = this.A1A1;
           	}
           	else if (label == SNPCallDefinition.Allele12)
           	{
            	cluster = this.A1A2;
           	}
           	else if (label == SNPCallDefinition.Allele22)
           	{
           		cluster = this.A2A2;
           	}
			else if (label == SNPCallDefinition.NTC)
			{
				cluster = this.NTC;
			}
			else
			{
				return;
			}
           	cluster.Increment(a1, a2);
		}
		/// <summary>
		/// Mirror of IncrementClusterParameters, with the same silent skip for unknown labels.
		/// </summary>
		public void DecrementClusterParameters(double a1, double a2, SNPCallDefinition label)
		{
			IndvClusterInfo	cluster	= null;
           	if (label == SNPCallDefinition.Allele11)
           	{
           		cluster = this.A1A1;
           	}
           	else if (label == SNPCallDefinition.Allele12)
           	{
            	cluster = this.A1A2;
           	}
           	else if (label == SNPCallDefinition.Allele22)
           	{
           		cluster = this.A2A2;
           	}
			else if (label == SNPCallDefinition.NTC)
			{
				cluster = this.NTC;
			}
			else
			{
				return;
			}
           	cluster.Decrement(a1, a2);
		}
		/// <summary>
		/// Only this object's clusters are null-checked; each cluster of the argument is
		/// dereferenced as is.
		/// </summary>
		public void Add(AssayClusterInfoWithChipRunInfo assayInfo)
		{
			if (this.NTC != null)
			{
				this.NTC.Add(assayInfo.NTC);
			}
			if (this.A1A1 != null)
			{
				this.A1A1.Add(assayInfo.A1A1);
			}
			if (this.A1A2 != null)
			{
				this.A1A2.Add(assayInfo.A1A2);
			}
			if (this.A2A2 != null)
			{
				this.A2A2.Add(assayInfo.A2A2);
			}
		}
		public void Update(bool alignNTCs)
		{
			if (this.NTC != null)
			{
				this.NTC.Update(alignNTCs);
			}
			if (this.A1A1 != null)
			{
				this.A1A1.Update(alignNTCs);
			}
			if (this.A1A2 != null)
			{
				this.A1A2.Update(alignNTCs);
			}
			if (this.A2A2 != null)
			{
				this.A2A2.Update(alignNTCs);
			}
		}
		public void Clear()
		{
			if (this.NTC != null)
			{
				this.NTC.Clear();
			}
			if (this.A1A1 != null)
			{
				this.A1A1.Clear();
			}
			if (this.A1A2 != null)
			{
				this.A1A2.Clear();
			}
			if (this.A2A2 != null)
			{
				this.A2A2.Clear();
			}
		}
		public void Normalize(NormalizationInfo normInfo, bool alignNTCs)
		{
			if (this.NTC != null)
			{
				this.NTC.Normalize(normInfo, alignNTCs);
			}
			if (this.A1A1 != null)
			{
				this.A1A1.Normalize(normInfo, alignNTCs);
			}
			if (this.A1A2 != null)
			{
				this.A1A2.Normalize(normInfo, alignNTCs);
			}
			if (this.A2A2 != null)
			{
				this.A2A2.Normalize(normInfo, alignNTCs);
			}
		}
		/// <summary>
		/// Counts only genotype clusters that hold at least one point; NTC is excluded, so the
		/// value ranges from 0 to 3.
		/// </summary>
		public int NumberOfClusters
		{
			get
			{
				int	num = 0;
				if ((this.A1A1 != null) && (this.A1A1.IsEmptyClusterWithZeroPoints() == false))
				{
					num++;
				}
				if ((this.A1A2 != null) && (this.A1A2.IsEmptyClusterWithZeroPoints() == false))
				{
					num++;
				}
				if ((this.A2A2 != null) && (this.A2A2.IsEmptyClusterWithZeroPoints() == false))
				{
					num++;
				}
				return (num);
			}
		}
		public void AlignToMeanOfNTCs(double[] offsetsToMeanOfNTCs)
		{
			if (this.NTC != null)
			{
				this.NTC.AlignToMeanOfNTCs(offsetsToMeanOfNTCs);
			}
			if (this.A1A1 != null)
			{
				this.A1A1.AlignToMeanOfNTCs(offsetsToMeanOfNTCs);
			}
			if (this.A1A2 != null)
			{
				this.A1A2.AlignToMeanOfNTCs(offsetsToMeanOfNTCs);
			}
			if (this.A2A2 != null)
			{
				this.A2A2.AlignToMeanOfNTCs(offsetsToMeanOfNTCs);
			}
		}
		/// <summary>
		/// Lists centers in the fixed order A1A1, A1A2, A2A2 and skips empty clusters, so index j
		/// lines up with ClusterCalls[j]. Each entry is the cluster's own center array, not a copy.
		/// </summary>
		public double[][]	ClusterCenters
		{
			get
			{
				double[][]	centers;
				centers = new double[this.NumberOfClusters][];
				int	j;
				for (j = 0; j < this.NumberOfClusters; j++)
				{
					centers[j] = new double[2];
				}
				int	index = 0;
				if ((this.A1A1 != null) && (this.A1A1.IsEmptyClusterWithZeroPoints() == false))
				{
					centers[index++] = this.A1A1.AlleleBasedCenter;
				}
				if ((this.A1A2 != null) && (this.A1A2.IsEmptyClusterWithZeroPoints() == false))
				{
					centers[index++] = this.A1A2.AlleleBasedCenter;
				}
				if ((this.A2A2 != null) && (this.A2A2.IsEmptyClusterWithZeroPoints() == false))
				{
					centers[index++] = this.A2A2.AlleleBasedCenter;
				}
				return centers;
			}
		}
		/// <summary>
		/// Maps A1A1 to Call10, A1A2 to Call11 and A2A2 to Call01, in the same order and with the
		/// same skips as ClusterCenters.
		/// </summary>
		public Clustering.QuadrantCallTypes[]	ClusterCalls
		{
			get
			{
				Clustering.QuadrantCallTypes[]	clusterCalls = new Clustering.QuadrantCallTypes[this.NumberOfClusters];
				int	index = 0;
				if ((this.A1A1 != null) && (this.A1A1.IsEmptyClusterWithZeroPoints() == false))
				{
					clusterCalls[index++] = Clustering.QuadrantCallTypes.Call10;	
				}
				if ((this.A1A2 != null) && (this.A1A2.IsEmptyClusterWithZeroPoints() == false))
				{
					clusterCalls[index++] = Clustering.QuadrantCallTypes.Call11;
				}
				if ((this.A2A2 != null) && (this.A2A2.IsEmptyClusterWithZeroPoints() == false))
				{
					clusterCalls[index++] = Clustering.QuadrantCallTypes.Call01;
				}
				return(clusterCalls);
			}
		}
	}
	/// <summary>
	/// Adds chip-run metadata to an assay's clusters. The constructor does not set acInfo, so it
	/// must be assigned before any of these properties is read.
	/// </summary>
	[System.Serializable()]
	public class AssayClusterInfoWithChipRunInfo : AssayClusterInfo
	{
		public AssayChipRunInfo		acInfo;
		public	string	ChipRunName
		{
			get
			{
				return(this.acInfo.szChipRunName);
			}
		}
		public	string	SNPKey
		{
			get
			{
				return(this.acInfo.szSNPKey);
			}
		}
		public	string	FileLocation
		{
			get
			{
				return(this.acInfo.szFileLoc);
			}
		}
		public	string	SystemID
		{
			get
			{
				return(this.acInfo.szSystemID);
			}
		}
		public	string	ChipTypeID
		{
			get
			{
				return(this.acInfo.szChipTypeID);
			}
		}
		public	string	SystemAndChipTypeID
		{
			get
			{
				// Joins the two identifiers with a colon; for example, system S1 and chip type C2
				// give S1:C2.
				return(this.acInfo.szSystemID + ":" + this.acInfo.szChipTypeID);				
			}
		}
		public	DateTime	AcquireTime
		{
			get
			{
				return(this.acInfo.acqTime);
			}
		}
		public	DateTime	AddToDatabaseTime
		{
			get
			{
				return(this.acInfo.addToDatabaseTime);
			}
		}
		public		AssayClusterInfoWithChipRunInfo() : base()
		{
		}
	}
	/// <summary>
	/// Per-run metadata and dosemeter readings; the OptionalField members may be absent from older
	/// streams and then deserialize to their defaults.
	/// </summary>
	[System.Serializable()]
	public class AssayChipRunInfo
	{
        public string				szBarcode;
        public string				szChipRunName;
        public string				szFileLoc;
        public string				szSystemID;
        public DateTime				acqTime;
		[OptionalField()]
        public string				szChipTypeID;
        [OptionalField()]
        public DateTime				addToDatabaseTime;
        [OptionalField()]
        public string				szSNPKey;

        public double				xDoseMeterReading;
        public double				yDoseMeterReading;
        public double				refDoseMeterReading;

		public	AssayChipRunInfo()
		{
		}
		/// <summary>
		/// Fills in a fixed default chip type string when the stream carried none, so ChipTypeID is
		/// never null after deserialization.
		/// </summary>
		[OnDeserialized()]
		private void SetChipTypeIDToDefault(StreamingContext sc)
		{
			if (this.szChipTypeID == null)
			{
				this.szChipTypeID = "48.48cs (124x)";
			}
		}
	}
	/// <summary>
	/// Holds one classifier slot per chip inlet, plus the database identity and the normalization
	/// last applied to all slots.
	/// </summary>
	[System.Serializable()]
	public class AssayClassifiers
	{
		/// <summary>
		/// Records the parameters of the last UpdateNormalizationOfAllAssays call; the per-assay
		/// update does not touch it.
		/// </summary>
		private NormalizationInfo	CurrentNormInfor = new NormalizationInfo();
		/// <summary>
		/// Slot i holds the classifier for inlet i + 1, or null when that inlet has no usable
		/// assay; positions must be kept because lookups are by index.
		/// </summary>
		private ArrayList			Classifiers = new ArrayList();
		[OptionalField()]
		public	DateTime			CreateTime;
        public bool					UseDatabase = true;
		[OptionalField()]
		public int					AssayDatabaseOptions = 2;
        [OptionalField()]
        public bool					AlignNTCs;
        [OptionalField()]
        public string				DatabaseName = string.Empty;
        [OptionalField()]
        public string				Location = string.Empty;

        public			AssayClassifiers()
		{
		}
		/// <summary>
		/// Linear search that returns the first slot whose name matches exactly, with a
		/// case-sensitive comparison; null slots are skipped, and null is returned when nothing
		/// matches.
		/// </summary>
		public AssayClusterInfo	GetClassifierByAssayName(string szAssayName)
		{
			if (this.Classifiers == null)
			{
				return null;
			}
			for (int i = 0; i < this.Classifiers.Count; i++)
			{
				AssayClusterInfo	aci = this.Classifiers[i] as AssayClusterInfo;
				if ((aci != null) && (aci.assayName == szAssayName))
				{
					return aci;
				}
			}
			return null;
		}
		/// <summary>
		/// Takes a zero-based index with no range check, so an out-of-range index throws from the
		/// ArrayList.
		/// </summary>
		public AssayClusterInfo	GetClassifierByInletIndex(int indexOfAssay)
		{
			if (this.Classifiers == null)
			{
				return null;
			}
			AssayClusterInfo	aci = this.Classifiers[indexOfAssay] as AssayClusterInfo;
			return aci;
		}
		/// <summary>
		/// Normalizes every non-null slot, then copies the parameters into CurrentNormInfor field
		/// by field rather than keeping the caller's object. Nothing changes if any of the three
		/// objects is null.
		/// </summary>
		public void UpdateNormalizationOfAllAssays(NormalizationInfo NormInfor)
		{
			if ((this.CurrentNormInfor == null) || (this.Classifiers == null) || (NormInfor == null))
			{
				return;
			}
			for (int i = 0; i < this.Classifiers.Count; i++)
			{
				AssayClusterInfo	aci = this.Classifiers[i] as AssayClusterInfo;
				if (aci != null)
				{
					aci.Normalize(NormInfor, this.AlignNTCs);
				}
			}
			this.CurrentNormInfor.dosemeterA1 = NormInfor.dosemeterA1;
			this.CurrentNormInfor.dosemeterA2 = NormInfor.dosemeterA2;
			this.CurrentNormInfor.dosemeterRef = NormInfor.dosemeterRef;
			this.CurrentNormInfor.scaleA1 = NormInfor.scaleA1;
			this.CurrentNormInfor.scaleA2 = NormInfor.scaleA2;
			this.CurrentNormInfor.transA1 = NormInfor.transA1;
			this.CurrentNormInfor.transA2 = NormInfor.transA2;
		}
		/// <summary>
		/// Replaces only the stored record; classifiers keep the centers and axes from their last
		/// normalization.
		/// </summary>
		public void ResetNormalization()
		{
			this.CurrentNormInfor = new NormalizationInfo();
		}
		/// <summary>
		/// Normalizes a single zero-indexed slot and leaves CurrentNormInfor as it was.
		/// </summary>
		public void UpdateNormalizationOfOneAssay(NormalizationInfo NormInfor, int indexOfAssay)
		{
			if ((this.Classifiers == null) || (NormInfor == null))
			{
				return;
			}
			AssayClusterInfo	aci = this.Classifiers[indexOfAssay] as AssayClusterInfo;
			if (aci != null)
			{
				aci.Normalize(NormInfor, this.AlignNTCs);
			}
		}
		/// <summary>
		/// True only when UseDatabase is set and at least one slot is non-null.
		/// </summary>
		public bool IsClassifierUsedForAnalysis()
		{
			if ((this.UseDatabase == false) || (this.Classifiers.Count < 1))
			{
				return false;
			}
			for (int i = 0; i < this.Classifiers.Count; i++)
			{
				if (this.Classifiers[i] != null)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Takes a one-based inlet, so inlet 1 reads slot 0; an out-of-range index or any other
		/// exception yields null.
		/// </summary>
		public AssayClusterInfo	GetAssayClusterInfor(int InletIndex)
		{
			AssayClusterInfo	ret = null;
			try
			{
				ret = this.Classifiers[InletIndex - 1] as AssayClusterInfo;
			}
			catch (Exception)
			{
			}
			return(ret);
		}

		/// <summary>
		/// Looks under the current user's Network registry key, where Windows keeps mapped drives,
		/// for a subkey matching the drive letter case-insensitively, and returns its RemotePath
		/// value. An empty string means no mapping was found.
		/// </summary>
		private	static	string	GetUNCPath(string driveLetter)
		{
			string	result	= string.Empty;
			RegistryKey	rk	= Registry.CurrentUser.OpenSubKey("network");
			if (rk == null)
			{
				return(result);
			}
			String[]	names	 = rk.GetSubKeyNames();
			if ((names == null) || (names.Length < 1))
			{
				return(result);
			}
			foreach (string subKeyName in rk.GetSubKeyNames())
			{
				if (subKeyName.ToUpperInvariant() == driveLetter.ToUpperInvariant())
				{
					RegistryKey rkSubKey = rk.OpenSubKey(subKeyName);
					if (rkSubKey == null)
					{
						return(result);
					}
					result = (string)rkSubKey.GetValue("RemotePath", "");
					return(result);
				}
			}
			return(result);
		}

		/// <summary>
		/// Builds a classifier per inlet from the database's final cluster info for the assay
		/// loaded there. It returns null on missing inputs, on mismatched probe types, or when no
		/// inlet gets a populated classifier.
		/// </summary>
		public static AssayClassifiers	CreateAssayClassifiers(ChipRun objChipRun, GenotypingAssayDatabase objDatabase, string szDatabaseFileName)
		{
			string	szDatabaseName	= string.Empty;
			string	szLocation		= string.Empty;
			if (!string.IsNullOrEmpty(szDatabaseFileName))
			{
				szDatabaseName = Path.GetFileName(szDatabaseFileName);
				szLocation = Path.GetDirectoryName(szDatabaseFileName);
				// Matches locations that start with a drive letter and a colon, which are the only
				// ones rewritten into a machine-independent form.
				Regex	regexUNC	= new Regex(@"^[a-zA-Z]:(.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
				if (regexUNC.IsMatch(szLocation))
				{
					string	sProxyUNC		= GetUNCPath(szDatabaseFileName.Substring(0, 1));
					if (sProxyUNC == string.Empty)
					{
						// With no mapping the drive is local, so the location is tagged with the
						// machine and domain names in brackets.
						szLocation = "[" + Environment.MachineName + "@" + Environment.UserDomainName + "]" + szLocation;
					}
					else
					{
						// Replaces the drive prefix with the mapped remote path; for example,
						// location Z:\dbs with Z mapped to R becomes R followed by \dbs.
						szLocation = sProxyUNC + szLocation.Substring(2, szLocation.Length - 2);
					}
				}
			}
			// Decided from the file name alone; the null checks below can still return before it
			// is used.
			bool	useDatabase	= !string.IsNullOrEmpty(szDatabaseName);
			AssayClassifiers	ac	= null;
			if ((objChipRun == null) || (objDatabase == null))
			{
				return null;
			}
			if (objDatabase.GenotypeLabel == null)
			{
				return null;
			}
			// Probe order matters: run probe 0 must match the database's Allele1 probe type and
			// probe 1 its Allele2 probe type.
			if ((objChipRun.probeTypeArray[0].Name != objDatabase.GenotypeLabel.Allele1ProbeType) ||
				(objChipRun.probeTypeArray[1].Name != objDatabase.GenotypeLabel.Allele2ProbeType))
			{
				return null;
			}
			ac				= new AssayClassifiers();
			ac.CreateTime	= DateTime.Now;
			ac.AlignNTCs	= objDatabase.AlignNTCs;
			// One slot is appended per well, populated or null, so slot positions match inlet
			// numbers minus one.
			int	n	= objChipRun.chipDefinition.reagentContainer.iNumberOfWells;
			int	nEffectiveClassifiers	= 0;
			for (int i = 0; i < n; i++)
			{
				ReagentMix rm = objChipRun.GetReagentMixByInlet(i + 1);
				if ((rm != null) && (string.IsNullOrEmpty(rm.Name) == false))
				{
					string szAssayName = rm.Name;
                    bool bFoundAssayClusterInfoInDatabase = false;
					// Only the first database assay with a matching name is considered; if its
					// genotype clusters are all empty the loop breaks without adding, and the slot
					// becomes null below.
					for (int j = 0; j < objDatabase.entireAssayList.Count; j++)
					{
						GenotypingAssay ga = objDatabase.entireAssayList[j] as GenotypingAssay;
						if (ga.szAssayName == szAssayName)
						{
							// Cloned so later normalization of the classifier does not alter the
							// database's cluster info.
							AssayClusterInfo	aci	= ga.FinalClusterInfo.Clone();
                            if (((aci.A1A1 == null) || (aci.A1A1.numPoints <= 0)) &&
                                ((aci.A1A2 == null) || (aci.A1A2.numPoints <= 0)) &&
                                ((aci.A2A2 == null) || (aci.A2A2.numPoints <= 0)))
                            {
                                break;
                            }
							aci.assayName = szAssayName;
							ac.Classifiers.Add(aci);
							bFoundAssayClusterInfoInDatabase = true;
							nEffectiveClassifiers++;
							break;
						}
					}
					if (bFoundAssayClusterInfoInDatabase == false)
					{
						ac.Classifiers.Add(null);
					}
				}
				else
				{
					ac.Classifiers.Add(null);
				}
			}
			// Database name and location are recorded only when at least one slot is populated;
			// otherwise the whole result is discarded.
			if (nEffectiveClassifiers > 0)
			{
				ac.DatabaseName = szDatabaseName;
				ac.Location = szLocation;
			}
			else
			{
				ac = null;
			}
			// When a file name was given, the result is stored in the run's application data even
			// if it is null, which clears any earlier classifiers. ApplicationData that is not a
			// GenoTypeAppData is replaced with a new one.
			if (useDatabase == true)
			{
				GenoTypeAppData appData = objChipRun.ApplicationData as GenoTypeAppData;
				if (appData == null)
				{
					appData = new GenoTypeAppData();
					objChipRun.ApplicationData = appData;
				}
				appData.ChipRunAssayClassifiers = ac;
			}
			return(ac);
		}
	}
}
