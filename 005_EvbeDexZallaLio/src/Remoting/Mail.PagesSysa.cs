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
        /// Fills in the addresses of this machine's network interfaces, and per IP address the
        /// ports bound on it (as MailServer.LoadEndPoints binds them): each domain's ports on its
        /// server IP, each SSL setting's ports on its IP. UIDs are those GetBindingInfo gives.
        /// </summary>
        private void BindingsAddAddresses(IPBindingManager bindings)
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

            foreach (Domain domain in mailman.DomainsArr)
            {
                DomainSettings settings = domain.settings;
                BindingsAddOnIP(bindings, settings.serverIP, IPBindingType.SMTP, settings.smtpPort);
                if (settings.altSmtpPortEnabled && settings.altSmtpPort > 0)
                    BindingsAddOnIP(bindings, settings.serverIP, IPBindingType.SMTP, settings.altSmtpPort);
                BindingsAddOnIP(bindings, settings.serverIP, IPBindingType.POP, settings.popPort);
                BindingsAddOnIP(bindings, settings.serverIP, IPBindingType.IMAP, settings.imapPort);
                BindingsAddOnIP(bindings, settings.serverIP, IPBindingType.LDAP, settings.ldapPort);
            }
            foreach (global::ZallaLio.Config.SSLSetting ssl in mailman.settings.ServerSettings.sslSettings.settings)
            {
                BindingsAddOnIP(bindings, ssl.IP, IPBindingType.SMTP, ssl.SMTP);
                BindingsAddOnIP(bindings, ssl.IP, IPBindingType.POP, ssl.POP);
                BindingsAddOnIP(bindings, ssl.IP, IPBindingType.IMAP, ssl.IMAP);
            }
        }

        private static void BindingsAddOnIP(IPBindingManager bindings, string ip, IPBindingType type, int port)
        {
            if (port <= 0 || string.IsNullOrEmpty(ip))
                return;
            string uid = (type + "-" + port).ToLowerInvariant();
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
