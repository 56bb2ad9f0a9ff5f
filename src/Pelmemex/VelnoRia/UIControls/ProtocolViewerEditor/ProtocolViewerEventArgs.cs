using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    public partial class ProtocolViewer
    {
        /// <summary>
        /// The viewer's click arguments carry the model objects; ProtocolControl's carry its views.
        /// </summary>
        public class SliceClickedEventArgs : EventArgs
        {
            public ProtocolSliceTemplate slice;
            public MouseEventArgs mouseEvents;
        }

        public class SegmentClickedEventArgs : EventArgs
        {
            public ProtocolSegmentTemplate segment;
            public MouseEventArgs mouseEvents;
        }
    }
}
