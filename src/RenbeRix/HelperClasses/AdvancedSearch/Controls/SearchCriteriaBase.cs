using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace RenbeRix.HelperClasses.AdvancedSearch.Controls
{
	/// <summary>
	/// Base for a labeled search-criteria input: a div holding an optional label and a textbox,
	/// built during OnInit so the child controls exist before view state and postback data are
	/// loaded.
	/// </summary>
	public abstract class SearchCriteriaBase : Control, INamingContainer
	{
		/// <summary>
		/// Constructor
		/// </summary>
		protected SearchCriteriaBase()
		{
			ShowLabel = true;
			TextBox = new TextBox();
			OuterContainer = new HtmlGenericControl("div");
		}

		/// <summary>
		/// Gets/Sets the resource id used for loading the label
		/// </summary>
		[Bindable(true)]
		[Category("Behavior")]
		[DefaultValue("")]
		public string LabelResourceID { get; set; }

		/// <summary>
		/// Gets the text
		/// </summary>
		public string Text
		{
			get { return TextBox.Text; }
		}

		/// <summary>
		/// Gets/Sets the value of the search string criteria
		/// </summary>
		public abstract string Value { get; set; }

		/// <summary>
		/// Gets/Sets the content textbox
		/// </summary>
		public TextBox TextBox { get; set; }

		/// <summary>
		/// Gets the outer container
		/// </summary>
		protected HtmlGenericControl OuterContainer { get; set; }

		/// <summary>
		/// Gets/Sets the schema key
		/// </summary>
		public string CriteriaKey { get; set; }

		/// <summary>
		/// Gets/Sets if the label will be shown
		/// </summary>
		public bool ShowLabel { get; set; }

		/// <summary>
		/// Create controls
		/// </summary>
		protected virtual void CreateControls()
		{
			// Child IDs are derived from this control's ID, so ID must be set before Init; the
			// container takes the bare ID, the textbox gets the "TextBox" suffix and the label the
			// "Label" suffix.
			TextBox.ID = ID + "TextBox";
			Label label = new Label()
			{
				AssociatedControlID = TextBox.ID,
				Text = GlobalString(LabelResourceID),
				ID = ID + "Label"
			};
			// The label is always built, which resolves its resource string, but it is only added
			// when ShowLabel is true.
			if (ShowLabel)
				OuterContainer.Controls.Add(label);
			OuterContainer.Controls.Add(TextBox);
			OuterContainer.ID = ID;
			Controls.Add(OuterContainer);
		}

		protected override void OnInit(EventArgs e)
		{
			// Controls are created before base.OnInit so they exist when later Init handlers run.
			CreateControls();
			base.OnInit(e);
		}

		private string GlobalString(string id)
		{
			// "@" ids are passed to the global lookup with the prefix kept, "~" ids with it
			// stripped, and any other id is treated as page-scoped.
			if (id.IsNullOrEmpty())
				return "";
			if (id.StartsWithInvariant("@"))
				return ResourceManager.GetGlobalResourceString(id);
			else if (id.StartsWithInvariant("~"))
				return ResourceManager.GetGlobalResourceString(id.Substring(1));
			else
				return GetPageResourceString(id);
		}

		private string GetPageResourceString(string id)
		{
			// Uses the page's base type, so the key follows the code-behind class and not the
			// compiled page class; "RenbeRix.Inbox" with id "Title" gives "Inbox_Title", with
			// "Inbox_" as the second argument.
			string pageId = Page.GetType().BaseType.ToString();
			if (pageId.StartsWith("RenbeRix."))
				pageId = pageId.Substring("RenbeRix.".Length);
			return ResourceManager.GetGlobalResourceString(string.Format("{0}_{1}", pageId, id), string.Format("{0}_", pageId));
		}
	}
}
