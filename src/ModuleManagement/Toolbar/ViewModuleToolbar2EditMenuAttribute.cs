/*
 * Marks a field with settings that tie a view module's toolbar item to the Edit menu: whether to
 * show it there, a GUID, an event handler name, an optional shortcut text, and flags for the
 * context menu and for hiding when invisible. The four constructors add parameters in order, and
 * every property can also be set by name where the attribute is applied.
 */
using System;

namespace ModuleManagement.Toolbar
{
    /// <summary>
    /// Only fields can carry it, at most once per field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field , AllowMultiple = false, Inherited = true)]
    public sealed class ViewModuleToolbar2EditMenuAttribute : Attribute
    {
        private bool m_bShowInEdit;
        private string m_szGuid;
        private string m_szEventHandlerName;
        private string m_szShortCut;
        private bool m_bHideIfInvisible;

        public bool IsShowInContextMenu
        {
            get { return m_bShowInContextMenu; }
            set { m_bShowInContextMenu = value; }
        }
        /// <summary>
        /// Every constructor assigns this field, so the initializer value true never survives; the
        /// two shorter constructors set it false.
        /// </summary>
        private bool m_bShowInContextMenu = true;

        public bool IsHideIfInvisible
        {
            get { return m_bHideIfInvisible; }
            set { m_bHideIfInvisible = value; }
        }

        /// <summary>
        /// Leaves ShortCut null and both flags false.
        /// </summary>
        public ViewModuleToolbar2EditMenuAttribute(bool bShowInEdit, string szGuid, string szEventHandlerName)
        {
            m_bShowInEdit = bShowInEdit;
            m_szGuid = szGuid;
            m_szEventHandlerName = szEventHandlerName;
            m_bShowInContextMenu = false;
            m_bHideIfInvisible = false;
        }
        public ViewModuleToolbar2EditMenuAttribute(bool bShowInEdit, string szGuid, string szEventHandlerName, string szShortCut)
        {
            m_bShowInEdit = bShowInEdit;
            m_szGuid = szGuid;
            m_szEventHandlerName = szEventHandlerName;
            m_szShortCut = szShortCut;
            m_bShowInContextMenu = false;
            m_bHideIfInvisible = false;
        }
        /// <summary>
        /// Does not assign m_bHideIfInvisible, so it keeps the bool default false.
        /// </summary>
        public ViewModuleToolbar2EditMenuAttribute(bool bShowInEdit, string szGuid, string szEventHandlerName, string szShortCut, bool bShowInContextMenu)
        {
            m_bShowInEdit = bShowInEdit;
            m_szGuid = szGuid;
            m_szEventHandlerName = szEventHandlerName;
            m_szShortCut = szShortCut;
            m_bShowInContextMenu = bShowInContextMenu;
        }
        /// <summary>
        /// The only constructor that sets every field from its arguments.
        /// </summary>
        public ViewModuleToolbar2EditMenuAttribute(bool bShowInEdit, string szGuid, string szEventHandlerName, string szShortCut, bool bShowInContextMenu, bool bHideIfInvisible)
        {
            m_bShowInEdit = bShowInEdit;
            m_szGuid = szGuid;
            m_szEventHandlerName = szEventHandlerName;
            m_szShortCut = szShortCut;
            m_bShowInContextMenu = bShowInContextMenu;
            m_bHideIfInvisible = bHideIfInvisible;
        }

        public bool IsShowInEdit
        {
            set { m_bShowInEdit = value; }
            get { return m_bShowInEdit; }
        }

        public string Guid
        {
            set { m_szGuid = value; }
            get { return m_szGuid; }
        }

        public string EventHandler
        {
            set { m_szEventHandlerName = value; }
            get { return m_szEventHandlerName; }
        }

        public string ShortCut
        {
            set { m_szShortCut = value; }
            get { return m_szShortCut; }
        }
    }
}
