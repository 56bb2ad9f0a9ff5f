/*
 * Modal dialog that previews pasted lines split by comma or tab and lets the user pick the
 * delimiter. Setting PasteText fills the preview. Each change in the combo box re-splits the
 * stored lines and redraws the list view. Accept closes with OK and Cancel with Cancel; the caller
 * then reads SelectedDelimiter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.Common
{
	public class SelectDelimiter : Form
	{
		private System.ComponentModel.IContainer components = null;
		private Label label1;
		private ComboBox comboBox1;
		private Button buttonAccept;
		private Button buttonCancel;
		private ListView listView1;

		public SelectDelimiter()
		{
			InitializeComponent();
			// Replaces the designer's text entries with enum values so that the cast in
			// SelectedDelimiter always works. Setting SelectedItem raises SelectedIndexChanged,
			// which runs SetText on the still-empty line list.
			comboBox1.Items.Clear();
			comboBox1.Items.Add( Delimiter.comma );
			comboBox1.Items.Add( Delimiter.tab );
			comboBox1.SelectedItem = Delimiter.comma;
		}


		public Delimiter SelectedDelimiter
		{
			get
			{
				if( comboBox1.SelectedItem != null )
				{
					return (Delimiter) comboBox1.SelectedItem;
				}
				return Delimiter.comma;
			}
			set
			{
				// This raises SelectedIndexChanged, so setting the delimiter after PasteText
				// re-splits the preview.
				comboBox1.SelectedItem = value;
			}
		}

		List<string> lineList = new List<string>();

		public List<string> PasteText
		{
			get
			{
				return null;
			}
			set
			{
				SetText( value );
			}
		}

		private void SetText( List<string> strings )
		{
			// Replaced before the loop, so the combo handler can pass lineList itself: the loop
			// reads the old list and copies each line into the new one.
			lineList = new List<string>();
			char[] comma = {','};
			char[] tab = {'\t'};

			listView1.Columns.Clear();

			listView1.Items.Clear();
			if( strings == null)
			{
				return;
			}

			int iMaxColumns = 0;
			// determine the maximum Number of Columns
			for( int iRow = 0; iRow < strings.Count; iRow ++ )
			{
				string segString = strings[ iRow ];
				lineList.Add( segString );
				Hashtable protectedStrings = new Hashtable();
				// A new table per line carries what the pre-split step records into the post-split
				// step for that same line.
				segString = Utilities.CSVPreSplitLine( segString, protectedStrings ); 
				string[] stSplit  = null;
				if( SelectedDelimiter == Delimiter.comma)
				{
					stSplit = segString.Split( comma );
				}
				else
				{
					stSplit = segString.Split( tab );
				}
				Utilities.CSVPostSplitLine( stSplit, protectedStrings ); 
				iMaxColumns = Math.Max( iMaxColumns, stSplit.Length );

			}
			// Columns are created only after every row is measured, so a row wider than the first
			// still has headers; for example, rows of 2 and 4 fields give 4 columns.
			for( int iColumn = 0; iColumn < iMaxColumns; iColumn ++ )
			{
				listView1.Columns.Add( "Column " + (iColumn +1).ToString() );
			}
			for( int iRow = 0; iRow < strings.Count; iRow ++ )
			{
				string segString = strings[ iRow ];
				Hashtable protectedStrings = new Hashtable();
				segString = Utilities.CSVPreSplitLine( segString, protectedStrings ); 
				string[] stSplit  = null;
				if( SelectedDelimiter == Delimiter.comma)
				{
					stSplit = segString.Split( comma );
				}
				else
				{
					stSplit = segString.Split( tab );
				}
				Utilities.CSVPostSplitLine( stSplit, protectedStrings ); 
				// Split always returns at least one piece, even for an empty line, so each row
				// adds exactly one item and Items[iRow] stays aligned with the row index.
				for( int iColumn = 0; iColumn < stSplit.Length; iColumn ++ )
				{
					if( iColumn == 0)
					{
						listView1.Items.Add( stSplit[ iColumn ] );
					}
					else
					{
						listView1.Items[iRow].SubItems.Add( stSplit[ iColumn ] );
					}
				}
			}
		}

		public enum Delimiter{ comma, tab };

		/// <summary>
		/// Setting DialogResult closes the modal dialog; Cancel needs no handler because its button
		/// DialogResult is set in the designer code.
		/// </summary>
		private void buttonAccept_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetText( lineList );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.comboBox1 = new ComboBox();
			this.buttonAccept = new Button();
			this.buttonCancel = new Button();
			this.listView1 = new ListView();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point( 8, 12 );
			this.label1.Name = "label1";
			this.label1.Size = new Size( 209, 13 );
			this.label1.TabIndex = 0;
			this.label1.Text = "Please select the delimiter for this segment.";
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Items.AddRange( new object[] {
				"Tab",
				"Comma"} );
			this.comboBox1.Location = new Point( 224, 8 );
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new Size( 153, 21 );
			this.comboBox1.TabIndex = 1;
			this.comboBox1.SelectedIndexChanged += new EventHandler( this.comboBox1_SelectedIndexChanged );
			// 
			// buttonAccept
			// 
			this.buttonAccept.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.buttonAccept.Location = new Point( 221, 199 );
			this.buttonAccept.Name = "buttonAccept";
			this.buttonAccept.Size = new Size( 75, 23 );
			this.buttonAccept.TabIndex = 3;
			this.buttonAccept.Text = "Accept";
			this.buttonAccept.UseVisualStyleBackColor = true;
			this.buttonAccept.Click += new EventHandler( this.buttonAccept_Click );
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point( 298, 199 );
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size( 75, 23 );
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// listView1
			// 
			this.listView1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.listView1.Location = new Point( 8, 32 );
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new Size( 368, 160 );
			this.listView1.TabIndex = 6;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = View.Details;
			// 
			// SelectDelimiter
			// 
			this.AcceptButton = this.buttonAccept;
			this.AutoScaleDimensions = new SizeF( 6F, 13F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size( 385, 227 );
			this.ControlBox = false;
			this.Controls.Add( this.listView1 );
			this.Controls.Add( this.buttonCancel );
			this.Controls.Add( this.buttonAccept );
			this.Controls.Add( this.comboBox1 );
			this.Controls.Add( this.label1 );
			this.Name = "SelectDelimiter";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Select Paste Delimiter";
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion

	}
}
