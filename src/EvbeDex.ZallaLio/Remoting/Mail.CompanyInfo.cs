using System;
using System.IO;
using System.Xml.Serialization;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The login page's company information: the server's in companyInfo.xml beside mailConfig.xml,
    /// a domain's in companyInfo.xml of the domain's folder. A domain without its own shows the
    /// server's.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// For the login page of the host (a domain name, port allowed): the login area's HTML
        /// when it is to be shown, and the page's extra CSS (the information holds none).
        /// </summary>
        public string[] GetLoginPageCompanyHTML(string domain)
        {
            CompanyInfo info = GetCompanyInfo(domain);
            return new string[] { info.ShowLoginAreaHTML ? info.HTMLDisplayBadge : "", "" };
        }

        /// <summary>
        /// The help link's HTML (empty when it isn't enabled) and whether it opens a new window.
        /// </summary>
        public string[] GetCompanyHelpLink(string domain)
        {
            CompanyInfo info = GetCompanyInfo(domain);
            if (!info.CustomHelpLinkEnabled || string.IsNullOrEmpty(info.CustomHelpLink))
                return new string[] { "", "false" };
            string text = string.IsNullOrEmpty(info.CustomHelpText) ? info.CustomHelpLink : info.CustomHelpText;
            return new string[] { "<a href=\"" + info.CustomHelpLink + "\" target=\"_blank\">" + text + "</a>", "true" };
        }

        /// <summary>
        /// The domain's information, else the server's; all empty when neither was saved.
        /// </summary>
        public CompanyInfo GetCompanyInfo(string domain)
        {
            string path = CompanyInfoPath(domain);
            if (path == null || !File.Exists(path))
                path = CompanyInfoPath(null);
            if (!File.Exists(path))
                return new CompanyInfo();
            using (FileStream stream = File.OpenRead(path))
                return (CompanyInfo)new XmlSerializer(typeof(CompanyInfo)).Deserialize(stream);
        }

        /// <summary>
        /// Saves the domain's information (the server's when domain is empty, as for the system
        /// administrator).
        /// </summary>
        public void SetCompanyInfo(string sessionStr, string domain, CompanyInfo companyInfo)
        {
            CheckSession(sessionStr);
            string path = string.IsNullOrEmpty(domain) ? CompanyInfoPath(null) : CompanyInfoPath(domain);
            if (path == null)
                throw new ArgumentException("Domain not found: " + domain);
            using (FileStream stream = File.Create(path))
                new XmlSerializer(typeof(CompanyInfo)).Serialize(stream, companyInfo);
        }

        /// <summary>
        /// The file of the domain (a host's port dropped; null when there is no such domain), or
        /// the server's when domain is null.
        /// </summary>
        private static string CompanyInfoPath(string domain)
        {
            if (domain == null)
                return Path.Combine(DataManager.mailRootPath, "companyInfo.xml");
            Domain found;
            if (!mailman.GetDomain(domain.Split(':')[0], out found))
                return null;
            return Path.Combine(found.directory, "companyInfo.xml");
        }
    }
}
