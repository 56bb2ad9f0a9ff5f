/*
 * Serializable base class whose CopyDeep returns a MemberwiseClone unless a subclass overrides it.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class PelmemexAppData
    {
        public PelmemexAppData()
            : base()
        {
        }

        public virtual object CopyDeep() { return MemberwiseClone(); }
    }
}
