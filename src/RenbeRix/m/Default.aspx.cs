/*
 * Permanently redirects every request to Mobile/Login.aspx under the application's virtual path
 * and ends the response.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Web;

namespace RenbeRix.m
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Status = "301 Moved Permanently";
            Response.AddHeader("Location", WebPath.VirtualAppPath + "Mobile/Login.aspx");
            Response.End();
        }
    }
}
