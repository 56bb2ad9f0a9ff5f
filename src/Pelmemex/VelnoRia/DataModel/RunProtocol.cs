using System;
using Pelmemex.VelnoRia.DataModel.Protocol;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// RunProtocols contain all information to set up application run.
    /// </summary>
    [Serializable]
    public class RunProtocol : Element
    {
        public string ApplicationType;
        /// <summary>
        /// Null until assigned; there is no default array.
        /// </summary>
        public Segment[] SegmentArray;
    }
}
