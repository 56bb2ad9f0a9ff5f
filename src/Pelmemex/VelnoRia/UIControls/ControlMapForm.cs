/*
 * Shows a floating map window with a shrunken, washed-out snapshot of a control and a translucent
 * rectangle marking the part of it that its scrollable parent currently shows. The snapshot is
 * taken by RefreshMap when the window is first shown or FitHeight is set, and it is drawn as the
 * form background. CalculateCoordinates converts the parent's viewport into map coordinates, and
 * it reruns whenever the parent scrolls or resizes. Clicking or dragging on the overlay panel
 * scrolls the parent so that the chosen point becomes the centre of its view. A static table,
 * keyed by location ID, keeps window positions from one instance to the next.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
	/// <summary>
	/// The form background paints the snapshot, and the docked, transparent overlay panel paints
	/// the visible-area rectangle on top of it and takes all mouse input.
	/// </summary>
	public class ControlMapForm : Form
	{
		//  Embed this class inside to prevent losing the mouse
		public class OverlayPanel : Panel
		{
			public OverlayPanel() : base() 
			{
				//  Improve scrolling speed
				SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );
			}
		}

		//  Remembers the locations of closed forms
		private static Hashtable	formLocations	= new Hashtable();

		/// <summary>
		/// Half-transparent white painted over the scaled snapshot, which lightens it so the blue
		/// view rectangle stands out.
		/// </summary>
		private		Color	viewWashOutColor		= Color.FromArgb( 128, Color.White );
		private		Color	viewRectangleColor		= Color.Blue;
		private		string	locationID				= null;
		private		Control ctrlView				= null;
		private		ScrollableControl ctrlParent	= null;
		private		Bitmap	bmpView;
		private		int		mapWidth				= 200;
		private		int		mapHeight				= 200;
		private		ToolStripButton btnCheckState	= null;
		private		bool	bFitHeight				= false;
		private		float	maxFitHeightRatio		= 2.0F;
		private		int		viewRectangleTransparency = 64;
		private		Rectangle	rcCanvas;
		private		Rectangle	rcControl;
		private		Rectangle	rcCanvasVisible;
		/// <summary>
		/// The parent's visible area in map client coordinates, set by CalculateCoordinates and
		/// drawn by panelOverlay_Paint.
		/// </summary>
		private		RectangleF	rcVisible;
		private		bool	bDragging		= false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ControlMapForm.OverlayPanel panelOverlay;

		public ControlMapForm(string strTitle, string strLocationID, Control ctrl) : base()
		{
			// Runs first, and it sets StartPosition to Manual, so the Location restored below is
			// not overridden when the form is shown.
			InitializeComponent();

			//  User supplied values
			Text	= strTitle;
			locationID	= strLocationID;
			ctrlView	= ctrl;
			if (ctrlView != null)
			{
				//  Parent to scroll when the image is clicked
				ctrlParent	= ctrlView.Parent as ScrollableControl;

				//  Update the map as the view scrolls
				if (ctrlParent != null)
				{
					// Both events share one handler, which moves the rectangle but keeps the same
					// snapshot. Dispose removes these subscriptions.
					ctrlParent.Scroll		+= new ScrollEventHandler( scParent_Event );
					ctrlParent.SizeChanged	+= new EventHandler( scParent_Event );
				}
			}

			//  Improve scrolling speed
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );

			//  Restore remembered location
			if (!string.IsNullOrEmpty( locationID ))
			{
				if (formLocations.ContainsKey( locationID ))
				{
					this.Location	= (Point) formLocations[ locationID ];
					formLocations.Remove( locationID );
				}
			}

			//  Prepare based on current state
			ResizeWindow();
		}

		//  Provide the parent 
		public Control CtrlView
		{
			get	{ return ctrlView; }
		}
		public ScrollableControl CtrlParent
		{
			get	{ return ctrlParent; }
		}
		public Bitmap BmpView
		{
			get	{ return bmpView; }
		}
		public Color ViewWashOutColor
		{
			get	{ return viewWashOutColor; }
			set { viewWashOutColor = value; }
		}
		public Color ViewRectangleColor
		{
			get	{ return viewRectangleColor; }
			set { viewRectangleColor = value; }
		}
		public ToolStripButton ControlButton
		{
			get	{ return btnCheckState; }
			set { btnCheckState = value; }
		}
		public int MapWidth
		{
			get	{ return mapWidth; }
			set { mapWidth = value; }
		}
		public int MapHeight
		{
			get	{ return mapHeight; }
			set { mapHeight = value; }
		}
		public bool FitHeight
		{
			get	{ return bFitHeight; }
			// Takes a new snapshot. The window itself changes size only through ResizeWindow.
			set { bFitHeight = value; RefreshMap(); }
		}
		public float MaxFitHeightRatio
		{
			get	{ return maxFitHeightRatio; }
			set { maxFitHeightRatio = value; }
		}
		public int ViewRectangleTransparency
		{
			get	{ return viewRectangleTransparency; }
			set { viewRectangleTransparency = value; }
		}

		private void ControlMapForm_Shown( object sender, EventArgs e )
		{
			RefreshMap();
		}

		public void RefreshMap()
		{
			if (bmpView != null)
			{
				bmpView.Dispose();
			}
			bmpView	= null;

			//  Quick return
			if (ctrlView == null)
			{
				return;
			}
			// Uses the control's display size with the origin moved to 0,0, so the capture starts
			// at the control's own top-left corner.
			Rectangle rcDisplay	= new Rectangle( 0, 0, ctrlView.DisplayRectangle.Width, ctrlView.DisplayRectangle.Height );
			if (rcDisplay.IsEmpty)
			{
				return;
			}

			try
			{
				//  Capture bitmap in view
				using ( Bitmap	bmpFull	=new Bitmap( rcDisplay.Width, rcDisplay.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb ) )
				{
					ctrlView.DrawToBitmap( bmpFull, rcDisplay );

					//  Create map image by washing out color
					bmpView	= new Bitmap( bmpFull, this.ClientRectangle.Width, this.ClientRectangle.Height);
					using ( Graphics gr = Graphics.FromImage(bmpView) )	
					using ( Brush brushWhite	=new SolidBrush( viewWashOutColor ) )
					{
						// Fills an area the size of the control. It covers the whole scaled bitmap
						// whenever the control is at least as large as the map window.
						gr.FillRectangle( brushWhite, rcDisplay );
					}
				}
			}
			catch
			{
				//  Show empty canvas in exceptional cases
				bmpView	= new Bitmap( this.ClientRectangle.Width, this.ClientRectangle.Height );
				using ( Graphics gr = Graphics.FromImage(bmpView) )	
				using ( Brush brushBlack = new SolidBrush( Color.Black ) )
				{
					gr.FillRectangle( brushBlack, rcDisplay );
				}
			}

			//  Prepare for sizing
			CalculateCoordinates();

			//  Show it
			this.Invalidate();
		}
		public void CalculateCoordinates()
		{	
			//  Quick return
			if (ctrlView == null)
			{
				return;
			}
			if (ctrlParent == null)
			{
				return;
			}

			rcCanvas		= ctrlParent.DisplayRectangle;
			// AutoScrollPosition reads as negative offsets, so negating it turns client
			// coordinates into scrolled-canvas coordinates. Example: scrolled down 300, Y reads
			// -300, and a client point at y=0 becomes canvas y=300.
			rcCanvas.Offset( -ctrlParent.AutoScrollPosition.X, -ctrlParent.AutoScrollPosition.Y );

			//	Canvas coordinates
			rcControl		= new Rectangle( ctrlView.Location, ctrlView.Size );
			rcControl.Offset( -ctrlParent.AutoScrollPosition.X, -ctrlParent.AutoScrollPosition.Y );

			//  Client coordinates of what's visible
			rcCanvasVisible	= ctrlParent.ClientRectangle;
			rcCanvasVisible.Offset( -ctrlParent.AutoScrollPosition.X, -ctrlParent.AutoScrollPosition.Y );

			if (!rcControl.IsEmpty)
			{
				// Maps the viewport's corners into the map. Example: a 1000-wide control in a
				// 200-wide map gives scale 0.2, so a viewport from canvas x 300 to 700 becomes map
				// x 60 to 140.
				PointF ptTopLeft		= CanvasToClient( new Point(rcCanvasVisible.Left , rcCanvasVisible.Top  ) ); 
				PointF ptBottomRight	= CanvasToClient( new Point(rcCanvasVisible.Right, rcCanvasVisible.Bottom) );
				rcVisible	= new RectangleF( ptTopLeft.X, ptTopLeft.Y, ptBottomRight.X - ptTopLeft.X, ptBottomRight.Y - ptTopLeft.Y );
			}
			else
			{
				rcVisible	= new RectangleF();
			}
		}
		public void ResizeWindow()
		{
			if (ctrlView == null)
			{
				return;
			}
			if (ctrlView.Parent == null)
			{
				return;
			}
			if (!bFitHeight)
			{
				this.Width	= mapWidth;
				this.Height	= mapHeight;
			}
			else
			{
				//  Prevent division by zero
				if (ctrlView.Parent.DisplayRectangle.Width > 0)
				{
					float	fRatio	= (float) ctrlView.Parent.DisplayRectangle.Height / (float) ctrlView.Parent.DisplayRectangle.Width;
					// Keeps the width and derives the height from the parent's aspect ratio,
					// capped. Example: width 200, parent 1000x3000 gives ratio 3, capped to 2, so
					// height 400.
					this.Height		= Convert.ToInt32(this.Width * Math.Min( fRatio, maxFitHeightRatio ));
				}
				else
				{
					this.Width	= mapWidth;
					this.Height	= mapHeight;
				}
			}
		}

		private void panelOverlay_Paint(object sender, PaintEventArgs e)
		{
			using ( Pen pen	= new Pen( viewRectangleColor, 2.0F) )
			using ( Brush brushFill	= new SolidBrush( Color.FromArgb( viewRectangleTransparency, viewRectangleColor ) ) )
			{
				// Draws the outline in full colour, then a fill of the same colour with alpha
				// viewRectangleTransparency, which Color.FromArgb requires to be 0 to 255.
				e.Graphics.DrawRectangle( pen, rcVisible.X, rcVisible.Y, rcVisible.Width, rcVisible.Height );
				e.Graphics.FillRectangle( brushFill, rcVisible.X, rcVisible.Y, rcVisible.Width, rcVisible.Height );
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (bmpView == null)
			{
				// Black until a snapshot exists, for example before Shown or when there is no view
				// control.
				e.Graphics.FillRectangle( Brushes.Black, this.ClientRectangle );
			}
			else
			{
				// Stretches the snapshot to the current client area, so it still fills the map if
				// the window changed size after capture.
				e.Graphics.DrawImage( bmpView, this.ClientRectangle, 0, 0, bmpView.Width, bmpView.Height, GraphicsUnit.Pixel);
			}
		}

		private PointF CanvasToClient(Point pt)
		{
			//  Quick return
			if (rcControl.IsEmpty)
			{
				return	new PointF(0, 0);
			}

			//  Scale mapping to map window
			float	fScaleW	= (float) this.ClientRectangle.Width  / (float) rcControl.Width;
			float	fScaleH	= (float) this.ClientRectangle.Height / (float) rcControl.Height;
			// Offsets from the control's top-left are scaled separately on each axis, so the map
			// may stretch the control when the aspect ratios differ.
			PointF	ptScaled=new PointF( (pt.X - rcControl.Left) * fScaleW, (pt.Y - rcControl.Top) * fScaleH );

			return ptScaled;
		}
		private Point ClientToCanvas(Point pt)
		{
			//  Quick return
			if (rcControl.Width == 0)
			{
				return	new Point(0, 0);
			}
			if (rcControl.Height == 0)
			{
				return	new Point(0, 0);
			}

			//  Scale mapping to map window
			float	fScaleW	= (float) this.ClientRectangle.Width  / (float) rcControl.Width;
			float	fScaleH	= (float) this.ClientRectangle.Height / (float) rcControl.Height;
			// The inverse of CanvasToClient, with truncation to whole pixels. Example: map x 60 at
			// scale 0.2 gives canvas x 300.
			Point	ptScaled=new Point( (int) (pt.X / fScaleW + rcControl.Left), (int) (pt.Y / fScaleH + rcControl.Top) );

			return ptScaled;
		}

		private void scParent_Event( object sender, EventArgs e )
		{
			CalculateCoordinates();
			panelOverlay.Invalidate();
		}

		private void ControlMapForm_FormClosed( object sender, FormClosedEventArgs e )
		{
			//  Store the form location so the user doesn't have to reposition it
			if (!string.IsNullOrEmpty( locationID ))
			{
				// Saves the position so the next map window with the same ID opens at the same
				// place.
				formLocations[ locationID ]	= this.Location;
			}

			//  Toggle button state
			if (btnCheckState != null)
			{
				// Unchecks the linked toolbar button so that it shows the map as closed.
				btnCheckState.Checked	= false;
			}
		}

		private void panelOverlay_MouseDown(object sender, MouseEventArgs e)
		{
			if (ctrlParent == null)
			{
				return;
			}

			Point	ptCanvas	= ClientToCanvas( e.Location );
			// Subtracting half the viewport centres it on the clicked point. Example: canvas point
			// (300,500) with a 400x400 viewport scrolls to (100,300).
			ptCanvas.Offset( -rcCanvasVisible.Width / 2, -rcCanvasVisible.Height / 2 );

			// Unlike the getter, the AutoScrollPosition setter takes positive offsets.
			ctrlParent.AutoScrollPosition	= new Point( ptCanvas.X, ptCanvas.Y );
			// The coordinates are recalculated here as well as in the Scroll handler, so the
			// rectangle follows the click right away.
			CalculateCoordinates();
			panelOverlay.Invalidate();

			// Stays set until MouseUp, so MouseMove keeps scrolling while the button is held.
			bDragging	= true;
		}

		private void panelOverlay_MouseUp(object sender, MouseEventArgs e)
		{
			bDragging	= false;
		}

		private void panelOverlay_MouseMove(object sender, MouseEventArgs e)
		{
			if (bDragging && ctrlParent != null)
			{
				Point	ptCanvas	= ClientToCanvas( e.Location );
				ptCanvas.Offset( -rcCanvasVisible.Width / 2, -rcCanvasVisible.Height / 2 );

				ctrlParent.AutoScrollPosition	= new Point( ptCanvas.X, ptCanvas.Y );
				CalculateCoordinates();
				panelOverlay.Invalidate();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			if( disposing && (ctrlParent != null) )
			{
				// Removing the parent's handlers means the parent no longer holds a reference to
				// this disposed form or sends it scroll events.
				ctrlParent.Scroll		-= new ScrollEventHandler( scParent_Event );
				ctrlParent.SizeChanged	-= new EventHandler( scParent_Event );
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelOverlay = new ControlMapForm.OverlayPanel();
			this.SuspendLayout();
			// 
			// panelOverlay
			// 
			this.panelOverlay.BackColor = System.Drawing.Color.Transparent;
			this.panelOverlay.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelOverlay.Location = new System.Drawing.Point(0, 0);
			this.panelOverlay.Name = "panelOverlay";
			this.panelOverlay.Size = new System.Drawing.Size(194, 162);
			this.panelOverlay.TabIndex = 0;
			this.panelOverlay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelOverlay_MouseDown);
			this.panelOverlay.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelOverlay_MouseMove);
			this.panelOverlay.Paint += new System.Windows.Forms.PaintEventHandler(this.panelOverlay_Paint);
			this.panelOverlay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelOverlay_MouseUp);
			// 
			// ControlMapForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(194, 162);
			this.Controls.Add(this.panelOverlay);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ControlMapForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ControlMapForm";
			this.TopMost = true;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ControlMapForm_FormClosed);
			this.Shown += new System.EventHandler(this.ControlMapForm_Shown);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
