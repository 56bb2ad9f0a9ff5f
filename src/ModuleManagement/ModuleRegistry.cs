using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;

namespace ModuleManagement
{
    //-----------------------------------------------------------------------------
    // CLASS:	ModuleRegistry
    //-----------------------------------------------------------------------------
    /// <summary>
    /// The ModuleRegistry class is the main class for the module(enginer,probe,view) registration and find.
    /// </summary>
    public class ModuleRegistry
    {
        private ModuleItemsCollection ModuleItems;
        private ArrayList m_alFilters;
        private FileInfo[] m_aFileInfo;
        private String m_szModuleDirectory;
        //-------------------------------------------------------------------------
        // ModuleRegistry::ModuleRegistry
        //-------------------------------------------------------------------------
        /// <summary>
        /// Constructor.  Initializes a newly created instance of the ModuleRegistry class.
        /// </summary>
        // Defined in file: ModuleRegistry.cs

        public ModuleRegistry()
        {
            ModuleItems = new ModuleItemsCollection();
            m_alFilters = new ArrayList();
            m_szModuleDirectory = String.Empty;
        }
        //-------------------------------------------------------------------------
        // ModuleRegistry::ModuleDirectory
        //-------------------------------------------------------------------------
        /// <summary>
        /// The encapsulated backing field for the ModuleDirectory property.
        /// <para>
        /// If the backing field value is empty:
        /// </para>
        /// <para>
        /// 1.) Then returns the directory of the executable.
        /// </para>
        /// <para>
        /// If the backing field value is NOT empty:
        /// </para>
        /// <para>
        /// 1.) Then returns the value of the backing field.
        /// </para>
        /// </summary>
        // Defined in file: ModuleRegistry.cs
        /// <value>
        /// The directory containing the list of loadable modules.
        /// </value>

        public String ModuleDirectory
        {
            get
            {
                // The first read with nothing set caches the executable's folder plus a trailing
                // backslash, so later reads keep that value.
                if (m_szModuleDirectory.Length == 0)
                {
                    String szPath = ExecutablePath;
                    m_szModuleDirectory = szPath + Path.DirectorySeparatorChar;
                }
                return m_szModuleDirectory;
            }
            set
            {
                m_szModuleDirectory = value;
                m_aFileInfo = null;
            }
        }
        //-------------------------------------------------------------------------
        // ModuleRegistry::Modules
        //-------------------------------------------------------------------------
        /// <summary>
        /// The encapsulated backing field for the Modules property.
        /// </summary>
        // Defined in file: ModuleRegistry.cs
        /// <value>
        /// The collection of modules available as loadable modules.
        /// </value>

        public ModuleItemsCollection Modules { get { return ModuleItems; } }

        /// <summary>
        /// A fresh GUID string on each call; it has no link to module IDs in the registry.
        /// </summary>
        public String NewUniqueID()
        {
            return Guid.NewGuid().ToString();
        }

        //-------------------------------------------------------------------------
        // ModuleRegistry::ExecutablePath
        //-------------------------------------------------------------------------
        /// <summary>
        /// The encapsulated backing field for the ExecutablePath property.
        /// <para>
        /// If no path separator can be found assume the executable path is '.\'.
        /// </para>
        /// </summary>
        // Defined in file: ModuleRegistry.cs
        /// <value>
        /// The execution location of the current executable run.
        /// </value>

        public String ExecutablePath
        {
            get
            {
                String szSplitChar = Path.DirectorySeparatorChar.ToString();
                String szPath = Application.ExecutablePath.ToString();
                int nWindowLocation = -1;
                // Finds the last backslash; everything from it on, the file name, is cut off.
                // Example: C:\App\x.exe gives C:\App.
                for (int i = 0; i < szPath.Length; i++)
                {
                    String szCompare = szPath[i].ToString();
                    if (szSplitChar == szCompare)
                        nWindowLocation = i;
                }
                if (nWindowLocation >= 0)
                {
                    int nSize = szPath.Length - nWindowLocation;
                    szPath = szPath.Remove(nWindowLocation, nSize);
                }
                else
                {
                    // With no backslash the result already ends in one, so ModuleDirectory then
                    // yields ".\\" with a doubled separator.
                    szPath = @".\";
                }
                return szPath;
            }
        }
        //-------------------------------------------------------------------------
        // ModuleRegistry::RefreshData
        //-------------------------------------------------------------------------
        /// <summary>
        /// Perform the registration of the available loadable modules.
        /// <para>
        /// 1.) Clear the collection of modules available.
        /// </para>
        /// <para>
        /// 2.) Search the module directory for loadable DLLs of type PELMEMEX.
        /// </para>
        /// <para>
        /// 3.) AnalyzeAssembly - Perform the assembly analysis for each of the loadable DLLs.
        /// </para>
        /// </summary>
        // Defined in file: ModuleRegistry.cs
        /// <returns>
        /// Returns true if the registration of the available modules was successful.
        /// </returns>

        public bool RefreshData()
        {
            // Clearing first means the modules are rebuilt from scratch, and a DLL that now fails
            // to load simply drops out.
            ModuleItems.Clear();
            // The file list is cached after the first scan, so DLLs added to the folder later are
            // not seen; setting ModuleDirectory clears the cache so the next call rescans.
            if (m_aFileInfo == null)
            {
                DirectoryInfo info = new DirectoryInfo(ModuleDirectory);
                if (info.Exists)
                {
                    // Windows file matching here is case-insensitive, so pelmemex.foo.dll also
                    // matches.
                    m_aFileInfo = Array.FindAll(info.GetFiles("*.*"), f => f.Name.StartsWith("PELMEMEX.", StringComparison.OrdinalIgnoreCase) && f.Name.EndsWith(".DLL", StringComparison.OrdinalIgnoreCase));
                }
                else
                    return false;
            }
            if (m_aFileInfo != null)
            {
                foreach (FileInfo file in m_aFileInfo)
                {
                    String szFilename = ModuleDirectory + file.Name;
                    AnalyzeAssembly(szFilename);
                }
            }
            // Returns true even if every DLL failed to load; false means only that the directory
            // is missing.
            return true;
        }
        //-------------------------------------------------------------------------
        // ModuleRegistry::GetEnumerator
        //-------------------------------------------------------------------------
        /// <summary>
        /// Return an enumerated collection of ModuleItem(s).
        /// <para>
        /// 1.) Refresh the available modules.
        /// </para>
        /// <para>
        /// 2.) Create and return a reference to the ModuleEnumerator class.
        /// </para>
        /// </summary>
        // Defined in file: ModuleRegistry.cs
        /// <returns>
        /// Return an enumerated collection of ModuleItem(s).
        /// </returns>

        public virtual IEnumerator GetEnumerator()
        {
            // Every enumeration rescans and reloads all modules, so enumerating inside a loop
            // repeats that work each time.
            RefreshData();
            return new ModuleEnumerator(ModuleItems);
        }

        public void ClearFilters() { m_alFilters.Clear(); }
        public void AddFilter(ModuleFilterType filterType, object filterValue)
        {
            ModuleLocatorFilter modFilter = new ModuleLocatorFilter();
            modFilter.Type = filterType;
            modFilter.Value = filterValue;
            m_alFilters.Add(modFilter);
        }
        public int ModuleCount { get { return Modules.Count; } }
        /// <summary>
        /// GetTargetModuleItem returns first matching ModuleItem from our ModuleItems collection
        /// Iterates and tests each item to see if it matches everything in our filter collection
        /// </summary>
        /// <returns></returns>
        public ModuleItem GetTargetModuleItem()
        {
            ModuleItem ret = null;
            // Result depends on the current filters; RefreshData or enumeration must have filled
            // ModuleItems first, or this returns null.
            if (ModuleItems.Count > 0)
            {
                foreach (ModuleItem modItem in ModuleItems)
                {
                    if (MatchesFilter(modItem))
                    {
                        ret = modItem;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Filters are combined with AND, and no filters means every module matches.
        /// </summary>
        private bool MatchesFilter(ModuleItem moduleItem)
        {
            bool match = true;
            if (m_alFilters.Count == 0)
                return true;
            System.Collections.IEnumerator enmr = m_alFilters.GetEnumerator();
            while (enmr.MoveNext())
            {
                ModuleLocatorFilter modFilt = (ModuleLocatorFilter)enmr.Current;
                // Each filter's Value must be of the type its case casts to, or an
                // InvalidCastException is thrown.
                switch (modFilt.Type)
                {
                    case ModuleFilterType.Product:
                        string filtProdVal = (string)modFilt.Value;
                        if (String.Compare(filtProdVal, moduleItem.Product, true, Thread.CurrentThread.CurrentCulture) != 0)
                            match = false;
                        break;
                    case ModuleFilterType.ModuleType:
                        ModuleType filtModTypeVal = (ModuleType)modFilt.Value;
                        if (moduleItem.ModuleType != filtModTypeVal)
                            match = false;
                        break;
                    case ModuleFilterType.Name:
                        string filtNameVal = (string)modFilt.Value;
                        if (String.Compare(filtNameVal, moduleItem.Name, true, Thread.CurrentThread.CurrentCulture) != 0)
                            match = false;
                        break;
                    // A module matches only when Container equals the filter value.
                    case ModuleFilterType.Container:
                        bool filtContVal = (bool)modFilt.Value;
                        if (moduleItem.Container != filtContVal)
                            match = false;
                        break;
                    case ModuleFilterType.ID:
                        string filtIDVal = (string)modFilt.Value;
                        if (String.Compare(filtIDVal, moduleItem.ID, true, Thread.CurrentThread.CurrentCulture) != 0)
                            match = false;
                        break;
                    case ModuleFilterType.Children:
                        string filtChildVal = (string)modFilt.Value;
                        bool matchChild = false;
                        // Passes when any child name equals the filter value, ignoring case.
                        foreach (string str in moduleItem.Children)
                        {
                            if (String.Compare(filtChildVal, str, true, Thread.CurrentThread.CurrentCulture) == 0)
                                matchChild = true;
                        }
                        if (!matchChild)
                            match = false;
                        break;
                    case ModuleFilterType.Association:
                        string filtAssociationVal = (string)modFilt.Value;
                        if (String.Compare(filtAssociationVal, moduleItem.AssociationID, true, Thread.CurrentThread.CurrentCulture) != 0)
                            match = false;
                        break;
                }
                if (!match) return match;
            }
            return match;
        }

        //-------------------------------------------------------------------------
        // ModuleRegistry::AnalyzeAssembly
        //-------------------------------------------------------------------------
        /// <summary>
        /// Analyze the given DLL for loadable module identification attributes.
        /// <para>
        /// For every type carrying a ModuleIdentityAttribute:
        /// </para>
        /// <para>
        /// 1.) Collect the parents from its ModuleParentAttribute(s).
        /// </para>
        /// <para>
        /// 2.) Check for the ModuleContainerAttribute class.
        /// </para>
        /// <para>
        /// 3.) Read the ModuleAssociationAttribute class.
        /// </para>
        /// <para>
        /// 4.) Add the loadable module to the collection of modules.
        /// </para>
        /// </summary>
        // Defined in file: ModuleRegistry.cs
        /// <param name="szAssembly">
        /// The executable name to analyze as a loadable module.
        /// </param>
        private void AnalyzeAssembly(String szAssembly)
        {
            Assembly a = null;
            try
            {
                a = Assembly.LoadFrom(szAssembly);
                if (a != null)
                {
                    // GetTypes throws ReflectionTypeLoadException if any type cannot load; the
                    // catch below then skips the whole DLL, including types that would have
                    // loaded.
                    Type[] types = a.GetTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        MemberInfo mi = types[i];
                        if (mi != null)
                        {
                            Object[] moduleIdentityAttrs = mi.GetCustomAttributes(typeof(ModuleIdentityAttribute), false);
                            int nRecords = moduleIdentityAttrs.GetLength(0);
                            if (nRecords > 0)
                            {
                                // Only the first identity attribute is used if several are
                                // present.
                                ModuleIdentityAttribute moduleIdentity = (ModuleIdentityAttribute)moduleIdentityAttrs[0];
                                System.Collections.Specialized.StringCollection parents = new System.Collections.Specialized.StringCollection();
                                moduleIdentityAttrs = mi.GetCustomAttributes(typeof(ModuleParentAttribute), false);
                                nRecords = moduleIdentityAttrs.GetLength(0);
                                if (nRecords > 0)
                                {
                                    foreach (Object o in moduleIdentityAttrs)
                                    {
                                        ModuleParentAttribute modParentAttr = (ModuleParentAttribute)o;
                                        // Parent attributes may repeat, and all are kept in
                                        // declaration order.
                                        parents.Add(modParentAttr.Parent);
                                    }
                                }
                                bool isContainer = false;
                                moduleIdentityAttrs = mi.GetCustomAttributes(typeof(ModuleContainerAttribute), false);
                                nRecords = moduleIdentityAttrs.GetLength(0);
                                if (nRecords > 0)
                                {
                                    ModuleContainerAttribute modContainerAttr = (ModuleContainerAttribute)moduleIdentityAttrs[0];
                                    if (modContainerAttr != null)
                                        isContainer = true;
                                }
                                String moduleAssociation = string.Empty;
                                moduleIdentityAttrs = mi.GetCustomAttributes(typeof(ModuleAssociationAttribute), false);
                                nRecords = moduleIdentityAttrs.GetLength(0);
                                if (nRecords > 0)
                                {
                                    ModuleAssociationAttribute modAssociationAttr = (ModuleAssociationAttribute)moduleIdentityAttrs[0];
                                    if (modAssociationAttr != null)
                                        moduleAssociation = modAssociationAttr.ID;
                                }
                                // One ModuleItem per attributed type, so one DLL can add several
                                // modules.
                                ModuleItem modItem = new ModuleItem(moduleIdentity, parents, isContainer, moduleAssociation);
                                modItem.DllName = szAssembly;
                                modItem.ClassType = types[i].ToString();
                                ModuleItems.Add(modItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are written only to the console; in a Windows Forms app this output is
                // usually not visible.
                Console.WriteLine("Can't load {0}.  {1}", szAssembly, ex.Message);
                // The DLL didn't load, so don't add it.
            }
        }
    }
}
