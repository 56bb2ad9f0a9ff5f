namespace ModuleManagement
{
    partial class DataExportOptionsDlg
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataExportOptionsDlg));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.labelUserSpecified = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.textFolderPath = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonBrowseFolder = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.postExportCommandGroupBox = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.commandOpenFileBrowserButton = new System.Windows.Forms.Button();
            this.argumentsRichTextBox = new System.Windows.Forms.RichTextBox();
            this.commandTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.usePostExportCommandCheckBox = new System.Windows.Forms.CheckBox();
            this.promptCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox3.SuspendLayout();
            this.postExportCommandGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "notebook_preferences.ico");
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.labelUserSpecified);
            this.groupBox3.Controls.Add(this.comboBox1);
            this.groupBox3.Controls.Add(this.textFolderPath);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.buttonBrowseFolder);
            this.groupBox3.Location = new System.Drawing.Point(8, 8);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(320, 80);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Results Export";
            // 
            // labelUserSpecified
            // 
            this.labelUserSpecified.AutoSize = true;
            this.labelUserSpecified.Enabled = false;
            this.labelUserSpecified.Location = new System.Drawing.Point(8, 52);
            this.labelUserSpecified.Name = "labelUserSpecified";
            this.labelUserSpecified.Size = new System.Drawing.Size(76, 13);
            this.labelUserSpecified.TabIndex = 3;
            this.labelUserSpecified.Text = "User Specified";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(88, 24);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(224, 21);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.SelectionChangeCommitted += new System.EventHandler(this.comboBox1_SelectionChangeCommitted);
            // 
            // textFolderPath
            // 
            this.textFolderPath.Enabled = false;
            this.textFolderPath.Location = new System.Drawing.Point(88, 48);
            this.textFolderPath.Name = "textFolderPath";
            this.textFolderPath.Size = new System.Drawing.Size(200, 20);
            this.textFolderPath.TabIndex = 1;
            this.textFolderPath.TextChanged += new System.EventHandler(this.textFolderPath_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Default Folder";
            // 
            // buttonBrowseFolder
            // 
            this.buttonBrowseFolder.Enabled = false;
            this.buttonBrowseFolder.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseFolder.Image")));
            this.buttonBrowseFolder.Location = new System.Drawing.Point(288, 46);
            this.buttonBrowseFolder.Name = "buttonBrowseFolder";
            this.buttonBrowseFolder.Size = new System.Drawing.Size(24, 24);
            this.buttonBrowseFolder.TabIndex = 2;
            this.buttonBrowseFolder.UseVisualStyleBackColor = true;
            this.buttonBrowseFolder.Click += new System.EventHandler(this.buttonBrowseFolder_Click);
            // 
            // postExportCommandGroupBox
            // 
            this.postExportCommandGroupBox.Controls.Add(this.promptCheckBox);
            this.postExportCommandGroupBox.Controls.Add(this.label2);
            this.postExportCommandGroupBox.Controls.Add(this.label5);
            this.postExportCommandGroupBox.Controls.Add(this.commandOpenFileBrowserButton);
            this.postExportCommandGroupBox.Controls.Add(this.argumentsRichTextBox);
            this.postExportCommandGroupBox.Controls.Add(this.commandTextBox);
            this.postExportCommandGroupBox.Controls.Add(this.label4);
            this.postExportCommandGroupBox.Controls.Add(this.label3);
            this.postExportCommandGroupBox.Location = new System.Drawing.Point(8, 125);
            this.postExportCommandGroupBox.Name = "postExportCommandGroupBox";
            this.postExportCommandGroupBox.Size = new System.Drawing.Size(320, 148);
            this.postExportCommandGroupBox.TabIndex = 9;
            this.postExportCommandGroupBox.TabStop = false;
            this.postExportCommandGroupBox.Text = "Post Export Command";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Additional";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(63, 45);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(178, 13);
            this.label5.TabIndex = 15;
            this.label5.Text = "First argument is the export filename.";
            // 
            // commandOpenFileBrowserButton
            // 
            this.commandOpenFileBrowserButton.Image = ((System.Drawing.Image)(resources.GetObject("commandOpenFileBrowserButton.Image")));
            this.commandOpenFileBrowserButton.Location = new System.Drawing.Point(288, 20);
            this.commandOpenFileBrowserButton.Name = "commandOpenFileBrowserButton";
            this.commandOpenFileBrowserButton.Size = new System.Drawing.Size(24, 23);
            this.commandOpenFileBrowserButton.TabIndex = 14;
            this.commandOpenFileBrowserButton.UseVisualStyleBackColor = true;
            this.commandOpenFileBrowserButton.Click += new System.EventHandler(this.commandOpenFileBrowserButton_Click);
            // 
            // argumentsRichTextBox
            // 
            this.argumentsRichTextBox.Location = new System.Drawing.Point(66, 61);
            this.argumentsRichTextBox.Name = "argumentsRichTextBox";
            this.argumentsRichTextBox.Size = new System.Drawing.Size(246, 60);
            this.argumentsRichTextBox.TabIndex = 10;
            this.argumentsRichTextBox.Text = "";
            this.argumentsRichTextBox.TextChanged += new System.EventHandler(this.argumentsRichTextBox_TextChanged);
            // 
            // commandTextBox
            // 
            this.commandTextBox.Location = new System.Drawing.Point(66, 22);
            this.commandTextBox.Name = "commandTextBox";
            this.commandTextBox.Size = new System.Drawing.Size(216, 20);
            this.commandTextBox.TabIndex = 8;
            this.commandTextBox.TextChanged += new System.EventHandler(this.commandTextBox_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 75);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(60, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Arguments:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 25);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(57, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Command:";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // usePostExportCommandCheckBox
            // 
            this.usePostExportCommandCheckBox.AutoCheck = false;
            this.usePostExportCommandCheckBox.AutoSize = true;
            this.usePostExportCommandCheckBox.Location = new System.Drawing.Point(8, 102);
            this.usePostExportCommandCheckBox.Name = "usePostExportCommandCheckBox";
            this.usePostExportCommandCheckBox.Size = new System.Drawing.Size(152, 17);
            this.usePostExportCommandCheckBox.TabIndex = 10;
            this.usePostExportCommandCheckBox.Text = "Use Post Export Command";
            this.usePostExportCommandCheckBox.UseVisualStyleBackColor = true;
            this.usePostExportCommandCheckBox.Click += new System.EventHandler(this.usePostExportCommandCheckBox_Click);
            // 
            // promptCheckBox
            // 
            this.promptCheckBox.AutoSize = true;
            this.promptCheckBox.Checked = true;
            this.promptCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.promptCheckBox.Location = new System.Drawing.Point(11, 125);
            this.promptCheckBox.Name = "promptCheckBox";
            this.promptCheckBox.Size = new System.Drawing.Size(219, 17);
            this.promptCheckBox.TabIndex = 17;
            this.promptCheckBox.Text = "Prompt for confirmation before execution.";
            this.promptCheckBox.UseVisualStyleBackColor = true;
            this.promptCheckBox.Click += new System.EventHandler(this.promptCheckBox_Click);
            // 
            // DataExportOptionsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.usePostExportCommandCheckBox);
            this.Controls.Add(this.postExportCommandGroupBox);
            this.Controls.Add(this.groupBox3);
            this.Name = "DataExportOptionsDlg";
            this.Size = new System.Drawing.Size(341, 283);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.postExportCommandGroupBox.ResumeLayout(false);
            this.postExportCommandGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Designer generated fields

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label labelUserSpecified;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.TextBox textFolderPath;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonBrowseFolder;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.GroupBox postExportCommandGroupBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button commandOpenFileBrowserButton;
        private System.Windows.Forms.RichTextBox argumentsRichTextBox;
        private System.Windows.Forms.TextBox commandTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.CheckBox usePostExportCommandCheckBox;
        private System.Windows.Forms.CheckBox promptCheckBox;

        #endregion
    }
}
