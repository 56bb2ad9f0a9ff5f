/*
 * Holds the description of one toolbar or menu item as plain settable properties: caption, texts,
 * ID, enabled flag, image or image key, shortcut, check and toggle state, click handler, dropdown
 * items and a GUID. It has no behavior of its own; the constructor only sets starting values, and
 * all other state comes from whoever fills it in.
 */
using System;
using System.Drawing;

namespace ModuleManagement.Toolbar
{
    using DevExpress.XtraBars;

    public class VelnoRiaToolbar
    {
        private string m_szCaption;
        private string m_szDescription;
        private string m_szHint;
        private int m_nID;
        private bool m_bEnabled;
        private Image m_Image;
        private string szImageKey;
        private string szToolTipText;
        private bool m_bCheckOnClick;
        /// <summary>
        /// A public field rather than a property, so callers can assign it or combine handlers with
        /// += directly; it starts null.
        /// </summary>
        public EventHandler click;
        private Type m_Type;

        /// <summary>
        /// The shortcut is a DevExpress XtraBars type; the constructor sets it to null, so an item
        /// has no shortcut unless one is assigned.
        /// </summary>
        private BarShortcut m_barShortCut;

        private bool m_bToggeState; // true on, false off

        /// <summary>
        /// this is when the it is a dropdown from toolbar.
        /// </summary>
        private object[] m_items;

        /// <summary>
        /// this is to identify which menu item has been attached for the Edit>Add/Remove
        /// </summary>
        private string m_szGuid;
        /// <summary>
        /// Backed by the field declared just below it, which starts false.
        /// </summary>
        public bool IsShowInContextMenu
        {
            get { return m_bShowInContextMenu; }
            set { m_bShowInContextMenu = value; }
        }
        private bool m_bShowInContextMenu;
        public string Guid
        {
            get { return m_szGuid; }
            set { m_szGuid = value; }
        }

        public BarShortcut BarShortcut
        {
            get { return m_barShortCut; }
            set { m_barShortCut = value; }
        }

        /// <summary>
        /// default is null.
        /// </summary>
        public Type Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public bool CheckOnClick
        {
            get { return m_bCheckOnClick; }
            set { m_bCheckOnClick = value; }
        }

        public bool ToggleState
        {
            get { return m_bToggeState; }
            set { m_bToggeState = value; }
        }

        public string ToolTipText
        {
            get { return szToolTipText; }
            set { szToolTipText = value; }
        }

        public string ImageKey
        {
            get { return szImageKey; }
            set { szImageKey = value; }
        }

        public string Caption
        {
            set { m_szCaption = value; }
            get { return m_szCaption; }
        }
        public string Description
        {
            set { m_szDescription = value; }
            get { return m_szDescription; }
        }
        public string Hint
        {
            set { m_szHint = value; }
            get { return m_szHint; }
        }
        public int ID
        {
            set { m_nID = value; }
            get { return m_nID; }
        }
        public bool Enabled
        {
            set { m_bEnabled = value; }
            get { return m_bEnabled; }
        }
        public Image Image
        {
            set { m_Image = value; }
            get { return m_Image; }
        }
        public object[] Items
        {
            get { return m_items; }
            set { m_items = value; }
        }

        /// <summary>
        /// Starts with empty caption, description and hint, ID -1 and the item disabled; tool tip,
        /// image key, GUID, type and Items stay null, so readers must handle null for those.
        /// </summary>
        public VelnoRiaToolbar()
        {
            m_szCaption = "";
            m_szDescription = "";
            m_szHint = "";
            m_nID = -1;
            m_bEnabled = false;
            m_Image = null;
            m_barShortCut = null;
            m_bShowInContextMenu = false;
        }
    }
}
