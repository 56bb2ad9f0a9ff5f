using System;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	/// <summary>
	/// Turns a protocol template into the parser's segments and slices, after applying the
	/// system's thermal compensation models.
	/// </summary>
	public static class ProtocolModelTranslator
	{
		/// <summary>
		/// Returns a compensated copy, the model itself when it needs no compensation, or null
		/// when the models cannot be read or a slice names an unknown compensation.
		/// </summary>
		public static ProtocolModelTemplate CompensateModel(ProtocolModelTemplate model)
		{
			if (!model.ModelNeedsCompensation)
			{
				return model;
			}
			ThermalCompensationModels models = new ThermalCompensationModels();
			if (!models.ReadThermalCompensationModelFile())
			{
				return null;
			}
			ProtocolModelTemplate compensated = new ProtocolModelTemplate(model);
			foreach (ProtocolSegmentTemplate segment in compensated.Segments)
			{
				foreach (ProtocolSliceTemplate slice in segment.Slices)
				{
					if (!CompensateSlice(models, slice) || !CompensateSlice(models, slice.TempIncrementEndSlice))
					{
						return null;
					}
				}
			}
			return compensated;
		}

		private static bool CompensateSlice(ThermalCompensationModels models, ProtocolSliceTemplate slice)
		{
			if (slice == null || string.IsNullOrEmpty(slice.CompensationID))
			{
				return true;
			}
			ThermalCompensation compensation = models.GetCompensation(slice.CompensationID);
			if (compensation == null)
			{
				return false;
			}
			slice.Temperature = compensation.CompensateTemperature(slice.Temperature);
			slice.Duration += compensation.nHoldTimeOffset;
			return true;
		}

		/// <summary>
		/// Fills the parser singleton's segments; a temperature ramp slice becomes one step per
		/// temperature increment.
		/// </summary>
		public static void TranslateModelToParser(ProtocolModelTemplate model)
		{
			ProtocolParser parser = ProtocolParser.GetSingleton();
			parser.ProtocolName = model.Name;
			Segment[] segments = new Segment[model.Segments.Count];
			for (int i = 0; i < segments.Length; i++)
			{
				ProtocolSegmentTemplate segTemplate = (ProtocolSegmentTemplate)model.Segments[i];
				List<Slice> slices = new List<Slice>();
				foreach (ProtocolSliceTemplate sliceTemplate in segTemplate.Slices)
				{
					int nSteps = Math.Max(1, Math.Abs(sliceTemplate.GetTemperatureRampStepCount()));
					double dStep = sliceTemplate.TempIncrementEndSlice == null ? 0 :
						Math.Sign(sliceTemplate.TempIncrementEndSlice.Temperature - sliceTemplate.Temperature) * sliceTemplate.TemperatureIncrement;
					for (int s = 0; s < nSteps; s++)
					{
						Slice slice = new Slice();
						slice.Name = sliceTemplate.Name;
						slice.SliceType = sliceTemplate.CaptureImage ? eSliceType.CAPTURE_IMAGE : eSliceType.HOLD_TARGET;
						slice.Holding_Time = sliceTemplate.Duration;
						slice.Wait_For_Reach_Target = sliceTemplate.WaitToReachTemp;
						slice.Target_Temperature = sliceTemplate.Temperature + s * dStep;
						slice.Ramp_Rate = sliceTemplate.RampRate;
						slice.PCRCycleIndex = sliceTemplate.PCRCycleIndex;
						slice.CaptureMode = sliceTemplate.ImageCaptureMode;
						slices.Add(slice);
					}
				}
				segments[i].Name = segTemplate.Name;
				segments[i].iNumOfRepeats = segTemplate.Repeat;
				segments[i].iNumOfSlices = slices.Count;
				segments[i].SliceArray = slices.ToArray();
			}
			parser.Segments = segments;
			parser.NumOfSegments = segments.Length;
		}
	}
}
