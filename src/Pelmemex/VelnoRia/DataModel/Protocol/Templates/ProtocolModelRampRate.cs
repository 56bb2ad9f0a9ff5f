using System;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	/// <summary>
	/// One entry of a protocol's ramp-rate table: the stored rate and its actual slope.
	/// </summary>
	[Serializable]
	public class ProtocolModelRampRate
	{
		public string Name;
		public int Rate;
		public double Slope;
	}
}
