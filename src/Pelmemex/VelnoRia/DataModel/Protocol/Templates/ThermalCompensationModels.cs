/*
 * Loads thermal compensation schemes from an XML file and defines the serializable slice and
 * segment templates that make up protocol definitions. ThermalCompensationModels parses the file
 * with CXMLParser. It moves the parser's current root to the SystemCompensationForPCRProtocol
 * element and hands each numbered CompensationScheme child to ThermalCompensationScheme.
 * GetCompensation then searches every loaded scheme for a model ID. Segment and slice templates
 * parse themselves from a shared parser cursor: each steps into its named child, reads attributes,
 * and steps out before returning, so the caller's position is back where it was for the next
 * sibling. A segment owns an ordered list of slices, and a slice may own a nested end slice that
 * describes a temperature ramp.
 */
using System;
using System.Collections;
using System.Xml;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	public class ThermalCompensationModels
	{
		// XML elements and attributes
		public enum XMLElements
		{
			/// <summary>
			/// Members are turned into XML element names with ToString(), so renaming a member
			/// changes which element is looked up in the file.
			/// </summary>
			ThermoCompensationModels_XML = 0,
			SystemCompensationForPCRProtocol,
			CompensationScheme,
		}
		/// <summary>
		/// Also used through ToString() as the literal attribute name, so the member name must
		/// match the file exactly.
		/// </summary>
		public enum XMLAtrrib
		{
			NumberOfCompensationSchemes = 0
		}

		/// <summary>
		/// Items are cast to ThermalCompensationScheme when read, so only that type may be added.
		/// Each successful read appends to this list without clearing it first.
		/// </summary>
		public ArrayList arCompensationSchemes = new ArrayList();

        // XML header information
        private PelmemexXmlHeaderInfo m_XmlHeaderInfo;
        /// <summary>
        /// Stays null until a file containing an Info child has been read.
        /// </summary>
        public PelmemexXmlHeaderInfo ProtocolHeaderInfo
        {
            get { return m_XmlHeaderInfo; }
        }


		/// <summary>
		/// Linear search through every scheme and every model in list order. It returns the first
		/// model whose ID matches under String.Compare's case-sensitive, culture-aware comparison.
		/// A duplicate ID resolves to the earliest scheme.
		/// </summary>
		public ThermalCompensation GetCompensation( String strScheme )
		{
			for (int i = 0; i < arCompensationSchemes.Count; i++)
			{
				ThermalCompensationScheme Scheme = (ThermalCompensationScheme)arCompensationSchemes[i];
				for (int j = 0; j < Scheme.arThermalCompensations.Count; j++)
				{	
					ThermalCompensation Model = (ThermalCompensation)Scheme.arThermalCompensations[j];
					if( String.Compare( Model.strCompensationID, strScheme ) == 0 )
					{
						return Model;
					}
				}
			}
			// No scheme holds a matching ID, so callers must handle null.
			return null;
		}
		/// <summary>
		/// Parsing the fields in the Thermal Model XML file
		/// </summary>
		/// <returns></returns>
		public bool ReadThermalCompensationModelFile()
		{
			string strModelFile = XML_FILE_PATH.strThermoCompensationModels;
			CXMLParser XmlParser = new CXMLParser();
			try 
			{
                // Parsing of the the System Compensation XML file for PCR Protocol
				if( !XmlParser.ParseXMLFile( strModelFile, XMLElements.ThermoCompensationModels_XML.ToString() ) ) 
				{
					// Only this path logs. A parse that throws is caught below and returns false
					// without a log entry.
					ErrorHandlingManager.ErrorLog( eAcqERROR.Err_XML_WrongFormat, "Failed to process " + strModelFile + " with Root =" + XMLElements.ThermoCompensationModels_XML.ToString() ) ;
					return false;
				}
			}
			catch (Exception) 
			{
				return false;
			}

            // read any header information
            if (XmlParser.HasChildNode("Info"))
            {
                // The header is optional; without an Info child, m_XmlHeaderInfo keeps whatever
                // value it had before.
                m_XmlHeaderInfo = XmlParser.ReadHeaderInfo();
            }

			CXMLElement rootNode = XmlParser.FindChildNode( XMLElements.SystemCompensationForPCRProtocol.ToString() );
			if( rootNode == null)
			{
				return false;
			}
			// Later attribute reads and StepIntoChild calls are relative to this element, and
			// ThermalCompensationScheme.ParseCompensationModel relies on that.
			XmlParser.CurrentRootNode = rootNode;

			int nSchemeCount = 0;
			// If the attribute is absent the count stays 0, no schemes load, and the method still
			// returns true.
			XmlParser.GetAttributeValue( XMLAtrrib.NumberOfCompensationSchemes.ToString(), ref nSchemeCount );
			// Scheme element names are 1-based: a count of 3 produces CompensationScheme1,
			// CompensationScheme2 and CompensationScheme3.
			for (int i = 1; i <= nSchemeCount; i++ )
			{
				String strName = XMLElements.CompensationScheme.ToString() + i;
				ThermalCompensationScheme newScheme = new ThermalCompensationScheme();
				// A scheme that fails to parse is skipped and later ones still load, so a list
				// index need not equal the scheme number minus one.
				if( newScheme.ParseCompensationModel( XmlParser, strName ) )
				{
					arCompensationSchemes.Add( newScheme );
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Binary-serializable. Fields marked OptionalField let older streams that lack them
	/// deserialize, but such fields then hold default values rather than their initializers.
	/// </summary>
	[Serializable]
	public class ProtocolSliceTemplate
	{
		/// <summary>
		/// These names are used as attribute names, and TemperatureIncrement and EndTemperature are
		/// also used as child element names.
		/// </summary>
		public enum XMLAtrrib
		{
			Name,
			CompensationID,
			bWaitToReachTargetTemperature,
			dTemperature,
			dUpperTemperature,
			dLowerTemperature,
			nDuration,
			nUpperDuration,
			nLowerDuration,
			nRampRate,
			ImageCaptureMode,
			bCaptureImage,
			CaptureImageType,
			TemperatureIncrement,
			dTemperatureIncrement,
			dUpperTemperatureIncrement,
			dLowerTemperatureIncrement,
			EndTemperature
		}

		private string strName;
		private string strCompensationID;
		/// <summary>
		/// Excluded from both binary and XML serialization, so it is null after either kind of
		/// deserialization.
		/// </summary>
		[NonSerialized, System.Xml.Serialization.XmlIgnore]
		public ProtocolLocation ProtocolLocation;

		public override string ToString()
		{
			return strName;
		}
		/// <summary>
		/// These defaults apply to a slice built with the parameterless constructor.
		/// </summary>
		private double dTemperature = 50;
		private double dUpperTemp = 100;
		private double dLowerTemp = 20;		
		private int nDuration = 50;
		private int nUpperDuration = 1000;
		private int nLowerDuration = 1;		
		private int nRampRate = 10;
		/// <summary>
		/// Defaults to -1. Neither the copy constructor nor ParseSlice sets it; only the property
		/// does.
		/// </summary>
		private int nPCRCycleIndex = -1;
		private eCaptureMode eImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
		[System.Runtime.Serialization.OptionalField]
		private double dTemperatureIncrement = 1;
		[System.Runtime.Serialization.OptionalField]
		private double dUpperTemperatureIncrement = 5;
		[System.Runtime.Serialization.OptionalField]
		private double dLowerTemperatureIncrement = 0.5;

		private bool bWaitToReachTemp = false;

		private bool bCaptureImage = false;
		public enum CaptureImageInterval
		{
			EndOfSlice,
			EndOfSegment,
		}
		private CaptureImageInterval typeCaptureImage = CaptureImageInterval.EndOfSlice;

		[System.Runtime.Serialization.OptionalField]
		private ProtocolSliceTemplate tempIncrementEndSlice = null;
		public ProtocolSliceTemplate()
		{
		}
		//Copy Constructor
		public ProtocolSliceTemplate( ProtocolSliceTemplate slice )
		{
			// Copies through the properties. PCRCycleIndex, ProtocolLocation and
			// ProtocolRampRateType are not copied and keep their defaults in the new slice.
			this.Name = slice.Name;
			this.CompensationID = slice.CompensationID;
			this.Temperature = slice.Temperature;
			this.WaitToReachTemp = slice.WaitToReachTemp;
			this.UpperTemp = slice.UpperTemp;
			this.LowerTemp = slice.LowerTemp;
			this.Duration = slice.Duration;
			this.UpperDuration = slice.UpperDuration;
			this.LowerDuration = slice.LowerDuration;
			this.RampRate = slice.RampRate;
			this.CaptureImage = slice.CaptureImage;
			this.ImageCaptureMode = slice.ImageCaptureMode;
			this.CaptureImageType = slice.CaptureImageType;
			this.TemperatureIncrement = slice.TemperatureIncrement;
			this.UpperTemperatureIncrement = slice.UpperTemperatureIncrement;
			this.LowerTemperatureIncrement = slice.LowerTemperatureIncrement;
			if( slice.TempIncrementEndSlice != null )
			{
				// The end slice is copied recursively, so editing the copy's end slice leaves the
				// source untouched.
				this.TempIncrementEndSlice = new ProtocolSliceTemplate( slice.TempIncrementEndSlice );
			}
		}
		public String Name
		{
			get{ 
				return strName; 
			}
			set
			{
				strName = value;
			}
		}
		public String CompensationID
		{
			get
			{ 
				return strCompensationID; 
			}
			set
			{
				strCompensationID = value;
			}
		}
		public double Temperature
		{
			get{ 
				return dTemperature; 
			}
			set
			{
				dTemperature = value;
			}
		}
		public bool WaitToReachTemp
		{
			get{ 
				return bWaitToReachTemp; 
			}
			set
			{
				bWaitToReachTemp = value;
			}
		}
		public double UpperTemp
		{
			get{ 
				return dUpperTemp; 
			}
			set
			{
				dUpperTemp = value;
			}
		}
		public double LowerTemp
		{
			get{ 
				return dLowerTemp; 
			}
			set
			{
				dLowerTemp = value;
			}
		}
		public int Duration
		{
			get{ 
				return nDuration; 
			}
			set
			{
				nDuration = value;
			}
		}
		public int UpperDuration
		{
			get{ 
				return nUpperDuration; 
			}
			set
			{
				nUpperDuration = value;
			}
		}
		public int LowerDuration
		{
			get{ 
				return nLowerDuration; 
			}
			set
			{
				nLowerDuration = value;
			}
		}
		public int RampRate
		{
			get{ 
				return nRampRate; 
			}
			set
			{
				nRampRate = value;
			}
		}
		public bool CaptureImage
		{
			get{ 
				return bCaptureImage; 
			}
			set
			{
				bCaptureImage = value;
			}
		}
		public int PCRCycleIndex
		{
			get{ 
				return nPCRCycleIndex; 
			}
			set
			{
				nPCRCycleIndex = value;
			}
		}
		public CaptureImageInterval CaptureImageType
		{
			get
			{
				return typeCaptureImage;
			}
			set
			{
				typeCaptureImage = value;                
            }
		}
		public eCaptureMode ImageCaptureMode
		{
			get
			{
				return eImageCaptureMode;
			}
			set
			{
				eImageCaptureMode = value;
			}
		}
		public double TemperatureIncrement
		{
			get
			{ 
				return dTemperatureIncrement; 
			}
			set
			{
				dTemperatureIncrement = value;
			}
		}
		public double UpperTemperatureIncrement
		{
			get
			{ 
				return dUpperTemperatureIncrement; 
			}
			set
			{
				dUpperTemperatureIncrement = value;
			}
		}
		public double LowerTemperatureIncrement
		{
			get
			{ 
				return dLowerTemperatureIncrement; 
			}
			set
			{
				dLowerTemperatureIncrement = value;
			}
		}
		public ProtocolSliceTemplate TempIncrementEndSlice
		{
			get
			{ 
				return tempIncrementEndSlice; 
			}
			set
			{
				tempIncrementEndSlice = value;
			}
		}

		[System.Runtime.Serialization.OptionalField]
		string protocolRampRateType = string.Empty;
		public string ProtocolRampRateType
		{
			get
			{
				return protocolRampRateType;
			}
			set
			{
				protocolRampRateType = value;
			}
		}

		public int GetTotalDuration()
		{
			if( TempIncrementEndSlice == null )
			{
				return nDuration;
			}
			else
			{
				return nDuration;
			}
		}
		/// <summary>
		/// Counts ramp points including both ends: the difference divided by the increment,
		/// rounded, plus one. For example, 60 to 95 with an increment of 0.5 gives 35 / 0.5 = 70,
		/// so 71 steps. Math.Round uses banker's rounding, so 2.5 rounds to 2.
		/// </summary>
		public int GetTemperatureRampStepCount()
		{
			if( TempIncrementEndSlice == null )
			{
				return 0;
			}
			double dTemperatureDiff = TempIncrementEndSlice.Temperature - Temperature;
			int nIncrementCount = (int)Math.Round( (dTemperatureDiff / this.TemperatureIncrement), 0 );
			return nIncrementCount + 1;
		}


		/// <summary>
		/// Parse each Slice in the Protocol XMl file
		/// </summary>
		/// <param name="XmlParser"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool ParseSlice( CXMLParser XmlParser, String name )
		{
			// Required attributes that fail to read clear bResult, but parsing continues so every
			// present field is still read. CompensationID, bCaptureImage, CaptureImageType and
			// ImageCaptureMode do not affect the result.
			bool bResult = true;
			// The cursor did not move, so there is nothing to step out of.
			if( !XmlParser.StepIntoChild( name ) )
			{
				return false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.Name.ToString(), ref strName ) )
			{
				bResult = false;
			}
			XmlParser.GetAttributeValue( XMLAtrrib.CompensationID.ToString(), ref strCompensationID );
			if( !XmlParser.GetAttributeValue( XMLAtrrib.dTemperature.ToString(), ref dTemperature ) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.bWaitToReachTargetTemperature.ToString(), ref bWaitToReachTemp) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.dUpperTemperature.ToString(), ref dUpperTemp ) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.dLowerTemperature.ToString(), ref dLowerTemp ) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.nDuration.ToString(), ref nDuration ) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.nUpperDuration.ToString(), ref nUpperDuration ) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.nLowerDuration.ToString(), ref nLowerDuration ) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.nRampRate.ToString(), ref nRampRate ) )
			{
				bResult = false;
			}
			// Reset before the read so an absent attribute leaves false rather than a value from
			// an earlier parse into this object.
			bCaptureImage = false;
			XmlParser.GetAttributeValue( XMLAtrrib.bCaptureImage.ToString(), ref bCaptureImage );

			String strCaptureImageIntervalType = "";
			// An absent or unrecognised interval name leaves EndOfSlice. This Enum.Parse call is
			// case-sensitive, unlike the segment-level parsing.
			typeCaptureImage = CaptureImageInterval.EndOfSlice;
			XmlParser.GetAttributeValue( XMLAtrrib.CaptureImageType.ToString(), ref strCaptureImageIntervalType );
			if( strCaptureImageIntervalType != "" )
			{
				try
				{
					typeCaptureImage = (CaptureImageInterval)(Enum.Parse( typeof(CaptureImageInterval), strCaptureImageIntervalType ) );
				}
				catch
				{
				}
			}
			String strImageCaptureMode = "";
			// The same reset-then-parse pattern applies: an unknown mode name silently leaves
			// CAPTURE_MODE_NONE.
			eImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
			XmlParser.GetAttributeValue( XMLAtrrib.ImageCaptureMode.ToString(), ref strImageCaptureMode );
			if( strImageCaptureMode != "" )
			{
				try
				{
					eImageCaptureMode = (eCaptureMode)(Enum.Parse( typeof(eCaptureMode), strImageCaptureMode ) );
				}
				catch
				{
				}
			}

			// The capture mode overrides the bCaptureImage attribute: any mode other than NONE
			// forces it true, and NONE forces it false.
			if( eImageCaptureMode != eCaptureMode.CAPTURE_MODE_NONE )
			{
				bCaptureImage = true;
			}
			else if( bCaptureImage )
			{
				bCaptureImage = false;
			}			

			// Parse the Temperature Ramp setting
			if( XmlParser.StepIntoChild( XMLAtrrib.TemperatureIncrement.ToString() ) )
			{	// Found a Temperature Increment / Decrement settings.
				if( !XmlParser.GetAttributeValue( XMLAtrrib.dTemperatureIncrement.ToString(), ref dTemperatureIncrement ) )
				{
					bResult = false;
				}
				if( !XmlParser.GetAttributeValue( XMLAtrrib.dUpperTemperatureIncrement.ToString(), ref dUpperTemperatureIncrement ) )
				{
					bResult = false;
				}
				if( !XmlParser.GetAttributeValue( XMLAtrrib.dLowerTemperatureIncrement.ToString(), ref dLowerTemperatureIncrement ) )
				{
					bResult = false;
				}

				ProtocolSliceTemplate newSlice = new ProtocolSliceTemplate();
				// The nested parse steps into EndTemperature and back out, leaving the cursor on
				// TemperatureIncrement.
				if( newSlice.ParseSlice( XmlParser, XMLAtrrib.EndTemperature.ToString() ) )
				{
					tempIncrementEndSlice = newSlice;
				}
				else
				{
					bResult = false;
				}
				// Leave TemperatureIncrement before leaving the slice element below. Both calls
				// are needed so the caller's cursor returns to the segment for the next slice.
				XmlParser.StepOut();
			}
			XmlParser.StepOut();
			return bResult;
		}
	}

	/// <summary>
	/// Binary-serializable segment holding repeat limits and an ordered list of slices.
	/// </summary>
	[Serializable]
	public class ProtocolSegmentTemplate
	{
		public enum XMLAtrrib
		{
			Name = 0,
			nNumberOfSlices,
			nRepeat,
			nRepeatUpper,
			nRepeatLower,
			Slice,			
			bPCRCycle,
			SegmentType,
			TemplateInclude,
		}

		public enum SegmentTypeEnum
		{
			/// Hold/Thermal Mix
			ThermalMix,
			/// Hold/Hot-Start
			HotStart,
			/// Hold/End-Point
			EndPoint,     
			PCR,
			MeltingCurve,
			Unspecified
		}
		/// <summary>
		/// Streams that lack this field deserialize it as the enum's zero value, ThermalMix, not
		/// Unspecified.
		/// </summary>
		[System.Runtime.Serialization.OptionalField]
		SegmentTypeEnum segmentType = SegmentTypeEnum.Unspecified;

		public enum TemplateIncludeEnum
		{
			Required,
			Optional,
			SelectOne,
			Unspecified,
			/// Selection Group, at the beginning of a list of itemized options.
			BeginSelectOne,
			/// Optional Group, at the beginning of a list of itemized options.
			BeginOptionalSelectOne,
			/// Part of selection group (Optional or Required), items within a selection group cannot be nested inside another selection group.
			OptionalSelectOne
		}
		/// <summary>
		/// Not binary-serialized, so after deserialization it holds the zero value, Required.
		/// </summary>
		[NonSerialized]
		TemplateIncludeEnum templateIncludeType = TemplateIncludeEnum.Unspecified;

		private bool bPCRCycle = false;
		private string strName = "Segment";
		private int nRepeat = 1;
		private int nMinRepeats = 1;
		/// <summary>
		/// ParseSegment fills nMinRepeats from nRepeatLower and nMaxRepeats from nRepeatUpper.
		/// </summary>
		private int nMaxRepeats = 100;

		[System.Runtime.Serialization.OptionalField]
		string protocolRampRateType = string.Empty;
		public string ProtocolRampRateType
		{
			get
			{
				return protocolRampRateType;
			}
			set
			{
				protocolRampRateType = value;
			}
		}

		/// <summary>
		/// Slices returns this same list object, so callers' additions go straight into the
		/// segment.
		/// </summary>
		private ArrayList arSlices = new ArrayList();
		public ProtocolSegmentTemplate()
		{
		}
		//Copy constructor
		public ProtocolSegmentTemplate( ProtocolSegmentTemplate segment )
		{
			// Slices are copied one by one with the slice copy constructor; ProtocolRampRateType
			// is not copied.
			Name = segment.Name;
			Repeat = segment.Repeat;
			MinRepeats = segment.MinRepeats;
			MaxRepeats = segment.MaxRepeats;
			PCRCycle = segment.PCRCycle;
			SegmentType = segment.SegmentType;
			TemplateIncludeType = segment.TemplateIncludeType;
			for (int i = 0; i < segment.Slices.Count; i++ )
			{
				ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[i];
				Slices.Add( new ProtocolSliceTemplate( slice ) );
			}
		}

		public override string ToString()
		{
			return strName;
		}
		public String Name
		{
			get{ 
				return strName; 
			}
			set
			{
				strName = value;
			}
		}
		public int Repeat
		{
			get{ 
				return nRepeat; 
			}
			set
			{
				nRepeat = value;
			}
		}
		public int MinRepeats
		{
			get{ 
				return nMinRepeats; 
			}
			set
			{
				nMinRepeats = value;
			}
		}
		public int MaxRepeats
		{
			get{ 
				return nMaxRepeats; 
			}
			set
			{
				nMaxRepeats = value;
			}
		}
		public bool PCRCycle
		{
			get{ 
				return bPCRCycle; 
			}
			set
			{
				bPCRCycle = value;
			}
		}

		public SegmentTypeEnum SegmentType
		{
			get{ 
				return segmentType; 
			}
			set
			{
				segmentType = value;
			}
		}

		public TemplateIncludeEnum TemplateIncludeType
		{
			get
			{
				return templateIncludeType;
			}
			set
			{
				templateIncludeType = value;
			}
		}

		/// <summary>
		/// Tells XmlSerializer the element type of the untyped ArrayList.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem( typeof(ProtocolSliceTemplate) )]
		public ArrayList Slices
		{
			get{ 
				return arSlices; 
			}
		}

		/// <summary>
		/// Matches by reference and returns false when the slice is not in the list. Removing the
		/// only slice throws, so this method never leaves a segment empty.
		/// </summary>
		public bool DeleteSlice( ProtocolSliceTemplate slice )
		{
			for (int i = 0; i < arSlices.Count; i++)
			{
				ProtocolSliceTemplate sl = (ProtocolSliceTemplate)arSlices[i];
				if( sl == slice )
				{
					if( arSlices.Count > 1 )
					{
						arSlices.RemoveAt( i );
					}
					else
					{
						throw( new Exception( "Cannot delete last Slice of a Segment." ) );
					}
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Heuristic applied in a fixed order: segment-name keywords, then single-slice checks,
		/// then slice-name keywords, then the PCR flag. For example, a segment named "Hot Start
		/// PCR" returns HotStart even when bPCRCycle is true. A one-slice segment "Melt" whose
		/// slice has an end slice returns MeltingCurve.
		/// </summary>
		public SegmentTypeEnum GuessSegmentType()
		{
			if( this.Name.ToUpper().Contains( "Thermal Mix".ToUpper() ) )
				return SegmentTypeEnum.ThermalMix;
			else if( this.Name.ToUpper().Contains( "Hot Start".ToUpper() ) )
				return SegmentTypeEnum.HotStart;
			else if( this.Name.ToUpper().Contains( "End Point".ToUpper() ) )
				return SegmentTypeEnum.EndPoint;

			// Only a segment with exactly one slice is classified by its slice's ramp or capture
			// mode.
			if( this.Slices.Count == 1 )
			{
				ProtocolSliceTemplate slice = this.arSlices[0] as ProtocolSliceTemplate;
				if( slice != null )
				{
					if( slice.TempIncrementEndSlice != null )
						return SegmentTypeEnum.MeltingCurve;
					if( slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME )
						return SegmentTypeEnum.EndPoint;
				}
			}
			foreach( ProtocolSliceTemplate sl in this.Slices)
			{
				if( sl.Name.ToUpper().Contains( "Thermal Mix".ToUpper() ) )
					return SegmentTypeEnum.ThermalMix;
				else if( sl.Name.ToUpper().Contains( "Hot Start".ToUpper() ) )
					return SegmentTypeEnum.HotStart;
			}
			// The PCR flag is checked last, so any name match above takes precedence.
			if( bPCRCycle )
				return SegmentTypeEnum.PCR;

			return SegmentTypeEnum.Unspecified;
		}

		/// <summary>
		/// Parse each segment in the Protocol XML file
		/// </summary>
		/// <param name="XmlParser"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool ParseSegment( CXMLParser XmlParser, String name )
		{
			// Same cursor contract as ParseSlice: a missing child returns false without stepping
			// out.
			bool bResult = true;
			if( !XmlParser.StepIntoChild( name ) )
			{
				return false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.Name.ToString(), ref strName ) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.nRepeat.ToString(), ref nRepeat ) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.nRepeatLower.ToString(), ref nMinRepeats ) )
			{
				bResult = false;
			}
			if( !XmlParser.GetAttributeValue( XMLAtrrib.nRepeatUpper.ToString(), ref nMaxRepeats ) )
			{
				bResult = false;
			}

			String strSegmentType = "";
			// An absent attribute leaves an empty string, which makes Enum.Parse throw and fall
			// back to Unspecified. Matching ignores case, so "pcr" parses as PCR.
			XmlParser.GetAttributeValue( XMLAtrrib.SegmentType.ToString(), ref strSegmentType );
			try
			{
				segmentType = (SegmentTypeEnum)(Enum.Parse( typeof(SegmentTypeEnum), strSegmentType, true ));
			}
			catch
			{
				segmentType = SegmentTypeEnum.Unspecified;
			}

			String strTemplateIncludeType = "";
			XmlParser.GetAttributeValue( XMLAtrrib.TemplateInclude.ToString(), ref strTemplateIncludeType );
			try
			{
				// Same fallback as above: a missing or unknown TemplateInclude value becomes
				// Unspecified.
				templateIncludeType = (TemplateIncludeEnum)(Enum.Parse( typeof(TemplateIncludeEnum), strTemplateIncludeType, true ));
			}
			catch
			{
				templateIncludeType = TemplateIncludeEnum.Unspecified;
			}

			// Optional, so a missing bPCRCycle leaves the field unchanged and does not affect the
			// result.
			XmlParser.GetAttributeValue( XMLAtrrib.bPCRCycle.ToString(), ref bPCRCycle );
			int nSliceNumber = 0;
			XmlParser.GetAttributeValue( XMLAtrrib.nNumberOfSlices.ToString(), ref nSliceNumber );
			// Slice elements are numbered from 1, such as Slice1 and Slice2. A slice that fails to
			// parse is dropped without clearing bResult, and ParseSlice still steps out, so the
			// loop's cursor stays on the segment.
			for (int i = 0; i < nSliceNumber; i++)
			{
				String strSlice = XMLAtrrib.Slice.ToString() + (i + 1);
				ProtocolSliceTemplate newSlice = new ProtocolSliceTemplate();
				if( newSlice.ParseSlice( XmlParser, strSlice ) )
				{
					arSlices.Add( newSlice );
				}
			}
			// Returns the cursor to the caller's level so the next segment can be found.
			XmlParser.StepOut();
			return bResult;
		}

		/// <summary>
		/// Returns true as soon as any slice's ramp-rate type differs from the segment's under
		/// ordinal string comparison. An empty segment returns false.
		/// </summary>
		public bool IsMixedRampRate()
		{
			foreach( ProtocolSliceTemplate slice in Slices)
			{
				if( slice.ProtocolRampRateType != this.ProtocolRampRateType )
				{
					return true;
				}
			}
			return false;
		}
		public enum AddSliceType
		{
			Before,
			After,
			First
		}
		/// <summary>
		/// A null anchor appends at the end, whatever the add type. With an anchor, only Before
		/// inserts ahead of it; After and First both insert directly after it. An anchor not found
		/// by reference inserts nothing and returns false.
		/// </summary>
		public bool AddSlice( ProtocolSliceTemplate anchorSlice, AddSliceType add, ProtocolSliceTemplate slice )
		{
			bool bResult = false;
			if( anchorSlice == null )
			{
				arSlices.Add( slice );
				bResult = true;
			}
			else
			{
				for (int i = 0; i < arSlices.Count; i++)
				{
					ProtocolSliceTemplate sl = (ProtocolSliceTemplate)arSlices[i];
					if( sl == anchorSlice )
					{
						if( add == AddSliceType.Before )
						{
							arSlices.Insert( i, slice );
						}
						else
						{
							arSlices.Insert( i + 1, slice );
						}
						bResult = true;
						break;
					}
				}
			}
			return bResult;
		}
	}
}
