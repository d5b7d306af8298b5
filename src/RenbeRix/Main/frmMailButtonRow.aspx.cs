/*
 * Renders the button bar shown above a message being read and handles the postbacks from its
 * buttons and folder list. On the first request it titles the page from the folder query value,
 * fills the folder drop-down, builds previous and next links from the query string, and writes
 * reply and forward links for the message held in Session["CurrentMessage"]. Delete, Back and a
 * folder choice all leave through RedirectTop, which moves the top window rather than only this
 * frame.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
	/// <summary>
	/// Button bar for mail reading - the row on top of the iframes
	/// 
	/// This page will also handle button clicks for the buttons on the
	/// info and the mail reading page.
	/// </summary>
	public class frmMailButtonRow : CustomPage
	{
		protected System.Web.UI.WebControls.Label lblPrevious;
		protected System.Web.UI.WebControls.Label lblButtons;
		protected System.Web.UI.WebControls.Label lblShowHeader;
		protected System.Web.UI.WebControls.DropDownList lstFolders;
		protected System.Web.UI.WebControls.LinkButton btnBack;
		protected System.Web.UI.WebControls.Label lblNext;
		protected System.Web.UI.WebControls.LinkButton btnDelete;

    

    #region Methods
    override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
      // Global.FromFolder is set from the folder query value on every request, postbacks included,
      // after the base initialisation has run.
      Global.FromFolder = Request.QueryString["folder"];
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			this.lstFolders.SelectedIndexChanged += new System.EventHandler(this.lstFolders_SelectedIndexChanges);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region Page events
		private void Page_Load(object sender, System.EventArgs e)
		{

      


			// Everything below runs only on the first request, not on postbacks from the Back,
			// Delete or folder controls.
			if(!IsPostBack)
			{
				string folder = Request.QueryString["folder"];
				// The folder name comes from the query string and is HTML-encoded before it goes
				// into the title and the Back button text.
				this.Title = "ZallaLio – Read Message from Folder " + HttpUtility.HtmlEncode(folder);
				btnBack.Text = "Back to " + HttpUtility.HtmlEncode(folder);
        
				//Populate folders
				PopulateFolders();
				
				//Get prev and next buttons		
				string emailAddress = Global.CurrentUser.EmailAddress;
				object nid = Request.QueryString["next"];
				object pid = Request.QueryString["previous"];
        ZallaLio.RemoteInterface.DataClasses.MessageSortType sortType = Utility.Utility.GetMessageSortType(Request.QueryString["sortType"]);
        // A missing sortAscending value converts to false; both sort settings are only passed on
        // to the previous and next links.
        bool sortAscending = System.Convert.ToBoolean(Request.QueryString["sortAscending"]);
        
        // Messages opened from search results get no previous or next links and lose the Back and
        // Delete buttons.
        if (Request.QueryString["hideprevnext"] == "true")
        {
          this.Title = "ZallaLio - Read Message from Search Results";
          btnBack.Visible = false;
          btnDelete.Visible = false;
        }
        else
        {

          // Each link is built only when its id is present and non-empty; a non-numeric id makes
          // Convert.ToUInt32 throw.
          if (pid != null && pid.ToString().Length > 0)
            ShowButton(
              lblPrevious,
              emailAddress,
              folder,
              Convert.ToUInt32(pid),
              "previous",
              sortType,
              sortAscending);

          if (nid != null && nid.ToString().Length > 0)
            ShowButton(
              lblNext,
              emailAddress,
              folder,
              Convert.ToUInt32(nid),
              "next",
              sortType,
              sortAscending);
        }


				MakeButtons();
			}
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
      // Users are sent on to the next (or previous) message after a delete
      // instead of always returning to the messages screen.
      try
      {
        // All ids come from the query string, not from the session message; a missing or
        // non-numeric messageid makes uint.Parse throw before DeleteMessage runs, so nothing is
        // deleted and the catch below is reached.
        string messageID = Request.QueryString["messageid"];
	    	string folder = Request.QueryString["folder"];
        string prev = Request.QueryString["previous"];
        string next = Request.QueryString["next"];

	      RemoteWrapper.DeleteMessage(Global.CurrentUser,Global.CurrentUser.EmailAddress,
              folder,
              uint.Parse(messageID));

        // determine where to go next.
        uint from = UInt32.Parse(messageID);
        // gotoMessage starts as the deleted id, then takes the next id, or failing that the
        // previous one, since uint.Parse throws on a null or non-numeric value. Example:
        // messageid=42, next absent, previous=41 gives 41; with both absent it stays 42.
        uint gotoMessage = from;
        try
        {
          // next message id
          gotoMessage = uint.Parse(next);
        }
        catch{
          try
          {
            // previous message id
            gotoMessage = uint.Parse(prev);
          }catch{}
        }

        // encode the folder because it is passed in the URL to frmMessages.aspx
        folder = HttpUtility.UrlEncode(folder);
        
        // Default target is the folder's message list, used when neither neighbour id could be
        // parsed.
        string url = Utility.Utility.WebSiteConstants.VirtualAppPathNS + "/main/frmmessages.aspx?folder=" +
          folder;

        string vpath = Utility.Utility.WebSiteConstants.VirtualAppPathNS;

        if (from != gotoMessage)
        {
          // When another message was found, open it in the read-mail page, passing on the sort
          // settings and the folder already encoded above.
          url = vpath + "/main/mailreadfiles/frmreadmail.aspx?messageid=" +
                          gotoMessage + "&sortType=" +
                          HttpUtility.UrlEncode(Request.QueryString["sortType"]) + "&sortAscending=" +
                          HttpUtility.UrlEncode(Request.QueryString["sortAscending"]) + "&folder=" + folder;
        }


        RedirectTop(url);
      }
      catch(Exception ex)
      {
        // A failed delete or parse is only logged; no redirect is written, so the frame stays
        // where it is.
        Utility.Utility.LogError(ex, "Failed to delete message");
      }
      
		}
    
		private void lstFolders_SelectedIndexChanges(object sender, System.EventArgs e)
		{
			string url = Utility.Utility.WebSiteConstants.HttpAbsoluteRootPath ;

			// Index 1 goes to compose and index 2 to the all-folders page; any other index,
			// including 0, is read as a folder name and opens that folder's message list.
			if(lstFolders.SelectedIndex == 1)
			{
				url += "main/frmCompose.aspx";
			}
      else if(lstFolders.SelectedIndex == 2)
      {
        url += "main/frmViewAllFolders.aspx";
      }
			else
			{
				url += "main/frmMessages.aspx?folder=" + HttpUtility.UrlEncode(lstFolders.SelectedValue);
			}

			RedirectTop(url);

		}

	
	
    /// <summary>
    /// This executes the appropriate javascript. And now with specified URL.
    /// </summary>
    private void RedirectTop(string url)
    {
      // Navigation is done by script on the top window rather than Response.Redirect, so the whole
      // frame set is replaced instead of only this button row.
      this.Response.Write("<script language=javascript>top.location=\"" + url + "\"</script>");
    }
   

		private void PopulateFolders() 
		{
			// The list is filled only while it holds four items or fewer; above that the call
			// returns without adding anything.
			if(lstFolders.Items.Count > 4)
			{
				return;
			}
			string[] folderNames = UserCache.ListFolderNames(Global.CurrentUser, Global.CurrentUser.EmailAddress);

			foreach(string folder in folderNames)
			{
        // Inbox is skipped in any letter case; each other name is added as both item text and
        // value, in the order the cache returns them.
        if (folder.ToLower() != "inbox")
          lstFolders.Items.Add(folder);
			}
		}
	
    #endregion
		
		#region Buttons
		private void MakeButtons()
		{
			// The message is read from the session, not fetched; a null entry throws at the first
			// msg.uid below.
			MessageData msg = (MessageData)this.Session["CurrentMessage"];
      // The folder is URL-encoded once and shared by all the compose links, each of which targets
      // the parent frame and passes sb=true.
      string folderParam = HttpUtility.UrlEncode(this.Request.QueryString["folder"]);
      string sb="<a class=button target=\"_parent\" href=\"../frmCompose.aspx?action=reply&folder=" +
              folderParam +
              "&uid=" + msg.uid +
              "&sb=true\">Reply</a>";
      string sb1="<a class=button target=\"_parent\" href=\"../frmCompose.aspx?action=replytoall&folder=" +
              folderParam +
              "&uid=" + msg.uid +
              "&sb=true\">Reply to All</a>";

      string sb3="<a class=button target=\"_parent\" href=\"../frmCompose.aspx?action=forward&folder=" +
              folderParam +
              "&uid=" + msg.uid +
              "&sb=true\">Forward as text</a>";
      // Forward as attachment differs from Forward as text only by attachmsg=true.
      string sb4="<a class=button target=\"_parent\" href=\"../frmCompose.aspx?action=forward&folder=" +
              folderParam +
              "&uid=" + msg.uid +
              "&sb=true&attachmsg=true\">Forward as attachment</a>";
      string sb5="<a class=button target=\"_parent\" href=\"frmReadMail.aspx?killwindow=true&folder=" +
              folderParam +
              "&uid=" + msg.uid +
              "\">Delete</a>";


			string filler = String.Empty;
			
      // The header link opens frmHeader.aspx in a window named _headerwindow.
      lblShowHeader.Text = "<a class=button target=\"_headerwindow\" href=\"frmHeader.aspx\">show header</a>";

			// filler is empty, so the reply, reply-to-all and both forward links are joined with
			// nothing between them.
			this.lblButtons.Text = sb + filler + sb1 + filler + sb3 + filler + sb4;
			
		}


    private void ShowButton(Label lbl, string address, string folder, uint messageid, string buttonText, ZallaLio.RemoteInterface.DataClasses.MessageSortType sortType, bool sortAscending)
    {

      // The sort type and direction are carried into the link so the next read page keeps the same
      // ordering; the bool is written as True or False.
      lbl.Text = "<a class=button target=\"_parent\"  href=\"frmReadMail.aspx?folder=" +
        HttpUtility.UrlEncode(folder) +
          "&messageid=" +
          messageid +
          "&sortType=" +
          sortType.ToString() +
          "&sortAscending=" +
          sortAscending +
          "\">" +
          buttonText + "</a>";
    }
		#endregion
		
		#region Click handling code
		private void btnReply_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			this.Response.Redirect("../frmCompose.aspx?to=" + HttpUtility.UrlEncode(Request.QueryString["CurrentMessage"]));
		}
	
		private void btnBackToFolder_Click(object sender, System.EventArgs e)
		{
      RedirectTop(Utility.Utility.WebSiteConstants.HttpAbsoluteRootPath + "/main/frmMessages.aspx?folder=" + HttpUtility.UrlEncode(Request.QueryString["folder"]));
		}


		private void btnBack_Click(object sender, System.EventArgs e)
		{
      // Back builds its URL from VirtualAppPath and a relative main/ path, while the delete
      // fallback uses VirtualAppPathNS with a leading slash.
      RedirectTop(Utility.Utility.WebSiteConstants.VirtualAppPath + "main/frmmessages.aspx?folder=" + HttpUtility.UrlEncode(Request.QueryString["folder"]));
    }

    #endregion	
	}
}
