/*
 * Builds a chip layout from a ChipUIRenderingDefinition on top of one of the standard SBS grids.
 * InitializeFromChipDefintion picks the grid geometry from the definition's format and lets the
 * base class create the row, column and well objects. It then hides those grid containers, adds
 * visible Reagents and Samples containers and fills them with the wells the definition lists.
 * Graphic shapes from the definition become overlays anchored to the plate centre. Drawing and the
 * plain initializer pass straight to the base class.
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
    /// Summary description for VelnoRia.
    /// </summary>
    public class VelnoRiaCustom : MicroPlateFormat
    {
        /// <summary>
        /// Returned by ToString. It is replaced by the definition's name once
        /// InitializeFromChipDefintion gets past the null check, even if the format is then
        /// rejected.
        /// </summary>
        string strName = "VelnoRiaCustom";

        public VelnoRiaCustom()
        {
        }


        public override string ToString()
        {
            return strName;
        }

        public override void Draw(Graphics gc, PaintEventArgs e, float zoom)
        {

            base.Draw(gc, e, zoom);
            return;
        }


        /// <summary>
        /// Builds a grid from whatever geometry fields are set; in a fresh instance they are zero,
        /// so no rows, columns or wells are created.
        /// </summary>
        public override void InitializeWellplate(Microplate parentPlate)
        {
            base.InitializeWellplate(parentPlate);
        }

        public bool InitializeFromChipDefintion(ChipUIRenderingDefinition chipDef, Microplate parentPlate)
        {

            // A null definition returns false with nothing changed.
            if (chipDef == null)
            {
                return false;
            }
            this.strName = chipDef.Name;

            // Each SetWellFormats writes offsets, spacing, radius and row and column counts into
            // this instance. These must be set before base.InitializeWellplate, which reads them
            // to size the grid.
            switch (chipDef.format)
            {
                case eContainerFormat.SBS96:
                    SBS96Format.SetWellFormats(this);
                    break;
                case eContainerFormat.SBS384:
                    SBS384Format.SetWellFormats(this);
                    break;
                case eContainerFormat.SBS1536:
                    SBS1536Format.SetWellFormats(this);
                    break;
                case eContainerFormat.SBS384Mod:
                    SBS384FormatModified.SetWellFormats(this);
                    break;
                default:
                    // Unsupported formats return false before any wells are created.
                    return false;
            }

            base.InitializeWellplate(parentPlate);

            // set everything to invisible
            int i;
            // Hides the row and column containers. In the base Draw a well counts as visible if
            // any container holding it is visible, so wells left out of both containers below are
            // drawn as not visible.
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
            containerReagents.Label = "Assay Detector Inlets";
            containerReagents.ShowLabel = true;
            containerReagents.LabelColor = Color.Gainsboro;
            containerReagents.AnchorLabel = AnchorPosition.Point.Bottom;
            containerReagents.AnchorLabelTo = AnchorPosition.Point.Top;
            containerReagents.DrawBounds = true;
            // Added after the grid containers, so the base Draw draws it after them.
            this.WellContainers.Add(containerReagents);
            containerReagents.Visible = true;

            WellContainer containerSample;
            containerSample = new WellContainer("Samples");
            containerSample.Label = "Sample Inlets";
            containerSample.ShowLabel = true;
            containerSample.LabelColor = Color.Gainsboro;
            containerSample.AnchorLabel = AnchorPosition.Point.Bottom;
            containerSample.AnchorLabelTo = AnchorPosition.Point.Top;
            containerSample.DrawBounds = true;
            this.WellContainers.Add(containerSample);
            containerSample.Visible = true;

            if (chipDef.format == eContainerFormat.SBS384Mod)
            {
                // For SBS384Mod the container labels are blanked while ShowLabel stays true.
                containerReagents.Label = string.Empty;
                containerSample.Label = string.Empty;
            }


            #endregion Define Containers

            #region Create Wells & Graphcis
            // initialize the wells and the filters
            for (i = 0; i < chipDef.Wells.Count; i++)
            {
                ChipUIRenderingDefinitionWell w;
                w = (ChipUIRenderingDefinitionWell)chipDef.Wells[i];
                if (w != null)
                {
                    // find the well by the sbs coordinates
                    UIWell well;
                    // Null entries and wells whose coordinates match no grid well are skipped.
                    well = GetWell(w.sbsRowIndex, w.sbsColIndex);
                    if (well != null)
                    {
                        // The definition's index replaces the sequential grid number and is shown
                        // as the label.
                        well.Index = w.index;
                        well.ShowIndexAsLabel = true;
                        well.IsAvailableForUse = w.bIsAvailableForUse;

                        // Wells of any other type keep their new index and label but join neither
                        // container, so they are drawn as not visible.
                        if (w.type == ChipUIRenderingDefinitionWell.WellType.Reagent)
                        {
                            well.Type = ContainerWell.WellType.Any;
                            containerReagents.Wells.Add(well);
                        }
                        else if (w.type == ChipUIRenderingDefinitionWell.WellType.Sample)
                        {
                            well.Type = ContainerWell.WellType.Any;
                            containerSample.Wells.Add(well);
                        }
                    }
                }
            }


            if (chipDef.Graphics != null)
            {
                for (i = 0; i < chipDef.Graphics.Count; i++)
                {
                    ChipUIRenderingDefinitionGraphic g;
                    g = (ChipUIRenderingDefinitionGraphic)chipDef.Graphics[i];

                    if (g != null)
                    {
                        // Graphic types not matched below keep whatever type and colour a new
                        // GraphicOverlay has.
                        GraphicOverlay graphic = new GraphicOverlay();

                        if (g.type == ChipUIRenderingDefinitionGraphic.GraphicType.Rectangle)
                        {
                            graphic.Type = GraphicOverlay.OverlayType.Rectangle;
                            graphic.Color = Color.Silver;
                        }
                        else if (g.type == ChipUIRenderingDefinitionGraphic.GraphicType.RoundedRectangle)
                        {
                            graphic.Type = GraphicOverlay.OverlayType.RoundedRectangle;
                            graphic.Color = Color.Silver;
                        }
                        else if (g.type == ChipUIRenderingDefinitionGraphic.GraphicType.Ellipse)
                        {
                            graphic.Type = GraphicOverlay.OverlayType.Ellipse;
                            graphic.Color = Color.Silver;
                        }
                        else if (g.type == ChipUIRenderingDefinitionGraphic.GraphicType.FilledRectangle)
                        {
                            graphic.Type = GraphicOverlay.OverlayType.FilledRectangle;
                            // The filled variant uses Silver at alpha 64 of 255, so it is
                            // translucent.
                            graphic.Color = Color.FromArgb(64, Color.Silver);
                        }

                        // Bounds are taken from the definition as given and positioned against the
                        // plate's centre anchor.
                        graphic.Anchor = parentPlate;
                        graphic.AnchorTo = AnchorPosition.Point.Center;
                        graphic.Bounds = g.rect;

                        this.GraphicOverlays.Add(graphic);
                    }
                }
            }

            #endregion Create Wells & Graphcis

            return true;
        }


    }
}
