/*
 * Lays out an SBS 384 grid as a 48-well chip: three columns of reagent wells and three columns of
 * sample wells, each group numbered 1 to 48, plus two nested rounded frames drawn over the central
 * block. InitializeWellplate relies on the base class naming each column container "Col(n)" and
 * adding its wells top to bottom. It hides the grid containers and collects the chosen columns
 * into Reagents and Samples. Draw renders the base plate first and then the frames.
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
    /// Summary description for VelnoRiaM48.
    /// </summary>
    public class VelnoRiaM48 : SBS384Format
    {
        public VelnoRiaM48()
        {
        }

        /// <summary>
        /// to string override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "VelnoRiaM48";
        }

        public override void Draw(Graphics gc, PaintEventArgs e, float zoom)
        {
            base.Draw(gc, e, zoom);

            UIWell firstWell;
            UIWell lastWell;

            // The inner frame runs from E9 to L16 and the outer one from D8 to M17, given as
            // corner wells.
            firstWell = this.GetWell("E", 9);
            lastWell = this.GetWell("L", 16);


            // Skipped when either corner well is missing.
            if (firstWell != null && lastWell != null)
            {
                PointF ptFirstWellTopLeft;
                PointF ptLastWellBottomRight;

                ptFirstWellTopLeft = firstWell.GetAnchorPoint(AnchorPosition.Point.TopLeft);
                ptLastWellBottomRight = lastWell.GetAnchorPoint(AnchorPosition.Point.BottomRight);
                // Anchor points are scaled by zoom here, so they are taken as unzoomed
                // coordinates.
                RectangleF rect = new RectangleF(ptFirstWellTopLeft.X * zoom, -0 + ptFirstWellTopLeft.Y * zoom, (ptLastWellBottomRight.X - ptFirstWellTopLeft.X) * zoom, (ptLastWellBottomRight.Y - ptFirstWellTopLeft.Y) * zoom);
                GraphicsPath gpath = DrawingUtils.GetRoundedRect(rect, 2.0f * zoom);
                gc.DrawPath(Pens.DimGray, gpath);
            }

            firstWell = this.GetWell("D", 8);
            lastWell = this.GetWell("M", 17);


            if (firstWell != null && lastWell != null)
            {
                PointF ptFirstWellTopLeft;
                PointF ptLastWellBottomRight;

                ptFirstWellTopLeft = firstWell.GetAnchorPoint(AnchorPosition.Point.TopLeft);
                ptLastWellBottomRight = lastWell.GetAnchorPoint(AnchorPosition.Point.BottomRight);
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
            // Hiding the grid containers leaves only wells in Reagents or Samples drawn as
            // visible.
            for (i = 0; i < this.WellContainers.Count; i++)
            {
                WellContainer c;
                c = ((WellContainer)this.WellContainers[i]);
                c.Visible = false;
            }


            #region Define Containers
            WellContainer containerReagents;
            // Created after the grid containers, so it draws after them.
            containerReagents = new WellContainer("Reagents");
            containerReagents.Label = "Reagents";
            containerReagents.ShowLabel = true;
            containerReagents.LabelColor = Color.Gainsboro;
            containerReagents.AnchorLabel = AnchorPosition.Point.Bottom;
            containerReagents.AnchorLabelTo = AnchorPosition.Point.Top;
            containerReagents.DrawBounds = true;
            this.WellContainers.Add(containerReagents);
            containerReagents.Visible = true;



            // Columns 4, 5 and 6 become reagents; with 16 rows that gives 48 wells.
            for (i = 0; i < 3; i++)
            {
                // Names depend on numColumnStart, which is 1 for this grid; a name that matches no
                // container skips that column.
                WellContainer c = this.GetWellContainer("Col(" + (i + 4) + ")");
                if (c != null)
                {
                    for (int wellIndex = 0; wellIndex < c.Wells.Count; wellIndex++)
                    {
                        UIWell well;
                        well = (UIWell)c.Wells[wellIndex];
                        // Numbers run across the three columns row by row: A4 is 1, A5 is 2, A6 is
                        // 3, B4 is 4, and P6 is 15×3+2+1 = 48.
                        well.Index = (wellIndex * 3) + i + 1;
                        well.ShowIndexAsLabel = true;
                        well.Type = ContainerWell.WellType.Any;
                        // Wells are appended column by column, so their order in the container
                        // differs from their index order.
                        containerReagents.Wells.Add(well);
                    }
                }
            }

            WellContainer containerSample;
            containerSample = new WellContainer("Samples");
            containerSample.Label = "Samples";
            containerSample.ShowLabel = true;
            containerSample.LabelColor = Color.Gainsboro;
            containerSample.AnchorLabel = AnchorPosition.Point.Bottom;
            containerSample.AnchorLabelTo = AnchorPosition.Point.Top;
            containerSample.DrawBounds = true;
            this.WellContainers.Add(containerSample);
            containerSample.Visible = true;

            for (i = 0; i < 3; i++)
            {
                // Columns 19, 20 and 21 form the samples and get the same 1-to-48 numbering.
                WellContainer c = this.GetWellContainer("Col(" + (i + 19) + ")");
                if (c != null)
                {
                    for (int wellIndex = 0; wellIndex < c.Wells.Count; wellIndex++)
                    {
                        UIWell well;
                        well = (UIWell)c.Wells[wellIndex];
                        well.Index = (wellIndex * 3) + i + 1;
                        well.ShowIndexAsLabel = true;
                        // Unlike the reagent wells, these are typed Sample.
                        well.Type = ContainerWell.WellType.Sample;
                        containerSample.Wells.Add(well);
                    }
                }
            }
            #endregion Define Containers

        }
    }
}
