/*
 * Carries the geometry and pixel-format description that image and camera types share. This covers
 * size, active area, resolution, rotation relative to the chip, bit depth, and the amplifier grid
 * with its per-amplifier gain and offset. The defaults describe 16-bit grayscale with two bytes
 * per element. Two helpers turn stored text back into a resolution unit or a pixel format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Pelmemex.VelnoRia.DataModel.Images
{
    [Serializable]
    public class ImageInfo
    {
        protected _PixelResolution m_PixelResolution;
        protected Rectangle m_ActiveArea;
        protected Size m_size;
        protected double m_ImageRotationRelatedToChipDefinition;

        public _PixelResolution PixelResolution
        {
            get { return m_PixelResolution; }
            set { m_PixelResolution = value; }
        }
        public Rectangle ActiveArea
        {
            get { return m_ActiveArea; }
            set { m_ActiveArea = value; }
        }
        public Size size
        {
            set { m_size = value; }
            get { return m_size; }
        }

        public PixelFormat ColorFormat
        {
            get { return m_ColorFormat; }
            set { m_ColorFormat = value; }
        }

        public int BitsPerColorPlane
        {
            get { return m_BitsPerColorPlane; }
            set { m_BitsPerColorPlane = value; }
        }

        public int ElementSizeInbytes
        {
            get { return m_ElementSizeInbytes; }
            set { m_ElementSizeInbytes = value; }
        }

        public double ImageRotationRelatedToChipDefinition
        {
            get { return m_ImageRotationRelatedToChipDefinition; }
            set { m_ImageRotationRelatedToChipDefinition = value; }
        }

        /// <summary>
        /// Rounds the rotation by adding 0.5 and truncating, so 89.6 becomes 90 and counts while
        /// 89.4 becomes 89 and does not. Only 90 and 270 match, so -90 or 450 return false.
        /// </summary>
        public bool IsDirectionRotatedBy90Degrees
        {
            get
            {
                bool ys = false;
                int degree = (int)(m_ImageRotationRelatedToChipDefinition + 0.5);
                if (degree == 90 || degree == 270)
                {
                    ys = true;
                }
                return ys;
            }
        }

        /// <summary>
        /// Public fields that also back the NumberOfXAmplifier and NumberOfYAmplifier properties.
        /// PerformGainBiasCorrection divides the image size by them, so they must be non-zero
        /// before it runs.
        /// </summary>
        public int m_NumberOfXAmplifier;
        public int m_NumberOfYAmplifier;

        protected _AmplifierParams[] m_AmplifierParamsArray = null;

        protected PixelFormat m_ColorFormat = PixelFormat.Format16bppGrayScale;

        protected int m_BitsPerColorPlane = 16;

        protected int m_ElementSizeInbytes = 2;

        public int NumberOfXAmplifier
        {
            get { return m_NumberOfXAmplifier; }
            set { m_NumberOfXAmplifier = value; }
        }
        public int NumberOfYAmplifier
        {
            get { return m_NumberOfYAmplifier; }
            set { m_NumberOfYAmplifier = value; }
        }
        public _AmplifierParams[] AmplifierParamsArray
        {
            get { return m_AmplifierParamsArray; }
            set { m_AmplifierParamsArray = value; }
        }

        /// <summary>
        /// String.Compare is case-sensitive here, so only the exact names um, mm and cm match.
        /// "MM", null or any other text returns Unknown.
        /// </summary>
        public _PixelResolution.eResolutionUnit ConvertTOPixelResolutionUnit(string strVal)
        {
            if (String.Compare(strVal, _PixelResolution.eResolutionUnit.um.ToString()) == 0)
            {
                return _PixelResolution.eResolutionUnit.um;
            }
            else if (String.Compare(strVal, _PixelResolution.eResolutionUnit.mm.ToString()) == 0)
            {
                return _PixelResolution.eResolutionUnit.mm;
            }
            else if (String.Compare(strVal, _PixelResolution.eResolutionUnit.cm.ToString()) == 0)
            {
                return _PixelResolution.eResolutionUnit.cm;
            }
            return _PixelResolution.eResolutionUnit.Unknown;
        }

        /// <summary>
        /// Recognises only the exact text of Format16bppGrayScale, and every other string gives
        /// Undefined.
        /// </summary>
        public PixelFormat ConvertToColorFormat(string StrVal)
        {
            if (String.Compare(StrVal, PixelFormat.Format16bppGrayScale.ToString()) == 0)
            {
                return PixelFormat.Format16bppGrayScale;
            }
            return PixelFormat.Undefined;
        }

    }
}
