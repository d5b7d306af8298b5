/*
 * Renders every current notification as an HTML block in resultsLabel, with its title, a localized
 * level and its body, plus a more-info row when it has a help link. Once the markup is built, the
 * notification keyed configvisibletooutsiders is removed, although it still appears in this output
 * if it was present.
 */
namespace RenbeRix.SystemAdmin {
	using System;
	using RenbeRix.HelperClasses;
	using System.Text;

	public class frmNotifications : CustomPage {
		
		const string PAGE_MoreInfo = "MoreInfo";

		protected System.Web.UI.WebControls.Label resultsLabel;

		private void Page_Load(object sender, System.EventArgs e) {
			StringBuilder results = new StringBuilder();
            
			foreach (RenbeRix.HelperClasses.Notification notification in RenbeRix.HelperClasses.Notification.GetAll()) {
				string level = "";
				// Level None leaves the level cell blank. Warning uses a global string, while
				// Error and Information use page strings.
				switch (notification.Level) {
                    case RenbeRix.HelperClasses.Notification.WarningLevel.Error:
                        level = PageString("Error");
                        break;
                    case RenbeRix.HelperClasses.Notification.WarningLevel.Information:
                        level = PageString("Information");
                        break;
                    case RenbeRix.HelperClasses.Notification.WarningLevel.None:
                        level = "";
                        break;
                    case RenbeRix.HelperClasses.Notification.WarningLevel.Warning:
                        level = GlobalString("@Warning");
                        break;
				}
				// The table is left open here so that the optional help row can be appended before
				// it is closed.
				results.AppendFormat(
					"<hr><br>" + 
						"<table width=100% cellpadding=4 cellspacing=0 border=0>" +
						"<tr>" + 
						"<td ><b>{0}</b></td>" +
						"<td  align=right><u>{1}</u></td>" +
						"</tr>" + 
						"<tr>" + 
						"<td  align=justify colspan=2>{2}</td>" + 
						"</tr>",
					notification.Title,
					level,
					notification.Body
					);
				if (notification.HelpLink.Length > 0) {
					results.AppendFormat(
						"<tr><td  colspan=2>"+PageString(PAGE_MoreInfo)+"</td></tr>",
						notification.HelpLink,
						(notification.HelpLink.ToLower().StartsWith("http://")) ? "target=\"_blank\"" : ""
						);
                
				}
				results.Append("</table>");
			}

			results.Append("<hr>");

			resultsLabel.Text = results.ToString();

			RenbeRix.HelperClasses.Notification.Remove("configvisibletooutsiders");
            
		}

		public frmNotifications() {
			SkinPart = "SystemAdmin";
		}

		protected override void OnInit(EventArgs e) {
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
