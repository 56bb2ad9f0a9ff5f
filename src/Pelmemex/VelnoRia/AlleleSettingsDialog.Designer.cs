using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Pelmemex.VelnoRia
{
	public class AlleleSettingsDialog : System.Windows.Forms.Form
	{
		private string allele1ProbeType = string.Empty;
		private string allele2ProbeType = string.Empty;
		private char allele1Symbol;
		private char allele2Symbol;
		private DataModel.AlleleAxis allele1Axis;
		private DataModel.AlleleAxis allele2Axis = DataModel.AlleleAxis.Y;

		private Color[] callColors = new Color[6];
		private ColorPickerButton[] colorPickerButtonsMap;
		private ColorPaletteDialog colorPaletteDialog = new ColorPaletteDialog();
		private int colorIndex = -1;
		
		private bool bIsInitialing = false;

		private DataModel.GenoTypeLabelingSetup genoTypeLabelingSetup;
		private System.Collections.ArrayList probeTypeList;
		private bool m_bProbeTypeOrderFixed;
		private string path;
		private bool verifyName = false;
		private static string szLabelFileLocation;
		

		public AlleleSettingsDialog( DataModel.GenoTypeLabelingSetup genoTypeLabelingSetup, System.Collections.ArrayList probeTypeList, bool bProbeTypeOrderFixed ) 
		{
			InitializeComponent();
			this.genoTypeLabelingSetup = genoTypeLabelingSetup;
			this.probeTypeList = probeTypeList;
			this.m_bProbeTypeOrderFixed = bProbeTypeOrderFixed;
			Initialize( this.genoTypeLabelingSetup );
			colorPaletteDialog.ItemClick += new ColorPaletteItemClickEventHandler( colorPaletteDialog_ItemClick );
			colorPaletteDialog.Initialize();
		}

		public string SetupName
		{
			get
			{
				return path;
			}
		}

		public void SetDataCollectionMode( string path )
		{
			openToolStripMenuItem.Visible = false;
			saveAsDefaultToolStripMenuItem.Visible = false;
			groupBoxName.Visible          = true;

			this.path                     = path;
			textBoxName.Text              = Path.GetFileNameWithoutExtension( path );
			verifyName                    = true;
		}

		#region Event Handlers

		private void colorButton_Click( object sender, System.EventArgs e )
		{
			ColorPickerButton callingButton = (ColorPickerButton)sender;
			colorIndex = GetCallingButtonIndexFromColorPickerButtonMap( callingButton );

			if ( colorIndex == -1 )
			{
				return;
			}

			Point point = new Point( callingButton.Left + groupBox1.Left, callingButton.Top + callingButton.Height + groupBox1.Top );
			point = this.PointToScreen( point );

			colorPaletteDialog.Show( point.X, point.Y );
		}

		private void colorPaletteDialog_ItemClick( object sender, ColorPaletteItemClickEventArgs e )
		{
			callColors[colorIndex] = e.SelectedColor;

			colorPickerButtonsMap[colorIndex].SelectedColor = callColors[colorIndex];
			colorPickerButtonsMap[colorIndex].Refresh();
		}

		private void okButton_Click( object sender, System.EventArgs e )
		{
			if ( isDataValid() )
			{
				this.DialogResult = DialogResult.OK;
				UpdateData( genoTypeLabelingSetup );
			    this.Close();
			}
			else
			{
				this.DialogResult = DialogResult.None;
			}
		}

		private void cancelButton_Click( object sender, System.EventArgs e )
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private bool isDataValid()
		{
			if ( verifyName )
			{
				string alleleName = textBoxName.Text.Trim();
				if ( string.IsNullOrEmpty( alleleName ) )
				{
					MessageBox.Show( "Name is empty", "Invalid Input",MessageBoxButtons.OK,MessageBoxIcon.Error  );
					return false;
				}

				string newpath ;
				try
				{
					newpath = Path.Combine(Common.DATA_FILE_PATH.DefaultGenoTypeLabelDirectory, alleleName + ".glb");
				}
				catch (Exception)
				{
					MessageBox.Show( "Name contains invalid characters", "Invalid Input",MessageBoxButtons.OK,MessageBoxIcon.Error  );
					return false;
				}

				if ( String.Compare( newpath, path, true ) != 0 )
				{
					try
					{
						System.IO.FileInfo fi    = new System.IO.FileInfo( newpath );
						if ( fi.Exists )
						{
							MessageBox.Show( "Another genotype labeling setup has the same name- Choose a different name", "Invalid Input",MessageBoxButtons.OK,MessageBoxIcon.Error  ); 
							return false;
						}
					} 
					catch ( System.Exception )
					{
						MessageBox.Show( "Name contains invalid characters", "Invalid Input",MessageBoxButtons.OK,MessageBoxIcon.Error  ); 
						return false;
					}
				}
			}

			if ( errorProvider1.GetError( allele1TextBox ).Length != 0 || 
				 errorProvider1.GetError( allele2TextBox).Length  != 0) 
			{
				MessageBox.Show( "Allele symbol has illegal character.", "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}

			if ( allele1TextBox.Text[0] == allele2TextBox.Text[0] )
			{
				MessageBox.Show( "Same allele symbol is used.", "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}

			if( !m_bProbeTypeOrderFixed )
			{
				bool twoProbeType = ( ( allele1ProbeTypeComboBox.Items.Count == 2 ) && ( allele2ProbeTypeComboBox.Items.Count == 2  ) );
				if( !twoProbeType && ( allele1ProbeTypeComboBox.SelectedIndex == allele2ProbeTypeComboBox.SelectedIndex ) )
				{
					MessageBox.Show( "Same probeType is used.", "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return false;
				}

				if ( ( allele1ProbeTypeComboBox.SelectedIndex == -1 ) || ( allele2ProbeTypeComboBox.SelectedIndex == -1 ) )
				{					
					MessageBox.Show( "One of the probeTypes has not been assigned.", "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return false;					
				}
			}
			return true;
		}

		private void allele1TextBox_TextChanged(object sender, System.EventArgs e)
		{
			if ( ValidateTextBoxCharacter( (TextBox)sender ) )
			{
				UpdateCallSymbol();
			}	
		}

		private void allele2TextBox_TextChanged(object sender, System.EventArgs e)
		{
			if ( ValidateTextBoxCharacter( (TextBox)sender ) )
			{
				UpdateCallSymbol();
			}	
		}

		private void allele1AxisComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if( bIsInitialing )
			{
				return;
			}

			int index = allele1AxisComboBox.SelectedIndex;
			allele2AxisComboBox.SelectedIndexChanged -= new System.EventHandler(this.allele2AxisComboBox_SelectedIndexChanged);

			if (index == (int) DataModel.AlleleAxis.X )
			{
				allele2AxisComboBox.SelectedIndex = (int) DataModel.AlleleAxis.Y;
			}
			else if( index == (int) DataModel.AlleleAxis.Y )
			{
				allele2AxisComboBox.SelectedIndex = (int) DataModel.AlleleAxis.X;
			}
			
			allele2AxisComboBox.SelectedIndexChanged += new System.EventHandler(this.allele2AxisComboBox_SelectedIndexChanged);
		}

		private void allele2AxisComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ( bIsInitialing )
			{
				return;
			}

			int index = allele2AxisComboBox.SelectedIndex;
			allele1AxisComboBox.SelectedIndexChanged -= new System.EventHandler(allele1AxisComboBox_SelectedIndexChanged);

			if ( index == (int) DataModel.AlleleAxis.X )
			{
				allele1AxisComboBox.SelectedIndex = (int) DataModel.AlleleAxis.Y;
			}
			else if ( index == (int) DataModel.AlleleAxis.Y )
			{
				allele1AxisComboBox.SelectedIndex = (int) DataModel.AlleleAxis.X;
			}

			allele1AxisComboBox.SelectedIndexChanged += new System.EventHandler(this.allele1AxisComboBox_SelectedIndexChanged);
		}

		private void allele1ProbeTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( bIsInitialing )
			{
				return;
			}

			int selectedIndex = allele1ProbeTypeComboBox.SelectedIndex;
			allele2ProbeTypeComboBox.SelectedIndexChanged -= new System.EventHandler(allele2ProbeTypeComboBox_SelectedIndexChanged);

			if ( ( allele1ProbeTypeComboBox.Items.Count == 2 ) && ( allele2ProbeTypeComboBox.Items.Count == 2 ) )
			{
				if ( selectedIndex == 0 )
				{
					allele2ProbeTypeComboBox.SelectedIndex = 1;
					allele2ProbeType = (string)probeTypeList[1];
				}
				else if ( selectedIndex == 1 )
				{
					allele2ProbeTypeComboBox.SelectedIndex = 0;
					allele2ProbeType = (string)probeTypeList[0];
				}
			}
			else
			{
				if ( selectedIndex == allele2ProbeTypeComboBox.SelectedIndex )
				{
					allele2ProbeTypeComboBox.SelectedIndex = -1;
					allele2ProbeType = "";
				}
			}

			allele2ProbeTypeComboBox.SelectedIndexChanged += new System.EventHandler(allele2ProbeTypeComboBox_SelectedIndexChanged);
		}

		private void allele2ProbeTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( bIsInitialing )
			{
				return;
			}

			int selectedIndex = allele2ProbeTypeComboBox.SelectedIndex;
			allele1ProbeTypeComboBox.SelectedIndexChanged -= new System.EventHandler(allele1ProbeTypeComboBox_SelectedIndexChanged);

			if ( ( allele1ProbeTypeComboBox.Items.Count == 2 ) && ( allele2ProbeTypeComboBox.Items.Count == 2 ) )
			{

				if ( selectedIndex == 0 )
				{
					allele1ProbeTypeComboBox.SelectedIndex = 1;
					allele1ProbeType = (string)probeTypeList[1];
				}
				else if ( selectedIndex == 1 )
				{
					allele1ProbeTypeComboBox.SelectedIndex = 0;
					allele1ProbeType = (string)probeTypeList[0];
				}
			}
			else
			{
				if ( selectedIndex == allele1ProbeTypeComboBox.SelectedIndex )
				{
					allele1ProbeTypeComboBox.SelectedIndex = -1;
					allele1ProbeType = "";
				}
			}
			allele1ProbeTypeComboBox.SelectedIndexChanged += new System.EventHandler(allele1ProbeTypeComboBox_SelectedIndexChanged);
		}

		#endregion //Event Handlers

		private void Initialize(DataModel.GenoTypeLabelingSetup labelSetup)
		{
			if ( null == labelSetup )
			{
				return;
			}

			allele1Symbol		= labelSetup.Allele1Symbol;
			allele2Symbol		= labelSetup.Allele2Symbol;
			allele1ProbeType	= labelSetup.Allele1ProbeType;
			allele2ProbeType	= labelSetup.Allele2ProbeType;
			allele1Axis			= labelSetup.Allele1Axis;
			allele2Axis			= labelSetup.Allele2Axis;

			callColors[0]		= labelSetup.GetCallColor( DataModel.SNPCallDefinition.Allele11 );
			callColors[1]		= labelSetup.GetCallColor( DataModel.SNPCallDefinition.Allele12 );
			callColors[2]		= labelSetup.GetCallColor( DataModel.SNPCallDefinition.Allele22 );
			callColors[3]		= labelSetup.GetCallColor( DataModel.SNPCallDefinition.NTC );
			callColors[4]		= labelSetup.GetCallColor( DataModel.SNPCallDefinition.NoCall );
			callColors[5]		= labelSetup.GetCallColor( DataModel.SNPCallDefinition.Invalid);

			UpdateCallSymbol();
			SetupAlleleSettings( labelSetup );
			SetupColorSettings();
		}

		private void UpdateData(DataModel.GenoTypeLabelingSetup labelSetup)
		{
			labelSetup.Allele1Symbol = allele1TextBox.Text[0];
            labelSetup.Allele2Symbol = allele2TextBox.Text[0];
			if( m_bProbeTypeOrderFixed )
			{
				labelSetup.Allele1ProbeType = allele1ProbeTypeLabel.Text;
				labelSetup.Allele2ProbeType = allele2ProbeTypeLabel.Text;
			}
			else
			{
				labelSetup.Allele1ProbeType = allele1ProbeTypeComboBox.SelectedItem.ToString();
				labelSetup.Allele2ProbeType = allele2ProbeTypeComboBox.SelectedItem.ToString();
			}
			labelSetup.Allele1Axis      = (DataModel.AlleleAxis) allele1AxisComboBox.SelectedIndex;
			labelSetup.Allele2Axis      = (DataModel.AlleleAxis) allele2AxisComboBox.SelectedIndex;

            labelSetup.SetCallColor( DataModel.SNPCallDefinition.Allele11, allele11ColorPickerButton.SelectedColor );
			labelSetup.SetCallColor( DataModel.SNPCallDefinition.Allele12, allele12ColorPickerButton.SelectedColor );
			labelSetup.SetCallColor( DataModel.SNPCallDefinition.Allele22, allele22ColorPickerButton.SelectedColor );
			labelSetup.SetCallColor( DataModel.SNPCallDefinition.NTC, ntcColorPickerButton.SelectedColor );
			labelSetup.SetCallColor( DataModel.SNPCallDefinition.NoCall, noCallColorPickerButton.SelectedColor );
			labelSetup.SetCallColor( DataModel.SNPCallDefinition.Invalid, invalidColorPickerButton.SelectedColor );

			labelSetup.UpdateCallBitmaps();

			path = textBoxName.Text.Trim();
		}

		private void SetupAlleleSettings( DataModel.GenoTypeLabelingSetup labelSetup )
		{
			bIsInitialing = true;

			allele1TextBox.Text = allele1Symbol.ToString ();
			allele2TextBox.Text = allele2Symbol.ToString ();

			if( m_bProbeTypeOrderFixed )
			{
				allele1ProbeTypeLabel.Text  = probeTypeList[0] as string;
				allele2ProbeTypeLabel.Text  = probeTypeList[1] as string;
				
				allele1ProbeTypeComboBox.Visible = false;
				allele2ProbeTypeComboBox.Visible = false;
			}
			else
			{
				allele1ProbeTypeComboBox.Items.Clear();
				allele2ProbeTypeComboBox.Items.Clear();

				foreach ( string probeName in probeTypeList )
				{
					allele1ProbeTypeComboBox.Items.Add(probeName);
					allele2ProbeTypeComboBox.Items.Add(probeName);
				}
		
				int allele1TypeIndex = -1;
				int allele2TypeIndex = -1;

				int curIndex = 0;
				foreach ( string probeName in this.probeTypeList )
				{
					if ( allele1TypeIndex == -1 && labelSetup.Allele1ProbeType == probeName )
					{
						allele1TypeIndex = curIndex;
					}

					if ( allele2TypeIndex == -1 && labelSetup.Allele2ProbeType == probeName )
					{
						allele2TypeIndex = curIndex;
					}

					if ( allele1TypeIndex != -1 && allele2TypeIndex != -1 )
					{
						break;
					}

					curIndex ++;

				}

				allele1ProbeTypeComboBox.SelectedIndex = allele1TypeIndex;
				allele2ProbeTypeComboBox.SelectedIndex = allele2TypeIndex;

				allele1ProbeTypeLabel.Visible = false;
				allele2ProbeTypeLabel.Visible = false;
			}

			this.allele1AxisComboBox.Items.Clear();
			this.allele1AxisComboBox.Items.AddRange(new object[] { "X-axis", "Y-axis" });
			this.allele1AxisComboBox.SelectedIndex = (int) allele1Axis;

			this.allele2AxisComboBox.Items.Clear();
			this.allele2AxisComboBox.Items.AddRange(new object[] { "X-axis", "Y-axis" });
			this.allele2AxisComboBox.SelectedIndex = (int) allele2Axis;

			this.bIsInitialing = false;


		}

		private void SetupColorSettings()
		{
			colorPickerButtonsMap = new ColorPickerButton[] {	allele11ColorPickerButton, 
																allele12ColorPickerButton, 
																allele22ColorPickerButton,
																ntcColorPickerButton,
																noCallColorPickerButton,
																invalidColorPickerButton
															};

			allele11ColorPickerButton.SelectedColor = callColors[0];
			allele12ColorPickerButton.SelectedColor = callColors[1];
			allele22ColorPickerButton.SelectedColor = callColors[2];
			ntcColorPickerButton.SelectedColor	    = callColors[3];
			noCallColorPickerButton.SelectedColor   = callColors[4];
			invalidColorPickerButton.SelectedColor  = callColors[5];
            
			Refresh();

		}

		private int GetCallingButtonIndexFromColorPickerButtonMap( ColorPickerButton callingButton )
		{	

			colorIndex = -1;

			for ( int i = 0; i < 6; i++ )
			{
				if ( callingButton.Equals( colorPickerButtonsMap[i] ) )
				{
					colorIndex = i;
					break;
				}
			}

			return colorIndex;
		}

		private bool ValidateTextBoxCharacter( TextBox textBox )
		{
			bool isMatch = false;

			if ( textBox.Text.Length >= 1 )
			{
				textBox.Text = textBox.Text[0].ToString();
			}

			Regex regex = new Regex( "[0-9A-Z]" );
			if( regex.IsMatch( textBox.Text ) )
			{
				errorProvider1.SetError( textBox, "" );
				isMatch = true;
			}
			else
			{
				errorProvider1.SetError( textBox, "Illegal character used." );					
			}
			return isMatch;
		}

		private void UpdateCallSymbol()
		{
			this.allele11Label.Text = "Allele " + this.allele1TextBox.Text + this.allele1TextBox.Text;
			this.allele12Label.Text = "Allele " + this.allele1TextBox.Text + this.allele2TextBox.Text;
			this.allele22Label.Text = "Allele " + this.allele2TextBox.Text + this.allele2TextBox.Text;
		}

		private void allele22Label_Click(object sender, System.EventArgs e)
		{
		}

		private void allele12Label_Click(object sender, System.EventArgs e)
		{
		}

		private void allele11Label_Click(object sender, System.EventArgs e)
		{
		}

		private void saveDefault_click( object sender, System.EventArgs e )
		{
			if ( isDataValid() )
			{
				DataModel.GenoTypeLabelingSetup tempSetup = new DataModel.GenoTypeLabelingSetup();
				UpdateData( tempSetup );
				DataModel.GenoTypeLabelingSetup.SaveAsDefault( tempSetup );
			}
		}

		private void restoreDefaultToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			string probetype1;
			string probetype2;

			if( m_bProbeTypeOrderFixed )
			{
				probetype1 = allele1ProbeTypeLabel.Text;
				probetype2 = allele2ProbeTypeLabel.Text;
			}
			else
			{
				probetype1 = Convert.ToString( allele1ProbeTypeComboBox.SelectedItem );
				probetype2 = Convert.ToString( allele2ProbeTypeComboBox.SelectedItem );
			}

			DataModel.GenoTypeLabelingSetup tempSetup = DataModel.GenoTypeLabelingSetup.GetDefault();
			if ( null == tempSetup )
			{
				tempSetup = new DataModel.GenoTypeLabelingSetup();
				tempSetup.Allele1ProbeType = probetype1;
				tempSetup.Allele2ProbeType = probetype2;
			}
			else
			{
				if ( tempSetup.Allele1ProbeType != probetype1 || tempSetup.Allele2ProbeType != probetype2 )
				{
					MessageBox.Show( "The default label setup is for different probe type set.", "Label Setup" );
					return;
				}
			}

			Initialize( tempSetup );
		}

		private void openToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			string probetype1;
			string probetype2;
			DataModel.GenoTypeLabelingSetup tempSetup = null;
			if ( string.IsNullOrEmpty(szLabelFileLocation ))
			{
				szLabelFileLocation = Common.DATA_FILE_PATH.DefaultGenoTypeLabelDirectory;
			}



			if( m_bProbeTypeOrderFixed )
			{
				probetype1 = allele1ProbeTypeLabel.Text;
				probetype2 = allele2ProbeTypeLabel.Text;
			}
			else
			{
				probetype1 = Convert.ToString( allele1ProbeTypeComboBox.SelectedItem );
				probetype2 = Convert.ToString( allele2ProbeTypeComboBox.SelectedItem );
			}

			openFileDialog1.Filter = "Genotyping Label files (*.glb)|*.glb|All files (*.*)|*.*";
			openFileDialog1.Title = "Open Genotyping Label File";
			openFileDialog1.FileName = "";
			openFileDialog1.InitialDirectory = szLabelFileLocation;

			if ( openFileDialog1.ShowDialog() == DialogResult.OK )
			{
				tempSetup = DataModel.GenoTypeLabelingSetup.Open( openFileDialog1.FileName ) ;
				if ( null == tempSetup )
				{
					MessageBox.Show( "Error in opening the selected label file.", "Label Setup" );
					return;					
				}
			    szLabelFileLocation = Directory.GetParent( openFileDialog1.FileName).FullName;
			}
			else
			{
				return;
			}

			if ( (tempSetup.Allele1ProbeType == probetype2) && (tempSetup.Allele2ProbeType == probetype1) )
			{
				tempSetup.ReverseProbeTypeDefinition();
			}
			else if ( tempSetup.Allele1ProbeType != probetype1 || tempSetup.Allele2ProbeType != probetype2 )
			{
				MessageBox.Show( "The default label setup is for different probe type set.", "Label Setup" );
				return;
			}

			Initialize( tempSetup );
		}

		private void saveAsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if ( isDataValid() )
			{
				DataModel.GenoTypeLabelingSetup tempSetup = new DataModel.GenoTypeLabelingSetup();
				UpdateData( tempSetup );
				if ( string.IsNullOrEmpty(szLabelFileLocation ))
				{
					szLabelFileLocation = Common.DATA_FILE_PATH.DefaultGenoTypeLabelDirectory;
				}


				saveFileDialog1.Filter = "Genotyping Label files (*.glb)|*.glb|All files (*.*)|*.*";
				saveFileDialog1.Title  = "Save Genotyping Label Setup As";
				saveFileDialog1.FileName = "";
				saveFileDialog1.InitialDirectory = szLabelFileLocation;

				if ( saveFileDialog1.ShowDialog() == DialogResult.Cancel )
				{
					return;
				}

				DataModel.GenoTypeLabelingSetup.SaveAs( tempSetup, saveFileDialog1.FileName );
			    szLabelFileLocation = Directory.GetParent( saveFileDialog1.FileName).FullName;
			}
		}
		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox alleleSettingsGroupBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox allele2AxisComboBox;
		private System.Windows.Forms.ComboBox allele1AxisComboBox;
		private System.Windows.Forms.ComboBox allele2ProbeTypeComboBox;
		private System.Windows.Forms.ComboBox allele1ProbeTypeComboBox;
		private System.Windows.Forms.TextBox allele2TextBox;
		private System.Windows.Forms.TextBox allele1TextBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label allele12Label;
		private System.Windows.Forms.Label allele11Label;
		private System.Windows.Forms.Label allele22Label;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private ColorPickerButton ntcColorPickerButton;
		private ColorPickerButton noCallColorPickerButton;
		private ColorPickerButton invalidColorPickerButton;
		private ColorPickerButton allele11ColorPickerButton;
		private ColorPickerButton allele12ColorPickerButton;
		private ColorPickerButton allele22ColorPickerButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.TextBox allele2ProbeTypeLabel;
		private System.Windows.Forms.TextBox allele1ProbeTypeLabel;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem restoreDefaultToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveAsDefaultToolStripMenuItem;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.GroupBox groupBoxName;
		private System.Windows.Forms.TextBox textBoxName;

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose(disposing);
		}



		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.alleleSettingsGroupBox = new System.Windows.Forms.GroupBox();
			this.allele2ProbeTypeLabel = new System.Windows.Forms.TextBox();
			this.allele1ProbeTypeLabel = new System.Windows.Forms.TextBox();
			this.allele2AxisComboBox = new System.Windows.Forms.ComboBox();
			this.allele1AxisComboBox = new System.Windows.Forms.ComboBox();
			this.allele2ProbeTypeComboBox = new System.Windows.Forms.ComboBox();
			this.allele1ProbeTypeComboBox = new System.Windows.Forms.ComboBox();
			this.allele2TextBox = new System.Windows.Forms.TextBox();
			this.allele1TextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.allele11ColorPickerButton = new Pelmemex.VelnoRia.ColorPickerButton();
			this.allele12ColorPickerButton = new Pelmemex.VelnoRia.ColorPickerButton();
			this.allele22ColorPickerButton = new Pelmemex.VelnoRia.ColorPickerButton();
			this.ntcColorPickerButton = new Pelmemex.VelnoRia.ColorPickerButton();
			this.noCallColorPickerButton = new Pelmemex.VelnoRia.ColorPickerButton();
			this.invalidColorPickerButton = new Pelmemex.VelnoRia.ColorPickerButton();
			this.allele22Label = new System.Windows.Forms.Label();
			this.allele12Label = new System.Windows.Forms.Label();
			this.allele11Label = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.restoreDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.groupBoxName = new System.Windows.Forms.GroupBox();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.alleleSettingsGroupBox.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.menuStrip1.SuspendLayout();
			this.groupBoxName.SuspendLayout();
			this.SuspendLayout();
			// 
			// alleleSettingsGroupBox
			// 
			this.alleleSettingsGroupBox.Controls.Add(this.allele2ProbeTypeLabel);
			this.alleleSettingsGroupBox.Controls.Add(this.allele1ProbeTypeLabel);
			this.alleleSettingsGroupBox.Controls.Add(this.allele2AxisComboBox);
			this.alleleSettingsGroupBox.Controls.Add(this.allele1AxisComboBox);
			this.alleleSettingsGroupBox.Controls.Add(this.allele2ProbeTypeComboBox);
			this.alleleSettingsGroupBox.Controls.Add(this.allele1ProbeTypeComboBox);
			this.alleleSettingsGroupBox.Controls.Add(this.allele2TextBox);
			this.alleleSettingsGroupBox.Controls.Add(this.allele1TextBox);
			this.alleleSettingsGroupBox.Controls.Add(this.label3);
			this.alleleSettingsGroupBox.Controls.Add(this.label2);
			this.alleleSettingsGroupBox.Controls.Add(this.label1);
			this.alleleSettingsGroupBox.Location = new System.Drawing.Point(10, 31);
			this.alleleSettingsGroupBox.Name = "alleleSettingsGroupBox";
			this.alleleSettingsGroupBox.Size = new System.Drawing.Size(303, 102);
			this.alleleSettingsGroupBox.TabIndex = 0;
			this.alleleSettingsGroupBox.TabStop = false;
			this.alleleSettingsGroupBox.Text = "Allele Settings";
			// 
			// allele2ProbeTypeLabel
			// 
			this.allele2ProbeTypeLabel.Location = new System.Drawing.Point(15, 71);
			this.allele2ProbeTypeLabel.MaxLength = 1;
			this.allele2ProbeTypeLabel.Name = "allele2ProbeTypeLabel";
			this.allele2ProbeTypeLabel.ReadOnly = true;
			this.allele2ProbeTypeLabel.Size = new System.Drawing.Size(84, 20);
			this.allele2ProbeTypeLabel.TabIndex = 12;
			// 
			// allele1ProbeTypeLabel
			// 
			this.allele1ProbeTypeLabel.Location = new System.Drawing.Point(15, 35);
			this.allele1ProbeTypeLabel.MaxLength = 1;
			this.allele1ProbeTypeLabel.Name = "allele1ProbeTypeLabel";
			this.allele1ProbeTypeLabel.ReadOnly = true;
			this.allele1ProbeTypeLabel.Size = new System.Drawing.Size(84, 20);
			this.allele1ProbeTypeLabel.TabIndex = 11;
			// 
			// allele2AxisComboBox
			// 
			this.allele2AxisComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.allele2AxisComboBox.FormattingEnabled = true;
			this.allele2AxisComboBox.Location = new System.Drawing.Point(218, 70);
			this.allele2AxisComboBox.Name = "allele2AxisComboBox";
			this.allele2AxisComboBox.Size = new System.Drawing.Size(57, 21);
			this.allele2AxisComboBox.TabIndex = 10;
			this.allele2AxisComboBox.SelectedIndexChanged += new System.EventHandler(this.allele2AxisComboBox_SelectedIndexChanged);
			// 
			// allele1AxisComboBox
			// 
			this.allele1AxisComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.allele1AxisComboBox.FormattingEnabled = true;
			this.allele1AxisComboBox.Location = new System.Drawing.Point(218, 34);
			this.allele1AxisComboBox.Name = "allele1AxisComboBox";
			this.allele1AxisComboBox.Size = new System.Drawing.Size(57, 21);
			this.allele1AxisComboBox.TabIndex = 9;
			this.allele1AxisComboBox.SelectedIndexChanged += new System.EventHandler(this.allele1AxisComboBox_SelectedIndexChanged);
			// 
			// allele2ProbeTypeComboBox
			// 
			this.allele2ProbeTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.allele2ProbeTypeComboBox.FormattingEnabled = true;
			this.allele2ProbeTypeComboBox.Location = new System.Drawing.Point(15, 71);
			this.allele2ProbeTypeComboBox.Name = "allele2ProbeTypeComboBox";
			this.allele2ProbeTypeComboBox.Size = new System.Drawing.Size(84, 21);
			this.allele2ProbeTypeComboBox.TabIndex = 8;
			this.allele2ProbeTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.allele2ProbeTypeComboBox_SelectedIndexChanged);
			// 
			// allele1ProbeTypeComboBox
			// 
			this.allele1ProbeTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.allele1ProbeTypeComboBox.FormattingEnabled = true;
			this.allele1ProbeTypeComboBox.Location = new System.Drawing.Point(15, 34);
			this.allele1ProbeTypeComboBox.Name = "allele1ProbeTypeComboBox";
			this.allele1ProbeTypeComboBox.Size = new System.Drawing.Size(84, 21);
			this.allele1ProbeTypeComboBox.TabIndex = 7;
			this.allele1ProbeTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.allele1ProbeTypeComboBox_SelectedIndexChanged);
			// 
			// allele2TextBox
			// 
			this.allele2TextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.allele2TextBox.Location = new System.Drawing.Point(134, 71);
			this.allele2TextBox.MaxLength = 1;
			this.allele2TextBox.Name = "allele2TextBox";
			this.allele2TextBox.Size = new System.Drawing.Size(38, 20);
			this.allele2TextBox.TabIndex = 6;
			this.allele2TextBox.TextChanged += new System.EventHandler(this.allele2TextBox_TextChanged);
			// 
			// allele1TextBox
			// 
			this.allele1TextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.allele1TextBox.Location = new System.Drawing.Point(134, 35);
			this.allele1TextBox.MaxLength = 1;
			this.allele1TextBox.Name = "allele1TextBox";
			this.allele1TextBox.Size = new System.Drawing.Size(38, 20);
			this.allele1TextBox.TabIndex = 5;
			this.allele1TextBox.TextChanged += new System.EventHandler(this.allele1TextBox_TextChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(205, 19);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(84, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Scatter Plot Axis";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(17, 19);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(62, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Probe Type";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(116, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(69, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Allele Symbol";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.allele11ColorPickerButton);
			this.groupBox1.Controls.Add(this.allele12ColorPickerButton);
			this.groupBox1.Controls.Add(this.allele22ColorPickerButton);
			this.groupBox1.Controls.Add(this.ntcColorPickerButton);
			this.groupBox1.Controls.Add(this.noCallColorPickerButton);
			this.groupBox1.Controls.Add(this.invalidColorPickerButton);
			this.groupBox1.Controls.Add(this.allele22Label);
			this.groupBox1.Controls.Add(this.allele12Label);
			this.groupBox1.Controls.Add(this.allele11Label);
			this.groupBox1.Location = new System.Drawing.Point(10, 139);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(303, 111);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Call Colors";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(165, 82);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(38, 13);
			this.label11.TabIndex = 15;
			this.label11.Text = "Invalid";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(165, 52);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(41, 13);
			this.label10.TabIndex = 14;
			this.label10.Text = "No Call";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(165, 23);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(29, 13);
			this.label9.TabIndex = 13;
			this.label9.Text = "NTC";
			// 
			// allele11ColorPickerButton
			// 
			this.allele11ColorPickerButton.Location = new System.Drawing.Point(79, 19);
			this.allele11ColorPickerButton.Name = "allele11ColorPickerButton";
			this.allele11ColorPickerButton.SelectedColor = System.Drawing.Color.Red;
			this.allele11ColorPickerButton.Size = new System.Drawing.Size(57, 21);
			this.allele11ColorPickerButton.TabIndex = 10;
			this.allele11ColorPickerButton.Click += new System.EventHandler(this.colorButton_Click);
			// 
			// allele12ColorPickerButton
			// 
			this.allele12ColorPickerButton.Location = new System.Drawing.Point(79, 48);
			this.allele12ColorPickerButton.Name = "allele12ColorPickerButton";
			this.allele12ColorPickerButton.SelectedColor = System.Drawing.Color.Purple;
			this.allele12ColorPickerButton.Size = new System.Drawing.Size(57, 21);
			this.allele12ColorPickerButton.TabIndex = 10;
			this.allele12ColorPickerButton.Click += new System.EventHandler(this.colorButton_Click);
			// 
			// allele22ColorPickerButton
			// 
			this.allele22ColorPickerButton.Location = new System.Drawing.Point(79, 78);
			this.allele22ColorPickerButton.Name = "allele22ColorPickerButton";
			this.allele22ColorPickerButton.SelectedColor = System.Drawing.Color.Blue;
			this.allele22ColorPickerButton.Size = new System.Drawing.Size(57, 21);
			this.allele22ColorPickerButton.TabIndex = 10;
			this.allele22ColorPickerButton.Click += new System.EventHandler(this.colorButton_Click);
			// 
			// ntcColorPickerButton
			// 
			this.ntcColorPickerButton.Location = new System.Drawing.Point(222, 19);
			this.ntcColorPickerButton.Name = "ntcColorPickerButton";
			this.ntcColorPickerButton.SelectedColor = System.Drawing.Color.Gray;
			this.ntcColorPickerButton.Size = new System.Drawing.Size(57, 21);
			this.ntcColorPickerButton.TabIndex = 16;
			this.ntcColorPickerButton.Click += new System.EventHandler(this.colorButton_Click);
			// 
			// noCallColorPickerButton
			// 
			this.noCallColorPickerButton.Location = new System.Drawing.Point(222, 48);
			this.noCallColorPickerButton.Name = "noCallColorPickerButton";
			this.noCallColorPickerButton.SelectedColor = System.Drawing.Color.Orange;
			this.noCallColorPickerButton.Size = new System.Drawing.Size(57, 21);
			this.noCallColorPickerButton.TabIndex = 17;
			this.noCallColorPickerButton.Click += new System.EventHandler(this.colorButton_Click);
			// 
			// invalidColorPickerButton
			// 
			this.invalidColorPickerButton.Location = new System.Drawing.Point(222, 78);
			this.invalidColorPickerButton.Name = "invalidColorPickerButton";
			this.invalidColorPickerButton.SelectedColor = System.Drawing.Color.Black;
			this.invalidColorPickerButton.Size = new System.Drawing.Size(57, 21);
			this.invalidColorPickerButton.TabIndex = 18;
			this.invalidColorPickerButton.Click += new System.EventHandler(this.colorButton_Click);
			// 
			// allele22Label
			// 
			this.allele22Label.AutoSize = true;
			this.allele22Label.Location = new System.Drawing.Point(24, 82);
			this.allele22Label.Name = "allele22Label";
			this.allele22Label.Size = new System.Drawing.Size(49, 13);
			this.allele22Label.TabIndex = 2;
			this.allele22Label.Text = "Allele YY";
			this.allele22Label.Click += new System.EventHandler(this.allele22Label_Click);
			// 
			// allele12Label
			// 
			this.allele12Label.AutoSize = true;
			this.allele12Label.Location = new System.Drawing.Point(24, 52);
			this.allele12Label.Name = "allele12Label";
			this.allele12Label.Size = new System.Drawing.Size(49, 13);
			this.allele12Label.TabIndex = 1;
			this.allele12Label.Text = "Allele XY";
			this.allele12Label.Click += new System.EventHandler(this.allele12Label_Click);
			// 
			// allele11Label
			// 
			this.allele11Label.AutoSize = true;
			this.allele11Label.Location = new System.Drawing.Point(24, 23);
			this.allele11Label.Name = "allele11Label";
			this.allele11Label.Size = new System.Drawing.Size(49, 13);
			this.allele11Label.TabIndex = 0;
			this.allele11Label.Text = "Allele XX";
			this.allele11Label.Click += new System.EventHandler(this.allele11Label_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(157, 308);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(238, 308);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(320, 24);
			this.menuStrip1.TabIndex = 4;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.toolStripSeparator1,
            this.restoreDefaultToolStripMenuItem,
            this.saveAsDefaultToolStripMenuItem});
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(35, 20);
			this.toolStripMenuItem1.Text = "File";
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
			this.openToolStripMenuItem.Text = "Open...";
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// saveAsToolStripMenuItem
			// 
			this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
			this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
			this.saveAsToolStripMenuItem.Text = "Save as...";
			this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(158, 6);
			// 
			// restoreDefaultToolStripMenuItem
			// 
			this.restoreDefaultToolStripMenuItem.Name = "restoreDefaultToolStripMenuItem";
			this.restoreDefaultToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
			this.restoreDefaultToolStripMenuItem.Text = "Restore Default";
			this.restoreDefaultToolStripMenuItem.Click += new System.EventHandler(this.restoreDefaultToolStripMenuItem_Click);
			// 
			// saveAsDefaultToolStripMenuItem
			// 
			this.saveAsDefaultToolStripMenuItem.Name = "saveAsDefaultToolStripMenuItem";
			this.saveAsDefaultToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
			this.saveAsDefaultToolStripMenuItem.Text = "Save as Default";
			this.saveAsDefaultToolStripMenuItem.Click += new System.EventHandler(this.saveDefault_click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// groupBoxName
			// 
			this.groupBoxName.Controls.Add(this.textBoxName);
			this.groupBoxName.Location = new System.Drawing.Point(10, 257);
			this.groupBoxName.Name = "groupBoxName";
			this.groupBoxName.Size = new System.Drawing.Size(302, 45);
			this.groupBoxName.TabIndex = 5;
			this.groupBoxName.TabStop = false;
			this.groupBoxName.Text = "Name";
			this.groupBoxName.Visible = false;
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(7, 20);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(282, 20);
			this.textBoxName.TabIndex = 0;
			// 
			// AlleleSettingsDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(320, 334);
			this.ControlBox = false;
			this.Controls.Add(this.groupBoxName);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.alleleSettingsGroupBox);
			this.Controls.Add(this.menuStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MainMenuStrip = this.menuStrip1;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AlleleSettingsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Allele Settings";
			this.alleleSettingsGroupBox.ResumeLayout(false);
			this.alleleSettingsGroupBox.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.groupBoxName.ResumeLayout(false);
			this.groupBoxName.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
