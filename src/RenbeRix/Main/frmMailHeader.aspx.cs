using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.Main.MailReadFiles;

namespace RenbeRix.Main
{
	/// <summary>
	/// Shows the header of the message - From: To: etc.
	/// </summary>
	public class frmMailHeader : System.Web.UI.Page
	{
		private const string attString = "<a href=\"frmGetAttachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}\">{4}</a>";
		protected System.Web.UI.WebControls.Label lblSubject;
		protected System.Web.UI.WebControls.Label lblCc;
		protected System.Web.UI.WebControls.Label lblTo;
		protected System.Web.UI.WebControls.Label lblSent;
		protected System.Web.UI.WebControls.Label lblAttachments;
		protected System.Web.UI.WebControls.Label lblSize;
		protected System.Web.UI.WebControls.LinkButton btnAddContacts;
		protected System.Web.UI.WebControls.Label lblFrom;

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
      Global.FromFolder = Request.QueryString["folder"];
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnAddContacts.Click += new System.EventHandler(this.btnAddContacts_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			Session["keepalive"] = new Random().Next();

			if(!IsPostBack)
			{
				string email = Global.CurrentUser.EmailAddress;
				string currentFolder = HttpUtility.UrlDecode(Request.QueryString["folder"]);
				
				uint msgid = Convert.ToUInt32(Request.QueryString["messageid"]);
				
				ShowMessage(currentFolder);
			}

		}

		/// <summary>
		/// Gets the current message (the message being passed between buttonrow, headerrow, and body pages).
		/// </summary>
		/// <returns></returns>
		private MessageData GetMessage()
		{
			return (MessageData)Session["CurrentMessage"];
		}


		private void ShowMessage(string currentFolder)
		{
			MessageData msg = GetMessage();
			if(msg != null)
			{
        lblFrom.Text = htmlString(msg.from);
				lblSubject.Text = htmlString(msg.subject);
				lblTo.Text = htmlString(msg.to);
				lblCc.Text = htmlString(msg.cc);
				lblSent.Text = msg.date;
				
				int size = msg.size / 1024;
				if (size == 0) size = 1;
				lblSize.Text = string.Format("{0:n0} kb",size);
				
				System.Text.StringBuilder sbAttachments = new System.Text.StringBuilder();
        
				int cnt = 0;
				
				CheckForAtts(msg.mainPart, sbAttachments, ref cnt, msg, currentFolder);
				
				if(cnt > 0)
					lblAttachments.Text = sbAttachments.ToString();
				else
					lblAttachments.Text = "(none)";
			}
		}

		/// <summary>
		/// Recursively checks to see if a message has attachments.
		/// if it does, it adds a hyperlink to the attachment to the sbAttachments field
		/// </summary>
		/// <param name="part">The current message part.</param>
		/// <param name="sbAttachments">The stringbuilder containing the html links to the attachments.</param>
		/// <param name="attachmentCount">The number of attachments.</param>
    /// <param name="msg">The current message.</param>
    /// <param name="currentFolder">The current folder.</param>
    private void CheckForAtts(MessagePartData part, System.Text.StringBuilder sbAttachments, ref int attachmentCount, MessageData msg, string currentFolder)
    {
      if(part.MessageParts.Count > 0)
      {
        foreach(MessagePartData mdi in part.MessageParts)
        {
          CheckForAtts(mdi ,sbAttachments, ref attachmentCount, msg, currentFolder);
        }
      }
      else
      {
        if(part.disposition.ToLower().StartsWith("attachment") || part.disposition.ToLower().StartsWith("inline"))
        {
          if(attachmentCount >= 1)
            sbAttachments.Append(", ");


          attachmentCount += 1;
          
          string filename = part.fileName;
          if(filename.Trim().Length == 0)            
            filename = string.Format("Attachment {0}",attachmentCount);
          if(part.type.ToLower() == "message" && part.subType.ToLower() == "rfc822")
            filename += ".eml";

          sbAttachments.AppendFormat(attString, HttpUtility.UrlEncode(currentFolder),msg.uid,part.partID,HttpUtility.UrlEncode(filename), htmlString(filename));
        }
      }

    }

    /// <summary>
    /// HTML-encodes the given text.
    /// </summary>
    private string htmlString(string s)
    {
      return HttpUtility.HtmlEncode(s);
    }

    /// <summary>
    /// Gets the complete message body (HTML) for the specified message.
    /// </summary>
    /// <param name="msg">Message to show</param>
    private string GetHTML(MessageData msg)
    {
      StringBuilder sbText = new StringBuilder();
      StringBuilder sbHTML = new StringBuilder();

      foreach(MessagePartData mdi in msg.mainPart.MessageParts)
      {
        if(mdi.type.IndexOf("text") > -1) 
        {
          if(mdi.subType.IndexOf("html") > -1) 
          {
            sbHTML.Append("<br><br>====<font color=red>NEW PART (" + mdi.type + ")</font>====<br><br>");
        
            sbHTML.Append(mdi.text);
          } 
          else if (mdi.subType.IndexOf("plain") > -1) 
          {
            sbText.Append("<br><br>====<font color=red>NEW PART (" + mdi.type + ")</font>====<br><br>");
          
            sbText.Append(htmlString(mdi.text).Replace("\r\n", "<br>").Replace("\n", "<br>"));
          }
        }
      }
      
      if(sbHTML.Length > 0) 
      {
        return sbHTML.ToString();
      }
      
      return sbText.ToString();
    }

    /// <summary>
    /// adds the sender of the selected mail message to the sender's contacts
    /// </summary>
    private void btnAddContacts_Click(object sender, System.EventArgs e)
    {
			string[] emails = Utility.Utility.GetEmailArray(HttpUtility.HtmlDecode(lblTo.Text + ";" + lblCc.Text + ";" + lblFrom.Text));
      RenbeRix.Main.AddressBook.frmAddContacts.Emails = emails;
      base.Response.Write("<script language=javascript>top.location='../addressbook/frmAddContacts.aspx'</script>");
    }
  }
}
