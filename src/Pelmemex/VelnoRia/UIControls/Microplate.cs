/*
 * Draws an SBS-sized plate outline and serves as the anchor that wells and overlays position
 * themselves against. Plate measurements are held in millimetres. Draw stores the zoom it is
 * given, and the zoomed properties multiply by it, so they reflect the last Draw call. Anchor
 * points instead come from rectFrame, which the constructor fixes at the unzoomed size at the
 * origin, so callers receive millimetre positions and must apply zoom themselves.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections; // for array list

using Pelmemex.VelnoRia.UIControls;


namespace Pelmemex.VelnoRia.UIControls
{
	/// <summary>
	/// IChipControlAnchor Implementation for a Microplate
	/// </summary>
	public class Microplate : IChipControlAnchor
	{
		#region Properties

		#region Property:PlateBorderColor
		/// <summary>
		/// Takes effect on the next Draw, where it colours both the outline pen and the gasket pen.
		/// </summary>
		public System.Drawing.Color BorderColor
		{
			get { return colorBorder;}
			set { colorBorder = value;}
		}
		#endregion PlateBorderColor

        #region Property: PlateWidth
        /// <summary>
        /// Zoomed width; for example 127.76 × 5 = 638.8 at the default zoom.
        /// </summary>
        private float PlateWidth
        {
            get
            {
                return this.plateSize.Width * this.fZoom;
            }
        }
        #endregion Property: PlateWidth

        #region Property: PlateHeight
        private float PlateHeight
        {
            get
            {
                return this.plateSize.Height * this.fZoom;
            }
        }
        #endregion Property: PlateHeight

        #region Property: PlateBorderWidth
        private float PlateBorderWidth
        {
            get
            {
                return this.plateBorderWidth * this.fZoom;
            }
        }
        #endregion Property: PlateBorderWidth

        #region Property: PlateSize
        private SizeF PlateSize
        {
            get
            {
                return new SizeF(this.plateSize.Width * this.fZoom, this.plateSize.Height * this.fZoom);
            }
        }
        #endregion Property: PlateSize

        #region Property: SBSPlateSize
        /// <summary>
        /// Unzoomed plate size in millimetres, unaffected by zoom.
        /// </summary>
        public SizeF SBSPlateSize
        {
            get
            {
                return this.plateSize;
            }
        }
        #endregion Property: SBSPlateSize

        #region Property: PlateFrame
        private RectangleF FrameRect
        {
            get
            {
                return this.rectFrame;
            }
        }
        #endregion Property: PlateFrame

        #region Property: PlateRect
        private RectangleF DrawRect
        {
            get
            {
                return this.drawRect;
            }
        }
        #endregion Property: PlateRect

		#endregion Properties

		#region Private Framework Variables
        private float plateBorderWidth = 1.27f;         // in mm
        private float chamfersWidth = 8f;             // in mm 
        private SizeF plateSize = new SizeF(127.76f, 85.46f);	// in mm 
		private Color colorBorder = Color.Black;		// fixed uses screen color similar to chip print color		

        /// <summary>
        /// Converts millimetres into drawing units; overwritten on every Draw.
        /// </summary>
        private float fZoom = 5.0f;			// zoom factor is not setup in an invertable way		

        private RectangleF rectFrame;                 // plate frame
        private RectangleF drawRect;
        #endregion Private Framework Variables


        public Microplate()
		{
			// Kept unzoomed so anchors stay in millimetres: Center is (63.88, 42.73).
			rectFrame=new RectangleF(new PointF(0,0),this.SBSPlateSize);
		}

		#region IPlateUIModel implementation

		public void Draw(Graphics gc, PaintEventArgs e, float zoom)
		{

            // Must come first, because every zoomed property read below depends on it.
            this.fZoom = zoom;

			#region Standard Plate
			Pen pLine = new Pen(colorBorder,1);
		    Pen pGasket = new Pen(colorBorder,1);

            #region Base Plate
			// ssue with this is you shouldnt inset since you are setting: chamfers,border width 
			// putting an inset into the equation is throwing off the math 
			pLine.Alignment = PenAlignment.Inset;
			pLine.LineJoin = LineJoin.Round;
			
			pGasket.Alignment = PenAlignment.Inset;
			pGasket.LineJoin = LineJoin.Round;

			// plate
            PointF ptTopLeft = new PointF(0, 0);
            // Recomputed on each call, one unit narrower and shorter than the zoomed plate.
            this.drawRect = new RectangleF(ptTopLeft, new SizeF(this.PlateSize.Width - 1, this.PlateSize.Height - 1));

            // plate has rounded corners
            GraphicsPath gpath = DrawingUtils.GetRoundedRect(this.drawRect, 5.0f*this.fZoom);
            // The path uses a 5 mm radius scaled by zoom; at zoom 5 that is 25, well under half
            // the 426.3 height, so the corners stay rounded.
            gc.FillPath(Brushes.White, gpath);
            gc.DrawPath(pLine, gpath);

            // create an outer border
            RectangleF innerRect = this.drawRect;
            // Shrinks by half a millimetre per side (2.5 units at zoom 5) to give a second outline
            // just inside the first.
            innerRect.Inflate(-this.fZoom * 0.5f, -this.fZoom * 0.5f);
            gpath = DrawingUtils.GetRoundedRect(innerRect, 5.0f * this.fZoom);
            gc.DrawPath(pLine, gpath);

            gpath = new GraphicsPath();
			
			// The gasket outline is inset 2.25 mm on every side: sz spans the plate less 4.5 mm
			// and starts at 2.25 mm.
			PointF topLeft = new PointF(9.0f*this.fZoom,2.25f*this.fZoom);
			PointF topRight = new PointF(2.25f *this.fZoom,9.0f*this.fZoom);

			gpath.StartFigure();
			
			float mw = 5.0f*this.fZoom;
			SizeF sz = new SizeF(this.PlateWidth-4.5f*this.fZoom,this.PlateHeight-4.5f*this.fZoom);
			// Three rounded corners, at top-right, bottom-right and bottom-left; AddArc links them
			// with straight edges.
			gpath.AddArc(topRight.X+sz.Width-mw,topLeft.Y,mw,mw,270,90);
			gpath.AddArc(topRight.X+sz.Width-mw,topLeft.Y+sz.Height-mw,mw,mw,0,90);
			gpath.AddArc(topRight.X,topLeft.Y+sz.Height-mw,mw,mw,90,90);
			// The line from (2.25, 9) mm to (9, 2.25) mm cuts the top-left corner diagonally
			// instead of with an arc, and CloseFigure then draws the top edge back to the first
			// arc.
			gpath.AddLine(topRight,topLeft);
			gpath.CloseFigure();

			gc.DrawPath(pGasket,gpath);
            #endregion Base Plate

            // When set, draws red lines through the centre of drawRect.
            if (this.drawMiddleLines)
            {
                gc.DrawLine(Pens.Red, this.drawRect.Width / 2, 0, this.drawRect.Width / 2, this.drawRect.Height); //gasket center line
                gc.DrawLine(Pens.Red, 0, this.drawRect.Height / 2, this.drawRect.Width, this.drawRect.Height / 2);  //gasket center line
            }

			// The pens are created per call and released here.
			pLine.Dispose();
			pGasket.Dispose();
			#endregion Standard Plate
		}

        private bool drawMiddleLines = false;

		#endregion IPlateUIModel implementation

        #region IChipControlAnchor implementation
        public PointF GetAnchorPoint(AnchorPosition.Point anchor)
        {
            return AnchorPosition.GetAnchorPointF(this.rectFrame, anchor);
        }

        #endregion
    }
}
