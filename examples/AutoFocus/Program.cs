// Example: auto-focus and auto-exposure on a synthetic image stack. Seven images of a chip (8 x 8 chambers) are blurred
// less and less towards the middle one; the auto-focuser must find that one (index 3), and the auto-exposure layer
// recommends the exposure time that brings the chambers to the target intensity.
// Usage: mono Pelmemex.VelnoRia.AutoFocusExample.exe
using System;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.DataModel.Images;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;

namespace Pelmemex.VelnoRia.Examples
{
    public static class Program
    {
        private const int Size = 160;

        // A chip image: 8 x 8 chambers of 8 pixels at a 16-pixel pitch, chamber level 2000 on 200, blurred by
        // 'blur' passes of a 3 x 3 mean.
        private static BMImage ChipImage(int blur)
        {
            double[] img = new double[Size * Size];
            for (int y = 0; y < Size; y++)
                for (int x = 0; x < Size; x++)
                    img[y * Size + x] = x >= 20 && y >= 20 && x < 148 && y < 148 && (x - 20) % 16 < 8 && (y - 20) % 16 < 8 ? 2000 : 200;
            for (int p = 0; p < blur; p++)
            {
                double[] next = (double[])img.Clone();
                for (int y = 1; y < Size - 1; y++)
                    for (int x = 1; x < Size - 1; x++)
                    {
                        double sum = 0;
                        for (int dy = -1; dy <= 1; dy++)
                            for (int dx = -1; dx <= 1; dx++)
                                sum += img[(y + dy) * Size + x + dx];
                        next[y * Size + x] = sum / 9;
                    }
                img = next;
            }
            BMImage image = new BMImage();
            image.size = new System.Drawing.Size(Size, Size);
            image.BitsPerColorPlane = 16;
            image.PixelData = Array.ConvertAll(img, v => (ushort)v);
            return image;
        }

        public static int Main(string[] args)
        {
            ChamberInfo chip = new ChamberInfo();
            chip.NumOfBlocks.X = chip.NumOfBlocks.Y = 1;
            chip.NumOfChambersPerBlock.X = chip.NumOfChambersPerBlock.Y = 8;
            chip.Intra_Block_ChamberSpacing.dX = chip.Intra_Block_ChamberSpacing.dY = 16;

            AutoExposureManagedLayer layer = new AutoExposureManagedLayer(Size, Size, 16, 7);
            layer.SetChamberInfo(chip);
            layer.CollectDiagnostics();
            for (int i = 0; i < 7; i++)
                layer.InsertBMImageData(ChipImage(2 * Math.Abs(i - 3)));

            Console.WriteLine("Auto-focus: {0}", layer.RunWithImageStack());
            double[] first = layer.GetFirstPassResults(), second = layer.GetSecondPassResults();
            for (int i = 0; i < 7; i++)
                Console.WriteLine("  image {0}: score {1:F0} (whole image), {2:F0} (chamber area)", i, first[i], second[i]);
            Console.WriteLine("Best focus index: {0}, Sobel score {1:F0}", layer.GetBestFocusIndex(), layer.GetSobelScore());

            // The stack was taken at 0.1 s; the chambers should reach 20000 (accepted: 15000 to 25000).
            double recommended = 0;
            layer.BeginAutoExposureTesting();
            AutoExposureManagedLayer.EAutoExposureStatusResults status =
                layer.GetRecommendedExposureTimeOnFocusedImage(0.1, 15000, 20000, 25000, true, ref recommended);
            Console.WriteLine("Auto-exposure: {0}, recommended exposure {1:F3} s", status, recommended);
            layer.Dispose();
            return layer.GetBestFocusIndex() == 3 ? 0 : 1;
        }
    }
}
