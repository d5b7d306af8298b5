/*
 * Placeholder preview page for when no item is selected; it only sets the page title from the
 * shared string table.
 */
namespace RenbeRix.Main {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using EvbeDex.Web.Controls;
    using RenbeRix.HelperClasses;

    public class frmEmptyPreview : CustomPage {
        protected GlobalizedLabel GlobalizedLabel1;

        protected void Page_Load(object sender, EventArgs e) {
            this.Title = GlobalStrings.NoItemSelected;
        }

    }
}
