/*
 * Keeps the data export preferences in memory and mirrors them to the registry through
 * RegistryAccess. The constructor loads the stored values, each property setter writes its new
 * value at once, and WriteToRegistry writes them all together. Two keys come from
 * RegistryAccess.DataExportKeys, and the post-export command keys are named after the private enum
 * members. Loading or setting the command path also recomputes the initial directory and stores it
 * under RegistryAccess.ExportCommandDirectory.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    public class ExportDataPrefs
    {
        /// <summary>
        /// Enum.GetName on these members gives the registry value names, e.g. "CommandFilePath", so
        /// renaming a member changes which value is read and written.
        /// </summary>
        enum UsePostExportCommandKeys
        {
            UsePostExportCommand,
            CommandFilePath,
            Arguments,
            PromptForConfirmation
        }

        string exportUserPath = string.Empty;
        /// <summary>
        /// Fallback directory that UpdateInitialDirectoryToRegistry uses when no command path
        /// applies.
        /// </summary>
        string defaultPath = XML_FILE_PATH.AppDataPath;
        bool userDefined;
        
        string initialDirectory = string.Empty;
        string commandFilePath = string.Empty;
        string arguments = string.Empty;
        string exportCommand = string.Empty;
        bool usePostExportCommand;
        /// <summary>
        /// Stays true when no stored value is found, because ReadFromRegistry overwrites it only
        /// when the key read succeeds.
        /// </summary>
        bool promptForConfirmation = true;        
        
        public bool UserDefined
        {
            get { return userDefined; }
            set
            {
                userDefined = value;
                // The bool goes to RegistryAccess as is, unlike the post-export flags, which are
                // written as text.
                RegistryAccess.SetValue(RegistryAccess.DataExportKeys.Userdefined.ToString(), userDefined);
            }
        }
        
        public string ExportUserPath
        {
            get { return exportUserPath; }
            set
            {
                exportUserPath = value;
                RegistryAccess.SetValue(RegistryAccess.DataExportKeys.ExportUserPath.ToString(), exportUserPath);
            }
        }
        
        public bool UsePostExportCommand
        {
            get { return usePostExportCommand; }
            set
            {
                usePostExportCommand = value;
                string name = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.UsePostExportCommand);
                // Stored as the text "True" or "False", which ReadFromRegistry matches exactly.
                string setValue = usePostExportCommand ? "True" : "False";
                RegistryAccess.SetValue(name, setValue);
            }
        }
        
        public string CommandFilePath
        {
            get { return commandFilePath; }
            set
            {
                commandFilePath = value;
                string name = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.CommandFilePath);
                RegistryAccess.SetValue(name, commandFilePath);
                UpdateInitialDirectoryToRegistry();
            }
        }
        
        public string Arguments
        {
            get { return arguments; }
            set
            {
                arguments = value;
                string name = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.Arguments);
                RegistryAccess.SetValue(name, arguments);
            }
        }
        
        public string ExportCommand
        {
            // Rebuilt from the path and arguments on every read; e.g. "post.exe" and "-q" give
            // "post.exe -q", and empty arguments leave a trailing space.
            get
            {
                exportCommand = commandFilePath + " " + arguments;
                return exportCommand;
            }
        }
       
        public bool PromptForConfirmation
        {
            get { return promptForConfirmation; }
            set
            {
                promptForConfirmation = value;
                string name = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.PromptForConfirmation);
                string setValue = promptForConfirmation ? "True" : "False";
                RegistryAccess.SetValue(name, setValue);
            }
        }

        public ExportDataPrefs()
        {
            ReadFromRegistry();
        }

        public void ReadFromRegistry()
        {
            RegistryAccess.GetValue(RegistryAccess.DataExportKeys.Userdefined.ToString(), out userDefined);
            RegistryAccess.GetValue(RegistryAccess.DataExportKeys.ExportUserPath.ToString(), out exportUserPath);
            
            string keyValue = string.Empty;
            string keyName = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.UsePostExportCommand);
            // Each key is applied only when GetValue reports success, so a missing key keeps the
            // field's initial value; any stored text other than "True" reads as false.
            if (RegistryAccess.GetValue(keyName, out keyValue))
            {
                usePostExportCommand = (keyValue == "True");
            }
            
            keyValue = string.Empty;
            keyName = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.CommandFilePath);
            if (RegistryAccess.GetValue(keyName, out keyValue))
            {
                commandFilePath = keyValue;
            }

            // Runs after both usePostExportCommand and commandFilePath are loaded, since the
            // directory is derived from them, so even a plain read writes the directory back to
            // the registry.
            UpdateInitialDirectoryToRegistry();

            keyValue = string.Empty;
            keyName = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.Arguments);
            if (RegistryAccess.GetValue(keyName, out keyValue))
            {
                arguments = keyValue;
            }
            
            keyValue = string.Empty;
            keyName = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.PromptForConfirmation);
            if (RegistryAccess.GetValue(keyName, out keyValue))
            {
                promptForConfirmation = (keyValue == "True");
            }
        }
        
        /// <summary>
        /// Writes every field under the same names and in the same formats the setters use,
        /// including the derived initial directory.
        /// </summary>
        public void WriteToRegistry()
        {
            RegistryAccess.SetValue(RegistryAccess.DataExportKeys.Userdefined.ToString(), userDefined);
            RegistryAccess.SetValue(RegistryAccess.DataExportKeys.ExportUserPath.ToString(), exportUserPath);
            
            string name = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.UsePostExportCommand);
            if (usePostExportCommand)
            {
                RegistryAccess.SetValue(name, "True");
            }
            else
            {
                RegistryAccess.SetValue(name, "False");
            }
            
            name = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.CommandFilePath);
            RegistryAccess.SetValue(name, commandFilePath);
            UpdateInitialDirectoryToRegistry();
            
            name = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.Arguments);
            RegistryAccess.SetValue(name, arguments);
            
            name = Enum.GetName(typeof(UsePostExportCommandKeys), UsePostExportCommandKeys.PromptForConfirmation);
            if (promptForConfirmation)
            {
                RegistryAccess.SetValue(name, "True");
            }
            else
            {
                RegistryAccess.SetValue(name, "False");
            }
        }
        
        /// <summary>
        /// Uses the command file's directory only when the command is enabled and a path is set,
        /// and defaultPath otherwise; e.g. "tools\post.exe" gives "tools", while a bare file name
        /// gives an empty directory from Path.GetDirectoryName.
        /// </summary>
        private void UpdateInitialDirectoryToRegistry()
        {
            initialDirectory = usePostExportCommand && !string.IsNullOrEmpty(commandFilePath) ? System.IO.Path.GetDirectoryName(commandFilePath) : defaultPath;
            RegistryAccess.SetValue(RegistryAccess.ExportCommandDirectory, initialDirectory);
        }
    }
}
