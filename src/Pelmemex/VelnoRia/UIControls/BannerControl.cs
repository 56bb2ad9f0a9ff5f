/*
 * Renders a BannerData as a row of labels on the docked ToolStrip. SetBanner clears the strip and
 * then appends, while LoadBanners first combines a list of banners into one new BannerData through
 * MergeBanner and then sets it. AddBannerItem turns each item into, in order, an optional
 * separator, pre-padding text, a label, a value and an icon. The styling properties only store
 * fields that AddBannerItem reads when it builds items, so changing them does not restyle items
 * already on the strip.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ModuleManagement;

namespace Pelmemex.VelnoRia.UIControls
{
    public partial class BannerControl : UserControl
    {
        /// <summary>
        /// Appended to the label text when the item has a non-null Value or Icon, so a label "Name"
        /// becomes "Name :".
        /// </summary>
        private string strValueLabelSeperator   = " :";
        private Padding labelPadding            = new Padding(1);
        private Padding valuePadding            = new Padding(1);
        private Padding iconPadding             = new Padding(1);

        /// <summary>
        /// Shown instead of the label text, value text or icon when the item's matching wildcard
        /// flag is set.
        /// </summary>
        private string strWildCard = "***";

        /// <summary>
        /// Base font for labels; a style override makes a new Font from it that keeps its family
        /// and size.
        /// </summary>
        private Font fontLabel = new Font(SystemFonts.DefaultFont, FontStyle.Regular);
        private Color colorLabel = Color.DarkBlue;

        private Font fontValue = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
        private Color colorValue = Color.DarkBlue;

        public BannerControl()
        {
            InitializeComponent();
        }

        // properties
        public string ValueLabelSeperator
        {
            // These setters only store the value, so items already on the strip keep their old
            // padding, fonts and colors until the banner is rebuilt.
            get { return strValueLabelSeperator; }
            set { strValueLabelSeperator = value; }
        }

        public Padding LabelPadding
        {
            get { return labelPadding; }
            set { labelPadding = value; }
        }

        public Padding ValuePadding
        {
            get { return valuePadding; }
            set { valuePadding = value; }
        }

        public Padding IconPadding
        {
            get { return iconPadding; }
            set { iconPadding = value; }
        }

        public string WildCard
        {
            get { return strWildCard; }
            set { strWildCard = value; }
        }

        public Color StripColor
        {
            // Unlike the other properties, this reads and writes the strip's own BackColor, so it
            // takes effect at once.
            get { return toolStrip1.BackColor; }
            set { toolStrip1.BackColor = value; }
        }

        public Font LabelFont
        {
            get { return fontLabel; }
            set { fontLabel = value; }
        }

        public Color LabelColor
        {
            get { return colorLabel; }
            set { colorLabel = value; }
        }

        public Font ValueFont
        {
            get { return fontValue; }
            set { fontValue = value; }
        }

        public Color ValueColor
        {
            get { return colorValue; }
            set { colorValue = value; }
        }

        // API here
        public void ClearBanner()
        {
            toolStrip1.Items.Clear();
        }

        public void SetBanner(BannerData banner)
        {
            // Clearing first leaves the strip empty, so the first item gets no leading separator
            // in AddBannerItem.
            ClearBanner();
            AppendBanner(banner);
        }

        public void AppendBanner(BannerData banner)
        {
            // A null banner adds nothing, but through SetBanner it still leaves the strip cleared.
            if (banner == null) return;

            for(int index = 0; index < banner.Items.Length; index++)
            {
                BannerItem item = banner.Items[index];
                // Null entries are skipped without stopping the loop.
                if (item == null) continue;

                AddBannerItem(item);
            }
        }

        public void LoadBanners(List<BannerData> banners)
        {
            // A null or empty list returns before clearing, so the strip keeps its current items,
            // unlike SetBanner(null), which clears it.
            if (banners == null) return;
            if (banners.Count == 0) return;

            BannerData bannerMergered = new BannerData();

            for (int index = 0; index < banners.Count; index++)
            {
                BannerData banner = banners[index];
                if (banner == null) continue;

                // Each non-null banner is merged into the one accumulator, so the strip is cleared
                // and filled only once.
                bannerMergered.MergeBanner(banner);
            }
            SetBanner(bannerMergered);
        }

        public void AddBannerItem(BannerItem item)
        {
            if (item == null) return;

            // A separator goes in only when something is already on the strip, so no banner starts
            // with one.
            if (toolStrip1.Items.Count > 0 && item.InsertSeperator == true)
            {
                toolStrip1.Items.Add(new ToolStripSeparator());
            }

            // Pre-padding is added as a plain label with none of the label or value styling.
            if (item.PrePadding != null && item.PrePadding != string.Empty)
            {
                ToolStripLabel prepadLabel = new ToolStripLabel(item.PrePadding);
                toolStrip1.Items.Add(prepadLabel);
            }
            
            if (item.Label != null && item.Label != string.Empty)
            {

                ToolStripLabel label = new ToolStripLabel(item.Label);
                label.ForeColor = this.colorLabel;

                if (item.LabelStyleOverride)
                {
                    if (item.LabelBold)
                    {
                        label.Font = new Font(fontLabel, FontStyle.Bold);
                    }
                    else
                    {
                        label.Font = new Font(fontLabel, FontStyle.Regular);
                    }
                }
                else
                {
                    label.Font = fontLabel;
                }

                label.TextAlign = ContentAlignment.MiddleCenter;
                label.Padding = labelPadding;

                // With LabelWildCard set, the text becomes the wildcard but still takes the
                // separator, giving "*** :".
                string strLabel = item.Label;
                if (item.LabelWildCard)
                {
                    strLabel = strWildCard;
                }
                // This checks only for null, so an empty Value still adds the separator even
                // though no value label follows.
                if (item.Value != null || item.Icon != null)
                {
                    strLabel += strValueLabelSeperator;
                }

                label.Text = strLabel;

                toolStrip1.Items.Add(label);
            }

            // A null or empty Value adds no value label.
            if ((item.Value != null  && item.Value != string.Empty))
            {
                ToolStripLabel value = new ToolStripLabel(item.Value);

                value.ForeColor = this.colorValue;

                if (item.ValueStyleOverride)
                {
                    if (item.ValueBold)
                    {
                        value.Font = new Font(fontValue, FontStyle.Bold);
                    }
                    else
                    {
                        value.Font = new Font(fontValue, FontStyle.Regular);
                    }
                }
                else
                {
                    value.Font = fontValue;
                }

                value.Text = item.Value;
                value.Padding = valuePadding;
                // Overrides the text set from item.Value above.
                if (item.ValueWildCard)
                {
                    value.Text = strWildCard;
                }

                value.TextAlign = ContentAlignment.MiddleCenter;
                toolStrip1.Items.Add(value);
            }

            if (item.Icon != null)
            {

                // When IconWildCard is set, the image is not shown. Instead, a text label in the
                // value font and color shows the wildcard, and the item.Value text passed to the
                // constructor is replaced.
                if (item.IconWildCard)
                {
                    ToolStripLabel icon = new ToolStripLabel(item.Value);
                    icon.ForeColor = this.colorValue;
                    icon.Font = fontValue;
                    icon.Text = strWildCard;
                    icon.Padding = iconPadding;

                    icon.TextAlign = ContentAlignment.MiddleCenter;

                    toolStrip1.Items.Add(icon);
                }
                else
                {
                    // Shows the item's image centered, without the label or value font and color.
                    ToolStripLabel icon = new ToolStripLabel(item.Icon);
                    icon.ImageAlign = ContentAlignment.MiddleCenter;
                    icon.Padding = iconPadding;

                    toolStrip1.Items.Add(icon);
                }
                
            }
        }
    }
}
