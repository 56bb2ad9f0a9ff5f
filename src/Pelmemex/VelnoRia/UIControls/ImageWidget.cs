/*
 * Shows an image in a scrollable, zoomable user control and draws graphic and text overlay objects
 * over it in image coordinates. The fZoom value and AutoScrollPosition together set the mapping
 * between the two coordinate spaces. ImagePoint turns client pixels into image pixels, and
 * painting applies the inverse transform, so most handlers go through ZoomScale and ImagePoint.
 * Zoom changes through the Zoom and Fit setters, IncrementZoom and DecrementZoom then resize the
 * scroll range with SetScrollBars and repaint. The mouse handlers share ptMouseDown, bDragging and
 * movingOverlay to pan the view or drag a movable overlay, and raise OverlayClicked, OverlayMoved,
 * UpdateOverlayTooltip and VisibleAreaChanged for the host.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
	public class ImageWidget : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// One tooltip window per widget; the constructor registers this control with it and
        /// handles its UpdateTooltip event to fill it from the overlay under the mouse.
        /// </summary>
        private TooltipForm tooltip = new TooltipForm();

        /// <summary>
        /// Public list of text overlays; the drawing and export loops cast every entry to
        /// ImageWidgetTextOverlay and skip null entries.
        /// </summary>
        public ArrayList ImageTextOverlays = new ArrayList();
        /// <summary>
        /// Public list of graphic overlays, cast to ImageWidgetGraphicOverlay everywhere. Drawing
        /// loops skip nulls, but the hit-testing loops (tooltip, MouseDown, hover, click) read
        /// HitRect on every entry. List order is draw order, so later entries paint over earlier
        /// ones.
        /// </summary>
        public ArrayList ImageGraphicOverlays = new ArrayList();

        /// <summary>
        /// Overlay being dragged: set on a left MouseDown over a movable overlay, and cleared on
        /// MouseUp (which reports the move) or on MouseLeave (which does not).
        /// </summary>
        private IImageOverlayMoveable    movingOverlay = null;
        /// <summary>
        /// Writing this field directly skips the SetScrollBars and Invalidate calls that the
        /// ShowOverlay setter makes, so the view is not repainted.
        /// </summary>
        public  bool showOverlay = true;

        /// <summary>
        /// Zoom code, not a plain factor: a positive value is the scale itself, a negative value n
        /// means 1/|n|, and 0 means 1.0. For example 3 is 300%, -4 is 25%, 0 is 100%.
        /// </summary>
        private float fZoom;
        /// <summary>
        /// Image being displayed. While it is null nothing is painted and ImagePoint returns client
        /// points unchanged.
        /// </summary>
        private System.Drawing.Image image;

        /// <summary>
        /// Passes straight through to the tooltip window; the constructor starts it at (50,50).
        /// </summary>
        public System.Drawing.Point ToolTipOffset
        {
            set { tooltip.Offset = value; }
            get { return tooltip.Offset; }
        }

        /// <summary>
        /// Passes straight through to the tooltip window; the constructor starts it at 1000 ms.
        /// </summary>
        public int ToolTipDelayMS
        {
            set { tooltip.TipDelayMS = value; }
            get { return tooltip.TipDelayMS; }
        }
        


        public bool ShowOverlay
        {
            get { return showOverlay; }
            set 
            { 
                showOverlay = value; 
                SetScrollBars();
                Invalidate(); 
            }        
        }

        /// <summary>
        /// Only checked on MouseDown, so changing it does not stop a pan already in progress.
        /// </summary>
        public bool EnableDragging
        {
            get { return enableDragging; }
            set { enableDragging = value; }
        }

        /// <summary>
        /// Gates IncrementZoom and DecrementZoom, and with them ZoomIn, ZoomOut and the mouse
        /// wheel; the Zoom and Fit setters ignore it.
        /// </summary>
        public bool EnableZooming
        {
            get { return enableZooming; }
            set { enableZooming = value; }
        }


        /// <summary>
        /// Chooses how CalculateFit derives fZoom from the client and image sizes; eNone keeps
        /// whatever zoom was last set.
        /// </summary>
        public enum FitType
        {
            eFitWidth,
            eFitHeight,
            eBest,
            eFill,
            eNone
        }

        public delegate void OverlayClickedEventHandler(object sender, OverlayClickedEventArgs e);
        public delegate void OverlayMovedEventHandler(object sender, OverlayMovedEventArgs e);
        public delegate void VisibleAreaChangedEventHandler(object sender, VisibleAreaChangedEventArgs args);

        /// <summary>
        /// Setting a fit recomputes the zoom right away from the current client size. With no image
        /// yet, the zoom stays as it is until DrawImage is first given an image.
        /// </summary>
        public FitType Fit
        {
            get { return eFit; }
            set
            {
                eFit = value;
                fZoom = CalculateFit();
                SetScrollBars();
                Invalidate();
            }
        }

        /// <summary>
        /// Accepts any value without clamping and switches fit mode off, so a later resize will not
        /// recompute the zoom. Zoom = -4 shows the image at a quarter size.
        /// </summary>
        public float Zoom
        {
            get { return fZoom; }
            set
            {
                fZoom = value;
                eFit = FitType.eNone;
                SetScrollBars();
                Invalidate();
            }
        }

        /// <summary>
        /// Converts the fZoom code into a multiplier: 3 gives 3.0, -4 gives 0.25, and 0 keeps the
        /// default 1.0. Fractional values from CalculateFit, such as 0.472, are positive and are
        /// returned as they are.
        /// </summary>
        public float ZoomScale()
        {
            float fz = 1.0f;
            if (fZoom > 0)
            {
                fz = (float)fZoom;
            }
            else if (fZoom < 0)
            {
                fz = 1.0f / (float)System.Math.Abs(fZoom);
            }
            return fz;
        }

        /// <summary>
        /// Zoom 1 scales the same as 0 (100%) and also turns fit mode off. Stepping from 1 gives 2
        /// upward and -2 downward, as from 0.
        /// </summary>
        public void ResetZoom()
        {
            Zoom = 1;
        }


        /// <summary>
        /// Keeps the image point at the view centre fixed while zooming. Example: a 400x300 view at
        /// scroll 0 and zoom 0, stepped to zoom 2. The centre maps to (200,150) before and (100,75)
        /// after. The difference (100,75) times 2 gives scroll (200,150), which maps the centre
        /// back to (200,150). If zooming is disabled the offset is 0 and nothing scrolls.
        /// </summary>
        public void ZoomIn()
        {

            Point ptScreenCenter = new Point(this.ClientRectangle.Width / 2, this.ClientRectangle.Height / 2);             
            Point ptOld = ImagePoint(ptScreenCenter);

            IncrementZoom();

            ptScreenCenter = new Point(this.ClientRectangle.Width / 2, this.ClientRectangle.Height / 2);             
            Point ptNew = ImagePoint(ptScreenCenter);

            System.Drawing.Size offset = new Size(ptOld.X-ptNew.X, ptOld.Y-ptNew.Y);

            // AutoScrollPosition reads back as negative offsets but is set with positive ones,
            // hence the negations. The image-pixel offset is multiplied by the new scale to get
            // screen pixels.
            AutoScrollPosition = new Point(-AutoScrollPosition.X + (int)(offset.Width*ZoomScale()), -AutoScrollPosition.Y + (int)(offset.Height*ZoomScale()));
        }

        /// <summary>
        /// Mirror of ZoomIn using DecrementZoom: the image point at the view centre stays under the
        /// centre after zooming out.
        /// </summary>
        public void ZoomOut()
        {
            Point ptScreenCenter = new Point(this.ClientRectangle.Width / 2, this.ClientRectangle.Height / 2);             
       
            Point ptOld = ImagePoint(ptScreenCenter);

            DecrementZoom();

            // Refresh ptScreenCenter in case the view has changed due to the new zoom level
            ptScreenCenter = new Point(this.ClientRectangle.Width / 2, this.ClientRectangle.Height / 2);
            Point ptNew = ImagePoint(ptScreenCenter);

            System.Drawing.Size offset = new Size(ptOld.X-ptNew.X, ptOld.Y-ptNew.Y);

            AutoScrollPosition = new Point(-AutoScrollPosition.X + (int)(offset.Width*ZoomScale()), -AutoScrollPosition.Y + (int)(offset.Height*ZoomScale()));
        }

        /// <summary>
        /// Steps through the zoom sequence -10 … -3, -2, 0, 2, 3 … 20. The codes -1 and 1 are
        /// skipped because both scale like 0. The int cast truncates a fractional fit zoom, so 0.47
        /// steps to 1. The result is capped at 20, and fit mode is turned off so the step is kept.
        /// </summary>
        public void IncrementZoom()
        {
            if (!enableZooming)
                return;

            if (fZoom == -2)
            {
                fZoom = 0;
            }
            else if (fZoom == 0)
            {
                fZoom = 2;
            }
            else
            {
                // After the cast, -1 + 1 = 0 is read as 100% and jumps to 2, and -3 + 1 = -2 is
                // read as 50% and jumps to 0.
                fZoom = (int)(fZoom + 1);
                if (fZoom == -2)
                {
                    fZoom = 0;
                }
                else if (fZoom == 0)
                {
                    fZoom = 2;
                }
            }
            if (fZoom > 20)
                fZoom = 20;

            eFit = FitType.eNone;
            SetScrollBars();

            Invalidate();
        }

        /// <summary>
        /// Reverse of IncrementZoom over the same sequence 20 … 3, 2, 0, -2 … -10. The floor of -10
        /// makes the smallest scale 1/10, and fit mode is turned off.
        /// </summary>
        public void DecrementZoom()
        {
            if (!enableZooming)
                return;

            if (fZoom == 2)
            {
                fZoom = 0;
            }
            else if (fZoom == 0)
            {
                fZoom = -2;
            }
            else
            {
                // 3 - 1 = 2 is taken to 0 (100%), and 1 - 1 = 0 is taken to -2 (50%), so the codes
                // -1 and 1 are never reached by stepping.
                fZoom = (int)(fZoom - 1);
                if (fZoom == 2)
                {
                    fZoom = 0;
                }
                else if (fZoom == 0)
                {
                    fZoom = -2;
                }
            }
            if (fZoom < -10)
                fZoom = -10;

            eFit = FitType.eNone; 
            SetScrollBars();
            Invalidate();
        }



        /// <summary>
        /// Image coordinates of the pixel at the middle of the client area, using the same mapping
        /// as ImagePoint.
        /// </summary>
        public Point GetCenterImagePoint()
        {
            return ImagePoint(new Point(this.ClientRectangle.Width / 2, this.ClientRectangle.Height / 2)); 
        }

        /// <summary>
        /// Scrolls so the given image point is in the middle of the view: point (100,50) at zoom 2
        /// in a 300x200 view scrolls to (50,0).
        /// </summary>
        public void CenterPoint(Point pt)
        {
            this.AutoScrollPosition = new Point((int)(pt.X * ZoomScale()) - ClientRectangle.Width / 2, (int)(pt.Y * ZoomScale()) - ClientRectangle.Height / 2);
            Invalidate();
        }
        
        /// <summary>
        /// Makes the scroll range equal to the zoomed image size. A 1000x500 image at zoom -2 gives
        /// 500x250. With no image the existing range is left unchanged.
        /// </summary>
        private void SetScrollBars()
        {
            if (image != null)
            {
                this.AutoScrollMinSize = new Size((int)(image.Width * ZoomScale()), (int)(image.Height * ZoomScale()));
            }
        }

        /// <summary>
        /// Maps the client corners into image space. Example: scroll (-100,-50), scale 2, client
        /// 400x300 gives start (50,25), end (250,175), size 200x150. Only width and height are
        /// clamped to the image size, not the start point. It reads image.Width, so an image must
        /// be set; the callers in this class reach it only after checking for one.
        /// </summary>
        public Rectangle GetVisibleArea()
        {
            Point ptVisibleStart = ImagePoint(new Point(ClientRectangle.Left, ClientRectangle.Top));
            Point ptVisibleEnd = ImagePoint(new Point(ClientRectangle.Right, ClientRectangle.Bottom));
            
            int width = ptVisibleEnd.X - ptVisibleStart.X;
            int height = ptVisibleEnd.Y - ptVisibleStart.Y;
            
            if (width > image.Width)
                width = image.Width;

            if (height > image.Height)
                height = image.Height;

            Rectangle rcVisible = new Rectangle(ptVisibleStart.X, ptVisibleStart.Y, width, height);

            return rcVisible;
        }

        /// <summary>
        /// Returns the zoom for the current fit mode, or the unchanged fZoom when fit is off or
        /// there is no image. Example: a 472x344 client and a 1000x500 image give eBest = 472/1000
        /// = 0.472 and eFitWidth = (472-20)/1000 = 0.452. The 20-pixel margin is used by every mode
        /// except eBest. If anything throws, the current zoom is kept.
        /// </summary>
        private float CalculateFit()
        {
            if (eFit == FitType.eNone)
                return fZoom;

            if (image == null)
                return fZoom;

            int buffer = 20;

            try
            {
                float z = fZoom;

                // eBest matches the longer image side to the client, for example width for a
                // landscape image. eFill below uses the shorter side, so the other direction may
                // overflow and scroll.
                if (eFit == FitType.eBest)
                {
                    if (image.Width > image.Height)
                    {
                        z = (float)ClientRectangle.Width / (float)image.Width;
                    }
                    else
                    {
                        z = (float)ClientRectangle.Height / (float)image.Height;
                    }
                }
                else if (eFit == FitType.eFill)
                {
                    if (image.Width > image.Height)
                    {
                        z = (float)(ClientRectangle.Height-buffer) / (float)image.Height;
                    }
                    else
                    {
                        z = (float)(ClientRectangle.Width-buffer) / (float)image.Width;
                    }
                }
                else if (eFit == FitType.eFitHeight)
                {
                    z = (float)(ClientRectangle.Height-buffer) / (float)image.Height;
                }
                else
                {
                    z = (float)(ClientRectangle.Width-buffer) / (float)image.Width;
                }
                return z;
            }
            catch
            {
                return fZoom;
            }
        }

        /// <summary>
        /// Sets colour, position and text each time before showing, so values set in
        /// InitializeComponent, such as the transparent background and the "Image Loading..." text,
        /// are replaced.
        /// </summary>
        public void ShowLoadingMessage()
        {
            messageImageLoading.BackColor = Color.Black;

            messageImageLoading.Location = new Point(0, 0);
            
            messageImageLoading.MessageText = "Loading Image...";

            messageImageLoading.Show();
        }

        public void ShowErrorMessage(string msg)
        {
            messageBoxError.MessageText = msg;
            messageBoxError.Show();
        }

        /// <summary>
        /// Hides the error box at once, unlike HideLoadingMessage, which fades out through
        /// FadeAndHide.
        /// </summary>
        public void HideErrorMessage()
        {
            messageBoxError.Visible = false;
        }

        public void HideLoadingMessage()
        {
            messageImageLoading.FadeAndHide(0.25f);
        }

        /// <summary>
        /// The zoom for the fit mode and the scroll range are recomputed only when no image was
        /// shown before. Replacing one image with another keeps the earlier zoom and scroll range,
        /// even if the sizes differ.
        /// </summary>
        public Image DrawImage
        {
            get { return image; }
            set 
            {
                Image lastImage = image;
                image = value; 
                if (lastImage == null)
                {
                    fZoom = CalculateFit();
                    SetScrollBars();
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Same anchoring as ZoomIn, but the image point under the cursor stays fixed instead of
        /// the view centre. A positive delta zooms in; zero or negative zooms out.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) 
        {
            Point ptBefore = ImagePoint(new Point(e.X, e.Y));
            if (e.Delta > 0)
            {
                IncrementZoom();
            }
            else
            {
                DecrementZoom();
            }
            
            Point ptAfter = ImagePoint(new Point(e.X, e.Y));
            System.Drawing.Size offset = new Size(ptBefore.X-ptAfter.X, ptBefore.Y-ptAfter.Y);
            AutoScrollPosition = new Point(-AutoScrollPosition.X + (int)(offset.Width*ZoomScale()), -AutoScrollPosition.Y + (int)(offset.Height*ZoomScale()));
        }

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Flag used to enable dragging of the image
        /// </summary>
        public bool enableDragging = true;

        /// <summary>
        /// Flag use to enable zooming
        /// </summary>
        private bool enableZooming = true;

        /// <summary>
        /// Defines what fit is used to display the image
        /// </summary>
        private FitType eFit = FitType.eNone;

        /// <summary>
        /// Defaults to true, so the two GetBitmap overloads pass false for the selection argument
        /// of each graphic overlay's Draw.
        /// </summary>
        private bool hideSelectionOnBitmap = true;

        
		/// <summary>
		/// The control paints everything itself with double buffering (UserPaint,
		/// AllPaintingInWmPaint, OptimizedDoubleBuffer), which avoids flicker when scrolling and
		/// dragging.
		/// </summary>
		public ImageWidget()
		{

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            tooltip.AddControl(this);

            // Subscribe TooltipForm's event handler
            tooltip.UpdateTooltip += new TooltipForm.TooltipUpdateEventHandler(tooltip_UpdateTooltip);
            tooltip.TipDelayMS = 1000; // 1 second
            tooltip.Offset = new Point(50, 50);
		}



        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Call the base PaintBackground method
            base.OnPaintBackground(e);

        }



        private void ImageWidget_Load(object sender, System.EventArgs e)
        {
        }



        /// <summary>
        /// Searches from the last graphic overlay back to the first, so the overlay drawn on top
        /// wins. It tests the current mouse position rather than data from the event.
        /// UpdateOverlayTooltip is raised before the tooltip is cleared and refilled by the
        /// overlay.
        /// </summary>
        private void tooltip_UpdateTooltip(object sender, TooltipForm.TooltipUpdateEventArgs e)
        {
            if (e == null)
                return;

            if (e.sender == null)
                return;

            if (ShowOverlay)
            {
                for (int i = ImageGraphicOverlays.Count - 1; i >= 0; i--)
                {
                    ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];

                    Point ptMouse = this.PointToClient(Control.MousePosition);

                    if (overlay.HitRect.Contains(ImagePoint(ptMouse)))
                    {

                        OnCellTooltipUpdate(this, overlay);

                        tooltip.ClearTooltip();
                        overlay.PopulateTooltipControl(tooltip);

                        break;
                    }
                }
            }
        }



        /// <summary>
        /// Overlay Tooltip Update Event
        /// </summary>
        public event OverlayTooltipUpdateEventHandler UpdateOverlayTooltip;

        /// <summary>
        /// Public and virtual so a subclass can change how the tooltip event is raised. The given
        /// sender goes into the args, while the event's own sender is always this widget.
        /// </summary>
        public virtual void OnCellTooltipUpdate(object sender, ImageWidgetGraphicOverlay overlay)
        {
            OverlayTooltipUpdateEventArgs args = new OverlayTooltipUpdateEventArgs();
            args.overlay = overlay;
            args.sender = sender;

            if (UpdateOverlayTooltip != null)
                UpdateOverlayTooltip(this, args);
        }


        /// <summary>
        /// Redraws only overlays flagged IsInvalidated, straight onto the screen through
        /// CreateGraphics outside the Paint cycle. It uses the same translate-then-scale transform
        /// as painting, so overlay coordinates stay in image pixels. Text overlays are not redrawn
        /// here. VisibleAreaChanged is raised afterwards.
        /// </summary>
        public void DrawInvalidatedOverlays()
        {
            if (image == null || image.Size.Width == 0 || image.Size.Height == 0)
                return;

            Graphics gc = CreateGraphics();
            gc.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            gc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            gc.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            gc.ScaleTransform(ZoomScale(), ZoomScale());
            gc.PixelOffsetMode = PixelOffsetMode.Half;

            Rectangle rcPaint = new Rectangle(new Point(0, 0), image.Size);
 
            if (ShowOverlay)
            {
                for (int i = 0; i < ImageGraphicOverlays.Count; i++)
                {
                    ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];
                    if (overlay.IsInvalidated)
                    {
                        overlay.Draw(gc, rcPaint, true);
                    }
                }
            }
            
            gc.Dispose();
            OnVisibleAreaChanged();
        }
        public bool HideSelectionOnBitmap
        {
            get { return hideSelectionOnBitmap; }
            set { hideSelectionOnBitmap = value; }
        }

        /// <summary>
        /// Renders the image at 1:1 into a new 32-bit bitmap, adds overlays on request, then crops
        /// to the union of the selected overlays' HitRects. Selected rects (10,10,20,20) and
        /// (50,5,10,10) crop to (10,5,50,25). The bounds are computed whether or not overlays were
        /// drawn. With no selection, or a zero-width or zero-height union, the whole image is
        /// returned. The caller owns the returned bitmap.
        /// </summary>
        public Bitmap GetBitmapFromSelection(bool showOverlays, bool showSelection)
        {
            if (image == null)
                return null;
            
            Bitmap bmpFull = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            Rectangle rcFull = new Rectangle(0, 0, image.Width, image.Height);

            Graphics gc = Graphics.FromImage(bmpFull);

            gc.DrawImage(image, rcFull, rcFull, GraphicsUnit.Pixel);

            if (showOverlays)
            {

                for (int i = 0; i < ImageGraphicOverlays.Count; i++)
                {
                    ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];
                    if (overlay != null)
                    {
                        overlay.Draw(gc, rcFull, showSelection);
                    }
                }

                for (int i = 0; i < ImageTextOverlays.Count; i++)
                {
                    ImageWidgetTextOverlay overlay = (ImageWidgetTextOverlay)ImageTextOverlays[i];
                    if (overlay != null)
                    {
                        overlay.Draw(gc, rcFull);
                    }
                }
            }

            Rectangle rcBound = new Rectangle(0, 0, 0, 0);

            // Find selection bounds
            for (int i = 0; i < ImageGraphicOverlays.Count; i++)
            {
                ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];

                if ((overlay != null) && overlay.IsSelected)
                {
                    // A width of 0 marks that no selected rect has been found yet, so the first
                    // HitRect is taken as it is instead of being united with the empty (0,0,0,0),
                    // which would pull the union to the origin.
                    if (rcBound.Width == 0)
                        rcBound = overlay.HitRect;
                    else
                        rcBound = Rectangle.Union(rcBound, overlay.HitRect);
                }
            }

            if (rcBound.Width == 0 || rcBound.Height == 0)
            {
                rcBound = new Rectangle(0, 0, image.Width, image.Height);
            }


            Bitmap bmpSelection = new Bitmap(rcBound.Width, rcBound.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            rcFull = new Rectangle(0, 0, rcBound.Width, rcBound.Height);

            gc = Graphics.FromImage(bmpSelection);

            // Copies the rcBound area of the full rendering to the origin of the cropped bitmap;
            // the full rendering is then disposed.
            gc.DrawImage(bmpFull, rcFull, rcBound, GraphicsUnit.Pixel);


            bmpFull.Dispose();
            
            return bmpSelection;
        }


        /// <summary>
        /// Same-size copy of the image with optional overlays. Selection marks are drawn only when
        /// HideSelectionOnBitmap is false. On any exception the message is shown in a MessageBox
        /// and null is returned.
        /// </summary>
        public Bitmap GetBitmap(bool showoverlay)
        {
            if (image != null)
            {
                try
                {
                    Rectangle rc = new Rectangle(0, 0, image.Width, image.Height);
                    Rectangle rcPaint = new Rectangle(0, 0, image.Width, image.Height);

                    Bitmap bmp = new Bitmap(rc.Width, rc.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    Graphics gc = Graphics.FromImage(bmp);
                    PaintEventArgs pea = new PaintEventArgs(gc, rcPaint);

                    gc.DrawImage(image, rc, rcPaint, GraphicsUnit.Pixel);

                    if (showoverlay)
                    {

                        for (int i = 0; i < ImageGraphicOverlays.Count; i++)
                        {
                            ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];
                            if (overlay != null)
                            {
                                overlay.Draw(gc, rcPaint, !HideSelectionOnBitmap);
                            }
                        }

                        for (int i = 0; i < ImageTextOverlays.Count; i++)
                        {
                            ImageWidgetTextOverlay overlay = (ImageWidgetTextOverlay)ImageTextOverlays[i];
                            if (overlay != null)
                            {
                                overlay.Draw(gc, rcPaint);
                            }
                        }
                    }
                    return bmp;
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }

            return null;
        }



        /// <summary>
        /// Renders a reduced copy meant to fit a target width, using a whole-number zoom code. The
        /// widget's own zoom is borrowed through the Zoom property and restored afterwards, which
        /// also leaves Fit at eNone and causes repaints.
        /// </summary>
        public Bitmap GetBitmap(int width, bool showoverlay)
        {
            if (image == null)
                return null;

            // The ratio is truncated and made negative when the image is wider than the target.
            // Image 1000 and width 300 give 3, so -3 and scale 1/3, and the bitmap is 333 wide.
            // Image 200 and width 300 give 0, so 1, a 1:1 copy.
            int zoomStart = (int)((float)image.Width / (float)width);
            if (image.Width > width)
                zoomStart = -zoomStart;

            if (zoomStart == 0)
                zoomStart = 1;

            if (zoomStart > 2)
                zoomStart = 2;

            if (zoomStart < -10)
                zoomStart = -10;

            float oldZoom = Zoom;
            Zoom = zoomStart;


            Bitmap bmp;

            Rectangle rcScale = new Rectangle(0, 0, (int)(image.Width * ZoomScale()), (int)(image.Height * ZoomScale()));
            Rectangle rcFull = new Rectangle(0, 0, image.Width, image.Height);

            bmp = new Bitmap(rcScale.Width, rcScale.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            Graphics gc = Graphics.FromImage(bmp);
            PaintEventArgs pea = new PaintEventArgs(gc, rcFull);

            gc.DrawImage(image, rcScale, rcFull, GraphicsUnit.Pixel);
            // The image was drawn already scaled into rcScale; the transform set afterwards lets
            // the overlays draw in image coordinates and land at the same scale.
            gc.ScaleTransform((float)ZoomScale(), (float)ZoomScale());

            if (showoverlay)
            {

                for (int i = 0; i < ImageGraphicOverlays.Count; i++)
                {
                    ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];
                    if (overlay != null)
                    {
                        overlay.Draw(gc, rcFull,  !HideSelectionOnBitmap);
                    }
                }

                for (int i = 0; i < ImageTextOverlays.Count; i++)
                {
                    ImageWidgetTextOverlay overlay = (ImageWidgetTextOverlay)ImageTextOverlays[i];
                    if (overlay != null)
                    {
                        overlay.Draw(gc, rcFull);
                    }
                }
            }

            Zoom = oldZoom;

            return bmp;
        }



        /// <summary>
        /// Draws the part of the image that covers the whole client area, then the overlays on top.
        /// NearestNeighbor makes zoomed pixels show as solid blocks. VisibleAreaChanged is raised
        /// after every paint with an image, not only when the area changes.
        /// </summary>
        private void PaintImageWidget(System.Drawing.Graphics gc, PaintEventArgs e)
        {

            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            gc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;


            if (image == null)
                return;


            Rectangle rcFull = new Rectangle(new Point(0, 0), image.Size);


            Rectangle rcPaint = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
            Point ptStart = ImagePoint(new Point(e.ClipRectangle.Left, e.ClipRectangle.Top));
            Point ptEnd = ImagePoint(new Point(e.ClipRectangle.Right, e.ClipRectangle.Bottom));

            // The clip rectangle in image coordinates, passed to graphic overlays. Text overlays
            // get the full image rectangle instead.
            Rectangle rcGraphic = new Rectangle(ptStart.X, ptStart.Y, ptEnd.X - ptStart.X, ptEnd.Y - ptStart.Y);

			Rectangle r = rcPaint;
			// Half the scale rounded to an int; scale 4 gives 2, scale 1 gives 1, scale 0.5 gives
			// 0. The destination grows by that many pixels at the top and bottom. The source
			// rectangle is taken from the enlarged corners, so both keep the same scale.
			int increase = (int)(ZoomScale()/2+0.5);
			r.Inflate(0, increase);

			Point ptMenuRectStart = ImagePoint(new Point(r.Left, r.Top));
			Point ptMenuRectEnd = ImagePoint(new Point(r.Right, r.Bottom));
			Rectangle rcMenu = new Rectangle(ptMenuRectStart.X, ptMenuRectStart.Y, ptMenuRectEnd.X - ptMenuRectStart.X, ptMenuRectEnd.Y - ptMenuRectStart.Y);

			gc.DrawImage(image, r, rcMenu, GraphicsUnit.Pixel);



            // Translate then scale with the default prepend order, so an image point p lands at
            // p*scale + AutoScrollPosition. This is the inverse of ImagePoint; image (75,0) at
            // scale 2 and scroll -100 lands at client x 50.
            gc.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            gc.ScaleTransform(ZoomScale(), ZoomScale());
            gc.PixelOffsetMode = PixelOffsetMode.Half;

            if (ShowOverlay)
            {
                for (int i = 0; i < ImageGraphicOverlays.Count; i++)
                {
                    ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];
                    if (overlay != null)
                    {
                        overlay.Draw(gc, rcGraphic, true);
                    }
                }

                for (int i = 0; i < ImageTextOverlays.Count; i++)
                {
                    ImageWidgetTextOverlay overlay = (ImageWidgetTextOverlay)ImageTextOverlays[i];
                    if (overlay != null)
                    {
                        overlay.Draw(gc, rcFull);
                    }
                }
            }

            OnVisibleAreaChanged();

        }

        private void ImageWidget_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;
            PaintImageWidget(gc, e);
        }



        private void ImageWidget_Scroll(object sender, ScrollEventArgs e)
        {
        }

      
      
        private void ImageWidget_SizeChanged(object sender, System.EventArgs e)
        {
        }



        /// <summary>
        /// Puts the given image point at the top-left corner of the view. Update repaints at once
        /// instead of waiting for the message loop.
        /// </summary>
        public void ScrollToPoint(Point pt)
        {
            this.AutoScrollPosition = new Point((int)(pt.X * ZoomScale()), (int)(pt.Y * ZoomScale()));
            Invalidate();
            Update();
        }

        /// <summary>
        /// Returns the first overlay in list order whose HitRect, enlarged by one pixel on every
        /// side, contains the point. Returns null when overlays are hidden or none match.
        /// </summary>
        private ImageWidgetGraphicOverlay HitGraphicOverlay(Point ptImage)
        {
            if (ShowOverlay)
            {
                for (int i = 0; i < ImageGraphicOverlays.Count; i++)
                {
                    ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];
                    Rectangle rc = overlay.HitRect;
                    rc.Inflate(1, 1);

                    if (rc.Contains(ptImage))
                        return overlay;
                }
            }
            return null;
        }

        /// <summary>
        /// Client coordinates of the last mouse-down. During a pan or overlay drag each MouseMove
        /// replaces it, so it holds the previous mouse position and movement is applied step by
        /// step.
        /// </summary>
        private Point ptMouseDown = new Point();

        /// <summary>
        /// The position is recorded for every button, but only the left button starts an action. It
        /// drags the movable overlay under the cursor, or pans if none is hit and dragging is
        /// enabled.
        /// </summary>
        private void ImageWidget_MouseDown(object sender, MouseEventArgs e)
        {
            
            ptMouseDown = new Point(e.X, e.Y);

            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                return;
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                bool bOverlay = false;
                if (ShowOverlay)
                {
                    // There is no break, so when movable overlays overlap, the last one in the
                    // list is the one dragged.
                    for (int i = 0; i < ImageGraphicOverlays.Count; i++)
                    {
                        ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];

                        if (overlay.HitRect.Contains(ImagePoint(new Point(e.X, e.Y))))
                        {

                            if (overlay.IsMovable())
                            {
                                movingOverlay = overlay;
                                bOverlay = true;
                            }
                        }
                    }
                }

                if (!bOverlay)
                {
                    if (enableDragging)
                    {
                        this.Cursor = System.Windows.Forms.Cursors.Hand;
                        bDragging = true;
                    }
                }
            }
        }



		/// <summary>
		/// Leaving the control ends a pan or overlay drag. A dragged overlay keeps its new
		/// position, but OverlayMoved is not raised.
		/// </summary>
		private void ImageWidget_MouseLeave(object sender, System.EventArgs e)
		{
            if (movingOverlay != null)
            {
                movingOverlay = null;
            }
            if (bDragging)
            {
                bDragging = false;
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }



        /// <summary>
        /// Scrolls so the overlay's centre sits at the view centre. Both centres are taken in image
        /// pixels and multiplied by the scale. Example: scale 2, view centre image x 150 and
        /// overlay centre x 310 give (310-150)*2 = 320 pixels to the right. Both branches of each
        /// if apply the same signed difference.
        /// </summary>
        public void CenterViewOnOverlay(ImageWidgetGraphicOverlay overlay)
        {
            if (overlay == null)
                return;

            Rectangle rect = ClientRectangle;
            Point pt1 = ImagePoint(new Point(rect.Left, rect.Top));
            Point pt2 = ImagePoint(new Point(rect.Right, rect.Bottom));

            Rectangle rcOverlay = new Rectangle(pt1.X, pt1.Y, pt2.X - pt1.X, pt2.Y - pt1.Y);

            Point ptScreenCenter = new Point((int)((rcOverlay.Width / 2 + rcOverlay.Left) * ZoomScale()), (int)((rcOverlay.Height / 2 + rcOverlay.Top) * ZoomScale()));
            Point ptCellCenter = new Point((int)((overlay.HitRect.Width / 2 + overlay.HitRect.Left) * ZoomScale()), (int)((overlay.HitRect.Height / 2 + overlay.HitRect.Top) * ZoomScale()));

            if (ptCellCenter.X > ptScreenCenter.X)
            {
                this.AutoScrollPosition = new Point(-AutoScrollPosition.X + (ptCellCenter.X - ptScreenCenter.X), -AutoScrollPosition.Y);
            }
            else
            {
                this.AutoScrollPosition = new Point(-AutoScrollPosition.X - (ptScreenCenter.X - ptCellCenter.X), -AutoScrollPosition.Y);
            }

            if (ptCellCenter.Y > ptScreenCenter.Y)
            {
                this.AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y + (ptCellCenter.Y - ptScreenCenter.Y));
            }
            else
            {
                this.AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y - (ptScreenCenter.Y - ptCellCenter.Y));
            }

            this.Invalidate(ClientRectangle);
            this.Update();
        }

        /// <summary>
        /// Does nothing when the overlay is already fully visible; the overlay must not be null.
        /// Otherwise it scrolls just enough to bring the overshooting edge in, plus 10 image
        /// pixels. Example: visible bottom 300, overlay bottom 320, scale 2 gives (320+10-300)*2 =
        /// 60 pixels down. Bottom is checked before top, and right before left.
        /// </summary>
        public void EnsureOverlayVisible(ImageWidgetGraphicOverlay overlay)
        {
            if (OverlayVisible(overlay))
                return;

            Rectangle rect = ClientRectangle;
            Point pt1 = ImagePoint(new Point(rect.Left, rect.Top));
            Point pt2 = ImagePoint(new Point(rect.Right, rect.Bottom));

            Rectangle rcOverlay = new Rectangle(pt1.X, pt1.Y, pt2.X - pt1.X, pt2.Y - pt1.Y);

            if (overlay.HitRect.Bottom > rcOverlay.Bottom)
            {
                this.AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y + (int)((overlay.HitRect.Bottom + 10 - rcOverlay.Bottom) * ZoomScale()));
            }
            else
            {
                if (overlay.HitRect.Top < rcOverlay.Top)
                {
                    this.AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y - (int)((rcOverlay.Top - overlay.HitRect.Top + 10) * ZoomScale()));
                }
            }

            if (overlay.HitRect.Right > rcOverlay.Right)
            {
                this.AutoScrollPosition = new Point(-AutoScrollPosition.X + (int)((overlay.HitRect.Right - rcOverlay.Right + 10) * ZoomScale()), -AutoScrollPosition.Y);
            }
            else
            {
                if (overlay.HitRect.Left < rcOverlay.Left)
                {
                    this.AutoScrollPosition = new Point(-AutoScrollPosition.X - (int)((rcOverlay.Left - overlay.HitRect.Left + 10) * ZoomScale()), -AutoScrollPosition.Y);
                }
            }

            this.Invalidate(ClientRectangle);
            this.Update();
        }


        /// <summary>
        /// True only when the overlay's HitRect lies entirely inside the visible image area; partly
        /// visible counts as not visible.
        /// </summary>
        public bool OverlayVisible(ImageWidgetGraphicOverlay overlay)
        {
            if (overlay == null)
                return false;

            Rectangle rect = ClientRectangle;
            Point pt1 = ImagePoint(new Point(rect.Left, rect.Top));
            Point pt2 = ImagePoint(new Point(rect.Right, rect.Bottom));

            Rectangle rcOverlay = new Rectangle(pt1.X, pt1.Y, pt2.X - pt1.X, pt2.Y - pt1.Y);

            if (rcOverlay.Contains(overlay.HitRect))
                return true;

            return false;
        }

        /// <summary>
        /// Converts client to image coordinates by removing the scroll offset and dividing by the
        /// scale. Scroll -100, scale 2, client x 50 gives (50+100)/2 = 75, truncated toward zero.
        /// With no image, or if anything throws, the input point is returned unchanged.
        /// </summary>
        public Point ImagePoint(Point ptMouse)
        {
            try
            {
                if (image != null)
                {
                    Point ptStart = new Point(0, 0);

                    Point ptCalc = new Point(ptMouse.X - ptStart.X, ptMouse.Y - ptStart.Y);

                    Point offset = new Point(AutoScrollPosition.X, AutoScrollPosition.Y);

                    Point ptPost = new Point((int)((ptCalc.X - offset.X) / (float)ZoomScale()), (int)((ptCalc.Y - offset.Y) / (float)ZoomScale()));

                    return ptPost;
                }
            }
            catch
            {
            }

            return ptMouse;
        }

        /// <summary>
        /// True between a left MouseDown that starts a pan and the MouseUp or MouseLeave that ends
        /// it; the hand cursor is shown meanwhile.
        /// </summary>
        private bool bDragging = false;

        /// <summary>
        /// Handles three cases in turn: panning, dragging an overlay, and otherwise setting the
        /// hover cursor from the overlay under the mouse. Exceptions while panning are caught and
        /// ignored.
        /// </summary>
        private void ImageWidget_MouseMove(object sender, MouseEventArgs e)
        {
            if (bDragging)
            {
                Point ptMemory = ImagePoint(new Point(e.X, e.Y));

                try
                {
                    Point ptMouseDownImage = ImagePoint(ptMouseDown);

                    // Scrolls by the image distance the mouse moved, in screen pixels, so the
                    // image point grabbed at mouse-down stays under the cursor.
                    AutoScrollPosition = new Point(-AutoScrollPosition.X + (int)((ptMouseDownImage.X - ptMemory.X) * ZoomScale()), -AutoScrollPosition.Y + (int)((ptMouseDownImage.Y - ptMemory.Y) * ZoomScale()));

                    ptMouseDown = new Point(e.X, e.Y);

                    Rectangle rc = ClientRectangle;
                    // Invalidates the client area enlarged by 10% on each side, then Update
                    // repaints at once so the pan follows the mouse.
                    rc.Inflate((int)(rc.Width * 0.1f), (int)(rc.Height * 0.1f));
                    Invalidate(rc);
                    Update();

                }
                catch
                {
                }
            }
            else
            {
                if (movingOverlay != null)
                {
                    Point ptMove = ImagePoint(new Point(e.X, e.Y));
                    // Area around the cursor's new position: overlay size times scale, centred on
                    // the cursor, then enlarged by 25% on each side.
                    Rectangle rcInvalidateNewPosition = new Rectangle(e.X - (int)(movingOverlay.Size().Width * ZoomScale() / 2f), e.Y - (int)(movingOverlay.Size().Height * ZoomScale() / 2f), (int)(movingOverlay.Size().Width * ZoomScale()), (int)(movingOverlay.Size().Height * ZoomScale()));
                    rcInvalidateNewPosition.Inflate((int)(rcInvalidateNewPosition.Width * 0.25f), (int)(rcInvalidateNewPosition.Height * 0.25f));

                    Point ptMouseDownImage = ImagePoint(ptMouseDown);

                    // Image-pixel delta between the previous and current mouse positions. At scale
                    // 2 and no scroll, moving from (100,100) to (110,104) moves the overlay by
                    // (5,2).
                    Point ptMoveImage = new Point(ptMove.X - ptMouseDownImage.X, ptMove.Y - ptMouseDownImage.Y);

                    Point ptSpot = movingOverlay.Location();
                    movingOverlay.Move(ptSpot.X + ptMoveImage.X, ptSpot.Y + ptMoveImage.Y);
                    Point ptDraw = movingOverlay.Location();

                    Invalidate(rcInvalidateNewPosition);

                    // Area around the previous cursor position, twice the scaled overlay size and
                    // enlarged by 25% on each side, so the old drawing gets erased.
                    Rectangle rcInvalidateOldPosition = new Rectangle(ptMouseDown.X - (int)(movingOverlay.Size().Width * ZoomScale() / 2f), ptMouseDown.Y - (int)(movingOverlay.Size().Height * ZoomScale() / 2f), (int)(movingOverlay.Size().Width * ZoomScale() * 2), (int)(movingOverlay.Size().Height * ZoomScale() * 2));
                    rcInvalidateOldPosition.Inflate((int)(rcInvalidateOldPosition.Width * 0.25f), (int)(rcInvalidateOldPosition.Height * 0.25f));
                    Invalidate(rcInvalidateOldPosition);

                    ptMouseDown = new Point(e.X, e.Y);
                                        
                    // The overlay is flagged as invalidated before DrawInvalidatedOverlays, which
                    // draws only flagged overlays, so it appears at once at its new place.
                    movingOverlay.InvalidateObject();

                    DrawInvalidatedOverlays();

                    Update();

                    return;
                }
                else // no moving overlay
                {
                    if (ShowOverlay)
                    {
                        bool foundCellOverlay = false;
                        for (int i = 0; i < ImageGraphicOverlays.Count; i++)
                        {
                            ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];
                            if (overlay.HitRect.Contains(ImagePoint(new Point(e.X, e.Y))))
                            {
                                // No break, so where hit rects overlap, the last matching overlay
                                // sets the cursor. With overlays hidden the cursor is left as it
                                // is.
                                Cursor = overlay.GetCursor();
                                foundCellOverlay = true;
                            }
                        }
                        if (!foundCellOverlay)
                        {
                            Cursor = System.Windows.Forms.Cursors.Default;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a drag or a pan. For an overlay drag, OverlayMoved reports the object from
        /// GetObject and its final Location before the reference is cleared.
        /// </summary>
        private void ImageWidget_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (movingOverlay != null)
            {
                OnOverlayMoved(movingOverlay.GetObject(), movingOverlay.Location());
                movingOverlay = null;
            }

            if (bDragging)
            {
                bDragging = false;
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
            
        }

        /// <summary>
        /// Raises OverlayClicked for the first overlay in list order under the point, unlike
        /// MouseDown and hover, which take the last match. Exceptions are caught and ignored.
        /// </summary>
        private void ImageWidget_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Point ptMP = ImagePoint(new Point(e.X, e.Y));

            try
            {
                if (ShowOverlay)
                {
                    for (int i = 0; i < ImageGraphicOverlays.Count; i++)
                    {
                        ImageWidgetGraphicOverlay overlay = (ImageWidgetGraphicOverlay)ImageGraphicOverlays[i];
                        if (overlay.HitRect.Contains(ptMP))
                        {
                            OnOverlayClicked(overlay, e.Button);
                            break;
                        }
                    }
                }

            }
            catch
            {
            }
        }



        #region VisibleAreaChanged

        /// <summary>
        /// Carries the visible part of the image in image coordinates, as computed by
        /// GetVisibleArea.
        /// </summary>
        public class VisibleAreaChangedEventArgs : EventArgs
        {
            public System.Drawing.Rectangle rcVisible = new System.Drawing.Rectangle(); 

            public VisibleAreaChangedEventArgs()
            {
            }
        }

        /// <summary>
        /// VisibleAreaChanged events
        /// </summary>
        public event VisibleAreaChangedEventHandler VisibleAreaChanged;

        /// <summary>
        /// The visible area is computed even when nobody is subscribed; callers only reach this
        /// with an image set.
        /// </summary>
        private void OnVisibleAreaChanged()
        {
            VisibleAreaChangedEventArgs args = new VisibleAreaChangedEventArgs();
            args.rcVisible = GetVisibleArea();

            if (VisibleAreaChanged != null)
                VisibleAreaChanged(this, args);
        }

        #endregion

        
        #region overlayMoved

        public event OverlayMovedEventHandler OverlayMoved;

        /// <summary>
        /// The overlay argument is whatever the moved overlay's GetObject returns, paired with its
        /// new location.
        /// </summary>
        private void OnOverlayMoved(Object overlay, Point newPoint)
        { 
            OverlayMovedEventArgs args = new OverlayMovedEventArgs();
            args.overlay = overlay;
            args.NewLocation = newPoint;

            if (OverlayMoved != null)
                OverlayMoved(this, args);
        }
        #endregion

        public event OverlayClickedEventHandler OverlayClicked;

        /// <summary>
        /// Reports the clicked overlay and the button that made the click.
        /// </summary>
        private void OnOverlayClicked(ImageWidgetGraphicOverlay overlay, System.Windows.Forms.MouseButtons button)
        { 
            OverlayClickedEventArgs args = new OverlayClickedEventArgs();
            args.overlay = overlay;
            args.button = button;

            if (OverlayClicked != null)
                OverlayClicked(this, args);

        }


        /// <summary>
        /// Recomputes the zoom only while a fit mode is active. The scroll range is cleared first
        /// so the range from the old zoom is not kept while the new fit zoom and range are set.
        /// </summary>
        private void ImageWidget_ClientSizeChanged(object sender, EventArgs e)
        {
            if (eFit != FitType.eNone)
            {
                this.AutoScrollMinSize = new Size(0, 0);
                fZoom = CalculateFit();
                SetScrollBars();
                Invalidate();
            }
        }

        #region Component Designer generated code
		/// <summary>
		/// Child message controls created in InitializeComponent; the error box is docked to the
		/// top, and the loading box starts hidden at the top-left.
		/// </summary>
		private Pelmemex.VelnoRia.UIControls.TransientWarningForm.AutoHideTextBox messageImageLoading;
		private Pelmemex.VelnoRia.UIControls.TransientWarningForm.AutoHideTextBox messageBoxError;
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Contained components are disposed only on an explicit Dispose call (disposing true),
			// then the base control cleans up.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
            this.messageImageLoading = new Pelmemex.VelnoRia.UIControls.TransientWarningForm.AutoHideTextBox();
            this.messageBoxError = new Pelmemex.VelnoRia.UIControls.TransientWarningForm.AutoHideTextBox();
            this.SuspendLayout();
            // 
            // messageImageLoading
            // 
            this.messageImageLoading.BackColor = System.Drawing.Color.Transparent;
            this.messageImageLoading.Location = new System.Drawing.Point(0, 0);
            this.messageImageLoading.MessageColor = System.Drawing.Color.Red;
            this.messageImageLoading.MessageFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.messageImageLoading.MessageText = "Image Loading...";
            this.messageImageLoading.Name = "messageImageLoading";
            this.messageImageLoading.Size = new System.Drawing.Size(164, 32);
            this.messageImageLoading.TabIndex = 0;
            this.messageImageLoading.Visible = false;
            // 
            // messageBoxError
            // 
            this.messageBoxError.BackColor = System.Drawing.Color.Transparent;
            this.messageBoxError.Dock = System.Windows.Forms.DockStyle.Top;
            this.messageBoxError.Location = new System.Drawing.Point(0, 0);
            this.messageBoxError.MessageColor = System.Drawing.Color.Red;
            this.messageBoxError.MessageFont = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.messageBoxError.MessageText = "Error";
            this.messageBoxError.Name = "messageBoxError";
            this.messageBoxError.Size = new System.Drawing.Size(472, 32);
            this.messageBoxError.TabIndex = 1;
            this.messageBoxError.Visible = false;
            // 
            // ImageWidget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.messageBoxError);
            this.Controls.Add(this.messageImageLoading);
            this.Name = "ImageWidget";
            this.Size = new System.Drawing.Size(472, 344);
            this.Load += new System.EventHandler(this.ImageWidget_Load);
            this.MouseLeave += new System.EventHandler(this.ImageWidget_MouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ImageWidget_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ImageWidget_MouseMove);
            this.Scroll += new System.Windows.Forms.ScrollEventHandler(this.ImageWidget_Scroll);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ImageWidget_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ImageWidget_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ImageWidget_MouseUp);
            this.SizeChanged += new System.EventHandler(this.ImageWidget_SizeChanged);
            this.ClientSizeChanged += new System.EventHandler(this.ImageWidget_ClientSizeChanged);
            this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
