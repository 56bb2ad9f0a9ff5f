namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	/// <summary>
	/// Tells whether a chip run's images come from a combined amplification and melt protocol, so
	/// that the part to analyse must first be extracted from the run.
	/// </summary>
	public static class ProtocolSegmentExtractor
	{
		public static bool PCRProtocolExtractionRequired(ChipRun chipRun)
		{
			return IsCombinedRun(chipRun);
		}

		public static bool MCAProtocolExtractionRequired(ChipRun chipRun)
		{
			return IsCombinedRun(chipRun);
		}

		private static bool IsCombinedRun(ChipRun chipRun)
		{
			return chipRun != null && chipRun.ModelProtocol != null && chipRun.ModelProtocol.IsValidPCRAndMCAProtocol();
		}
	}
}
