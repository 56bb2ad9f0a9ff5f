/*
 * Writes runs into unique temporary folders with InstrumentRun.Write and reads them back with the
 * program's own classes. The first test opens a run through ChipRunControl and checks its
 * application, chip, dyes, image size and start time. The other two run GridFinderManagedLayer on
 * the run's first ROX image, once over the whole chip and once block by block. They check the
 * found counts and the spacing against the chip definition's pitch converted to pixels.
 */
using System;
using System.IO;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.Instrument;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    // Runs written by the instrument stand-in, opened and searched by the program's own code.
    public class InstrumentTests
    {
        private static string NewFolder(string name)
        {
            // The given name is a subfolder of a folder with a new GUID, so each call gets a path
            // no other run uses.
            return Path.Combine(Path.GetTempPath(), "InstrumentTests_" + Guid.NewGuid().ToString("N"), name);
        }

        private static BMImage FirstReference(ChipRun run, string bml)
        {
            // The run lists the image by file name, but its pixels are in the "Data" folder beside
            // the .bml file, so they are loaded from there.
            BMImage image = run.FindBMImageFromFileName("ROX_001.tif");
            Assert.True(image.LoadFromFile(Path.Combine(Path.GetDirectoryName(bml), "Data", image.FileName)));
            return image;
        }

        // The run file opens through ChipRunControl with its chip, dyes, images and times.
        [Fact]
        public void WrittenRunReopensWithItsImages()
        {
            RunParameters p = new RunParameters { Cycles = 5 };
            p.Chamber(3, 4).Ct = 2;
            string bml = InstrumentRun.Write(p, NewFolder("open"));

            ChipRunControl control = new ChipRunControl();
            Assert.True(control.LoadSerialization(bml));
            ChipRun run = control.GetCurrentChipRun();
            // Only Cycles is set, so the application, chip type "12.12" and ROX passive reference
            // come from RunParameters' defaults.
            Assert.Equal(VelnoRiaApplications.GeneExpression, run.ApplicationType);
            Assert.Equal("12.12", run.chipDefinition.Type);
            Assert.Equal("ROX", run.PassiveReferenceDye.Name);
            BMImage last = run.FindBMImageFromDyeAndIndex("FAM", 4);
            Assert.True(last.LoadFromFile(Path.Combine(Path.GetDirectoryName(bml), "Data", last.FileName)));
            // A loaded image must match the size of the run's camera.
            Assert.Equal(run.CCDCamera.size, last.size);
            // the run's times, kept as DateTime in the file, are read back
            Assert.True(run.StartTime > DateTime.Now.AddHours(-1));
        }

        // The grid finder finds every chamber of a reference image at the chip definition's pitch.
        [Fact]
        public void GridFinderFindsTheChambersOfAReferenceImage()
        {
            string bml = InstrumentRun.Write(new RunParameters { Cycles = 1 }, NewFolder("grid"));
            ChipRun run = ChipRun.Open(bml);
            GridFinderManagedLayer finder = new GridFinderManagedLayer();
            finder.SetImage(FirstReference(run, bml));
            finder.SetChamberInfo(run.chipDefinition.CamberInformation);
            // Both grid tests use sensitivity 55.
            finder.SetSensitivity(55);

            Assert.Equal(GridFinderManagedLayer.EGridFinderResults.GridFinderSuccess, finder.Run());
            GridFinderManagedLayer.GridFinderManagedVelnoRiaOutputs found = finder.GetVelnoRiaResults();
            // A 12 by 12 grid with no columns missing at either edge.
            Assert.Equal(12, found.NumberOfFoundColumns);
            Assert.Equal(12, found.NumberOfFoundRows);
            Assert.Equal(0, found.NumberOfColumnsMissingInBeginningOrEnd);
            // Pitch in pixels is the chamber spacing divided by the camera's pixel resolution. For
            // example, a spacing of 100 at resolution 5 gives 20 pixels, so columns 0 and 11
            // should be 11 × 20 = 220 pixels apart.
            double pitch = run.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX / run.CCDCamera.PixelResolution.X;
            Assert.Equal(11 * pitch, found.WellXPositions[0, 11] - found.WellXPositions[0, 0]);
        }

        // A digital chip's panels are found block by block.
        [Fact]
        public void GridFinderFindsTheBlocksOfADigitalChip()
        {
            // Unlike the other tests, this run uses a digital chip type and the DID application.
            RunParameters p = new RunParameters { ChipType = "D4.100", Application = VelnoRiaApplications.DID, Cycles = 1 };
            string bml = InstrumentRun.Write(p, NewFolder("did"));
            ChipRun run = ChipRun.Open(bml);
            GridFinderManagedLayer finder = new GridFinderManagedLayer();
            finder.SetImage(FirstReference(run, bml));
            finder.SetChamberInfo(run.chipDefinition.CamberInformation);
            finder.SetSensitivity(55);

            // RunOnBlocks searches each block separately instead of the whole chip as Run does.
            Assert.Equal(GridFinderManagedLayer.EGridFinderResults.GridFinderSuccess, finder.RunOnBlocks());
            GridFinderManagedLayer.GridFinderManagedVelnoRiaOutputs[] blocks = finder.GetVelnoRiaBlockResults().ArrayBlockOutputs;
            Assert.Equal(4, blocks.Length);
            Assert.Equal(10, blocks[3].NumberOfFoundColumns);
            double blockPitch = run.chipDefinition.CamberInformation.Inter_Block_Spacing.dX / run.CCDCamera.PixelResolution.X;
            // The block pitch is the inter-block spacing divided by the pixel resolution. Block
            // 2's first chamber is expected exactly one block pitch to the right of block 0's.
            Assert.Equal(blockPitch, blocks[2].WellXPositions[0, 0] - blocks[0].WellXPositions[0, 0]);
        }
    }
}
