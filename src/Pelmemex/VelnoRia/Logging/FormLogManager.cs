/*
 * Shows log text in one shared tool window and can also append each message to a file. Callers use
 * the static AppendMessage, which fetches or creates the single form instance and passes the text
 * to UpdateLog, which moves onto the form's thread when needed. The log file path and the
 * log-to-file flag are static fields, shared by the constructor, the checkbox handler, the Load
 * handler and the two static properties. The Clear and Save buttons act on LogBase.LogMessage, not
 * on the text box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.Logging {
    public class FormLogManager:System.Windows.Forms.Form {
        private Button m_Btn_Clear;
        private Button m_Btn_Save;
        private RichTextBox m_RTB_Message;
        private SaveFileDialog m_saveFileDialog;
        /// <summary>
        /// Shared with LogToFile, which appends to whatever path this holds at the moment of each
        /// message.
        /// </summary>
        private static string m_StrLogFileName;
        static object instance = null;
        /// <summary>
        /// Can be set through IsLogToFile before the form exists; FormLogManager_Load reads it to
        /// lock the file controls.
        /// </summary>
        static bool m_bLogToFile = false;
        static object syncLock = new object();
        private Button button_BrowseFile;
        private TextBox textBox_LogFileName;
        private CheckBox checkBox_LogToFile;
        private Container components = null;

        public static string LogFileName {
            get {
                return m_StrLogFileName;
            }
            set {
                m_StrLogFileName = value;
            }
        }

        public static bool IsLogToFile {
            get {
                return m_bLogToFile;
            }
            set {
                m_bLogToFile = value;
            }
        }


        /// <summary>
        /// The first call builds the form inside syncLock, so two threads cannot both construct it;
        /// later calls return the same instance without taking the lock.
        /// </summary>
        public static FormLogManager GetSingleton() {
            //Double Check Lock

            //Initial Check on i_singleton for getting control 
            if (instance == null) {
                lock(syncLock){
                    //Second Check on i_singleton: Blocking other threads
                    if(instance ==null)
                        instance = new FormLogManager();
                }
            }
                return (FormLogManager)instance;
        }

        //Create a LogFile Name with the current Computer Name. 
        //Once it's created and has contents in the middle, the name of the file should not be
        //Changed until the LogManager is closed 
        //InitializeComponent() method is triggered by either this constructor, or some other 
        //constructors which may need to have different initializations.
        //For example, LogManager with LogFileName, Log Message or LogEnabled may be instantized
        //with either constructors.
       
        //One of the Drawbacks in Singleton is we don't have control over following construction process
        //Suggest that Log object should be linked as Member of each exeperiment, for example, as long as
        //object's instance is prepared for specific experiment
        public FormLogManager() {
            InitializeComponent();
            // The static path first holds only the log directory so that it can be created, then
            // the computer-name-based file name is appended; this overwrites any LogFileName set
            // before the first construction.
            m_StrLogFileName = XML_FILE_PATH.LogFilePathName;
                System.IO.Directory.CreateDirectory(m_StrLogFileName);
            m_StrLogFileName += Utilities.ComposeFileName(SystemInformation.ComputerName, "", "Log", Utilities.eTimeStamp.eTimeStampAtFront);
            
        } // end of LogManager constructor

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.m_RTB_Message = new System.Windows.Forms.RichTextBox();
            this.m_Btn_Clear = new System.Windows.Forms.Button();
            this.m_Btn_Save = new System.Windows.Forms.Button();
            this.m_saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.button_BrowseFile = new System.Windows.Forms.Button();
            this.textBox_LogFileName = new System.Windows.Forms.TextBox();
            this.checkBox_LogToFile = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_RTB_Message
            // 
            this.m_RTB_Message.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.m_RTB_Message.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_RTB_Message.Location = new System.Drawing.Point(0, 2);
            this.m_RTB_Message.Name = "m_RTB_Message";
            this.m_RTB_Message.Size = new System.Drawing.Size(243, 338);
            this.m_RTB_Message.TabIndex = 0;
            this.m_RTB_Message.Text = "";
            // 
            // m_Btn_Clear
            // 
            this.m_Btn_Clear.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.m_Btn_Clear.Location = new System.Drawing.Point(12, 391);
            this.m_Btn_Clear.Name = "m_Btn_Clear";
            this.m_Btn_Clear.Size = new System.Drawing.Size(75, 23);
            this.m_Btn_Clear.TabIndex = 1;
            this.m_Btn_Clear.Text = "Clear";
            this.m_Btn_Clear.Click += new System.EventHandler(this.m_Btn_Clear_Click);
            // 
            // m_Btn_Save
            // 
            this.m_Btn_Save.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.m_Btn_Save.Location = new System.Drawing.Point(158, 391);
            this.m_Btn_Save.Name = "m_Btn_Save";
            this.m_Btn_Save.Size = new System.Drawing.Size(75, 23);
            this.m_Btn_Save.TabIndex = 2;
            this.m_Btn_Save.Text = "Save";
            this.m_Btn_Save.Click += new System.EventHandler(this.m_Btn_Save_Click);
            // 
            // m_saveFileDialog
            // 
            this.m_saveFileDialog.DefaultExt = "txt";
            this.m_saveFileDialog.Filter = "Log files|*.log|All files|*.*";
            this.m_saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.SaveLogFile);
            // 
            // button_BrowseFile
            // 
            this.button_BrowseFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.button_BrowseFile.Location = new System.Drawing.Point(183, 341);
            this.button_BrowseFile.Name = "button_BrowseFile";
            this.button_BrowseFile.Size = new System.Drawing.Size(50, 23);
            this.button_BrowseFile.TabIndex = 5;
            this.button_BrowseFile.Text = "Browse";
            this.button_BrowseFile.Click += new System.EventHandler(this.button_BrowseFile_Click);
            // 
            // textBox_LogFileName
            // 
            this.textBox_LogFileName.Location = new System.Drawing.Point(12, 365);
            this.textBox_LogFileName.Name = "textBox_LogFileName";
            this.textBox_LogFileName.Size = new System.Drawing.Size(221, 20);
            this.textBox_LogFileName.TabIndex = 4;
            // 
            // checkBox_LogToFile
            // 
            this.checkBox_LogToFile.AutoSize = true;
            this.checkBox_LogToFile.Location = new System.Drawing.Point(12, 346);
            this.checkBox_LogToFile.Name = "checkBox_LogToFile";
            this.checkBox_LogToFile.Size = new System.Drawing.Size(79, 17);
            this.checkBox_LogToFile.TabIndex = 3;
            this.checkBox_LogToFile.Text = "Log To File";
            this.checkBox_LogToFile.UseVisualStyleBackColor = true;
            this.checkBox_LogToFile.CheckedChanged += new System.EventHandler(this.checkBox_LogToFile_CheckedChanged);
            // 
            // FormLogManager
            // 
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(245, 420);
            this.Controls.Add(this.button_BrowseFile);
            this.Controls.Add(this.textBox_LogFileName);
            this.Controls.Add(this.checkBox_LogToFile);
            this.Controls.Add(this.m_Btn_Save);
            this.Controls.Add(this.m_Btn_Clear);
            this.Controls.Add(this.m_RTB_Message);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "FormLogManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Log";
            this.Resize += new System.EventHandler(this.FormLogManager_Resize);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormLogManager_FormClosing);
            this.Load += new System.EventHandler(this.FormLogManager_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        //Print out to the text box
        public static void AppendMessage(string strMsg) {
            GetSingleton().UpdateLog(strMsg);

        }


        private delegate void UpdataLogCallback(string strMsg);

        private void UpdateLog(string strMsg) {

            //Update the text box

            if (this.m_RTB_Message.InvokeRequired) {
                UpdataLogCallback d = new UpdataLogCallback(UpdateLog);
                // Invoke runs UpdateLog again on the form's thread and blocks the caller until it
                // finishes, so messages keep the order in which they were logged.
                this.Invoke(d, new object[] { strMsg });
                return;
            }

            // Each call reassigns the whole text, so the cost grows with the length of the log.
            // Messages logged while the form is hidden are shown when it is opened.
            m_RTB_Message.Text += strMsg;
            // Moving the caret to the end and scrolling keeps the newest line in view; this step
            // is skipped while the window is hidden.
            if (this.Visible) {
                m_RTB_Message.Focus();
                m_RTB_Message.SelectionStart = m_RTB_Message.Text.Length;
                m_RTB_Message.ScrollToCaret();

            }

            if (m_bLogToFile)
                LogToFile(strMsg);

        }

        private void LogToFile(string StrMsg) {
            // Each message opens the file in Append mode, which creates it if it is missing, then
            // writes and closes it, so the file is complete after every call.
            FileStream NewLogFileStream = new FileStream(m_StrLogFileName, FileMode.Append);
            StreamWriter NewStreamWriter = new StreamWriter(NewLogFileStream);
            NewStreamWriter.Write(StrMsg);
            NewStreamWriter.Close();
            NewLogFileStream.Close();

        }

        private void m_Btn_Clear_Click(object sender, EventArgs e) {
            m_RTB_Message.Clear();
            // Also empties LogBase.LogMessage, the text that Save writes, so the window and the
            // saved text stay in step.
            LogBase.LogMessage = "";
        }
        private void m_Btn_Save_Click(object sender, EventArgs e) {

            //Set the name of the log file
            m_saveFileDialog.FileName = LogBase.LogFileName;

            //Open save dialog for saving as log file
            m_saveFileDialog.ShowDialog();

        }

        /// <summary>
        /// Runs as the dialog's FileOk handler and overwrites the chosen file with
        /// LogBase.LogMessage. Browse shows the same dialog, so confirming a file there writes it
        /// too.
        /// </summary>
        private void SaveLogFile(object sender, CancelEventArgs e) {

            FileStream NewLogFileStream = new FileStream(m_saveFileDialog.FileName, FileMode.Create);
            StreamWriter NewStreamWriter = new StreamWriter(NewLogFileStream);
            //Save all the log messages onto the wrting stream
            NewStreamWriter.WriteLine(LogBase.LogMessage);

            //StreamWriter will be saved onto the .txt file
            NewStreamWriter.Close();
            NewLogFileStream.Close();
        }
        private void FormLogManager_Resize(object sender, EventArgs e) {
            int Width, Height;

            Width = ClientSize.Width;
            Height = ClientSize.Height;


            // Only grows the text box. With the box at 243x338, a client size of 300x420 makes it
            // 300x385, which leaves 35 pixels for the buttons below. Shrinking the window leaves
            // the box as it is.
            if (Width > m_RTB_Message.Width || Height > m_RTB_Message.Height) {
                m_RTB_Message.Width = Width;
                m_RTB_Message.Height = Height - 35;
            }
        }
        private void FormLogManager_FormClosing(object sender, FormClosingEventArgs e) {
            // The window is a singleton shown again from the menu: closing it by the user only hides it.
            if (e.CloseReason == CloseReason.UserClosing) {
                // Other close reasons, such as the application exiting, go ahead and dispose the
                // form.
                e.Cancel = true;
                Hide();
            }
        }

        private void button_BrowseFile_Click(object sender, EventArgs e) {
            m_saveFileDialog.ShowDialog();
            if (m_saveFileDialog.FileName.Length > 0) {
               textBox_LogFileName.Text = m_saveFileDialog.FileName;
            }
        }

        private void checkBox_LogToFile_CheckedChanged(object sender, EventArgs e) {
            if (checkBox_LogToFile.Checked) {
                if (textBox_LogFileName.Text.Length ==0) {
                    // Unchecking here fires CheckedChanged again, and that call runs the else
                    // branch and re-enables the buttons.
                    checkBox_LogToFile.Checked = false;
                    MessageBox.Show("Please specify the Log file name first.");
                    return;
                }
                else {
                    // Editing the text box later has no effect on the path until the box is
                    // checked again.
                    m_StrLogFileName = textBox_LogFileName.Text;
                    m_bLogToFile = true;
                    m_Btn_Clear.Enabled = false;
                    m_Btn_Save.Enabled = false;
                    button_BrowseFile.Enabled = false;
                }
            }else{
                m_bLogToFile = false;

                m_Btn_Clear.Enabled = true;
                m_Btn_Save.Enabled = true;
                button_BrowseFile.Enabled = true;        
            }
        }

        private void FormLogManager_Load(object sender, EventArgs e) {
            // Text is set before Checked, so the CheckedChanged handler sees a non-empty name and
            // keeps the same path. The checkbox is then disabled, so file logging cannot be turned
            // off from this window.
            if (m_bLogToFile) {
                m_Btn_Clear.Enabled = false;
                m_Btn_Save.Enabled = false;
                button_BrowseFile.Enabled = false;
                textBox_LogFileName.Text = m_StrLogFileName;
                checkBox_LogToFile.Checked = true;
                checkBox_LogToFile.Enabled = false;
            }
        }
    }
}
