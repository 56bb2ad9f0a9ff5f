using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

namespace ModuleManagement.AppXmlReader
{
    /// <summary>
    /// Reads the application XML: the settings on the root element, the module targets, the
    /// view-to-task map, the navigation tree and the Tools, Reports and application menus.
    /// </summary>
    public class VelnoRiaAppXmlReader
    {
        public class AppXmlViewDefinition
        {
            public string viewGUID, tag1, tag2, RemovalKey, xmlConfiguration, selectionProvider;
        }

        public class AppXmlAttributeDefinition
        {
            public bool isInherit;
            public string RemovalKey, incrementName, displayIcon;
            public List<AppXmlViewDefinition> primaryViews, secondaryViews;
        }

        public class AppXmlSplitViewDefinition
        {
            public string splitTag1, splitTag2;
            public int id;
            public bool attributeParent;
            public AppXmlAttributeDefinition attributeDef;
            public List<AppXmlViewDefinition> primaryViews, secondaryViews;
        }

        public class AppXmlTreeNodeDefinition
        {
            public string viewGUID, tag1, tag2, displayName, displayIcon, RemovalKey, xmlConfiguration, selectionProvider;
            public AppXmlSplitViewDefinition splitViewDef;
            public List<AppXmlTreeNodeDefinition> childViews = new List<AppXmlTreeNodeDefinition>();
        }

        private XmlElement m_Root;
        private Collection<ModuleDiscoveryTarget> m_Targets = new Collection<ModuleDiscoveryTarget>();
        private List<AppXmlTreeNodeDefinition> m_TreeRootNodes = new List<AppXmlTreeNodeDefinition>();

        public VelnoRiaAppXmlReader(string szAppXmlPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(szAppXmlPath);
            m_Root = doc.DocumentElement;

            foreach (XmlElement e in m_Root.SelectNodes("Targets/Target"))
            {
                ModuleDiscoveryTarget target = new ModuleDiscoveryTarget();
                target.Guid = e.GetAttribute("guid");
                target.Product = e.GetAttribute("product");
                target.ModuleType = e.GetAttribute("moduleType");
                target.ModuleName = e.GetAttribute("moduleName");
                target.Name = e.GetAttribute("name");
                target.IsRootView = IsTrue(e, "rootView");
                target.IsSplitView = IsTrue(e, "splitView");
                target.Tag1 = e.GetAttribute("tag1");
                target.Tag2 = e.GetAttribute("tag2");
                target.DisplayName = e.GetAttribute("displayName");
                m_Targets.Add(target);
            }

            foreach (XmlElement e in m_Root.SelectNodes("Tree/Node"))
            {
                m_TreeRootNodes.Add(ReadTreeNode(e));
            }
        }

        public Collection<ModuleDiscoveryTarget> Targets
        {
            get { return m_Targets; }
        }

        public string GetApplication() { return m_Root.GetAttribute("application"); }
        public string GetIcon() { return m_Root.GetAttribute("icon"); }
        public string GetSplash() { return m_Root.GetAttribute("splash"); }
        public string GetRegistryKey() { return m_Root.GetAttribute("registryKey"); }
        public string GetAttributeIncrementName() { return m_Root.GetAttribute("attributeIncrementName"); }
        public string GetAboutDialogTitle() { return m_Root.GetAttribute("aboutDialogTitle"); }
        public string GetAboutProductName() { return m_Root.GetAttribute("aboutProductName"); }
        public string GetApplicationVersion() { return m_Root.GetAttribute("applicationVersion"); }
        public string GetAlgorithm() { return m_Root.GetAttribute("algorithm"); }
        public string GetSecondaryAlgorithm() { return m_Root.GetAttribute("secondaryAlgorithm"); }

        /// <summary>
        /// The task shown beside a view, from a TaskForView element; null when the view has none.
        /// </summary>
        public string GetTaskGUIDForViewGUID(string szViewGUID)
        {
            foreach (XmlElement e in m_Root.SelectNodes("TaskForView"))
            {
                if (string.Equals(e.GetAttribute("view"), szViewGUID, StringComparison.OrdinalIgnoreCase))
                {
                    return e.GetAttribute("task");
                }
            }
            return null;
        }

        public void GetViewModuleTags(string szGUID, out string szTag1, out string szTag2)
        {
            szTag1 = null;
            szTag2 = null;
            foreach (ModuleDiscoveryTarget target in m_Targets)
            {
                if (string.Equals(target.Guid, szGUID, StringComparison.OrdinalIgnoreCase))
                {
                    szTag1 = target.Tag1;
                    szTag2 = target.Tag2;
                    return;
                }
            }
        }

        public bool IsAttributeParent(int nSplitViewID)
        {
            return IsAttributeParent(m_TreeRootNodes, nSplitViewID);
        }

        public List<AppXmlTreeNodeDefinition> GetTreeViewRootNodes()
        {
            return m_TreeRootNodes;
        }

        public Collection<ToolsMenuItem> GetToolsMenuItems()
        {
            Collection<ToolsMenuItem> items = new Collection<ToolsMenuItem>();
            foreach (XmlElement e in m_Root.SelectNodes("ToolsMenu/Item"))
            {
                items.Add(new ToolsMenuItem(ToInt(e, "id"), e.GetAttribute("name"), e.GetAttribute("path"), IsTrue(e, "externalSingleton")));
            }
            return items;
        }

        public Collection<ReportsMenuItem> GetReportsMenuItems()
        {
            Collection<ReportsMenuItem> items = new Collection<ReportsMenuItem>();
            foreach (XmlElement e in m_Root.SelectNodes("ReportsMenu/Item"))
            {
                items.Add(new ReportsMenuItem(ToInt(e, "id"), e.GetAttribute("name")));
            }
            return items;
        }

        public Collection<AppMenuGroup> GetAppMenuGroupItems()
        {
            Collection<AppMenuGroup> groups = new Collection<AppMenuGroup>();
            foreach (XmlElement e in m_Root.SelectNodes("AppMenus/Group"))
            {
                AppMenuGroup group = new AppMenuGroup(e.GetAttribute("insertAfter"), e.GetAttribute("name"));
                ReadAppMenuItems(e, group.MenuItems);
                groups.Add(group);
            }
            return groups;
        }

        private static void ReadAppMenuItems(XmlElement parent, List<AppMenuItem> items)
        {
            foreach (XmlElement e in parent.SelectNodes("Item"))
            {
                AppMenuItem item = new AppMenuItem(ToInt(e, "id"), e.GetAttribute("name"));
                ReadAppMenuItems(e, item.MenuItems);
                items.Add(item);
            }
        }

        private static bool IsAttributeParent(List<AppXmlTreeNodeDefinition> nodes, int nSplitViewID)
        {
            foreach (AppXmlTreeNodeDefinition node in nodes)
            {
                if (node.splitViewDef != null && node.splitViewDef.id == nSplitViewID && node.splitViewDef.attributeParent)
                {
                    return true;
                }
                if (IsAttributeParent(node.childViews, nSplitViewID))
                {
                    return true;
                }
            }
            return false;
        }

        private static AppXmlTreeNodeDefinition ReadTreeNode(XmlElement e)
        {
            AppXmlTreeNodeDefinition node = new AppXmlTreeNodeDefinition();
            node.viewGUID = e.GetAttribute("viewGUID");
            node.tag1 = e.GetAttribute("tag1");
            node.tag2 = e.GetAttribute("tag2");
            node.displayName = e.GetAttribute("displayName");
            node.displayIcon = e.GetAttribute("displayIcon");
            node.RemovalKey = e.GetAttribute("removalKey");
            node.selectionProvider = e.GetAttribute("selectionProvider");
            node.xmlConfiguration = ReadXmlConfiguration(e);

            XmlElement split = e.SelectSingleNode("SplitView") as XmlElement;
            if (split != null)
            {
                node.splitViewDef = new AppXmlSplitViewDefinition();
                node.splitViewDef.id = ToInt(split, "id");
                node.splitViewDef.splitTag1 = split.GetAttribute("splitTag1");
                node.splitViewDef.splitTag2 = split.GetAttribute("splitTag2");
                node.splitViewDef.attributeParent = IsTrue(split, "attributeParent");
                node.splitViewDef.primaryViews = ReadViews(split, "Primary/View");
                node.splitViewDef.secondaryViews = ReadViews(split, "Secondary/View");

                XmlElement attr = split.SelectSingleNode("Attribute") as XmlElement;
                if (attr != null)
                {
                    AppXmlAttributeDefinition attributeDef = new AppXmlAttributeDefinition();
                    attributeDef.isInherit = IsTrue(attr, "isInherit");
                    attributeDef.RemovalKey = attr.GetAttribute("removalKey");
                    attributeDef.incrementName = attr.GetAttribute("incrementName");
                    attributeDef.displayIcon = attr.GetAttribute("displayIcon");
                    attributeDef.primaryViews = ReadViews(attr, "Primary/View");
                    attributeDef.secondaryViews = ReadViews(attr, "Secondary/View");
                    node.splitViewDef.attributeDef = attributeDef;
                }
            }

            foreach (XmlElement child in e.SelectNodes("Node"))
            {
                node.childViews.Add(ReadTreeNode(child));
            }
            return node;
        }

        private static List<AppXmlViewDefinition> ReadViews(XmlElement parent, string szPath)
        {
            List<AppXmlViewDefinition> views = new List<AppXmlViewDefinition>();
            foreach (XmlElement e in parent.SelectNodes(szPath))
            {
                AppXmlViewDefinition view = new AppXmlViewDefinition();
                view.viewGUID = e.GetAttribute("viewGUID");
                view.tag1 = e.GetAttribute("tag1");
                view.tag2 = e.GetAttribute("tag2");
                view.RemovalKey = e.GetAttribute("removalKey");
                view.selectionProvider = e.GetAttribute("selectionProvider");
                view.xmlConfiguration = ReadXmlConfiguration(e);
                views.Add(view);
            }
            return views;
        }

        // the inner XML of the XmlConfiguration child, handed to IAcceptXmlConfig; null when absent
        private static string ReadXmlConfiguration(XmlElement e)
        {
            XmlNode config = e.SelectSingleNode("XmlConfiguration");
            return (config == null) ? null : config.InnerXml;
        }

        private static bool IsTrue(XmlElement e, string szName)
        {
            return string.Equals(e.GetAttribute(szName), "true", StringComparison.OrdinalIgnoreCase);
        }

        private static int ToInt(XmlElement e, string szName)
        {
            int nValue;
            int.TryParse(e.GetAttribute(szName), out nValue);
            return nValue;
        }
    }
}
