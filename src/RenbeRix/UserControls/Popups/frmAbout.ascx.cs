using System;
using EvbeDex;
using ZallaLio.Common.RemoteInterface;
using ZallaLio.Common.RemoteInterface.DataClasses;
using ZallaLio.Config;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.Common;
using EvbeDex.Common;
using RenbeRix.HelperClasses;
using ZallaLio;

namespace RenbeRix.UserControls.Popups
{
    public class frmAbout : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClose;
        protected System.Web.UI.WebControls.Literal ProductName;
        protected System.Web.UI.WebControls.Literal ProductVersion;
        protected System.Web.UI.WebControls.Literal CopyrightInfo;
        protected System.Web.UI.WebControls.Literal RightsInfo;
        protected System.Web.UI.WebControls.Literal aboutDisclaimer;

        #region Page_Load
        /// <summary>
        /// Handles the Page's Load event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = RenbeRix.HelperClasses.GlobalStrings.AboutThisProduct;

            this.ProductName.Text = RenbeRix.HelperClasses.CustomMailPage.ApplicationFriendlyName;
            // ApplicationVersion comes from the CustomPage base class, and "Version " is prefixed
            // here.
            this.ProductVersion.Text = "Version " + this.ApplicationVersion;
            this.CopyrightInfo.Text = "Copyright " + EvbeDex.Common.ResourceManager.CopyrightHtml;
            this.RightsInfo.Text = "All rights reserved.";
            this.aboutDisclaimer.Text = "This software is protected by copyright law. Unauthorized reproduction or distribution of this software, or any portion thereof, may result in severe civil and criminal penalties, and will be prosecuted to the maximum extent possible under the law.";
        }
        #endregion
    }
}
