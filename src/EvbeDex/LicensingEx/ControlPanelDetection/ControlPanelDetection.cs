using System;
using Microsoft.Win32;

namespace EvbeDex.LicensingEx.ControlPanelDetection
{
    /// <summary>
    /// Detects hosting control panels installed on this machine (which make the Lite editions
    /// available), from their registry keys.
    /// </summary>
    public static class ControlPanelDetection
    {
        public static bool ControlPanelDetected
        {
            get { return RegistryKeyExists(@"SOFTWARE\cPanel"); }
        }

        public static bool DotNetPanelDetected
        {
            get { return RegistryKeyExists(@"SOFTWARE\DotNetPanel") || RegistryKeyExists(@"SOFTWARE\WebsitePanel"); }
        }

        public static bool PleskDetected
        {
            get { return RegistryKeyExists(@"SOFTWARE\PLESK\PSA Config\Config"); }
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
