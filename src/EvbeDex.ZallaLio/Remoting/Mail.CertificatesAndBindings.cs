using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using EvbeDex.ZallaLio.MailStore;
using global::ZallaLio.Config.Bindings;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail
    {
        /// <summary>
        /// Checks a port's certificate file as the service would load it: FileNotFound when the
        /// file is missing on this machine, NotValid when it is no certificate or the password does
        /// not open it, else Passed.
        /// </summary>
        public CertificateTestResult VerifyCertificate(string sessionStr, string certificatePath, string password)
        {
            CheckSession(sessionStr);
            if (string.IsNullOrEmpty(certificatePath) || !File.Exists(certificatePath))
                return CertificateTestResult.FileNotFound;
            try
            {
                using (X509Certificate2 certificate = string.IsNullOrEmpty(password) ? new X509Certificate2(certificatePath) : new X509Certificate2(certificatePath, password))
                    return certificate.RawData != null && certificate.RawData.Length > 0 ? CertificateTestResult.Passed : CertificateTestResult.NotValid;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return CertificateTestResult.NotValid;
            }
        }

        /// <summary>
        /// Fills in the addresses of this machine's network interfaces.
        /// </summary>
        private static void BindingsAddAddresses(IPBindingManager bindings)
        {
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                    foreach (UnicastIPAddressInformation unicast in nic.GetIPProperties().UnicastAddresses)
                        if (!bindings.AvailableAddresses.Contains(unicast.Address))
                            bindings.AvailableAddresses.Add(unicast.Address);
            }
            catch (NetworkInformationException)
            {
            }
        }

        /// <summary>
        /// Lists the port (by UID) among those bound on the IP address; nothing for one that does
        /// not parse, as nothing listens there.
        /// </summary>
        private static void BindingsAddOnIP(IPBindingManager bindings, string ip, string uid)
        {
            IPAddress parsed;
            if (!IPAddress.TryParse(ip, out parsed))
                return;
            IPBindingInfo info = bindings.BindingInfo.Find(b => b.IPAddress == ip);
            if (info == null)
            {
                info = new IPBindingInfo { IPAddress = ip };
                bindings.BindingInfo.Add(info);
            }
            if (!info.Items.Contains(uid))
                info.Items.Add(uid);
        }
    }
}
