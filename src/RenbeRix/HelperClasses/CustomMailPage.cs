using System;
using ZallaLio.RemoteInterface;
using EvbeDex.Web;
using System.Web;
using RenbeRix.HelperClasses.Security;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.Utilities;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.Web.Controls;
using System.Web.UI;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// Extension of CustomPageBase used for pages
    /// in the ZallaLio product
    /// </summary>
    public class CustomMailPage : CustomPageBase
    {
        public bool OverrideOrientation;
        /// <summary>
        /// Whether or not the product has Enterprise functionality.
        /// </summary>
        public static bool HasEnterpriseFunctionality
        {
            get { return LicensingHelper.Details.HasEnterpriseFunctionality; }
        }

        /// <summary>
        /// Friendly application name
        /// </summary>
        public static string ApplicationFriendlyNameShort
        {
            get
            {
                return GlobalStrings.ProductName_Short;
            }
        }

        private static string _applicationFriendlyName = string.Empty;
        /// <summary>
        /// Friendly application name
        /// </summary>
        public static string ApplicationFriendlyName
        {
            get
            {
                if(string.IsNullOrEmpty(_applicationFriendlyName))
                    RefreshApplicationFriendlyName();

                return EvbeDex.Common.ResourceManager.GetGlobalResourceString(_applicationFriendlyName);
            }
        }

        public static string ShortApplicationFriendlyName
        {
            get
            {
                if(string.IsNullOrEmpty(_applicationFriendlyName))
                    RefreshApplicationFriendlyName();

                return EvbeDex.Common.ResourceManager.GetGlobalResourceString(_applicationFriendlyName.Replace("@ProductName", "@ShortProductName"));
            }
        }

        public static void RefreshApplicationFriendlyName()
        {
            try
            {
                _applicationFriendlyName = "@ProductName_Free";
                ZallaLio.RemoteInterface.DataClasses.LicenseData ld = RemoteServers.GetLicenseInfo();
                if (ld.editionType == EvbeDex.LicensingEx.EditionType.Professional)
                    _applicationFriendlyName = "@ProductName_Professional";
                else if (ld.editionType == EvbeDex.LicensingEx.EditionType.Enterprise)
                    _applicationFriendlyName = "@ProductName_Enterprise";
            }
            catch { }

            // let's update the global title if we've got it
            Global.SetApplicationNameAndVersion();
        }

        /// <summary>
        /// Gets the title used in the HTML title header
        /// </summary>
        /// <remarks>Overrides the base function so we get the extended title stuff too</remarks>
        public override string HTMLTitle
        {
            get { return ApplicationTitleString; }
        }

        /// <summary>
        /// Gets the application title string to be used, including proper versioning information
        /// </summary>
        public string ApplicationTitleString
        {
            get
            {
                if (this.Master != null && this.Master.MasterPageFile != null && this.Master.MasterPageFile.ContainsInvariant("innerpopup"))
                    return Title;
                else if (this.Master != null && this.Master.NamingContainer.Page != null && this.Master.NamingContainer.Page.MasterPageFile.ContainsInvariant("innerpopup"))
                    return Title;
                else if (this.Master != null && this.Master.NamingContainer.Page != null && this.Master.NamingContainer.Page.MasterPageFile.ContainsInvariant("inner") && this.Master.NamingContainer.Page.ClientQueryString.Length > 0 && this.Master.NamingContainer.Page.ClientQueryString.ContainsInvariant("popup"))
                    return Title;

                if (string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(GetExtendedTitle()))
                    return ApplicationFriendlyNameShort;
                else
                    return string.Format("{2}{1} - {0}", ApplicationFriendlyNameShort, GetExtendedTitle(), Title);
            }
        }

        private string GetExtendedTitle()
        {
            if (Global.CurrentUser != null && Global.CurrentUser.Domain.HasValue() && Global.IsImpersonating == false)
                return " - " + Global.CurrentUser.Domain;

            return string.Empty;
        }

        /// <summary>
        /// Gets the ZallaLio version from the assembly in string form
        /// </summary>
        public string ApplicationVersion
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
            }
        }

        public string SkinImages
        {
            get
            {
                return WebPath.VirtualSkinPath + Page.Theme + "/Images/";
            }
        }

        /// <summary>
        /// Get the path to the skin
        /// </summary>
        public string SkinPath
        {
            get
            {
                return WebPath.VirtualSkinPath + Page.Theme + "/";
            }
        }

        /// <summary>
        /// Gets the page ID from the page url
        /// </summary>
        /// <returns></returns>
        public virtual string GetPageID()
        {
            string pageId = HttpContext.Current.Request.FilePath.ToLower();
            if (pageId.StartsWith(WebPath.VirtualAppPath.ToLower()) && pageId.Length > WebPath.VirtualAppPath.Length)
                pageId = pageId.Substring(WebPath.VirtualAppPath.Length);
            if (pageId.EndsWith(".aspx") && pageId.Length > 5)
                pageId = pageId.Substring(0, pageId.Length - 5);

            return pageId;
        }

        /// <summary>
        /// Gets the Global Resource string for use in the code
        /// </summary>
        /// <param name="id">resource id</param>
        /// <returns>Global Resource string</returns>
        public string GlobalString(string id)
        {
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(id);
        }

        /// <summary>
        /// Gets the Page Resource string for use in the code
        /// </summary>
        /// <param name="id">resource id</param>
        /// <returns>Page Resource string</returns>
        public string PageString(string id)
        {
            string prefix = "RenbeRix.";
            string className = GetType().BaseType.ToString();
            if (className.StartsWith(prefix))
                className = className.Substring(prefix.Length);

            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(string.Format("{0}_{1}", className, id), string.Format("{0}_", className));
        }
    }
}
