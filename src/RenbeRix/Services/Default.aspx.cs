/*
 * Builds the web services documentation page. On every load it fills three literals: two with
 * markup generated from the services in the executing assembly under the site's Services/ path,
 * and one with a note chosen by host.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using EvbeDex.Web.Utility;
using EvbeDex.Web;

namespace RenbeRix.Services
{
    /// <summary>
    /// This is the Web Services Documentation page
    /// </summary>
    public class Default : System.Web.UI.Page
    {
        protected Literal NoteText;
        protected Literal txtTabs;
        protected Literal txtDescription;

        protected void Page_Load(object sender, EventArgs e)
        {
            // View state is off because this text is regenerated on every load, so nothing has to
            // survive a postback.
            txtDescription.EnableViewState = false;
            txtDescription.Text = WebServiceDocumentation.GenerateV2Documentation(Assembly.GetExecutingAssembly(), WebPath.HttpAbsoluteRootPath + "Services/");

            txtTabs.EnableViewState = false;
            txtTabs.Text = WebServiceDocumentation.GenerateV2Tabs(Assembly.GetExecutingAssembly(), WebPath.HttpAbsoluteRootPath + "Services/");

            // A root path containing the vendor domain fragment gets the longer note with a sales
            // contact link. Every other host gets the generic note.
            NoteText.Text = WebPath.HttpAbsoluteRootPath.ContainsInvariantSafe(".mailvendor.example") ? "<p>Web Services Documentation is version specific and may include services that have not been released to the public yet or are not available in the version you are using. For the most accurate information, log into your installation as the System Administrator and review the documentation contained in the Settings area. If you have any additional questions, please contact the sales department by emailing <a href='mailto:sales@mailvendor.example'>sales@mailvendor.example</a>.</p>" : "<p>Web Services Documentation is version specific, and different installations of this product may offer different functionality.</p>";

        }
    }
}
