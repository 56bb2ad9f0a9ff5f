/*
 * Serializable pixel size along X and Y, with its unit given by the nested eResolutionUnit, which
 * includes Unknown.
 */
namespace Pelmemex.VelnoRia.DataModel.Images
{
    using System;

    [Serializable]
    public struct _PixelResolution
    {
        public double X;
        public double Y;
        public eResolutionUnit Unit;

        public enum eResolutionUnit
        {
            um,
            mm,
            cm,
            Unknown
        }
    }
}
