/*
 * Shows the images of one chip run and draws a rectangle overlay on each chamber. The chamber
 * centres and size are requested from the engine, and each overlay carries its chamber key. A
 * click on a chamber selects that one overlay and reports its key through FireSelection.
 * ShowSelection marks the matching overlays and scrolls to the first of them. A tool strip chooses
 * the image, zooms, toggles the overlays, exports a PNG and opens a mini map. The mini map and the
 * widget keep each other's visible area in step.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The run's images in an ImageWidget with the chambers as overlays (tooltip: chamber, sample, assays);
    /// zoom, fit, export and the MiniMapDlg from the tool strip; a chamber click selects it.
    /// </summary>
    [ModuleIdentity(CommonCommand.GUID_ImageView, "Images", "Images of the chip run with the chambers", "VelnoRia", ModuleType.View)]
    public class ImageView : ChipRunView
    {
        private ImageWidget m_Widget = new ImageWidget();
        private ToolStripComboBox m_Images = new ToolStripComboBox();
        /// <summary>
        /// Created on first use by ShowMap and reused until the user closes it.
        /// </summary>
        private MiniMapDlg m_Map;

        public ImageView() : base("Images")
        {
            m_Widget.Dock = DockStyle.Fill;
            m_Widget.OverlayClicked += OnOverlayClicked;
            m_Widget.UpdateOverlayTooltip += delegate { };
            // Moving the main view updates the map's frame, but only while a map exists.
            m_Widget.VisibleAreaChanged += delegate(object s, ImageWidget.VisibleAreaChangedEventArgs e)
            {
                if (m_Map != null)
                {
                    m_Map.SetVisibleArea(e.rcVisible);
                }
            };
            ToolStrip strip = new ToolStrip();
            m_Images.DropDownStyle = ComboBoxStyle.DropDownList;
            // Choosing an image replaces the one on screen and the image in an open map.
            m_Images.SelectedIndexChanged += delegate { ShowImage(); };
            strip.Items.Add(m_Images);
            strip.Items.Add("Zoom In", null, delegate { m_Widget.ZoomIn(); });
            strip.Items.Add("Zoom Out", null, delegate { m_Widget.ZoomOut(); });
            strip.Items.Add("Fit", null, delegate { m_Widget.Fit = ImageWidget.FitType.eBest; });
            strip.Items.Add("Overlays", null, delegate { m_Widget.ShowOverlay = !m_Widget.ShowOverlay; m_Widget.Invalidate(); });
            strip.Items.Add("Export...", null, delegate { Export(); });
            strip.Items.Add("Map", null, delegate { ShowMap(); });
            Controls.Add(m_Widget);
            Controls.Add(strip);
        }

        protected override void LoadRun(ChipRun run)
        {
            // The image list uses the same rule as the heat map: the choice stays while the list
            // of names stays the same.
            HeatMapView.FillCombo(m_Images, Get(ChipRunEngine.CMD_GetImageNames) as List<string>);
            // Old overlays are removed first, so a reload or a null run leaves no stale
            // rectangles.
            m_Widget.ImageGraphicOverlays.Clear();
            GridResults chambers = (run == null) ? null : Get(CommonCommand.CMD_GetGridLocations) as GridResults;
            if (chambers != null)
            {
                SizeF size = (SizeF)Get(CommonCommand.CMD_GetChamberSize);
                int columns, rows;
                // The out order is rows, then columns. The chamber centres are in row-major order,
                // so centre i lies at column i % columns, row i / columns.
                run.GetImageChamberNumberRowsAndColumns(out rows, out columns);
                for (int i = 0; i < chambers.ChamberCenters.Length; i++)
                {
                    string szKey = run.GetChamberID(i % columns, i / columns);
                    ImageWidgetGraphicOverlay overlay = new ImageWidgetGraphicOverlay(szKey);
                    overlay.OverlayType = ImageWidgetGraphicOverlay.GraphicType.Rectangle;
                    // Each rectangle is centred on its chamber. For example, a centre of (100, 50)
                    // with a size of 10.6 by 10.6 gives a corner at (95, 45), since half of 10.6
                    // is truncated to 5, and Size.Ceiling makes the rectangle 11 by 11.
                    overlay.OverlayLocation = new Point(chambers.ChamberCenters[i].X - (int)(size.Width / 2), chambers.ChamberCenters[i].Y - (int)(size.Height / 2));
                    overlay.OverlaySize = Size.Ceiling(size);
                    overlay.OverlayColor = Color.Lime;
                    overlay.SelectedColor = Color.Red;
                    overlay.Column = i % columns;
                    overlay.Row = i / columns;
                    overlay.Tag = szKey;
                    List<string> tips = GetAt(CommonCommand.CMD_GetToolTip, szKey) as List<string>;
                    // A chamber without tooltip lines gets no tooltip.
                    foreach (string tip in tips ?? new List<string>())
                    {
                        overlay.AddTooltip(tip);
                    }
                    m_Widget.ImageGraphicOverlays.Add(overlay);
                }
            }
            ShowImage();
        }

        private void ShowImage()
        {
            Image old = m_Widget.DrawImage;
            // With no image chosen, the widget is given null.
            m_Widget.DrawImage = (m_Images.SelectedItem == null) ? null : GetAt(ChipRunEngine.CMD_GetImage, (string)m_Images.SelectedItem) as Image;
            if (old != null)
            {
                // The replaced image is disposed only after the widget holds the new one, so the
                // widget is never left drawing a disposed image.
                old.Dispose();
            }
            // The map also gets the new image (or null), unless the user has closed it.
            if (m_Map != null && !m_Map.IsDisposed)
            {
                m_Map.SetImage(m_Widget.DrawImage);
            }
        }

        private void OnOverlayClicked(object sender, OverlayClickedEventArgs e)
        {
            List<KeyData> keys = new List<KeyData>();
            // Single selection: the clicked overlay is selected and all others are cleared, so
            // only one key is reported.
            foreach (ImageWidgetGraphicOverlay overlay in m_Widget.ImageGraphicOverlays)
            {
                overlay.IsSelected = (overlay == e.overlay);
                if (overlay.IsSelected)
                {
                    keys.Add(new KeyData((string)overlay.Tag));
                }
            }
            m_Widget.Invalidate();
            FireSelection(keys);
        }

        protected override void ShowSelection(List<string> keys)
        {
            ImageWidgetGraphicOverlay first = null;
            foreach (ImageWidgetGraphicOverlay overlay in m_Widget.ImageGraphicOverlays)
            {
                // Every overlay whose key is in the list is selected, and all others are cleared.
                overlay.IsSelected = keys.Contains((string)overlay.Tag);
                if (overlay.IsSelected && first == null)
                {
                    first = overlay;
                }
            }
            // The view scrolls only to the first selected overlay, and only when an image is
            // shown.
            if (first != null && m_Widget.DrawImage != null)
            {
                m_Widget.EnsureOverlayVisible(first);
            }
            m_Widget.Invalidate();
        }

        private void Export()
        {
            // Nothing is exported when no image is shown.
            if (m_Widget.DrawImage == null)
            {
                return;
            }
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "PNG image (*.png)|*.png";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The overlays are drawn into the exported image only when they are on screen.
                    using (Bitmap bmp = m_Widget.GetBitmap(m_Widget.ShowOverlay))
                    {
                        bmp.Save(dlg.FileName, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
            }
        }

        private void ShowMap()
        {
            if (m_Map == null || m_Map.IsDisposed)
            {
                m_Map = new MiniMapDlg();
                m_Map.VisibleAreaChanged += delegate(object s, MiniMapDlg.VisibleAreaChangedEventArgs e)
                {
                    // The map reports a rectangle and the widget is centred on its middle. For
                    // example, a rectangle at (100, 200) of size 50 by 40 centres the widget on
                    // (125, 220).
                    m_Widget.CenterPoint(new Point(e.rcVisible.Left + e.rcVisible.Width / 2, e.rcVisible.Top + e.rcVisible.Height / 2));
                };
                m_Map.Show(this);
            }
            // Whether the map is new or reused, it gets the current image and frame.
            m_Map.SetImage(m_Widget.DrawImage);
            m_Map.SetVisibleArea(m_Widget.GetVisibleArea());
        }
    }
}
