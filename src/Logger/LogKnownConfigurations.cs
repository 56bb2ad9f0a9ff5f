/*
 * Serializable LogProcessConfiguration presets filled from the running environment: one records
 * the app-domain name, OS version, user and machine, and the other records only the app-domain
 * name.
 */
using System;

namespace Logger
{
    [Serializable]
    public class LogConfigExe : LogProcessConfiguration
    {
        public LogConfigExe()
            :base( AppDomain.CurrentDomain.FriendlyName,  
            Environment.OSVersion.ToString(),
            Environment.UserName, 
            Environment.MachineName)
        {
        }
    }

    [Serializable]
    public class LogConfigAppDomain : LogProcessConfiguration
    {
        public LogConfigAppDomain()
            :base( AppDomain.CurrentDomain.FriendlyName )
        {
        }
    }
}
