/*
 * Confirmation panel that renders a titled table of rows followed by a yes button, a separator and
 * a no button, all child controls built in OnInit. The rows come from Items, each written as a
 * label cell and a bold value cell, or from the raw InnerHTML string when ManualOverride is on.
 * The title and button captions are global resource keys. Render copies the button keys, images
 * and CSS class onto the child buttons before writing them, so the buttons always follow this
 * box's properties. Items is saved beside the base view state in a Pair, since a
 * ListItemCollection manages its own state.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using EvbeDex.Web;

namespace RenbeRix.UserControls
{
	[DefaultProperty("Title")]
	[ToolboxData("<{0}:YesNoBox runat=server></{0}:YesNoBox>")]
	public class YesNoBox : System.Web.UI.WebControls.WebControl
	{
        /// <summary>
        /// Public, so a hosting page can subscribe to the buttons' Click events.
        /// </summary>
        public SkinTextImageButton btnYes;
        public SkinTextImageButton btnNo;
        public IconBarSeparator imgSep;
        
		/// <summary>
		/// This class only stores and returns this value; nothing here reads it.
		/// </summary>
		[Category("Behavior"), Bindable(true), DefaultValue("")]
		public string OperationID
		{
			get 
			{
				if ( this.ViewState[ "OperationID" ] == null )
					return "";
				return (string) this.ViewState[ "OperationID" ]; 
			}
			set 
			{
				this.ViewState[ "OperationID" ] = value;
			}
		}

		[Category("Behavior"), Bindable(true), DefaultValue("")]
		public string OperationArg
		{
			get 
			{
				if ( this.ViewState[ "OperationArg" ] == null )
					return "";
				return (string) this.ViewState[ "OperationArg" ]; 
			}
			set 
			{
				this.ViewState[ "OperationArg" ] = value;
			}
		}
        
		[Category("Appearance"), Bindable(true), DefaultValue("")]
		public string TitleResourceIDGlobal
		{
			get 
			{ 
				if ( this.ViewState[ "TitleResourceIDGlobal" ] == null )
					return "";
				return (string) this.ViewState[ "TitleResourceIDGlobal" ];
			}
			set 
			{
				this.ViewState[ "TitleResourceIDGlobal" ] = value;
			}
		}
        
		[Category("Appearance"), Bindable(true), DefaultValue("")]
		public string InnerHTML
		{
			get 
			{
				if ( this.ViewState[ "InnerHTML" ] == null )
					return "";
				return (string) this.ViewState[ "InnerHTML" ];
			}
			set 
			{
				this.ViewState[ "InnerHTML" ] = value;
			}
		}
        
		[Category("Appearance"), Bindable(true), DefaultValue("@OK")]
		public string YesResourceIDGlobal
		{
			get 
			{
				// With nothing set, the yes caption key defaults to "@OK" and the no key to
				// "@Cancel".
				if ( this.ViewState[ "YesResourceIDGlobal" ] == null )
					return "@OK";
				return (string) this.ViewState[ "YesResourceIDGlobal" ];
			}
			set 
			{
				this.ViewState[ "YesResourceIDGlobal" ] = value;
			}
		}
		        
		[Category("Appearance"), Bindable(true), DefaultValue("@Cancel")]
		public string NoResourceIDGlobal
		{
			get 
			{
				if ( this.ViewState[ "NoResourceIDGlobal" ] == null )
					return "@Cancel";
				return (string) this.ViewState[ "NoResourceIDGlobal" ];
			}
			set 
			{
				this.ViewState[ "NoResourceIDGlobal" ] = value;
			}
		}

		/// <summary>
		/// Used as the colspan of the button row, so it should match the cells per row; generated
		/// rows have two.
		/// </summary>
		[Category("Appearance"), Bindable(true), DefaultValue("2")]
		public int ColumnCount
		{
			get 
			{
				if ( this.ViewState[ "ColumnCount" ] == null )
					return 2;
				return (int) this.ViewState[ "ColumnCount" ];
			}
			set 
			{
				this.ViewState[ "ColumnCount" ] = value;
			}
		}
        
		/// <summary>
		/// The text of the title bar: the global string TitleResourceIDGlobal names.
		/// </summary>
		protected virtual string TitleText
		{
			get { return ResourceManager.GetGlobalResourceString(this.TitleResourceIDGlobal); }
		}

		/// <summary>
		/// With ManualOverride off, builds one two-cell row per item, e.g. item ("Size", "10")
		/// gives &lt;td&gt;Size&lt;/td&gt;&lt;td&gt;&lt;b&gt;10&lt;/b&gt;&lt;/td&gt;. With it on,
		/// returns InnerHTML as given.
		/// </summary>
		public string GenerateInnerHTML()
		{
			if (!this.ManualOverride)
			{
				StringBuilder strReturn = new StringBuilder();
				foreach (ListItem li in this.Items)
					strReturn.AppendFormat("<tr class=settingscontent><td>{0}</td><td><b>{1}</b></td></tr>\r\n", li.Text, li.Value);
				return strReturn.ToString();
			}
			else
				return this.InnerHTML;
		}

		[Category("Behavior"), Bindable(true), DefaultValue("false")]
		public bool ManualOverride
		{
			get 
			{
				if ( this.ViewState[ "ManualOverride" ] == null )
					return false;
				return (bool) this.ViewState[ "ManualOverride" ];
			}
			set 
			{
				this.ViewState[ "ManualOverride" ] = value;
			}
		}
        
		[Category("Behavior"), Bindable(true)]
		public ListItemCollection Items
		{
			get 
			{
				// Created on first access. If view state tracking has already begun, the new
				// collection starts tracking too, so later changes are saved.
				if ( this.items == null )
				{
					this.items = new ListItemCollection();
					if ( this.IsTrackingViewState )
						((IStateManager) this.items).TrackViewState();
				}
				return this.items;
			}
			set 
			{
				this.items = value;
			}
		}
		private ListItemCollection items;

		// The items keep their state as a list control's do: a ListItemCollection is not serializable
		// into the view state as one value.
		protected override void TrackViewState()
		{
			// A collection created before tracking began starts tracking here.
			base.TrackViewState();
			if ( this.items != null )
				((IStateManager) this.items).TrackViewState();
		}

		protected override object SaveViewState()
		{
			// First holds the base state. Second holds the items' state, or null when Items was
			// never touched.
			return new Pair(base.SaveViewState(), this.items == null ? null : ((IStateManager) this.items).SaveViewState());
		}

		protected override void LoadViewState(object savedState)
		{
			// Reads the Pair written by SaveViewState. Going through Items creates the collection
			// if needed before loading into it.
			Pair state = (Pair) savedState;
			base.LoadViewState(state.First);
			if ( state.Second != null )
				((IStateManager) this.Items).LoadViewState(state.Second);
		}
        
		protected override void OnInit(EventArgs e)
		{
            this.btnYes = new SkinTextImageButton();
            // Children share this box's Site, so their design-mode checks see the same designer.
            this.btnYes.Site = this.Site;
            this.Controls.Add(btnYes);

            this.imgSep = new IconBarSeparator();
            // The separator holds no state, so its view state is turned off.
            this.imgSep.EnableViewState = false;
            this.imgSep.Site = this.Site;
            this.Controls.Add(imgSep);

            this.btnNo = new SkinTextImageButton();
            this.btnNo.Site = this.Site;
            this.Controls.Add(btnNo);

			base.OnInit (e);
		}

		protected override void Render(System.Web.UI.HtmlTextWriter output)
		{
            // Set on every render, so a change to the box's caption keys reaches the buttons
            // without touching them directly.
            this.btnYes.ResourceIDGlobal = this.YesResourceIDGlobal;
            btnYes.ImageFile = "Icons/OK.gif";
            btnYes.CssClass = "datagridbuttonbarlink";

            this.btnNo.ResourceIDGlobal = this.NoResourceIDGlobal;
            btnNo.ImageFile = "Icons/Cancel.gif";
            btnNo.CssClass = "datagridbuttonbarlink";

			try
			{
				// Opens the outer tables up to the button cell, with {0} the title, {1} the
				// generated rows and {2} the button row's colspan.
				output.Write(string.Format(@"
<TABLE align=""center"">
	<tr>
		<td>
			<TABLE class=""innerpage"" cellSpacing=""0"" cellPadding=""0"" width=350>
				<tr>
					<td class=""innerpageheaderl"">&nbsp;</td>
					<td class=""innerpageheader"">{0}</td>
					<td class=""innerpageheaderr"">&nbsp;</td>
				</tr>
				<tr>
					<td colspan=""3"">
						<TABLE cellpadding=""0"" cellspacing=""0"" class=""innerpagemain"">
							<tr>
								<td class=""innerpagecontentarea"">
									<TABLE class=""settingscontent"" width=""100%"" cellpadding=""2"">
										{1}
										<tr class=""settingscontent"">
											<TD vAlign=""middle"" align=""right"" colspan=""{2}"">
												<br>", 
					TitleText, // 0
					GenerateInnerHTML(), 
					this.ColumnCount));

				// Writes the yes button, separator and no button in the order OnInit added them.
				this.RenderChildren(output);

				output.Write(@"
											</TD>
										</tr>
									</TABLE>
								</td>
							</tr>
						</TABLE>
					</td>
				</tr>
			</TABLE>
		</td>
	</tr>
</TABLE>");
			}
			catch(Exception exc)
			{
				// An exception while building the markup is written into the page as text instead
				// of propagating.
				output.Write(exc.ToString());
			}
		}
	}
}
