/*
 * Exercises protocol template checks, the slice editors and the geometry behind the grid view,
 * driving WinForms controls and a viewport in code without showing them. ProtocolValidator reports
 * failures through a modal message box. CloseDialogsDuring therefore runs each validation under a
 * timer that closes such dialogs and returns their captions, so an empty list means nothing was
 * shown. Segment builds the segment templates for the validator test, and Field<T> reads an
 * editor's private controls by reflection. The two grid tests build the same grid of 2×2 blocks of
 * 9×9 chambers and check it through its corner points x0 and its chamber centres.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.GridViewport;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    public class ProtocolGridTests
    {
        // Runs action while a timer closes the modal forms of this thread (the validator's
        // message box) and returns the captions of the forms it closed.
        static List<string> CloseDialogsDuring(Action action)
        {
            // Filled from the Tick handler, which runs on this thread, and returned after the
            // timer has been disposed.
            List<string> captions = new List<string>();
            // A Windows Forms timer fires only while a message loop runs on this thread. The
            // action itself blocks that loop, but a modal dialog opened inside it pumps its own,
            // so the ticks arrive while the dialog is open. If the action shows nothing, no tick
            // closes anything and the list stays empty.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // The forms are gathered first and closed in a second loop, because closing
                    // one removes it from Application.OpenForms while the first loop would still
                    // be enumerating it.
                    List<Form> forms = new List<Form>();
                    foreach (Form form in Application.OpenForms)
                    {
                        // Non-modal forms and forms owned by another thread are left alone, so
                        // Close is only called where it needs no Invoke.
                        if (form.Modal && !form.InvokeRequired)
                            forms.Add(form);
                    }
                    foreach (Form form in forms)
                    {
                        captions.Add(form.Text);
                        form.Close();
                    }
                };
                // Started before the action so it is already running when a dialog opens; the
                // using block disposes it once the action returns, and no later tick fires.
                timer.Start();
                action();
            }
            return captions;
        }

        /// <summary>
        /// Builds a segment of the given type whose slices are named from the segment name and
        /// their index; for example, ("PCR", PCR, 2) gives slices "PCR0" and "PCR1".
        /// </summary>
        static ProtocolSegmentTemplate Segment(string name, ProtocolSegmentTemplate.SegmentTypeEnum type, int slices)
        {
            ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate();
            segment.Name = name;
            segment.SegmentType = type;
            for (int i = 0; i < slices; i++)
            {
                ProtocolSliceTemplate slice = new ProtocolSliceTemplate();
                slice.Name = name + i;
                segment.Slices.Add(slice);
            }
            return segment;
        }

        [Fact]
        public void ProtocolValidator_AcceptsPcrThenMelt_RejectsInvalidEdits()
        {
            // The valid case is a PCR segment whose second slice is the only capture
            // (EXPERT_TIME), followed by a one-slice melting curve segment.
            ProtocolModelTemplate model = new ProtocolModelTemplate();
            ProtocolSegmentTemplate pcr = Segment("PCR", ProtocolSegmentTemplate.SegmentTypeEnum.PCR, 2);
            ProtocolSliceTemplate anneal = (ProtocolSliceTemplate)pcr.Slices[1];
            anneal.CaptureImage = true;
            anneal.ImageCaptureMode = eCaptureMode.EXPERT_TIME;
            model.Segments.Add(pcr);
            model.Segments.Add(Segment("Melt", ProtocolSegmentTemplate.SegmentTypeEnum.MeltingCurve, 1));

            bool valid = true;
            // For the valid protocol no dialog may be shown, and ValidateProtocol must return
            // true.
            Assert.Empty(CloseDialogsDuring(() => valid = new ProtocolValidator(model).ValidateProtocol()));
            Assert.True(valid);

            // A second capture in the same segment breaks the one-capture-per-segment rule.
            ProtocolSliceTemplate denature = (ProtocolSliceTemplate)pcr.Slices[0];
            // With both PCR slices capturing, validation fails and its message box, captioned
            // "Validation error", is among the dialogs closed.
            denature.CaptureImage = true;
            denature.ImageCaptureMode = eCaptureMode.SMART_TIME;
            List<string> shown = CloseDialogsDuring(() => valid = new ProtocolValidator(model).ValidateProtocol());
            Assert.False(valid);
            Assert.Contains("Validation error", shown);

            // A melting curve must not come before the PCR segment.
            denature.ImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
            model.Segments.Reverse();
            CloseDialogsDuring(() => valid = new ProtocolValidator(model).ValidateProtocol());
            Assert.False(valid);
        }

        /// <summary>
        /// Reads a non-public instance field, such as a designer-created control, from the object's
        /// runtime type. GetField returns null for a name it does not find there, and it does not
        /// search fields that are private to a base class; the call then throws
        /// NullReferenceException.
        /// </summary>
        static T Field<T>(object control, string name)
        {
            return (T)control.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(control);
        }

        // The slice editors as the slice dialog uses them: a SMART_TIME capture (taken within the slice's time)
        // is shown as "At the end of slice", and decimal durations, which validation accepts, are applied
        [Fact]
        public void SliceEditors_ShowSmartTimeAsAtTheEnd_ApplyDecimalDurations()
        {
            // a protocol of an instrument whose configuration defines no ramp rates
            ProtocolModelTemplate model = new ProtocolModelTemplate();
            // The private systemConfiguration is given an empty ProtocolSystemConfiguration, which
            // is the configuration without ramp rates described above.
            typeof(ProtocolModelTemplate).GetField("systemConfiguration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(model, new Pelmemex.VelnoRia.Common.ProtocolSystemConfiguration());
            ProtocolSliceTemplate slice = new ProtocolSliceTemplate();
            slice.CaptureImage = true;
            slice.ImageCaptureMode = eCaptureMode.SMART_TIME;
            slice.CaptureImageType = ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice;
            // Setting CurrentSlice loads the slice into the editor's controls. The combo box must
            // then show the SMART_TIME/EndOfSlice capture as "At the end of slice", and applying
            // the unchanged controls must keep SMART_TIME.
            using (SlicePropertiesBase editor = new SlicePropertiesBase(model))
            {
                editor.CurrentSlice = slice;
                Assert.Equal("At the end of slice", Field<ComboBox>(editor, "cbCaptureImageAt").SelectedItem);
                Assert.True(editor.ApplyChangesToSlice());
                Assert.Equal(eCaptureMode.SMART_TIME, slice.ImageCaptureMode);
            }

            ProtocolSliceTemplate melt = new ProtocolSliceTemplate();
            // The increment end slice is set because the editor writes the sliceIncDuration value
            // into its Duration.
            melt.TempIncrementEndSlice = new ProtocolSliceTemplate();
            using (MeltingSliceProperties editor = new MeltingSliceProperties(model))
            {
                editor.CurrentSlice = melt;
                // Decimal text goes straight into the duration boxes, and the asserts expect whole
                // numbers rounded to the nearest: "25.5" gives 26 and "3.2" gives 3.
                Field<TextBox>(editor, "sliceDuration").Text = "25.5";
                Field<TextBox>(editor, "sliceIncDuration").Text = "3.2";
                Assert.True(editor.ApplyChangesToSlice());
                Assert.Equal(26, melt.Duration);
                Assert.Equal(3, melt.TempIncrementEndSlice.Duration);
            }
        }

        [Fact]
        public void LagrangeQ4_PutsTheCornersWhereTheyWereSet()
        {
            // The four corners sit at indexes 1 to 4; indexes 0 and 5 to 9 stay at (0, 0).
            PointF[] x = new PointF[10];
            x[1] = new PointF(10, 20);
            x[2] = new PointF(110, 25);
            x[3] = new PointF(120, 220);
            x[4] = new PointF(5, 200);
            LagrangeQ4 q4 = new LagrangeQ4(x);

            // The reference square's corners map back to the set points in turn: (-1, -1) to x[1],
            // (1, -1) to x[2], (1, 1) to x[3] and (-1, 1) to x[4]. With y growing downwards these
            // are top-left, top-right, bottom-right and bottom-left.
            Assert.Equal(x[1], q4.GetInteriorPoint(new PointF(-1, -1)));
            Assert.Equal(x[2], q4.GetInteriorPoint(new PointF(1, -1)));
            Assert.Equal(x[3], q4.GetInteriorPoint(new PointF(1, 1)));
            Assert.Equal(x[4], q4.GetInteriorPoint(new PointF(-1, 1)));
            // Two points along the top edge are just its two ends, x[1] and x[2].
            PointF[] top = q4.GetTopCurvePoints(2);
            Assert.Equal(new[] { x[1], x[2] }, top);
        }

        [Fact]
        public void DraggingAGridCorner_MovesTheChambers()
        {
            // Corner 3 starts at (500, 500), 200 from the centre (300, 300) on each axis: the
            // assert below expects (530, 520) after a (30, 20) mouse drag, which also requires the
            // viewport to map image to screen at scale 1.
            Grid grid = new Grid(2, 2, new SizeF(180, 180), new SizeF(400, 400), new PointF(300, 300), 0f, 9, 9, new SizeF(8, 8), true);
            using (Viewport viewport = new Viewport())
            {
                viewport.Size = new Size(800, 800);
                viewport.Shape = Shape.Bilinear;
                viewport.TopGraphicsEntity = grid;
                grid.Selected = true;

                // The last chamber of block [1, 1] is the one nearest the dragged corner, and the
                // first chamber of block [0, 0] is the one farthest from it.
                PointF nearChamber = grid[1, 1][8, 8].Center;
                PointF farChamber = grid[0, 0][0, 0].Center;
                PointF topLeft = grid.x0[1];
                // The press lands on handle 3 in viewport coordinates; press, move and release
                // then go straight to the tracker as one left-button drag that ends 30 right and
                // 20 down.
                Point press = viewport.ImageToViewport(grid.GetHandle(3));

                viewport.Tracker.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, press.X, press.Y, 0));
                viewport.Tracker.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, press.X + 30, press.Y + 20, 0));
                viewport.Tracker.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, press.X + 30, press.Y + 20, 0));

                Assert.Equal(new PointF(530, 520), grid.x0[3]);
                // Only the dragged corner moves; the top-left corner x0[1] stays where it was.
                Assert.Equal(topLeft, grid.x0[1]);
                // The blocks follow the bilinear map of their centres: the block at the dragged
                // corner moves most of the way, the opposite one barely.
                Assert.InRange(grid[1, 1][8, 8].Center.X - nearChamber.X, 15f, 30f);
                Assert.InRange(grid[1, 1][8, 8].Center.Y - nearChamber.Y, 10f, 20f);
                // The far chamber still moves by at least 0.1, since in a bilinear map a moved
                // corner shifts every interior point, however far from it.
                Assert.InRange(grid[0, 0][0, 0].Center.X - farChamber.X, 0.1f, 3f);
            }
        }

        [Fact]
        public void ConstrainChamberCenters_SnapsAStrayChamberBack()
        {
            Grid grid = new Grid(2, 2, new SizeF(180, 180), new SizeF(400, 400), new PointF(300, 300), 0f, 9, 9, new SizeF(8, 8), true);
            // The stray chamber is pushed (20, 15) from its designed centre and must snap back to
            // it within 0.01. The other chamber moves by 1, which is within a quarter chamber, and
            // must keep exactly that offset.
            Chamber stray = grid[0, 0][3, 3];
            Chamber other = grid[1, 0][4, 5];
            PointF designed = stray.Center;
            PointF otherCenter = other.Center;
            stray.Center = new PointF(designed.X + 20, designed.Y + 15);
            // A chamber within a quarter chamber of its place is left as it is.
            other.Center = new PointF(otherCenter.X + 1, otherCenter.Y);

            grid.ConstrainChamberCenters();

            Assert.InRange(stray.Center.X, designed.X - 0.01f, designed.X + 0.01f);
            Assert.InRange(stray.Center.Y, designed.Y - 0.01f, designed.Y + 0.01f);
            Assert.Equal(otherCenter.X + 1, other.Center.X);
        }
    }
}
