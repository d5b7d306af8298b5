/*
 * On first load, fetches the sync products from a remote product-info web service, passing the
 * current edition, full version and license key, and renders them as an HTML table. Each product's
 * name=value variables are scanned for a download URL and a more-info URL. These become sanitized
 * links, and product names are HTML-encoded. The finished table is added as one literal to the
 * tdProducts cell. Any exception during the fetch or build sets ResultFailure to a localized
 * connection error instead, and since the table is added last, no partial table appears.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using RenbeRix.HelperClasses;
using RenbeRix.Licensing;
using RenbeRix.ProductInfo;
using EvbeDex.Common;

using System.Text;

namespace RenbeRix.Main
{
	using Licensing = RenbeRix.Licensing.Licensing;

	/// <summary>
	/// frmSyncTool lists the sync products available for download
	/// </summary>
	public class frmSyncTool : CustomPage 
	{
		protected Label SplashLabel;
		protected Label DownloadLabel1;
		protected Label DownloadLabel2;
		protected Label DownloadLabel3;
		protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle2;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel11;
		protected HtmlTable DetailsTable;
		protected HtmlTable Table1;
		protected HtmlTableCell tdProducts;

		public frmSyncTool()
		{
			SkinPart = "Standard";
		}

		private void Page_Load(object sender, System.EventArgs e)
        {
            //DO NOT CHANGE THESE STRINGS!  THE WEB SERVICE USES THEM
            if (IsPostBack == false)
            {
                try
                {
                    Globalizedlabel11.Text = string.Format(PageString("Blurb"), ApplicationFriendlyName);

                    //Get Products we need to sync
                    ProductInfo.ProductInfo pInfo = new RenbeRix.ProductInfo.ProductInfo();
                    pInfo.Url = "http://www.productinfo.example/billing/services/ProductInfo.asmx";
                    string currLicenseKey = Licensing.CurrentLicenseKey;

                    // Stays empty when the key is not free and the functionality is neither
                    // Enterprise nor Professional, so the service receives "sm.edition=" with no
                    // value.
                    string currEdition = "";
                    if (Licensing.IsFreeKey(currLicenseKey))
                        currEdition = "FREE";
                    else
                    {
                        switch (Licensing.Functionality)
                        {
                            case FunctionalityKeyType.Enterprise:
                                currEdition = "ENT";
                                break;
                            case FunctionalityKeyType.Professional:
                                currEdition = "PRO";
                                break;
                        }
                    }

                    string version = ApplicationFullVersion;
                    // The service filters on these three "name=value" strings, so their keys must
                    // match what it expects.
                    ProductInfo.MasterProductInfoEx[] prodInfo = pInfo.GetZallaLioSyncProductsEx(new string[] { string.Format("sm.edition={0}", currEdition),
                        string.Format("sm.version={0}", version), string.Format("sm.licenseKey={0}", currLicenseKey) });

                    StringBuilder tableBuilder = new StringBuilder();
                    tableBuilder.Append("<table class=\"settingscontent\">");
                    string downloadLink;
                    string moreInfoLink;
                    string linkText;
                    string moreInfoText;

                    foreach (MasterProductInfoEx info in prodInfo)
                    {
                        // Both links are reset for each product, so a product without a URL
                        // variable gets "#" rather than the previous product's link.
                        downloadLink = "#";
                        moreInfoLink = "#";
                        // Parse by variables
                        ParseProductVariables(info.Variables, ref downloadLink, ref moreInfoLink);
                        // Product names and URLs from the remote service are HTML-encoded before
                        // being inserted into the HTML; a URL with a script scheme becomes "#".
                        linkText = string.Format("<a href=\"{0}\">{1}</a>", EvbeDex.Common.XSS.XSSHelper.SanitizeForAHref(downloadLink), PageString("Download"));
                        // A named target makes every more-info link open in the same browser
                        // window.
                        moreInfoText = string.Format("<a href=\"{0}\" target=\"moreInfoWindow\">{1}</a>", EvbeDex.Common.XSS.XSSHelper.SanitizeForAHref(moreInfoLink), PageString("MoreInfo"));

                        tableBuilder.AppendFormat("<tr><td>{0}&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td><td>{1}&nbsp;&nbsp;</td><td>{2}</td></tr>",
                            HttpUtility.HtmlEncode(info.ProductName), linkText, moreInfoText);
                    }
                    tableBuilder.Append("</table>");
                    tdProducts.Controls.Add(new LiteralControl(tableBuilder.ToString()));
                }
                catch
                {
                    // Every exception is swallowed here, including parse errors from
                    // ParseProductVariables.
                    ResultFailure = PageString("Error_UnableToConnectToWebService");
                }
            }
		}

        /// <summary>
        /// Parses the product variables and returns the downloadLink, and moreInfoURl
        /// </summary>
        private void ParseProductVariables(string[] prodVars, ref string downloadLink, ref string moreInfoLink)
        {
            foreach (string str in prodVars)
            {
                // Only the first '=' splits the entry, so a value may itself contain '='. An entry
                // with no '=' gives -1, and Substring then throws.
                int equalIdx = str.IndexOf("=");
                // The name is lower-cased, so matching is case-insensitive: "Download.URL=x" sets
                // the download link to "x". The value keeps its case. A later duplicate overwrites
                // an earlier one.
                string name = str.Substring(0, equalIdx).ToLower();
                string val = str.Substring(equalIdx + 1);
                switch (name)
                {
                    case "download.url":
                        downloadLink = val;
                        break;
                    case "moreinfo.url":
                        moreInfoLink = val;
                        break;
                    default:
                        break;
                }
            }
        }
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so Page_Load is attached before any
			// Load event fires.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
