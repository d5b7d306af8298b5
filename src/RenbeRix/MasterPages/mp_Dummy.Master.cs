/*
 * Master page code-behind that only declares the form and the content placeholders its markup
 * defines, with an empty load handler.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RenbeRix.MasterPages
{
    public class Dummy : System.Web.UI.MasterPage
    {
        /// <summary>
        /// These protected fields are filled by ASP.NET from the markup controls with the same IDs,
        /// so a rename must be matched in the markup.
        /// </summary>
        protected HtmlForm form1;
        protected ContentPlaceHolder Scripts;
        protected ContentPlaceHolder BPH;
        protected ContentPlaceHolder BrPH;
        protected ContentPlaceHolder BrPH2;
        protected ContentPlaceHolder SPH;
        protected ContentPlaceHolder ShPH;
        protected ContentPlaceHolder TPH;
        protected ContentPlaceHolder NavPH;
        protected ContentPlaceHolder CntPH;
        protected ContentPlaceHolder FPH;
        protected ContentPlaceHolder MPH;
        protected ContentPlaceHolder OMPH;
        protected ContentPlaceHolder M2PH;
        protected ContentPlaceHolder helpLink;
        protected ContentPlaceHolder LPH;
        protected ContentPlaceHolder TitleBar;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
