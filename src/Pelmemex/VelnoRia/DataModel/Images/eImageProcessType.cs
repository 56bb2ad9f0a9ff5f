/*
 * Three serializable image formats: 16-bit or 8-bit grayscale TIFF, and 16-bit grayscale J2K.
 */
namespace Pelmemex.VelnoRia.DataModel.Images
{
    using System;

    [Serializable]
    public enum eImageProcessType
    {
        Tiff16BitGrayscale,
        Tiff8BitGrayscale,
        J2K16BitGrayscale
    }
}
