/*
 * Hosts a RangeBar control inside a ToolStrip or StatusStrip so a range selector can sit in a
 * toolbar. The static factory builds the RangeBar before the base host constructor runs, and the
 * two range properties pass straight through to it. The subscribe and unsubscribe overrides wire
 * the control's RangeChanged and RangeChanging events to handlers that re-raise them from this
 * item.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
    /// <summary>
    /// Limits where the Windows Forms designer offers this item to ToolStrip and StatusStrip
    /// surfaces.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
        ToolStripItemDesignerAvailability.StatusStrip),
        DesignerCategory("code"),
    ]
    public class ToolStripRangeBar : ToolStripControlHost
    {
        #region Properties

        /// <summary>
        /// Reads the hosted control through an as cast; the constructor always hosts a RangeBar,
        /// and the two range properties below depend on that.
        /// </summary>
        public RangeBar RangeBar { get { return Control as RangeBar; } }
        public int RangeMinimum { get { return RangeBar.RangeMinimum; } set { RangeBar.RangeMinimum = value; } }
        public int RangeMaximum { get { return RangeBar.RangeMaximum; } set { RangeBar.RangeMaximum = value; } }
        protected override Size DefaultSize { get { return new Size(200, 22); } }

        #endregion

        #region Events

        /// <summary>
        /// Both events are re-raised with the RangeBar's own sender and arguments, so subscribers
        /// see the inner control as sender rather than this item.
        /// </summary>
        public event RangeChangedEventHandler RangeChanged;
        public event RangeChangedEventHandler RangeChanging;

        #endregion

        #region Constructor

        /// <summary>
        /// CreateControlInstance is static because it must run before the base constructor; turning
        /// AutoSize off keeps the item at its assigned size.
        /// </summary>
        public ToolStripRangeBar() : base(CreateControlInstance())
        {
            this.AutoSize = false;
            this.BackColor = Color.Transparent;
        }

        #endregion

        #region Base class events

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);

            RangeBar rangeBar = control as RangeBar;
            rangeBar.RangeChanged += new RangeChangedEventHandler(rangeBar_RangeChanged);
            rangeBar.RangeChanging += new RangeChangedEventHandler(rangeBar_RangeChanging);
        }

        /// <summary>
        /// Must undo exactly what OnSubscribeControlEvents attached; removal works with fresh
        /// delegates because delegate equality compares target and method.
        /// </summary>
        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);

            RangeBar rangeBar = control as RangeBar;
            rangeBar.RangeChanged -= new RangeChangedEventHandler(rangeBar_RangeChanged);
            rangeBar.RangeChanging -= new RangeChangedEventHandler(rangeBar_RangeChanging);
        }

        #endregion

        #region Rangebar events

        private static Control CreateControlInstance()
        {
            RangeBar control = new RangeBar();
            control.AutoSize = true;
            control.Size = new Size(200, 22);
            return control;
        }

        private void rangeBar_RangeChanged(object sender, EventArgs e)
        {
            if (RangeChanged != null)
            {
                RangeChanged(sender, e);
            }
        }

        private void rangeBar_RangeChanging(object sender, EventArgs e)
        {
            if (RangeChanging != null)
            {
                RangeChanging(sender, e);
            }
        }

        #endregion

        #region IDisposable implementation

        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Method stubs

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
