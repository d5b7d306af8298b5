/*
 * Sends a CSV listing of every domain, with its name and localized active or inactive status, to
 * the browser as soon as the page loads.
 */
using System;
using System.Text;
using ZallaLio.Common;
using EvbeDex.Common;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Files;
using RenbeRix.HelperClasses.Misc;
using BrowserDownload = RenbeRix.HelperClasses.Files.BrowserDownload;
using Utility = RenbeRix.HelperClasses.Misc.Utility;

namespace RenbeRix.SystemAdmin
{
    public class frmDomainsExport : CustomPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ExportCSVAll();
        }

        private void ExportCSVAll()
        {
            try
            {
                var aryDomains = RemoteWrapper.ListDomains(Global.CurrentAdmin);
                // With no domains, no download is started.
                if (aryDomains.Length == 0)
                {
                    return;
                }

                var sb = new StringBuilder();
                foreach (var domain in aryDomains)
                {
                    // Each line is the name, a comma and the status text; names are written
                    // without quoting.
                    var str = $"{domain.Name},{GetStatus(domain.IsEnabled)}{Environment.NewLine}";

                    sb.Append(str);
                }

                var bd = new BrowserDownload(Context);
                bd.BrowserSaveAsCsv("domains", sb);
            }
            catch (Exception ex)
            {
                // Any failure while listing or sending is logged and swallowed, so the request
                // ends without an error page.
                Utility.LogError(ex, "Could not export csv file to the browser.");
            }
        }

        private string GetStatus(bool isEnabled) =>
            isEnabled ? ResourceManager.GetGlobalResourceString("@Active") : ResourceManager.GetGlobalResourceString("@Inactive");
    }
}
