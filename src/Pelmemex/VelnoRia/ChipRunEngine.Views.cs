/*
 * Answers the views' data requests for the open run. GetViewData, GetViewDataAt and SetViewData
 * each switch on command keys and each starts from ViewsRun, which drops the cached chambers and
 * saved results whenever the current run changes. Chamber centres, heat maps and tooltips all walk
 * the image chamber grid of columns by rows. In the centre array, index i stands for column i %
 * columns and row i / columns. Analysis results come from GetAnalysis, which prefers the live
 * analysis and otherwise caches the saved results until the file's write time changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// Data of the open chip run for the views: chamber positions (set by hand, found by the analysis or by the
    /// grid finder on the first reference image), heat map values by chamber (Ct and quality once analysed, the
    /// reporter's last-image intensity before), images, chip layout, protocol and banner.
    /// </summary>
    public partial class ChipRunEngine
    {
        /// <summary>
        /// GetData key. Its answer is the list of data names that the heat map can show for the
        /// open run.
        /// </summary>
        public const string CMD_GetHeatMapDataNames = "VIEWS::HEAT_MAP_DATA_NAMES";
        // GetDataAt key "data name|probe type name"
        public const string CMD_GetHeatMapData = "VIEWS::HEAT_MAP_DATA";
        public const string CMD_GetImageNames = "VIEWS::IMAGE_NAMES";
        // GetDataAt key: image file name
        public const string CMD_GetImage = "VIEWS::IMAGE";
        public const string CMD_GetChipLayout = "VIEWS::CHIP_LAYOUT";
        // GetDataAt key "S<inlet>" or "A<inlet>": keys of the chambers the inlet feeds
        public const string CMD_GetInletChamberKeys = "VIEWS::INLET_CHAMBER_KEYS";
        // SetData: the SNP run's GenoTypeLabelingSetup
        public const string CMD_SetLabelSetup = "VIEWS::LABEL_SETUP";
        /// <summary>
        /// Data names as MakeHeatMap matches them. The same strings are also used as the heat map's
        /// DataType.
        /// </summary>
        public const string DATA_INTENSITY = "Intensity";
        public const string DATA_CT = "Ct";
        public const string DATA_QUALITY = "Quality";
        public const string DATA_TM = "Tm", DATA_CALL = "Call", DATA_CORRECTED = "Corrected Count";

        /// <summary>
        /// The run that the caches below belong to. ViewsRun compares it with the current run by
        /// reference.
        /// </summary>
        private ChipRun m_ViewsRun;
        /// <summary>
        /// Chamber centres, either set by hand through SetViewData or found once by GetChambers.
        /// Cleared whenever the run changes.
        /// </summary>
        private GridResults m_Chambers;
        /// <summary>
        /// Results read from the saved file, together with that file's write time at reading.
        /// GetAnalysis reads the file again when the time differs.
        /// </summary>
        private CZenrevioAppDefinition m_ViewsApp;
        private DateTime m_ViewsAppTime;

        /// <summary>
        /// Gives null while no file is open. A change to null also clears the caches.
        /// </summary>
        private ChipRun ViewsRun()
        {
            ChipRun run = m_bFileOpen ? ChipRunControl.GetSingleton().GetCurrentChipRun() : null;
            if (run != m_ViewsRun)
            {
                m_ViewsRun = run;
                m_Chambers = null;
                m_ViewsApp = null;
            }
            return run;
        }

        // GetData of the view keys; false for other keys
        private bool GetViewData(string szData, out object o)
        {
            o = null;
            ChipRun run = ViewsRun();
            if (run == null)
            {
                // Without a run, a view key still returns true with a null object, while any other
                // key returns false.
                return IsViewKey(szData);
            }
            switch (szData)
            {
                case CommonCommand.CMD_GetGridLocations:
                    o = GetChambers(run);
                    return true;
                case CommonCommand.CMD_GetChamberSize:
                    o = ChamberSize(run);
                    return true;
                case GECommand.CMD_GetProtocolObject:
                    o = run.ModelProtocol;
                    return true;
                case CommonCommand.CMD_GetBannerData:
                    o = MakeBanner(run);
                    return true;
                case CMD_GetHeatMapDataNames:
                    List<string> names = new List<string>();
                    // Without analysis results only Intensity is offered. A melting curve run
                    // gives Tm, Ct, Quality, Intensity. A digital run gives Corrected Count, Ct,
                    // Quality, Intensity. An immuno run gives Intensity alone.
                    if (GetAnalysis(run) != null)
                    {
                        if (run.ApplicationType == VelnoRiaApplications.MeltingCurve)
                        {
                            names.Add(DATA_TM);
                        }
                        else if (run.ApplicationType == VelnoRiaApplications.DID)
                        {
                            names.Add(DATA_CORRECTED);
                        }
                        // an immuno run's analysis gives intensities, no Ct
                        if (run.ApplicationType != VelnoRiaApplications.ImmunoMatrix)
                        {
                            names.Add(DATA_CT);
                            names.Add(DATA_QUALITY);
                        }
                    }
                    names.Add(DATA_INTENSITY);
                    o = names;
                    return true;
                case CMD_GetImageNames:
                    List<string> files = new List<string>();
                    // The names keep the order of the run's image list.
                    foreach (BMImage image in run.GetFullBMImageList())
                    {
                        files.Add(image.FileName);
                    }
                    o = files;
                    return true;
                case CMD_GetChipLayout:
                    o = MakeChipLayout(run);
                    return true;
                case CommonCommand.CMD_GetCalibratorListStates:
                    o = CalibratorStates(run);
                    return true;
                case CommonCommand.CMD_IsCalibratorAvailable:
                    o = CalibratorLabels(run).Count > 0;
                    return true;
            }
            return false;
        }

        private static bool IsViewKey(string szData)
        {
            // Matches the four common keys and every key that begins with "VIEWS::".
            return szData == CommonCommand.CMD_GetGridLocations || szData == CommonCommand.CMD_GetChamberSize || szData == GECommand.CMD_GetProtocolObject
                || szData == CommonCommand.CMD_GetBannerData || (szData != null && szData.StartsWith("VIEWS::"));
        }

        // GetDataAt of the view keys; false for other keys
        private bool GetViewDataAt(string szData, string szDataKey, out object o)
        {
            o = null;
            ChipRun run = ViewsRun();
            if (run == null || szDataKey == null)
            {
                // With no run or a null key there is no data. The tooltip key is claimed here as
                // well, although IsViewKey does not include it.
                return IsViewKey(szData) || szData == CommonCommand.CMD_GetToolTip;
            }
            switch (szData)
            {
                case CMD_GetHeatMapData:
                    string[] parts = szDataKey.Split('|');
                    // The key "Ct|P1" asks for Ct of probe type P1. "Ct" alone takes the run's
                    // first probe type.
                    o = MakeHeatMap(run, parts[0], parts.Length > 1 ? parts[1] : run.probeTypeArray[0].Name);
                    return true;
                case CMD_GetImage:
                    // Finds the image by file name in the run and loads its pixels if needed. A
                    // missing image gives null, but the call still counts as handled.
                    BMImage image = LoadImage(run, run.FindBMImageFromFileName(szDataKey));
                    o = (image == null) ? null : ToBitmap(image);
                    return true;
                case CMD_GetInletChamberKeys:
                    o = InletChamberKeys(run, szDataKey);
                    return true;
                case CommonCommand.CMD_GetToolTip:
                    o = ChamberToolTip(run, szDataKey);
                    return true;
            }
            return false;
        }

        // SetData of the view keys: the protocol is kept in the run, chambers placed by hand are used from now on
        private void SetViewData(string szData, object o)
        {
            ChipRun run = ViewsRun();
            if (run == null)
            {
                return;
            }
            if (szData == GECommand.CMD_GetProtocolObject && o is ProtocolModelTemplate)
            {
                run.ModelProtocol = (ProtocolModelTemplate)o;
                run.IsModified = true;
            }
            else if (szData == CommonCommand.CMD_SetChamberLocations && o is GridResults)
            {
                // the analysis finds the chambers no more but takes these
                m_Chambers = (GridResults)o;
                // The analysis is started first so that it can receive the chambers. If m_Analysis
                // is still null afterwards, the chambers stay cached for the views only.
                if (m_Analysis == null)
                {
                    StartAnalysis(run.Filename);
                }
                if (m_Analysis != null)
                {
                    m_Analysis.SetAllChambers(m_Chambers);
                    m_Analysis.SetCornersWereManuallyFound(true);
                }
                run.IsModified = true;
            }
            else if (szData == CMD_SetLabelSetup && o is GenoTypeLabelingSetup && run.ApplicationData is GenoTypeAppData)
            {
                ((GenoTypeAppData)run.ApplicationData).LabelSetup = (GenoTypeLabelingSetup)o;
                run.IsModified = true;
                // Relabel only rewrites the symbol table in the results object that GetAnalysis
                // returns.
                Relabel(GetAnalysis(run), (GenoTypeLabelingSetup)o);
            }
        }

        // the analysis's symbol of each SNP call follows the labels, as its EnumToSymbolCall gives them
        private static void Relabel(CZenrevioAppDefinition app, GenoTypeLabelingSetup setup)
        {
            // Both the call table and the symbol table are needed. The loops walk the symbol
            // table's dimensions and read the call at the same x, y.
            C2DInt calls = (app == null) ? null : Result(app, "SNPFinalCalls") as C2DInt;
            C2DString symbols = (app == null) ? null : Result(app, "SNPSymbolCalls") as C2DString;
            if (setup == null || calls == null || symbols == null || calls.m_data == null || symbols.m_data == null)
            {
                return;
            }
            for (int x = 0; x < symbols.m_data.GetLength(0); x++)
            {
                for (int y = 0; y < symbols.m_data.GetLength(1); y++)
                {
                    // An int that is not a member of SNPCallDefinition becomes "Unknown".
                    symbols.m_data[x, y] = Enum.IsDefined(typeof(SNPCallDefinition), calls.m_data[x, y]) ? setup.GetCallLabel((SNPCallDefinition)calls.m_data[x, y]) : "Unknown";
                }
            }
        }

        private static void ImageChambers(ChipRun run, out int columns, out int rows)
        {
            // The run gives rows first, while this method gives columns first.
            run.GetImageChamberNumberRowsAndColumns(out rows, out columns);
        }

        private static SizeF ChamberSize(ChipRun run)
        {
            // Size in pixels: the chip's chamber size divided by the camera's pixel resolution on
            // each axis, where a resolution of 0 or less divides by 1. A chamber of 300 by 150 at
            // resolution 10 gives 30 by 15, and a camera rotated 90 or 270 degrees swaps that to
            // 15 by 30.
            ChipDefinition.ChamberInfo ci = run.chipDefinition.CamberInformation;
            double resX = run.CCDCamera.PixelResolution.X, resY = run.CCDCamera.PixelResolution.Y;
            SizeF size = new SizeF((float)(ci.ChamberSize.dX / (resX > 0 ? resX : 1)), (float)(ci.ChamberSize.dY / (resY > 0 ? resY : 1)));
            return run.IsCameraRotated90or270Degrees() ? new SizeF(size.Height, size.Width) : size;
        }

        // chamber centres in the image, row by row: placed by hand, else where the analysis ripped, else found now
        private GridResults GetChambers(ChipRun run)
        {
            if (m_Chambers != null)
            {
                // Cached centres come first, including those placed by hand.
                return m_Chambers;
            }
            int columns, rows;
            ImageChambers(run, out columns, out rows);
            SizeF size = ChamberSize(run);
            Point[] centers = new Point[columns * rows];
            CZenrevioAppDefinition app = GetAnalysis(run);
            // The outer table of ripping results is indexed by shot and dye, as MakeHeatMap reads
            // it. Positions are taken from shot 0, dye 0.
            int idx = (app == null) ? -1 : app.GetDataIndexFromName("RippingResults");
            C2D2DBoxData ripping = (idx < 0) ? null : app.m_dataObjectList[idx] as C2D2DBoxData;
            if (ripping != null && ripping.m_data[0, 0] != null)
            {
                CBoxData[,] boxes = ripping.m_data[0, 0].m_data;
                for (int i = 0; i < centers.Length; i++)
                {
                    // Boxes are indexed [column, row], while the centres run row by row. With 4
                    // columns, i = 6 is column 2, row 1.
                    CBoxData box = boxes[i % columns, i / columns];
                    // Half the chamber size is added to the box position to reach the centre, and
                    // 0.5 is added before truncating to round it.
                    centers[i] = new Point((int)(box.wellx + size.Width / 2 + 0.5), (int)(box.welly + size.Height / 2 + 0.5));
                }
            }
            else
            {
                // The grid finder searches the first image of the passive reference dye, or else
                // the first image of the run.
                BMImage reference = LoadImage(run, FirstReferenceImage(run));
                GridFinderManagedLayer finder = new GridFinderManagedLayer();
                finder.SetImage(reference);
                finder.SetChamberInfo(run.chipDefinition.CamberInformation);
                finder.SetSensitivity(55);
                if (reference == null || finder.Run() != GridFinderManagedLayer.EGridFinderResults.GridFinderSuccess)
                {
                    // With no image or a failed search the result is null and nothing is cached,
                    // so the next call searches again.
                    return null;
                }
                GridFinderManagedLayer.GridFinderManagedVelnoRiaOutputs found = finder.GetVelnoRiaResults();
                for (int i = 0; i < centers.Length; i++)
                {
                    // The finder's positions are indexed [row, column], the other way round from
                    // the ripping boxes.
                    centers[i] = new Point((int)(found.WellXPositions[i / columns, i % columns] + size.Width / 2 + 0.5),
                        (int)(found.WellYPositions[i / columns, i % columns] + size.Height / 2 + 0.5));
                }
            }
            m_Chambers = new GridResults();
            m_Chambers.ChamberCenters = centers;
            return m_Chambers;
        }

        // the analysis results of the run: those the analysis holds, else the ones saved beside the run
        private CZenrevioAppDefinition GetAnalysis(ChipRun run)
        {
            CZenrevioAppDefinition app = null;
            GetExportAppDefinition(ref app);
            // While the analysis gives a definition, m_ViewsApp is not consulted. A run without a
            // file name can have no saved results.
            if (app != null || string.IsNullOrEmpty(run.Filename))
            {
                return app;
            }
            string szBin = ProcessedBinFile(run.Filename);
            if (szBin == null)
            {
                return null;
            }
            // Reading again only when the write time changes keeps repeated view requests from
            // parsing the file each time.
            if (m_ViewsApp == null || File.GetLastWriteTime(szBin) != m_ViewsAppTime)
            {
                m_ViewsAppTime = File.GetLastWriteTime(szBin);
                ZenrevioDataSrialization.Read<CZenrevioAppDefinition>(szBin, ref m_ViewsApp);
            }
            return m_ViewsApp;
        }

        /// <summary>
        /// Dyes are compared by name. With no reference dye or no match, the first image is used,
        /// and an empty list gives null.
        /// </summary>
        private static BMImage FirstReferenceImage(ChipRun run)
        {
            foreach (BMImage image in run.GetFullBMImageList())
            {
                if (image.DyeUsed != null && run.PassiveReferenceDye != null && image.DyeUsed.Name == run.PassiveReferenceDye.Name)
                {
                    return image;
                }
            }
            return run.GetFullBMImageList().Count > 0 ? run.GetFullBMImageList()[0] : null;
        }

        // the last image of the probe type's reporter dye
        private static BMImage LastReporterImage(ChipRun run, string szProbeType)
        {
            string szDye = run.GetProbeTypeDyeName(szProbeType);
            BMImage last = null;
            foreach (BMImage image in run.GetFullBMImageList())
            {
                // The highest DataIndex wins. With equal indexes, the later image in the list is
                // taken because of the >=.
                if (image.DyeUsed != null && image.DyeUsed.Name == szDye && (last == null || image.DataIndex >= last.DataIndex))
                {
                    last = image;
                }
            }
            return last;
        }

        private static BMImage LoadImage(ChipRun run, BMImage image)
        {
            if (image == null || string.IsNullOrEmpty(run.Filename))
            {
                return null;
            }
            // The image file is looked for in a "Data" folder beside the run file, and otherwise
            // beside the run file itself.
            string dir = Path.GetDirectoryName(Path.GetFullPath(run.Filename));
            string file = Path.Combine(Path.Combine(dir, "Data"), image.FileName);
            if (!File.Exists(file))
            {
                file = Path.Combine(dir, image.FileName);
            }
            // Pixels already in memory skip the read, and a failed load gives null.
            return (image.PixelData != null || image.LoadFromFile(file)) ? image : null;
        }

        // 16-bit pixels stretched between the image's lowest and highest value to grey
        private static Bitmap ToBitmap(BMImage image)
        {
            // Only 16-bit pixel data is converted. Any other pixel type, or a buffer shorter than
            // width times height, gives null.
            ushort[] pixels = image.PixelData as ushort[];
            int w = image.size.Width, h = image.size.Height;
            if (pixels == null || pixels.Length < w * h)
            {
                return null;
            }
            int min = ushort.MaxValue, max = 0;
            foreach (ushort v in pixels)
            {
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            // Pixels from 100 to 1100 give a scale of 0.255, so 600 becomes 127. A flat image
            // divides by 1 and comes out black.
            double scale = 255.0 / Math.Max(1, max - min);
            Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            // One buffer of the bitmap's stride is filled with equal blue, green and red bytes and
            // copied in row by row, because the stride can be longer than 3 times the width.
            byte[] row = new byte[data.Stride];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    byte g = (byte)((pixels[y * w + x] - min) * scale);
                    row[3 * x] = row[3 * x + 1] = row[3 * x + 2] = g;
                }
                Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), data.Stride);
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        // one value per image chamber: the analysed Ct or quality of the probe type's dye, or the mean of the
        // inner half of each chamber in the reporter's last image
        private HeatMapData MakeHeatMap(ChipRun run, string szName, string szProbeType)
        {
            int columns, rows;
            ImageChambers(run, out columns, out rows);
            // Both arrays are [column, row]. A label stays null unless TypeValues fills it, and a
            // null label shows the formatted value.
            double[,] values = new double[columns, rows];
            string[,] labels = new string[columns, rows];
            CZenrevioAppDefinition app = GetAnalysis(run);
            if (szName == DATA_CALL || szName == DATA_CORRECTED)
            {
                // The dye's position in the analysis's dye list selects its plane, and it is -1
                // when the probe type's dye was not analysed.
                if (app == null || !TypeValues(run, app, szName, Array.IndexOf(app.m_strDyes, run.GetProbeTypeDyeName(szProbeType)), values, labels))
                {
                    return null;
                }
            }
            else if (szName == DATA_INTENSITY && app != null && run.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
            {
                // the chambers' intensities of the reporter as the immuno analysis reads them from the images
                C1D2DInt data = Result(app, "ImmunoBackground") as C1D2DInt;
                int color = Array.IndexOf(app.m_strDyes, run.GetProbeTypeDyeName(szProbeType));
                if (data == null || color < 0 || data.m_data[color] == null)
                {
                    return null;
                }
                for (int x = 0; x < columns; x++)
                {
                    for (int y = 0; y < rows; y++)
                    {
                        // Copies each chamber's value from the dye's plane, cell by cell, into the
                        // [column, row] grid.
                        values[x, y] = data.m_data[color].m_data[x, y];
                    }
                }
            }
            else if (szName == DATA_INTENSITY && app != null && run.CompositeChipRun != null)
            {
                // a merged SNP run's images are its first source run's: its chambers' intensities in the reporter's last
                // image as its analysis took them from each source run
                C2D2DBoxData ripping = Result(app, "RippingResults") as C2D2DBoxData;
                int color = Array.IndexOf(app.m_strDyes, run.GetProbeTypeDyeName(szProbeType));
                if (ripping == null || color < 0)
                {
                    return null;
                }
                for (int x = 0; x < columns; x++)
                {
                    for (int y = 0; y < rows; y++)
                    {
                        // Takes the box average of the last shot for that dye in each chamber.
                        values[x, y] = ripping.m_data[app.m_iNumShoots - 1, color].m_data[x, y].ave;
                    }
                }
            }
            else if (szName != DATA_INTENSITY && app != null)
            {
                int color = Array.IndexOf(app.m_strDyes, run.GetProbeTypeDyeName(szProbeType));
                // Any name other than Ct or Tm reads QualityScore.
                int idx = app.GetDataIndexFromName(szName == DATA_CT ? "CtValues" : szName == DATA_TM ? "TmValues" : "QualityScore");
                C1D2DDouble data = (idx < 0) ? null : app.m_dataObjectList[idx] as C1D2DDouble;
                if (data == null || color < 0)
                {
                    return null;
                }
                // The analysis's own array is used in place of the one made above. Its dimensions
                // must reach columns by rows, because the loops below index it that way.
                values = data.m_data[color].m_data;
            }
            else
            {
                BMImage image = LoadImage(run, LastReporterImage(run, szProbeType));
                GridResults chambers = GetChambers(run);
                ushort[] pixels = (image == null) ? null : image.PixelData as ushort[];
                if (pixels == null || chambers == null)
                {
                    return null;
                }
                SizeF size = ChamberSize(run);
                // The sampled box reaches a quarter of the chamber size to each side of the
                // centre, and at least 1 pixel. A chamber of 20 by 12 pixels gives rx 5 and ry 3,
                // which is a box of 11 by 7 pixels.
                int w = image.size.Width, rx = Math.Max(1, (int)(size.Width / 4)), ry = Math.Max(1, (int)(size.Height / 4));
                for (int i = 0; i < columns * rows; i++)
                {
                    Point c = chambers.ChamberCenters[i];
                    double sum = 0;
                    int n = 0;
                    // The bounds clip the box at the image edges, so chambers at the border
                    // average fewer pixels.
                    for (int y = Math.Max(0, c.Y - ry); y <= Math.Min(image.size.Height - 1, c.Y + ry); y++)
                    {
                        for (int x = Math.Max(0, c.X - rx); x <= Math.Min(w - 1, c.X + rx); x++, n++)
                        {
                            sum += pixels[y * w + x];
                        }
                    }
                    // Centre i belongs to column i % columns and row i / columns, the same order
                    // that GetChambers uses.
                    values[i % columns, i / columns] = (n > 0) ? sum / n : 0;
                }
            }

            HeatMapData map = new HeatMapData();
            map.DataType = szName;
            map.HeatMapDataItems = new List<HeatMapDataItem>();
            map.LayoutInfo = new HeatMapLayoutInfo();
            map.LayoutInfo.NumberOfColumns = columns;
            map.LayoutInfo.NumberOfRows = rows;
            // the chip's samples run along the image's rows or its columns, its assays the other way
            bool samplesInRows = run.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
            map.LayoutInfo.ColumnName = samplesInRows ? "Assays" : "Samples";
            map.LayoutInfo.RowName = samplesInRows ? "Samples" : "Assays";
            double min = double.MaxValue, max = double.MinValue;
            for (int x = 0; x < columns; x++)
            {
                // Header labels use the names along the first row or the first column. Empty names
                // are replaced by their inlet through Name.
                map.LayoutInfo.ColumnHeaderLabels.Add(samplesInRows ? Name(run, run.GetReagentName(x, 0, szProbeType), x, 0, false) : Name(run, run.GetSampleName(x, 0), x, 0, true));
            }
            for (int y = 0; y < rows; y++)
            {
                map.LayoutInfo.RowHeaderLabels.Add(samplesInRows ? Name(run, run.GetSampleName(0, y), 0, y, true) : Name(run, run.GetReagentName(0, y, szProbeType), 0, y, false));
                for (int x = 0; x < columns; x++)
                {
                    double v = values[x, y];
                    // a Ct the analysis could not give is 999 or less than 0
                    bool valid = !double.IsNaN(v) && v >= 0 && (szName != DATA_CT || v < DataAnalysisConstants.INVALID_CT_VALUE);
                    HeatMapDataItem item = new HeatMapDataItem(run.GetChamberID(x, y), v, valid);
                    // Intensity and corrected counts print as whole numbers and other data with
                    // two decimals, so 23.456 shows "23.46". An invalid value shows "-".
                    item.ValueLabel = !valid ? "-" : labels[x, y] ?? v.ToString(szName == DATA_INTENSITY || szName == DATA_CORRECTED ? "0" : "0.00");
                    item.Labels.Add("Sample: " + run.GetSampleName(x, y));
                    item.Labels.Add("Assay: " + run.GetReagentName(x, y, szProbeType));
                    map.HeatMapDataItems.Add(item);
                    if (valid)
                    {
                        // Only valid values set the range, so a Ct of 999 does not stretch the
                        // colours.
                        min = Math.Min(min, v);
                        max = Math.Max(max, v);
                    }
                }
            }
            // a little room on both sides keeps the lowest and highest value inside the colour table
            double margin = (min < max) ? (max - min) / 100 : 0.5;
            map.DataRangeMin = (min <= max) ? min - margin : 0.0;
            map.DataRangeMax = (min <= max) ? max + margin : 1.0;
            return map;
        }

        // the run type's own results by chamber: the calls (SNP, melting curve) with their symbols, or for a digital run
        // its block's hit count corrected by the framework's PoissonStatistics
        private bool TypeValues(ChipRun run, CZenrevioAppDefinition app, string szName, int color, double[,] values, string[,] labels)
        {
            bool bSNP = run.ApplicationType == VelnoRiaApplications.SNP;
            // A digital run reads HitCounts. Otherwise an SNP run reads SNPFinalCalls and any
            // other run reads FinalCalls, each with its own symbol table.
            object data = Result(app, szName == DATA_CORRECTED ? "HitCounts" : bSNP ? "SNPFinalCalls" : "FinalCalls");
            object symbols = Result(app, bSNP ? "SNPSymbolCalls" : "CallSymbols");
            // Results stored per dye give the dye's plane. A single table is used only for SNP
            // calls or corrected counts.
            C2DInt ints = (data is C1D2DInt && color >= 0) ? ((C1D2DInt)data).m_data[color] : (bSNP || szName == DATA_CORRECTED) ? data as C2DInt : null;
            C2DString texts = (symbols is C1D2DString && color >= 0) ? ((C1D2DString)symbols).m_data[color] : symbols as C2DString;
            if (ints == null || ints.m_data == null || (szName == DATA_CORRECTED && color < 0))
            {
                // Corrected counts need a dye, because their hit table is indexed by dye and block
                // below.
                return false;
            }
            ChipDefinition.ChamberInfo ci = run.chipDefinition.CamberInformation;
            // The running analysis's statistics come first. Otherwise new ones are made for one
            // block's chamber count, so 8 by 6 chambers per block gives 48.
            PoissonStatistics poisson = (m_Analysis != null && m_Analysis.m_poissonStatistics != null) ? m_Analysis.m_poissonStatistics
                : new PoissonStatistics(ci.NumOfChambersPerBlock.X * ci.NumOfChambersPerBlock.Y);
            for (int x = 0; x < values.GetLength(0); x++)
            {
                for (int y = 0; y < values.GetLength(1); y++)
                {
                    // Every chamber of a block gets that block's corrected count.
                    values[x, y] = (szName == DATA_CORRECTED) ? poisson.CalculatePoissonCorrectedCount(ints.m_data[color, run.GetBlockIndex(x, y)]) : ints.m_data[x, y];
                    // Symbols are attached only for the Call data.
                    labels[x, y] = (szName == DATA_CALL && texts != null && texts.m_data != null) ? texts.m_data[x, y] : null;
                }
            }
            return true;
        }

        private static object Result(CZenrevioAppDefinition app, string szName)
        {
            // Null when the analysis holds no result of that name.
            int idx = app.GetDataIndexFromName(szName);
            return (idx < 0) ? null : app.m_dataObjectList[idx];
        }

        // an unnamed sample or assay is called by its inlet
        private static string Name(ChipRun run, string szName, int x, int y, bool bSample)
        {
            int sample, reagent;
            // A name that is not empty, or a chamber that the run cannot map to an inlet, is
            // returned as given.
            if (!string.IsNullOrEmpty(szName) || !run.ChamberImageIndexToInletIndex(x, y, null, out sample, out reagent))
            {
                return szName;
            }
            // Inlet 7 becomes "S07" as a sample and "A07" as an assay.
            return (bSample ? "S" : "A") + (bSample ? sample : reagent).ToString("00");
        }

        private List<string> ChamberToolTip(ChipRun run, string szKey)
        {
            int columns, rows;
            ImageChambers(run, out columns, out rows);
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    // Searches the grid row by row for the chamber ID, and an unknown ID gives
                    // null. Column and row are shown counted from 1.
                    if (run.GetChamberID(x, y) == szKey)
                    {
                        List<string> tips = new List<string>();
                        tips.Add(szKey + " (column " + (x + 1) + ", row " + (y + 1) + ")");
                        tips.Add("Sample: " + run.GetSampleName(x, y));
                        foreach (ProbeType probe in run.probeTypeArray)
                        {
                            tips.Add("Assay " + probe.Name + ": " + run.GetReagentName(x, y, probe.Name));
                        }
                        return tips;
                    }
                }
            }
            return null;
        }

        private static List<KeyData> InletChamberKeys(ChipRun run, string szInlet)
        {
            List<KeyData> keys = new List<KeyData>();
            int inlet;
            // The first letter picks the inlet kind and the rest is the inlet number, so "S12" is
            // sample inlet 12. Any letter other than 'S' is matched as an assay. A key that is too
            // short or has no number gives an empty list.
            if (szInlet.Length < 2 || !int.TryParse(szInlet.Substring(1), out inlet))
            {
                return keys;
            }
            int columns, rows;
            ImageChambers(run, out columns, out rows);
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    int s, r;
                    if (run.ChamberImageIndexToInletIndex(x, y, null, out s, out r) && (szInlet[0] == 'S' ? s : r) == inlet)
                    {
                        keys.Add(new KeyData(run.GetChamberID(x, y)));
                    }
                }
            }
            return keys;
        }

        // the chip's sample inlets from the container's first inlet on, the assay inlets in the rows below them
        private static ChipUIRenderingDefinition MakeChipLayout(ChipRun run)
        {
            ChipUIRenderingDefinition layout = new ChipUIRenderingDefinition();
            ChipDefinition def = run.chipDefinition;
            layout.Name = def.Type;
            layout.format = def.sampleContainer.ContainerFormat;
            // SBS96 has 12 columns, SBS1536 has 48, and any other format is given 24.
            int plateColumns = (layout.format == eContainerFormat.SBS96) ? 12 : (layout.format == eContainerFormat.SBS1536 ? 48 : 24);
            def.sampleContainer.ParseFirstInletLocationData();
            // Rows are letters counted from A, so a first inlet in row "C" gives row 2. Columns
            // count from 1, and anything below 1 becomes 1.
            int row = Math.Max(0, def.sampleContainer.FirstLocationRowIndex().ToUpper()[0] - 'A');
            int column = Math.Max(1, def.sampleContainer.FirstLocationColumnIndex());
            row = AddInlets(layout, ChipUIRenderingDefinitionWell.WellType.Sample, def.sampleContainer.iNumberOfWells, row, column, plateColumns);
            // Assays start one row below the row after the last sample row, which leaves one empty
            // row between the two groups.
            AddInlets(layout, ChipUIRenderingDefinitionWell.WellType.Reagent, def.reagentContainer.iNumberOfWells, row + 1, column, plateColumns);
            return layout;
        }

        // lays count inlets row by row from (row, column); gives the row after the last one
        private static int AddInlets(ChipUIRenderingDefinition layout, ChipUIRenderingDefinitionWell.WellType type, int count, int row, int column, int plateColumns)
        {
            // Inlets fill from the first column to the plate's right edge and then wrap to the
            // next row, starting again at the same first column.
            int perRow = plateColumns - column + 1;
            for (int i = 0; i < count; i++)
            {
                ChipUIRenderingDefinitionWell well = new ChipUIRenderingDefinitionWell();
                well.type = type;
                well.index = i + 1;
                well.sbsRowIndex = ((char)('A' + row + i / perRow)).ToString();
                well.sbsColIndex = column + i % perRow;
                well.sbsLabel = well.sbsRowIndex + well.sbsColIndex;
                layout.Wells.Add(well);
            }
            // The number of rows used is rounded up. On a 24-column plate starting at column 5
            // there are 20 inlets per row, so 20 inlets take one row and 21 take two.
            return row + (count + perRow - 1) / perRow;
        }

        private BannerData MakeBanner(ChipRun run)
        {
            BannerData banner = new BannerData();
            AddBannerItem(banner, "Barcode", run.Barcode);
            AddBannerItem(banner, "Chip", run.chipDefinition == null ? string.Empty : run.chipDefinition.Type);
            AddBannerItem(banner, "Application", ChipRun.GetApplicationTypeName(run.ApplicationType));
            // A null list of probe names gives an empty value.
            AddBannerItem(banner, "Probes", string.Join(", ", run.GetProbeTypeNames() ?? new string[0]));
            AddBannerItem(banner, "Images", run.iNumOfImageData.ToString());
            AddBannerItem(banner, "Analysed", GetAnalysis(run) != null ? "Yes" : "No");
            return banner;
        }

        private static void AddBannerItem(BannerData banner, string szLabel, string szValue)
        {
            BannerItem item = new BannerItem();
            item.Label = szLabel;
            item.Value = szValue;
            item.InsertSeperator = true;
            banner.AddItem(item);
        }
    }
}
