using System;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using EvbeDex.Web;
using EvbeDex.Web.Controls;

using SMModel=EvbeDex.ZallaLio.Remoting;
using SMRemoting=EvbeDex.ZallaLio.Remoting;

namespace RenbeRix
{
    /// <summary>
	/// Summary description for CustomPage.
	/// </summary>
	public class CustomPage : EvbeDex.Web.CustomPageBase
	{
        public const string LinkTemplate = "<a href=\"{0}\" class=datagridbuttonbarlink><img src=\"{1}\" align=absmiddle border=0> {2}</a>";

        public const string GLOBAL_Back                         = "@Back";
        public const string GLOBAL_Cancel                       = "@Cancel";
        public const string GLOBAL_ClickToEditItem				= "@ClickToEditItem";
        public const string GLOBAL_Count						= "@Count";
        public const string GLOBAL_Delete						= "@delete";
        public const string GLOBAL_Remove						= "@remove";
        public const string GLOBAL_GeneralPageError				= "@GeneralPageError";
        public const string GLOBAL_IMAP                         = "@IMAP";
        public const string GLOBAL_LDAP                         = "@LDAP";
        public const string GLOBAL_Item                         = "@Item";
        public const string GLOBAL_Next                         = "@Next";
        public const string GLOBAL_POP                          = "@POP";
        public const string GLOBAL_Save                         = "@Save";
        public const string GLOBAL_SMTP                         = "@SMTP";
        public const string GLOBAL_Refresh                      = "@Refresh";
        public const string GLOBAL_SettingsSaved				= "@SettingsSaved";
        public const string GLOBAL_FailedToSaveSettings			= "@FailedToSaveSettings";
        public const string GLOBAL_RowCounter					= "@RowCounter";
        public const string GLOBAL_Minute						= "@Minute";
        public const string GLOBAL_Minutes						= "@Minutes";
        public const string GLOBAL_Seconds						= "@Seconds";
        public const string GLOBAL_Enabled						= "@Enabled";
        public const string GLOBAL_ErrorInvalidInput			= "@ErrorInvalidInput";
        public const string GLOBAL_ChooseAnAction				= "@ChooseAnAction";
        public const string GLOBAL_NA							= "@NA";
        public const string GLOBAL_Go = "@Go";
        public const string GLOBAL_OK = "@OK";
        public const string GLOBAL_MB = "@MB";
        public const string GLOBAL_KB = "@KB";
        public const string GLOBAL_Ellipsis = "@...";
        public const string GLOBAL_Print = "@Print";
        public const string GLOBAL_Finish                       = "@Finish";
        public const string GLOBAL_Subject                      = "@Subject";
        public const string GLOBAL_EmailAddress                 = "@EmailAddress";
        public const string GLOBAL_FullName                     = "@FullName";
        public const string GLOBAL_Password                     = "@Password";
        public const string GLOBAL_Days                     = "@Days";

        /// <summary>
        /// QueryKey used to keep track of the original page we should return to.
        /// This value will be URL-Encoded
        /// </summary>
        protected const string QueryKey_ReturnPath = "ReturnPath";

        protected static string _ApplicationFullVersion;
        public string _footercontent = "";
        public bool AllowEveryone = false;
        private enum TriState { Unknown = 0, True = 1, False = 2 }
        private static TriState _IsEnterprise = TriState.Unknown;
        protected static string _ApplicationFriendlyName = string.Empty;

		public CustomPage()
		{
            SkinPart = "Standard";
        }

        public Size GLOBALDATA_ReportChartSize
        {
            get
            {
                return new Size(450, 170);
            }
        }

        /// <summary>
        /// This strips the application virtual path and the ".aspx" suffix from the lower-cased
        /// file path. For example, with an app path of "/mail/", the path
        /// "/mail/sysadmin/settings.aspx" gives "sysadmin/settings". The length checks stop either
        /// strip from leaving an empty string.
        /// </summary>
        public virtual string GetPageID()
        {
            string displayName = Context.Request.FilePath.ToLower();
            if (displayName.StartsWith(WebPath.VirtualAppPath.ToLower()) && displayName.Length > WebPath.VirtualAppPath.Length)
            {
                displayName = displayName.Substring(WebPath.VirtualAppPath.Length);
            }
            
            if (displayName.EndsWith(".aspx") && displayName.Length > 5)
            {
                displayName = displayName.Substring(0, displayName.Length - 5);
            }
            return displayName; 
        }

        public static string ApplicationFriendlyNameShort
        {
            get
            {
                return ResourceManager.GetGlobalResourceString("@ProductName_Short");
            }
        }

        public static bool HasEnterpriseFunctionality
        {
            get
            {
                // The edition is read from the licence once and then cached in a static field
                // shared by all requests. Assigning any value to this property clears the cache so
                // that the next read queries the licence again. Only functionalityType 1 counts as
                // not Enterprise, so every other value reports Enterprise.
                if (_IsEnterprise == TriState.Unknown)
                {
                    SMModel.LicenseData License = SMRemoting.RemoteServers.GetLicenseInfo();
                    if (License.functionalityType == 1)
                        _IsEnterprise = TriState.False;
                    else
                        _IsEnterprise = TriState.True;
                }

                return (_IsEnterprise != TriState.False);
            }
            set
            {
                _IsEnterprise = TriState.Unknown;
            }
        }

        /// <summary>
        /// "Application Friendly Name" is the name of the program (no version), used on the login and configuration pages.
        /// </summary>
        /// <returns></returns>
        public static string ApplicationFriendlyName
        {
            get
            {
                // The value is cached after the first lookup, but the resource text is looked up
                // again on each read. A Refresh call changes what later reads return.
                if ((_ApplicationFriendlyName == null) || (_ApplicationFriendlyName.Length == 0))
                {
                    RefreshApplicationFriendlyName();
                }
                return ResourceManager.GetGlobalResourceString(_ApplicationFriendlyName);
            }
        }

        public static void RefreshApplicationFriendlyName()
        {
            try
            {
                SMModel.LicenseData license = SMRemoting.RemoteServers.GetLicenseInfo();
                if (license.isActivated)
                {
                    switch (license.functionalityType)
                    {
                        case 1:
                            _ApplicationFriendlyName = "@ProductName_Professional";
                            return;

                        case 2:
                            _ApplicationFriendlyName = "@ProductName_Enterprise";
                            return;
                    }
                }
            }
            catch
            {
                // just ignore
            }
        
            _ApplicationFriendlyName = "@ProductName_Free";
        }

        /// <summary>
        /// Gets a string representing the current full version of the application.
        /// This value can be compared against another value returned by this method.
        /// The string will have dots to separate major, minor, build and revision.
        /// e.g.: "3.0.0.0"
        /// </summary>
        public static string ApplicationFullVersion
        {
            get
            {
                if (_ApplicationFullVersion == null)
                {
                    _ApplicationFullVersion = Assembly.GetExecutingAssembly().GetName(false).Version.ToString(4);
                }
                return _ApplicationFullVersion;
            }
        }

        /// <summary>
        /// Page title followed by the short product name.
        /// </summary>
        public string ApplicationTitleString
        {
            get
            {
                // Title comes first, then the short product name. ApplicationVersion is passed but
                // has no placeholder, so it never appears. Red font tags are removed because the
                // title shows as plain text.
                return string.Format("{2} - {0}", ApplicationFriendlyNameShort, ApplicationVersion, Title)
                    .Replace("<font color=red>", "")
                    .Replace("</font>", "");
            }
        }
        /// <summary>
        /// a.b.c version string
        /// </summary>
        public string ApplicationVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
            }
        }

        /// <summary>
        /// HTML Color used as the background of all charts
        /// </summary>
        public static string ChartBackgroundColor
        {
            get
            {
                return "#FFFFFF";
            }
        }

        public string DomainTitle
        {
            get
            {
                string path = Request.Url.AbsolutePath;
                // Any page whose path contains "systemadmin" is titled as the administration area,
                // even when no one is signed in. Otherwise, a user with an empty domain is shown
                // as the system admin.
                if(path.Split('?')[0].ToLower().IndexOf("systemadmin") > -1)
                    return ResourceManager.GetGlobalResourceString("@AdministrationArea");

                if(Global.CurrentUser == null)
                    return string.Empty;

                return (Global.CurrentUser.domain.Length == 0 ? ResourceManager.GetGlobalResourceString("@SystemAdmin") : Global.CurrentUser.EmailAddress);
            }
        }

        /// <summary>
        /// The permissions required for this page. (automatically based on filename)
        /// </summary>
        public string[] Roles
        {
            get
            {
                try
                {
                    // The path left after removing the app virtual path is lower-cased with the
                    // invariant culture, so it can serve as the key into Global.Permissions. Its
                    // keys must therefore be stored lower-case. If there is no entry, or the
                    // lookup fails, the result is an empty array rather than null.
                    string path = Request.Url.AbsolutePath;
                    string webVpath = WebPath.VirtualAppPath;
                    if (path.Length > webVpath.Length)
                        path = path.Substring(webVpath.Length);

                    path = path.ToLower(CultureInfo.InvariantCulture);
                    string[] roles = (string[])Global.Permissions[path];
                    if (roles == null)
                        return new string[0];

                    return roles;
                }
                catch
                {
                    return new string[0];
                }
            }
        }

        /// <summary>
        /// The title of the page that is showing on the Panel.
        /// </summary>
        public string InternalTitle
        {
            get
            {
                object o = ViewState["___InternalTitle"];
                if (o != null)
                    return (string) o;
                else
                    return string.Empty;
            }
            set
            {
                ViewState["___InternalTitle"] = value;
            }
		}

		/// <summary>
		/// Text to be placed in the footer of the page.
		/// </summary>
		/// <returns></returns>
        public string FooterContent
        {
            get
			{
                return _footercontent;
			}
			set
			{
                _footercontent = value;
			}
        }

		/// <summary>
		/// Gets the virtual path to the image folder for the current skin.
		/// </summary>
		/// <returns></returns>
        public string SkinImages
        {
            get
	        {
                return Global.SelectedSkinVPath + "Images/";
			}
        }


		/// <summary>
		/// Gets the requested Global resource string.
		/// </summary>
		/// <param name="ID">String to return.</param>
		/// <returns></returns>
		public string GlobalString(string ID)
		{
			return ResourceManager.GetGlobalResourceString(ID);
		}

		/// <summary>
		///  Returns the requested Page Resource String.
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public string PageString(string ID)
		{
			return GetPageResourceString(ID);
		}

		/// <summary>
		/// Returns the ID of the first HtmlForm among the page's top-level Controls.
		/// </summary>
		/// <returns></returns>
		protected string GetFormID()
		{
            foreach (Control ctrl in Controls)
            {
                if (ctrl.GetType() == typeof(HtmlForm))
                {
                    return ctrl.ID;
                }
            }
            return string.Empty;
        }


		/// <summary>
		/// Gets the name of the control that caused the postback
		/// </summary>
		/// <returns></returns>
		protected string GetPostBackControlName(Page sender)
		{
            return sender.Request.Form["__EVENTTARGET"];
        }

		/// <summary>
		/// Attempts to return the Resource string for app_globalresources/RenbeRix.Pagename(.aspx)_<paramref name="ID"/>.
		/// If not found, returns the global resource from app_globalresources/RenbeRix.Globalname_<paramref name="ID"/>.
		/// </summary>
		/// <param name="ID">The ID of the Resourcestring to return.</param>
		/// <returns></returns>
		protected string GetPageResourceString(string ID)
		{
            // The resource key is built from the base type name, with "RenbeRix." removed. The
            // runtime type of an ASP.NET page is the generated subclass of the code-behind class.
            // For example, the class RenbeRix.Settings and the ID "TITLE" give the key
            // "Settings_TITLE", with "Settings_" passed as the second argument.
            const string namespacePrefix = "RenbeRix.";
            string pageString = GetType().BaseType.ToString();
            if (pageString.StartsWith(namespacePrefix))
                pageString = pageString.Substring(namespacePrefix.Length);

			return ResourceManager.GetGlobalResourceString(string.Format("{0}_{1}", pageString, ID), string.Format("{0}_", pageString));
		}


		//
		// Generic skin methods
		//
		public void LoadSkinHeader()
        {
            // "SystemAdmin" parts are mapped to "sysadmin" to get the skin file name. If the
            // selected skin lacks the file, the selected skin is switched to "_default" for the
            // session, and the load is retried once. A missing file in "_default" itself is
            // rethrown.
            string skin = Global.SelectedSkin;
            string part = SkinPart;
			if(part.ToLower() == "systemadmin")
				part = "sysadmin";
			
			try
			{
                Control c = LoadControl(WebPath.VirtualSkinPath + skin + @"/" + part + "-OuterHeader.ascx");
				c.ID = part + "Header";
                Controls.AddAt(0, c);
			}
			catch(FileNotFoundException ex)
			{
                if (skin.ToLower() == "_default")
                {
                    throw ex;
                }
                // use _default as a fallback
                else
                {
                    Global.SelectedSkin = "_default";
                    // remove existing control if it was loaded already
                    if (Controls.Count > 0 && Controls[0].ID == part + "Header")
                        Controls.RemoveAt(0);
                    LoadSkinHeader();
                }
			}
		}

		// 
		// Generic skin methods
		//
		public void LoadSkinFooter()
		{
            string skin = Global.SelectedSkin;
			string part = SkinPart;
			if(part.ToLower() == "systemadmin")
				part = "sysadmin";

			try
			{
                Control c = LoadControl(WebPath.VirtualSkinPath + skin + @"/" + part + "-OuterFooter.ascx");
				c.ID = part + "Footer";
                Controls.Add(c);
			}
			catch(FileNotFoundException ex)
			{
				if(skin.ToLower() == "_default")
				{
					throw ex;
				}
				// use _default as a fallback
				else
				{
					// After falling back, both the header and the footer are reloaded from
					// "_default", so the page does not mix two skins. Any header or footer already
					// added is removed first so that none is doubled.
					Global.SelectedSkin = "_default";
					// remove existing control if it was loaded already
					if (Controls.Count > 0 && Controls[0].ID == part + "Header")
						Controls.RemoveAt(0);
					if (Controls.Count > 0 && Controls[Controls.Count - 1].ID == part + "Footer")
						Controls.RemoveAt(Controls.Count - 1);
					LoadSkinHeader();
					LoadSkinFooter();
				}
			}
		}

		#region Show Errors
		public void ShowError(string FriendlyText, Exception ex)
		{
            if (ex != null)
            {
                ShowError(FriendlyText, ex.ToString());
            }
            else
            {
                ShowError(FriendlyText, "");
            }
        }
        public void ShowError(string FriendlyText, string ExceptionText)
        {
            ShowError(FriendlyText, ExceptionText, false);
        }
        public void ShowError(string FriendlyText, Exception ex, bool LogToFile)
		{
            if (ex != null)
            {
                ShowError(FriendlyText, ex.ToString(), LogToFile);
            }
            else
            {
                ShowError(FriendlyText, "", LogToFile);
            }
        }

        /// <summary>
        /// The exception text is added to the shown message only in debug mode, with line breaks
        /// turned into &lt;br&gt;. The LogToFile argument is not used here. A null ExceptionText in
        /// debug mode throws.
        /// </summary>
        public void ShowError(string FriendlyText, string ExceptionText, bool LogToFile)
		{
            ResultFailure = FriendlyText;

			if(Global.DebugMode)
            {
                ResultFailure = ResultFailure + "<br>" + ExceptionText.Replace("\r\n", "<br>");
            }
		}
		#endregion

		#region Input validation methods
		/// <summary>
		/// Recusively searches a Control's child controls for all controls of a type
		/// </summary>
		/// <param name="list"> An ArrayList to add Controls that have been found</param>
		/// <param name="c"> The Control that contains the controls that we want to find</param>
        protected void GetControls(ref ArrayList list, Control c)
        {
            foreach (Control Child in c.Controls)
            {
                list.Add(Child);
                GetControls(ref list, Child);
            }
        }

		/// <summary>
		/// Validates a single ValidatedTextBox
		/// </summary>
		/// <param name="TextBox"></param>
		/// <returns></returns>
		public virtual bool VerifyInput(ValidatedTextBox TextBox)
		{
            return VerifyInput(new ValidatedTextBox[] {TextBox});
		}

		/// <summary>
		/// Validates an array of ValidatedTextBoxes
		/// </summary>
		/// <param name="TextBoxes"></param>
		/// <returns></returns>
		public virtual bool VerifyInput(ValidatedTextBox[] TextBoxes)
		{
			// All failed boxes are gathered into one message rather than stopping at the first. A
			// box with no Description is named from its ID. For example, "txtFirstName" is shown
			// as "First Name", with the "txt" prefix dropped and a space put before each capital
			// after the first letter.
			StringBuilder message = new StringBuilder();
            message.AppendFormat("{0}<br>", GlobalString("HelperClasses.CustomPage_PleaseCorrectFollowing"));
			int errorCount = 0;
            foreach (ValidatedTextBox txtBox in TextBoxes)
            {
                ValidatedTextBox box = txtBox as ValidatedTextBox;
                if (!box.Validate())
                {
                    if (errorCount > 0)
                    {
                        message.Append(", <br>");
                    }

                    if (box.Description != null && box.Description.Length > 0)
                    {
                        message.Append(box.Description);
                    }
                    else if (box.ID.StartsWith("txt") && box.ID.Length >= 4)
                    {
                        message.Append(box.ID[3]);
                        for (int i = 4; i < box.ID.Length; i++)
                        {
                            if (char.IsUpper(box.ID[i]))
                            {
                                message.Append(' ');
                            }
                            message.Append(box.ID[i]);
                        }
                    }
                    else
                    {
                        message.Append(box.ID);
                    }
                    errorCount++;
                }
			}
            if (errorCount > 0)
            {
                ResultFailure = message.ToString();
                return false;
            }
			return true;
		}

		/// <summary>
		/// Validates EVERY ValidatedTextBox on the page
		/// </summary>
		/// <returns></returns>
		public virtual bool VerifyInput()
		{
            ArrayList aList = new ArrayList();
            ArrayList cList = new ArrayList();

            GetControls(ref cList, this);

            foreach (Control c in cList)
            {
                if (c is ValidatedTextBox)
                {
                    aList.Add(c);
                }
            }
            return VerifyInput((ValidatedTextBox[])aList.ToArray(typeof(ValidatedTextBox)));
        }
        #endregion

        /// <summary>
        /// Rebuilds the control tree so the outer skin header and footer sit outside the page's
        /// form and the inner header and footer sit inside it, at its start and end. This runs
        /// before base.OnInit, so the skin controls exist before child controls initialise. The
        /// frmmessagesadv.aspx page with no signed-in user gets neither a title nor any skin
        /// controls.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (Global.CurrentUser == null && Request.FilePath.ToLower().EndsWith("frmmessagesadv.aspx")) 
                return;
            Title = GetPageResourceString("TITLE").Replace("<font color=red>", "").Replace("</font>", "");
            if (SkinPart.Length > 0)
            {
                // The four skin controls are first added to the page's own Controls, and then
                // Controls.Clear() drops everything. Only the outer header, the form, and the
                // outer footer are added back. So any top-level control of the page other than the
                // form is gone after this block.
                Control headerOuter = LoadControlForSkin("-OuterHeader.ascx");
                headerOuter.ID = "headeroutercontrol";
                Controls.AddAt(0, headerOuter);
                Control footerOuter = LoadControlForSkin("-OuterFooter.ascx");
                footerOuter.ID = "footeroutercontrol";
                Controls.Add(footerOuter);

                Control headerInner = LoadControlForSkin("-InnerHeader.ascx");
                headerInner.ID = "h";
                Controls.AddAt(0, headerInner);
                Control footerInner = LoadControlForSkin("-InnerFooter.ascx");
                footerInner.ID = "footerinnercontrol";
                Controls.Add(footerInner);

                // Find the HTML Form control on the page (if one exists)
                HtmlForm formc = GetFormControlRecursive(Controls);

                if (formc != null)
                {
                    Controls.Clear();
                    Controls.Add(headerOuter);
                    Controls.Add(formc);
                    formc.Controls.AddAt(0, headerInner);
                    formc.Controls.Add(footerInner);
                    Controls.Add(footerOuter);
                }
            }

            base.OnInit(e);
        }
        /// <summary>
        /// Generic Method to load a skinny file with support for FileNotFoundException fallback to DEFAULT
        /// </summary>
        /// <param name="ControlFile">if skinny file is "mine-OuterHeader", this should be "-OuterHeader"</param>
        /// <returns></returns>
        private Control LoadControlForSkin(string ControlFile)
        {
            // The same fallback applies here: when the file is missing, Global.SelectedSkin is
            // switched to "_default" and the load is tried once more. A missing file in "_default"
            // throws either way.
            string skin = Global.SelectedSkin;
            string part = SkinPart;
            if (part.ToLower() == "systemadmin")
                part = "sysadmin";
            Control ctrl;
            try
            {
                ctrl = LoadControl(WebPath.VirtualSkinPath + skin + @"/" + part + ControlFile);
                
            }
            catch(FileNotFoundException)
            {
                if (skin.ToLower() == "_default")
                    throw;
                

                // use _default as a fallback
                else
                {
                    Global.SelectedSkin = "_default";
                    ctrl = LoadControl(WebPath.VirtualSkinPath + Global.SelectedSkin + @"/" + part + ControlFile);
                    
                }
            }
            return ctrl;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }
        
        /// <summary>
        /// Given collection, finds the top-most HtmlForm control in the collection's control tree
        /// </summary>
        /// <param name="coll"></param>
        /// <returns></returns>
        private HtmlForm GetFormControlRecursive(ControlCollection coll)
        {
            foreach (Control c in coll)
            {
                if (c is HtmlForm)
                    return (HtmlForm)c;
                else
                {
                    
                    HtmlForm formc = GetFormControlRecursive(c.Controls);
                    if (formc != null)
                        return formc;

                }
            }
            return null;
        }

        /// <summary>
        /// The access check runs before base.OnLoad, so a page's own Load handlers run only for
        /// visitors who were allowed in. Response.Redirect(string) ends the response, so code after
        /// a redirect does not run for a denied visitor.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            ResultFailure = string.Empty;
            ResultSuccess = string.Empty;

            PageTitle = ApplicationTitleString;

			if(AllowEveryone == false)
            {
                // The full current URL is URL-encoded into RedirectUrl so that login can bring the
                // visitor back. Its own query string survives as one value.
                string returnUrl = WebPath.VirtualAppPath + "login.aspx?RedirectUrl=" + HttpUtility.UrlEncode(Request.Url.ToString());
                if(Global.CurrentUser == null)
                {
                    // A visitor with no user may still reach frmmessagesadv.aspx without being
                    // redirected, matching the early return in OnInit.
                    if (!Request.FilePath.ToLower().EndsWith("frmmessagesadv.aspx"))
                        Response.Redirect(returnUrl);
                }
                else
                {
                    bool allowAccess = false;
                    // Each required role of the page is tested in turn, and the first match grants
                    // access. A page whose path is not in Global.Permissions has no roles, so this
                    // loop never runs and every signed-in user is redirected to the error page.
                    foreach(string r in Roles)
                    {
                        string roleLower = r.ToLower();
                        string[] myRoles = Global.CurrentUser.Roles;
                        // While impersonating, a page that requires "user" or "domainadmin" is
                        // open, whatever roles the impersonated account holds.
                        if (Global.IsImpersonating)
                        {
                            if (roleLower == "user" || roleLower == "domainadmin")
                            {
                                allowAccess = true;
                                break;
                            }
                        }
                        if((Global.CurrentAdmin != null) && (Global.CurrentAdmin.securityFlags.IsSystemAdmin) && (roleLower == "systemadmin") )
                        {
                               allowAccess = true;
                               break;
                        }
                        // A system admin passes on the first role tested, whatever that role is.
                        // The check just above, for the "systemadmin" role, is therefore covered
                        // by this one.
                        if ((Global.CurrentAdmin != null) && (Global.CurrentAdmin.securityFlags.IsSystemAdmin))
                        {
                            allowAccess = true;
                            break;
                        }                            
                        if(roleLower == "everyone")
                        {
                            allowAccess = true;
                            break;
                        }

                        // Role names are compared without regard to case on both sides.
                        foreach(string myRole in myRoles)
                        {
                            if(roleLower == myRole.ToLower())
                            {
                                allowAccess = true;
                                break;
                            }
                        }
                    }
                    if(!allowAccess)
                    {
                        Response.Redirect(WebPath.VirtualAppPath+"frmError.aspx?permerror=true&PageURL="+HttpUtility.UrlEncode(Request.Url.ToString()));
                    }
                }
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// returns a URL string that is that original URL with a querystring REPLACEMENT of the ReturnPath, using the GetReturnPath() value.
        /// Basically, this is a helper function to send users back to complex pages, by first sending them to a simple page, if possible.
        /// This is used weirdly, so it's worth being detailed.
        /// If YouHaveConentTo.aspx needs to be able to link back to searchcontent.aspx?someparam=blah, it should do it like this:
        ///     linkedPageUrlAndQuery = YouHaveConentTo.aspx?filterparam=contentType
        ///     returnPath = searchcontent.aspx?someparam=blah
        /// So weirdly, whatever was passed to YouHaveConentTo as "ReturnPath" was what we WOULD have used directly on the link; since we're redirecting to YouHaveConentTo, though, we don't have access to searchcontent.aspx?someparam=blah.  This
        /// passes it to YouHaveConentTo so its link can go to YouHaveConentTo?ReturnPath=FinalDestinationUrlEncoded.
        /// Then, in YouHaveConentTo at final destination link/redirect time, we call GetReturnPath(defaultValue) so we can use whatever
        /// parameter was REALLY passed to the initial page weird YouHaveConentTo, searchcontent.aspx?someparam=blah.  This is outputted to a hidden field.
        /// This value is then passed back to the original page when SearchContent redirects you to where you were.
        /// </summary>
        /// <param name="linkedPageUrlAndQuery">URL that you're about to lead users to.  Contains querystring (PageNum, etc.) but may be better off without ReturnPath.</param>
        /// <param name="returnPath">The path that we should eventually return to.  Optionally we can use GetReturnPath() to be more obtuse.</param>
        /// <returns></returns>
        public string AppendReturnPath(string linkedPageUrlAndQuery, string returnPath)
        {
            // Replaces any existing ReturnPath in the link with returnPath. The last argument to
            // SetQuerystringValue is true here, while GetReturnPath below passes false to
            // GetQuerystringValue.
            return HelperClasses.UrlHelper.SetQuerystringValue(linkedPageUrlAndQuery, QueryKey_ReturnPath, returnPath, true);
        }

        public string PageFilename
        {
            get
            {
                return Path.GetFileName(Request.Url.AbsolutePath);
            }
        }

        public string PageFilenameAndQuery
        {
            get
            {
                return PageFilename + Request.Url.Query;
            }
        }

        public string PagePath
        {
            get
            {
                return Request.Url.AbsolutePath;
            }
        }

        public string PagePathAndQuery
        {
            get
            {
                return PagePath + Request.Url.Query;
            }
        }

        /// <summary>
        /// returns ReturnPath value from the querystring, or a default value if the querystring key was not present.  Defaults to escape to the application virtual path root.
        /// </summary>
        /// <param name="defaultValue"></param>
        /// <returns>
        /// </returns>
        public string GetReturnPath(string defaultValue)
        {
            return HelperClasses.UrlHelper.GetQuerystringValue(QueryKey_ReturnPath, defaultValue, false);
        }

        /// <summary>
        /// returns ReturnPath value from the querystring, or return the virtual path root by default.
        /// </summary>
        /// <returns>
        /// </returns>
        public string GetReturnPath()
        {
            return GetReturnPath(WebPath.VirtualAppPath);
        }

        protected string GetCurrentQuery()
        {
            // This reads the referrer's query, not the current request's, with the leading "?"
            // removed. It throws when the request has no referrer.
            string b = this.Request.UrlReferrer.Query;
            if (b.StartsWith("?"))
                b = b.Substring(1);
            return b;
        }

        /// <summary>
        /// Gets the HtmlForm from the Controls of the page.
        /// </summary>
        /// <returns></returns>
        protected HtmlForm GetForm()
        {
            // Only the page's top-level controls are checked, so a form nested inside another
            // control is not found, and null is returned.
            foreach (Control ctrl in this.Controls)
            {
                if (ctrl is HtmlForm)
                {
                    HtmlForm frm = ctrl as HtmlForm;
                    return frm;
                }
            }
            return null;
        }
	}
}
