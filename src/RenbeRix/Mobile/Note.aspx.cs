/*
 * Code-behind for the mobile page that lets a user create or edit a note, either their own or one
 * shared with them. On page load, SetupNote reads the query string through lazily cached
 * properties, sets the header title, and writes the note form as jQuery Mobile list markup into
 * ltrlNote. It serializes a NoteInfo into the NoteParameters hidden field and stores a navigation
 * key in NavHistory. Three static web methods do the server work: checking share permissions,
 * merging new categories into the user's category list, and saving a note. Each web method reports
 * failure through a GenericResult instead of throwing.
 */
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenbeRix.Mobile
{
	public class Note : HelperClasses.MobilePage
	{
		/// <summary>
		/// Backing fields for the query-string properties below; null means the value has not been
		/// read yet.
		/// </summary>
		private string _noteId, _ownerId, _action;
		/// <summary>
		/// Nullable so that a cached false can be told apart from a value not yet read.
		/// </summary>
		private bool? _edit, _shared;

		protected Label lblHeaderTitle;
		protected HiddenField NavHistory;
		protected HiddenField NoteParameters;
		protected HiddenField NewCategoryItem;
		protected ScriptManager ScriptManager1;
		protected Literal ltrlNote;

		public String NoteID
		{
			// Read once per request and cached; a missing noteId becomes "", which the page treats
			// as the new-note case.
			get { return _noteId ?? (_noteId = Request.QueryString["noteId"] ?? ""); }
		}
		public Boolean Edit
		{
			// Falls back to false when the edit parameter is absent, as Shared does below.
			get { return (_edit ?? (_edit = Request.QueryBool("edit", false))).Value; }
		}
		public Boolean Shared
		{
			get { return (_shared ?? (_shared = Request.QueryBool("shared", false))).Value; }
		}

		public String OwnerID
		{
			// A missing ownerId becomes "", which means the note belongs to the current user.
			get { return _ownerId ?? (_ownerId = Request.QueryString["ownerId"] ?? ""); }
		}
		public String Action
		{
			get { return _action ?? (_action = Request.QueryString["action"] ?? ""); }
		}

		#region Event Handlers
		protected override void OnInit(EventArgs e)
		{
			// Page_Load is attached here, so SetupNote runs on every request, including postbacks.
			Load += Page_Load;
			base.OnInit(e);
		}
		protected void Page_Load(object sender, EventArgs e)
		{
			SetupNote();
		}

		#endregion

		#region Web Methods
		[System.Web.Services.WebMethod]
		public static GenericResult ValidatePermissions(String noteParameters, String action)
		{
			// Delegates to the base page helper and fixes the share type to notes.
			return HelperClasses.MobilePage.ValidatePermissions(noteParameters, action, SharingItem.Notes);
		}

		[System.Web.Services.WebMethod]
		public static GenericResult AddCategory(String newCategoryEntry)
		{
			var result = new GenericResult();
			try
			{
				// The user's existing category list is read first, so the list written back at the
				// end keeps it.
				var categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

				// Tracks only the existing categories, so repeated entries in the stored list are
				// dropped.
				var categoryCheck = new HashSet<string>();
				var currentCategories = new List<string>();

				// Add the new categories
				if (newCategoryEntry.Split(',').Length > 0) { foreach (var c in newCategoryEntry.Split(',')) currentCategories.Add(c); }
				else currentCategories.Add(newCategoryEntry);

				// New entries come first, then the existing ones once each. For example, entry
				// "A,B" with stored ["C","C"] writes ["A","B","C"].
				foreach (var currentCategory in categories)
				{
					if (categoryCheck.Contains(currentCategory)) continue;
					categoryCheck.Add(currentCategory);

					currentCategories.Add(currentCategory);
				}

				// Replaces the whole stored list with the merged one.
				RemoteWrapper.SetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress, currentCategories.ToArray());
				result.Result = true;
				return result;
			}
			catch
			{
				// Any exception, including a null newCategoryEntry, ends here as a generic failure
				// message.
				result.Message = String.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
				result.Result = false;
				return result;
			}
		}

		[System.Web.Services.WebMethod]
		public static GenericResult SaveNote(String noteParamters, String color, String categories, String note)
		{
			var result = new GenericResult();
			try
			{
				var jss = new System.Web.Script.Serialization.JavaScriptSerializer();
				var noteInfo = new NoteInfo();

				if (!String.IsNullOrEmpty(noteParamters))
				{
					// noteParamters is expected in the same JSON shape that SetupNote writes into
					// the NoteParameters hidden field.
					noteInfo = (NoteInfo)jss.Deserialize(noteParamters, typeof(NoteInfo));
				}

				// Only the local part of the owner from the client is kept, and the current user's
				// domain is appended. For example, "bob@other" becomes "bob@" plus that domain.
				noteInfo.ResourceOwner = noteInfo.ResourceOwner.Split('@')[0] + "@" + Global.CurrentUser.Domain;
				var noteAddAccess = WebHelper.GetAccessToShareWS(Global.CurrentUser, noteInfo.ResourceOwner.Split('@')[0], SharingItem.Notes, String.Empty);
				// Only access levels other than None and Read may add or change notes.
				if (noteAddAccess == ShareAccess.None || noteAddAccess == ShareAccess.Read)
				{
					result.Result = false;
					result.Message = GlobalStrings.Sharing_NoAccessToResource;
					return result;
				}

				// Update an existing note
				if (!string.IsNullOrEmpty(noteInfo.NoteID))
				{
					// The stored note is loaded and then changed, so fields not set here keep
					// their stored values.
					var currentNote = RemoteWrapper.GetNote(Global.CurrentUser, noteInfo.ResourceOwner, noteInfo.NoteID);
					currentNote.color = color;

					// When categories is empty, the note keeps its current categories.
					if (!categories.IsNullOrEmpty())
					{
						var currentCategories = categories.Split(',');
						currentNote.Categories = currentCategories;
					}

					var addRemoveMultipleNewLineText = "";
					// Turns the client's line-break token into CRLF.
					addRemoveMultipleNewLineText = note.Replace("\\lb", "\r\n");
					addRemoveMultipleNewLineText = addRemoveMultipleNewLineText.Replace("\\\\lb", "\r\n");
					// Normalizes every line ending to CRLF. For example, "a\nb\r\nc" becomes
					// "a\nb\nc" and then "a\r\nb\r\nc".
					addRemoveMultipleNewLineText = addRemoveMultipleNewLineText.Replace("\r\n", "\n").Replace("\n", "\r\n");

					currentNote.text = addRemoveMultipleNewLineText;
					RemoteWrapper.UpdateNote(Global.CurrentUser, noteInfo.ResourceOwner, currentNote);
				}
				else // Add note
				{
					var newNote = new global::ZallaLio.RemoteInterface.DataClasses.NoteData();
					newNote.color = color;

					// Categories are always split here, so an empty string gives a single empty
					// entry.
					var currentCategories = categories.Split(',');
					newNote.Categories = currentCategories;

					var addRemoveMultipleNewLineText = "";
					addRemoveMultipleNewLineText = note.Replace("\\lb", "\r\n");
					addRemoveMultipleNewLineText = addRemoveMultipleNewLineText.Replace("\\\\lb", "\r\n");
					addRemoveMultipleNewLineText = addRemoveMultipleNewLineText.Replace("\r\n", "\n").Replace("\n", "\r\n");

					newNote.text = addRemoveMultipleNewLineText;
					// The note is added under the owner taken from the parameters, which may be a
					// sharing user.
					RemoteWrapper.AddNote(Global.CurrentUser, noteInfo.ResourceOwner, newNote);
				}

				result.Result = true;
				return result;
			}
			catch
			{
				result.Result = false;
				result.Message = String.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
				return result;
			}
		}
		#endregion

		#region Helper Function

		private void SetupNote()
		{
			var noteBuilder = new StringBuilder();
			// The list is opened before the try block, so the catch below can close it whatever
			// fails.
			noteBuilder.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\">");
			try
			{
				var jss = new System.Web.Script.Serialization.JavaScriptSerializer();
				var noteInfo = new NoteInfo();
				var showCategory = true;

				// Update header title with New Note or Edit Note
				var sb = new StringBuilder(String.Format("{0} {1}", String.IsNullOrEmpty(NoteID) ? GlobalStrings.New : GlobalStrings.Edit, GlobalStrings.Note));
				// The finally block sets the header even if the share-connector lookup throws.
				// That exception then reaches the outer catch, which leaves the form empty.
				try
				{
					if (String.IsNullOrEmpty(OwnerID))
					{
						sb.Append(" - " + GlobalStrings.MyNotes);
					}
					else
					{
						// Picks the notes connector whose owner matches OwnerID. When none
						// matches, the title gets no owner suffix.
						var selectedConnector = UserCache.GetUsersShareConnectors(Global.CurrentUser)
							.Where(p => p.ShareType == SharingItem.Notes)
							.FirstOrDefault(p => p.OwnerUsername == OwnerID);
						if (selectedConnector != null)
						{
							sb.Append(" - " + HttpUtility.HtmlEncode(selectedConnector.FriendlyName));
						}
					}
				}
				finally { lblHeaderTitle.Text = sb.ToString(); }

				// Edit Note
				if (!String.IsNullOrEmpty(NoteID))
				{
					var resourceOwner = String.Empty;
					if (!String.IsNullOrEmpty(OwnerID))
					{
						// Without access to the owner's share, the throw skips all form markup,
						// and the outer catch closes the empty list.
						if (!CanAccessShare(OwnerID, SharingItem.Notes, false))
							throw new UnauthorizedAccessException();
						// Categories are per user, so they are hidden for notes owned by someone
						// else.
						showCategory = false;
						resourceOwner = OwnerID + "@" + Global.CurrentUser.Domain;
						// NavHistory holds "owner,noteId" for a shared note and just the note id
						// for the user's own note.
						NavHistory.Value = OwnerID + "," + NoteID;
						noteInfo.IsShared = true;
					}
					else
					{
						resourceOwner = Global.CurrentUser.EmailAddress;
						NavHistory.Value = NoteID;
					}

					var noteData = RemoteWrapper.GetNote(Global.CurrentUser, resourceOwner, NoteID);
					noteInfo.NoteID = NoteID;
					noteInfo.ResourceOwner = resourceOwner;

					// The serialized NoteInfo carries the note id, owner and shared flag for the
					// client to send back when saving.
					var noteParams = jss.Serialize(noteInfo);
					NoteParameters.Value = noteParams;

					noteBuilder.AppendFormat("<li>");
					noteBuilder.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
					noteBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Note);
					noteBuilder.AppendFormat("</div>");
					// The note text is HTML-encoded so that it stays plain text inside the
					// textarea.
					noteBuilder.AppendFormat("<textarea id=\"noteContent\" class=\"compose-input-adjust-textarea\">{0}</textarea>", HttpUtility.HtmlEncode(noteData.text));
					noteBuilder.AppendFormat("<div name=\"contentTooltip\" class=\"tooltip\"></div>");
					noteBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
					noteBuilder.AppendFormat("<div id=\"colorContent\" data-inline=\"false\" class=\"content-select-adjust\">");
					noteBuilder.AppendFormat("<select id=\"noteColorSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
					// Marks the option matching the stored colour as selected and drops identical
					// option strings before writing them out.
					ColorsList()
						.Select(color => new { Colors = color.EqualsInvariant(noteData.color) ? String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", color, color) : String.Format("<option value=\"{0}\">{1}</option>", color, color) })
						.DistinctBy(c => c.Colors)
						.Each(p => p.Colors.Each(q => { noteBuilder.AppendFormat(q.ToString()); }));
					noteBuilder.AppendFormat("</select>");

					if (showCategory)
					{
						noteBuilder.AppendFormat("<div id=\"statusCategoryContent\" data-inline=\"false\" class=\"content-select-adjust\">");
						noteBuilder.AppendFormat("<select id=\"noteCategorySelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
						noteBuilder.AppendFormat("<option data-placeholder=\"true\" value=\"None\">{0}</option>", GlobalStrings.NoneCategories);

						var categoriesResponse = noteData.Categories;
						// Note categories are trimmed and matched without regard to case, so a
						// stored " Work" selects the user's "work" option.
						var selectedCategories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
						foreach (var category in categoriesResponse)
						{
							selectedCategories.Add(category.Trim());
						}
						// Options come from the current user's category list, so a note category
						// missing from that list is not shown.
						var categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
						if (categories.Length > 0)
						{
							for (var i = 0; i < categories.Length; i++)
							{
								if (selectedCategories.Contains(categories[i]))
									noteBuilder.AppendFormat("<option selected=\"selected\" value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(categories[i]));
								else
									noteBuilder.AppendFormat("<option value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(categories[i]));
							}
						}
						noteBuilder.AppendFormat("</select>");
						noteBuilder.AppendFormat("</div>");
					}
					noteBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
					noteBuilder.AppendFormat("</li>");
					noteBuilder.AppendFormat("</ul>");
				}
				else
				{
					// Adding a new note
					noteInfo.ResourceOwner = Global.CurrentUser.EmailAddress;
					if (Shared && !String.IsNullOrEmpty(OwnerID))
					{
						showCategory = false;
						// Keys for navigating back are "SharedNotes,owner" for a shared note and
						// "MyNotes" for the user's own note.
						NavHistory.Value = "SharedNotes," + OwnerID;
						noteInfo.ResourceOwner = OwnerID + "@" + Global.CurrentUser.Domain;
						noteInfo.IsShared = true;
					}
					else
					{
						NavHistory.Value = "MyNotes";
					}

					var noteParams = jss.Serialize(noteInfo);
					NoteParameters.Value = noteParams;

					noteBuilder.AppendFormat("<li>");
					noteBuilder.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
					noteBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Note);
					noteBuilder.AppendFormat("</div>");
					noteBuilder.AppendFormat("<textarea id=\"noteContent\" class=\"compose-input-adjust-textarea\"></textarea>");
					noteBuilder.AppendFormat("<div name=\"contentTooltip\" class=\"tooltip\"></div>");
					noteBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
					noteBuilder.AppendFormat("<div id=\"colorContent\" data-inline=\"false\" class=\"content-select-adjust\">");
					noteBuilder.AppendFormat("<select id=\"noteColorSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
					// No colour is preselected, so the first entry of ColorsList is shown first.
					ColorsList().Each(p => noteBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", p, p));
					noteBuilder.AppendFormat("</select>");
					noteBuilder.AppendFormat("</div>");

					// Fetched even when showCategory is false, so a failure here also empties the
					// form.
					var categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
					if (showCategory)
					{
						noteBuilder.AppendFormat("<div id=\"statusCategoryContent\" data-inline=\"false\" class=\"content-select-adjust\">");
						noteBuilder.AppendFormat("<select id=\"noteCategorySelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
						noteBuilder.AppendFormat("<option data-placeholder=\"true\" value=\"None\">{0}</option>", GlobalStrings.NoneCategories);

						if (categories.Length > 0)
						{
							foreach (var p in categories)
							{
								noteBuilder.AppendFormat("<option value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(p));
							}
						}
						noteBuilder.AppendFormat("</select>");
						noteBuilder.AppendFormat("</div>");
					}
					noteBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
					noteBuilder.AppendFormat("</li>");
					noteBuilder.AppendFormat("</ul>");
				}
			}
			catch { noteBuilder.AppendFormat("</ul>"); }

			ltrlNote.Text = noteBuilder.ToString();
		}

		/// <summary>
		/// Builds a fresh list on each call from the localized colour names. Its order sets the
		/// order of the dropdown options.
		/// </summary>
		private List<String> ColorsList()
		{
			return new List<String>
			{
				GlobalStrings.white,
				GlobalStrings.Yellow,
				GlobalStrings.pink,
				GlobalStrings.Green,
				GlobalStrings.Blue
			};
		}
		#endregion
	}
}
