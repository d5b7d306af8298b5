/*
 * Master page for split-pane list and preview screens. On load it reads the current user's mail
 * settings to choose the splitter orientation and to decide whether the preview pane exists at
 * all. A content page can force the orientation through OverrideOrientation. It also registers the
 * common style bundles, exposes the section query value and lets pages set the secondary title,
 * hide the filter bar or add the grid service.
 */
using System;
using System.Web;
using RenbeRix;

namespace EvbeDex.MasterPages.V5
{
    public partial class InnerSplit : RenbeRix.HelperClasses.CustomMasterPage
    {
        /// <summary>
        /// Each read fetches the user's mail settings again. The value is true when the user has
        /// the preview turned off.
        /// </summary>
        public bool NoPreview
        {
            get
            {
                return !RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).PreviewUsePreview;
            }
        }

        public bool OverrideOrientation;
        public bool PreviewRight
        {
            get
            {
                return RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).PreviewOnRight;
            }
        }

        public void RegisterSuperHyperGridService()
        {
            this.ScriptManager1.Services.Add(new System.Web.UI.ServiceReference("~/Services/svcSuperHyperGrid.asmx"));
        }
        public void SetSecondaryTitle(string text)
        {
            CustomPageTitle1.SecondaryTitle = text;
        }
        public string CurrentSection
        {
            get
            {
                // Returns an empty string when the section query key is absent, never null.
                return Request.QueryString["section"] ?? "";
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The splitter is horizontal only when the page does not override the orientation and
            // the user prefers the preview on the right. For example, an override of true with
            // PreviewOnRight true gives a vertical split. This fails with InvalidCastException
            // when the page is not a CustomPage.
            OverrideOrientation = ((RenbeRix.HelperClasses.CustomPage)Page).OverrideOrientation;
            Split.Options.IsHorizontal = !OverrideOrientation && this.PreviewRight;
            if (OverrideOrientation)
                Split.Options.IsHorizontal = false;
            else
                Split.Options.IsHorizontal = this.PreviewRight;
            // With the preview disabled, the Frame and SB panes are removed and GP can no longer
            // be resized.
            if (NoPreview)
            {
                Frame.Visible = false;
                SB.Visible = false;
                GP.Resizable = false;
            }
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Common/;FontAwesome;Mail/;HyperControls/");
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Inner/");
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "WebChatMain");
            base.OnLoad(e);
        }

        public void HideFilterBar()
        {
            // This uses a CSS display rule rather than Visible, so the filter bar still renders
            // and client script can show it again.
            FilterBar.Style["display"] = "none";
        }
        protected override void OnPreRender(System.EventArgs e)
        {
            this.ShareInfo.Visible = ((RenbeRix.HelperClasses.CustomPage)Page).ShowShareInfo;
            base.OnPreRender(e);
        }
    }
}
