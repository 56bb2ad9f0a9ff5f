/*
 * A topmost tool window shows a scaled image with one movable rectangle that marks a visible
 * region, and it carries changes to that region both ways. Callers push the region in through
 * SetVisibleArea, and they learn of user drags through the VisibleAreaChanged event, which is
 * raised when the image widget reports that this rectangle moved. The rectangle is created in the
 * Load handler, so SetVisibleArea does nothing before the form has loaded. Other code can add
 * opaque copies of highlighted overlays and clear them again, and listeners registered through
 * AddListener receive Closing and Closed messages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    public partial class MiniMapDlg : Form
    {
        /// <summary>
        /// Holds IMiniMapFormListener objects in an untyped list, so each read casts; AddListener
        /// keeps one entry per reference.
        /// </summary>
        System.Collections.ArrayList listeners = new System.Collections.ArrayList();
        public delegate void VisibleAreaChangedEventHandler(object sender, VisibleAreaChangedEventArgs args);

        /// <summary>
        /// Applied as the form size only when the first image arrives, so the best-fit scale is
        /// computed against this size.
        /// </summary>
        public System.Drawing.Size MiniMapSize = new System.Drawing.Size(200, 200);

        private VisibleAreaChangedEventHandler visibleAreaChanged;
        private ImageWidgetGraphicOverlay visibleOverlay;

        public class VisibleAreaChangedEventArgs : EventArgs
        {
            public Rectangle rcVisible = new Rectangle();
            public VisibleAreaChangedEventArgs()
            {
            }
        }
        /// <summary>
        /// Adding and removing handlers take the form's monitor, so concurrent subscriptions cannot
        /// lose each other's delegates.
        /// </summary>
        public event VisibleAreaChangedEventHandler VisibleAreaChanged
        {
            add
            {
            	lock(this)
            	{
            	    visibleAreaChanged += value;
            	}
            }
            remove
            {
            	lock(this)
            	{
            	    visibleAreaChanged -= value;
            	}
            }
        }
        /// <summary>
        /// The event arguments copy the rectangle's current location and size; with no rectangle
        /// created yet, nothing is raised.
        /// </summary>
        void OnVisibleAreaChanged()
        {
            VisibleAreaChangedEventArgs args = new VisibleAreaChangedEventArgs();
            if (visibleOverlay != null)
            {
                args.rcVisible = new Rectangle(visibleOverlay.OverlayLocation.X,
                    visibleOverlay.OverlayLocation.Y,
                    visibleOverlay.OverlaySize.Width,
                    visibleOverlay.OverlaySize.Height);
                if (visibleAreaChanged != null)
                {
                    visibleAreaChanged(this, args);
                }
            }
        }
        public interface IMiniMapFormListener
        {
            void PostMessage(MiniMapFormMessage msg, object obj);
        }
        public enum MiniMapFormMessage
        {
            Closing,
            Closed
        }

        public MiniMapDlg()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Compares by reference in a linear scan, so registering the same listener twice leaves
        /// one entry and it is notified once.
        /// </summary>
        public void AddListener(IMiniMapFormListener listener)
        {
            bool bFound = false;
            for (int i = 0; i < this.listeners.Count; ++i)
            {
                IMiniMapFormListener curListener = (IMiniMapFormListener)this.listeners[i];
                if (null != curListener)
                {
                    if (curListener == listener)
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            if (!bFound)
            {
                this.listeners.Add(listener);
            }
        }
        /// <summary>
        /// Listeners are told in the order they were added, and null entries are skipped.
        /// </summary>
        void AdviseListeners(MiniMapFormMessage msg, object obj)
        {
            for (int i = 0; i < this.listeners.Count; ++i)
            {
                IMiniMapFormListener curListener = (IMiniMapFormListener)this.listeners[i];
                if (null != curListener)
                {
                    curListener.PostMessage(msg, obj);
                }
            }

        }

        /// <summary>
        /// Starts at the origin with a 1024x1024 size until SetVisibleArea replaces it; the fill
        /// uses alpha 32 so the image stays visible beneath.
        /// </summary>
        private void CreateVisibleOverlay()
        {
            visibleOverlay = new ImageWidgetGraphicOverlay();
            visibleOverlay.Movable = true;
            visibleOverlay.Selectable = false;
            visibleOverlay.OverlayColor = System.Drawing.Color.SteelBlue;
            visibleOverlay.OverlayColor2 = System.Drawing.Color.FromArgb(32, System.Drawing.Color.Blue);
            visibleOverlay.OverlayLineWidth = 1;
            visibleOverlay.OverlayLocation = new System.Drawing.Point(0, 0);
            visibleOverlay.OverlaySize = new System.Drawing.Size(1024, 1024);
            visibleOverlay.OverlayType = ImageWidgetGraphicOverlay.GraphicType.Rectangle;
            imageWidget1.ImageGraphicOverlays.Add(visibleOverlay);
        }
        private void MiniMapDlg_Load(object sender, EventArgs e)
        {
            CreateVisibleOverlay();
        }
        /// <summary>
        /// The rectangle is drawn 10 pixels narrower and shorter than requested, e.g.
        /// (10,20,110,70) gives location (10,20) and size 100x60.
        /// </summary>
        public void SetVisibleArea(Rectangle rc)
        {
            if (visibleOverlay != null)
            {
                visibleOverlay.OverlayLocation = new System.Drawing.Point(rc.Left, rc.Top);
                visibleOverlay.OverlaySize = new System.Drawing.Size(rc.Width - 10, rc.Height - 10);
                visibleOverlay.IsInvalidated = true;
                imageWidget1.Refresh();
            }
        }
        private Image image;
        /// <summary>
        /// After fitting, the form is resized so its client area matches the scaled image. For
        /// example, a 400x300 image at a reported scale of 0.5 with a 16x39 frame gives a form size
        /// of 216x189.
        /// </summary>
        public void SetImage(Image img)
        {
            this.image = img;
            if (this.image != null)
            {
                if (imageWidget1.DrawImage == null)
                {
                    this.Size = MiniMapSize;
                }
                this.imageWidget1.DrawImage = this.image;
                this.imageWidget1.Fit = ImageWidget.FitType.eBest;
                // The frame size is read after the optional reset to MiniMapSize, so it reflects
                // the current window.
                System.Drawing.Size sizeBorder = new System.Drawing.Size(this.Size.Width - ClientRectangle.Width, this.Size.Height - ClientRectangle.Height);
                this.Size = new System.Drawing.Size((int)(this.image.Width * this.imageWidget1.ZoomScale()) + sizeBorder.Width, (int)(this.image.Height * this.imageWidget1.ZoomScale()) + sizeBorder.Height);
            }
            else
            {
                // With no image the width is kept and the height shrinks to the frame alone,
                // leaving only the title bar showing.
                System.Drawing.Size sizeBorder = new System.Drawing.Size(this.Size.Width - ClientRectangle.Width, this.Size.Height - ClientRectangle.Height);
                this.Size = new System.Drawing.Size(this.Size.Width, sizeBorder.Height);
            }
        }
        private void MiniMapDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            AdviseListeners(MiniMapFormMessage.Closed, this);
        }
        private void MiniMapDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            AdviseListeners(MiniMapFormMessage.Closing, this);
        }

        /// <summary>
        /// Only drags of the visible-area rectangle are forwarded; moves of any other overlay are
        /// ignored.
        /// </summary>
        private void imageWidget1_OverlayMoved(object sender, OverlayMovedEventArgs e)
        {
            if (e.overlay == visibleOverlay && visibleOverlay != null)
            {
                OnVisibleAreaChanged();
            }
        }
        /// <summary>
        /// Removes overlays other than the visible-area rectangle, one per pass, until a single
        /// overlay remains, then repaints once.
        /// </summary>
        public void ClearOverlays()
        {
            while (imageWidget1.ImageGraphicOverlays.Count > 1)
            {
                for (int i = 0; i < imageWidget1.ImageGraphicOverlays.Count; ++i)
                {
                    // The scan restarts after each removal because Remove shifts the indexes of
                    // later items.
                    ImageWidgetGraphicOverlay o = (ImageWidgetGraphicOverlay)imageWidget1.ImageGraphicOverlays[i];
                    if (o != null && o != visibleOverlay)
                    {
                        imageWidget1.ImageGraphicOverlays.Remove(o);
                        break;
                    }
                }
            }
            imageWidget1.Refresh();
        }
        /// <summary>
        /// Adds a fixed copy of the given overlay's bounds in its selection color, forced to full
        /// opacity; since it is neither movable nor selectable, it never raises VisibleAreaChanged.
        /// </summary>
        public void AddSelectedOverlay(ImageWidgetGraphicOverlay overlay)
        {
            ImageWidgetGraphicOverlay selectedOverlay = new ImageWidgetGraphicOverlay();
            selectedOverlay.Movable = false;
            selectedOverlay.Selectable = false;
            // Flagged as invalidated before DrawInvalidatedOverlays is called, so that call
            // includes this overlay without a full Refresh.
            selectedOverlay.IsInvalidated = true;
            selectedOverlay.OverlayColor = Color.FromArgb(255, overlay.SelectedColor);
            selectedOverlay.OverlayColor2 = Color.FromArgb(255, overlay.SelectedColor);
            selectedOverlay.OverlayLineWidth = 1;
            selectedOverlay.OverlayLocation = overlay.OverlayLocation;
            selectedOverlay.OverlaySize = overlay.OverlaySize;
            selectedOverlay.OverlayType = ImageWidgetGraphicOverlay.GraphicType.Rectangle;
            imageWidget1.ImageGraphicOverlays.Add(selectedOverlay);
            imageWidget1.DrawInvalidatedOverlays();
        }
    }
}
