/*
 * Keeps in-memory lists of dye, quencher and probe-type definitions, plus emission and excitation
 * filter positions, read from two XML configuration files through the GXDFile and GXDElement
 * reader. Only the dye, quencher and probe lists are written back, to the application data file.
 * Each Load method clears its list, reads a count attribute on a section element and walks the
 * numbered children "Name1", "Name2", and so on, adding one definition object per child it finds.
 * SaveXMLFile checks names and probe references against the current lists, copies the existing
 * file to a ".bak" file, rebuilds the Dyes, Quenchers and ProbeTypes sections and writes the file.
 * Probe types refer to dyes and quenchers only by name, so the dye and quencher lists must be
 * filled before probes can pass validation.
 */
using System;
using System.Windows.Forms;
using System.Collections;


namespace Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper
{
	/// 
	/// Dye, quencher, probe type and filter definitions kept in the application data and system configuration files
	/// 
	public class AppDataXMLWrapper
	{
		/// <summary>
		/// The filter lists are filled only by LoadFilterDefinitions. SaveXMLFile never writes
		/// them.
		/// </summary>
		private ArrayList emissionFilters = new ArrayList();
		private ArrayList excitationFilters = new ArrayList();
		/// <summary>
		/// These are untyped ArrayLists. The Add methods accept only the matching definition type,
		/// which keeps the typed ToArray conversions in the properties from failing.
		/// </summary>
		private ArrayList dyes = new ArrayList();
		private ArrayList quenchers = new ArrayList();
		private ArrayList probes = new ArrayList();

		/// <summary>
		/// Filled from the DefaultAutoExposure element by LoadDyeDefinitions and written back into
		/// the Dyes section by SaveXMLFile. As a struct field it is all zeros until loaded, and its
		/// members can be assigned in place.
		/// </summary>
		public DefaultAutoExposure		AutoExposure;

		/// <summary>
		/// Each get builds a new array from the list. Replacing array slots does not change the
		/// list, but the elements are the same objects, so editing their properties does.
		/// </summary>
		public FilterParameters[] EmissionFilters
		{
			get
			{
				return (FilterParameters[])emissionFilters.ToArray( typeof( FilterParameters ) );
			}
		}
		public FilterParameters[] ExcitationFilters
		{
			get
			{
				return	(FilterParameters[])excitationFilters.ToArray( typeof( FilterParameters ) );	
			}
		}
		public DyeDefinition[] Dyes
		{
			get
			{
				return	(DyeDefinition[])dyes.ToArray( typeof( DyeDefinition ) );	
			}
		}
		/// <summary>
		/// Empties only the in-memory list. The file changes only when SaveXMLFile runs.
		/// </summary>
		public void ClearDyes()
		{
			dyes.Clear();
		}
		/// <summary>
		/// Does an exact, case-sensitive match and returns the first dye found, or null.
		/// SaveXMLFile checks duplicates without regard to case, so a probe whose DyeName is "abc"
		/// fails this lookup against a dye named "Abc" even though both names pass the duplicate
		/// check. Each access to Dyes rebuilds the array.
		/// </summary>
		public DyeDefinition GetDyeByName( string name )
		{
			for( int i=0;i<Dyes.Length;i++ )
			{
				DyeDefinition dye = Dyes[ i ];
				if( dye.Name == name )
					return dye;
			}

			return null;
		}
		/// <summary>
		/// Duplicates and blank names are accepted here. They are rejected only when SaveXMLFile
		/// runs.
		/// </summary>
		public void AddDye( DyeDefinition dye )
		{
			dyes.Add( dye );	
		}
		/// <summary>
		/// ArrayList.Remove compares with Equals, which DyeDefinition does not override, so only
		/// this exact object is removed. Nothing happens if it is absent. Probes that name the
		/// removed dye are not changed, and SaveXMLFile then rejects them.
		/// </summary>
		public void RemoveDye( DyeDefinition dye )
		{
			dyes.Remove( dye );
		}

		public QuencherDefinition[] Quenchers
		{
			get
			{
				return (QuencherDefinition[])quenchers.ToArray( typeof( QuencherDefinition ) );
			}
		}
		public void ClearQuenchers()
		{
			quenchers.Clear();
		}
		/// <summary>
		/// Same lookup rule as GetDyeByName: exact, case-sensitive, first match, null when nothing
		/// matches.
		/// </summary>
		public QuencherDefinition GetQuencherByName( string name )
		{
			for( int i=0;i<Quenchers.Length;i++ )
			{
				QuencherDefinition quencher = Quenchers[ i ];
				if( quencher.Name == name )
					return quencher;
			}

			return null;
		}
		public void AddQuencher( QuencherDefinition quencher )
		{
			quenchers.Add( quencher );	
		}
		/// <summary>
		/// Removes by reference. Probes that refer to this quencher by name then fail validation in
		/// SaveXMLFile.
		/// </summary>
		public void RemoveQuencher( QuencherDefinition quencher )
		{
			quenchers.Remove( quencher );
		}
		
		public ProbeDefinition[] Probes
		{
			get
			{
				return (ProbeDefinition[])probes.ToArray( typeof( ProbeDefinition ) );
			}
		}
		public void ClearProbes()
		{
			probes.Clear();
		}
		public void AddProbe( ProbeDefinition probe )
		{
			probes.Add( probe );	
		}
		public void RemoveProbe( ProbeDefinition probe )
		{
			probes.Remove( probe );
		}

		/// <summary>
		/// Reads the ProbeTypes section of the application data file. With iNumOfProbeTypes = 3 it
		/// looks for ProbeType1 through ProbeType3; a missing child is skipped and later ones keep
		/// their numbers. Any failure to open the file or find a section is swallowed, so the list
		/// ends up holding whatever was added before the failure, and is empty if the file could
		/// not be read.
		/// </summary>
		public void LoadProbeDefinitions()
		{
			// Clearing happens before the try, so a failed read leaves an empty list rather than
			// entries from an earlier load.
			probes.Clear();
			string strXMLPath = Pelmemex.VelnoRia.Common.XML_FILE_PATH.strAppDataXmlfile;
			try
			{
				GXDFile gxdFile = new GXDFile();
				gxdFile.ReadFile( strXMLPath );

				// False is passed here, while SaveXMLFile passes true when it must create
				// elements. A null result becomes an exception that the outer catch swallows.
				GXDElement docElement = gxdFile.GetElement("AppData_XML", false );
				if( docElement == null )
					throw new GXDException("Invalid configuration file");

				GXDElement infoElement = docElement.GetElement("ProbeTypes", false);
				if( infoElement == null )
					throw new GXDException("Invalid configuration file");

				// The loop trusts this count. Children numbered above it are never read, even if
				// present.
				int iNumOfProbeTypes = infoElement.GetAttributeValueAsInt("iNumOfProbeTypes" );
				for(int i=0;i<iNumOfProbeTypes;i++ )
				{
					string strXMLElementName = "ProbeType" + (i+1).ToString();
					GXDElement probeElem = infoElement.GetElement( strXMLElementName ,false );
					if( probeElem != null )
					{
						ProbeDefinition probe = new ProbeDefinition();									

						// If an attribute read fails, the probe keeps the values read so far plus
						// the constructor defaults for the rest.
						try
						{
							probe.Name = probeElem.GetAttributeValueAsString("Name");
							probe.ReferenceID = probeElem.GetAttributeValueAsString("ReferenceID");
							probe.Barcode = probeElem.GetAttributeValueAsString("Barcode");
							probe.Description = probeElem.GetAttributeValueAsString("Description");
							probe.DyeName = probeElem.GetAttributeValueAsString("ReporterDye");
							probe.QuencherName = probeElem.GetAttributeValueAsString("Quencher");
							probe.Exposure.dTargetInitialUpperIntensity = probeElem.GetAttributeValueAsDouble( "dTargetInitialUpperIntensity" );
							probe.Exposure.dTargetInitialLowerIntensity = probeElem.GetAttributeValueAsDouble( "dTargetInitialLowerIntensity" );
							probe.Exposure.dTargetInitialDesiredIntensity = probeElem.GetAttributeValueAsDouble( "dTargetInitialDesiredIntensity" );
							probe.Exposure.dDefaultExposureTime = probeElem.GetAttributeValueAsDouble( "dDefaultExposureTime" );
						}
						catch
						{
						}

						// The probe is added even when the inner catch ran, so a bad attribute
						// yields a partly filled entry rather than a missing one.
						probes.Add( probe );
					}
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Same pattern as LoadProbeDefinitions, for the Quenchers section with Quencher1 to
		/// QuencherN children counted by iNumOfQuenchers. It also reads bEmissionType and the
		/// wavelength and filter values.
		/// </summary>
		public void LoadQuencherDefinitions()
		{
			quenchers.Clear();
			string strXMLPath = Pelmemex.VelnoRia.Common.XML_FILE_PATH.strAppDataXmlfile;
			try
			{
				GXDFile gxdFile = new GXDFile();
				gxdFile.ReadFile( strXMLPath );

				GXDElement docElement = gxdFile.GetElement("AppData_XML", false );
				if( docElement == null )
					throw new GXDException("Invalid configuration file");

				GXDElement infoElement = docElement.GetElement("Quenchers", false);
				if( quenchers == null )
					throw new GXDException("Invalid configuration file");

				// If the Quenchers section is missing, the call on infoElement throws and the
				// outer catch leaves the list empty.
				int numOfQuenchers = infoElement.GetAttributeValueAsInt("iNumOfQuenchers" );
				for(int i=0;i<numOfQuenchers;i++ )
				{
					string strXMLElementName = "Quencher" + (i+1).ToString();
					GXDElement dyeElem = infoElement.GetElement( strXMLElementName ,false );
					if( dyeElem != null )
					{
						QuencherDefinition quencher = new QuencherDefinition();									

						try
						{
							quencher.Name = dyeElem.GetAttributeValueAsString("Name");
							quencher.ReferenceID = dyeElem.GetAttributeValueAsString("ReferenceID");
							quencher.Barcode = dyeElem.GetAttributeValueAsString("Barcode");
							quencher.Description = dyeElem.GetAttributeValueAsString("Description");
							quencher.EmissionType = dyeElem.GetAttributeValueAsBool("bEmissionType");
							quencher.EmissionWaveLength = dyeElem.GetAttributeValueAsDouble( "EmissionWaveLength" );
							quencher.ExcitationWaveLength = dyeElem.GetAttributeValueAsDouble( "ExcitationWaveLength" );
							quencher.EmissionFilterWaveBandwidth = dyeElem.GetAttributeValueAsDouble( "EmissionFilterBandwidth" );
							quencher.EmissionFilterWaveLength = dyeElem.GetAttributeValueAsDouble( "EmissionFilterWaveLength" );
							quencher.ExcitationFilterWaveBandwidth = dyeElem.GetAttributeValueAsDouble( "ExcitationFilterBandwidth" );
							quencher.ExcitationFilterWaveLength = dyeElem.GetAttributeValueAsDouble( "ExcitationFilterWaveLength" );
						}
						catch
						{
						}

						// As with probes, a quencher whose attribute reads failed midway is still
						// added.
						quenchers.Add( quencher );
					}
				}
			}
			catch
			{
			}
		}

		

		/// <summary>
		/// Reads the Dyes section: first the optional DefaultAutoExposure child into AutoExposure,
		/// then Dye1 to DyeN counted by iNumOfDyes. If DefaultAutoExposure is absent, AutoExposure
		/// keeps whatever values it already had.
		/// </summary>
		public void LoadDyeDefinitions()
		{
			dyes.Clear();
			string strXMLPath = Pelmemex.VelnoRia.Common.XML_FILE_PATH.strAppDataXmlfile;
			try
			{
				GXDFile gxdFile = new GXDFile();
				gxdFile.ReadFile( strXMLPath );

				GXDElement docElement = gxdFile.GetElement("AppData_XML", false );
				if( docElement == null )
					throw new GXDException("Invalid configuration file");

				GXDElement infoElement = docElement.GetElement("Dyes", false);
				if( dyes == null )
					throw new GXDException("Invalid configuration file");

				GXDElement defaultElem = infoElement.GetElement( "DefaultAutoExposure" ,false );
				if( defaultElem != null )
				{
					try
					{
						// A failed read here leaves the earlier fields updated and the later ones
						// unchanged.
						this.AutoExposure.dTargetInitialUpperIntensity = defaultElem.GetAttributeValueAsDouble( "dTargetInitialUpperIntensity" );
						this.AutoExposure.dTargetInitialLowerIntensity = defaultElem.GetAttributeValueAsDouble( "dTargetInitialLowerIntensity" );
						this.AutoExposure.dTargetInitialDesiredIntensity = defaultElem.GetAttributeValueAsDouble( "dTargetInitialDesiredIntensity" );
						// The file attribute is named dPassiveReferenceDefaultExposureTime.
						// SaveXMLFile writes the same name back, so the round trip matches.
						this.AutoExposure.dDefaultExposureTime = defaultElem.GetAttributeValueAsDouble( "dPassiveReferenceDefaultExposureTime" );
					}
					catch
					{
					}
				}

				int numOfDyes = infoElement.GetAttributeValueAsInt("iNumOfDyes" );
				for(int i=0;i<numOfDyes;i++ )
				{
					string strXMLElementName = "Dye" + (i+1).ToString();
					GXDElement dyeElem = infoElement.GetElement( strXMLElementName ,false );
					if( dyeElem != null )
					{
						DyeDefinition dye = new DyeDefinition();									

						try
						{
							dye.Name = dyeElem.GetAttributeValueAsString("Name");
							dye.ReferenceID = dyeElem.GetAttributeValueAsString("ReferenceID");
							dye.Barcode = dyeElem.GetAttributeValueAsString("Barcode");
							dye.Description = dyeElem.GetAttributeValueAsString("Description");
							dye.CanBeUsedAsPassiveReference = dyeElem.GetAttributeValueAsBool("bCanBeUsedAsPassiveReference");
							dye.EmissionWaveLength = dyeElem.GetAttributeValueAsDouble( "EmissionWaveLength" );
							dye.ExcitationWaveLength = dyeElem.GetAttributeValueAsDouble( "ExcitationWaveLength" );
							dye.EmissionFilterWaveBandwidth = dyeElem.GetAttributeValueAsDouble( "EmissionFilterBandwidth" );
							dye.EmissionFilterWaveLength = dyeElem.GetAttributeValueAsDouble( "EmissionFilterWaveLength" );
							dye.ExcitationFilterWaveBandwidth = dyeElem.GetAttributeValueAsDouble( "ExcitationFilterBandwidth" );
							dye.ExcitationFilterWaveLength = dyeElem.GetAttributeValueAsDouble( "ExcitationFilterWaveLength" );
							try
							{
								// Only a GXDException is caught here. The dye then keeps its
								// default ratio of 1 and the remaining reads have already been
								// done.
								dye.ExposureRatio60To20 = dyeElem.GetAttributeValueAsDouble( "ExposureRatio60To20" );
							}
							catch( GXDException )
							{
								// Attribute not supported.  Most likely an exmaple file
								// from previous version.  So plug in default
							}
						}
						catch
						{
						}

						// The dye is added even when attribute reads failed, as with probes and
						// quenchers.
						dyes.Add( dye );
					}

				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads the emission and excitation filter positions from the system configuration file.
		/// Unlike the other loaders, any failure is rethrown as a GXDException. Both lists are
		/// cleared first and may be partly filled when it throws. There is no per-element catch, so
		/// one bad attribute stops the whole load.
		/// </summary>
		public void LoadFilterDefinitions()
		{
			emissionFilters.Clear();
			excitationFilters.Clear();
			string strXMLPath = Pelmemex.VelnoRia.Common.XML_FILE_PATH.strSystemXmlFile;
			try
			{
				GXDFile gxdFile = new GXDFile();
				gxdFile.ReadFile( strXMLPath );

				GXDElement docElement = gxdFile.GetElement("SysConfig_XML", false );
				if( docElement == null )
					throw new GXDException("Invalid configuration file");

				GXDElement infoElement = docElement.GetElement("Instruments", false);
				if( infoElement == null )
					throw new GXDException("Invalid configuration file");

				GXDElement emInfoElement = infoElement.GetElement("Emission_Filter", false);
				if( emInfoElement == null )
					throw new GXDException("Invalid configuration file");

				// The count comes from iNumberOfPositions, and the children are EM_Filter1 to
				// EM_FilterN.
				int numOfEmissionFilters = emInfoElement.GetAttributeValueAsInt("iNumberOfPositions");
				for(int i=0;i<numOfEmissionFilters;i++) 
				{
					string strXMLElementName = "EM_Filter" + (i+1).ToString();
					GXDElement emElem = emInfoElement.GetElement( strXMLElementName ,false );
					if( emElem != null )
					{
						// Each position is read into a FilterTypeParameters, then wrapped in
						// FilterParameters for the list.
						Pelmemex.VelnoRia.Common.FilterTypeParameters p = new Pelmemex.VelnoRia.Common.FilterTypeParameters();
						p.Name = emElem.GetAttributeValueAsString("Name");
						p.Alias = emElem.GetAttributeValueAsString( "Alias" );
						p.Position = emElem.GetAttributeValueAsInt("Position");
						p.Wavelength = emElem.GetAttributeValueAsDouble("Wavelength");
						p.Bandwidth = emElem.GetAttributeValueAsDouble("Bandwidth");
						p.Attenuation = emElem.GetAttributeValueAsDouble("Attenuation");
						p.UserSelectable = emElem.GetAttributeValueAsBool("UserSelectable");

						FilterParameters filter = new FilterParameters( p );
						this.emissionFilters.Add( filter );
					}

				}
				// The excitation section is read only after the emission loop ends. If it is
				// missing, the emission list stays filled but the method still throws.
				GXDElement exInfoElement = infoElement.GetElement("Excitation_Filter", false);
				if( exInfoElement == null )
					throw new GXDException("Invalid configuration file");

				// The emission count variable is reused here to hold the excitation position
				// count.
				numOfEmissionFilters = exInfoElement.GetAttributeValueAsInt("iNumberOfPositions");
				for(int i=0;i<numOfEmissionFilters; i++) 
				{
					string strXMLElementName = "EX_Filter" + (i+1).ToString();
					GXDElement emElem = exInfoElement.GetElement( strXMLElementName ,false );
					if( emElem != null )
					{
						Pelmemex.VelnoRia.Common.FilterTypeParameters p = new Pelmemex.VelnoRia.Common.FilterTypeParameters();
											   
						p.Name = emElem.GetAttributeValueAsString("Name");
						p.Alias = emElem.GetAttributeValueAsString( "Alias" );
						p.Position = emElem.GetAttributeValueAsInt("Position");
						p.Wavelength = emElem.GetAttributeValueAsDouble("Wavelength");
						p.Bandwidth = emElem.GetAttributeValueAsDouble("Bandwidth");
						p.Attenuation = emElem.GetAttributeValueAsDouble("Attenuation");
						p.UserSelectable = emElem.GetAttributeValueAsBool("UserSelectable");

						FilterParameters filter = new FilterParameters( p );
						this.excitationFilters.Add( filter );
					}

				}
			}
			catch
			{
				// The original exception is replaced, so callers see only this message and not the
				// cause.
				throw new GXDException("Failed to read configuration file");
			}
		}

		/// <summary>
		/// Copies the application data file to the same path with ".bak" appended, overwriting any
		/// earlier backup. It returns false on any copy failure, including when the source file
		/// does not exist yet.
		/// </summary>
		private bool CreateBackupXMLFile()
		{
			string strFilename = Pelmemex.VelnoRia.Common.XML_FILE_PATH.strAppDataXmlfile;			

			try
			{
				string strNewFilename = strFilename + ".bak";

				System.IO.File.Copy( strFilename, strNewFilename, true );
			}
			catch
			{
				return false;
			}

			return true;
		}
		///////////////////////////////////////////////////////////////////////
		/// 
		/// Save the current definitions to the application data file
		/// 
		/// <returns>true if sucessful, otherwise false</returns>
		public bool SaveXMLFile()
		{
			// Dye names cannot be empty or duplicated
			if( Dyes != null )
			{
				// Each pair is checked in both orders, ignoring case, so "Abc" and "ABC" are
				// rejected. The first failure shows a message and returns before the backup or any
				// write happens.
				for(int i=0;i<Dyes.Length;i++)
				{
					if( Dyes[i].Name == null || Dyes[i].Name == "" )
					{
						MessageBox.Show( "Dye can not have a blank name.", "Error" );
						return false;
					}
					for(int j=0;j<Dyes.Length;j++)
					{
						if( i != j && String.Compare( Dyes[i].Name, Dyes[j].Name, true ) == 0 )
						{
							MessageBox.Show( "Duplicated dye names are not allowed.", "Error" );
							return false;
						}
					}
				}
			}
			if( Quenchers != null )
			{
				for(int i=0;i<Quenchers.Length;i++)
				{
					if( Quenchers[i].Name == null || Quenchers[i].Name == "" )
					{
						MessageBox.Show( "Quencher can not have a blank name.", "Error" );
						return false;
					}
					for(int j=0;j<Quenchers.Length;j++)
					{
						if( i != j && String.Compare( Quenchers[i].Name, Quenchers[j].Name, true ) == 0 )
						{
							MessageBox.Show( "Duplicated quencher names are not allowed.", "Error" );
							return false;
						}
					}
				}
			}
			// Probe
			if( Probes != null )
			{
				// Checks run in this order: the reporter dye exists, it is not a passive reference
				// dye, the quencher exists, the name is not blank, the exposure is valid, and the
				// name is unique. A probe that has both a blank name and an unknown dye is
				// therefore reported for the dye. The "blank reporter dye" message also appears
				// when a non-blank DyeName matches no dye.
				for( int i=0;i<Probes.Length;i++ )
				{
					DyeDefinition dye = GetDyeByName( Probes[i].DyeName );
					if( dye == null )
					{
						string text = "Probe Type " + Probes[i].Name + " can not have a blank reporter dye.";
						MessageBox.Show( text, "Error" );
						return false;
					}
					else if( dye.CanBeUsedAsPassiveReference )
					{
						string text = "Probe Type " + Probes[i].Name + " can not use a passive reference dye as a reporter dye.";
						MessageBox.Show( text, "Error" );
						return false;
					}

					QuencherDefinition quencher = GetQuencherByName( Probes[i].QuencherName );
					if( quencher == null )
					{
						string text = "Probe Type " + Probes[i].Name + " can not have a blank quencher.";
						MessageBox.Show( text, "Error" );
						return false;
					}

					if(	Probes[i].Name == null || Probes[i].Name == "" )
					{
						MessageBox.Show( "Probe Type can not have a blank name.", "Error" );
						return false;
					}

					// For example, the constructor defaults of time 2, lower 5, desired 15 and
					// upper 25 pass. A desired value of 25 equal to the upper value fails.
					if( !Probes[i].Exposure.IsValid() )
					{
						string text = "Exposure settings of Probe Type " + Probes[i].Name + " are invalid.";
						MessageBox.Show( text, "Error" );
						return false;
					}

					for(int j=0;j<Probes.Length;j++)
					{
						if( i != j && String.Compare( Probes[i].Name, Probes[j].Name, true ) == 0 )
						{
							MessageBox.Show( "Duplicated probe type names are not allowed.", "Error" );
							return false;
						}
					}
				}
			}

			// Back up current configuration xml file 
			// before proceeding to modify it
			bool bOK = this.CreateBackupXMLFile();
			// Answering Yes continues with no backup in place. Answering No aborts before the file
			// is touched.
			if( !bOK )
			{
				DialogResult ret = MessageBox.Show("Failed to create backup file.  Do you wish to continue?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error );
				if( ret == DialogResult.No )
					return false;
			}

			// Save File
			string strFilename = Pelmemex.VelnoRia.Common.XML_FILE_PATH.strAppDataXmlfile;

			try
			{
				GXDFile file = new GXDFile();

				// Seems like that the dll open the file for 
				// write which prevented from read at the same time
				try
				{
					// The existing file is loaded first so that content outside the three rebuilt
					// sections, and the Info element's Created_Date, carry over. If the read
					// fails, the document starts empty.
					file.ReadFile(strFilename);
				}
				catch
				{
				}

				// create the base element
				GXDElement root = file.GetElement("AppData_XML", true);
				if(root == null) throw new GXDException("Failed to create element");
				
				// Add info element and attributes
				{
					GXDElement elem = root.GetElement("Info", true);
					if(elem == null) throw new GXDException("Failed to create element");

					elem.SetAttribute("Company", "Pelmemex Corporation", true);
					elem.SetAttribute("Doc_Name", System.IO.Path.GetFileName(strFilename), true);
					elem.SetAttribute("Purpose", "Application Data Parameters", true);
					// The creation stamp is written only when it is absent, so the first creation
					// date survives later saves. The Modified stamps are overwritten every time.
					if( elem.GetAttribute("Created_Date", false) == null )
					{
						elem.SetAttribute("Created_Date", DateTime.Now.ToString(), true);
						elem.SetAttribute("Created_By", "Editor", true);
					}
					elem.SetAttribute("Modified_Date", DateTime.Now.ToString(), true);
					elem.SetAttribute("Modified_By", "Editor", true);
					elem.SetAttribute("File_Type", "DynamicArray_AppData", true);
					elem.SetAttribute("Version", "1.0", true);
					elem.SetAttribute("Comment", "Start from Dye, Quencher and Probe Type", true);
				}

				// The whole section is removed and rebuilt. Otherwise, if a file held Dye1 to Dye5
				// and only three dyes remain, Dye4 and Dye5 would stay in the file while
				// iNumOfDyes said 3.
				root.RemoveElement( "Dyes" );
				// Add Dye definitions
				{
					GXDElement dyesElem = root.GetElement("Dyes", true);
					if(dyesElem == null) throw new GXDException("Failed to create element");

					GXDElement defaultAutoExposure = dyesElem.GetElement( "DefaultAutoExposure", true );
					if(defaultAutoExposure == null) throw new GXDException("Failed to create element");

					// These attribute names match the ones LoadDyeDefinitions reads, so
					// AutoExposure round-trips.
					defaultAutoExposure.SetAttribute( "dPassiveReferenceDefaultExposureTime", this.AutoExposure.dDefaultExposureTime.ToString(), true );
					defaultAutoExposure.SetAttribute( "dTargetInitialUpperIntensity", this.AutoExposure.dTargetInitialUpperIntensity.ToString(), true );
					defaultAutoExposure.SetAttribute( "dTargetInitialDesiredIntensity", this.AutoExposure.dTargetInitialDesiredIntensity.ToString(), true );
					defaultAutoExposure.SetAttribute( "dTargetInitialLowerIntensity", this.AutoExposure.dTargetInitialLowerIntensity.ToString(), true );

					// The count is taken from the same list the loop walks, so it always equals
					// the number of DyeN children written.
					dyesElem.SetAttribute("iNumOfDyes", dyes.Count.ToString(), true);							   
                
					for(int i=0;i<Dyes.Length;i++)
					{
						// Numbering starts at 1 to match the names the loaders look for.
						string strXMLElementName = "Dye" + (i+1).ToString();
						GXDElement dyeElem = dyesElem.GetElement( strXMLElementName ,true );

						if(dyeElem == null) throw new GXDException("Failed to create element");

						DyeDefinition dye = Dyes[ i ];

						// WriteToGXDElement is virtual, so the attribute set depends on each
						// object's actual type.
						dye.WriteToGXDElement( dyeElem );
					}
				}

				// Rebuilt from scratch for the same reason as the Dyes section.
				root.RemoveElement( "Quenchers" );
				// Add Quencher definitions
				{
					GXDElement dyesElem = root.GetElement("Quenchers", true);
					if(dyesElem == null) throw new GXDException("Failed to create element");
					dyesElem.SetAttribute("iNumOfQuenchers", quenchers.Count.ToString(), true);							   
                
					for(int i=0;i<Quenchers.Length;i++)
					{
						string strXMLElementName = "Quencher" + (i+1).ToString();
						GXDElement dyeElem = dyesElem.GetElement( strXMLElementName ,true );

						if(dyeElem == null) throw new GXDException("Failed to create element");

						QuencherDefinition quencher = Quenchers[ i ];

						// The QuencherDefinition override writes bEmissionType and leaves out the
						// passive reference flag and the exposure ratio.
						quencher.WriteToGXDElement( dyeElem );
					}
				}

				// Probe types are rebuilt the same way, with iNumOfProbeTypes and ProbeType1 to
				// ProbeTypeN.
				root.RemoveElement( "ProbeTypes" );
				// Add Probes definitions
				{
					GXDElement dyesElem = root.GetElement("ProbeTypes", true);
					if(dyesElem == null) throw new GXDException("Failed to create element");
					dyesElem.SetAttribute("iNumOfProbeTypes", probes.Count.ToString(), true);							   
                
					for(int i=0;i<Probes.Length;i++)
					{
						string strXMLElementName = "ProbeType" + (i+1).ToString();
						GXDElement dyeElem = dyesElem.GetElement( strXMLElementName ,true );

						if(dyeElem == null) throw new GXDException("Failed to create element");

						ProbeDefinition probe = Probes[ i ];

						probe.WriteToGXDElement( dyeElem );
					}
				}

				// Done with updating, write the file
				file.WriteFile(strFilename);
			}
			catch 
			{
				// Any failure while building or writing lands here. The backup made earlier is
				// left in place.
				MessageBox.Show("Error : Failed to save file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Wraps a FilterTypeParameters so that anything showing objects through ToString displays the
	/// filter's Name. The wrapped object is exposed read-only through Filter.
	/// </summary>
	public class FilterParameters
	{
		private Pelmemex.VelnoRia.Common.FilterTypeParameters filter;
		public Pelmemex.VelnoRia.Common.FilterTypeParameters Filter
		{
			get
			{
				return filter;
			}
		}

		public FilterParameters( Pelmemex.VelnoRia.Common.FilterTypeParameters filter )
		{
			this.filter = filter;
		}

		public override string ToString()
		{
			return filter.Name;
		}
	}

	/// <summary>
	/// One probe type: identity strings, the names of its reporter dye and quencher, and its own
	/// auto-exposure targets. It is read by LoadProbeDefinitions and written by WriteToGXDElement
	/// using the same attribute names.
	/// </summary>
	public class ProbeDefinition
	{
		private string name = "Probe";
		private string description = "";
		private string referenceID = "";
		private string barcode = "";

		public string DyeName = "";
		public string QuencherName = "";

		/// <summary>
		/// This is a public struct field, not a property, so callers can assign its members in
		/// place, as in probe.Exposure.dDefaultExposureTime = x. Through a property that assignment
		/// would not compile.
		/// </summary>
		public	DefaultAutoExposure Exposure;
		
		/// <summary>
		/// These defaults (time 2, lower 5, desired 15, upper 25) satisfy
		/// DefaultAutoExposure.IsValid, so a new probe passes that check.
		/// </summary>
		public ProbeDefinition()
		{
			Exposure.dDefaultExposureTime = 2.0d;
			Exposure.dTargetInitialDesiredIntensity = 15.0d;
			Exposure.dTargetInitialLowerIntensity = 5.0d;
			Exposure.dTargetInitialUpperIntensity = 25.0d;
		}
		/// <summary>
		/// Reads probeType.ReporterDye.Name and probeType.quencher.Name, so both of those must be
		/// set. The exposure struct starts at zeros and every member is then assigned.
		/// </summary>
		public ProbeDefinition( ProbeType probeType )
		{
			this.Name = probeType.Name;
			this.ReferenceID = probeType.ReferenceID;
			this.Description = probeType.Description;
			this.Barcode = probeType.Barcode;

			this.DyeName = probeType.ReporterDye.Name;
			this.QuencherName = probeType.quencher.Name;
			this.Exposure.dDefaultExposureTime = probeType.dDefaultExposureTime;
			this.Exposure.dTargetInitialUpperIntensity = probeType.dTargetInitialUpperIntensity;
			this.Exposure.dTargetInitialDesiredIntensity = probeType.dTargetInitialDesiredIntensity;
			this.Exposure.dTargetInitialLowerIntensity = probeType.dTargetInitialLowerIntensity;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// A null element throws before anything is written. The doubles are formatted with
		/// ToString. The two comments are added to the element each time it is written.
		/// </summary>
		public void WriteToGXDElement( GXDElement elem )
		{
			if(elem == null) throw new GXDException("Failed to create element");

			elem.SetAttribute("Name", Name, true);
			elem.SetAttribute("ReferenceID", ReferenceID, true);
			elem.SetAttribute("Description", Description, true);
			elem.SetAttribute("Barcode", Barcode, true);
			elem.SetAttribute("ReporterDye", DyeName, true);
			elem.SetAttribute("Quencher", QuencherName, true);
			elem.SetAttribute("dDefaultExposureTime", Exposure.dDefaultExposureTime.ToString(), true);
			elem.SetAttribute("dTargetInitialUpperIntensity", Exposure.dTargetInitialUpperIntensity.ToString(), true);
			elem.SetAttribute("dTargetInitialDesiredIntensity", Exposure.dTargetInitialDesiredIntensity.ToString(), true);
			elem.SetAttribute("dTargetInitialLowerIntensity", Exposure.dTargetInitialLowerIntensity.ToString(), true);
					
			elem.AddComment( new Comment( "The Target intensity is defined as a percentage of the camera dynamic range.  The upper and lower target intensity is used to determine the exposure time" ) );
			elem.AddComment( new Comment( "For example, if the camera is 16 bit, Target intensity 50 means 65536/2." ) );				
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}
		public string ReferenceID
		{
			get
			{
				return referenceID;
			}
			set
			{
				referenceID = value;
			}
		}
		public string Barcode
		{
			get
			{
				return barcode;
			}
			set
			{
				barcode = value;
			}
		}
	}

	/// <summary>
	/// One dye with its identity strings, wavelengths, optional filter settings and exposure ratio.
	/// It is the base of QuencherDefinition. The -1 defaults carry the meanings given in the field
	/// comments and are written out unchanged when not set.
	/// </summary>
	public class DyeDefinition
	{							  
		private string name = "Dye";
		private string description = "";
		private string referenceID = "";
		private string barcode = "";
		private bool   bCanBeUsedAsPassiveReference = false;
		private double dEmissionWaveLength = -1;
		private double dExcitationWaveLength = -1;
		private double dEmissionFilterWaveLength = -1;  // -1 indicates ANY
		private double dEmissionFilterWaveBandwidth = -1;  // -1 indicates SAME as the target dye
		/// <summary>
		/// This default of 1 is what remains when LoadDyeDefinitions finds no ExposureRatio60To20
		/// attribute.
		/// </summary>
		private double dExposureRatio60To20 = 1d;
		private double dExcitationFilterWaveLength = -1;  // -1 indicates ANY
		private double dExcitationFilterWaveBandwidth = -1;  // -1 indicates SAME as the target dye

		public DyeDefinition()
		{
		}
		/// <summary>
		/// Copies each field of the given Dye. Note that d60To20ExposureRatio feeds
		/// ExposureRatio60To20.
		/// </summary>
		public DyeDefinition( Dye dye )
		{
			this.Name = dye.Name;
			this.ReferenceID = dye.ReferenceID;
			this.Description = dye.Description;
			this.Barcode = dye.Barcode;
			this.EmissionWaveLength = dye.dEmissionWaveLength;
			this.ExcitationWaveLength = dye.dExcitationWaveLength;
			this.EmissionFilterWaveLength = dye.dEmissionFilterWaveLength;
			this.EmissionFilterWaveBandwidth = dye.dEmissionFilterWaveBandwidth;
			this.ExcitationFilterWaveLength = dye.dExcitationFilterWaveLength;
			this.ExcitationFilterWaveBandwidth = dye.dExcitationFilterWaveBandwidth;
			this.CanBeUsedAsPassiveReference = dye.bCanBeUsedAsPassiveReference;
			this.ExposureRatio60To20 = dye.d60To20ExposureRatio;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// The attribute names match what LoadDyeDefinitions reads. The filter bandwidth properties
		/// are stored under "EmissionFilterBandwidth" and "ExcitationFilterBandwidth". The bool is
		/// written through ToString as "True" or "False".
		/// </summary>
		public virtual void WriteToGXDElement( GXDElement elem )
		{
			if(elem == null) throw new GXDException("Failed to create element");

			elem.SetAttribute("Name", name, true);
			elem.SetAttribute("ReferenceID", referenceID, true);
			elem.SetAttribute("Description", description, true);
			elem.SetAttribute("Barcode", barcode, true);
			elem.SetAttribute("EmissionWaveLength", EmissionWaveLength.ToString(), true);
			elem.SetAttribute("ExcitationWaveLength", ExcitationWaveLength.ToString(), true);
			elem.SetAttribute("EmissionFilterWaveLength", EmissionFilterWaveLength.ToString(), true);
			elem.SetAttribute("EmissionFilterBandwidth", EmissionFilterWaveBandwidth.ToString(), true);
			elem.SetAttribute("ExcitationFilterWaveLength", ExcitationFilterWaveLength.ToString(), true);
			elem.SetAttribute("ExcitationFilterBandwidth", ExcitationFilterWaveBandwidth.ToString(), true);
			elem.SetAttribute("bCanBeUsedAsPassiveReference", CanBeUsedAsPassiveReference.ToString(), true);
			elem.SetAttribute("ExposureRatio60To20", ExposureRatio60To20.ToString(), true);
			
			elem.AddComment( new Comment( "Filter Information is optional, -1: indicates Filter is selected by Application algorithm" ) );
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}
		public string ReferenceID
		{
			get
			{
				return referenceID;
			}
			set
			{
				referenceID = value;
			}
		}
		public string Barcode
		{
			get
			{
				return barcode;
			}
			set
			{
				barcode = value;
			}
		}
		public double EmissionWaveLength
		{
			get
			{
				return dEmissionWaveLength;
			}
			set
			{
				dEmissionWaveLength = value;
			}
		}
		public double ExcitationWaveLength
		{
			get
			{
				return dExcitationWaveLength;
			}
			set
			{
				dExcitationWaveLength = value;
			}
		}
		public bool CanBeUsedAsPassiveReference
		{
			get
			{
				return bCanBeUsedAsPassiveReference;
			}
			set
			{
				bCanBeUsedAsPassiveReference = value;
			}
		}
		public double EmissionFilterWaveLength
		{
			get
			{
				return dEmissionFilterWaveLength;
			}
			set
			{
				dEmissionFilterWaveLength = value;
			}
		}
		public double EmissionFilterWaveBandwidth
		{
			get
			{
				return dEmissionFilterWaveBandwidth;
			}
			set
			{
				dEmissionFilterWaveBandwidth = value;
			}
		}
		public double ExposureRatio60To20
		{
			get
			{
				return dExposureRatio60To20;
			}
			set
			{
				dExposureRatio60To20 = value;
			}
		}
		public double ExcitationFilterWaveLength
		{
			get
			{
				return dExcitationFilterWaveLength;
			}
			set
			{
				dExcitationFilterWaveLength = value;
			}
		}
		public double ExcitationFilterWaveBandwidth
		{
			get
			{
				return dExcitationFilterWaveBandwidth;
			}
			set
			{
				dExcitationFilterWaveBandwidth = value;
			}
		}
	}


	/// <summary>
	/// Reuses the dye fields and adds EmissionType. Its loader and its writer both skip the
	/// inherited passive reference flag and exposure ratio, so those keep their defaults after a
	/// reload.
	/// </summary>
	public class QuencherDefinition : DyeDefinition
	{
		private bool bEmissionType = false;

		public QuencherDefinition() : base()
		{
		}
		/// <summary>
		/// Copies each field of the given Quencher, using the same setters as the dye copy plus
		/// EmissionType.
		/// </summary>
		public QuencherDefinition( Quencher quencher) : base()
		{
			this.Name = quencher.Name;
			this.ReferenceID = quencher.ReferenceID;
			this.Description = quencher.Description;
			this.Barcode = quencher.Barcode;
			this.EmissionWaveLength = quencher.dEmissionWaveLength;
			this.ExcitationWaveLength = quencher.dExcitationWaveLength;
			this.EmissionFilterWaveLength = quencher.dEmissionFilterWaveLength;
			this.EmissionFilterWaveBandwidth = quencher.dEmissionFilterWaveBandwidth;
			this.ExcitationFilterWaveLength = quencher.dExcitationFilterWaveLength;
			this.ExcitationFilterWaveBandwidth = quencher.dExcitationFilterWaveBandwidth;
			this.EmissionType = quencher.bEmissionType;
		}
        
		/// <summary>
		/// Replaces the base writer with one that writes bEmissionType and the wavelength and
		/// filter values, matching what LoadQuencherDefinitions reads.
		/// </summary>
		public override void WriteToGXDElement( GXDElement elem )
		{
			if(elem == null) throw new GXDException("Failed to create element");

			elem.SetAttribute("Name", Name, true);
			elem.SetAttribute("ReferenceID", ReferenceID, true);
			elem.SetAttribute("Description", Description, true);
			elem.SetAttribute("Barcode", Barcode, true);
			elem.SetAttribute("bEmissionType", EmissionType.ToString(), true);
			elem.SetAttribute("EmissionWaveLength", EmissionWaveLength.ToString(), true);
			elem.SetAttribute("ExcitationWaveLength", ExcitationWaveLength.ToString(), true);
			elem.SetAttribute("EmissionFilterWaveLength", EmissionFilterWaveLength.ToString(), true);
			elem.SetAttribute("EmissionFilterBandwidth", EmissionFilterWaveBandwidth.ToString(), true);
			elem.SetAttribute("ExcitationFilterWaveLength", ExcitationFilterWaveLength.ToString(), true);
			elem.SetAttribute("ExcitationFilterBandwidth", ExcitationFilterWaveBandwidth.ToString(), true);
			
			elem.AddComment( new Comment( "The filter information is needed is bEmissionType is true.  Need to be filled for the immediate future" ) );
		}
	
		public bool EmissionType
		{
			get
			{
				return bEmissionType;
			}
			set
			{
				bEmissionType = value;
			}
		}
	}

	/// <summary>
	/// Holds the exposure time and the three target intensities used both as the global default and
	/// per probe type. As a value type, assigning it copies all four numbers, and an unset instance
	/// is all zeros, which fails IsValid.
	/// </summary>
	public struct DefaultAutoExposure
	{
		public double dDefaultExposureTime;
		public double dTargetInitialUpperIntensity;
		public double dTargetInitialDesiredIntensity;
		public double dTargetInitialLowerIntensity;

		/// <summary>
		/// Requires a positive exposure time, upper and lower values each from 1 to 99, and desired
		/// strictly between lower and upper. The last rule also forces lower to be below upper. For
		/// example, lower 30, desired 20 and upper 50 fail because 20 &lt;= 30.
		/// </summary>
		public bool IsValid()
		{
			if( dDefaultExposureTime <= 0 )
				return false;
			if(	dTargetInitialUpperIntensity < 1 ||
				dTargetInitialUpperIntensity > 99 )
				return false;
			if(	dTargetInitialLowerIntensity < 1 ||
				dTargetInitialLowerIntensity > 99 )
				return false;
			if( dTargetInitialDesiredIntensity <= dTargetInitialLowerIntensity ||
				dTargetInitialDesiredIntensity >= dTargetInitialUpperIntensity )
				return false;
			return true;
		}
	}













	/// 
	/// Name-value pair class
	/// 
	public class GXDAttribute
	{
		/// <summary>
		/// A name and a value, each defaulting to an empty string.
		/// </summary>
		private string name = "";
		private string value = "";

		///////////////////////////////////////////////////////////////////////
		// 
		/// Default Constructor
		///
		public GXDAttribute()
		{
		}

		///////////////////////////////////////////////////////////////////////
		// 
		/// Constructor with name and value set
		/// 
		public GXDAttribute(string name, string value)
		{
			this.name=name;
			this.value=value;
		}

		///////////////////////////////////////////////////////////////////////
		/// 
		/// Name
		/// 
		public string Name
		{
			get {return name;} 
			set {name = value;}
		}

		/// 
		/// Value
		/// 
		public string Value
		{
			get {return value;} 
			set {this.value = value;}
		}
	}

	/// 
	/// A class for structure defining a comment which should be placed 
	/// in an xml file. All xml comments are of form <!- "comment" ->
	/// 
	public class Comment
	{
		/// <summary>
		/// The text given to GXDElement.AddComment when definitions are written.
		/// </summary>
		private string value = "";


		///////////////////////////////////////////////////////////////////////
		/// 
		/// Constructor with value set
		/// 
		/// <param name="value">Comment to be placed in a file</param>
		public Comment( string value )
		{
			this.value = value;
		}
	
		/// 
		/// Value
		/// 
		public string Value
		{
			get {return value;} 
			set {this.value=value;}
		}

	}

}
