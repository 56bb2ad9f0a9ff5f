using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common.CopyPasteManager
{
    /// <summary>
    /// Asks which data item an unlabelled pasted block belongs to, and how many of its first rows
    /// are headers. OK maps the block, Skip (Cancel) leaves it out, Abort cancels the paste.
    /// </summary>
    public class PasteHandlerSelectDataItemDlg : Form
    {
        private List<DataItem> dataItems = new List<DataItem>();
        private DataBlock dataBlock;
        private TextBox textPreview = new TextBox();
        private ComboBox comboItems = new ComboBox();
        private NumericUpDown numericHeaderRows = new NumericUpDown();

        public PasteHandlerSelectDataItemDlg()
        {
            Text = "Paste: Select Data Item";
            ClientSize = new Size(420, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            textPreview.Multiline = true;
            textPreview.ReadOnly = true;
            textPreview.ScrollBars = ScrollBars.Both;
            textPreview.WordWrap = false;
            textPreview.SetBounds(10, 10, 400, 170);

            Label labelItem = new Label();
            labelItem.Text = "Data item:";
            labelItem.SetBounds(10, 192, 120, 20);
            comboItems.DropDownStyle = ComboBoxStyle.DropDownList;
            comboItems.SetBounds(140, 190, 270, 21);

            Label labelHeaders = new Label();
            labelHeaders.Text = "Header rows to skip:";
            labelHeaders.SetBounds(10, 222, 120, 20);
            numericHeaderRows.SetBounds(140, 220, 60, 20);

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(170, 262, 75, 25);
            Button buttonSkip = new Button();
            buttonSkip.Text = "Skip";
            buttonSkip.DialogResult = DialogResult.Cancel;
            buttonSkip.SetBounds(253, 262, 75, 25);
            Button buttonAbort = new Button();
            buttonAbort.Text = "Cancel Paste";
            buttonAbort.DialogResult = DialogResult.Abort;
            buttonAbort.SetBounds(335, 262, 75, 25);

            AcceptButton = buttonOK;
            CancelButton = buttonSkip;
            Controls.AddRange(new Control[] { textPreview, labelItem, comboItems, labelHeaders, numericHeaderRows, buttonOK, buttonSkip, buttonAbort });
        }

        public DataBlock DataBlock
        {
            get { return dataBlock; }
            set { dataBlock = value; }
        }

        public List<DataItem> DataItems { get { return dataItems; } }

        /// <summary>The chosen item, or null.</summary>
        public DataItem Selection
        {
            get
            {
                ItemEntry entry = comboItems.SelectedItem as ItemEntry;
                return entry == null ? null : entry.Item;
            }
        }

        public int NumberOfHeaderRows { get { return (int)numericHeaderRows.Value; } }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            comboItems.Items.Clear();
            foreach (DataItem item in dataItems)
            {
                if (item != null && item.UserSelectable)
                {
                    comboItems.Items.Add(new ItemEntry(item));
                }
            }
            if (comboItems.Items.Count > 0)
            {
                comboItems.SelectedIndex = 0;
            }
            if (dataBlock != null)
            {
                textPreview.Text = dataBlock.ToString();
                numericHeaderRows.Maximum = dataBlock.nHeight;
            }
        }

        private class ItemEntry
        {
            public readonly DataItem Item;
            public ItemEntry(DataItem item) { Item = item; }
            public override string ToString() { return Item.DataItemLabel; }
        }
    }
}
