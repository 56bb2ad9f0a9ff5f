/*
 * Names the two allele axes, X and Y, as a serializable enumeration.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public enum AlleleAxis
    {
        X,
        Y
    }
}
