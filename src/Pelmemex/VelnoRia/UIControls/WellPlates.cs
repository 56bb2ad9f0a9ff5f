using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections; 
using System.Windows.Forms;


// An implementaiton for a microplate backing object in the UI
using Pelmemex.VelnoRia.UIControls; //UIWell
using Pelmemex.VelnoRia.DataModel; //ContainerDefinition,ContainerWell

namespace Pelmemex.VelnoRia.UIControls
{
	/// <summary>
	/// 96-well SBS standard
	/// </summary>
	public class SBS96Format : MicroPlateFormat
	{
        // microplate dimensions are from http://www.sbsonline.org/standards/microtiter_stds.html (Metric SBS Approved Format)

		/// <summary>
		/// default constructor
		/// </summary>
		public SBS96Format()
		{
            SBS96Format.SetWellFormats(this);
		}

        /// <summary>
        /// Offsets are in millimetres from the plate's top-left corner to the first well. The
        /// radius is half the spacing, so neighbouring wells touch. Static so VelnoRiaCustom can
        /// apply the same layout to itself.
        /// </summary>
        public static void SetWellFormats(MicroPlateFormat format)
        {
            format.wellYOffSet = 11.24f;
            format.wellXOffSet = 14.38f;
            format.wellSpacing = 9f;
            format.wellRadius = 4.5f;
            format.numWellCols = 12;
            format.numWellRows = 8;
        }

		public override string ToString()
		{
			return "SBS96";
		}
	}

    /// <summary>
    ///  384-well SBS standard 
    /// </summary>
    public class SBS384Format : MicroPlateFormat
    {
   

        /// <summary>
        /// default constructor
        /// </summary>
        public SBS384Format()
        {
            SBS384Format.SetWellFormats(this);
        }

        /// <summary>
        /// Spacing halves to 4.5 mm, which fits 24 by 16 wells.
        /// </summary>
        public static void SetWellFormats(MicroPlateFormat format)
        {
            format.wellYOffSet = 8.99f;
            format.wellXOffSet = 12.13f;
            format.wellSpacing = 4.5f;
            format.wellRadius = 2.25f;
            format.numWellCols = 24;
            format.numWellRows = 16;
        }

        public override string ToString()
        {
            return "SBS384";
        }
    }

    /// <summary>
    ///  384-well SBS standard, group of wells separated by an empty column
    /// </summary>
    public class SBS384FormatModified : MicroPlateFormat
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public SBS384FormatModified()
        {
            SBS384FormatModified.SetWellFormats(this);
        }

        /// <summary>
        /// Two extra columns numbered from 0. The X offset is one spacing left of SBS384, so column
        /// 1 lands at 12.13 mm exactly as in SBS384, with columns 0 and 25 on either side.
        /// </summary>
        public static void SetWellFormats(MicroPlateFormat format)
        {
            format.wellYOffSet = 8.99f;
            format.wellXOffSet = 7.63f; //12.13f - 4.5f;
            format.wellSpacing = 4.5f;
            format.wellRadius = 2.25f;
            format.numWellCols = 26;
            format.numWellRows = 16;
            format.numColumnStart = 0; // convenient to have first col = 0
        }

        public override string ToString()
        {
            return "SBS384Mod";
        }
    }


    /// <summary>
    ///  1536-well SBS standard 
    /// </summary>
    public class SBS1536Format : MicroPlateFormat
    {
      
        /// <summary>
        /// default constructor
        /// </summary>
        public SBS1536Format()
        {
            SBS1536Format.SetWellFormats(this);
        }

        /// <summary>
        /// Spacing of 2.25 mm is a quarter of the 96-well pitch, which fits 48 by 32 wells.
        /// </summary>
        public static void SetWellFormats(MicroPlateFormat format)
        {
            format.wellYOffSet = 7.865f;
            format.wellXOffSet = 11.005f;
            format.wellSpacing = 2.25f;
            format.wellRadius = 1.125f;
            format.numWellCols = 48;
            format.numWellRows = 32;
        }

        public override string ToString()
        {
            return "SBS1536";
        }
    }

    /// <summary>
    /// Base layout. Subclasses fill the fields, then InitializeWellplate builds the wells and the
    /// row and column containers from them.
    /// </summary>
    public class MicroPlateFormat : IMicroPlateFormat
    {
        public float wellYOffSet;
        public float wellXOffSet;
        public float wellSpacing;
        public float wellRadius;
        public int numWellCols;
        public int numWellRows;
        /// <summary>
        /// First column number: 1 normally, 0 for SBS384FormatModified. It feeds column labels,
        /// container names and well column indexes.
        /// </summary>
        public int numColumnStart = 1; 

        #region Interface
        public float WellYOffSet()
        {
            return wellYOffSet;
        }

        public float WellXOffSet()
        {
            return wellXOffSet;
        }

        public float WellSpacing()
        {
            return wellSpacing;
        }

        public float WellRadius()
        {
            return wellRadius;
        }

        public int NumberRows()
        {
            return numWellRows;
        }

        public int NumberCols()
        {
            return numWellCols;
        }

        #endregion Interface

        /// <summary>
        /// Empty for the base; VelnoRiaCustom returns its chip definition name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #region Containers

        protected WellContainer containerAllWells;
        protected WellContainer[] arRowContainers;
        protected WellContainer[] arColContainers;
        protected WellContainer[] arReagentContainers;
        protected WellContainer[] arSampleContainers;

        public WellContainer AllWellsContainer
        {
            get { return containerAllWells; }
        }

        /// <summary>
        /// Get a well by the row and column index
        /// </summary>
        /// <param name="nRow">row index 1-based</param>
        /// <param name="nCol"></param>
        /// <returns></returns>
        public UIWell GetWell(int nRow, int nCol)
        {
            // Row is 1-based (A is 1). Column is compared with the numbered column, so it includes
            // numColumnStart. Returns the first match in row-major order, or null.
            int i;
            UIWell well;
            for (i = 0; i < this.containerAllWells.Wells.Count; i++)
            {
                well = (UIWell)this.containerAllWells.Wells[i];
                if (well != null)
                {
                    if (well.RowNumericIndex == nRow && well.ColumnIndex == nCol)
                    {
                        return well;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get a well by the row and column index
        /// </summary>
        /// <param name="strRow">Row index can be letter or number</param>
        /// <param name="nCol">column index</param>
        /// <returns></returns>
        public UIWell GetWell(string strRow,int nCol)
        {
            int i;
            UIWell well;
            for ( i =0;i<this.containerAllWells.Wells.Count;i++) 
            {
                well=(UIWell)this.containerAllWells.Wells[i];
                if (well!= null)
                {
                    if ( well.RowIndex == strRow && well.ColumnIndex == nCol)
                    {
                        return well;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get a well by the row and column index
        /// </summary>
        /// <param name="strRowCol">Row index can be letter or number and the 
        /// index should be zero-based padded with 0</param>
        /// <returns></returns>
        public UIWell GetWell(string strRowCol)
        {
            int i;
            UIWell well;
            // Accepts a zero-padded or a plain column, so "B03" and "B3" both find row B column 3;
            // from column 10 up both forms are the same.
            for ( i =0;i<this.containerAllWells.Wells.Count;i++) 
            {
                well=(UIWell)this.containerAllWells.Wells[i];
                if (well!= null)
                {
                    string strLabel = well.RowIndex + well.ColumnIndex.ToString("00");
                    if ( strLabel == strRowCol)
                    {
                        return well;
                    }

                    strLabel = well.RowIndex + well.ColumnIndex.ToString("0");
                    if ( strLabel == strRowCol)
                    {
                        return well;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Get a well container by its name
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public WellContainer GetWellContainer(string strName)
        {
            int i;
            WellContainer c;

            for ( i =0;i<this.WellContainers.Count;i++) 
            {
                c=(WellContainer)this.WellContainers[i];
                if (c!= null)
                {
                    if ( c.Name == strName)
                    {
                        return c;
                    }                            
                }
            }
            return null;
        }

        

        /// <summary>
        /// Given a well and an offset from the well's centerpoint retrieve the neighboring well
        /// </summary>
        /// <param name="src"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public UIWell HitWellFromWell(UIWell src,PointF offset)
        {
            // calculate the next point
            PointF ptDsgn = src.CenterPoint;
            // The offset is in the same design units as CenterPoint. The first well whose design
            // area holds the shifted point wins, visible or not.
            PointF newPt = new PointF(ptDsgn.X + offset.X, src.CenterPoint.Y + offset.Y);

            // try and find the closest well
            for ( int i=0;i<this.containerAllWells.Wells.Count;i++) 
            {                
                UIWell well;
                well=(UIWell)this.containerAllWells.Wells[i];
                if (well!= null)
                {
                    if ( well.HitDesignPt(newPt))
                    {
                        return well;
                    }                            
                }               
            }
            return null;
        }

        /// <summary>
        /// Given a screen pt find a well
        /// </summary>
        /// <param name="mousePt"></param>
        /// <returns></returns>
        public UIWell HitWell(PointF mousePt)
        {
            // Only visible wells are tested; the first in row-major order whose DrawRect holds the
            // point wins.
            for ( int i=0;i<this.containerAllWells.Wells.Count;i++) 
            {
                UIWell well;
                well=(UIWell)this.containerAllWells.Wells[i];
                if (well!= null)
                {
                    if ( well.Visible)
                    {
                        if (well.DrawRect.Contains(mousePt))
                        {
                            return well;
                        }
                    }
                    
                }
            }
            return null;
        }

        #endregion  Containers

        #region Drawing Support
        /// <summary>
        /// Paints in layers: wells, then container bounds and labels, then overlays, so each later
        /// layer sits on top.
        /// </summary>
        public virtual void Draw(Graphics gc, PaintEventArgs e, float zoom)
        {
            // cache some info first
            // I need to know which wells are visible and
            Hashtable hash = new Hashtable (containerAllWells.Wells.Count);

            int i;
            // A well counts as visible if any container in WellContainers that holds it is
            // visible; a well in none of them is not drawn.
            for ( i=0;i<this.WellContainers.Count;i++) 
            {
                WellContainer c;
                c=(WellContainer)this.WellContainers[i];

                for (int j =0;j<c.Wells.Count;j++)
                {
                    UIWell well;
                    well = (UIWell)c.Wells[j];

                    if (hash.ContainsKey(well)) 
                    {
                        // if visible is false then keep it false
                        bool bVisible = (bool)hash[well];
                        // Only a false entry is updated, so once any container marks the well
                        // visible it stays visible.
                        if (!bVisible) hash[well] = c.Visible;
                    }
                    else
                    {
                         hash.Add(well,c.Visible);
                    }
                }
            }


            // draw all the wells            
            for ( i=0;i<this.containerAllWells.Wells.Count;i++) 
            {
                UIWell well;
                well=(UIWell)this.containerAllWells.Wells[i];
                if (well != null)
                {
                    if (hash.ContainsKey(well))
                    {
                        bool bVisible = (bool)hash[well];
                        // Hidden wells are still passed to Draw, with bVisible false.
                        well.Draw(gc,zoom,bVisible,new RectangleF(e.ClipRectangle.Left,e.ClipRectangle.Top,e.ClipRectangle.Width,e.ClipRectangle.Height));
                    }                    
                }
                
            }

            // draw the containrers
            for ( i=0;i<this.WellContainers.Count;i++) 
            {
                WellContainer c;
                c=(WellContainer)this.WellContainers[i];
                c.Draw(gc,zoom);
            }

            // draw the filters
            for (i=0;i<this.GraphicOverlays.Count;i++)
            {
                GraphicOverlay o = (GraphicOverlay)this.GraphicOverlays[i];
                o.Draw(gc,zoom,true,e.ClipRectangle);
            }
        }

        #endregion Drawing Support

        #region Initialization


        protected ArrayList GraphicOverlays = new ArrayList();
        protected ArrayList WellContainers = new ArrayList(); 

        // nceessary wells for a custom well format
        public virtual void InitializeWellplate(Microplate parentPlate) 
        {
            // Rebuilds from scratch, so a second call discards earlier containers.
            // containerAllWells is kept out of WellContainers, so it never sets visibility or
            // draws as a container.
            this.WellContainers.Clear();
            this.containerAllWells = new WellContainer("All Wells");
            this.containerAllWells.Visible = false;


            // row containers so I can identify the columns
            this.arRowContainers= new WellContainer[this.NumberRows()];
            for (int i=0;i<this.NumberRows();i++) 
            {
                // Row 0 is A, row 1 is B, and so on by character code.
                string strLabel = Convert.ToString((char)(i+65));
                this.arRowContainers[i] = new WellContainer("Row("+strLabel+")");
                this.arRowContainers[i].Label = strLabel;
                this.arRowContainers[i].AnchorLabel = AnchorPosition.Point.Right;
                this.arRowContainers[i].AnchorLabelTo = AnchorPosition.Point.Left;
                this.arRowContainers[i].DrawBounds = false;
                this.arRowContainers[i].ShowLabel = true;                
                this.arRowContainers[i].Visible = true;
                
                this.WellContainers.Add(this.arRowContainers[i]);
            }

            // col containers so I can identify rows
            this.arColContainers = new WellContainer[this.NumberCols()];
            for (int i=0;i<this.NumberCols();i++) 
            {
                // VelnoRiaM48 looks containers up by this "Col(n)" name, so keep the format.
                this.arColContainers[i] = new WellContainer("Col("+(i+this.numColumnStart).ToString()+")");
                this.arColContainers[i].Label = (i+this.numColumnStart).ToString();
                this.arColContainers[i].AnchorLabel = AnchorPosition.Point.Bottom;
                this.arColContainers[i].AnchorLabelTo = AnchorPosition.Point.Top;
                this.arColContainers[i].Visible = true;
                this.arColContainers[i].ShowLabel = true;
                this.arColContainers[i].DrawBounds = false;
                this.WellContainers.Add(this.arColContainers[i]);
            }

            // create the wells
            int index = 1;
            // Index is 1-based in row-major order: in the 96 format A1 is 1, A12 is 12, B1 is 13.
            for ( int nRow =0;nRow<this.NumberRows();nRow++) 
            {
               
                string strRow = Convert.ToString((char)(nRow+65));
                UIWell lastWell = null;

                for ( int nCol =0;nCol<this.NumberCols();nCol++) 
                {                    
                    UIWell well = new UIWell(strRow,nCol+this.numColumnStart);
                    well.Type = Pelmemex.VelnoRia.DataModel.Dispensing.ContainerWell.WellType.Any; //not necessary two look for parent container to determine
                    well.RowNumericIndex = nRow+1;
                    well.Radius = this.WellRadius();
                    // link the well
                    well.Anchor = lastWell;// last Well
                    // Every well but the first in a row is placed one spacing right of the
                    // previous well.
                    well.AnchorOffsetX = this.WellSpacing();
                    well.AnchorOffsetY = 0;
                    well.Index = index++;
                    well.ShowIndexAsLabel = false;
    
                    // overall container
                    this.containerAllWells.Wells.Add(well);

                    // row container
                    this.arRowContainers[nRow].Wells.Add(well);

                    // col container
                    this.arColContainers[nCol].Wells.Add(well);                    

                    // if first in a row then parent to the backing object  
                    // also offset
                    if (nCol == 0)
                    {
                        // The first well of each row is placed from the plate's top-left corner
                        // instead; e.g. in SBS96 row C (nRow 2) gets a Y offset of 11.24 + 2 × 9 =
                        // 29.24 mm.
                        well.Anchor = parentPlate;
                        well.AnchorTo = AnchorPosition.Point.TopLeft;
                        well.AnchorOffsetX = this.WellXOffSet();
                        well.AnchorOffsetY = this.WellYOffSet()+nRow*this.WellSpacing();
                    }
                    lastWell=well;

                }
            }
        }
        #endregion Initialization
    }
}
