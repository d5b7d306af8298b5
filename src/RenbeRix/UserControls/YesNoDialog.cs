using System;
using System.Web;

namespace RenbeRix.UserControls
{
	/// <summary>
	/// The confirmation box of the older pages: a YesNoBox with a plain title text, raising
	/// OnYesClick and OnNoClick. Unless UseManualCancel, No hides the box itself.
	/// </summary>
	public class YesNoDialog : YesNoBox
	{
		public event EventHandler OnYesClick;
		public event EventHandler OnNoClick;

		public string TitleBarText
		{
			get { return (string)ViewState["TitleBarText"] ?? string.Empty; }
			set { ViewState["TitleBarText"] = value; }
		}

		public bool UseManualCancel
		{
			get { return ViewState["UseManualCancel"] != null && (bool)ViewState["UseManualCancel"]; }
			set { ViewState["UseManualCancel"] = value; }
		}

		public int Columns
		{
			get { return ColumnCount; }
			set { ColumnCount = value; }
		}

		protected override string TitleText
		{
			get { return HttpUtility.HtmlEncode(TitleBarText); }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			btnYes.Click += delegate(object sender, EventArgs args)
			{
				if (OnYesClick != null)
					OnYesClick(this, args);
			};
			btnNo.Click += delegate(object sender, EventArgs args)
			{
				if (!UseManualCancel)
					Visible = false;
				if (OnNoClick != null)
					OnNoClick(this, args);
			};
		}
	}
}
