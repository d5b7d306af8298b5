/*
 * Edits one mailing-list subscriber, or creates several at once, in a tabbed popup with details,
 * custom fields, list memberships, bounces and a message log. OnInit reads the query string, loads
 * the subscriber and builds the dynamic controls (custom field rows and list checkboxes) on every
 * request. Page_Load fills those controls only on the first request, so posted-back values
 * survive. On save, the field values and checked lists are copied back onto the same subscriber
 * object, which is saved through RemoteWrapper. A script to close the popup is then registered.
 * Custom field rows are matched to subscriber fields only through the ID pattern "<field
 * name>_Setting".
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config.MailingLists;
using EvbeDex.Common.Text;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using EvbeDex.Common;
using RenbeRix.HelperClasses;
using DomainAdminStrings = RenbeRix.HelperClasses.Strings.DomainAdmin.frmListSubscriber;
using GlobalStrings = RenbeRix.HelperClasses.GlobalStrings;

#endregion

namespace RenbeRix.DomainAdmin
{
	public class frmListSubscriber : CustomPage
	{
		// member vars

		private int _id;
		/// <summary>
		/// From the "listid" query value. When it is above zero and a list type is given, the page
		/// works for that one list: the member-of tab is hidden, the message log is filtered to it
		/// and save adds the subscriber to it.
		/// </summary>
		private int _listId;
		/// <summary>
		/// "subscribers" or "digestsubscribers" selects the ListSubscriberType passed on save;
		/// empty means a plain save.
		/// </summary>
		private string _listtype = "";
		/// <summary>
		/// Filled in OnInit by AddListsToSubscribedTo; FillMessageLog uses it to turn list IDs into
		/// addresses, so it must be loaded before BindForm runs.
		/// </summary>
		private List<MailingList> _allLists = new List<MailingList>();

		/// <summary>
		/// Reloaded on every request in OnInit; a blank object when the id is 0.
		/// </summary>
		private ListSubscriber _theSubscriber;
		protected ButtonBarIcon CancelIcon;
		protected ButtonBarIcon ClearBounceCountIcon;
		protected ButtonBarIcon SaveIcon;
		protected HyperTabStrip TabStrip1;
		protected HyperTabItem DetailsTab;
		protected HyperTabItem MemberOfTab;
		protected HyperTabItem BounceTab;
		protected HyperTabItem MessageLogTab;
		protected UpdatePanel ContentUpdatePanel;
		protected HyperMultiPage MultiPage1;
		protected HyperPageView DetailsPageView;
		protected SettingsContainer DetailsSettings;
		protected TextSetting EmailAddressSetting;
		protected MultiLineTextSetting EmailAddressSettingMulti;
		protected TextSetting BounceCountSetting;
		protected HyperPageView CustomFieldsPageView;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl NoSubscriberFieldsDiv;
		protected GlobalizedLabel NoSubscriberFieldsLabel;
		protected SettingsContainer CustomFieldsSettings;
		protected HyperPageView MemberOfPageView;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl NoListsDiv;
		protected GlobalizedLabel NoListsLabel;
		protected SettingsContainer MemberOfSettings;
		protected CheckBoxListSetting SubscribedToList;
		protected HyperPageView BouncePageView;
		protected HyperGrid BounceGrid;
		protected HyperPageView MessageLogView;
		protected HyperGrid MessageLogGrid;

		/// <summary>
		/// Override the OnInit
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			// this is for getting the javascript generated for the tab changes
			TabStrip1.Options.TabChanged = "TabChanged";
			base.OnInit(e);

			// attach events so they fire correctly when they should.
			SaveIcon.Click += SaveIcon_Click;
			ClearBounceCountIcon.Click += ClearBounceCountIcon_Click;
			MessageLogGrid.RegenerateGrid += MessageLogGridOnRegenerateGrid;
			BounceGrid.RegenerateGrid += BounceGrid_RegenerateGrid;

			// get the id off of the form and setup the object

			_id = Request.QueryInt("id");
			_listId = Request.QueryInt("listid");
			// A missing parameter becomes an empty string, so later checks and the save switch see
			// a string.
			_listtype = Request.QueryString["listtype"] ?? string.Empty;
			// An id of 0 means a new subscriber.
			_theSubscriber = _id == 0 ? new ListSubscriber() : RemoteWrapper.GetMailListSubscriber(Global.CurrentUser, _id);

			ShowGridFooter = true;
			// A new subscriber has no bounces or message log, so those parts and the bounce-count
			// clear button are hidden.
			if (_id == 0)
			{
				ClearBounceCountIcon.Visible = false;
				BounceTab.Visible = false;
				MessageLogTab.Visible = false;
				BounceCountSetting.Visible = false;
			}
			// An existing subscriber gets a single address box; a new one gets a multi-line box
			// whose lines each become a separate subscriber on save.
			EmailAddressSetting.Visible = _id != 0;
			EmailAddressSettingMulti.Visible = _id == 0;

			// The member-of tab is hidden from users who are neither domain admins nor
			// impersonating, and also when the page is opened for a specific list.
			if ((!Global.CurrentUser.SecurityFlags.IsDomainAdmin && !Global.IsImpersonating) || (_listId > 0 && _listtype.HasValue()))
				MemberOfTab.Visible = false;

			// Built in OnInit on every request so the controls are in the tree before posted
			// values are applied; their values are filled only by BindForm.
			AddCustomFieldSettings();
			AddListsToSubscribedTo();

			// Columns are set up directly here as well, not only when the grids raise
			// RegenerateGrid.
			MessageLogGridOnRegenerateGrid(this, e);
			BounceGrid_RegenerateGrid(this, e);
		}

		/// <summary>
		/// override the page load
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Page_Load(object sender, EventArgs e)
		{
			// set the title
			Title = GlobalStrings.ListSubscriber;

			// Binding on postback would overwrite what the user typed.
			if (!IsPostBack)
			{
				BindForm();
			}
		}

		/// <summary>
		/// Called when we need to setup the grid
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void MessageLogGridOnRegenerateGrid(object sender, EventArgs args)
		{
			// In the URL column, {0} is MailingListName and {1} is UID; it also serves as the
			// double-click target.
			MessageLogGrid.Columns = new List<HGDataColumn>
				{
					new HGUrlColumn("MailingListName,UID", "javascript:OpenNewMessage('" + VPath + "Main/frmMessage.aspx?popup=true&folder=Previously+Sent+Messages&messageid={1}&mapped=true&user={0}&listmessage=true',800,600)"),
					new HGCheckBoxColumn("UID"),
					new HGDataColumn("MailingListName", GlobalStrings.MailingList),
					new HGDateTimeColumn("SentAt", GlobalStrings.Sent)
				};

			MessageLogGrid.DoubleClickUrlColumn = (HGUrlColumn)MessageLogGrid.Columns[0];
		}

		/// <summary>
		/// Called when we need to setup the grid
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void BounceGrid_RegenerateGrid(object sender, EventArgs args)
		{
			// The format joins the current culture's short date and long time patterns; for en-US
			// this gives "{0:M/d/yyyy h:mm:ss tt}".
			BounceGrid.Columns = new List<HGDataColumn>
				{
					new HGCheckBoxColumn("ID"),
					new HGDateTimeColumn("BounceTime", DomainAdminStrings.BounceTime) { HorizontalAlign = HorizontalAlign.Left, DataFormatString = "{0:" + CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern + "}" }
				};
		}

		/// <summary>
		/// Clear the bounce count icon was clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ClearBounceCountIcon_Click(object sender, EventArgs e)
		{
			// The count is cleared on the server, then in the local object and the displayed text,
			// so the page agrees without a reload.
			RemoteWrapper.ClearBounceCountsForSubscriber(Global.CurrentUser, _id);
			_theSubscriber.BounceCount = 0;
			BounceCountSetting.Text = "0";
		}
		
		/// <summary>
		/// Add all the lists to the member of box
		/// </summary>
		private void AddListsToSubscribedTo()
		{
			// Each list's address is the checkbox label and its ID the value;
			// SetupSubscribedToList and SetSubscribedTo convert that value back to an int.
			_allLists = RemoteWrapper.GetMailLists(Global.CurrentUser);

			foreach (MailingList ml in _allLists)
				SubscribedToList.Items.Add(ml.ListAddress, ml.ID);
		}

		/// <summary>
		/// Bind all the valid data to the form
		/// </summary>
		private void BindForm()
		{
			EmailAddressSetting.Text = _theSubscriber.EmailAddress;
		    BounceCountSetting.Text = _theSubscriber.BounceCount.ToString();

			// The custom field rows were already created in OnInit; here they only receive values.
			SetupSubscribedToList();
			FillCustomFieldSettings();
			FillBounceList();
			FillMessageLog();
		}

		/// <summary>
		/// Setup the messages from the message log
		/// </summary>
		private void FillMessageLog()
		{
			if (_theSubscriber == null)
				return;

			// Each log entry is projected with its list address, looked up by ID in _allLists.
			var messages = from log in _theSubscriber.MessageLog
							select new
									{
										UID = log.MessageUID,
										MailingListName = _allLists.FirstOrDefault(l => l.ID == log.MailingListID).ListAddress,
										SentAt = log.SentAt,
										MailingListID = log.MailingListID
									};

			// Shows only messages from the list the page was opened for.
			if (_listId > 0)
				messages = messages.Where(m => m.MailingListID == _listId);

			// Newest messages first.
			messages = messages.OrderByDescending(m => m.SentAt);
			MessageLogGrid.DataSource = messages;
			MessageLogGrid.DataBind();
		}

		/// <summary>
		/// Setup the list of bounces
		/// </summary>
		/// <returns></returns>
		private void FillBounceList()
		{
			if (_theSubscriber == null)
				return;

			// Newest bounces first.
			IOrderedEnumerable<BounceLogEntry> temp = _theSubscriber.Bounces.OrderByDescending(b => b.BounceTime);

			BounceGrid.QuickBind(temp.ToList());
		}

		/// <summary>
		/// Setup the visible subscribedto list
		/// </summary>
		private void SetupSubscribedToList()
		{
			if (_theSubscriber == null)
				return;

			// The "no lists" notice shows only when the domain has no mailing lists at all.
			NoListsDiv.Visible = SubscribedToList.Items.Count == 0;
			foreach (ListItem item in SubscribedToList.Items)
			{
				// Ticks each box whose list ID matches one of the subscriber's lists.
				if (_theSubscriber.SubscribedLists.Any(l => l.ID == Convert.ToInt32(item.Value)))
					item.Selected = true;
			}
		}

		/// <summary>
		/// Add the default field definitions or the used field definitions
		/// </summary>
		private void AddCustomFieldSettings()
		{
			// With no stored values, rows come from the domain's field definitions, and a blank
			// SubscriberField is added for each definition so SetFieldValues has something to
			// write into. Otherwise rows come from the stored values.
			if (_theSubscriber.FieldValues.Count == 0)
			{
				var fieldDefs = RemoteWrapper.GetMailListSubscriberFieldDefinitions(Global.CurrentUser);
				NoSubscriberFieldsDiv.Visible = fieldDefs.Count == 0;
				foreach (SubscriberFieldDefinition fd in fieldDefs)
				{
					// The ID is the field name plus "_Setting", e.g. "Company" becomes
					// "Company_Setting"; FillCustomFieldSettings and SetFieldValues depend on this
					// pattern.
					var item = new TextSetting {ID = fd.Name + "_Setting", LabelText = fd.Name};
					CustomFieldsSettings.Rows.Add(item);
					_theSubscriber.FieldValues.Add(new SubscriberField { Name = fd.Name, FieldID = fd.ID, SubscriberID = _theSubscriber.ID, Value = string.Empty });
				}
			}
			else
			{
				NoSubscriberFieldsDiv.Visible = _theSubscriber.FieldValues.Count == 0;
				foreach (SubscriberField field in _theSubscriber.FieldValues)
				{
					var item = new TextSetting { ID = field.Name + "_Setting", LabelText = field.Name };
					CustomFieldsSettings.Rows.Add(item);
				}
			}
		}

		/// <summary>
		/// Fill the custom field settings with valid data
		/// </summary>
		private void FillCustomFieldSettings()
		{
			if (_theSubscriber.FieldValues.Count == 0)
				return;
			List<BaseSetting> settings;
			FindValidatedControls(out settings);
			// Maps each row ID to its stored value; because the rows were built from these same
			// FieldValues, every row finds its entry.
			var fieldNameDict = new Dictionary<string, string>();
			foreach (SubscriberField field in _theSubscriber.FieldValues)
				fieldNameDict[field.Name + "_Setting"] = field.Value;

			foreach (TextSetting setting in CustomFieldsSettings.Rows)
				setting.Text = fieldNameDict[setting.ID];
		}

		/// <summary>
		/// Save the icon was clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SaveIcon_Click(object sender, EventArgs e) 
		{
			if (!ValidateSettings()) 
				return;

			if (_id == 0)
			{
				foreach (string email in EmailAddressSettingMulti.Text.Replace("\r\n", "\n").Split('\n').Where(email => EmailParser.IsValidEmail(email)))
				{
					_theSubscriber.EmailAddress = email;
					SetFieldValues();
					// SetSubscribedTo clears and rebuilds the lists from the checkboxes, so the
					// list added below in one pass does not pile up over later ones.
					SetSubscribedTo();
					try
					{
						if (_listId != 0 && _listtype.HasValue())
						{
							_theSubscriber.SubscribedLists.Add(new MailingList { ID = _listId });
							// Only these two values cause a save in this branch.
							switch (_listtype)
							{
								case "subscribers":
									RemoteWrapper.SaveMailListSubscriberWithDetails(Global.CurrentUser, _theSubscriber, ListSubscriberType.Subscriber);
									break;
								case "digestsubscribers":
									RemoteWrapper.SaveMailListSubscriberWithDetails(Global.CurrentUser, _theSubscriber, ListSubscriberType.Digest);
									break;
							}
						}
						else
							RemoteWrapper.SaveMailListSubscriberWithDetails(Global.CurrentUser, _theSubscriber);
					}
					catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
					{
						// A failure sets the message but does not stop the loop; the remaining
						// addresses are still tried.
						ResultFailure = GlobalStrings.EmailAddressInUse;
					}
					catch (Exception)
					{
						ResultFailure = GlobalStrings.FailedToSaveSettings;
					}
				}
			}
			else {
				_theSubscriber.EmailAddress = EmailAddressSetting.Text;
				SetFieldValues();
				SetSubscribedTo();
				try
				{
					if (_listId != 0 && _listtype.HasValue())
					{
						// The checkboxes may already include this list, so it is added only when
						// missing.
						if (!_theSubscriber.SubscribedLists.Any(p => p.ID == _listId))
							_theSubscriber.SubscribedLists.Add(new MailingList { ID = _listId });
						switch(_listtype)
						{
							case "subscribers":
								RemoteWrapper.SaveMailListSubscriberWithDetails(Global.CurrentUser, _theSubscriber, ListSubscriberType.Subscriber);
								break;
							case "digestsubscribers":
								RemoteWrapper.SaveMailListSubscriberWithDetails(Global.CurrentUser, _theSubscriber, ListSubscriberType.Digest);
								break;
						}
					}
					else
						RemoteWrapper.SaveMailListSubscriberWithDetails(Global.CurrentUser, _theSubscriber);
				}
				catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
				{
					ResultFailure = GlobalStrings.EmailAddressInUse;
				}
				catch (Exception)
				{
					ResultFailure = GlobalStrings.FailedToSaveSettings;
				}
			}
			// Registered whether the save succeeded or not.
			ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
		}

		/// <summary>
		/// Set the Subscribers to list references
		/// </summary>
		private void SetSubscribedTo()
		{
			// Membership is fully replaced by the checked boxes; each list object carries only its
			// ID.
			_theSubscriber.SubscribedLists.Clear();
			
			foreach (ListItem item in SubscribedToList.CheckBoxList.Items.Cast<ListItem>().Where(item => item.Selected))
				_theSubscriber.SubscribedLists.Add(new MailingList {ID=Convert.ToInt32(item.Value)});
		}

		/// <summary>
		/// Set the custom field settings values
		/// </summary>
		private void SetFieldValues()
		{
			var rows = CustomFieldsSettings.Rows;
			var fieldNameDict = new Dictionary<string, string>();
			foreach (TextSetting setting in rows)
			{
				// Removes the "_Setting" suffix, e.g. "Company_Setting" becomes "Company", to
				// match the field's Name.
				string fieldName = setting.ID.Substring(0, setting.ID.IndexOf("_Setting"));
				fieldNameDict[fieldName] = setting.Text;
			}
			// Each field takes the value typed into its row, looked up by name.
			foreach (SubscriberField field in _theSubscriber.FieldValues)
				field.Value = fieldNameDict[field.Name];
		}
	}
}
