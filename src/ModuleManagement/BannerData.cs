/*
 * Holds an ordered list of banner items and merges other banners into it, so that one banner can
 * summarize several. The first merge into an empty banner copies each non-null item. Later merges
 * of a banner with the same item count compare items position by position and mark differing
 * fields as wildcards, which no merge clears again. A merge whose item count differs from a
 * non-empty banner changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ModuleManagement
{
    public class BannerData
    {
        List<BannerItem> items = new List<BannerItem>();

        /// <summary>
        /// Returns a new array on each read, so callers cannot add or remove items through it, but
        /// the BannerItem objects in it are the same ones this banner holds and marks.
        /// </summary>
        public BannerItem[] Items
        {
            get { return items.ToArray(); }
        }

        public BannerData() { }

        public void Clear()
        {
            items.Clear();
        }

        public void MergeBanner(BannerData banner)
        {
            if (null == banner)
            {
                return;
            }

            // Example: merging {Label "Run", Value "1"} into an empty banner copies it; merging
            // {Label "Run", Value "2"} next sets only ValueWildCard, and the label stays a plain
            // match.
            if (0 == items.Count)
            {
                // Copies are added instead of the other banner's own items, so later wildcard
                // marking here leaves the source banner's items unchanged.
                for (int i = 0; i < banner.Items.Length; ++i)
                {
                    BannerItem other = banner.Items[i];
                    if (null != other)
                    {
                        BannerItem copyBannerItem = new BannerItem(other);
                        items.Add(copyBannerItem);
                    }
                }
            }
            else if (banner.Items.Length == items.Count)
            {
                for (int i = 0; i < banner.Items.Length; ++i)
                {
                    BannerItem other = banner.Items[i];
                    BannerItem thisBannerItem = items[i];
                    if (null != other && null != thisBannerItem)
                    {
                        // String != compares text, not references, so equal labels held in
                        // different instances do not count as a difference; two null labels also
                        // match.
                        if (other.Label != thisBannerItem.Label)
                        {
                            thisBannerItem.LabelWildCard = true;
                        }

                        if (other.Value != thisBannerItem.Value)
                        {
                            thisBannerItem.ValueWildCard = true;
                        }

                        // Icons are compared by their Tag text only, and only when both icons and
                        // both tags exist; a missing icon or tag on either side never sets
                        // IconWildCard.
                        if (other.Icon != null &&
                            thisBannerItem.Icon != null)
                        {
                            if (other.Icon.Tag != null &&
                                thisBannerItem.Icon.Tag != null)
                            {
                                if (other.Icon.Tag.ToString() != thisBannerItem.Icon.Tag.ToString())
                                {
                                    thisBannerItem.IconWildCard = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void AddItem(BannerItem item)
        {
            if (null == item)
            {
                return;
            }

            items.Add(item);
        }
    }


    public class BannerItem
    {
        private string label;
        private bool labelWildCard;
        private bool labelStyleOverride;
        private bool labelBold;

        private string value;
        private bool valueWildCard;
        private bool valueStyleOverride;
        private bool valueBold;

        private Image icon;
        private bool iconWildCard;

        private string prePadding;

        private bool insertSeperator = true;

        public BannerItem() { }
        /// <summary>
        /// Copies the fields one to one; Icon ends up as the same Image reference, not a new image.
        /// A null argument leaves every default, including InsertSeperator true from its
        /// initializer.
        /// </summary>
        public BannerItem(BannerItem item)
        {
            if (null == item)
            {
                return;
            }

            label = item.Label;
            labelWildCard = item.LabelWildCard;
            labelBold = item.LabelBold;
            labelStyleOverride = item.LabelStyleOverride;

            value = item.Value;
            valueWildCard = item.ValueWildCard;
            valueBold = item.ValueBold;
            valueStyleOverride = item.ValueStyleOverride;

            icon = item.Icon;
            iconWildCard = item.IconWildCard;

            prePadding = item.PrePadding;

            insertSeperator = item.insertSeperator;
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public bool LabelWildCard
        {
            get { return labelWildCard; }
            set { labelWildCard = value; }
        }

        public bool LabelStyleOverride
        {
            get { return labelStyleOverride; }
            set { labelStyleOverride = value; }
        }

        public bool LabelBold
        {
            get { return labelBold; }
            set { labelBold = value; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public bool ValueWildCard
        {
            get { return valueWildCard; }
            set { valueWildCard = value; }
        }

        public Image Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        public bool ValueStyleOverride
        {
            get { return valueStyleOverride; }
            set { valueStyleOverride = value; }
        }

        public bool ValueBold
        {
            get { return valueBold; }
            set { valueBold = value; }
        }

        public bool IconWildCard
        {
            get { return iconWildCard; }
            set { iconWildCard = value; }
        }

        public bool InsertSeperator
        {
            get { return insertSeperator; }
            set { insertSeperator = value; }
        }

        public string PrePadding
        {
            get { return prePadding; }
            set { prePadding = value; }
        }
    }
}
