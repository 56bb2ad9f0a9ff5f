/*
 * Renders a microplate layout as a user control, raises events when the mouse hovers over, clicks
 * or double-clicks a well, and shows fading text messages. Two layout objects work together:
 * microPlate, the plate body, and plate, the format that owns the wells and hit testing.
 * InitializeWellplate rebuilds both for the chosen format, while LoadPlateFromChipDefinition
 * replaces plate with a custom layout built on the existing microPlate. Paint and GetBitmap draw
 * the same layers in the same order, each scaled by Zoom, which is refit to the client area on
 * load and resize when ZoomToFit is set. Per-well setters and mouse handlers repaint only the
 * affected wells' rectangles.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Pelmemex.VelnoRia.DataModel;


namespace Pelmemex.VelnoRia.UIControls
{
    [Serializable]
    public partial class MicroplateWidget : UserControl
    {
        /// <summary>
        /// Default format, so the constructor builds an SBS1536 layout.
        /// </summary>
        protected MicroplateFormatTypes plateFormat = MicroplateFormatTypes.SBS1536;
        public virtual MicroplateFormatTypes PlateFormat 
        {
            get { return plateFormat; }
            set { 
                // Each assignment discards both layout objects and rebuilds them, dropping any
                // custom layout loaded before.
                plateFormat = value;
                InitializeWellplate();
            }
        }

        private ChipUIRenderingDefinition chipDefinition = null;

        private MicroPlateFormat plate = null;
        public MicroPlateFormat Plate
        {
            get { return plate; }
        }

        /// <summary>
        /// Returns false for a null definition after resetting to the Undefined format through the
        /// property, which rebuilds a generic layout.
        /// </summary>
        public bool LoadPlateFromChipDefinition(ChipUIRenderingDefinition chipDef)
        {
            chipDefinition = chipDef;
            if (chipDefinition == null)
            {
                PlateFormat = MicroplateFormatTypes.Undefined;
                return false;
            }

            // Assigned to the field, not the property, so the setter's rebuild does not run and
            // the current microPlate survives.
            plateFormat = MicroplateFormatTypes.VelnoRiaCustom;

            VelnoRiaCustom im = new VelnoRiaCustom();
            // The custom format is built onto the microPlate left by the last InitializeWellplate;
            // only plate is replaced.
            im.InitializeFromChipDefintion(chipDefinition, microPlate);
            plate = im; // start with generic microplate dimensions

            Invalidate();
            return true;
        }

        #region "WELL HOT TRACKED" EVENT
        public delegate void WellHotTrackedEventHandler(object sender, WellHotTrackedEventArgs e);
        public event WellHotTrackedEventHandler WellHotTracked;

        /// <summary>
        /// Packs the well and the mouse data into the args, and raises the event only when handlers
        /// are attached.
        /// </summary>
        public virtual void OnWellHotTracked(UIWell well, MouseEventArgs e)
        {
            WellHotTrackedEventArgs ea = new WellHotTrackedEventArgs();
            ea.HitWell = well;
            ea.mouseEvents = e;

            if (WellHotTracked != null)
            {
                WellHotTracked(this, ea);
            }
        }
        #endregion

        #region "WELL CLICKED" EVENT
        public delegate void WellClickedEventHandler(object sender, WellClickedEventArgs e);
        public event WellClickedEventHandler WellClicked;

        /// <summary>
        /// Same pattern as OnWellHotTracked, for a single click on a well.
        /// </summary>
        public virtual void OnWellClicked(UIWell well, MouseEventArgs e)
        {
            WellClickedEventArgs ea = new WellClickedEventArgs();
            ea.HitWell = well;
            ea.mouseEvents = e;

            if (WellClicked != null)
            {
                WellClicked(this, ea);
            }
        }
        #endregion
        #region "WELL DOUBLE CLICKED" EVENT
        public delegate void WellDoubleClickedEventHandler(object sender, WellDoubleClickedEventArgs e);
        public event WellDoubleClickedEventHandler WellDoubleClicked;

        /// <summary>
        /// Same pattern, for a double click on a well.
        /// </summary>
        public virtual void OnWellDoubleClicked(UIWell well, MouseEventArgs e)
        {
            WellDoubleClickedEventArgs ea = new WellDoubleClickedEventArgs();
            ea.HitWell = well;
            ea.mouseEvents = e;

            if (WellDoubleClicked != null)
            {
                WellDoubleClicked(this, ea);
            }
        }
        #endregion

        /// <summary>
        /// widget user configurable properties
        /// Simple Widget User Configurable Properties
        /// </summary>
        private float fZoom = 5.0f;
        /// <summary>
        /// Scale from plate units to client pixels used by every draw; the setter repaints the
        /// whole control.
        /// </summary>
        public float Zoom
        {
            get { return fZoom; }
            set
            {
                fZoom = value;
                Invalidate();
            }
        }

        /// <summary>
        /// hot track the mouse cursor like in house temperature
        /// </summary>
        private bool bHotTrack = true;
        /// <summary>
        /// Read by MouseMove; when false, hovering changes no well and WellHotTracked is never
        /// raised.
        /// </summary>
        public bool HotTrackEnabled
        {
            get { return bHotTrack; }
            set { bHotTrack = value; }
        }

        /// <summary>
        /// indicates that the plate microplate should be resized to fit the clientsize rectangle
        /// </summary>
        private bool zoomToFit = true;
        /// <summary>
        /// Read by Load and Resize, which overwrite Zoom whenever it is true.
        /// </summary>
        public bool ZoomToFit
        {
            get { return zoomToFit; }
            set { zoomToFit = value; }
        }

        /// <summary>
        /// public constructor 
        /// </summary>
        public MicroplateWidget()
        {
            // InitializeComponent runs first so messageTimer and the event wiring exist before the
            // layout is built.
            InitializeComponent();

            // set defaults, then get user/config
            SetStyle(ControlStyles.UserPaint | // render our own damn UI
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer
                , true);

            InitializeWellplate();
        }

        #region WELLS

        private void InitializeWellplate()
        {
            // Both are cleared first, so a format the switch does not handle leaves both null; the
            // method then returns and nothing is drawn.
            plate = null;
            microPlate = null;
            switch (plateFormat)
            {
                case MicroplateFormatTypes.Undefined:
                    plate = new MicroPlateFormat();
                    break;
                case MicroplateFormatTypes.SBS384:
                    plate = new SBS384Format();
                    break;
                case MicroplateFormatTypes.SBS384Mod:
                    plate = new SBS384FormatModified();
                    break;
                case MicroplateFormatTypes.SBS96:
                    plate = new SBS96Format();
                    break;
                case MicroplateFormatTypes.SBS1536:
                    plate = new SBS1536Format();
                    break;
                case MicroplateFormatTypes.VelnoRiaM48:
                    plate = new VelnoRiaM48();
                    break;
                case MicroplateFormatTypes.VelnoRiaDID:
                    plate = new VelnoRiaDID();
                    break;
                // Generic placeholder; LoadPlateFromChipDefinition installs the real custom
                // layout.
                case MicroplateFormatTypes.VelnoRiaCustom:
                    plate = new MicroPlateFormat();
                    break; // we manually create and initialize this one... not enuff data
            }

            if (plate == null)
            {
                return;
            }

            microPlate = new Microplate();
            // The format fills in the new plate body, which is then repainted.
            plate.InitializeWellplate(microPlate); // start with generic microplate dimensions
            Invalidate();
        }

        #endregion //WELLS

        #region BITMAP

        /// <summary>
        /// Gets a bitmap of the widget at a given width.
        ///	Widget's ClientSize is used for the widget's actual width.
        ///	This function does not electrically resize the widget's display.
        /// </summary>
        /// <param name="width">calclated height matches width's aspect ratio</param>
        /// <returns>aspectRatio matched bitmap</returns>
        public Bitmap GetBitmap(int width)
        {
            // Widths below 100 are raised to 100.
            if (width < 100)
            {
                width = 100;
            }

            Bitmap bmp = GetBitmap();
            if (bmp == null)
            {
                return null;
            }

            if (bmp.Width <= 0)
            {
                return null;
            }
            float widthHeightRatio = (float)bmp.Height / (float)bmp.Width;

            // Height keeps the client's aspect ratio: a 520x404 client asked for width 260 gives a
            // ratio of about 0.777 and a height of 202.
            int height = (int)((int)width * widthHeightRatio);

            Bitmap bmpResized = new Bitmap(width, height, PixelFormat.Format24bppRgb);

            Graphics gr = Graphics.FromImage(bmpResized);
            Rectangle src = new Rectangle(0, 0, bmp.Width, bmp.Height);
            Rectangle dst = new Rectangle(0, 0, bmpResized.Width, bmpResized.Height);

            gr.DrawImage(bmp, dst, src, GraphicsUnit.Pixel);
            // The full-size grab is disposed here; the caller owns and must dispose the resized
            // bitmap.
            bmp.Dispose();

            return bmpResized;
        }

        /// <summary>
        /// Get a descreet bitmap at the current zoom level 
        /// You're responsible for freeing image with Dispose();
        /// </summary>
        /// <returns>Bitmap that must be disposed</returns>
        public Bitmap GetBitmap()
        {
            Rectangle rc = ClientRectangle;
            // The bitmap is client-sized with no alpha channel, so the control's transparent
            // background comes out as the white fill below.
            Bitmap bmpGrab = new Bitmap(rc.Width, ClientRectangle.Height, PixelFormat.Format24bppRgb);

            Graphics gcGrab = Graphics.FromImage(bmpGrab);
            PaintEventArgs ea = new PaintEventArgs(gcGrab, ClientRectangle);
            gcGrab.SmoothingMode = SmoothingMode.AntiAlias;

            // wipe the client
            gcGrab.FillRectangle(Brushes.White, this.ClientRectangle);

            // Layers are drawn in the same order as in Paint, so the image matches the screen at
            // the current Zoom.
            if (microPlate != null)
            {
                microPlate.Draw(gcGrab, ea, Zoom);
            }

            if (plate != null)
            {
                plate.Draw(gcGrab, ea, Zoom);
            }

            if (textOverlay != null)
            {
                textOverlay.Draw(gcGrab, Zoom, true, ea.ClipRectangle);
            }


            return bmpGrab;
        }
        #endregion //BITMAP

        /// <summary>
        ///Size to FIT chip definition microplate rendering.
        /// </summary>
        private void MicroplateWidget_Load(object sender, EventArgs e)
        {
            // Picks the largest zoom that fits the plate. The width ratio is tried first and
            // replaced by the height ratio if the height would overflow: a 130x80 plate in a
            // 520x300 client gives 4, but 4 x 80 = 320 > 300, so the zoom becomes 300 / 80 = 3.75.
            if ( zoomToFit ) 
            {
                float zx = (float)this.ClientRectangle.Width / (float)microPlate.SBSPlateSize.Width;

                if (zx * microPlate.SBSPlateSize.Height > ClientRectangle.Height)
                {
                    zx = (float)ClientRectangle.Height / (float)microPlate.SBSPlateSize.Height;
                }

                Zoom = zx;
            }
        }


        /// <summary>
        /// Loop through a container to set "ALL the wells, or a selected list of wells".
        /// </summary>
        /// <param name="container"></param>
        /// <param name="color"></param>
        public void SetWellsColor(WellContainer container, Color color)
        {
            if (container == null)
            {
                return; // primordial ooze
            }

            // Elements are cast to UIWell and null entries are skipped. Only wells whose color
            // actually changes are repainted, each through its own rectangle.
            for (int i = 0; i < container.Wells.Count; i++)
            {
                UIWell well = (UIWell)container.Wells[i];
                if (well != null)
                {
                    if (well.WellColor != color)
                    {
                        well.WellColor = color;
                        this.Invalidate(well.InvalidateRect());
                    }
                }
            }
        }
        /// <summary>
        /// Shows well labels, when set to true. 
        /// Hides well labels, when set to false. 
        /// </summary>
        /// <param name="container"></param>
        /// <param name="bShow"></param>
        public void SetShowLabels(WellContainer container, bool bShow)
        {
            if (container == null)
            {
                return; // primordial ooze
            }

            // Same change-only loop for labels; a later hover clears ShowLabel on any well the
            // pointer leaves.
            for (int i = 0; i < container.Wells.Count; i++)
            {
                UIWell well = (UIWell)container.Wells[i];
                if (well != null)
                {
                    if (well.ShowLabel != bShow)
                    {
                        well.ShowLabel = bShow;
                        this.Invalidate(well.InvalidateRect());
                    }
                }
            }
        }

        public void SetSelectedWells(WellContainer container, bool bSelect)
        {
            if (container == null)
            {
                return; // primordial ooze
            }

            // Same change-only loop for the selected state.
            for (int i = 0; i < container.Wells.Count; i++)
            {
                UIWell well = (UIWell)container.Wells[i];
                if (well != null)
                {
                    if (well.Selected != bSelect)
                    {
                        well.Selected = bSelect;
                        this.Invalidate(well.InvalidateRect());
                    }
                }
            }
        }

        public void SetHighlightedWells(WellContainer container, bool bHighlight)
        {
            if (container == null)
            {
                return; // primordial ooze
            }

            // Same change-only loop for highlighting; a later hover also clears Highlighted on any
            // well the pointer leaves.
            for (int i = 0; i < container.Wells.Count; i++)
            {
                UIWell well = (UIWell)container.Wells[i];
                if (well != null && well.Highlighted != bHighlight)
                {
                    well.Highlighted = bHighlight;
                    this.Invalidate(well.InvalidateRect());
                }
            }
        }








        /// <summary>
        /// Mouse UI Manipulations
        /// 
        /// HitWell will return the Well at a given screen coordinate
        /// </summary>
        /// <param name="mousePt"></param>
        /// <returns></returns>
        private UIWell HitWell(PointF mousePt)
        {
            // With no layout there is nothing to hit, so the result is null.
            if (plate == null)
            {
                return null;
            }

            return plate.HitWell(mousePt);
        }

        /// <summary>
        /// The well currently highlighted by hover, or null; MouseMove compares against it to skip
        /// repaints while the pointer stays in one well.
        /// </summary>
        UIWell HotTrackWell = null;

        private Microplate microPlate;
        /// <summary>
        /// Only one message exists at a time; ShowMessage replaces the current one and restarts the
        /// fade.
        /// </summary>
        private TextOverlay textOverlay = null;
        public void ShowMessage(string strMsg, Color clr, int interval)
        {
            textOverlay = new TextOverlay();
            textOverlay.Text = strMsg;
            textOverlay.TextFont = new Font("Arial", 20);
            // Alpha is forced to 255, so every fade starts fully opaque whatever alpha the
            // caller's color has.
            textOverlay.TextColor = Color.FromArgb(255, clr.R, clr.G, clr.B);

            textOverlay.AnchorTo = AnchorPosition.Point.Center;
            // Set last, so the final CalculatePosition uses the text, font and anchor point set
            // above and centers the text on microPlate.
            textOverlay.Anchor = microPlate;

            // Flushes pending paints, invalidates only the message area, then paints it at once
            // instead of waiting for the message loop.
            Update();
            Invalidate(textOverlay.InvalidateRect());
            Update();

            // The first tick comes after the caller's interval; the tick handler then shortens it
            // to 20 ms for the fade.
            messageTimer.Enabled = true;
            messageTimer.Interval = interval;
        }

        #region EVENTS

        private void MicroplateWidget_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;
            // Body first, then the format with its wells, then the message, so the message sits on
            // top.
            gc.SmoothingMode = SmoothingMode.AntiAlias;
            
            if (microPlate != null)
            {
                microPlate.Draw(gc, e, Zoom);
            }

            if (plate != null)
            {
                plate.Draw(gc, e, Zoom);
            }

            if (textOverlay != null)
            {
                textOverlay.Draw(gc, Zoom, true, e.ClipRectangle);
            }
        }

        private void MicroplateWidget_Resize(object sender, EventArgs e)
        {
            // Same fit calculation as on Load, repeated whenever the client size changes.
            if (zoomToFit)
            {
                float zx = (float)this.ClientRectangle.Width / (float)microPlate.SBSPlateSize.Width;

                if (zx * microPlate.SBSPlateSize.Height > ClientRectangle.Height)
                {
                    zx = (float)ClientRectangle.Height / (float)microPlate.SBSPlateSize.Height;
                }

                Zoom = zx;
                Invalidate();
            }
        }

        private void MicroplateWidget_MouseClick(object sender, MouseEventArgs e)
        {
            // Mouse event coordinates are already client coordinates, so they go straight to hit
            // testing.
            UIWell well = HitWell(new Point(e.X, e.Y));
            if (well != null)
            {
                // Handlers run before the repaint, and Update paints at once, so any change they
                // make to the well shows immediately.
                OnWellClicked(well, e);
                Rectangle rc = well.InvalidateRect();
                Invalidate(rc);
                Update();
            }
        }

        private void MicroplateWidget_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            UIWell well = HitWell(new Point(e.X, e.Y));
            if (well != null)
            {
                OnWellDoubleClicked(well, e);
                Rectangle rc = well.InvalidateRect();
                Invalidate(rc);
                Update();
            }
        }

        private void MicroplateWidget_MouseMove(object sender, MouseEventArgs e)
        {
            if (HotTrackEnabled == false)
            {
                return;
            }

            // Uses the current cursor position rather than the event's location.
            PointF ptClient = PointToClient(Control.MousePosition);

            UIWell well = HitWell(ptClient);
            // Staying on the same well, or staying off every well, returns without repainting or
            // raising the event.
            if (well == HotTrackWell)
            {
                return; // skip repaints
            }

            if (HotTrackWell != null)
            {
                // The well being left loses its highlight and label even if they were set through
                // SetHighlightedWells or SetShowLabels.
                HotTrackWell.Highlighted = false;
                HotTrackWell.ShowLabel = false;
                Rectangle rc = HotTrackWell.InvalidateRect();
                Invalidate(rc);
                HotTrackWell = null;
            }

            if (well != null)
            {
                well.Highlighted = true;
                well.ShowLabel = true;
                Rectangle rc = well.InvalidateRect();
                Invalidate(rc);
                HotTrackWell = well;

                // Raised only when the pointer enters a new well, not on every move within it.
                OnWellHotTracked(well, e);
            }


            Update();
        }


        private void messageTimer_Tick(object sender, EventArgs e)
        {
            if (textOverlay == null)
            {
                return;
            }

            // Each tick drops alpha by 10, clamped at 0. From 255 this takes 26 ticks, about the
            // caller's interval plus 25 x 20 ms = 500 ms.
            int alpha = textOverlay.TextColor.A;
            alpha -= 10;
            if (alpha <= 0)
                alpha = 0;

            textOverlay.TextColor = Color.FromArgb(alpha, textOverlay.TextColor.R, textOverlay.TextColor.G, textOverlay.TextColor.B);
            // Invalidated before the overlay is cleared, so the final repaint finds textOverlay
            // null and paints the area without the text.
            Invalidate(textOverlay.InvalidateRect());

            if (textOverlay.TextColor.A <= 0)
            {
                messageTimer.Enabled = false;
                textOverlay = null;
                return;
            }

            messageTimer.Interval = 20;
        }

        #endregion // EVENTS
    }
}
