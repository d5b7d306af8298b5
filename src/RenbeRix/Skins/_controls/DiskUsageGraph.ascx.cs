/*
 * Renders a mailbox quota bar for the current user into GraphLabel on every page load. The bar is
 * built only when the enclosing page's skin part is "standard", compared without regard to case.
 * It sums the sizes of the folders returned by ListFolders, treated as bytes, and compares the
 * total with maxSize from the user's mail settings, treated as megabytes. If maxSize is not
 * positive, only the heading is rendered. Any exception from the remote calls is swallowed, which
 * also leaves just the heading.
 */
namespace RenbeRix.Skins._controls
{
	using System;

	using EvbeDex.Web;
	using EvbeDex.ZallaLio.Remoting;
	using RenbeRix.HelperClasses;
	using global::ZallaLio.RemoteInterface.DataClasses;

	public class DiskUsageGraph : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Label GraphLabel;

		/// <summary>
		/// Same upward walk as in ContentControl: it returns the first CustomPage ancestor, or null
		/// if there is none.
		/// </summary>
		public CustomPage ParentPage
		{
			get
			{
				CustomPage thispage = null;
				System.Web.UI.Control tempParent = this;

				while ((!(tempParent is CustomPage)) && (tempParent != null))
				{
					tempParent = tempParent.Parent;
					if (tempParent is CustomPage)
					{
						thispage = (CustomPage)tempParent;
					}
				}
				return thispage;
			}
		}

        public void GetUsage()
        {
            System.Text.StringBuilder graphString = new System.Text.StringBuilder();
            CustomPage myPage = ParentPage;

            // SkinPart must be non-null here, because ToLower is called on it directly.
            if (myPage.SkinPart.ToLower() == "standard")
            {
                graphString.Append("<table width=100% cellpadding=0 cellspacing=0 border=0 class=diskspaceusage><tr><td>" + ResourceManager.GetGlobalResourceString("Skins._controls.DiskUsageGraph_DiskSpaceUsage") + "</td></tr></table>");
                try
                {
                    Folder[] folders = RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    double maxSize = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).maxSize;
                    double totalSize = 0;
                    foreach (Folder folder in folders)
                        totalSize += folder.Size;
                    if (maxSize > 0)
                    {
                        // maxSize is converted to bytes before dividing. For example, 52,428,800
                        // bytes used against a 100 MB quota gives 0.5, which becomes a barWidth of
                        // 50.
                        double percentage = totalSize / (maxSize * 1024 * 1024);
                        int barWidth = (int)Math.Round(percentage * 100, 0);
                        // Clamps the width to the range 0 to 100, so an over-quota mailbox draws a
                        // full bar instead of one wider than the table.
                        if (barWidth > 100) barWidth = 100;
                        if (barWidth < 0) barWidth = 0;

                        // {0:N0} prints maxSize with group separators and no decimals, for example
                        // 2048 becomes "2,048" under a culture that uses commas.
                        graphString.AppendFormat("<table width=90% align=center cellpadding=0 cellspacing=0 border=0><tr><td height=5></td></tr><tr><td align=center>" +
                            "<table width=100% cellpadding=0 cellspacing=0>" +
                            "<tr><td class=folderlistitem align=left nowrap width=25%>0</td><td class=folderlistitem align=center nowrap width=50%>MB</td>" +
                            "<td class=folderlistitem align=right nowrap width=25%>{0:N0}</td></tr>" +
                            "<tr><td colspan=3 align=center class=diskspaceusage>", maxSize);

                        // Below 99, three cells are drawn: the filled part, a 1% black marker, and
                        // the remainder, so 50 gives 50%, 1% and 49%. At 99 or 100, a single
                        // full-width cell is drawn, and the extra format arguments go unused.
                        if (barWidth < 99)
                            graphString.AppendFormat("<table width=100% cellpadding=0 cellspacing=0 border=0 class=diskspaceusagechart><tr>" +
                                "<td height=15 width={0}% class=diskspaceusagechartfull></td><td bgcolor=black width=1%></td><td width={1}%></td></tr></table>", barWidth, 100 - barWidth - 1);
                        else
                            graphString.AppendFormat("<table width=100% cellpadding=0 cellspacing=0 border=0 class=diskspaceusagechart><tr>" +
                                "<td height=15 width=100% class=diskspaceusagechartfull></td></tr></table>", barWidth, 100 - barWidth);

                        graphString.Append("</td></tr></table></td></tr></table>");
                        graphString.Append("<table cellpadding=0 cellspacing=0 border=0><tr><td height=7></td></tr></table>");
                    }
                }
                catch { }
            }
            // The label is assigned even for other skins, where it receives an empty string.
            GraphLabel.Text = graphString.ToString();
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            GetUsage();
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
