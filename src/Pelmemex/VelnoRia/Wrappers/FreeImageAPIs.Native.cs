/*
 * Binds a set of FreeImage functions through P/Invoke and uses them to write grey-scale pixel
 * buffers to image files, read them back, and read one metadata tag. Every public method holds
 * syncObject for its whole body, so only one thread at a time reaches the native library through
 * these methods. Each call loads or allocates its own FreeImage bitmap and unloads it before
 * returning, so no native handle outlives a call. Pixels are copied one row at a time with the row
 * order reversed, because FreeImage stores rows bottom-up while callers' buffers are top-down.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelmemex.VelnoRia.Wrappers
{
  // The FreeImage library (Debian libfreeimage3) behind FreeImageAPIs: grey-scale images saved
  // and loaded as TIFF (or JPEG 2000 for ".j2k"), and the image description tag read back.
  public partial class FreeImageAPIs
  {
    /// <summary>
    /// DllImport resolves this shared-object name through the platform loader on the first call to
    /// any import below.
    /// </summary>
    private const string FreeImageLibrary = "libfreeimage.so.3";
    /// <summary>
    /// Returned by the format lookups when a file cannot be identified.
    /// </summary>
    private const int FIF_UNKNOWN = -1;
    private const int FIT_BITMAP = 1;
    private const int FIT_UINT16 = 2;
    private const int FIMD_EXIF_MAIN = 1;
    /// <summary>
    /// Load flag that reads the header and metadata without decoding the pixels.
    /// </summary>
    private const int FIF_LOAD_NOPIXELS = 0x8000;

    [DllImport(FreeImageLibrary)]
    private static extern IntPtr FreeImage_AllocateT(int type, int width, int height, int bpp, uint redMask, uint greenMask, uint blueMask);
    [DllImport(FreeImageLibrary)]
    private static extern void FreeImage_Unload(IntPtr dib);
    [DllImport(FreeImageLibrary)]
    private static extern IntPtr FreeImage_GetScanLine(IntPtr dib, int scanline);
    [DllImport(FreeImageLibrary)]
    private static extern int FreeImage_GetFIFFromFilename([MarshalAs(UnmanagedType.LPStr)] string fileName);
    [DllImport(FreeImageLibrary)]
    private static extern int FreeImage_GetFileType([MarshalAs(UnmanagedType.LPStr)] string fileName, int size);
    [DllImport(FreeImageLibrary)]
    private static extern int FreeImage_Save(int fif, IntPtr dib, [MarshalAs(UnmanagedType.LPStr)] string fileName, int flags);
    [DllImport(FreeImageLibrary)]
    private static extern IntPtr FreeImage_Load(int fif, [MarshalAs(UnmanagedType.LPStr)] string fileName, int flags);
    [DllImport(FreeImageLibrary)]
    private static extern int FreeImage_GetImageType(IntPtr dib);
    [DllImport(FreeImageLibrary)]
    private static extern uint FreeImage_GetWidth(IntPtr dib);
    [DllImport(FreeImageLibrary)]
    private static extern uint FreeImage_GetHeight(IntPtr dib);
    [DllImport(FreeImageLibrary)]
    private static extern uint FreeImage_GetBPP(IntPtr dib);
    [DllImport(FreeImageLibrary)]
    private static extern int FreeImage_GetMetadata(int model, IntPtr dib, [MarshalAs(UnmanagedType.LPStr)] string key, out IntPtr tag);
    [DllImport(FreeImageLibrary)]
    private static extern IntPtr FreeImage_GetTagValue(IntPtr tag);

    /// <summary>
    /// TagDelimiter points to a NUL-terminated ANSI ";" in unmanaged memory, so native-side code
    /// can use it as a C string.
    /// </summary>
    unsafe static FreeImageAPIs()
    {
      TagEP1 = "EP1";
      TagMedianFilter = "MedianFilter";
      TagDelimiter = (sbyte*)Marshal.StringToHGlobalAnsi(";");
    }

    private static int GetFormat(string fileName)
    {
      // The file's content is checked first, and its extension only when the content is not
      // recognised. For example, a JPEG 2000 file named ".tif" is still loaded as JPEG 2000, while
      // a missing file falls back to its extension.
      int fif = FreeImage_GetFileType(fileName, 0);
      return fif == FIF_UNKNOWN ? FreeImage_GetFIFFromFilename(fileName) : fif;
    }

    /// <summary>
    /// Reads the image description tag of an image file; false when the file cannot be read.
    /// </summary>
    public static bool GetImageFileTag(string pFileName, ref string Tag)
    {
      lock (syncObject)
      {
        // If neither the content nor the extension identifies the format, the format is
        // FIF_UNKNOWN, the load fails and the method returns false.
        IntPtr dib = FreeImage_Load(GetFormat(pFileName), pFileName, FIF_LOAD_NOPIXELS);
        if (dib == IntPtr.Zero)
          return false;
        IntPtr tag;
        // Tag is cleared only after a successful load. A readable file without an ImageDescription
        // tag therefore returns true with a null Tag, while a failed load leaves the caller's
        // value untouched.
        Tag = null;
        if (FreeImage_GetMetadata(FIMD_EXIF_MAIN, dib, "ImageDescription", out tag) != 0)
          Tag = Marshal.PtrToStringAnsi(FreeImage_GetTagValue(tag));
        FreeImage_Unload(dib);
        return true;
      }
    }

    /// <summary>
    /// Saves top-down grey-scale pixels (8 or 16 bits) in the format of the file's extension.
    /// </summary>
    unsafe public static bool SaveToImageFile(sbyte* pixels, int width, int height, int bitsPerPixel, string fileName)
    {
      // Any depth above 8 bits is stored as two bytes per pixel. For example, 12-bit data becomes
      // a 16-bit FIT_UINT16 bitmap.
      int bytesPerPixel = bitsPerPixel > 8 ? 2 : 1;
      lock (syncObject)
      {
        // The format comes from the extension alone, because the target file may not exist yet. An
        // unrecognised extension returns false before anything is allocated.
        int fif = FreeImage_GetFIFFromFilename(fileName);
        if (fif == FIF_UNKNOWN)
          return false;
        // The colour masks are all zero because the bitmap holds single-channel grey values.
        IntPtr dib = FreeImage_AllocateT(bytesPerPixel == 2 ? FIT_UINT16 : FIT_BITMAP, width, height, bytesPerPixel * 8, 0, 0, 0);
        if (dib == IntPtr.Zero)
          return false;
        for (int row = 0; row < height; row++)
        {
          // FreeImage keeps its rows bottom-up.
          byte* dst = (byte*)FreeImage_GetScanLine(dib, height - 1 - row);
          // The long cast keeps the byte offset from overflowing int on large images. For example,
          // row 3 of a 100-pixel-wide 16-bit image starts at byte 3 * 100 * 2 = 600.
          byte* src = (byte*)pixels + (long)row * width * bytesPerPixel;
          for (int i = 0; i < width * bytesPerPixel; i++)
            dst[i] = src[i];
        }
        // The bitmap is unloaded whether or not the save succeeded, and the save result alone
        // decides the return value.
        bool saved = FreeImage_Save(fif, dib, fileName, 0) != 0;
        FreeImage_Unload(dib);
        return saved;
      }
    }

    /// <summary>
    /// Loads a grey-scale image file: ushort[] pixels for 16 bits, sbyte[] for 8 bits, top-down.
    /// </summary>
    unsafe public static bool LoadFromImageFile(string fileName, out object pixels, out int width, out int height, out int bitsPerPixel)
    {
      pixels = null;
      // Every out value is set before the lock, so each return path leaves them defined.
      width = height = bitsPerPixel = 0;
      lock (syncObject)
      {
        IntPtr dib = FreeImage_Load(GetFormat(fileName), fileName, 0);
        if (dib == IntPtr.Zero)
          return false;
        int type = FreeImage_GetImageType(dib);
        bitsPerPixel = (int)FreeImage_GetBPP(dib);
        width = (int)FreeImage_GetWidth(dib);
        height = (int)FreeImage_GetHeight(dib);
        // Only 16-bit FIT_UINT16 and 8-bit FIT_BITMAP images are accepted. For a 24-bit colour
        // file, ok is false and pixels stay null, but width, height and bitsPerPixel still report
        // what was read.
        bool ok = (type == FIT_UINT16 && bitsPerPixel == 16) || (type == FIT_BITMAP && bitsPerPixel == 8);
        if (ok)
        {
          // This is the number of payload bytes per row; for example, 100 pixels at 16 bits give
          // 200 bytes.
          int rowBytes = width * (bitsPerPixel / 8);
          Array data = bitsPerPixel == 16 ? (Array)new ushort[width * height] : new sbyte[width * height];
          // The array is pinned so the garbage collector cannot move it while raw pointer writes
          // are going on. The handle is freed once the copy ends.
          GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
          byte* dst = (byte*)handle.AddrOfPinnedObject();
          for (int row = 0; row < height; row++)
          {
            // The row index is reversed exactly as in SaveToImageFile, so a save followed by a
            // load returns the same top-down order.
            byte* src = (byte*)FreeImage_GetScanLine(dib, height - 1 - row);
            for (int i = 0; i < rowBytes; i++)
              dst[(long)row * rowBytes + i] = src[i];
          }
          handle.Free();
          pixels = data;
        }
        FreeImage_Unload(dib);
        return ok;
      }
    }
  }
}
