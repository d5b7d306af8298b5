/*
 * Manages the addresses in one of four lists belonging to a single mailing list: subscribers,
 * digest subscribers, the kill list or the poster list. The list and kind come from the listname
 * and filetype query values on first load. ListName and ListType are kept in view state, and their
 * setters also update the page title, dialog title and tip text, so both are set before
 * LoadSubscribers reads FullListName and ListType to fetch the addresses. Every add, delete,
 * upload or clear calls the remote service first and only then updates or reloads lbMainList.
 * lbMainList holds the addresses lower-cased, de-duplicated and sorted. Uploaded files are saved
 * per domain, scanned for addresses with a regular expression, and then appended to the list or
 * used to replace it.
 */
using System;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using RenbeRix.HelperClasses;
using WebSiteConstants = RenbeRix.HelperClasses.Utility.WebSiteConstants;
using EvbeDex.WebControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Utilities;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.DomainAdmin.ListAdmin
{
	#region frmSubscriberManagement
	
	public class frmSubscriberManagement : CustomPage
	{
		#region Controls
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu; 
		protected Label lblAltMenu;
		protected ValidatedTextBox txtAdd;
		protected LinkButton btnAdd;
		protected ListBox lbMainList;
		protected LinkButton btnBack;
		protected LinkButton btnUploadReplace;
		protected LinkButton btnAttachmentOK;
		protected HtmlInputFile fiUpload;
		protected LinkButton btnAttachmentCancel;
		protected LinkButton btnDeleteAll;
		protected LinkButton btnDelete;
		protected RadioButton rbAppend;
		protected RadioButton rbReplace;
		
		/// <summary>
		/// Used to confirm clearing the whole list. The ListType setter sets its title, and the
		/// ListName setter sets its single item.
		/// </summary>
		protected UserControls.YesNoDialog ucYesNoDialog;
		#endregion

		#region Web Form Designer generated code

		protected override void OnInit(EventArgs e) {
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
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnAttachmentOK.Click += new System.EventHandler(this.btnAttachmentOK_Click);
			this.btnAttachmentCancel.Click += new System.EventHandler(this.btnAttachmentCancel_Click);
			this.btnUploadReplace.Click += new System.EventHandler(this.btnUploadReplace_Click);
			this.btnDeleteAll.Click += new System.EventHandler(this.btnDeleteAll_Click);
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		#endregion

		private void AttachEvents()
		{
			ucYesNoDialog.OnYesClick += new EventHandler(ucYesNoDialog_YesClick);
			ucYesNoDialog.OnNoClick += new EventHandler(ucYesNoDialog_NoClick);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			AttachEvents();
			RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);

			// Runs on the first request only; postbacks rely on ListName and ListType already
			// stored in view state.
			if (!IsPostBack)
			{
				ucYesNoDialog.UseManualCancel = true;
				// This deletion tip stays only if listname is missing; otherwise the ListType
				// setter below replaces it through SetAppropriateTipText.
				TipText = DeletionTipText;

				string listName = Request.QueryString["listname"];
				if (listName != null)
				{
					// The ListName setter keeps only the part before '@'.
					ListName = Request.QueryString["listname"];
				}
				else
				{
					ErrorText = "No list was specified in the url";
					return;
				}

				// Matched by case-insensitive substring, checked in order: a value such as
				// "DigestFile" selects DigestSubscribers. A value containing both "digest" and
				// "kill" counts as digest, and anything unmatched or missing selects
				// ListSubscribers.
				string fileType = Request.QueryString["filetype"];
				if (fileType == null)
				{
					ListType = ListTypes.ListSubscribers;
				}
				else
				{
					fileType = fileType.ToLower();
					if (fileType.IndexOf("digest") > -1)
					{
						ListType = ListTypes.DigestSubscribers;
					}
					else if (fileType.IndexOf("kill") > -1)
					{
						ListType = ListTypes.KillList;
					}
					else if (fileType.IndexOf("poster") > -1)
					{
						ListType = ListTypes.PosterList;
					}
					else
					{
						ListType = ListTypes.ListSubscribers;
					}
				}

				try
				{
					LoadSubscribers();
				}
				catch (Exception err)
				{
					// The name is HTML-encoded for the page message but written raw to the log.
					ErrorText = "Failed to load list: " + HttpUtility.HtmlEncode(this.FullListName);
					Utility.LogError(err, "Failed to load list: " + this.FullListName);
				}
			}
		}

		//the different upload modes we have
		public enum UploadModes
		{
			None,
			Append,
			Replace
		}
		
		/// <summary>
		/// Reads as false when never set. The setter refreshes the tip text so it matches the new
		/// mode.
		/// </summary>
		protected bool UploadMode
		{
			get
			{
				Object obj = ViewState["__uploadmode"];
				return (obj != null && (bool)obj);
			}
			set
			{
				ViewState["__uploadmode"] = value;
				this.SetAppropriateTipText();
			}
		}

		protected void SetAppropriateTipText()
		{
			// Upload mode takes priority over the per-type tips. A ListType outside the four cases
			// throws.
			if (!UploadMode)
			{
				switch (this.ListType)
				{
					case ListTypes.ListSubscribers:
						TipText = "This is a list of subscribers to your list.  This page includes email addresses who have subscribed to the list or emails addresses that were added by the administrator.";
						break;
					case ListTypes.DigestSubscribers:
						TipText = "This is a list of subscribers to your list who wish to use digest mode. This page includes email addresses who have subscribed to the list or emails addresses that were added by the administrator.";
						break;
					case ListTypes.KillList:
						TipText = "To help aid in controlling which people can subscribe your list, you can add their email address in the kill list.";
						break;
					case ListTypes.PosterList:
						TipText = "If you have enabled “use post list” for the list, only email addresses in this list will be allowed to post.";
						break;
					default:
						throw new Exception("Invalid list type: " + this.ListType.ToString());
				}
			}
			else
			{
				TipText = "From this page you can upload a list of addresses.  Please see the help to verify the file your file is in the proper format.";
			}
		}

		private void LoadSubscribers()
		{
			string[] mailListSubscribers = RemoteWrapper.GetMailListSubscribers(
				Global.CurrentUser, this.FullListName, this.ListType);
			lbMainList.Items.Clear();

			SortedList temp = new SortedList(mailListSubscribers.Length);
			foreach (string subscriber in mailListSubscribers)
			{
				temp[subscriber.ToLower()] = string.Empty;
			}

			foreach (string mailListSubscribersItem in temp.Keys)
			{
				lbMainList.Items.Add(mailListSubscribersItem);
			}

			temp = null;
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			
			if (!VerifyInput())
			{
				return;
			}

			string addEmail = txtAdd.Text.ToLower().Trim();
			//if this guy already exists, don't let them add
			int i = 0, compareResult = 0;
			// Stops at the first item that sorts after the new address and leaves i one past it.
			// With items a and c and new address b, a compares negative, c compares positive, and
			// the loop exits with i = 2; b is later inserted at index 1. With an empty list the
			// loop never runs, compareResult stays 0, and i is clamped to 0.
			for (; compareResult < 1 && i < lbMainList.Items.Count; i++)
			{
				compareResult = string.Compare(lbMainList.Items[i].Value, addEmail, true);
				if (compareResult == 0)
				{
					ErrorText = "That user is already in the list.";
					return;
				}
			}

			// The remote add comes first; if it throws, lbMainList is left unchanged.
			try
			{
				//add the new one
				RemoteWrapper.AddMailListSubscribers(Global.CurrentUser, this.FullListName, new string[] {addEmail}, this.ListType);

				//First determine whether or not we found an item in the list based on 'compareResult'.
				//If we did, this is less than.
				if (compareResult >= 0)
				{
					//We need to back up the list by 1, because looping increments i after
					//the position of compareResult was set.  This would insert the new email after
					//the found email instead of before.
					i--;

					//We don't want negative indexes, can't insert there
					if (i < 0)
						i = 0;

					//Depending on how big the list is and where i is, we have to do different
					//functions on that list.
					if (i > lbMainList.Items.Count)
					{
						// Reached when i points past the last item, which appends instead of
						// inserting.
						lbMainList.Items.Add(addEmail);
					}
					else
					{
						lbMainList.Items.Insert(i, addEmail);
					}
				}
				else
					//If not, just add it to the end because it doesn't exist, and is greater than all values.
					lbMainList.Items.Add(addEmail);
				
				// Cleared only on success, so a failed entry stays in the box and the log line
				// below can still read it.
				txtAdd.Text = string.Empty;
			}
			catch (Exception err)
			{
				ErrorText = "Failed to add user.";
				Utility.LogError(err, string.Format("Failed to add subscriber user ({0}) for list '{1}'", txtAdd.Text, this.ListName));
			}
		}

		/// <summary>
		/// View state holds only the bare name, and the current domain is appended on each read,
		/// e.g. "news" becomes news@ plus that domain. Without a stored name this returns an empty
		/// string, with no '@'.
		/// </summary>
		protected string FullListName
		{
			get
			{
				object obj = ViewState["__FullListName"];
				return (obj != null ? (string)obj + "@" + Global.CurrentUser.domain : string.Empty);
			}
		}

		protected string ListName
		{
			get
			{
				object obj = ViewState["__FullListName"];
				return (obj != null ? (string)obj : string.Empty);
			}
			set
			{
				// Any domain part is dropped. The dialog's items are then reset so it holds
				// exactly one entry with the bare name.
				string[] tmp = value.Split('@');
				string name = tmp[0];
				ViewState["__FullListName"] = name;
				
				ucYesNoDialog.Items.Clear();
				ucYesNoDialog.Items.Add(new ListItem("List name", name));
			}
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// Does nothing without a selection. The item is removed from the box only after the
			// remote removal succeeds.
			if (lbMainList.SelectedItem == null)
				return;

			try
			{
				RemoteWrapper.RemoveMailListSubscribers(Global.CurrentUser, this.FullListName, new string[] {lbMainList.SelectedValue}, this.ListType);
				lbMainList.Items.Remove(lbMainList.SelectedItem);
			}
			catch (Exception err)
			{
				ErrorText = "Failed to delete user.";
				Utility.LogError(err, string.Format("Failed to delete subscriber user ({0}) for list '{1}'", lbMainList.SelectedItem, this.ListName));
			}
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			Response.Redirect(WebSiteConstants.MailListPageName);
		}
		
		private void btnUploadFile_Click(object sender, System.EventArgs e)
		{
			UploadMode = true;
		}

		private void btnUploadReplace_Click(object sender, System.EventArgs e)
		{
			// Enters upload mode with Append preselected, so replacing the whole list needs an
			// explicit choice.
			UploadMode = true;
			rbAppend.Checked = true;
		}

		private void btnAttachmentCancel_Click(object sender, System.EventArgs e)
		{
			UploadMode = false;
		}

		private void btnAttachmentOK_Click(object sender, System.EventArgs e)
		{
			bool goodUpload = false;
			string fullFileName = "";

			//Upload file and display error if needed
			try
			{
				//Get a secure version of the file name that we will use
				String rawFileName = Path.GetFileName(fiUpload.PostedFile.FileName);

				// Files are stored under MailProcessingPath in a folder per domain.
				// Path.GetFileName above keeps only the file name part of the client-supplied
				// path.
				fullFileName = Path.Combine(WebSiteConstants.MailProcessingPath, Global.CurrentUser.domain);
				Directory.CreateDirectory(fullFileName);  //if dir exists, then no errors
				fullFileName = fullFileName + "\\" + rawFileName;

				fiUpload.PostedFile.SaveAs(fullFileName);
				FileInfo fi = new FileInfo(fullFileName);
				// An empty file is deleted and an error is set, so the final ErrorText check below
				// skips the success path.
				if (fi.Length <= 0)
				{
					fi.Delete();
					ErrorText = "Invalid File.  Size must be greater than 0.";
					return;
				}
				goodUpload = true;
			}
			catch
			{
				ErrorText = "File upload failed.";
				if (fullFileName.Length > 0)
				{
					// Removes any partially saved file; a failure to delete is ignored.
					try  {File.Delete(fullFileName);} catch {}
				}
			}
		
			// Counted before the import, so the difference after reloading gives the number of
			// addresses imported.
			int originalCount = lbMainList.Items.Count;

			if (goodUpload)
			{
				try
				{
					//Parse the file now
					string[] tmpAry = ParseEmailAddressFromFile(fullFileName);

					try
					{
						if (rbReplace.Checked)
						{
							RemoteWrapper.SetMailListSubscribers(Global.CurrentUser, this.FullListName, tmpAry, this.ListType);
							// After a replace the whole reloaded list counts as imported, so the
							// baseline becomes 0.
							originalCount = 0;
						}
						else
						{
							RemoteWrapper.AddMailListSubscribers(Global.CurrentUser, this.FullListName, tmpAry, this.ListType);
						}
					}
					catch (Exception err)
					{
						ErrorText = "Failed to add the list.";
						Utility.LogError(err, "Failed to add uploaded info from file " + fullFileName + " for list " + this.FullListName);
					}
				}
				catch (Exception err)
				{
					ErrorText = "Failed to parse file";
					Utility.LogError(err, "Failed to parse mail list import file: " + fullFileName);
				}
			}

			//if the error text is blank go back to main screen
			if (ErrorText.Length == 0)
			{
				UploadMode = false;
				LoadSubscribers();

				// Example: 10 addresses, then an append of a file with 5 addresses, 2 of them
				// already present. The reload shows 13 distinct addresses, so the message reports
				// 3.
				int newCount = lbMainList.Items.Count - originalCount;
				ResultSuccess = String.Format("You have successfully imported {0} addresses.", newCount);
			}

		}

		///<Summary>Reads the file contents and extracts all email addresses found in the file using a regular expression.
		///</Summary>
		private string[] ParseEmailAddressFromFile(string fullFileName)
		{
			StreamReader fileReader = null;
			ArrayList foundList = new ArrayList();
			try
			{
				// The file is read line by line. Each line is lower-cased so the pattern's [a-z]
				// domain classes also match upper-case input. Lines without '@' are skipped.
				fileReader = new StreamReader(fullFileName);
				string line;

				// The local part is either dot-separated runs free of brackets, separators,
				// whitespace, '@' and double quotes, or a double-quoted string. The domain is
				// either a bracketed dotted four-number literal or dotted labels ending in a label
				// of two or more letters.
				string exp = @"(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-z\-0-9]+\.)+[a-z]{2,}))";

				while (fileReader.Peek() != -1)
				{
					line = fileReader.ReadLine().ToLower();
					if (line.IndexOf('@') > -1)
					{
						// Apostrophes become spaces so an address wrapped in single quotes matches
						// without them. Every match on the line is kept, duplicates included.
						MatchCollection matches = Regex.Matches(line.Replace('\'', ' '), exp);
						foreach (Match match in matches)
						{
							foundList.Add(match.Value);
						}
					}
				}
			}
			finally
			{
				// The reader is closed even when reading throws, and the exception then reaches
				// the caller's "Failed to parse file" handler.
				if (fileReader != null) fileReader.Close();
			}
			return (string[])foundList.ToArray(typeof(string));
		}

		private void btnDeleteAll_Click(object sender, System.EventArgs e)
		{
			TipText = "Deleting the list of addresses is a permanent operation.  Be sure you understand the implications of performing this operation before you do so.";
			// Only shows the confirmation; the list is cleared in ucYesNoDialog_YesClick.
			this.SetDeleteMode(true);
		}

		public ListTypes ListType
		{
			get
			{
				// Falls back to ListSubscribers when nothing is stored.
				object obj = ViewState["__ListType"];
				if (obj != null)
					return (ListTypes)obj;
				else
					return ListTypes.ListSubscribers;
			}
			set
			{
				// The value is stored before the switch, so it is already in view state when an
				// unknown value throws.
				ViewState["__ListType"] = value;

				switch (value)
				{
					case ListTypes.ListSubscribers:
						Title = "Subscriber List Management";
						ucYesNoDialog.TitleBarText = "Delete All Subscribers";
						break;
					case ListTypes.DigestSubscribers:
						Title = "Digest Subscriber List Management";
						ucYesNoDialog.TitleBarText = "Delete All Digest Subscribers";
						break;
					case ListTypes.KillList:
						Title = "Kill List Management";
						ucYesNoDialog.TitleBarText = "Delete Kill List";
						break;
					case ListTypes.PosterList:
						Title = "Poster List Management";
						ucYesNoDialog.TitleBarText = "Delete Poster List";
						break;
					default:
						throw new Exception("Invalid list type: " + value.ToString());
				}
				SetAppropriateTipText();
			}
		}

		private string DeletionTipText = "Deleting the list of addresses is a permanent operation.  Be sure you understand the implications of performing this operation before you do so.";

		/// <summary>
		/// Shows or hides the clear-all dialog and switches the tip between the deletion warning
		/// and the list's normal tip.
		/// </summary>
		private void SetDeleteMode(bool val)
		{
			ucYesNoDialog.Visible = val;
			if (val)
			{
				TipText = this.DeletionTipText;
			}
			else
			{
				this.SetAppropriateTipText();
			}
		}
		
		private void ucYesNoDialog_YesClick(object sender, EventArgs e)
		{
			try
			{
				// Clearing means replacing the list with an empty array. The reload below runs
				// even after a failure, so the box reflects what the server holds.
				RemoteWrapper.SetMailListSubscribers(Global.CurrentUser, this.FullListName, new string[0], this.ListType);
			}
			catch (Exception err)
			{
				ErrorText = "Failed to clear list.";
				Utility.LogError(err, "failed to clear subscriber list");
			}
			LoadSubscribers();
			this.SetDeleteMode(false);
		}

		private void ucYesNoDialog_NoClick(object sender, EventArgs e)
		{
			// Also leaves upload mode, so one cancel returns the page to its normal state.
			UploadMode = false;
			ucYesNoDialog.Visible = false;
			this.SetAppropriateTipText();
		}


		protected string DownloadLink
		{
			get
			{
				// The whole current query string, including listname and filetype, is forwarded
				// with list=true added.
				return WebSiteConstants.HttpAbsoluteRootPath + "Main/MailReadFiles/frmGetAttachment.aspx?list=true&" + Request.QueryString.ToString();
			}
		}
	}
#endregion
}
