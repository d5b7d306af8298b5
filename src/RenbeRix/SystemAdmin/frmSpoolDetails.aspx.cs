using System;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using Exception = System.Exception;

namespace RenbeRix.SystemAdmin
{
	/// <summary>
	/// Shows the recipients of one spooled message, named by the "spoolmessage" query value and
	/// looked up in the spool given by "spoolpath".
	/// </summary>
	public class frmSpoolDetails : CustomPage
	{
		protected ButtonBarIcon SaveTextImageButton;
        protected Label lblStuff;
		
		#region Base Class Event Handlers

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.frmSpoolDetails_Load);
			
			base.OnInit(e);
		}

		private void frmSpoolDetails_Load(object sender, EventArgs e)
		{
			this.Title = GlobalStrings.Recipients;
			
			if (!IsPostBack)
			{
				// A missing or empty name stops here with an error text, so ShowDetails never gets
				// a null filename.
				string filename = Request.QueryString["spoolmessage"];
				if (string.IsNullOrEmpty(filename))
				{
                    lblStuff.Text = Strings.SystemAdmin.frmSpoolDetails.ErrorInvalidFilename;
					return;
				}

				ShowDetails(filename, Request.QueryString["spoolpath"]);
			}
		}

		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// Any failure while building the table falls through to the outer catch, which reports the
		/// message as deleted.
		/// </summary>
		private void ShowDetails(string filename, string spoolname)
		{
			try
			{
                // leave the extension out of the name if it's there (it wouldn't be on purpose really)
				filename = filename.Split(new char[]{'.'})[0];

				// Get the recipients and put them inside a Label as HTML code (it will be inserted as is)
				SpoolMessageRecipient[] recips = null;
				// A lookup error whose text contains "exist" is read as the message having left
				// the spool; any other error leaves recips null.
				bool deleted = false;
				try
				{
					recips = RemoteWrapper.ListSpoolMessageRecipients(Global.CurrentUser, filename, spoolname);
				}
				catch (Exception ex)
				{
					if (ex.Message.IndexOfInvariant("exist") > -1)
					{
						deleted = true;
					}
				}

				if (deleted)
				{
                    lblStuff.Text = Strings.SystemAdmin.frmSpoolDetails.ErrorMessageDeleted;
				}
				else if (recips == null)
				{
                    lblStuff.Text = Strings.SystemAdmin.frmSpoolDetails.ErrorGettingRecipients;
				}
				else if (recips.Length == 0)
				{
                    lblStuff.Text = Strings.SystemAdmin.frmSpoolDetails.NoRecipients;
				}
				else
				{
					StringBuilder strDetailHTML = new StringBuilder();
					
                    // walk through each recip and add new <tr>s for each
					strDetailHTML.Append("<table class=\"SettingsContainer SCMarginTop\">");
					foreach (SpoolMessageRecipient recip in recips)
					{
						// Every status other than Pending shows as Completed, and only pending
						// recipients keep their retry error.
						string status = GlobalStrings.Completed;
                        // if a recip is pending the message is either waiting to
                        // be processed or it is being retried
						string errorMessage = string.Empty;
						if (recip.status == SpoolMessageRecipientStatus.Pending)
						{
							if (recip.errorMessage.HasValue())
							{
								errorMessage = recip.errorMessage;
							}
							status = GlobalStrings.Pending;
						}

						// The address and error are HTML-encoded but the status string is not; the
						// break tag is added even when the error is empty.
						strDetailHTML.AppendFormat("<tr><td class=\"Indent Fixed\">{0}</td><td class=\"Setting\">{1}{2}</td></tr>",
                                                   HttpUtility.HtmlEncode(recip.address), status, "<br />" + HttpUtility.HtmlEncode(errorMessage));
					}
					strDetailHTML.Append("</table>");
					
					// dump the html we got into the label
                    lblStuff.Text = strDetailHTML.ToString();
				}
			}
			catch
			{
				this.ResultFailure = Strings.SystemAdmin.frmSpoolDetails.ErrorMessageDeleted;
			}
		}
		
		#endregion
	}
}
