/*
 * Holds a thermal protocol model (named segments, each with an ordered list of slices) and answers
 * questions about it: imaging, melt steps, ramp rates, image-set counts and run-time estimates.
 * Segments and slices are plain ArrayLists, and each query walks them in stored order, casting
 * items back to their template types. Ramp-rate checks and clipping need a
 * ProtocolSystemConfiguration, loaded by each constructor and left null if loading throws. Models
 * are saved and loaded with XmlSerializer; ParseModel reads a separate attribute-based assay
 * format through CXMLParser. Loading runs SyncronizeRampRateText so that ramp-rate type names
 * match the stored numeric rates.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	[Serializable]
	public class ProtocolModelTemplate
	{
		/// <summary>
		/// Marked NonSerialized so binary serialization skips it; XmlSerializer skips it too,
		/// because the public property exposing it has no setter. A null value means loading failed
		/// or has not happened yet.
		/// </summary>
		[NonSerialized]
		private ProtocolSystemConfiguration systemConfiguration;
		/// <summary>
		/// ParseModel turns each member name into an XML attribute name with ToString(), so
		/// renaming a member changes the format it reads. Segment is used as a prefix for numbered
		/// child names.
		/// </summary>
		public enum XMLAtrrib
		{
			ModelName, NumberOfSegments, bConstrainedModel, bNeedCompensation, Segment, Description, ProtocolType
		};
		
		private string			strName;
        /// <summary>
        /// OptionalField lets binary streams that lack this field still deserialize, leaving the
        /// default value, PCR.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private ProtocolTypeEnum protocolType;
		private string			strDescription;
		private bool			bConstrainedModel;

		private bool			bNeedCompensation;
		/// <summary>
		/// Calibration table pairing a ramp-rate value (Rate) with a Slope value, used by
		/// GetRampTimeApproximation.
		/// </summary>
		private ProtocolModelRampRate[]		arRampRates;

        /// <summary>
        /// Public through FilePath, so XmlSerializer writes it into the file; SaveToFile sets it
        /// before serializing and ReadFromFile overwrites it with the path actually read.
        /// </summary>
        private string          strFilePath = "";

        public string FilePath
        {
            get { return strFilePath; }
            set { strFilePath = value; }
        }
		
		public override string ToString()
		{
			return strName;
		}

        /// <summary>
        /// Model-level ramp-rate type name, kept in step with the segments and slices by
        /// SyncronizeRampRateText and compared by IsMixedRampRate.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private string protocolRampRateType = string.Empty;
        /// <summary>
        /// Created here and never replaced, so the read-only Segments property still works for
        /// XmlSerializer, which fills it through Add during deserialization.
        /// </summary>
        private ArrayList arSegments = new ArrayList();
		/// <summary>
		/// XmlSerializer calls this constructor, so each deserialized model also tries to load the
		/// system configuration.
		/// </summary>
		public ProtocolModelTemplate()
		{
			InitializeSystemConfiguration();
		}

		/// <summary>
		/// Deep copy: ramp-rate entries are rebuilt field by field and segments go through the
		/// segment copy constructor, so editing the copy leaves the source unchanged. Description,
		/// FilePath and ProtocolRampRateType are not copied and keep their defaults.
		/// </summary>
		public ProtocolModelTemplate(ProtocolModelTemplate source)
		{
			this.Name = source.Name;
			this.ModelNeedsCompensation = source.ModelNeedsCompensation;
			this.ConstrainedModel = source.ConstrainedModel;
            this.ProtocolType = source.ProtocolType;
			if (source.RampRates != null)
			{
				arRampRates = new ProtocolModelRampRate[source.RampRates.Length];
				for (int i = 0; i < source.RampRates.Length; ++i)
				{
					arRampRates[i] = new ProtocolModelRampRate();
					arRampRates[i].Name = source.arRampRates[i].Name;
					arRampRates[i].Rate = source.arRampRates[i].Rate;
					arRampRates[i].Slope = source.arRampRates[i].Slope;
				}
			}
			else 
			{
				arRampRates = new ProtocolModelRampRate[0];
			}
			// Segments are added one at a time to this instance's own list, so this list starts
			// out empty.
			for (int i = 0; i < source.Segments.Count; ++i)
			{
				ProtocolSegmentTemplate seg = (ProtocolSegmentTemplate)source.Segments[i];
				Segments.Add(new ProtocolSegmentTemplate(seg));
			}
			InitializeSystemConfiguration();
		}

		public ProtocolSystemConfiguration SystemConfiguration { get { return systemConfiguration; } }

		/// <summary>
		/// On failure the field is set back to null instead of holding a half-loaded configuration;
		/// AllRampRatesInRange and ClipRampRatesToRange then throw, and SyncronizeRampRateText does
		/// nothing.
		/// </summary>
		private void InitializeSystemConfiguration()
		{
			if (systemConfiguration != null)
			{
				systemConfiguration = null;
			}
			systemConfiguration = new ProtocolSystemConfiguration();
			try
			{
				systemConfiguration.LoadSystemConfiguration();
			}
			catch
			{
				systemConfiguration = null;
			}
		}

		/// <summary>
		/// Tries the configuration load again only if it is missing, for example after it failed
		/// inside a constructor.
		/// </summary>
		public void LoadSystemConfigIfNeeded()
		{
			if (systemConfiguration == null)
			{
				InitializeSystemConfiguration();
			}
		}

		/// <summary>
		/// Returns false at the first slice whose RampRate the configuration rejects. With no
		/// segments or slices it returns true.
		/// </summary>
		public bool AllRampRatesInRange()
		{
			if (systemConfiguration == null)
			{
				throw new Exception("System configuration information not available.");
			}
			foreach(ProtocolSegmentTemplate segment in Segments)
			{
				foreach (ProtocolSliceTemplate slice in segment.Slices)
				{
					if (!systemConfiguration.IsRampRateInRange(slice.RampRate))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Each slice whose rate the configuration clips gets the stored rate and its definition
		/// name; slices where GetClippedRampRate returns null are left alone. The final sync then
		/// carries the new names up to the segments and the model.
		/// </summary>
		public void ClipRampRatesToRange()
		{
			if (systemConfiguration == null)
			{
				throw new Exception("System configuration information not available.");
			}
			foreach(ProtocolSegmentTemplate segment in Segments)
			{
				foreach (ProtocolSliceTemplate slice in segment.Slices)
				{
					ProtocolSystemConfiguration.RampRateDefinition rrd = systemConfiguration.GetClippedRampRate(slice.RampRate);
					if (rrd != null)
					{
						slice.RampRate = rrd.StoredRampRate;
						slice.ProtocolRampRateType = rrd.Name;
					}
				}
			}
			SyncronizeRampRateText();
		}

		/// <summary>
		/// Names flow upward: each slice takes the name matching its rate, the segment takes the
		/// last non-empty slice name, and the model takes the last non-empty segment name. If no
		/// slice has a name, the segment keeps whatever value it had before.
		/// </summary>
		public void SyncronizeRampRateText()
		{
			if (systemConfiguration == null)
			{
				return;
			}
			foreach(ProtocolSegmentTemplate segment in Segments)
			{
				foreach (ProtocolSliceTemplate slice in segment.Slices)
				{
					ProtocolSystemConfiguration.RampRateDefinition rrd = systemConfiguration.GetRampRate(slice.RampRate);
					if (rrd != null)
					{
						slice.ProtocolRampRateType = rrd.Name;
					}
					if (!string.IsNullOrEmpty(slice.ProtocolRampRateType))
					{
						segment.ProtocolRampRateType = slice.ProtocolRampRateType;
					}
				}
				if (!string.IsNullOrEmpty(segment.ProtocolRampRateType))
				{
					this.ProtocolRampRateType = segment.ProtocolRampRateType;
				}
			}
		}

		/// <summary>
		/// True if any slice in any segment uses SMART_TIME capture; GetExpertTimeModel uses this
		/// to decide whether to convert.
		/// </summary>
		public bool IsSmartTimeModel()
		{
			if (arSegments == null)
			{
				return false;
			}
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
					if (pt.ImageCaptureMode == eCaptureMode.SMART_TIME)
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool IsForRealTimeQPCR()
		{
			if (arSegments == null)
			{
				return false;
			}
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				// Only a segment flagged as a PCR cycle with more than one repeat counts, and it
				// needs an imaging slice (SMART_TIME or EXPERT_TIME) that captures at the end of
				// the slice.
				if (ps.PCRCycle && ps.Repeat > 1)
				{
					for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
					{
						ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
						if (pt.ImageCaptureMode == eCaptureMode.SMART_TIME || pt.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
						{
							if (pt.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

        public bool ContainImageCapture()
        {
            if (arSegments == null)
            {
                return false;
            }
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
                for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
                {
                    ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices];
                    if (pt.ImageCaptureMode == eCaptureMode.SMART_TIME || pt.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// Counts captures as they would occur: once for an EndOfSegment slice, otherwise once per
		/// repeat. For example, one EndOfSlice capture in a 40-repeat segment gives 40 and returns
		/// true, while a single EndOfSegment capture gives 1 and returns false.
		/// </summary>
		public bool ContainsMultipleImageCaptures()
		{
			if (arSegments == null)
			{
				return false;
			}
			int total = 0;
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices];
					if (pt.CaptureImage)
					{
						if (pt.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
						{
							total++;
						}
						else
						{
							total += ps.Repeat;
						}
					}
					// Any melt slice (one with an end slice for a temperature increment) returns
					// true at once, whatever the count so far.
					if (pt.TempIncrementEndSlice != null)
					{
						return true;
					}
					if (total > 1)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Plain string comparison against the model-level name, so a null on one side and an empty
		/// string on the other also count as mixed. Does not need the system configuration.
		/// </summary>
		public bool IsMixedRampRate()
		{
			foreach(ProtocolSegmentTemplate segment in Segments)
			{
				if (segment.ProtocolRampRateType != this.ProtocolRampRateType)
				{
					return true;
				}
				foreach (ProtocolSliceTemplate slice in segment.Slices)
				{
					if (slice.ProtocolRampRateType != this.ProtocolRampRateType)
					{
						return true;
					}
				}
			}

			return false;
		}

		public bool IsMeltingProtocol()
		{
			if (arSegments == null)
			{
				return false;
			}
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices];
					if (pt.TempIncrementEndSlice != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Valid means exactly one PCR-imaging segment (same test as IsForRealTimeQPCR) and exactly
		/// one segment holding a melt slice, with the melt segment coming later.
		/// </summary>
		public bool IsValidPCRAndMCAProtocol()
		{
			if (arSegments == null)
			{
				return false;
			}
			int pcrcount = 0;
			int lastpcrIndex = -1;
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				bool bPCR = false;
				if (ps.PCRCycle && ps.Repeat > 1)
				{
					for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
					{
						ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
						if (pt.ImageCaptureMode == eCaptureMode.SMART_TIME || pt.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
						{
							if (pt.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice)
							{
								bPCR = true;
							}
						}
					}
				}
				if (bPCR)
				{
					pcrcount++;
					lastpcrIndex = i;
				}
			}
			if (pcrcount != 1)
			{
				return false;
			}

			int meltcount = 0;
			int lastmeltIndex = -1;
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				bool bMelt = false;
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices];
					if (pt.TempIncrementEndSlice != null)
					{
						bMelt = true;
					}
				}
				if (bMelt)
				{
					meltcount++;
					lastmeltIndex = i;
				}
			}
			if (meltcount != 1)
			{
				return false;
			}
			// If a single segment is both the PCR and the melt segment, the two indexes are equal
			// and the result is false.
			return lastmeltIndex > lastpcrIndex;
		}

		/// <summary>
		/// Sums the image sets the run would produce. A melt slice adds its ramp step count; other
		/// capturing slices add 1 for EndOfSegment or Repeat otherwise. For example, a 40-repeat
		/// EndOfSlice capture plus a melt slice with 61 steps gives 101.
		/// </summary>
		public int GetNumberOfImageSets()
		{
			if (arSegments == null)
			{
				return 0;
			}
			int total = 0;
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
					// A melt slice is counted only by its step count, even if its CaptureImage
					// flag is also set.
					if (pt.TempIncrementEndSlice != null)
					{
						total += pt.GetTemperatureRampStepCount();
					}
					else if (pt.CaptureImage)
					{
						if (pt.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
						{
							total++;
						}
						else
						{
							total += ps.Repeat;
						}
					}
				}
			}
			return total;
		}

		/// <summary>
		/// The three outputs are set to zero first, so callers get zeros when the method returns
		/// false. Only the first melt slice found is reported: start temperature as dMin, its
		/// increment as dInc, and its end slice temperature as dMax.
		/// </summary>
		public bool GetMeltingTemperatureRange(ref double dMax, ref double dMin, ref double dInc)
		{
			dMin = 0;
			dInc = 0;
			dMax = 0;
			if (arSegments == null)
			{
				return false;
			}
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
					if (pt.TempIncrementEndSlice != null)
					{
						dMin = pt.Temperature;
						dInc = pt.TemperatureIncrement;
						dMax = pt.TempIncrementEndSlice.Temperature;
						return true;
					}
				}
			}
			return false;  // no melting protocol
		}

		/// <summary>
		/// True if an imaging slice sits in a segment whose PCRCycle flag is off;
		/// UpdateNonConstrainProtocolPCRCycle sets that flag from the same capture test.
		/// </summary>
		public bool ContainImageCaptureInNonPCRSegment()
		{
			if (arSegments == null)
			{
				return false;
			}
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices];
					if (pt.ImageCaptureMode == eCaptureMode.SMART_TIME || pt.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
					{
						if (!ps.PCRCycle)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public bool ContainMultipleImageCaptureInOneSegment()
		{
			// when there are multiple image captures in one segment and combined image set option is turn off for one slice in the segment, it needs to check this case.
			if (arSegments == null)
			{
				return false;
			}
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				int count = 0;
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
					if (pt.ImageCaptureMode == eCaptureMode.SMART_TIME || pt.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
					{
						count++;
					}
				}
				// One imaging slice per segment is allowed; the second found in the same segment
				// returns true.
				if (count > 1)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only the first segment is checked, and only when its name matches "THERMAL MIX" without
		/// regard to case.
		/// </summary>
		public bool ContainImageCaptureInThermalMix()
		{
			if (arSegments == null)
			{
				return false;
			}
			if (arSegments.Count > 0)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[0];
				if (ps.Name.ToUpper() == "THERMAL MIX")
				{
					for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
					{
						ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
						if (pt.ImageCaptureMode == eCaptureMode.SMART_TIME || pt.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Overwrites every segment's PCRCycle flag, true only if the segment holds a SMART_TIME or
		/// EXPERT_TIME slice. It does not check ConstrainedModel, and SaveToFile calls it before
		/// each save.
		/// </summary>
		public void UpdateNonConstrainProtocolPCRCycle()
		{
			if (arSegments == null)
			{
				return;
			}
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				bool bEnablePCR = false;
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
					if (pt.ImageCaptureMode == eCaptureMode.SMART_TIME || pt.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
					{
						bEnablePCR = true;
					}
				}
				ps.PCRCycle = bEnablePCR;
			}
		}
		/// <summary>
		/// With no SMART_TIME slice this returns the same instance, not a copy, so callers should
		/// not assume they can change the result freely.
		/// </summary>
		public ProtocolModelTemplate GetExpertTimeModel(double captureTime)
		{
			if (!IsSmartTimeModel())
			{
				return this;
			}
			ProtocolModelTemplate newModelTemplate = new ProtocolModelTemplate(this);
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)newModelTemplate.Segments[i];
				for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
				{
					ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
					if (pt.ImageCaptureMode == eCaptureMode.SMART_TIME)
					{
						// Removes the capture time from the duration, rounding to the nearest
						// whole second. For example, 30 - 12.3 + 0.5 = 18.2, which truncates to
						// 18; a capture time longer than the duration drops below 1 and is raised
						// to 1.
						pt.Duration = (int)(pt.Duration  - captureTime + 0.5);
						if (pt.Duration < 1)
						{
							pt.Duration = 1;
						}
						pt.ImageCaptureMode = eCaptureMode.EXPERT_TIME;
					}
				}
			}
			return newModelTemplate;
		}

		/// <summary>
		/// Walks every repeat of every slice: it adds the duration, 10 extra seconds for
		/// EXPERT_TIME capture, and the transition from the previous slice at 2.5 degrees/s up or
		/// 1.5 degrees/s down. For example, 60 to 95 adds 14 s and 95 to 60 adds about 23.3 s.
		/// </summary>
		public double GetEstimatedProtocolTime()
		{
			double totalSec = 0;
			ProtocolSliceTemplate prevSlice = null;
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				for (int r = 0; r < ps.Repeat; r++)
				{
					for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
					{
						ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
						totalSec += pt.Duration;
						if (pt.ImageCaptureMode  == eCaptureMode.EXPERT_TIME)
						{
							totalSec += 10;
						}
						// prevSlice carries across repeats and segments, so the jump from a
						// repeat's last slice back to its first slice is counted as well.
						if (prevSlice != null)
						{
							double dt = pt.Temperature - prevSlice.Temperature;
							if (dt > 0)
							{
								totalSec += dt / 2.5; // approximate ramping + heating of tcs time up the heat sink temperature, 2.5 is the highest ramp rate
							}
							else
							{
								totalSec += -dt / 1.5; // approximate ramping + cooling time, 1.5 average cooling rate
							}
						}
						prevSlice = pt;
					}
				}
			}
			return totalSec;
		}

		/// <summary>
		/// prevSlice is set only once counting has started, so the first counted slice gets no ramp
		/// time from the step before the start position.
		/// </summary>
		public double GetEstimatedProtocolTime(int startSegmentIndex, int startRepeatIndex, int startSliceIndex)
		{
			double totalSec = 0;
			ProtocolSliceTemplate prevSlice = null;
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				for (int r = 0; r < ps.Repeat; r++)
				{
					for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
					{
						// A step counts only when it comes at or after the start position, taken in
						// segment, repeat, step order. With (0,0,0), the result is the same as the full
						// estimate.
						if (i > startSegmentIndex || (i == startSegmentIndex && (r > startRepeatIndex || (r == startRepeatIndex && iSlices >= startSliceIndex))))
						{
							ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices];
							totalSec += pt.Duration;
							if (pt.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
							{
								totalSec += 10;
							}
							if (prevSlice != null)
							{
								double dt = pt.Temperature - prevSlice.Temperature;
								if (dt > 0)
								{
									totalSec += dt / 2.5; // approximate ramping + heating of tcs time up the heat sink temperature, 2.5 is the highest ramp rate
								}
								else
								{
									totalSec += -dt / 1.5; // approximate ramping + cooling time, 1.5 average cooling rate
								}
							}
							prevSlice = pt;
						}
					}
				}
			}
			return totalSec;
		}

		/// <summary>
		/// Segments before the first PCRCycle segment are skipped. That segment is charged as its
		/// remaining cycles times timeOneCycle; for example, with Repeat 40, index 10 and a 90 s
		/// cycle it adds 2700 s. Every later segment is then estimated slice by slice.
		/// </summary>
		public double GetEstimatedProtocolRemainingTime(int startingPCRIndex, TimeSpan timeOneCycle)
		{
			double totalSec = 0;
			ProtocolSliceTemplate prevSlice = null;
			bool bMelting = false;
			for (int i = 0; i < arSegments.Count; i++)
			{
				ProtocolSegmentTemplate ps = (ProtocolSegmentTemplate)arSegments[i];
				if (bMelting)
				{
					for (int r = 0; r < ps.Repeat; r++)
					{
						for (int iSlices = 0; iSlices < ps.Slices.Count; iSlices++)
						{
							ProtocolSliceTemplate pt = (ProtocolSliceTemplate)ps.Slices[iSlices] ;
							totalSec += pt.Duration;
							if (pt.ImageCaptureMode  == eCaptureMode.EXPERT_TIME)
							{
								totalSec += 10;
							}
							if (prevSlice != null)
							{
								double dt = pt.Temperature - prevSlice.Temperature;
								if (dt > 0)
								{
									totalSec += dt / 2.5; // approximate ramping + heating of tcs time up the heat sink temperature, 2.5 is the highest ramp rate
								}
								else
								{
									totalSec += -dt / 1.5; // approximate ramping + cooling time, 1.5 average cooling rate
								}
							}
							prevSlice = pt;
						}
					}
				}
				else if (ps.PCRCycle)
				{
					// Using the PCR segment's last slice as the previous slice makes the first
					// slice after it pay ramp time from that temperature.
					totalSec += (ps.Repeat - startingPCRIndex) * timeOneCycle.TotalSeconds;
					bMelting = true;
					prevSlice = (ProtocolSliceTemplate)ps.Slices[ps.Slices.Count-1];
				}
			}
			return totalSec;
		}

		/// <summary>
		/// Returns the lowest temperature among capturing slices, starting from 100, so only
		/// captures below 100 are found. For example, captures at 60 and 72 give 60; if none is
		/// found, 20 is returned.
		/// </summary>
		public double GetMinCaptureImageTemperature()
		{
			if (this.arSegments == null)
			{
				return 20.0;
			}
			double minTemp = 100;
			bool bFound = false;
			for (int i = 0; i < this.arSegments.Count; i++)
			{
				ProtocolSegmentTemplate seg = (ProtocolSegmentTemplate)this.arSegments[i];
				if (seg != null)
				{
					for (int j = 0; j < seg.Slices.Count; j++)
					{
						ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
						if (slice != null && slice.CaptureImage && slice.Temperature < minTemp)
						{
							minTemp = slice.Temperature;
							bFound = true;
						}
					}
				}
			}
			if (!bFound)
			{
				minTemp = 20;
			}
			return minTemp;
		}

        public string Name
		{
			get { return strName; }
			set { strName = value; }
		}

        public ProtocolTypeEnum ProtocolType
        {
            get { return protocolType; }
            set { protocolType = value; }
        }

        public string ProtocolRampRateType
        {
            get { return protocolRampRateType; }
            set { protocolRampRateType = value; }
        }


		public string Description
		{
			get { return strDescription; }
			set { strDescription = value; }
		}

		public bool ConstrainedModel
		{
			get { return bConstrainedModel; }
			set { bConstrainedModel = value; }
		}

		public bool ModelNeedsCompensation
		{
			get { return bNeedCompensation; }
			set { bNeedCompensation = value; }
		}

		/// <summary>
		/// XmlArrayItem tells XmlSerializer the element type of the untyped ArrayList, so items are
		/// written and read as ProtocolSegmentTemplate.
		/// </summary>
		[XmlArrayItem(typeof(ProtocolSegmentTemplate))]
		public ArrayList Segments
		{
			get { return arSegments; }
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(ProtocolModelRampRate))]
		public ProtocolModelRampRate[] RampRates
		{
			get { return arRampRates; }
			set { arRampRates = value; }
		}

		public enum ProtocolTypeEnum
        {
            PCR = 0,
            MeltingCurve = 1
        }

		/// <summary>
		/// rampRate is changed only when the approximation succeeds; for a null slice or an empty
		/// table the caller's value is left as it was.
		/// </summary>
		public bool CalculateRampRate(ProtocolSliceTemplate slice, ref float rampRate)
		{
			if (slice == null)
			{
				return false;
			}
			double drampRate = 0;
			if(GetRampTimeApproximation(slice.RampRate, ref drampRate))
			{
				rampRate = (float)drampRate;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fails when the table is null or empty. Otherwise the table's Rate values and Slope
		/// values are copied into parallel arrays in table order and passed, with the requested
		/// integer rate as the x value, to Utilities.GetApproximationAtX.
		/// </summary>
		public bool GetRampTimeApproximation(int RampRate, ref double time)
		{
			if (arRampRates == null)
			{
				return false;
			}
			if (arRampRates.Length <1)
			{
				return false;
			}
			double[] dRate = new double[arRampRates.Length];
			double[] dSlope = new double[arRampRates.Length];
			for (int iRamp = 0; iRamp < arRampRates.Length; ++iRamp)
			{
				dRate[iRamp] = arRampRates[iRamp].Rate;
				dSlope[iRamp] = arRampRates[iRamp].Slope;
			}
			return Utilities.GetApproximationAtX(dRate, dSlope, arRampRates.Length,  
				eApproximationMethod.Linear, eApproximationMethod.NearestNeighbor, RampRate, ref time);
		}

		public enum AddSegmentType {Before, After, First};

		/// <summary>
		/// Rebuilds each entry instead of sharing the caller's objects, so later edits to
		/// arCopyRates do not reach this model. A null array throws.
		/// </summary>
		public void CopyRampRates(ProtocolModelRampRate[] arCopyRates)
		{
			arRampRates = new ProtocolModelRampRate[arCopyRates.Length];
			for (int i = 0; i < arCopyRates.Length; ++i)
			{
				arRampRates[i] = new ProtocolModelRampRate();
				arRampRates[i].Name = arCopyRates[i].Name;
				arRampRates[i].Rate = arCopyRates[i].Rate;
				arRampRates[i].Slope = arCopyRates[i].Slope;
			}
		}
		
		/// <summary>
		/// Removes only the first list entry that compares equal with ==, and returns false if none
		/// does.
		/// </summary>
		public bool DeleteSegment(ProtocolSegmentTemplate segment)
		{
			for (int i = 0; i < arSegments.Count; ++i)
			{
				ProtocolSegmentTemplate seg = (ProtocolSegmentTemplate)arSegments[i];
				if (seg == segment)
				{
					arSegments.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public bool SaveToFile(string strXMLFile)
		{
			try
			{
				// Recomputing the PCRCycle flags first means the saved file reflects the current
				// capture modes.
				this.UpdateNonConstrainProtocolPCRCycle();
                strFilePath = strXMLFile;
				System.IO.TextWriter writer = new StreamWriter(strXMLFile);
				XmlSerializer serializer = new XmlSerializer(typeof(ProtocolModelTemplate));
				serializer.Serialize(writer, this);
				writer.Close();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "File Save", MessageBoxButtons.OK, MessageBoxIcon.Error); 
			}
			return true;
		}

		/// <summary>
		/// Any error while opening or deserializing returns null without a message, unlike
		/// SaveToFile.
		/// </summary>
		static public ProtocolModelTemplate ReadFromFile(string strXMLFile)
		{
			ProtocolModelTemplate mt = null;
			try
			{
				FileStream myFileStream = new FileStream(strXMLFile, FileMode.Open, FileAccess.Read);
				XmlSerializer mySerializer = new XmlSerializer(typeof(ProtocolModelTemplate));
				mt = (ProtocolModelTemplate) mySerializer.Deserialize(myFileStream);
				// The deserialized model already tried to load its configuration in the
				// parameterless constructor; if that failed, this sync does nothing.
				mt.SyncronizeRampRateText();
				mt.FilePath = strXMLFile;
				myFileStream.Close();
			}
			catch
			{
				mt = null;
			}
			return mt;
		}

		/// <summary>
		/// A null anchor appends seg at the end whatever add says, First included. With an anchor,
		/// Before inserts at its index and any other value inserts right after it; if the anchor is
		/// not in the list, seg is not added and false is returned.
		/// </summary>
		public bool AddSegment(ProtocolSegmentTemplate anchorSeg, AddSegmentType add, ProtocolSegmentTemplate seg)
		{
			bool bRet = false;
			if (anchorSeg == null)
			{
				arSegments.Add(seg);
				bRet = true;
			}
			else
			{
				// check the anchoring segment in the list.
				for (int i = 0; i < arSegments.Count; ++i)
				{
					ProtocolSegmentTemplate thisSeg = (ProtocolSegmentTemplate)arSegments[i];
					if (thisSeg == anchorSeg)
					{
						if (add == AddSegmentType.Before)
						{
							arSegments.Insert(i, seg);
						}
						else
						{
							arSegments.Insert(i+1, seg);
						}
						bRet = true;
						break;
					}
				}
			}
			return bRet;
		}

		/// <summary>
		/// Builds a one-slice segment whose slice name is the segment name plus "1", for example
		/// "Hold" gives "Hold1", then places it like the overload above.
		/// </summary>
		public bool AddSegment(ProtocolSegmentTemplate anchorSeg, AddSegmentType add, string strName)
		{
			ProtocolSegmentTemplate seg = new ProtocolSegmentTemplate();
			seg.Name = strName;
			ProtocolSliceTemplate slice = new ProtocolSliceTemplate();
			slice.Name = strName + "1";
			seg.Slices.Add(slice);

			return AddSegment(anchorSeg, add, seg);
		}
		
		/// <summary>
		/// Asks each segment in order to remove the slice and stops at the first that reports
		/// success.
		/// </summary>
		public bool DeleteSlice(ProtocolSliceTemplate slice)
		{
			// look for the slice in the segments
			for (int i = 0; i < arSegments.Count; ++i)
			{
				ProtocolSegmentTemplate seg = (ProtocolSegmentTemplate)arSegments[i];
				if (seg.DeleteSlice(slice))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// This function only can be used to parse the format of the model stored in the assay.
		/// NOT the template model format.
		/// </summary>
		public bool ParseModel(CXMLParser XmlParser, string name)
		{
			bool bRet = true;
			if (XmlParser.StepIntoChild(name) == false)
			{
				return false;
			}
			else
			{
				// A missing ModelName, constraint flag or compensation flag makes the result
				// false, but parsing goes on so that the other fields and the segments are still
				// read.
				if (XmlParser.GetAttributeValue(XMLAtrrib.ModelName.ToString(), ref strName) == false)
				{
					bRet = false;
				}
				if (XmlParser.GetAttributeValue(XMLAtrrib.bConstrainedModel.ToString(), ref bConstrainedModel) == false)
				{
					bRet = false;
				}
				if (XmlParser.GetAttributeValue(XMLAtrrib.bNeedCompensation.ToString(), ref bNeedCompensation) == false)
				{
					bRet = false;
				}
				int iSegments = 0;
				// Its result is not checked; if the count stays 0, no segments are read.
				XmlParser.GetAttributeValue(XMLAtrrib.NumberOfSegments.ToString(), ref iSegments);
				XmlParser.GetAttributeValue(XMLAtrrib.Description.ToString(), ref strDescription);
                string strProtocolType = "";
                XmlParser.GetAttributeValue(XMLAtrrib.ProtocolType.ToString(), ref strProtocolType);
                // The type is matched without regard to case; an empty or unknown value throws and
                // falls back to PCR.
                try
                {
                    protocolType = (ProtocolTypeEnum)Enum.Parse(typeof(ProtocolTypeEnum), strProtocolType, true);
                }
                catch
                {
                    protocolType = ProtocolTypeEnum.PCR;
                }
				// Children are looked up as Segment1, Segment2 and so on; a segment that fails to
				// parse is skipped, so the list can end up shorter than NumberOfSegments. New
				// segments are added after any segments the model already holds.
				for (int i = 0; i < iSegments; ++i)
				{
					string strSegName = XMLAtrrib.Segment.ToString() + (i+1).ToString();
					ProtocolSegmentTemplate seg = new ProtocolSegmentTemplate();
					if (seg.ParseSegment(XmlParser, strSegName))
					{
						arSegments.Add(seg);
					}
				}
				XmlParser.StepOut();
			}
			return bRet;
		}
	}

}
