/*
 * Keeps a bounded list of recent file names and persists it as a user-scoped setting. The list
 * lives in a RecentFilesListItems container, and the settings object is created lazily under
 * SettingsKey. LoadComponentSettings clears the list and refills it from the stored value, or from
 * the previous application version's value when none is stored; SaveComponentSettings writes it
 * back, and Dispose saves when SaveSettings is true. When loading fails, the user is asked whether
 * to continue: Cancel kills the process, while OK deletes this application's per-user settings
 * folders and starts a fresh settings object.
 */
namespace Pelmemex.VelnoRia.RecentFiles
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Maintains a list of recently used files and persists it as user settings.
    /// </summary>
    public class RecentFilesProvider : Component, IPersistComponentSettings
    {
        private int textWidth = 40;
        /// <summary>
        /// Read by the constructor through MaximumItems, so the container always starts with this
        /// default of 10 before any setter runs.
        /// </summary>
        private int maximumItems = 10;

        private RecentFilesListItems recentFilesListItems;

        /// <summary>
        /// False by default; when true, Dispose saves the list.
        /// </summary>
        private bool saveSettings;
        private RecentFilesProviderSettings settings;
        /// <summary>
        /// Used as the key whenever a settings object is created, so a change takes effect only at
        /// the next creation.
        /// </summary>
        private string settingsKey = "RecentFilesProvider.SettingsKey";

        private RecentFilesItemClickEventHandler recentFilesItemClickEventHandler;
        private RecentFilesRemovedEventHandler recentFilesItemRemovedHandler;

        /// <summary>
        /// Initializes a new instance of the RecentFilesProvider class.
        /// </summary>
        public RecentFilesProvider()
        {
            // Create the list container for the recent file list items
            this.recentFilesListItems = new RecentFilesListItems(this.MaximumItems);
        }

        /// <summary>
        /// Initializes a new instance of the RecentFilesProvider class that will be hosted by
        /// the specified component container.
        /// </summary>
        public RecentFilesProvider(IContainer container)
            : this()
        {
            // Registering with the container lets the container's disposal dispose this provider
            // too, which triggers the save in Dispose.
            container.Add(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the RecentFilesProvider and optionally 
        /// releases the managed resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // On the finalizer path nothing is saved and base.Dispose is skipped.
            if (!disposing)
            {
                return;
            }

            if (this.saveSettings)
            {
                // Saved before base.Dispose, which removes the component from its container; after
                // that, DesignMode could no longer report the host's state.
                this.SaveComponentSettings();
            }

            base.Dispose(disposing);
        }

        #region Properties

        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Specifies whether the RecentFilesProvider should persist user settings via IPersistComponentSettings.")]
        public bool SaveSettings
        {
            get { return this.saveSettings; }
            set { this.saveSettings = value; }
        }

        [Category("Appearance")]
        [Description("Gets or sets the maximum number of characters displayed per RecentFiles item.")]
        [DefaultValue(40)]
        public int TextWidth
        {
            get { return this.textWidth; }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("TextWidth cannot be less than zero");
                }

                this.textWidth = value;
            }
        }

        [Category("Appearance")]
        [DefaultValue(10)]
        [Description("Gets or sets the maximum number of RecentFiles items to be displayed.")]
        public int MaximumItems
        {
            get { return this.maximumItems; }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("MaximumItems cannot be less than zero");
                }

                this.maximumItems = value;

                // At design time only the field changes; at run time the new cap is also passed to
                // the container.
                if (!this.DesignMode)
                {
                    this.recentFilesListItems.MaximumItems = this.maximumItems;
                }
            }
        }

        [Category("Behavior")]
        [Description("Specifies the unique group under which RecentFilesProvider's settings are persisted.")]
        [DefaultValue("RecentFilesProvider.SettingsKey")]
        public string SettingsKey
        {
            get { return this.settingsKey; }
            set { this.settingsKey = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ArrayList Filenames
        {
            // Builds a new ArrayList on each call, so editing the returned list does not change
            // the provider.
            get { return new ArrayList(this.recentFilesListItems.ToArray()); }

            set
            {
                // Null is ignored and leaves the current list as it is.
                if (value == null)
                {
                    return;
                }

                this.recentFilesListItems.Clear();
                // ToArray(typeof(string)) throws InvalidCastException for any non-string element,
                // and because Clear already ran, the list is then left empty.
                this.recentFilesListItems.AddRange((string[])value.ToArray(typeof(string)));
            }
        }

        [Browsable(false)]
        public RecentFilesItemClickEventHandler RecentFilesItemClickEventHandler
        {
            get { return this.recentFilesItemClickEventHandler; }
            set { this.recentFilesItemClickEventHandler = value; }
        }

        [Browsable(false)]
        public RecentFilesRemovedEventHandler RecentFilesItemRemovedHandler
        {
            get { return this.recentFilesItemRemovedHandler; }
            set { this.recentFilesItemRemovedHandler = value; }
        }

        #endregion

        #region IPersistComponentSettings Members

        public void LoadComponentSettings()
        {
            if (this.DesignMode)
            {
                return;
            }

            // Cleared first, so paths that find nothing to load, or that fail before adding, end
            // with an empty list.
            this.recentFilesListItems.Clear();

            try
            {
                // A null value means nothing is stored for the current application version, so the
                // value saved by the previous version is read instead.
                if (this.Settings.RecentFilesListItems == null)
                {
                    object value = this.Settings.GetPreviousVersion("RecentFilesListItems");

                    if (value != null)
                    {
                        // A previous value that is not an ArrayList throws here and ends in the
                        // general catch, which offers the reset.
                        ArrayList filenames = (ArrayList)value;

                        if (filenames != null && (filenames.Count > 0))
                        {
                            this.recentFilesListItems.AddRange((string[])filenames.ToArray(typeof(string)));
                        }
                    }
                }
                else
                {
                    this.recentFilesListItems.AddRange((string[])this.Settings.RecentFilesListItems.ToArray(typeof(string)));
                }
            }
            catch (RecentFilesProviderSettingsException)
            {
                // Both this catch and the general one below lead to the same reset prompt; only
                // NotImplementedException skips it.
                this.ResetUserConfigurationFile();
            }
            catch (NotImplementedException)
            {
                // Mono has no GetPreviousVersion, so there is no earlier list to take over.
            }
            catch (Exception)
            {
                this.ResetUserConfigurationFile();
            }
        }

        public void SaveComponentSettings()
        {
            if (this.DesignMode)
            {
                return;
            }

            try
            {
                this.Settings.RecentFilesListItems = new ArrayList(this.recentFilesListItems.ToArray());
                // Every failure from the setter or Save is swallowed, so a failed save gives the
                // caller no sign.
                this.Settings.Save();
            }
            catch (RecentFilesProviderSettingsException)
            {
            }
            catch
            {
            }
        }

        public void ResetComponentSettings()
        {
            if (this.DesignMode)
            {
                return;
            }

            try
            {
                // Reset failures are swallowed, and the list is reloaded either way, so the
                // in-memory list reflects whatever the settings hold afterward.
                this.Settings.Reset();
            }
            catch (RecentFilesProviderSettingsException)
            {
            }
            catch
            {
            }

            this.LoadComponentSettings();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Deletes files first, then recurses into each subfolder, then removes the folder itself,
        /// because Directory.Delete without the recursive flag only removes an empty folder. Any IO
        /// or access error propagates to the caller.
        /// </summary>
        private void RemoveDirectory(string directory)
        {
            string[] files = Directory.GetFiles(directory);

            foreach (string file in files)
            {
                File.Delete(file);
            }

            string[] dirs = Directory.GetDirectories(directory);

            foreach (string dir in dirs)
            {
                RemoveDirectory(dir);
            }

            Directory.Delete(directory);
        }

        /// <summary>
        /// Climbs parent folders until it reaches one named "Pelmemex"; if none is found the climb
        /// ends at the root, where GetDirectoryName returns null, and that null is returned.
        /// </summary>
        private string GetCompanyDirectory(string directory)
        {
            string companyDirectory = string.Empty;
            string company = "Pelmemex";

            // We need to keep recursing up the directory tree until we find the company directory.
            // Once we find a company directory (i.e. Pelmemex), we will then delete all of our 
            // config files for the application.
            if (!string.IsNullOrEmpty(directory) && (Path.GetFileName(directory) != company)) // Can't rely on just empty as we hit C:\ which has nothing below it
            {
                // Example: from C:\Data\Pelmemex\App\1.0 the climb goes to C:\Data\Pelmemex\App,
                // then to C:\Data\Pelmemex, whose last segment matches and is returned.
                string dir = Path.GetDirectoryName(directory);
                companyDirectory = GetCompanyDirectory(dir);
            }
            else
            {
                companyDirectory = directory;
            }

            return companyDirectory;
        }

        private void RemoveCorruptedUserConfig()
        {
            string appDataPath = Application.LocalUserAppDataPath;

            // If no Pelmemex folder exists, dir is null and GetDirectories throws
            // ArgumentNullException, which the caller's catch swallows, so nothing is deleted.
            string dir = GetCompanyDirectory(appDataPath);
            // User settings live in <company>/<FriendlyName>_<evidence>_<hash>/ (.NET adds a
            // version folder below it, Mono keeps user.config in it directly). Only this
            // application's folders are deleted, so all its versions lose their user settings.
            foreach (string configDir in Directory.GetDirectories(dir, AppDomain.CurrentDomain.FriendlyName + "_*"))
            {
                RemoveDirectory(configDir);
            }
        }

        private void ResetUserConfigurationFile()
        {
            string message = "The recent files list is corrupted!\n" + "Do you want to purge the list and continue running the application?";

            DialogResult result = MessageBox.Show(message, "Warning", MessageBoxButtons.OKCancel);

            if (result == DialogResult.Cancel)
            {
                // Cancel ends the process at once, so no Dispose-time save or other cleanup runs.
                Process.GetCurrentProcess().Kill();
            }

            try
            {
                // If deleting throws, the next line is skipped, the old settings object stays, and
                // the error is swallowed.
                this.RemoveCorruptedUserConfig();
                // A new settings object drops any values cached by the old one. The list is not
                // reloaded here, so when this runs from LoadComponentSettings the list stays empty
                // until files are added.
                this.settings = new RecentFilesProviderSettings(this, this.settingsKey);
            }
            catch
            {
            }
        }

        #endregion

        #region Private Property

        private RecentFilesProviderSettings Settings
        {
            get
            {
                // Created on first use with the current SettingsKey, so SettingsKey must be set
                // before loading or saving.
                if (this.settings == null)
                {
                    this.settings = new RecentFilesProviderSettings(this, this.settingsKey);
                }

                return this.settings;
            }
        }

        #endregion

        #region Public Methods

        public void Add(string filename)
        {
            // Changes only the in-memory list; nothing is persisted until SaveComponentSettings
            // runs.
            this.recentFilesListItems.Add(filename);
        }

        public void Remove(string filename)
        {
            this.recentFilesListItems.Remove(filename);
        }

        public virtual void OnRecentFilesItemClick(object sender, RecentFilesItemClickEventArgs e)
        {
            this.Add(e.Filename);
        }

        public virtual void OnRecentFilesRemoved(object sender, RecentFilesRemovedEventArgs e)
        {
            this.Remove(e.Filename);
        }

        #endregion
    }
}
