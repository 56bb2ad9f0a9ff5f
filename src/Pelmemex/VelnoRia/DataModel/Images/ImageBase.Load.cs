using System;
using System.Drawing;
using System.IO;

namespace Pelmemex.VelnoRia.DataModel.Images
{
    public partial class ImageBase
    {
        /// <summary>
        /// Reads the pixels, size and depth of an image file saved by SaveAs. With amplifier
        /// parameters set, the pixels are gain/bias corrected. On failure GetLastLoadFileError tells why.
        /// </summary>
        private bool LoadFromFile(string strFileName, eImageProcessType ImageLoadType)
        {
            szLoadFileError = "";
            if (string.IsNullOrEmpty(strFileName) || !File.Exists(strFileName))
            {
                szLoadFileError = "Image file " + strFileName + " does not exist.";
                return false;
            }
            object pixels;
            int width, height, bitsPerPixel;
            if (!Pelmemex.VelnoRia.Wrappers.FreeImageAPIs.LoadFromImageFile(strFileName, out pixels, out width, out height, out bitsPerPixel))
            {
                szLoadFileError = "Failed to load " + strFileName + " as format->" + ImageLoadType.ToString();
                return false;
            }
            m_PixelData = pixels;
            m_size = new Size(width, height);
            m_BitsPerColorPlane = bitsPerPixel;
            m_ElementSizeInbytes = bitsPerPixel / 8;
            // a run's image keeps the name the run finds it by
            if (string.IsNullOrEmpty(m_FileName))
                m_FileName = strFileName;
            m_bIsGainBiasCorrected = m_AmplifierParamsArray != null && m_NumberOfXAmplifier > 0 && m_NumberOfYAmplifier > 0
                && PerformGainBiasCorrection();
            return true;
        }
    }
}
