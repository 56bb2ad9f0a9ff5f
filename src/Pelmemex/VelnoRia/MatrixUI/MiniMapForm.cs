/*
 * Hosts one minimap control in a tool window that sizes itself to fit the control and reports its
 * closing and closed events to registered listeners. Listeners are kept in an untyped list, each
 * added once by reference, and every non-null one gets PostMessage with the message and this form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.MatrixUI
{
    public partial class MiniMapForm : Form
    {
        // an owned minimap form does not have icons and buttons in the title bar, so owshership not required

        public MiniMapForm()
        {
            InitializeComponent();
        }

        public MatrixGridMiniMap MiniMapCtrl
        {
            get { return matrixGridMiniMap1; }
        }

        #region Events from minimap form
        public enum MiniMapFormMessage
        {
            Closing,
            Closed
        }
        private ArrayList listeners = new ArrayList();

        public void AdjustSize()
        {
            // Outer size minus client size is the frame thickness; for example, 658x469 outer with
            // 642x430 client gives a 16x39 border to add back.
            Size size = Size - this.ClientRectangle.Size;       // border of form
            Size sizePreferred = matrixGridMiniMap1.GetPreferredSize(matrixGridMiniMap1.MiniMapSize);
            Size = new Size(sizePreferred.Width + size.Width, sizePreferred.Height + size.Height);
        }

        public void AddListener(IMiniMapFormListener listener)
        {
            for (int ix = 0; ix < listeners.Count; ix++)
            {
                IMiniMapFormListener l = (IMiniMapFormListener)listeners[ix];
                if (l != null)
                {
                    // Compares references, so a listener already present is skipped even if it
                    // overrides equality.
                    if ((object)l == (object)listener)
                    {
                        return;
                    }
                }
            }
            listeners.Add(listener);
        }
        private void AdviseListeners(MiniMapFormMessage msg, object obj)
        {
            for (int ix = 0; ix < listeners.Count; ix++)
            {
                IMiniMapFormListener listener = (IMiniMapFormListener)listeners[ix];
                if (listener != null)
                {
                    // Passes the form as obj so one listener can tell which form sent the message.
                    listener.PostMessage(msg, obj);
                }
            }
        }
        #endregion

        #region Minimap form event handlers
        private void MiniMapForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            AdviseListeners(MiniMapFormMessage.Closing, this);
        }

        private void MiniMapForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            AdviseListeners(MiniMapFormMessage.Closed, this);
        }

        private void MiniMapForm_SizeChanged(object sender, EventArgs e)
        {
            // Snaps any user resize back to the control's preferred size for MiniMapSize, then
            // repaints.
            AdjustSize();
            Invalidate();
        }
        #endregion
    }
}
