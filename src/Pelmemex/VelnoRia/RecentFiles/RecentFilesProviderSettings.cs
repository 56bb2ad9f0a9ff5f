/*
 * Wraps the single user-scoped RecentFilesListItems value of the .NET application settings system,
 * keyed by the owner component and a settings key, and turns any read or write error into
 * RecentFilesProviderSettingsException.
 */
using System.Configuration;
using System.ComponentModel;
using System;
using System.Collections;

namespace Pelmemex.VelnoRia.RecentFiles
{
    public class RecentFilesProviderSettings : ApplicationSettingsBase
    {
        public RecentFilesProviderSettings(IComponent owner, string settingsKey) : base(owner, settingsKey)
        {
        }

        [UserScopedSetting]
        public ArrayList RecentFilesListItems
        {
            get
            {
                object o = null;

                try
                {
                    o = this["RecentFilesListItems"];

                    // A stored null passes through as null; any other non-ArrayList value throws
                    // InvalidCastException, which the catch wraps.
                    ArrayList a = (ArrayList)o;

                    return a;
                }
                catch (Exception e)
                {
                    throw new RecentFilesProviderSettingsException("RecentFilesListItems deserialization error has occurred", e);
                }
            }

            set
            {
                try
                {
                    // Assigning only changes the in-memory value; it reaches disk when Save is
                    // called.
                    this["RecentFilesListItems"] = value;
                }
                catch (Exception e)
                {
                    throw new RecentFilesProviderSettingsException("RecentFilesListItems setter error has occurred", e);
                }
            }
        }
    }
}
