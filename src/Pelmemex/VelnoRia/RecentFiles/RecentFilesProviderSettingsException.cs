/*
 * Wraps failures from reading or writing the recent-files setting, keeping the original exception
 * as InnerException.
 */
using System;

namespace Pelmemex.VelnoRia.RecentFiles
{
    public class RecentFilesProviderSettingsException : Exception
    {
        public RecentFilesProviderSettingsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
