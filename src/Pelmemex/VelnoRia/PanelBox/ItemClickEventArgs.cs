using System;

namespace Pelmemex.VelnoRia.PanelBox
{
    /// <summary>
    /// The item of a PanelBox that was clicked: its index and text.
    /// </summary>
    public class ItemClickEventArgs : EventArgs
    {
        private int index;
        private string text;

        public ItemClickEventArgs(int index, string text)
        {
            this.index = index;
            this.text = text;
        }

        public int Index { get { return index; } }
        public string Text { get { return text; } }
    }
}
