using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.PanelBox
{
    /// <summary>
    /// A box with a caption bar and a list of clickable items below it. Clicking the caption
    /// collapses or expands the box.
    /// </summary>
    [Designer(typeof(PanelBoxDesigner))]
    public class PanelBox : Panel
    {
        private const int CaptionHeight = 22;
        private const int ItemHeight = 20;
        private Label captionLabel = new Label();
        private bool expanded = true;

        public event ItemClickEventHandler ItemClick;
        public event ItemEnableChangedEventHandler ItemEnableChanged;
        public event CollectionUpdatedEventHandler CollectionUpdated;
        public event SizeChangingHandler SizeChanging;

        public PanelBox()
        {
            captionLabel.Dock = DockStyle.Top;
            captionLabel.Height = CaptionHeight;
            captionLabel.TextAlign = ContentAlignment.MiddleLeft;
            captionLabel.Font = new Font(Font, FontStyle.Bold);
            captionLabel.BackColor = SystemColors.ActiveCaption;
            captionLabel.ForeColor = SystemColors.ActiveCaptionText;
            captionLabel.Click += delegate { Expanded = !Expanded; };
            Controls.Add(captionLabel);
            Height = CaptionHeight;
        }

        public string Caption
        {
            get { return captionLabel.Text; }
            set { captionLabel.Text = value; }
        }

        public int ItemCount { get { return Controls.Count - 1; } }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                expanded = value;
                UpdateHeight();
            }
        }

        public int AddItem(string text)
        {
            LinkLabel link = new LinkLabel();
            link.Text = text;
            link.AutoSize = false;
            link.SetBounds(8, CaptionHeight + ItemCount * ItemHeight, Width - 16, ItemHeight);
            link.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            link.LinkClicked += OnLinkClicked;
            Controls.Add(link);
            UpdateHeight();
            if (CollectionUpdated != null)
            {
                CollectionUpdated(this, EventArgs.Empty);
            }
            return ItemCount - 1;
        }

        public void SetItemEnabled(int index, bool enabled)
        {
            Controls[index + 1].Enabled = enabled;
            if (ItemEnableChanged != null)
            {
                ItemEnableChanged(this, EventArgs.Empty);
            }
        }

        private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (ItemClick != null)
            {
                Control link = (Control)sender;
                ItemClick(this, new ItemClickEventArgs(Controls.IndexOf(link) - 1, link.Text));
            }
        }

        private void UpdateHeight()
        {
            if (SizeChanging != null)
            {
                SizeChanging(this, EventArgs.Empty);
            }
            Height = CaptionHeight + (expanded ? ItemCount * ItemHeight + 4 : 0);
        }
    }
}
