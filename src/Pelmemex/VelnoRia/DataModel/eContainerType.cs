/*
 * Serializable container kinds: SBS plate, FICC or ET_STRIPTUBE.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public enum eContainerType
    {
        SBSPlate,
        FICC,
        ET_STRIPTUBE
    }
}
