/*
 * Adds pixel storage, stage position, image kind and file handling to ImageInfo.
 * PerformGainBiasCorrection rewrites 16-bit pixels tile by tile, using each amplifier's gain and
 * offset. Save and SaveAs choose a format from the file extension, pin the pixel array and pass it
 * to a native FreeImage wrapper, throwing IOException when that call reports failure. Load and
 * LoadFromFile choose the format from the extension in the same way.
 */
using System;
using System.Drawing.Imaging;
using System.IO;

using System.Diagnostics.CodeAnalysis;

using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.DataModel.Images
{
    [Serializable]
    public partial class ImageBase : ImageInfo, IDisposable
    {
        /// <summary>
        /// A three-axis coordinate carried with the image. It is a value type, so Position returns
        /// a copy, and changing a field of that copy does not change the stored position.
        /// </summary>
        [Serializable]
		[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification="DataContract")]
		public struct _Position
        {
            public double X;
            public double Y;
            public double Z;

			public _Position(double dX, double dY, double dZ)
			{
				X = dX;
				Y = dY;
				Z = dZ;
			}
        }

        [Serializable]
        public enum eImageType
        {
            BlackLevel,
            DarkNoise,
            Ambient,
            Data,
            Focus,
            Exposure
        }

        /// <summary>
        /// Declared as object so it can hold a UInt16[] for 16-bit images or an SByte[] for 8-bit
        /// ones. SaveAs and PerformGainBiasCorrection check for or cast to the array type they
        /// expect.
        /// </summary>
        protected object m_PixelData;    // Short int in 16-bit grayscale
        protected string m_FileName = "";

        private _Position m_Position;

        private bool m_bIsGainBiasCorrected;
        
        private eImageType m_ImageType;


        public string FileName
        {
            set { m_FileName = value; }
            get { return m_FileName; }
        }

        public object PixelData
        {
            set { m_PixelData = value; }
            get { return m_PixelData; }
        }

        public _Position Position
        {
            set { m_Position = value; }
            get { return m_Position; }
        }

        public eImageType ImageType
        {
            set { m_ImageType = value; }
            get { return m_ImageType; }
        }

        /// <summary>
        /// Splits the image into a NumberOfXAmplifier by NumberOfYAmplifier grid of equal tiles,
        /// where j picks the column band and k the row band. Each tile is corrected with the
        /// amplifier entry whose indices match (j,k), or with gain 1 and offset 0 if no entry
        /// matches. The method needs both counts non-zero, at least X times Y entries in
        /// AmplifierParamsArray, and PixelData holding a ushort array. For 8-bit images it returns
        /// false without touching any pixel.
        /// </summary>
        protected bool PerformGainBiasCorrection()
        {
            //check if the image is 8-bit
            if (m_BitsPerColorPlane == 8)
            {   // no correction is done to an image with 8-bit per pixel.
                return false;
            }
    
            // This is integer division. With a width of 1001 and two X amplifiers, each band is
            // 500 columns wide, so the last column lies outside every tile and keeps its value.
            int size_of_each_dim_x = m_size.Width/m_NumberOfXAmplifier;
            int size_of_each_dim_y = m_size.Height/m_NumberOfYAmplifier;

            for (int j = 0; j < m_NumberOfXAmplifier; j++)
            {
                for (int k = 0; k < m_NumberOfYAmplifier; k++)
                {
                    double dGain = 1;
                    double dOffset = 0;
                    int m = 0;
                    for (m = 0; m < m_NumberOfXAmplifier * m_NumberOfYAmplifier; m++)
                    {
                        if (m_AmplifierParamsArray[m].iAmplifierXIndex == j && m_AmplifierParamsArray[m].iAmplifierYIndex == k)
                        {
                            dGain = m_AmplifierParamsArray[m].dGain;
                            dOffset = m_AmplifierParamsArray[m].dOffset;
                            break;
                        }
                    }

                    // start_x is the first row and start_y the first column of the tile, which is
                    // how g and h index the row-major buffer.
                    int start_x = k*size_of_each_dim_y;
                    int start_y = j*size_of_each_dim_x;
                    ushort[] pDst = (ushort[])m_PixelData;
                    for (int g = start_x; g < start_x + size_of_each_dim_y; g++)
                    {
                        for (int h = start_y; h < start_y + size_of_each_dim_x; h++)
                        {
                            // Adding 0.5 before the ushort cast rounds to the nearest value, after
                            // clamping to 0 through 65535. With offset 101 and gain 2, raw 1001
                            // gives 450 + 0.5 and is stored as 450, while raw 1002 gives 450.5 +
                            // 0.5 and is stored as 451.
                            pDst[g * m_size.Width + h] = (ushort)Math.Max(0.0, Math.Min(65535.0, (pDst[g * m_size.Width + h]-dOffset) / dGain+0.5));
                        }
                    }
                }
            }
            return true;
        }

        public bool Save()
        {
            // The format comes from the extension of the current FileName, so FileName must be set
            // before saving.
            eImageProcessType ImageSaveType = GetImageType(m_FileName);
            return SaveAs(m_FileName, ImageSaveType);
        }
        public bool SaveAs(string strFileName)
        {
            eImageProcessType ImageSaveType = GetImageType(strFileName);
            return SaveAs(strFileName, ImageSaveType);
        }

        /// <summary>
        /// Throws InvalidOperationException for an empty name or missing pixels, and a null name
        /// fails at the Length check. For the 16-bit formats the pixel array must be UInt16[],
        /// otherwise the method returns false without writing. The fixed statement pins the array
        /// so the garbage collector cannot move it during the native call. That call receives a
        /// byte pointer plus width, height and BitsPerColorPlane.
        /// </summary>
        unsafe private bool SaveAs(string strFileName, eImageProcessType ImageSaveType)
        {
            if (strFileName.Length == 0)
            {
                throw new InvalidOperationException("FileName is empty.");
            }

            if (this.PixelData == null)
            {
                throw new InvalidOperationException("PixelData is empty.");
            }

            switch (ImageSaveType)
            {              
                case eImageProcessType.Tiff16BitGrayscale:
                case eImageProcessType.J2K16BitGrayscale:
                    {
                        if (PixelData is UInt16[])
                        {
                            fixed(UInt16* d = (UInt16[])PixelData)
                            {
                                if (!Pelmemex.VelnoRia.Wrappers.FreeImageAPIs.SaveToImageFile((SByte*)d, size.Width, size.Height, BitsPerColorPlane, strFileName))
                                {
                                    string strErr = "Failed to save " + strFileName + " as format->" + ImageSaveType.ToString();
                                    throw new IOException(strErr);
                                }
                            }                           
                        }
                        else
                        {
                            return false;
                        }
                    }
                    break;
                case eImageProcessType.Tiff8BitGrayscale:
                    {
                        if (PixelData is SByte[])
                        {
                            fixed(SByte* d = (SByte[])PixelData)
                            {
                                if (!Pelmemex.VelnoRia.Wrappers.FreeImageAPIs.SaveToImageFile(d, size.Width, size.Height, BitsPerColorPlane, strFileName))
                                {
                                    string strErr = "Failed to save " + strFileName + " as format->" + ImageSaveType.ToString();
                                    throw new IOException(strErr);
                                }
                            }
                        }
                    }
                    break;
            }
            return true;
        }

        [NonSerialized]
        static private string szLoadFileError = "";
        public bool Load()
        {
            return LoadFromFile(m_FileName);
        }

        public bool LoadFromFile(string strFileName)
        {
            eImageProcessType ImageSaveType = GetImageType(strFileName);
            return LoadFromFile(strFileName, ImageSaveType);
        }

        public static string GetLastLoadFileError()
        {
            return szLoadFileError;
        }

        /// <summary>
        /// Only the exact lower-case extension ".j2k" selects JPEG 2000. ".J2K", ".tif", any other
        /// extension or no extension falls back to 16-bit TIFF.
        /// </summary>
        private eImageProcessType GetImageType(string filename)
        {
            eImageProcessType	ImageSaveType = eImageProcessType.Tiff16BitGrayscale;
            string strExt = System.IO.Path.GetExtension(filename);

            if (strExt == ".j2k")
            {
                ImageSaveType = eImageProcessType.J2K16BitGrayscale;
            }
            return ImageSaveType;
        }

        public virtual void Dispose()
        {
        }
    }
}
