using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using Microsoft.Win32;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Pelmemex.VelnoRia.MatrixUI.Properties;
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// This user control wraps the MatrixMultiGrid control with toolbar buttons to zoom in, zoom out,
    /// access a spectrum legend for the MatrixGrid, as well as combo boxes to allow sorting of the
    /// data in the MatrixGrid.
    /// </summary>
    public partial class MatrixMultiGridUI : UserControl
    {
        /// <summary>
        /// Nested class which allows the Defaults for this control to be saved to a file
        /// </summary>
        public class MatrixMultiGridConfig
        {
            /// <summary>Show Combo Box 1</summary>
            public bool showCB1;

            /// <summary>Show Combo Box 1 Label</summary>
            public bool showCB1Label;

            /// <summary>Show Combo Box 2</summary>
            public bool showCB2;

            /// <summary>Show Combo Box 2 Label</summary>
            public bool showCB2Label;

            /// <summary>Show Combo Box 3</summary>
            public bool showCB3;

            /// <summary>Show Combo Box 3 Label</summary>
            public bool showCB3Label;

            /// <summary>Show Combo Box 4</summary>
            public bool showCB4;

            /// <summary>Show Combo Box 4 Label</summary>
            public bool showCB4Label;

            /// <summary>Show Color Spectrum Editor Button</summary>
            public bool showButtonColorSpectrumEditor;

            /// <summary>Show Map Button</summary>
            public bool showButtonMap;

            /// <summary>Show Legend Button</summary>
            public bool showButtonLegend;

            /// <summary>Show Preference Button</summary>
            public bool showButtonPreference;

            /// <summary>Show Button to Zoom In</summary>
            public bool showButtonZoomIn;

            /// <summary>Show Button to Zoom Out</summary>
            public bool showButtonZoomOut;

            /// <summary>Show the Legend for the Spectrum</summary>
            public bool showLegend;

            /// <summary>TRUE allows for selecting blocks of tiles, FALSE allows selecting individual tiles</summary>
            public bool selectBlocks;

            /// <summary>Show row header labels</summary>
            public bool showRowHeaders;

            /// <summary>Show column header labels</summary>
            public bool showColumnHeaders;

            /// <summary>Show title bar</summary>
            public bool showTitles;

#pragma warning disable 1591
            /// <summary>
            /// pase an XML string.
            /// </summary>
            /// <param name="strXml"></param>
            /// <returns></returns>
            public bool ParseXML( string strXml )
            {
                // Malformed or null XML throws before any field is touched and returns false, so
                // the fields keep their values.
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml( strXml );

                    XmlNodeList nodeList = xmlDoc.SelectNodes( "//MatrixMultiGridConfig/*" );

                    foreach ( XmlNode node in nodeList )
                    {
                        if ( node.Name == "showCB1" )
                            showCB1 = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showCB2" )
                            showCB2 = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showCB1Label" )
                            showCB1Label = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showCB2Label" )
                            showCB2Label = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showCB3Label" )
                            showCB3Label = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showCB4Label" )
                            showCB4Label = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showCB3" )
                            showCB3 = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showCB4" )
                            showCB4 = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showButtonColorSpectrumEditor" )
                            showButtonColorSpectrumEditor = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showButtonMap" )
                            showButtonMap = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showButtonLegend" )
                            showButtonLegend = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showButtonPreference" )
                            showButtonPreference = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showButtonZoomIn" )
                            showButtonZoomIn = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showButtonZoomOut" )
                            showButtonZoomOut = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showLegend" )
                            showLegend = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "selectBlocks" )
                            selectBlocks = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showRowHeaders" )
                            showRowHeaders = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showColumnHeaders" )
                            showColumnHeaders = Convert.ToBoolean( node.InnerText.Trim() );
                        else if ( node.Name == "showTitles" )
                            showTitles = Convert.ToBoolean( node.InnerText.Trim() );
                    }
                }
                catch { return false; }

                return true;
            }
#pragma warning restore 1591
        }


        /// <summary>
        /// Combo Box Selection Changed Event Args
        /// </summary>
        public class ComboBoxSelectionChangedEventHandler : EventArgs
        {
#pragma warning disable 1591
            /// <summary>
            /// Set to -1 when the combo has no selection.
            /// </summary>
            public int Index;
            /// <summary>
            /// Stays empty when nothing is selected.
            /// </summary>
            public string Text = String.Empty;
            /// <summary>
            /// Null when nothing is selected.
            /// </summary>
            public object Object;
#pragma warning restore 1591
        }

#pragma warning disable 1591
        /// <summary>
        /// Carries plain EventArgs, so subscribers get no selection detail and must query the grid.
        /// </summary>
        public delegate void CellSelectionChangedEventHandler( object sender, EventArgs e );

        /// <summary>
        /// Color Lookup Table Changed Event Args
        /// </summary>
        public class ColorLookupTableChangedEvents : EventArgs
        {
            /// <summary>
            /// This is the instance just applied to every grid.
            /// </summary>
            public ColorLookupTableGenerator generator;
        }

        public delegate void ColorLookupTableChangedEventHandler( object sender, ColorLookupTableChangedEvents e );

        public delegate void ComboBox1SelectionChangedEventHandler( object sender, ComboBoxSelectionChangedEventHandler e );

        /// <summary>Buttons that can be used in the MatrixMultiGridUI. Supply this as a parameter to the Show and Hide button calls.</summary>
        public enum MatrixMultiGridUIButtons { eColorSpectrumEditor = 0, eMap, eLegend, ePreference, eZoomIn, eZoomOut };
#pragma warning restore 1591

        private string columnHeader = "I'm the Column Header";
        private string rowHeader = "I'm the Row Header";
        /// <summary>
        /// The font is static, so setting HeaderFont on one instance changes it for every instance.
        /// </summary>
        private static Font headerFont = new Font( SystemFonts.DefaultFont, FontStyle.Bold );
        /// <summary>
        /// The direction strings are passed to the colour editor dialog each time it opens.
        /// </summary>
        private string directionStringBi = "Bi-Directional";
        private string directionStringUni = "Uni-Directional";

        /// <summary>
        /// Passed to the colour editor as its search path each time it opens.
        /// </summary>
        private string pathSchemes = "";
        private Color headerBackgroundColor = Color.WhiteSmoke;
        private RegistryKey regKey = null;
        /// <summary>
        /// Read only in the Load handler, which sets the combos' visibility from it.
        /// </summary>
        private bool showCB1 = false;
        private bool showCB2 = false;
        private bool showCB3 = false;
        private bool showCB4 = false;
        /// <summary>
        /// When set, this control stands in for the default legend in every show and hide.
        /// </summary>
        private UserControl userCtrlLegend = null;

        /// <summary>
        /// Created on demand by the Map button and rebuilt whenever it is null or disposed.
        /// </summary>
        private ControlMapForm formMiniMap = null;

        /// <summary>Constructor</summary>
        public MatrixMultiGridUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read the display configuration of the MatrixMultiGridUI and return it in a MatrixMultiGridConfig object
        /// </summary>
        /// <returns>MatrixMultiGridConfig object</returns>
        public MatrixMultiGridConfig GetDisplayConfig()
        {
            // ToolStripItem.Visible and Control.Visible report whether the item is actually on
            // screen, not the requested state. Reading them while this control or its parent is
            // hidden gives false for the button and legend flags.
            MatrixMultiGridConfig config = new MatrixMultiGridConfig();

            config.showCB1 = ShowComboBox1;
            config.showCB2 = ShowComboBox2;
            config.showCB3 = ShowComboBox3;
            config.showCB4 = ShowComboBox4;
            config.showCB1Label = ShowCB1Label;
            config.showCB2Label = ShowCB2Label;
            config.showCB3Label = ShowCB3Label;
            config.showCB4Label = ShowCB4Label;
            config.showButtonColorSpectrumEditor = toolStripButtonColorMap.Visible;
            config.showButtonMap = toolStripButtonMap.Visible;
            config.showButtonLegend = toolStripButtonLegend.Visible;
            config.showButtonPreference = buttonPrefs.Visible;
            config.showButtonZoomIn = toolStripButtonZoomIn.Visible;
            config.showButtonZoomOut = toolStripButtonZoomOut.Visible;
            config.showLegend = matrixGridLegend1.Visible;
            config.showRowHeaders = matrixMultiGrid1.ShowRowHeaders;
            config.showColumnHeaders = matrixMultiGrid1.ShowColumnHeaders;
            config.showTitles = matrixMultiGrid1.ShowTitles;
            config.selectBlocks = matrixMultiGrid1.SelectBlocks;

            return config;
        }

        /// <summary>
        /// Set the display of the MatrixMultiGridUI using the configuration passed in MatrixMultiGridConfig config
        /// </summary>
        /// <param name="config">MatrixMultiGridConfig configuration details</param>
        public void SetDisplayConfig( MatrixMultiGridConfig config )
        {
            // The ShowComboBoxN setters only store a flag, and combo visibility is applied in the
            // Load handler. Calling this after Load changes the labels, buttons and legend at once
            // but not the combos.
            ShowComboBox1 = config.showCB1;
            ShowComboBox2 = config.showCB2;
            ShowComboBox3 = config.showCB3;
            ShowComboBox4 = config.showCB4;

            ShowCB1Label = config.showCB1Label;
            ShowCB2Label = config.showCB2Label;
            ShowCB3Label = config.showCB3Label;
            ShowCB4Label = config.showCB4Label;

            ShowHideButton( MatrixMultiGridUIButtons.eColorSpectrumEditor, config.showButtonColorSpectrumEditor );
            ShowHideButton( MatrixMultiGridUIButtons.eLegend, config.showButtonLegend );
            ShowHideButton( MatrixMultiGridUIButtons.eMap, config.showButtonMap );
            ShowHideButton( MatrixMultiGridUIButtons.ePreference, config.showButtonPreference );
            ShowHideButton( MatrixMultiGridUIButtons.eZoomIn, config.showButtonZoomIn );
            ShowHideButton( MatrixMultiGridUIButtons.eZoomOut, config.showButtonZoomOut );

            // Also rebinds the legend to the first grid and syncs the Legend button's check.
            ShowLegend( config.showLegend );

            matrixMultiGrid1.ShowRowHeaders = config.showRowHeaders;
            matrixMultiGrid1.ShowColumnHeaders = config.showColumnHeaders;
            matrixMultiGrid1.ShowTitles = config.showTitles;
            matrixMultiGrid1.SelectBlocks = config.selectBlocks;
        }

        private void MatrixGridUI_Load( Object sender, EventArgs e )
        {
            // The separator before the combos shows only when at least one combo is requested.
            if ( showCB1 || showCB2 || showCB3 || showCB4 )
            {
                toolStripSeparator1.Visible = true;
            }
            else
            {
                toolStripSeparator1.Visible = false;
            }

            toolStripComboBox1.Visible = showCB1;
            toolStripComboBox2.Visible = showCB2;
            toolStripComboBox3.Visible = showCB3;
            toolStripComboBox4.Visible = showCB4;

            // The designer marks the Legend button checked while the legend starts hidden. This
            // brings the button in line with the legend as it stands at Load.
            toolStripButtonLegend.Checked = matrixGridLegend1.Visible;
        }

        /// <summary>
        /// Overrides the Dispose method of the Control class so we may 
        /// dispose of unmanaged resources we are holding onto.
        /// </summary>
        /// <param name="disposing">Set to true if disposing.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Number of grids the MatrixMultigrid should contain
        /// </summary>
        public int NumberOfGrids
        {
            // The designer starts the grid with 12.
            get { return matrixMultiGrid1.NumberOfGrids; }
            set { matrixMultiGrid1.NumberOfGrids = value; }
        }

        /// <summary>Create grids in the the m- by -n matrix the MatrixMultiGrid control</summary>
        /// <param name="sz">The number of columns and rows in the matrix</param>
        public void CreateGridMatrix( Size sz )
        {
            matrixMultiGrid1.CreateGridMatrix( sz );
        }

        /// <summary>
        /// Get the MultiGrid 
        /// </summary>
        public MatrixMultiGrid MultiGrid { get { return matrixMultiGrid1; } }

        /// <summary>
        /// The header Font
        /// </summary>
        public Font HeaderFont
        {
            // Sets the static font shared by all instances.
            set { headerFont = value; }
            get { return headerFont; }
        }

        /// <summary>
        /// The column header text
        /// </summary>
        public string ColumnHeader
        {
            set { columnHeader = value; }
            get { return columnHeader; }
        }

        /// <summary>
        /// The row header text
        /// </summary>
        public string RowHeader
        {
            set { rowHeader = value; }
            get { return rowHeader; }
        }

        /// <summary>
        /// The direction string or title used in the tool tip
        /// </summary>
        public string DirectionString_BiDirectional
        {
            set { directionStringBi = value; }
            get { return directionStringBi; }
        }

        /// <summary>
        /// The direction string or title used in the tool tip
        /// </summary>
        public string DirectionString_UniDirectional
        {
            set { directionStringUni = value; }
            get { return directionStringUni; }
        }


        /// <summary>
        /// Show/Hide the column header labels
        /// </summary>
        public bool ShowColumnHeaders
        {
            set { matrixMultiGrid1.ShowColumnHeaders = value; }
            get { return matrixMultiGrid1.ShowColumnHeaders; }
        }


        /// <summary>
        /// Show/Hide the row header labels
        /// </summary>
        public bool ShowRowHeaders
        {
            set { matrixMultiGrid1.ShowRowHeaders = value; }
            get { return matrixMultiGrid1.ShowRowHeaders; }
        }

        /// <summary>
        /// Show/hide the title bars
        /// </summary>
        public bool ShowTitles
        {
            set { matrixMultiGrid1.ShowTitles = value; }
            get { return matrixMultiGrid1.ShowTitles; }
        }

        //-------------------------------------------------------------------------------
        /// <summary>
        /// All of these paths will be search to find the ColorScheme.xml files.
        /// Multiple paths are separated by semicolons and the path name can be
        /// a complete path or contain the \ escape char.
        /// </summary>
        public string ColorSchemePaths
        {
            set { pathSchemes = value; }
            get { return pathSchemes; }
        }

        //-------------------------------------------------------------------------------
        /// <summary>
        /// This registry key is used to write and/or read the values from the
        /// registry. If this value is null, no attempt is made to read or write 
        /// the registry.
        /// </summary>
        public RegistryKey registryKey
        {
            // Assigning a key starts a registry read at once. A null key skips all registry reads
            // and writes.
            set
            {
                regKey = value;
                LoadRegistryData();
            }
            get { return regKey; }
        }

        //--------------------------------------------------------
        /// <summary>
        /// Get/Set the visibility of the first combo box
        /// </summary>
        public bool ShowComboBox1
        {
            // Only stores the flag. The combo's visibility is set from it in the Load handler, so
            // a change made after Load does not show.
            set { showCB1 = value; }
            get { return showCB1; }
        }

        /// <summary>
        /// The combobox in the first position
        /// </summary>
        public ToolStripComboBox ComboBox1
        {
            get { return toolStripComboBox1; }
        }

        /// <summary>
        /// Get/Set the visibility of the second combo box
        /// </summary>
        public bool ShowComboBox2
        {
            set { showCB2 = value; }
            get { return showCB2; }
        }

        /// <summary>
        /// The combobox in the second position
        /// </summary>
        public ToolStripComboBox ComboBox2
        {
            get { return toolStripComboBox2; }
        }

        /// <summary>
        /// Get/Set the visibility of the third combo box
        /// </summary>
        public bool ShowComboBox3
        {
            set { showCB3 = value; }
            get { return showCB3; }
        }

        /// <summary>
        /// The combobox in the third position
        /// </summary>
        public ToolStripComboBox ComboBox3
        {
            get { return toolStripComboBox3; }
        }

        /// <summary>
        /// Get/Set the visibility of the fourth combo box
        /// </summary>
        public bool ShowComboBox4
        {
            set { showCB4 = value; }
            get { return showCB4; }
        }

        /// <summary>
        /// The combobox in the 4th position
        /// </summary>
        public ToolStripComboBox ComboBox4
        {
            get { return toolStripComboBox4; }
        }

        /// <summary>
        /// Determine the background color of the grid header
        /// </summary>
        public Color HeaderBackgroundColor
        {
            set { headerBackgroundColor = value; }
            get { return headerBackgroundColor; }
        }

        /// <summary>
        ///1st Combo Box Label Visible
        /// </summary>
        public bool ShowCB1Label
        {
            // Unlike the combo flags, label visibility takes effect as soon as it is set.
            set { toolStripLabel1.Visible = value; }
            get { return toolStripLabel1.Visible; }
        }

        /// <summary>
        /// 1st Combo Box Label
        /// </summary>
        public string TextCB1Label
        {
            set { toolStripLabel1.Text = value; }
            get { return toolStripLabel1.Text; }
        }

        /// <summary>
        /// 2nd Combo Box Label Visible
        /// </summary>
        public bool ShowCB2Label
        {
            set { toolStripLabel2.Visible = value; }
            get { return toolStripLabel2.Visible; }
        }

        /// <summary>
        /// 2nd Combo Box Label
        /// </summary>
        public string TextCB2Label
        {
            set { toolStripLabel2.Text = value; }
            get { return toolStripLabel2.Text; }
        }
        /// <summary>
        /// 3rd Combo Box Label Visible
        /// </summary>
        public bool ShowCB3Label
        {
            set { toolStripLabel3.Visible = value; }
            get { return toolStripLabel3.Visible; }
        }

        /// <summary>
        /// 3rd Combo Box Label
        /// </summary>
        public string TextCB3Label
        {
            set { toolStripLabel3.Text = value; }
            get { return toolStripLabel3.Text; }
        }

        /// <summary>
        /// 4th Combo Box Label Visible
        /// </summary>
        public bool ShowCB4Label
        {
            set { toolStripLabel4.Visible = value; }
            get { return toolStripLabel4.Visible; }
        }

        /// <summary>
        /// 4th Combo Box Label
        /// </summary>
        public string TextCB4Label
        {
            set { toolStripLabel4.Text = value; }
            get { return toolStripLabel4.Text; }
        }

        //-------------------------------------------------------------------------------
        private void ShowHideButton( MatrixMultiGridUIButtons button, bool show )
        {
            // Values outside the enum are ignored.
            switch ( button )
            {
                case MatrixMultiGridUIButtons.eColorSpectrumEditor:
                    toolStripButtonColorMap.Visible = show;
                    break;
                case MatrixMultiGridUIButtons.eLegend:
                    toolStripButtonLegend.Visible = show;
                    break;
                case MatrixMultiGridUIButtons.eMap:
                    toolStripButtonMap.Visible = show;
                    break;
                case MatrixMultiGridUIButtons.ePreference:
                    buttonPrefs.Visible = show;
                    break;
                case MatrixMultiGridUIButtons.eZoomIn:
                    toolStripButtonZoomIn.Visible = show;
                    break;
                case MatrixMultiGridUIButtons.eZoomOut:
                    toolStripButtonZoomOut.Visible = show;
                    break;

                default:
                    break;
            }
        }

        //-------------------------------------------------------------------------------
        /// <summary>
        /// Hides the button specified.
        /// </summary>
        /// <param name="button">The button to hide.</param>
        public void HideButton( MatrixMultiGridUIButtons button )
        {
            ShowHideButton( button, false );
        }

        //-------------------------------------------------------------------------------
        /// <summary>
        /// Shows the button specified.
        /// </summary>
        /// <param name="button">The button to show.</param>
        public void ShowButton( MatrixMultiGridUIButtons button )
        {
            ShowHideButton( button, true );
        }

        /// <summary>
        /// Load a color lookup table
        /// </summary>
        /// <param name="generator">object with Color Lookup Parameters</param>
        /// <returns>True if sucessful, else false</returns>
        public bool LoadColorTableFromGenerator(ColorLookupTableGenerator generator)
        {
            // A null generator leaves every grid unchanged and returns false.
            if ( generator == null )
                return false;

            // Grid indices with no layout are skipped.
            for ( int i = 0; i < matrixMultiGrid1.NumberOfGrids; i++ )
            {
                GridLayout gl = matrixMultiGrid1.GetMatrixGrid( i );
                if (gl != null)
                    gl.MatrixCtrl.SetColorTableFromGenerator(generator);
            }
            // The legend is rebound so it draws from the new table.
            InitLegend();

            return true;
        }

        /// <summary>
        /// Attach the spectrum bar legend to the first available grid
        /// </summary>
        public void InitLegend()
        {
            // The legend binds to the first index that has a layout. If none has one, the legend
            // keeps its previous grid.
            for ( int i = 0; i < matrixMultiGrid1.NumberOfGrids; i++ )
            {
                GridLayout gl = matrixMultiGrid1.GetMatrixGrid( i );
                if (gl != null)
                {
                    matrixGridLegend1.GridCtrl = gl.MatrixCtrl;
                    matrixGridLegend1.Refresh();
                    return;
                }
            }
        }

        //-------------------------------------------------------------------------------
        private bool LoadRegistryData()
        {
            try
            {
                if ( registryKey != null )
                {
                    int nTmp = (int)registryKey.GetValue( "SelectBorderColor" );

                    nTmp = (int)registryKey.GetValue( "GridLineColor" );

                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        //-------------------------------------------------------------------------------
        private void toolStripButton2_Click( object sender, EventArgs e )
        {
            matrixMultiGrid1.IncrementZoom();
        }

        //-------------------------------------------------------------------------------
        private void toolStripButton3_Click( object sender, EventArgs e )
        {
            matrixMultiGrid1.DecrementZoom();
        }

        //-------------------------------------------------------------------------------
        ///<summary>
        /// Check to see if the map is visible.
        /// </summary>
        /// <returns>TRUE if visible, else returns FALSE</returns>
        public bool IsMapVisible()
        {
            // Returns false both when no map was ever opened and when it is hidden or closed.
            if ( formMiniMap == null )
                return false;

            if ( !formMiniMap.Visible )
                return false;

            return true;
        }

        //-------------------------------------------------------------------------------
        ///<summary>
        /// Close the map window.
        /// </summary>
        public void CloseMap()
        {
            if ( formMiniMap != null )
            {
                formMiniMap.Close();
            }
        }

        /// <summary>
        /// CellSelectionChanged helps handle selection changes between multiple grids so the
        /// grids stay in sync.
        /// </summary>
        public event CellSelectionChangedEventHandler CellSelectionChanged;

        /// <summary>
        /// OnCellSelectionChanged() calls the event handler for CellSelectionChanged to
        /// notify the client that the cell selection has been changed.
        /// </summary>
        public virtual void OnCellSelectionChanged()
        {

            // Handlers receive this control as sender, not the inner grid.
            EventArgs e = new EventArgs();
            if ( CellSelectionChanged != null )
                CellSelectionChanged( this, e );

        }
        /// <summary>
        /// Color Lookup Table Changed is used to notify the client that the user
        /// had made changes to the color lookup via this user control. The client
        /// can then decided wheter or not to update the local data.
        /// </summary>
        public event ColorLookupTableChangedEventHandler ColorLookupTableChanged;

        /// <summary>
        /// Raised only from the colour editor. LoadColorTableFromGenerator changes the tables
        /// without raising it.
        /// </summary>
        void OnColorLookupTableChanged( ColorLookupTableGenerator generator )
        {
            ColorLookupTableChangedEvents e = new ColorLookupTableChangedEvents();
            e.generator = generator;
            if ( ColorLookupTableChanged != null )
                ColorLookupTableChanged( this, e );

        }

        /// <summary>
        /// Event which is triggered when Table Combo Box Selection has changed
        /// </summary>
        public event ComboBox1SelectionChangedEventHandler ComboBox1SelectionChanged;

        /// <summary>
        /// Event which is triggered when Column Combo Box Selection has changed
        /// </summary>
        public event ComboBox1SelectionChangedEventHandler ComboBox2SelectionChanged;

        /// <summary>
        /// Event which is triggered when HitType Combo Box Selection has changed
        /// </summary>
        public event ComboBox1SelectionChangedEventHandler ComboBox3SelectionChanged;

        /// <summary>
        /// Event which is triggered when HitType Combo Box Selection has changed
        /// </summary>
        public event ComboBox1SelectionChangedEventHandler ComboBox4SelectionChanged;


        /// <summary>
        /// SelectedIndexChanged also fires for changes made in code, so setting SelectedIndex from
        /// the caller raises ComboBox1SelectionChanged too.
        /// </summary>
        private void ComboBox1_SelectedIndexChanged( object sender, EventArgs e )
        {
            ComboBoxSelectionChangedEventHandler eCB = new ComboBoxSelectionChangedEventHandler();
            eCB.Index = ComboBox1.SelectedIndex;
            if ( ComboBox1.SelectedItem != null )
                eCB.Text = ComboBox1.SelectedItem.ToString();
            eCB.Object = ComboBox1.SelectedItem;

            if ( ComboBox1SelectionChanged != null )
                ComboBox1SelectionChanged( this, eCB );

        }

        /// <summary>
        /// Same pattern as combo 1: Index is -1 and Text is empty when nothing is selected.
        /// </summary>
        private void ComboBox2_SelectedIndexChanged( object sender, EventArgs e )
        {
            ComboBoxSelectionChangedEventHandler eCB = new ComboBoxSelectionChangedEventHandler();
            eCB.Index = ComboBox2.SelectedIndex;
            if ( ComboBox2.SelectedItem != null )
                eCB.Text = ComboBox2.SelectedItem.ToString();
            eCB.Object = ComboBox2.SelectedItem;

            if ( ComboBox2SelectionChanged != null )
                ComboBox2SelectionChanged( this, eCB );
        }

        /// <summary>
        /// Same pattern as combo 1, for the third combo.
        /// </summary>
        private void ComboBox3_SelectedIndexChanged( object sender, EventArgs e )
        {
            ComboBoxSelectionChangedEventHandler eCB = new ComboBoxSelectionChangedEventHandler();
            eCB.Index = ComboBox3.SelectedIndex;
            if ( ComboBox3.SelectedItem != null )
                eCB.Text = ComboBox3.SelectedItem.ToString();
            eCB.Object = ComboBox3.SelectedItem;

            if ( ComboBox3SelectionChanged != null )
                ComboBox3SelectionChanged( this, eCB );
        }

        /// <summary>
        /// Same pattern as combo 1, for the fourth combo.
        /// </summary>
        private void ComboBox4_SelectedIndexChanged( object sender, EventArgs e )
        {
            ComboBoxSelectionChangedEventHandler eCB = new ComboBoxSelectionChangedEventHandler();
            eCB.Index = ComboBox4.SelectedIndex;
            if ( ComboBox4.SelectedItem != null )
                eCB.Text = ComboBox4.SelectedItem.ToString();
            eCB.Object = ComboBox4.SelectedItem;

            if ( ComboBox4SelectionChanged != null )
                ComboBox4SelectionChanged( this, eCB );
        }

        /// <summary>
        /// The designer wires the combo event here, and this forwards it to the handler that builds
        /// the event args.
        /// </summary>
        private void toolStripComboBox1_SelectedIndexChanged( object sender, EventArgs e )
        {
            ComboBox1_SelectedIndexChanged( sender, e );
        }

        private void toolStripComboBox2_SelectedIndexChanged( object sender, EventArgs e )
        {
            ComboBox2_SelectedIndexChanged( sender, e );
        }

        private void toolStripComboBox3_SelectedIndexChanged( object sender, EventArgs e )
        {
            ComboBox3_SelectedIndexChanged( sender, e );
        }

        private void toolStripComboBox4_SelectedIndexChanged( object sender, EventArgs e )
        {
            ComboBox4_SelectedIndexChanged( sender, e );
        }


        private void buttonPrefs_Click( object sender, EventArgs e )
        {
            Preferences dlg = new Preferences();

            // The dialog opens with the grid's current colours, and they change only on OK.
            dlg.colorGrid = matrixMultiGrid1.GridLineColor;
            dlg.colorSelection = matrixMultiGrid1.SelectBorderColor;

            if ( dlg.ShowDialog( this ) == DialogResult.OK )
            {
                // The colours are applied before the registry write, so a failed write still
                // leaves the new colours on screen.
                matrixMultiGrid1.SelectBorderColor = dlg.colorSelection;
                matrixMultiGrid1.GridLineColor = dlg.colorGrid;

                try
                {
                    if ( registryKey != null )
                    {
                        // Colours are stored as ARGB integers under the same names
                        // LoadRegistryData reads.
                        registryKey.SetValue( "SelectBorderColor", matrixMultiGrid1.SelectBorderColor.ToArgb() );
                        registryKey.SetValue( "GridLineColor", matrixMultiGrid1.GridLineColor.ToArgb() );
                    }
                }
                catch
                {

                }

            }
        }

        private void toolStripButton5_Click( object sender, EventArgs e )
        {
            // CheckOnClick flips Checked before Click is raised, so Checked here is already the
            // state the user asked for.
            if ( toolStripButtonLegend.Checked )
            {
                if ( userCtrlLegend != null )
                {
                    userCtrlLegend.Visible = true;
                }
                else
                {
                    // The legend is bound to the first grid before it is shown, so it draws that
                    // grid's current colour table.
                    InitLegend();
                    matrixGridLegend1.Visible = true;
                }
            }
            else
            {
                if ( userCtrlLegend != null )
                {
                    userCtrlLegend.Visible = false;
                }
                else
                {
                    matrixGridLegend1.Visible = false;
                }
            }
        }

        /// <summary>
        /// Get/Set whether to show the spectrum bar legend
        /// </summary>
        public void ShowLegend( bool show )
        {
            // With no custom legend the default legend is bound before its visibility is set. In
            // both branches the Legend button's check follows show.
            if ( userCtrlLegend == null )
            {
                InitLegend();
                matrixGridLegend1.Visible = show;
            }
            else
            {
                userCtrlLegend.Visible = show;
            }

            toolStripButtonLegend.Checked = show;
        }

        /// <summary>
        /// Set the user control that will be shown instead of the MatrixGridLegend
        /// </summary>
        public void SetLegend( UserControl userCtrl )
        {
            // Remove existing
            if ( userCtrlLegend != null )
            {
                // The previous custom legend is only detached, not disposed, so its owner must
                // dispose it.
                toolStripContainer1.ContentPanel.Controls.Remove( userCtrlLegend );
            }

            userCtrlLegend = userCtrl;

            // remove the default
            toolStripContainer1.ContentPanel.Controls.Remove( matrixGridLegend1 );
            // From here the default legend is out of the content panel. Nothing in this class adds
            // it back, so passing null leaves no legend shown.
            matrixGridLegend1.Hide();

            if ( userCtrl == null )
                return;

            // The control is added after the Fill-docked grid, so it comes later in Controls.
            // WinForms docks later controls first, so it takes the right edge before the grid
            // fills what is left.
            toolStripContainer1.ContentPanel.Controls.Add( userCtrl );
            userCtrl.Dock = DockStyle.Right;

            userCtrl.Show();

            // Shows the new legend and sets the Legend button to checked to match.
            ShowLegend( true );
        }

        /// <summary>
        /// Forwards the inner grid's selection event to this control's subscribers.
        /// </summary>
        private void matrixMultiGrid1_CellSelectionChanged( object sender, EventArgs e )
        {
            OnCellSelectionChanged();
        }

        /// <summary>
        /// The colour editor is seeded only from grid 0, so at least one grid with a layout at
        /// index 0 is needed. Otherwise the click does nothing.
        /// </summary>
        private void toolStripButton4_Click( object sender, EventArgs e )
        {
            if ( matrixMultiGrid1.NumberOfGrids < 1 )
                return;

            GridLayout gl = matrixMultiGrid1.GetMatrixGrid( 0 );
            if ( gl == null )
                return;

            ColorLookupGenerator dlg = new ColorLookupGenerator();
            // The old generator may be null. The dialog then keeps its own defaults for the table
            // settings.
            ColorLookupTableGenerator oldGenerator = gl.MatrixCtrl.TableGenerator;

            dlg.MinValidValue = gl.MatrixCtrl.ValidDataRangeMin;
            dlg.MaxValidValue = gl.MatrixCtrl.ValidDataRangeMax;

            dlg.Values = gl.MatrixCtrl.GetValueArray();

            dlg.Path = ColorSchemePaths;
            dlg.DirectionString_BiDirectional = directionStringBi;
            dlg.DirectionString_UniDirectional = directionStringUni;
            if ( oldGenerator != null )
            {
                dlg.TableName = oldGenerator.TableName;
                dlg.MaxValue = oldGenerator.MaxValue;
                dlg.MinValue = oldGenerator.MinValue;
                dlg.ColorInvalid = oldGenerator.InvalidColor;
                dlg.NumberOfColors = oldGenerator.NumberOfColors;
                dlg.InterpolationMode = oldGenerator.Interpolation;
                dlg.Direction = oldGenerator.DataDirection;

                // The generator keeps SerializableColor wrappers while the dialog works with plain
                // Color values, so each entry is unwrapped here. Any other type in the list makes
                // the cast throw.
                dlg.ColorArray = new ArrayList();
                for ( int i = 0; i < oldGenerator.ColorArray.Count; i++ )
                {
                    ColorLookupTableGenerator.SerializableColor c = (ColorLookupTableGenerator.SerializableColor)oldGenerator.ColorArray[i];
                    dlg.ColorArray.Add( c.color );
                }
            }

            if ( dlg.ShowDialog( this ) == DialogResult.OK )
            {
                // A fresh generator is built on every OK, and the previous one is left as it was.
                ColorLookupTableGenerator generator = new ColorLookupTableGenerator();

                generator.TableName = dlg.TableName;
                generator.MaxValue = dlg.MaxValue;
                generator.MinValue = dlg.MinValue;
                generator.Interpolation = dlg.InterpolationMode;
                generator.InvalidColor = dlg.ColorInvalid;
                generator.NumberOfColors = dlg.NumberOfColors;
                generator.ColorArray = new ArrayList();
                generator.DataDirection = dlg.Direction;
                generator.FilePath = dlg.FilePath;

                for ( int i = 0; i < dlg.ColorArray.Count; i++ )
                {
                    // Colours are wrapped back into SerializableColor for the generator's list.
                    ColorLookupTableGenerator.SerializableColor c = new ColorLookupTableGenerator.SerializableColor();
                    c.color = (Color)dlg.ColorArray[i];
                    generator.ColorArray.Add( c );
                }

                // The same generator instance goes to every grid, so all grids share one colour
                // scale.
                for ( int i = 0; i < matrixMultiGrid1.NumberOfGrids; i++ )
                {
                    gl = matrixMultiGrid1.GetMatrixGrid( i );
                    if ( gl != null )
                    {
                        gl.MatrixCtrl.SetColorTableFromGenerator( generator );
                    }
                }

                // The legend is rebound before the event is raised, so listeners see the grids and
                // legend already updated.
                InitLegend();
                OnColorLookupTableChanged( generator );
            }
        }

        private void toolStripButtonMap_Click( object sender, EventArgs e )
        {
            // Closing a modeless form disposes it, so after any close the next click builds a new
            // map window.
            if ( formMiniMap == null || formMiniMap.IsDisposed == true )
            {
                formMiniMap = new ControlMapForm( "Map", "MatrixMultiGridUI", matrixMultiGrid1.Table );
                formMiniMap.ControlButton = toolStripButtonMap;
                formMiniMap.FitHeight = false;
                formMiniMap.MapWidth = 200;
                formMiniMap.MaxFitHeightRatio = 4.0f;
                formMiniMap.Show();
            }
            else
            {
                // The button toggles its own check on click, so a second click while the map is
                // open closes it.
                formMiniMap.Close();
            }
        }

        private void autoToolStripMenuItem_Click( object sender, EventArgs e )
        {
            // The choice is made on aspect. For example, the designer size of 453x356 is wider
            // than tall and fits to width, while a square area fits to height.
            Rectangle r = ClientRectangle;

            if ( r.Width > ClientRectangle.Height )
            {
                matrixMultiGrid1.FitToWidth();
            }
            else
            {
                matrixMultiGrid1.FitToHeight();
            }
        }

        private void widghtToolStripMenuItem_Click( object sender, EventArgs e )
        {
            matrixMultiGrid1.FitToWidth();
        }

        private void heightToolStripMenuItem_Click( object sender, EventArgs e )
        {
            matrixMultiGrid1.FitToHeight();
        }

        //---------------------------------------------------------------
        /// <summary>
        /// Remove all references the grid has with client ojbects and dispose of the child controls.
        /// </summary>
        public void Clear()
        {
            // The grid drops its client references before its controls are removed and disposed.
            // The call ends by disposing this control, so no member may be used after Clear.
            matrixMultiGrid1.Clear();
            this.toolStripContainer1.ContentPanel.Controls.Clear();
            matrixMultiGrid1.Dispose();
            matrixGridLegend1.Dispose();
            toolStripContainer1.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Builds one image of all grids and, if the default legend is visible, the legend beside
        /// them. Returns null when the grid produces no image or one with zero width.
        /// </summary>
        public Bitmap GetFullBitmap( bool hideSelection )
        {
            Bitmap bitmapGrid = matrixMultiGrid1.GetFullBitmap( hideSelection );
            if ( bitmapGrid == null )
                return null;

            if ( bitmapGrid.Width <= 0 )
                return null;
            
            // Only the default legend is checked. A control given to SetLegend never appears in
            // the image, and when the default legend is hidden the grid bitmap is returned as it
            // is.
            if( !matrixGridLegend1.Visible )
                return bitmapGrid;
            
            const int PAD = 4;
            int w = matrixGridLegend1.Width + PAD;
            int gridWidth = bitmapGrid.Width;
            int h = bitmapGrid.Height;

            // The legend strip is w wide, so the composite is grid plus legend. For example, a
            // grid image of 800x600 and the designer's legend width of 117 give w = 121 and a
            // 921x600 bitmap. The grid stays at full size on the left, there is a 4-pixel gap, and
            // the legend starts at x = 804.
            Bitmap bitmap = new Bitmap( gridWidth + w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb );

            Graphics g = Graphics.FromImage( bitmap );
            // The light grey fill is what shows in the 4-pixel gap and above and below a legend
            // shorter than the grid.
            g.FillRectangle( Brushes.LightGray, new Rectangle( 0, 0, bitmap.Width, bitmap.Height ) );

            Rectangle rectSrc = new Rectangle( 0, 0, bitmapGrid.Width, bitmapGrid.Height );
            Rectangle rectDest = new Rectangle( 0, 0, bitmap.Width - w, bitmap.Height );
            g.DrawImage( bitmapGrid, rectDest, rectSrc, GraphicsUnit.Pixel );
            // The grid bitmap is disposed once copied, so on this path only the composite leaves
            // the method.
            bitmapGrid.Dispose();

            if ( matrixGridLegend1.Visible && w > PAD )
            {
                Bitmap bitmapLegend = matrixGridLegend1.GetBitmap( new Size( w - PAD, h ) );
                // A legend taller than the grid is squeezed into the grid's height rather than
                // making the image taller.
                if ( bitmapLegend.Height > h )
                {
                    rectDest = new Rectangle( gridWidth + PAD, 0, w - PAD, h );
                }
                else
                {
                    // A legend shorter than the grid is centred vertically. For example, h = 600
                    // and a legend height of 400 give yPad = 100, so it is drawn from y = 100 to y
                    // = 500.
                    int yPad = ( h  - bitmapLegend.Height ) / 2;
                    rectDest = new Rectangle( gridWidth + PAD, yPad, w - PAD, bitmapLegend.Height);
                }

                rectSrc = new Rectangle( 0, 0, bitmapLegend.Width, bitmapLegend.Height );
                g.DrawImage( bitmapLegend, rectDest, rectSrc, GraphicsUnit.Pixel );
                bitmapLegend.Dispose();
            }

            return bitmap;
        }

        public void SaveImageToDisk()
        {
            DialogResult savedResult = saveFileDialogImage.ShowDialog( this );
            if ( savedResult == DialogResult.OK )
            {
                Image bitmap = null;

                try
                {
                    bitmap = GetFullBitmap( true );

                    // The format comes only from the extension, compared without case. Anything
                    // else, including "jpg", "jpeg", "tif" or no extension, is written as JPEG.
                    string strExt = Path.GetExtension( saveFileDialogImage.FileName ).TrimStart( '.' );
                    if ( strExt.ToUpper() == "PNG" )
                        bitmap.Save( saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Png );
                    else if ( strExt.ToUpper() == "TIFF" )
                        bitmap.Save( saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Tiff );
                    else if ( strExt.ToUpper() == "GIF" )
                        bitmap.Save( saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Gif );
                    else if ( strExt.ToUpper() == "BMP" )
                        bitmap.Save( saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Bmp );
                    else
                        bitmap.Save( saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Jpeg );
                }
                catch
                {
                    // Any failure ends here with bitmap set to null, including the null-reference
                    // error when GetFullBitmap returns null. The single message below covers every
                    // cause.
                    if ( bitmap != null )
                        bitmap.Dispose();

                    bitmap = null;
                }


                // Reached only after the user chose OK in the file dialog. Cancelling shows
                // nothing.
                if ( bitmap == null )
                {
                    MessageBox.Show( "The resulting image was too large to generate.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                }
            }
        }

        private void toolStripSaveImage_Click( object sender, EventArgs e )
        {
            SaveImageToDisk();
        }

    }
}
