/*
 * Pairs a dye name with three recommended exposure times in seconds, as a plain value struct.
 */
namespace Pelmemex.VelnoRia.Systems.AutoExposure
{
	public struct AutoExposureSet 
	{
		public string DyeName;
		public double dRecommendedExposureTime_1_InSec;
		public double dRecommendedExposureTime_2_InSec;
		public double dRecommendedExposureTime_3_InSec;
	}
}
