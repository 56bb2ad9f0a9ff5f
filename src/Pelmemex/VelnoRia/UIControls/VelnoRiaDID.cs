/*
 * Lays out an SBS 384 grid with a single column of twelve wells that serve as both reagent and
 * sample inlets. It also draws two nested rounded frames over the central block of wells.
 * InitializeWellplate builds the full grid through the base class, hides its row and column
 * containers, then creates the two shared containers. Draw lets the base class render wells,
 * containers and overlays before adding the frames on top.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Pelmemex.VelnoRia.UIControls; //UIWell
using Pelmemex.VelnoRia.DataModel; //ContainerDefinition,ContainerWell
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// Summary description for VelnoRiaDID.
    /// </summary>
    public class VelnoRiaDID : SBS384Format
    {
        public VelnoRiaDID()
        {
        }

        /// <summary>
        /// to string override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "VelnoRiaDID";
        }

        public override void Draw(Graphics gc, PaintEventArgs e, float zoom)
        {
            base.Draw(gc, e, zoom);

            // draw association between dashed rectangles in the UI with the actual lines on the chip
            UIWell topLeftUIWell;
            UIWell bottomRightUIWell;

            // The inner frame spans the 8 × 8 block from E9 to L16.
            topLeftUIWell = this.GetWell("E", 9);
            bottomRightUIWell = this.GetWell("L", 16);

            // If either corner well is absent, for example before initialization, the frame is
            // skipped.
            if (topLeftUIWell != null && bottomRightUIWell != null)
            {
                PointF ptFirstWellTopLeft;
                PointF ptLastWellBottomRight;

                ptFirstWellTopLeft = topLeftUIWell.GetAnchorPoint(AnchorPosition.Point.TopLeft);
                ptLastWellBottomRight = bottomRightUIWell.GetAnchorPoint(AnchorPosition.Point.BottomRight);
                // Anchor points are multiplied by zoom here, so they are treated as unzoomed plate
                // coordinates; width and height are the distance between the two corners.
                RectangleF rect = new RectangleF(ptFirstWellTopLeft.X * zoom, -0 + ptFirstWellTopLeft.Y * zoom, (ptLastWellBottomRight.X - ptFirstWellTopLeft.X) * zoom, (ptLastWellBottomRight.Y - ptFirstWellTopLeft.Y) * zoom);
                // Corner radius is 2 mm scaled by zoom.
                GraphicsPath gpath = DrawingUtils.GetRoundedRect(rect, 2.0f * zoom);
                gc.DrawPath(Pens.DimGray, gpath);
            }

            // The outer frame spans the 10 × 10 block from D8 to M17, one well wider on every
            // side, drawn in a lighter grey.
            topLeftUIWell = this.GetWell("D", 8);
            bottomRightUIWell = this.GetWell("M", 17);


            if (topLeftUIWell != null && bottomRightUIWell != null)
            {
                PointF ptFirstWellTopLeft;
                PointF ptLastWellBottomRight;

                ptFirstWellTopLeft = topLeftUIWell.GetAnchorPoint(AnchorPosition.Point.TopLeft);
                ptLastWellBottomRight = bottomRightUIWell.GetAnchorPoint(AnchorPosition.Point.BottomRight);
                RectangleF rect = new RectangleF(ptFirstWellTopLeft.X * zoom, -0 + ptFirstWellTopLeft.Y * zoom, (ptLastWellBottomRight.X - ptFirstWellTopLeft.X) * zoom, (ptLastWellBottomRight.Y - ptFirstWellTopLeft.Y) * zoom);
                GraphicsPath gpath = DrawingUtils.GetRoundedRect(rect, 2.0f * zoom);
                gc.DrawPath(Pens.Gray, gpath);
            }
            return;
        }

        public override void InitializeWellplate(Microplate parentPlate)
        {
            base.InitializeWellplate(parentPlate);

            // set everything to invisible
            int i;
            // Hides the grid containers so that only wells in the containers below are drawn as
            // visible.
            for (i = 0; i < this.WellContainers.Count; i++)
            {
                WellContainer c;
                c = ((WellContainer)this.WellContainers[i]);
                c.Visible = false;
            }

            // assuming UIWEll default wells already created

            #region Define Containers
            WellContainer containerReagents;
            containerReagents = new WellContainer("Reagents");
            containerReagents.Label = "Reagents";
            containerReagents.ShowLabel = true;
            containerReagents.LabelColor = Color.Gainsboro;
            containerReagents.AnchorLabel = AnchorPosition.Point.Bottom;
            containerReagents.AnchorLabelTo = AnchorPosition.Point.Top;
            containerReagents.DrawBounds = true;
            this.WellContainers.Add(containerReagents);
            containerReagents.Visible = true;

            WellContainer containerSample;
            containerSample = new WellContainer("Samples");
            containerSample.Label = "Samples";
            containerSample.ShowLabel = true;
            containerSample.LabelColor = Color.Gainsboro;
            // Reagents uses the same Bottom/Top pairing as the column labels, while Samples
            // reverses it, so the two labels for the same wells sit on opposite sides.
            containerSample.AnchorLabel = AnchorPosition.Point.Top; // offset from the Top
            containerSample.AnchorLabelTo = AnchorPosition.Point.Bottom;
            containerSample.DrawBounds = true;
            this.WellContainers.Add(containerSample);
            containerSample.Visible = true;

            // assign the wells to both containers
            for (i = 0; i < 12; i++)
            {
                // Character codes 67 to 78 give rows C through N, so this takes wells C21 to N21
                // and numbers them 1 to 12.
                UIWell well = this.GetWell(Convert.ToString((char)(i + 67)), 21);
                if (well != null)
                {
                    well.Index = i + 1;
                    well.ShowIndexAsLabel = true;
                    well.Type = ContainerWell.WellType.Any;
                    containerReagents.Wells.Add(well);
                    // The same well objects go into both containers, so any change made through
                    // one shows in the other.
                    containerSample.Wells.Add(well);
                }
            }

            #endregion Define Containers

            return;
        }
    }
}
