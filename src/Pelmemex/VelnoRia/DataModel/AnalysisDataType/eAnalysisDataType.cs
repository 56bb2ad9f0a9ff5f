/*
 * Holds a single serializable analysis data type, BOOL2D, and no other members.
 */
namespace Pelmemex.VelnoRia.DataModel.AnalysisDataType
{
    using System;

    [Serializable]
    public enum eAnalysisDataType
    {
        BOOL2D
    }
}
