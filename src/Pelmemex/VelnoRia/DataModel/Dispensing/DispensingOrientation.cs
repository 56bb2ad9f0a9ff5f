/*
 * Serializable choice between two dispensing orientations: rows or columns.
 */
namespace Pelmemex.VelnoRia.DataModel.Dispensing
{
    using System;

    [Serializable]
    public enum DispensingOrientation
    {
        Rows,
        Columns
    }
}
