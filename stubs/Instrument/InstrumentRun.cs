// Stand-in for the instrument, a device that is not here: it writes a chip run folder (ChipRun.bml saved through the
// library's ChipRun, synthetic 16-bit chip images Data/*.tif through BMImage/FreeImage, and the run log
// Data/RunLog.txt) from the parameters given to it. Chamber intensities in the images follow the given curves; the
// run holds no results, the program's analysis has to find them in the images.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.Instrument
{
    /// <summary>
    /// The curve of one chamber. Ct: cycle where the amplification reaches half its plateau (doubling per cycle
    /// before). Tm: melting temperature (the reporter falls by Amplitude around it). Ratio: share of the plateau
    /// in the first reporter, the second reporter gets the rest (SNP). Level: a constant reporter intensity.
    /// NaN leaves that part out; a chamber without a curve stays flat.
    /// </summary>
    public class ChamberCurve
    {
        public double Ct = double.NaN;
        public double Tm = double.NaN;
        public double Ratio = double.NaN;
        public double Level = double.NaN;
        public double Amplitude = 8000;
    }

    public class RunParameters
    {
        public string ChipType = "12.12";
        public VelnoRiaApplications Application = VelnoRiaApplications.GeneExpression;
        public string[] ReporterDyes = { "FAM" };
        public string ReferenceDye = "ROX";
        public int Cycles = 40;
        public int FirstCycle = 1;
        public double MeltStart = 60, MeltEnd = 95, MeltStep = 0.5;
        // the melting curve analysis the data collection assigns to the run
        public MeltingCurveAnalysisType MeltAnalysis = MeltingCurveAnalysisType.TmAnalysis;
        public double Noise = 5;
        public string Barcode = "1000000001";
        public string SystemID = "SIM-0001";
        // null: <app folder>/ApplicationData/ChipDefinitions, found above the program's folder
        public string ChipDefinitionFolder;
        // [x, y] in image chamber columns and rows
        public Dictionary<Point, ChamberCurve> Curves = new Dictionary<Point, ChamberCurve>();

        public ChamberCurve Chamber(int x, int y)
        {
            ChamberCurve c;
            if (!Curves.TryGetValue(new Point(x, y), out c))
                Curves[new Point(x, y)] = c = new ChamberCurve();
            return c;
        }
    }

    public static class InstrumentRun
    {
        public const double PixelSize = 10;          // micrometres per pixel; immuno chips 4, the immuno ripping's scale
        public const double ImmunoPixelSize = 4;
        public const int Margin = 40;                // pixels around the chip
        public const double Background = 400, ReferenceLevel = 6000, ReporterBase = 1000, MeltWidth = 1.0;

        /// <summary>
        /// Writes the run into folder (created when missing) and returns the path of its ChipRun.bml.
        /// </summary>
        public static string Write(RunParameters p, string folder)
        {
            ChipDefinition chip = FindChip(p);
            bool melt = p.Application == VelnoRiaApplications.MeltingCurve;
            int frames = melt ? (int)Math.Round((p.MeltEnd - p.MeltStart) / p.MeltStep) + 1 : p.Cycles;
            if (frames < 1 || frames > 100)
                throw new ArgumentException("1 to 100 frames (cycles or melt temperatures) are possible, not " + frames);
            if (!DATA_FILE_PATH.CreateUserDefinedProjectFolders(folder, true))
                throw new IOException("Cannot create the run folder " + folder);

            ChipRun run = new ChipRun();
            run.chipDefinition = chip;
            run.ApplicationType = p.Application;
            run.CreatePassiveReferenceDye(p.ReferenceDye);
            run.CreateProbeTypes(p.ReporterDyes);
            if (p.Application == VelnoRiaApplications.ImmunoMatrix)
            {
                run.NewImmunoRowsContainer(eContainerType.FICC, chip.sampleContainer.ContainerFormat);
                run.NewImmunoColumnsContainer(eContainerType.FICC, chip.reagentContainer.ContainerFormat);
            }
            else
            {
                run.NewSampleContainer(eContainerType.FICC, chip.sampleContainer.ContainerFormat);
                run.NewReagentContainer(eContainerType.FICC, chip.reagentContainer.ContainerFormat);
            }
            if (melt)
            {
                MeltingCurveAppData appData = new MeltingCurveAppData();
                appData.AnalysisType = p.MeltAnalysis;
                run.ApplicationData = appData;
            }
            if (p.Application == VelnoRiaApplications.SNP && run.probeTypeArray.Length == 2)
            {
                // the allele labels, from the saved default label setup when it matches the two probe types
                GenoTypeAppData snpData = new GenoTypeAppData();
                snpData.LabelSetup = new GenoTypeLabelingSetup(run.probeTypeArray[0].Name, run.probeTypeArray[1].Name);
                run.ApplicationData = snpData;
            }
            run.Name = run.Barcode = p.Barcode;
            run.Description = "Written by the instrument stand-in";
            run.SystemID = p.SystemID;
            run.ThermoCyclerID = "TC-" + p.SystemID;
            run.AcqVersion = "1.0";
            run.AcqBuild = "1";
            run.ModelProtocol = MakeProtocol(p, melt);

            // image geometry in pixels
            ChipDefinition.ChamberInfo ci = chip.CamberInformation;
            int nx = ci.NumOfChambersPerBlock.X * ci.NumOfBlocks.X, ny = ci.NumOfChambersPerBlock.Y * ci.NumOfBlocks.Y;
            double pixel = p.Application == VelnoRiaApplications.ImmunoMatrix ? ImmunoPixelSize : PixelSize;
            int[] xs = Positions(ci.NumOfBlocks.X, ci.NumOfChambersPerBlock.X, ci.Inter_Block_Spacing.dX, ci.Intra_Block_ChamberSpacing.dX, pixel);
            int[] ys = Positions(ci.NumOfBlocks.Y, ci.NumOfChambersPerBlock.Y, ci.Inter_Block_Spacing.dY, ci.Intra_Block_ChamberSpacing.dY, pixel);
            Rectangle well = Well(ci, pixel);
            // the reference dye fills the whole chamber, so the grid finder finds the chambers' top-left pixels
            Rectangle chamber = new Rectangle(0, 0, (int)Math.Round(ci.ChamberSize.dX / pixel), (int)Math.Round(ci.ChamberSize.dY / pixel));
            Size size = new Size(xs[nx - 1] + (int)Math.Round(ci.ChamberSize.dX / pixel) + 2 * Margin, ys[ny - 1] + (int)Math.Round(ci.ChamberSize.dY / pixel) + 2 * Margin);

            CameraBase camera = new CameraBase();
            camera.ManufactureName = "Pelmemex";
            camera.ModelName = "Instrument stand-in camera";
            camera.SerialNo = p.SystemID;
            camera.PixelResolution = Resolution(pixel);
            camera.size = size;
            camera.ActiveArea = new Rectangle(Point.Empty, size);
            camera.ImageRotationRelatedToChipDefinition = 0;
            run.CCDCamera = camera;

            string[] dyes = new string[p.ReporterDyes.Length + 1];
            dyes[0] = p.ReferenceDye;
            p.ReporterDyes.CopyTo(dyes, 1);
            Random random = new Random(1);
            DateTime start = DateTime.Now;
            run.StartTime = start;
            run.ImageDataArrayList = new ArrayList();
            StringWriter log = new StringWriter();
            log.WriteLine("Dyes\t" + string.Join("\t", p.ReporterDyes) + "\t" + p.ReferenceDye);
            for (int f = 0; f < frames; f++)
            {
                double x = melt ? p.MeltStart + f * p.MeltStep : p.FirstCycle + f;
                string[] names = new string[dyes.Length];
                for (int d = 0; d < dyes.Length; d++)
                {
                    ushort[] pixels = new ushort[size.Width * size.Height];
                    for (int i = 0; i < pixels.Length; i++)
                        pixels[i] = Pixel(Background, p.Noise, random);
                    for (int cx = 0; cx < nx; cx++)
                    {
                        for (int cy = 0; cy < ny; cy++)
                        {
                            ChamberCurve c;
                            p.Curves.TryGetValue(new Point(cx, cy), out c);
                            double v = Intensity(c, d, dyes.Length - 1, x, melt);
                            Rectangle lit = d == 0 ? chamber : well;
                            for (int py = lit.Top; py < lit.Bottom; py++)
                                for (int px = lit.Left; px < lit.Right; px++)
                                    pixels[(Margin + ys[cy] + py) * size.Width + Margin + xs[cx] + px] = Pixel(v, p.Noise, random);
                        }
                    }
                    names[d] = dyes[d] + "_" + (f + 1).ToString("000");
                    BMImage image = new BMImage();
                    image.PixelData = pixels;
                    image.size = size;
                    image.ActiveArea = camera.ActiveArea;
                    image.PixelResolution = camera.PixelResolution;
                    image.BitsPerColorPlane = 16;
                    image.ElementSizeInbytes = 2;
                    image.ImageRotationRelatedToChipDefinition = 0;
                    image.SaveAs(Path.Combine(DATA_FILE_PATH.ImageDataPath, names[d] + ".tif"));
                    image.PixelData = null;
                    image.FileName = names[d] + ".tif";
                    image.ImageType = ImageBase.eImageType.Data;
                    image.DyeUsed = d == 0 ? run.PassiveReferenceDye : run.probeTypeArray[d - 1].ReporterDye;
                    image.DataIndex = f;
                    image.ExposureTime = 1.0;
                    image.DoseMeterReading = 1.0;
                    image.TC_Temperature = melt ? x : 60;
                    image.CapturedTimeStamp = start.AddSeconds(30 * f);
                    image.ProtocolSegmentIndex = melt ? 0 : 1;
                    image.ProtocolSegmentRepeatIndex = melt ? 0 : f;
                    image.ProtocolSliceIndex = melt ? 0 : 1;
                    run.ImageDataArrayList.Add(image);
                }
                log.WriteLine("Frame\t" + string.Join("\t", names));
            }
            run.iNumOfImageData = run.ImageDataArrayList.Count;
            run.CalculateNormalizedDoseMeterValues();
            run.EndTime = start.AddSeconds(30 * frames);
            File.WriteAllText(Path.Combine(DATA_FILE_PATH.ImageDataPath, "RunLog.txt"), log.ToString());
            ChipRun.SaveAs(run, DATA_FILE_PATH.ChipRunFileName);
            return DATA_FILE_PATH.ChipRunFileName;
        }

        /// <summary>
        /// Intensity of a chamber in the image of dye d (0: passive reference) at cycle or temperature x.
        /// </summary>
        public static double Intensity(ChamberCurve c, int d, int reporters, double x, bool melt)
        {
            if (d == 0)
                return ReferenceLevel;
            if (c == null)
                return ReporterBase;
            double share = 1;
            if (!double.IsNaN(c.Ratio) && reporters > 1)
                share = d == 1 ? c.Ratio : (d == 2 ? 1 - c.Ratio : 0);
            else if (d > 1)
                return ReporterBase;
            double v = ReporterBase;
            if (!double.IsNaN(c.Level))
                v = c.Level * share;
            if (!double.IsNaN(c.Ct) && !melt)
                v += c.Amplitude * share / (1 + Math.Pow(2, c.Ct - x));
            if (!double.IsNaN(c.Tm) && melt)
            {
                v += c.Amplitude * share / (1 + Math.Exp((x - c.Tm) / MeltWidth));
                // the dye's own fluorescence falls by about 1% a degree: the background the melting analysis removes
                v *= Math.Exp(-(x - 60) / 100);
            }
            return v;
        }

        private static ushort Pixel(double v, double noise, Random random)
        {
            // Box-Muller normal noise
            double n = noise * Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
            return (ushort)Math.Max(0, Math.Min(65535, Math.Round(v + n)));
        }

        private static _PixelResolution Resolution(double pixel)
        {
            _PixelResolution r = new _PixelResolution();
            r.X = r.Y = pixel;
            r.Unit = _PixelResolution.eResolutionUnit.um;
            return r;
        }

        // Top-left pixel of each chamber along one axis: chamber pitch within a block, block pitch between blocks.
        private static int[] Positions(int blocks, int perBlock, double blockPitch, double chamberPitch, double pixel)
        {
            int[] pos = new int[blocks * perBlock];
            for (int k = 0; k < pos.Length; k++)
                pos[k] = (int)Math.Round(((k / perBlock) * blockPitch + (k % perBlock) * chamberPitch) / pixel);
            return pos;
        }

        // The lit part of a chamber, in pixels from its top-left: the whole chamber, or the well inside the matching
        // lines of a chip with an analysis description (the rest of the chamber stays dark for its background region).
        private static Rectangle Well(ChipDefinition.ChamberInfo ci, double pixel)
        {
            RectangleF r = new RectangleF(0, 0, (float)ci.ChamberSize.dX, (float)ci.ChamberSize.dY);
            ChipDefinition.ChamberInfoAD ad = ci as ChipDefinition.ChamberInfoAD;
            if (ad != null && ad.AnalysisDescription != null && ad.AnalysisDescription.MatchingCoordinates != null && ad.AnalysisDescription.MatchingCoordinates.Count > 0)
            {
                float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
                foreach (ChipDefinition.ChamberAnalysisDescription.MatchLine line in ad.AnalysisDescription.MatchingCoordinates)
                {
                    x0 = Math.Min(x0, Math.Min(line.StartPos.X, line.EndPos.X));
                    y0 = Math.Min(y0, Math.Min(line.StartPos.Y, line.EndPos.Y));
                    x1 = Math.Max(x1, Math.Max(line.StartPos.X, line.EndPos.X));
                    y1 = Math.Max(y1, Math.Max(line.StartPos.Y, line.EndPos.Y));
                }
                r = RectangleF.FromLTRB(x0, y0, x1, y1);
            }
            int left = (int)Math.Round(r.Left / pixel), top = (int)Math.Round(r.Top / pixel);
            return Rectangle.FromLTRB(left, top, Math.Max(left + 1, (int)Math.Round(r.Right / pixel)), Math.Max(top + 1, (int)Math.Round(r.Bottom / pixel)));
        }

        public static string DefaultChipDefinitionFolder()
        {
            if (!string.IsNullOrEmpty(DATA_FILE_PATH.ApplicationFolderPath) && Directory.Exists(DATA_FILE_PATH.ChipDefinitionDirectory))
                return DATA_FILE_PATH.ChipDefinitionDirectory;
            // CodeBase: the original place of the program, also when a test runner runs a shadow copy
            string program = new Uri(typeof(InstrumentRun).Assembly.CodeBase).LocalPath;
            for (DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(program)); d != null; d = d.Parent)
            {
                string folder = Path.Combine(Path.Combine(d.FullName, "ApplicationData"), "ChipDefinitions");
                if (Directory.Exists(folder))
                    return folder;
            }
            throw new DirectoryNotFoundException("No ApplicationData/ChipDefinitions folder above " + program);
        }

        private static ChipDefinition FindChip(RunParameters p)
        {
            VelnoRiaChip chips = new VelnoRiaChip();
            chips.ChipDefinitionPath = p.ChipDefinitionFolder ?? DefaultChipDefinitionFolder();
            if (!chips.RetrieveChipDefinitions())
                throw new ArgumentException("No chip definition could be read from " + chips.ChipDefinitionPath);
            ArrayList list = chips.GetCompatibleChipDefinitions(p.Application);
            foreach (ChipDefinition chip in list)
            {
                if (string.Equals(chip.Type, p.ChipType, StringComparison.OrdinalIgnoreCase))
                    return chip;
            }
            throw new ArgumentException("No chip definition of type " + p.ChipType + " for " + p.Application + " in " + chips.ChipDefinitionPath);
        }

        // Hot start, then the PCR cycles with an image at the end of each extension; or one melt ramp with an image per step.
        private static ProtocolModelTemplate MakeProtocol(RunParameters p, bool melt)
        {
            ProtocolModelTemplate model = new ProtocolModelTemplate();
            model.Name = melt ? "Melting curve" : "PCR " + p.Cycles + " cycles";
            model.ProtocolType = melt ? ProtocolModelTemplate.ProtocolTypeEnum.MeltingCurve : ProtocolModelTemplate.ProtocolTypeEnum.PCR;
            if (melt)
            {
                ProtocolSliceTemplate ramp = Slice("Melt", p.MeltStart, 3, true);
                ramp.TemperatureIncrement = p.MeltStep;
                ramp.TempIncrementEndSlice = Slice("Melt end", p.MeltEnd, 3, false);
                model.Segments.Add(Segment("Melting curve", ProtocolSegmentTemplate.SegmentTypeEnum.MeltingCurve, 1, ramp));
                return model;
            }
            model.Segments.Add(Segment("Hot start", ProtocolSegmentTemplate.SegmentTypeEnum.HotStart, 1, Slice("Hot start", 95, 60, false)));
            ProtocolSegmentTemplate pcr = Segment("PCR", ProtocolSegmentTemplate.SegmentTypeEnum.PCR, p.Cycles, Slice("Denature", 95, 5, false));
            pcr.Slices.Add(Slice("Anneal and extend", 60, 20, true));
            pcr.PCRCycle = true;
            pcr.MaxRepeats = Math.Max(pcr.MaxRepeats, p.Cycles);
            model.Segments.Add(pcr);
            return model;
        }

        private static ProtocolSegmentTemplate Segment(string name, ProtocolSegmentTemplate.SegmentTypeEnum type, int repeat, ProtocolSliceTemplate slice)
        {
            ProtocolSegmentTemplate s = new ProtocolSegmentTemplate();
            s.Name = name;
            s.SegmentType = type;
            s.Repeat = repeat;
            s.Slices.Add(slice);
            return s;
        }

        private static ProtocolSliceTemplate Slice(string name, double temperature, int seconds, bool capture)
        {
            ProtocolSliceTemplate s = new ProtocolSliceTemplate();
            s.Name = name;
            s.Temperature = temperature;
            s.Duration = seconds;
            s.CaptureImage = capture;
            s.ImageCaptureMode = capture ? eCaptureMode.SMART_TIME : eCaptureMode.CAPTURE_MODE_NONE;
            s.CaptureImageType = ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice;
            return s;
        }
    }
}
