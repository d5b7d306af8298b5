using System;
using System.IO;
using Microsoft.Win32;

namespace EvbeDex.LicensingEx.ControlPanelDetection
{
    /// <summary>
    /// Detects hosting control panels installed on this machine (which make the Lite editions
    /// available), from their registry keys or install folders.
    /// </summary>
    public static class ControlPanelDetection
    {
        public static bool ControlPanelDetected
        {
            get { return Directory.Exists("/usr/local/cpanel") || RegistryKeyExists(@"SOFTWARE\cPanel"); }
        }

        public static bool DotNetPanelDetected
        {
            get { return RegistryKeyExists(@"SOFTWARE\DotNetPanel") || RegistryKeyExists(@"SOFTWARE\WebsitePanel"); }
        }

        public static bool PleskDetected
        {
            get { return Directory.Exists("/usr/local/psa") || RegistryKeyExists(@"SOFTWARE\PLESK\PSA Config\Config"); }
        }

        /// <summary>
        /// Plesk installed as its SMB (small business) edition.
        /// </summary>
        public static bool PleskIsSMB
        {
            get { return PleskDetected && RegistryKeyExists(@"SOFTWARE\PLESK\SMB"); }
        }

        private static bool RegistryKeyExists(string path)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                    return key != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
