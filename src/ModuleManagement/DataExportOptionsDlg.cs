/*
 * Provides the "Results Export" page of an options dialog. It lets the user choose the export
 * folder (chip run folder or a user-specified path) and an optional command to run after export.
 * The constructor builds the controls and loads saved ExportDataPrefs values into them with change
 * notification suppressed. Each later edit runs the matching validator, which shows errors on the
 * text boxes through the error provider, then marks the page dirty and raises PageChangedEvent.
 * Apply or OK validates again, copies the control values into the preferences, writes them to the
 * registry and raises PageChangesAppliedEvent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Pelmemex.VelnoRia.Common;
using ModuleManagement.Interfaces;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;


namespace ModuleManagement
{
    public partial class DataExportOptionsDlg : UserControl, IOptionsDialogPage
    {
        // Folder options
        private const string strChipRunFolder = "Chip Run Folder";
        /// <summary>
        /// Items are added to the combo box in this order, so index 0 means the chip run folder and
        /// index 1 the user folder. UpdateOutputFolder, the validators and UpdateData all depend on
        /// these indexes.
        /// </summary>
        private const string strUserDefinedFolder = "User Specified Folder";

        /// <summary>
        /// Both name checks reject strings of this length or longer, so the longest accepted path
        /// is 259 characters.
        /// </summary>
        private const int MAX_PATH = 260;

        // Export Preferences
        private Pelmemex.VelnoRia.Common.ExportDataPrefs exportDataPrefs = new ExportDataPrefs();
        /// <summary>
        /// Set by any notified edit after loading, and cleared only by a successful apply.
        /// </summary>
        private bool bIsDirty;
        /// <summary>
        /// True while Initialize fills the controls, so the TextChanged events that loading fires
        /// do not mark the page dirty.
        /// </summary>
        private bool initializing;
        
        public DataExportOptionsDlg()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because it fills the controls that call
            // creates.
            Initialize();
        }

        #region --- IOptionsDialogPage Members ---

        public virtual bool IsDirty() 
        { 
            return bIsDirty;
        }

        public string Group() 
        { 
            return "Output"; 
        }
        
        public string Label() 
        { 
            return "Results Export"; 
        }

        public System.Drawing.Image SmallImage() 
        { 
            // Both image methods return the first image-list entry, which the designer code loads
            // from resources.
            return imageList1.Images[0];
        }
        
        public System.Drawing.Image LargeImage() 
        { 
            return imageList1.Images[0]; 
        }

        public string Description() 
        { 
            return "Basic options for data export.";
        }

        public bool ShowDescription()
        {
            return false;
        }

        public bool OnButtonApply()
        {
            // On a validation failure nothing is saved, the page stays dirty and no event is
            // raised. The error provider already marks the failing field.
            if (!UpdateData())
            {
                return false;
            }
            
            bIsDirty = false;

            if (PageChangesAppliedEvent != null)
            {
                PageChangesAppliedEvent(this, new EventArgs());
            }

            return true;
        }

        public DialogResult OnButtonOK()
        { 
            // A failed apply is reported as Cancel.
            if (OnButtonApply())
            {
                return DialogResult.OK;
            }
            return DialogResult.Cancel;
        }

        public void OnButtonCancel()
        {
        }

        public event OptionsPageChangedEventHandler PageChangedEvent;
        public event OptionsPageChangesAppliedEventHandler PageChangesAppliedEvent;
        #endregion

        #region --- Event Handlers --- 
        private void usePostExportCommandCheckBox_Click(object sender, EventArgs e)
        {
            // The designer turns AutoCheck off, so this handler toggles the box itself, then
            // enables the group box and revalidates the command.
            usePostExportCommandCheckBox.Checked = !usePostExportCommandCheckBox.Checked;
            postExportCommandGroupBox.Enabled = usePostExportCommandCheckBox.Checked;
            ValidatePostExportCommand();
            OnChangeNotify();
        }

        private void commandOpenFileBrowserButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Command Files (*.*)|*.*";
            fileDialog.Title = "Open Command File";
            fileDialog.FileName = "";

            string initialDirectory = GetInitialDirectory();
            // The stored directory is used only if it passes IsValidDirectoryName. Otherwise the
            // dialog opens at its default location.
            if (!String.IsNullOrEmpty(initialDirectory) && IsValidDirectoryName(initialDirectory))
            {
                fileDialog.InitialDirectory = initialDirectory;
            }

            DialogResult result = fileDialog.ShowDialog();
            
            if (result == DialogResult.OK)
            {
                // Setting Text also raises commandTextBox_TextChanged, which validates and
                // notifies as well.
                commandTextBox.Text = fileDialog.FileName;
                ValidatePostExportCommand();
                OnChangeNotify();
            }
        }

        private void commandTextBox_TextChanged(object sender, EventArgs e)
        {
            ValidatePostExportCommand();
            OnChangeNotify();
        }

        private void argumentsRichTextBox_TextChanged(object sender, EventArgs e)
        {
            // The arguments are free text and are never validated.
            OnChangeNotify();
        }

        private void comboBox1_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // SelectionChangeCommitted fires for user choices, not for SelectedIndex set in code.
            // The path controls are enabled or disabled before validation, which reads the same
            // index.
            UpdateOutputFolder();
            ValidateExportFolderPath();
            OnChangeNotify();
        }

        private void buttonBrowseFolder_Click(object sender, EventArgs e)
        {
            // Seeds the browser with the current path so it opens there.
            folderBrowserDialog1.SelectedPath = textFolderPath.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                textFolderPath.Text = folderBrowserDialog1.SelectedPath;
                ValidateExportFolderPath();
                OnChangeNotify();
            }
        }

        private void textFolderPath_TextChanged(object sender, EventArgs e)
        {
            ValidateExportFolderPath();
            OnChangeNotify();
        }

        private void promptCheckBox_Click(object sender, EventArgs e)
        {
            OnChangeNotify();
        }
        #endregion

        #region --- Helper Functions ---
        private void OnChangeNotify()
        {
            // During loading, edits are ignored completely: no dirty flag and no event.
            if (initializing)
            {
                return;
            }

            bIsDirty = true;
            if (PageChangedEvent != null)
            {
                PageChangedEvent(this, new EventArgs());
            }
        }
        
        private void Initialize()
        {
            initializing = true;

            InitializeExportFolder();
            InitializePostExportCommand();
            
            // Validating at load time shows errors for saved values that are already invalid, such
            // as a command file that no longer exists.
            ValidateAllInputs();

            initializing = false;
        }

        private void InitializeExportFolder()
        {
            // Populate combobox with options
            comboBox1.Items.Add(strChipRunFolder);
            comboBox1.Items.Add(strUserDefinedFolder);
            // Index 0 is selected first so the combo box always has a selection. It is switched to
            // 1 when the saved preference is user-defined.
            comboBox1.SelectedIndex = 0;

            if (exportDataPrefs.UserDefined)
            {
                comboBox1.SelectedIndex = 1;
            }

            // The user path is loaded even when the chip run folder is chosen, so it is kept and
            // saved back.
            textFolderPath.Text = exportDataPrefs.ExportUserPath;

            UpdateOutputFolder();
        }
    
        private void UpdateOutputFolder()
        {
            // -1 means nothing is selected, so the controls are left as they are.
            if (comboBox1.SelectedIndex < 0)
            {
                return;
            }
            if (comboBox1.SelectedIndex == 0)
            {
                textFolderPath.Enabled = false;
                buttonBrowseFolder.Enabled = false;
                labelUserSpecified.Enabled = false;
            }
            else
            {
                textFolderPath.Enabled = true;
                buttonBrowseFolder.Enabled = true;
                labelUserSpecified.Enabled = true;
            }
        }

        private void InitializePostExportCommand()
        {
            usePostExportCommandCheckBox.Checked = exportDataPrefs.UsePostExportCommand;
            // Enables or disables the command group to match the saved flag, the same way the
            // click handler does.
            postExportCommandGroupBox.Enabled = usePostExportCommandCheckBox.Checked;
            commandTextBox.Text = exportDataPrefs.CommandFilePath;
            argumentsRichTextBox.Text = exportDataPrefs.Arguments;
            promptCheckBox.Checked = exportDataPrefs.PromptForConfirmation;
        }
    
        /// <summary>
        /// Validation runs first, so invalid input never reaches the preferences or the registry.
        /// </summary>
        private bool UpdateData()
        {
            if (!ValidateAllInputs())
            {
                return false;
            }

            // Output Folder
            exportDataPrefs.UserDefined = (comboBox1.SelectedIndex == 1);
            exportDataPrefs.ExportUserPath = textFolderPath.Text;

            // Post Export Command
            exportDataPrefs.UsePostExportCommand = usePostExportCommandCheckBox.Checked;
            exportDataPrefs.CommandFilePath = commandTextBox.Text;
            exportDataPrefs.Arguments = argumentsRichTextBox.Text;
            exportDataPrefs.PromptForConfirmation = promptCheckBox.Checked;

            // Writes every field, including ones the user did not change.
            exportDataPrefs.WriteToRegistry();
            return true;
        }
    
        private bool ValidateAllInputs()
        {
            bool bResult = true;

            bResult = ValidateExportFolderPath();
            // &= is used instead of a short-circuit operator, so the command check always runs.
            // That way both fields show their errors even when the folder path has already failed.
            bResult &= ValidatePostExportCommand();

            return bResult;
        }

        private bool ValidateExportFolderPath()
        {
            bool isValid = true;

            // Assume ok to start
            errorProvider1.SetError(textFolderPath, string.Empty);
            
            // Only a user-specified folder is checked, and it goes through the filename checks.
            // With the chip run folder the result is always valid, and the line above has cleared
            // any earlier error.
            if (comboBox1.SelectedIndex == 1)
            {
                if (string.IsNullOrEmpty(textFolderPath.Text))
                {
                    errorProvider1.SetError(textFolderPath, "Please enter an export file name.");
                    isValid = false;
                }
                else if (!IsValidFilename(textFolderPath.Text))
                {
                    errorProvider1.SetError(textFolderPath, "Illegal export file name.");
                    isValid = false;
                }
                else
                {
                    errorProvider1.SetError(textFolderPath, string.Empty);
                }
            }

            return isValid;
        }

        private bool ValidatePostExportCommand()
        {
            bool isValid = true;

            // Assume ok to start
            errorProvider1.SetError(commandTextBox, string.Empty);
            
            // With the post-export command off, the command box passes whatever it holds.
            if (usePostExportCommandCheckBox.Checked)
            {
                if (string.IsNullOrEmpty(commandTextBox.Text))
                {
                    errorProvider1.SetError(commandTextBox, "Please select a command File.");
                    isValid= false;
                }
                else if (!IsValidFilename(commandTextBox.Text))
                {
                    errorProvider1.SetError(commandTextBox, "Illegal command filename.");
                    isValid = false;
                }
                else if (!File.Exists(commandTextBox.Text))
                {
                    // The file's existence is tested last, and only for a name that passed the
                    // syntax checks.
                    errorProvider1.SetError(commandTextBox, "Selected command file doesn't exist.");
                    isValid = false;
                }
                else
                {
                    errorProvider1.SetError(commandTextBox, string.Empty);
                }
            }

            return isValid;
        }

        private string GetInitialDirectory()
        {
            string directory = string.Empty;

            // If the registry value is missing, an empty string is returned, which the caller
            // treats as no initial directory.
            if (RegistryAccess.GetValue(RegistryAccess.ExportCommandDirectory, out directory))
            {
                return directory;
            }

            return string.Empty;
        }

        private bool IsValidFilename(string filePath)
        {
            int len = MAX_PATH;

            // Rejects null, empty, and 260 or more characters.
            if (filePath == null || filePath.Length == 0 || filePath.Length >= len)
            {
                return false;
            }
            // Check for illegal chars
            if (filePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            // Additional checks
            if (filePath.IndexOf('?') >= 0 || filePath.IndexOf('*') >= 0)
            {
                // Path.GetInvalidPathChars does not include the wildcards ? and *, so they are
                // checked separately.
                return false;
            }
            
            // Allows a colon only as a drive-letter prefix. "C:\data\run.txt" passes, while
            // "C:\a:b" and "\data:x" fail.
            const string colonPattern = @"^([a-zA-Z]:)?[^:]+$";
            if (!Regex.IsMatch(filePath, colonPattern))
            {
                return false;
            }

            // GetFileNameWithoutExtension instead of GetFileName to discover reserved file
            // names independently of their extension (e.g. "com1.com1")
            string filenameWithoutPath = Path.GetFileNameWithoutExtension(filePath);
            if (filenameWithoutPath != null)
            {
                // Upper-casing makes the reserved-name comparisons case-insensitive, so "con" is
                // caught as well.
                filenameWithoutPath = filenameWithoutPath.ToUpperInvariant();
            }

            // Check for a reserved name.
            if (filenameWithoutPath == "CON" ||
               filenameWithoutPath == "PRN" ||
               filenameWithoutPath == "AUX" ||
               filenameWithoutPath == "NUL")
            {
                return false;
            }

            // COM or LPT followed by exactly one digit is rejected. "LPT1" and "com3.txt" fail.
            // "COM10" and "COMX" pass, because of the length or the fourth character.
            bool b1 = filenameWithoutPath.StartsWith("COM") || filenameWithoutPath.StartsWith("LPT");
            // '\0' stands in when the name is not exactly four characters, and Char.IsDigit('\0')
            // is false.
            char c = (filenameWithoutPath.Length == 4) ? filenameWithoutPath[3] : '\0';
            bool b2 = Char.IsDigit(c);
            if (b1 && b2)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Applies the same syntax checks as IsValidFilename, but no reserved-name check, and also
        /// requires a slash.
        /// </summary>
        private bool IsValidDirectoryName(string directoryName)
        {
            int len = MAX_PATH;

            if (directoryName == null || directoryName.Length == 0 || directoryName.Length >= len)
            {
                return false;
            }
            // Check for illegal chars
            if (directoryName.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            // Additional checks
            if (directoryName.IndexOf('?') >= 0 || directoryName.IndexOf('*') >= 0)
            {
                return false;
            }

            const string colonPattern = @"^([a-zA-Z]:)?[^:]+$";
            if (!Regex.IsMatch(directoryName, colonPattern))
            {
                return false;
            }
            // For example, "C:" fails and "C:\" passes.
            if (directoryName.IndexOfAny(new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }) == -1)
            {	// A directory-name must have at least on back- or forward-slash in it.
                return false;
            }
            if (directoryName.Trim(' ').Length == 0)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
