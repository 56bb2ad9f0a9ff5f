// Example: the instrument side's data read through the library. The Logger gets one FileLogWriter (configuration
// key "path", with "@SessionLogName" for the session's file name) writing into the data folder's Log/; then the system
// configuration (SystemConfig/<registry name>.xml, read by SystemConfigManager.ReadSystemParameters, and the heater
// calibration beside it), ParametersManager's filter table, the chemistry data (ApplicationData/General/AppData.XML,
// through AppDataCollection), an application template, the assay database and a colour scheme are read and printed.
// What those classes log (a missing file, a value they cannot read) lands in the log file.
// Usage: mono Pelmemex.VelnoRia.SystemDataExample.exe [data folder]   (the folder holding SystemConfig/ and
// ApplicationData/; without it, the shipped one two folders above the exe)
using System;
using System.IO;
using Logger;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.Systems;
using HardwareCalibrationConfiguration = Systems.SystemConfigManager.HardwareCalibrationConfiguration;

namespace Pelmemex.VelnoRia.Examples
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
            XML_FILE_PATH.ApplicationFolderPath = DATA_FILE_PATH.ApplicationFolderPath = folder;
            // The registry key of the programs (App.xml), whose SystemConfigFileName names the system configuration.
            RegistryAccess.ApplicationKey = "VelnoRia";

            ConfigurationDictionary config = new ConfigurationDictionary();
            config["path"] = XML_FILE_PATH.LogFilePathName + "@SessionLogName";
            FileLogWriter writer = Logger.Logger.CreateWriter<FileLogWriter>(config);
            writer.IsGlobalActive = true;
            Console.WriteLine("Data folder: {0}", folder);
            Console.WriteLine("Log file: {0}{1}", XML_FILE_PATH.LogFilePathName, Logger.Logger.SessionLogName);
            bool ok = true;

            // SystemConfigManager takes the folder above the current one as the application folder (the program runs
            // in its bin folder); the log folder the writer made stands in for that.
            Directory.SetCurrentDirectory(XML_FILE_PATH.LogFilePathName);
            SystemConfigManager system = SystemConfigManager.GetSingleton();
            if (system.ReadSystemParameters() == 1)
            {
                SystemCamera camera = SystemCamera.GetSingleton();
                Console.WriteLine("System {0}: simulation {1}; camera {2} {3} ({4})", system.GetSystemID(),
                    SystemConfigManager.SystemSimulation.bSystemSimulationOn, camera.ManufactureName, camera.ModelName, camera.SerialNo);
                Console.WriteLine("Auto-exposure {0}, {1} to {2} s; auto-focus {3}", SystemConfigManager.AutoExposureControl.bAutoExposureON,
                    SystemConfigManager.AutoExposureControl.dMinimumExposureTime, SystemConfigManager.AutoExposureControl.dMaximumExposureTime,
                    SystemConfigManager.AutoFocusControl.bAutoFocusON);
                foreach (MonitorInput input in system.MonitorInputs)
                    Console.WriteLine("Monitor input {0} \"{1}\" ({2}): {3} to {4}, warning outside {5} to {6}", input.Type, input.Name,
                        input.NIPath, input.Min, input.Max, input.WarningMin, input.WarningMax);
            }
            else
                ok = Missing(XML_FILE_PATH.strSystemXmlFile);
            HardwareCalibrationConfiguration heater = HardwareCalibrationConfiguration.Load(XML_FILE_PATH.strSystemTCCalFile);
            if (heater != null)
                Console.WriteLine("Heater calibration: ambient {0}, chuck {1}, polynomial degree {2}, code {3}", heater.AmbientTemp,
                    string.Join("/", heater.ChuckTemps), heater.PolynomialDegree, heater.GetCode1());
            else
                ok = Missing(XML_FILE_PATH.strSystemTCCalFile);

            // ParametersManager's filters and image types are its own table; the file name it is given is not read.
            ParametersManager parameters = ParametersManager.GetSingleton();
            parameters.ImportParameters(XML_FILE_PATH.strSystemXmlFile);
            Console.WriteLine("Filters: excitation {0} ({1} s), emission {2}; {3} image types", parameters.ExFilterArray[2].FilterName,
                parameters.ExFilterArray[2].ExposureTime, parameters.EmFilterArray[2].FilterAlien, parameters.ImageTypeArray.Length);

            if (AppDataCollection.GetSingleton().RetrievePreDefinedAppData(false))
            {
                foreach (Dye dye in ChemistryData.DyeArray)
                    Console.WriteLine("Dye {0}: excitation {1} nm, emission {2} nm", dye.Name, dye.dExcitationWaveLength, dye.dEmissionWaveLength);
                foreach (ProbeType probe in ChemistryData.ProbeTypeArray)
                    Console.WriteLine("Probe type {0}: {1} with {2}, {3} s", probe.Name, probe.ReporterDye.Name, probe.quencher.Name, probe.dDefaultExposureTime);
            }
            else
                ok = Missing(XML_FILE_PATH.strAppDataXmlfile);

            string file = Path.Combine(DATA_FILE_PATH.DefaultApplicationTemplateDirectory, "TwoColourGenotyping.xml");
            ApplicationTemplate template = ApplicationTemplate.ReadFromFile(file);
            if (template != null)
                Console.WriteLine("Application template {0}: probe types {1}, {2} group(s)", template, template.GetProbeTypeSignature(), template.Groups.Count);
            else
                ok = Missing(file);

            file = Path.Combine(folder, "ApplicationData", "AssayDatabase", "AssayDatabase.xml");
            GenotypingAssayDatabase database = null;
            if (File.Exists(file))
                using (FileStream stream = File.OpenRead(file))
                    database = GenotypingAssayDatabase.ReadDatabase(file, stream, true, null, null);
            if (database != null)
                foreach (GenotypingAssay assay in database.entireAssayList)
                    Console.WriteLine("Assay {0}: alleles {1}/{2}, probe types {3}/{4}", assay.AssayName, assay.szAllele1Name, assay.szAllele2Name,
                        assay.szProbeType1Name, assay.szProbeType2Name);
            else
                ok = Missing(file);

            file = Path.Combine(folder, "ApplicationData", "ColorLookupScheme", "Default.xml");
            ColorLookupScheme scheme = ColorLookupScheme.ReadFromFile(file);
            if (scheme != null)
                foreach (ColorLookupScheme.ColorLookupSchemeVariable variable in scheme.ColorVariables)
                    Console.WriteLine("Colour {0}: {1}", variable.Name, variable.Color.color.Name);
            else
                ok = Missing(file);

            Logger.Logger.Close();
            Console.WriteLine(ok ? "All read." : "Not all read; the log file holds what the library logged.");
            return ok ? 0 : 1;
        }

        // SystemConfigManager and AppDataCollection log why; the heater calibration, template, database and scheme
        // readers only give null.
        private static bool Missing(string file)
        {
            Console.WriteLine("Could not read {0}", file);
            return false;
        }
    }
}
