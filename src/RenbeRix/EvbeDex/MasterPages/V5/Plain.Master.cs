/*
 * Minimal master page that registers only the common style bundle and disables response caching.
 * Its ApplyScrollable property always returns the string "true".
 */
using System;
using System.Web;
using System.Web.UI;
using EvbeDex.Web.Controls;

namespace EvbeDex.MasterPages.V5
{
    public partial class Plain : RenbeRix.HelperClasses.CustomMasterPage
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
           
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Common/;FontAwesome;Mail/;HyperControls/");
            // The no-cache header is set after base.OnLoad, but still before the response is sent.
            Response.CacheControl = "no-cache";

        }

        /// <summary>
        /// This is returned as a string rather than a bool, so markup can write it directly.
        /// </summary>
        public string ApplyScrollable
        {
            get
            {
                return "true";
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
           
            base.OnPreRender(e);
        }
    }
}
