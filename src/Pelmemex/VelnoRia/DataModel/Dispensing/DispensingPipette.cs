/*
 * Serializable tip counts valued from -1 for Tips16 up to 5 for Tips1, so values fall as tip
 * counts rise.
 */
namespace Pelmemex.VelnoRia.DataModel.Dispensing
{
    using System;

    [Serializable]
    public enum DispensingPipette
    {
        Tips16 = -1,
        Tips8 = 0,
        Tips6 = 1,
        Tips4 = 2,
        Tips3 = 3,
        Tips2 = 4,
        Tips1 = 5
    }
}
