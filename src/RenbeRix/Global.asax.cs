using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Hosting;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using RenbeRix.EWS;
using RenbeRix.HelperClasses;
using EvbeDex.ActiveSync;
using ZallaLio.WebDAV;
using RenbeRix.HelperClasses.Caching;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using RenbeRix.HelperClasses.WebDAV;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.Reports;
using ZallaLio.Config;
using ZallaLio.Config.Exceptions;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.IO.Logging;
using EvbeDex.LicensingEx;
using EvbeDex.Common.Localization;
using EvbeDex.Common.Logging;
using EvbeDex.ReportEngine;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web.HttpModules.HttpCompress;
using EvbeDex.Web.PageCollection;
using EvbeDex.Web.Providers;
using LoggedInUserInfo = RenbeRix.HelperClasses.Users.LoggedInUserInfo;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;
using ResourceManager = EvbeDex.Common.ResourceManager;
using Utility = RenbeRix.HelperClasses.Misc.Utility;
using Timer = System.Timers.Timer;

namespace RenbeRix
{
	/// <summary>
	/// ZallaLio WebMail Global.asax file
	/// </summary>
	public partial class Global : HttpApplication
	{
		#region Public Static Variables and Methods

		/// <summary>
		/// Gets/sets the dns name of the system (usually used when sending an email "from" the system).
		/// </summary>
		public static string SystemDnsName
		{
			get
			{
				if (_SystemDnsName == null || _SystemDnsName == string.Empty)
					_SystemDnsName = RemoteWrapper.GetGlobalMailSettings(CurrentUser).ServerSettings.hostName;

				return _SystemDnsName;
			}
			set { _SystemDnsName = value; }
		}
		protected static string _SystemDnsName = string.Empty;

		/// <summary>
		/// Gets if there is an impersonation going on
		/// </summary>
		public static bool IsImpersonating
		{
			get
			{
				if (HttpContext.Current.Session["--CurrentAdmin--"] != null && HttpContext.Current.Session["--CurrentUser--"] != null)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Check to see if css is disabled for the session
		/// </summary>
		public static bool DisableCss
		{
			get
			{
				bool disableCss = false;

				if (HttpContext.Current.Session["EnableCss"] != null)
				{
					disableCss = !(bool)HttpContext.Current.Session["EnableCss"];
				}

				return disableCss;
			}
		}


		/// <summary>
		/// Gets the current user data
		/// </summary>
		public static UserData CurrentUser
		{
			get
			{
				return GetCurrentUser(HttpContext.Current);
			}
			set
			{
				if (value != null && value.SecurityFlags.IsSystemAdmin)
				{   // If trying to set a system admin, set them as the current admin and do not associate with current user
					// This fixes issues if logging into a system admin after logging into a regular user
					HttpContext.Current.Session["--CurrentUser--"] = null;
					CurrentAdmin = value;
					return;
				}

				if (value != null && CurrentAdmin != null && value.SessionStr == null)
					value.SessionStr = CurrentAdmin.SessionStr;

				HttpContext.Current.Session["--CurrentUser--"] = value;

				try
				{   // Report user login
					if (value != null)
					{
						string guid = (string)HttpContext.Current.Session["guid"];
						if (guid != null)
							ReportUserLogin(guid, value, value.EmailAddress);
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Gets the current admin, if there is one, otherwise it returns null
		/// </summary>
		public static UserData CurrentAdmin
		{
			get
			{
				if (HttpContext.Current.Session["--CurrentAdmin--"] == null)
					return null;
				else
					return (UserData)HttpContext.Current.Session["--CurrentAdmin--"];
			}
			set
			{
				HttpContext.Current.Session["--CurrentAdmin--"] = value;

				try
				{   // Report user login
					if (value != null)
					{
						ReportUserLogin((string)HttpContext.Current.Session["guid"], value, "System Administrator (" + value.UserName + ")");
					}
				}
				catch { }
			}
		}

        /// <summary>
        /// Load the content stuff from the saved file
        /// </summary>
        public static void ContentLoad()
        {
            using (FileSettingsLocker.FullLock())
            {
                try
                {
                    using (XmlReader xr = XmlReader.Create(Path.Combine(WebPath.PhysicalAppPath, @"App_Data\") + "ContentSettings.xml"))
                    {
                        string curXml = "";

                        while (xr.Read())
                        {
                            if (xr.NodeType == XmlNodeType.Element && !xr.IsEmptyElement)
                                curXml = xr.Name.ToLowerInvariant();
                            else if (xr.NodeType == XmlNodeType.Text)
                            {
                                if (curXml == "")
                                    continue;
                                switch (curXml)
                                {
                                    case "content_lastupdatedutc":
                                        DateTime.TryParse(xr.Value, out Content_LastUpdate);
                                        break;
                                    case "content_keywordurl":
                                        Content_KeywordUrl = xr.Value;
                                        break;
                                    case "content_keywordtext":
                                        Content_KeywordText = xr.Value;
                                        break;
                                    case "content_producturl":
                                        Content_ProductUrl = xr.Value;
                                        break;
                                    case "content_companyurl":
                                        Content_CompanyUrl = xr.Value;
                                        break;
                                    case "content_companytext":
                                        Content_CompanyText = xr.Value;
                                        break;
                                    case "content_basehelpurl":
                                        Content_BaseHelpUrl = xr.Value;
                                        break;
                                    case "content_buynowurl":
                                        Content_BuyNowUrl = xr.Value;
                                        break;
                                }
                            }
                        }

                        xr.Close();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Save the content stuff to a file
        /// </summary>
        public static void ContentSave()
        {
            using (FileSettingsLocker.FullLock())
            {
                try
                {
                    using (XmlTextWriter xw = new XmlTextWriter(Path.Combine(WebPath.PhysicalAppPath, @"App_Data\") + "ContentSettings.xml", Encoding.UTF8))
                    {
                        xw.Formatting = Formatting.Indented;

                        xw.WriteStartDocument();
                        xw.WriteStartElement("SystemSettings");
                        xw.WriteStartElement("GeneralSettings");

                        xw.WriteElementString("Content_LastUpdatedUTC", Content_LastUpdate.ToString("u"));
                        xw.WriteElementString("Content_KeywordUrl", Content_KeywordUrl);
                        xw.WriteElementString("Content_KeywordText", Content_KeywordText);
                        xw.WriteElementString("Content_ProductUrl", Content_ProductUrl);
                        xw.WriteElementString("Content_CompanyUrl", Content_CompanyUrl);
                        xw.WriteElementString("Content_CompanyText", Content_CompanyText);
                        xw.WriteElementString("Content_BaseHelpUrl", Content_BaseHelpUrl);
                        xw.WriteElementString("Content_BuyNowUrl", Content_BuyNowUrl);

                        xw.WriteEndElement();
                        xw.WriteEndElement();
                        xw.WriteEndDocument();
                        xw.Flush();
                        xw.Close();
                    }
                }
                catch
                {
                }
            }
        }

        public static string Content_KeywordText = "Windows Mail Server";
        public static string Content_KeywordUrl = "http://www.vendor.example/";
        public static string Content_ProductUrl = "http://www.vendor.example/";
        public static string Content_CompanyText = "Example Corp";
        public static string Content_CompanyUrl = "http://www.vendor.example/";
        public static string Content_BaseHelpUrl = "http://help.vendor.example/ZallaLio/v15/";
        public static string Content_BuyNowUrl = "http://www.vendor.example/";

        public static DateTime Content_LastUpdate = DateTime.MinValue;
        private static object FileSettingsLocker = new object();

        #endregion

        #region Online Users Reporting

        /// <summary>
        /// Whether or not EWS streaming events is enabled
        /// </summary>
        public static bool EnableEwsStreamingEvents = true;

        private static void ReportNewSession(string guid)
        {
            try
            {
                using (onlineUsersDictLockObj.FullLock())
                {
                    onlineUsersDict[guid] = new LoggedInUserInfo("anonymous", HttpContext.Current.Request.UserHostAddress, IsImpersonating);
                }
            }
            catch { }
        }

        private static void ReportSessionEnd(string guid, UserData user)
        {
            try
            {
                using (onlineUsersDictLockObj.FullLock())
                {
                    if (onlineUsersDict.ContainsKey(guid))
                        onlineUsersDict.Remove(guid);
                }
            }
            catch { }
        }

        /// <summary>
        /// Get the list of all of the currently online users
        /// </summary>
        /// <returns>List of online users</returns>
        public static List<LoggedInUserInfo> GetOnlineUsers()
        {
            List<LoggedInUserInfo> users = new List<LoggedInUserInfo>();
            using (onlineUsersDictLockObj.FullLock())
            {
                users = new List<LoggedInUserInfo>(onlineUsersDict.Values);
            }
            return users;
        }

        /// <summary>
        /// Reports who the logged in user is
        /// </summary>
        /// <param name="guid">Guid created when the session begins</param>
        /// <param name="user">User that has logged in</param>
        /// <param name="email">Email address of the user</param>
        public static void ReportUserLogin(string guid, UserData user, string email)
        {
            try
            {
                using (onlineUsersDictLockObj.FullLock())
                {
                    onlineUsersDict[guid] = new LoggedInUserInfo(email, HttpContext.Current.Request.UserHostAddress, IsImpersonating);
                }
            }
            catch { }
        }
        
        /// <summary>
        /// Dictionary containing online users
        /// </summary>
        private static Dictionary<string, LoggedInUserInfo> onlineUsersDict = new Dictionary<string, LoggedInUserInfo>();
        private static object onlineUsersDictLockObj = new object();

        public static int UsersInWebMail = 0;

        #endregion

        #region Background Timer Setup

        /// <summary>
        /// Creates all of the background threads (timers) used to perform various tasks
        /// </summary>
        private void CreateBackgroundThreads()
        {
            // Load content information for system admins
            ContentLoad();

            // Start the timers for the different checks we need to perform
            StartTimer(15.Minutes(), HelperClasses.Misc.BackgroundThreads.StrayFileDeletionTimer_Elapsed);
            StartTimer((1.Hours()), HelperClasses.Misc.BackgroundThreads.RSSTimer_Elapsed);
            StartTimer((1.Minutes()), HelperClasses.Misc.BackgroundThreads.WebStatsTimer_Elapsed);
            StartTimer((1.Minutes()), HelperClasses.Misc.BackgroundThreads.EventsTimer_Elapsed);
            StartTimer((3.Seconds()), HelperClasses.Misc.BackgroundThreads.ToastsTimer_Elapsed);
            StartTimer((3.Seconds()), HelperClasses.Weather.WeatherManager.WeatherUpdaterTimer_Elapsed);
            StartTimer((20.Minutes()), HelperClasses.Misc.BackgroundThreads.UploadTokenCleanerTimer_Elapsed);
            StartTimer((5.Seconds()), PingThread.PingTimer_Elapsed);
            StartTimer(3.Seconds(), HelperClasses.Misc.BackgroundThreads.LoggingTimer_Elapsed);
            
            if (EnableEwsStreamingEvents)
                StartTimer(15.Seconds(), EwsStreamingEventsThread.StreamingEventTimer_Elapsed);
        }

        /// <summary>
        /// Starts a background timer
        /// </summary>
        /// <param name="time">Interval that the method will be called at</param>
        /// <param name="handler">The method to execute on elapsed</param>
        private void StartTimer(TimeSpan time, ElapsedEventHandler handler)
        {
            Timer timer = new Timer(time.TotalMilliseconds);
            timer.Elapsed += handler;

            // Add the timer to the list of timers so that it can be stopped gracefully when the application shuts down
            runningTimers.Add(timer);

            timer.Start();
        }

        /// <summary>
        /// List of background timers that are currently running
        /// </summary>
        private static List<Timer> runningTimers = new List<Timer>();
        #endregion

        /// <summary>
        /// handles the start of the application
        /// </summary>
        /// <param name="sender">object sending this</param>
        /// <param name="e">event arguments</param>
        protected void Application_Start(object sender, EventArgs e)
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
            }
            catch { }

            // Register object to handle the application shutdown
            HostingEnvironment.RegisterObject(new ShutdownHandler());
            
            // Exclude ActiveSync from HTTP compression
            HttpCompressModule.ExcludedPaths.Add("Microsoft-Server-ActiveSync");
            HttpCompressModule.ExcludedPaths.Add("AutoDiscover/AutoDiscover.xml");

            // Change from the default margin setting
            SettingsContainer.DefaultMarginSetting = true;

			// Use the button template for the skin's buttons
			ButtonBarIcon.HtmlTemplate = ButtonBarIcon.SevenSkinTemplate;

            SetApplicationNameAndVersion();

            HostingEnvironment.RegisterVirtualPathProvider(new SmarterVirtualPathProvider());

            ResourceManager.EnsureLoaded();
            CssHandler.EnsureLoaded();
            JavascriptHandler.EnsureLoaded();
            JavascriptHandler.DefineSets();
            ConfigureRemoting();  // setup remoting to communicate with zallalioservice

            LoadNavigation(); // load the navigation xml
			LoadWebSettings(); // load web settings
            LoadSkinVersions(); // load information about the skins on this system
            LoadReportEngine(); // load the reporting engine stuff

            // Set up the languages stuff
            ButtonBarIcon.BaseNamespace = "RenbeRix.";
            GlobalizedCheckbox.BaseNamespace = "RenbeRix.";
            GlobalizedLabel.BaseNamespace = "RenbeRix.";
            GlobalizedRadioButton.BaseNamespace = "RenbeRix.";

            // Create all of the timers to start background processes
            try { CreateBackgroundThreads(); }
            catch { }

            // Setup logging delegates
            try { License.logDelegate += ActivationLogger; }
            catch { }

            // Setup navigation stuff
            NavigationSection.GetUserType = () => { return (CurrentAdmin == null) ? "User" : "Admin"; };
            HyperController.RegisterCSSFiles += CommonCssHandler.RegisterCommonCssFile;

            // Setup webdav stuff
            WebDAVModule.ShouldProcessRequest += WebDAVModule_ShouldProcessRequest;
            WebDAVModule.Authenticate += WebDAVModule_Authenticate;
            WebDAVModule.LogEvent += WebDAVModule_LogEvent;

            // CSS handler events
            CssHandler.OnGetLessVariables += CssHandler_OnGetLessVariables;
            CssHandler.OnGetCustomCss += CssHandler_OnGetCustomCss;
            CommonCssHandler.OnGetSkinGuid += CommonCssHandler_OnGetSkinGuid;

            // Setup lock tracking (only while running, don't persist)
            LockTracker.Enabled = false;

            try
            {
                if (File.Exists(Path.Combine(WebPath.PhysicalAppPath, "App_Data", "EnableLockLogging.txt")))
                    LockTracker.Enabled = true;
            }
            catch (Exception)
            {
            }

            LockTrackerSummary.Start(Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Logs"));

            // Setup remoting tracking (only while running, don't persist)
            RemotingTracker.Enabled = false;

            try
            {
                if (File.Exists(Path.Combine(WebPath.PhysicalAppPath, "App_Data", "EnableRemotingLogging.txt")))
                    RemotingTracker.Enabled = true;
            }
            catch (Exception)
            {
            }

            RemotingTrackerSummary.Start(Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Logs"));
        }

        /// <summary>
        /// Event handler that provides the skin or color guid
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="args">CSS color guid event arguments</param>
        void CommonCssHandler_OnGetSkinGuid(object sender, CommonCssHandler.CssGuidEventArgs args)
        {
            args.CssGuid = "";

            // Check if we need to skip including any css at all
            if (DisableCss)
                return;

            try
            {
                ThemeSettings theme = ThemeSettingsCache.ActiveThemeInfo(CurrentUser, IsImpersonating);
                args.CssGuid = theme.uid;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Event handler that provides the LESS data that should be appended to the CSS file
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="args">CSS color guid event arguments</param>
        static void CssHandler_OnGetCustomCss(object sender, CssHandler.GetCustomCssEventArgs args)
        {
            args.CustomCss = "";        // We don't want custom css to be a null string, but rather an empty one

            // Check if we need to skip including any css at all
            if (DisableCss)
                return;

            try
            {
                ThemeSettings theme = ThemeSettingsCache.ActiveThemeInfo(CurrentUser, IsImpersonating);
                if (theme.enableCustomCss)
                    args.CustomCss = theme.customCssStr;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Event handler that provides the LESS variables to be applied to the main CSS file
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="args">CSS less variables event arguments</param>
        static void CssHandler_OnGetLessVariables(object sender, CssHandler.GetLessVariablesEventArgs args)
        {
            args.LessVariables = new Dictionary<string, string>();
            try
            {
                ThemeSettings theme = ThemeSettingsCache.ActiveThemeInfo(CurrentUser, IsImpersonating);
                args.LessVariables.Add("@pagetitle-bg-color", theme.variables.titleColor);
                args.LessVariables.Add("@buttonbar-color", theme.variables.buttonBarColor);
                args.LessVariables.Add("@base-link-color", theme.variables.linkColor);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Handles the WebDAV module logging event
        /// </summary>
        /// <param name="sender">Object sending this event</param>
        /// <param name="e">Log event details</param>
        private void WebDAVModule_LogEvent(object sender, LogEventArgs e)
        {
            try
            {
                RemoteWrapper.AddWebDAVLog(UserData.Empty, e.EmailAddress, e.SessionId, e.Text, e.LogLevel);
            }
            catch { }
        }

        /// <summary>
        /// Handles the WebDAV module attempting to authenticate a request
        /// </summary>
        /// <param name="sender">Object sending this event</param>
        /// <param name="e">Authentication request details</param>
        private void WebDAVModule_Authenticate(object sender, AuthenticateRequestArgs e)
        {
            try
            {
                UserData user = RemoteWrapper.Login(e.AuthInfo.UserName, e.AuthInfo.Password, false);
                e.IsAuthenticated = (user != UserData.Empty);
            }
            catch
            {
                e.IsAuthenticated = false;
            }
        }

        /// <summary>
        /// Handles the WebDAV module switching processing mode
        /// </summary>
        /// <param name="sender">Object sending this event</param>
        /// <param name="e">Request information</param>
        private void WebDAVModule_ShouldProcessRequest(object sender, ProcessRequestArgs e)
        {
            try
            {
                if (!CustomMailPage.HasEnterpriseFunctionality)
                {
                    e.ShouldProcessRequest = false;
                }
                else
                {
                    e.ShouldProcessRequest = e.Path.StartsWithInvariant("/WebDAV/") || HttpContext.Current.Request.HttpMethod == "PROPFIND" || e.Path.StartsWith("/.well-known/");
                }

                if (e.ShouldProcessRequest && e.Path.ContainsInvariant("acme-challenge"))
                    e.ShouldProcessRequest = false;
            }
            catch { e.ShouldProcessRequest = false; }
        }

        /// <summary>
        /// Configure the remoting stuff
        /// </summary>
        private void ConfigureRemoting()
        {
            string IPToConnect = ConfigurationManager.AppSettings["MailServiceAddress"];
            SetupTwoWayRemoting(IPToConnect);
            RemoteMail.Connect(IPToConnect);
            RemoteServers.Connect(IPToConnect);
            RemoteSpool.Connect(IPToConnect);

            if (!testRemoting())
            {
                RemoteMail.Connect("127.0.0.1");
                RemoteServers.Connect("127.0.0.1");
                RemoteSpool.Connect("127.0.0.1");
            }
        }

        /// <summary>
        /// Configure the two-way remoting stuff
        /// </summary>
        private void SetupTwoWayRemoting(string IPToConnect)
        {
            int counter = 0;
            bool success = false;
            while (!success && counter <= 10)
            {
                try
                {
                    BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
                    BinaryClientFormatterSinkProvider clientProv = new BinaryClientFormatterSinkProvider();

                    System.Collections.IDictionary props = new System.Collections.Hashtable();

                    //Set the typefilterlevel
                    serverProv.TypeFilterLevel = TypeFilterLevel.Low;

                    //set the remoting name (MUST be unique)
                    props["name"] = "RenbeRix" + counter;
                    props["portName"] = "RenbeRix" + counter;
                    props["typeFilterLevel"] = "Low";

                    IChannel chan;
                    if (IPToConnect != "IPC")
                    {
                        props["port"] = 17002 + counter;
                        props["bindTo"] = IPToConnect;

                        chan = new TcpChannel(props, clientProv, serverProv);
                    }
                    else
                    {
                        props["authorizedGroup"] = LocalizedGroupNames.GetUserName(LocalizedGroupNames.Everyone);
                        chan = new IpcChannel(props, clientProv, serverProv);
                    }

                    ChannelServices.RegisterChannel(chan, false);

                    success = true;
                }
                catch
                {
                    counter++;
                }
            }

            if (!success)
                try
                {
                    EventLog.WriteEntry("MailService", "Failed to setup two-way remoting");
                }
                catch { }
        }

        /// <summary>
        /// Sets the application name and version.
        /// </summary>
        public static void SetApplicationNameAndVersion()
        {
            ProductNameAndVersion.ProductNameResourceID = CustomMailPage.ShortApplicationFriendlyName.Replace("&#8482;", "");
            ProductNameAndVersion.ProductVersion = Assembly.GetExecutingAssembly().GetName(false).Version;
        }

        /// <summary>
        /// Logs an activation operation piece of info
        /// </summary>
        /// <param name="operationLog">Operation log</param>
        public static void ActivationLogger(string operationLog)
        {
            try
            {
                RemoteWrapper.AddToActivationLog(operationLog);
            }
            catch { }
        }

        /// <summary>
        /// Tests remoting to the mail service and returns the success
        /// </summary>
        /// <returns>True if successful</returns>
        static bool testRemoting()
        {
            try
            {
                return RemoteWrapper.TestRemoting();
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region WebSettings

        /// <summary>
        /// Create the WebSettings.xml file
        /// </summary>
        /// <param name="path">Path to the file to write</param>
        public void CreateWebSettings(string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.Write(@"<?xml version=""1.0"" encoding=""utf-8"" ?> 
<webSettings>
	<helpType_SystemAdmin>Specialized</helpType_SystemAdmin>
	<helpType_DomainAdmin>Specialized</helpType_DomainAdmin>
	<helpType_User>Specialized</helpType_User>
	<helpUrl></helpUrl>
</webSettings>");
            }
        }

        /// <summary>
        /// Loads webSettings.xml from the servers app_data folder
        /// </summary>
		public void LoadWebSettings()
		{
			XmlTextReader reader = null;
			try
			{
                string path = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "WebSettings.xml");
                if (!File.Exists(path))
                    CreateWebSettings(path);

				reader = new XmlTextReader(path);
                string curXml = "";
                HelpType_SA = HelpTypes.Full;
                HelpType_DA = HelpTypes.Full;
                HelpType_U = HelpTypes.Full;
                HelpURL = "";

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                        curXml = reader.Name;
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        switch (curXml.ToLowerInvariant())
                        {
                            case "helptype_systemadmin":
                                HelpType_SA = GetHelpType(reader.Value);
                                break;

                            case "helptype_domainadmin":
                                HelpType_DA = GetHelpType(reader.Value);
                                break;

                            case "helptype_user":
                                HelpType_U = GetHelpType(reader.Value);
                                break;

                            case "helpurl":
                                HelpURL = reader.Value;
                                break;
                        }
                    }
                }
			}
			catch { }
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}
		
		/// <summary>
		/// Gets an enum value for the HelpTypes.
		/// </summary>
		/// <param name="helpTypeStr">The helpTypeStr</param>
		/// <returns>HelpTypes</returns>
		public HelpTypes GetHelpType (string helpTypeStr) {
			switch (helpTypeStr.ToLowerInvariant()) {
				case "full":
					return HelpTypes.Full;
				case "specialized":
					return HelpTypes.Specialized;
				case "custom":
					return HelpTypes.Custom;
				default:
					return HelpTypes.Full;
			}
		}
		
		/// <summary>
		/// Enum of the available types of help
		/// </summary>
		public enum HelpTypes {
			Full, 
			Specialized, 
			Custom
		}
		
		/// <summary>
		/// Help type for system admin
		/// </summary>
		public static HelpTypes HelpType_SA = HelpTypes.Full;
		/// <summary>
		/// Help type for domain admin
		/// </summary>
		public static HelpTypes HelpType_DA = HelpTypes.Full;
		/// <summary>
		/// Help type for user
		/// </summary>
		public static HelpTypes HelpType_U = HelpTypes.Full;
		/// <summary>
		/// Full help url
		/// </summary>
		public static string HelpURL = "";
        #endregion

        #region Skins
        /// <summary>
        /// Stores the versions of skins that are on the machine
        /// </summary>
        /// <remarks>Key is the skin name, value is the version</remarks>
        public static Dictionary<string, int> SkinVersions = new Dictionary<string, int>();

		/// <summary>
		/// Loads skin definitions from the files on the machine
		/// </summary>
		public static void LoadSkinVersions()
		{
			SkinVersions.Clear();

			string[] skinDirs = Directory.GetDirectories(Path.Combine(WebPath.PhysicalAppPath, "App_Themes"));
			foreach (string skinDir in skinDirs)
			{
				string skinName = Path.GetFileName(skinDir);
				string skinDefFile = Path.Combine(skinDir, "SkinV5.txt");

				if (File.Exists(skinDefFile))
				{
					SkinVersions[skinName.ToLowerInvariant()] = 5;
				}
				else
				{
					SkinVersions[skinName.ToLowerInvariant()] = 4;
				}
			}
		}
		#endregion

		#region ReportEngine
		private static void LoadReportEngine()
		{
			ReportingEngine.TemporaryDirectory = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Temp") + Path.DirectorySeparatorChar;
			ReportingEngine.ConfigDirectory = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Definitions") + Path.DirectorySeparatorChar;
			ReportingEngine.OnQueryData += ReportQuery.ReportEngine_OnQueryData;

			ReportingEngine.AddColorWheel(Path.Combine(ReportingEngine.ConfigDirectory, "Config", "Colors.xml"));
			ReportingEngine.AddDataItems(Path.Combine(ReportingEngine.ConfigDirectory, "Config", "DataItems.xml"));
			ReportingEngine.AddGlobalDefaults(Path.Combine(ReportingEngine.ConfigDirectory, "Config", "DataDefaults.xml"));
			ReportingEngine.AddReportFromConfig(ReportingEngine.ConfigDirectory + "XmlFilesToLoad.txt");

			ReportingEngine.ProductName = ProductNameAndVersion.ProductNameResourceID;
			ReportingEngine.ProductVersion = ProductNameAndVersion.ProductVersion;
		}
		#endregion

		#region Navigation
		/// <summary>
		/// Loads navigation for the front-end.
		/// </summary>
		public static void LoadNavigation()
		{
			NavigationSection.Navigation.Clear();

			// First load the regular user navigation
			using (XmlTextReader xReader = new XmlTextReader(Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Navigation", "Navigation.xml")))
			{
				while (xReader.Read())
				{
					if (xReader.NodeType == XmlNodeType.Element && xReader.Name.EqualsInvariant("section"))
						LoadSection(xReader, "User");
					else if (xReader.NodeType == XmlNodeType.Element && xReader.Name.EqualsInvariant("NewLink"))
						LoadLink(xReader, "User");
				}
			}

			// Then load the system admin navigation
			using (XmlTextReader xReader = new XmlTextReader(Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Navigation", "AdminNavigation.xml")))
			{
				while (xReader.Read())
				{
					if (xReader.NodeType == XmlNodeType.Element && xReader.Name.EqualsInvariant("section"))
						LoadSection(xReader, "Admin");
					else if (xReader.NodeType == XmlNodeType.Element && xReader.Name.EqualsInvariant("NewLink"))
						LoadLink(xReader, "Admin");
				}
			}
		}

		private static void LoadLink(XmlTextReader reader, string type)
		{
			string langstring = string.Empty;
			string url = string.Empty;
			string curXml = string.Empty;
			string autokey = string.Empty;
			string requires = string.Empty;
			bool ismodal = false;
			string dimensions = "600, 400";
			string defaultfors = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("newlink"))
					break;

				if (reader.NodeType == XmlNodeType.Element)
					curXml = reader.Name;
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (curXml.ToLowerInvariant())
					{
						case "text":
							langstring = reader.Value;
							break;
						case "url":
							url = reader.Value;
							break;
						case "autogeneratekey":
							autokey = reader.Value;
							break;
						case "requires":
							requires = reader.Value;
							break;
						case "ismodal":
							ismodal = bool.Parse(reader.Value);
							break;
						case "dimensions":
							dimensions = reader.Value;
							break;
						case "defaultfor":
							defaultfors = reader.Value;
							break;
					}
				}
			}

			NavigationLinks.AddLink(type, langstring, url, autokey, requires, ismodal, dimensions, defaultfors, false);
			NavigationLinks.CheckRequirements += NsOnCheckRequirements;
		}

		private static void LoadSection(XmlTextReader reader, string type)
		{
			string name = string.Empty;
			string langstring = string.Empty;
			string usercontrolpath = string.Empty;
			string defaultpage = string.Empty;
			bool recallpage = false;
			string requires = string.Empty;
			bool nolefttree = false;

			string curXml = string.Empty;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("section"))
					break;

				if (reader.NodeType == XmlNodeType.Element)
					curXml = reader.Name;
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (curXml.ToLowerInvariant())
					{
						case "name":
							name = reader.Value;
							break;
						case "recallpage":
							recallpage = bool.Parse(reader.Value);
							break;
						case "nolefttree":
							nolefttree = bool.Parse(reader.Value);
							break;
						case "languagestring":
							langstring = reader.Value;
							break;
						case "usercontrol":
							usercontrolpath = reader.Value;
							break;
						case "defaultpage":
							defaultpage = reader.Value;
							break;
						case "requires":
							requires = reader.Value;
							break;
					}
				}
			}
			NavigationSection ns = new NavigationSection(langstring, name, type, defaultpage, usercontrolpath);
			ns.RecallPage = recallpage;
			ns.NoLeftTree = nolefttree;
			ns.Requirements = requires.SplitAndTrim(',');
			NavigationSection.Navigation[name.ToLowerInvariant()] = ns;
			ns.CheckRequirements += NsOnCheckRequirements;
		}


		private static bool NsOnCheckRequirements(string[] requirements)
		{
			if (CurrentUser == null || CurrentUser.Domain.IsNullOrEmpty())
				return true;

			UserTreeOptions options = UserTreeOptionsCache.ActiveUserTreeOptions(CurrentUser);
			foreach (string req in requirements)
			{
				switch (req.ToUpperInvariant())
				{
					case "CALENDAR":
						if (!options.ShowCalendar) return false;
						break;
					case "CHAT":
						if (!options.ShowChat) return false;
						break;
					case "CONTACTS":
						if (!options.ShowContacts) return false;
						break;
					case "ENTERPRISE":
						if (!LicensingHelper.Details.HasEnterpriseFunctionality) return false;
						break;
					case "FILESTORAGE":
						if (!options.EnableFileStorage) return false;
						break;
					case "NOTES":
						if (!options.ShowNotes) return false;
						break;
                    case "NOTIMPERSONATING":
                        if (IsImpersonating) return false;
                        break;
					case "NOTMOBILE":
						if (BrowserHelper.IsMobileBrowser()) return false;
						break;
					case "TASKS":
						if (!options.ShowTasks) return false;
						break;
					case "REPORTS":
						if (!options.ShowReports) return false;
						break;
				}
			}

			return true;
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Handles the start of a session
		/// </summary>
		/// <param name="sender">object sending this</param>
		/// <param name="e">event arguments</param>
		protected void Session_Start(object sender, EventArgs e)
		{
			// Increment our number of users in webmail count
			Interlocked.Increment(ref UsersInWebMail);
			
			try
			{
				// Check to see if we have started the application up
                CustomMailPage.RefreshApplicationFriendlyName();
			}
			catch (SocketException)
			{				
			}
			
			string guid = System.Guid.NewGuid().ToString();
			Session["guid"] = guid;

			// Report some things
			ReportNewSession(guid);
		}

		/// <summary>
		/// Gets who is currently logged in and the type of user
		/// </summary>
		/// <param name="context">System context</param>
		/// <returns>UserData for the current user</returns>
		public static UserData GetCurrentUser(HttpContext context)
		{
			if (context == null || context.Session == null)
				return null;

			object user = context.Session["--CurrentUser--"];
			if (user == null)
			{
				if (CurrentAdmin != null)
					return CurrentAdmin;
				else
					return null;
			}
			else
				return (UserData)user;
		}

		/// <summary>
		/// Sets the correct culture info
		/// </summary>
		public static void SetLanguage()
		{
			SetLanguage(null);
		}

		public static void SetLanguage(string cooklang)
		{
			string lang = "";

			// For resource editor
			System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot("resourcetest"), "false");

			try
			{
				if (HttpContext.Current.Request.UserLanguages != null)
				{
					lang = HttpContext.Current.Request.UserLanguages[0].Split(';')[0]; // They store 'q=0.X' on the end if using "All Browser Languages" option, so get rid of that (we don't need it)

					if (lang.EndsWithInvariant("-test"))
					{
						lang = lang.Substring(0, lang.Length - 5);
						System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot("resourcetest"), "test");
					}

					if (lang.EndsWithInvariant("-tags"))
					{
						lang = lang.Substring(0, lang.Length - 5);
						System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot("resourcetest"), "showtags");
					}

					// Read the cookie and set language
					try
					{
						if (cooklang == null)
						{
							HttpCookie langCook = HttpContext.Current.Request.Cookies["SelectedLanguage"];
							if (langCook != null && langCook.Value.Length > 0)
								lang = langCook.Value;
						}
						else if (cooklang.Length > 0)
							lang = cooklang;
					}
					catch { }

					System.Threading.Thread.CurrentThread.CurrentCulture = GetSpecificCulture(lang);
				}
			}
			catch { }

			try 
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = GetSpecificCulture(lang);
			}
			catch 
			{
				try
				{
					System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang.Split('-')[0]);
				}
				catch{}
			}
		}
		/// <summary>
		/// Sets the language for page requests and rewrites the calendar
		/// service paths so the same virtual app handles them
		/// </summary>
		/// <param name="sender">object sending this</param>
		/// <param name="e">event arguments</param>
		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
			HyperGrid.previewUrlDefault = WebPath.VirtualAppPath + "Main/frmEmptyPreview.aspx?noitems";

			HttpContext context = HttpContext.Current;
			string relative = context.Request.Url.AbsolutePath;
			
			// Check if we are trying to assess a page
			if (IsPage(relative))
			{
				// Make sure the app dirs exist
				WebPath.EnsureAllCreated();

				// Every TextBox renders through TextBoxAdapter, in a page's render and in an UpdatePanel's
				// partial one (Mono's browser capabilities keep no adapters of App_Browsers files).
				context.Request.Browser.Adapters[typeof(System.Web.UI.WebControls.TextBox)] = typeof(EvbeDex.Web.Controls.TextBoxAdapter);
			
                // Set the language
                SetLanguage();

                // If we are going to the Calendar page then we want to fix the request to the
                // webdav virtual directory and need to rewrite the paths so the same virtual
                // app does everything.
                if (relative.IndexOf("Main/Calendar/_vti_bin/lists.asmx") >= 0)
                {
                    string path = WebPath.VirtualAppPath + "Services/svcCalendar.asmx";
                    context.RewritePath(path, false);
                }
                else if (relative.IndexOf("Main/Calendar/_vti_bin/") >= 0)
                {
                    string path = relative.Replace("Main/Calendar/_vti_bin/", "Services/");
                    context.RewritePath(path, false);
                }
                else if (relative.IndexOf("Main/Calendar/calendar/EditForm.aspx") >= 0 ||
                    relative.IndexOf("Main/Calendar/contacts/EditForm.aspx") >= 0 ||
                    relative.IndexOf("Main/Calendar/domaincontacts/EditForm.aspx") >= 0)
                {
                    string path = WebPath.VirtualAppPath + "default.aspx";
                    context.RewritePath(path, false);
                }
                else if (relative.IndexOf("Main/Calendar/calendar/AllItems.aspx") >= 0 ||
                    relative.IndexOf("Main/Calendar/contacts/AllItems.aspx") >= 0 ||
                    relative.IndexOf("Main/Calendar/domaincontacts/AllItems.aspx") >= 0)
                {
                    string path = WebPath.VirtualAppPath + "default.aspx";
                    context.Response.Redirect(path);
                }
			}
		}
		
		/// <summary>
		/// Checks if a page is a webpage, ensuring it is not a css, js, gif, or jpeg file.
		/// </summary>
		/// <param name="path">path to check.</param>
		/// <returns>true for webpage, false otherwise.</returns>
		private bool IsPage(string path)
		{
			return (path.ContainsInvariant(".as"));
		}
		
		/// <summary>
		/// Gets the specific culture based on the language
		/// </summary>
		/// <param name="lang">The language to use</param>
		/// <returns>CultureInfo</returns>
		protected static System.Globalization.CultureInfo GetSpecificCulture(string lang)
		{
			try
			{
				return System.Globalization.CultureInfo.CreateSpecificCulture(lang);
			}
			catch(ArgumentException)
			{
				return new System.Globalization.CultureInfo(lang);
			}
		}

		/// <summary>
		/// logs the exception sent to the app from the browser
		/// </summary>
		/// <param name="sender">object sending this</param>
		/// <param name="e">event arguments</param>
		protected void Application_Error(Object sender, EventArgs e)
		{		
			try
			{
				System.Exception LastError = Server.GetLastError().InnerException;
				if (LastError is SessionTimeOutException)
				{
					string redir = WebPath.VirtualAppPath + "login.aspx?RedirectUrl=" + HttpUtility.UrlEncode(Request.Url.ToString());
					Response.Redirect(redir, true);
				}
				else
				{
					Utility.LogError(LastError, "Application Error");
					Application["LastError" + Request.Url.AbsolutePath.ToUpper()] = LastError;
				}
			}
			catch{}
		}

		/// <summary>
		/// reclaims resources from current (ending) session
		/// </summary>
		/// <param name="sender">object sending this</param>
		/// <param name="e">event arguments</param>
		protected void Session_End(Object sender, EventArgs e)
		{
			// Decrement our number of users in webmail count
			Interlocked.Decrement(ref UsersInWebMail);

			// Report some stuff
			try
			{
				string guid = (string)Session["guid"];
				object user = Session["--CurrentUser--"];

				if (guid.HasValue())
					ReportSessionEnd(guid, (UserData)user);
			}
			catch { }
		}
		
		/// <summary>
		/// performs processing for application (ending) event
		/// </summary>
		/// <param name="sender">object sending this</param>
		/// <param name="e">event arguments</param>
		protected void Application_End(Object sender, EventArgs e)
		{
			try
			{
				string reason;
				switch (HostingEnvironment.ShutdownReason)
				{
					case ApplicationShutdownReason.BinDirChangeOrDirectoryRename:
						reason = "A change was made to the bin directory or the directory was renamed";
						break;
					case ApplicationShutdownReason.BrowsersDirChangeOrDirectoryRename:
						reason = "A change was made to the App_browsers folder or the files contained in it";
						break;
					case ApplicationShutdownReason.BuildManagerChange:
						reason = "Build manager change";
						break;
					case ApplicationShutdownReason.ChangeInGlobalAsax:
						reason = "A change was made in the global.asax file";
						break;
					case ApplicationShutdownReason.ChangeInSecurityPolicyFile:
						reason = "A change was made in the code access security policy file";
						break;
					case ApplicationShutdownReason.CodeDirChangeOrDirectoryRename:
						reason = "A change was made in the App_Code folder or the files contained in it";
						break;
					case ApplicationShutdownReason.ConfigurationChange:
						reason = "A change was made to the application level configuration";
						break;
					case ApplicationShutdownReason.HostingEnvironment:
						reason = "The hosting environment shut down the application";
						break;
					case ApplicationShutdownReason.HttpRuntimeClose:
						reason = "A call to Close() was requested";
						break;
					case ApplicationShutdownReason.IdleTimeout:
						reason = "The idle time limit was reached";
						break;
					case ApplicationShutdownReason.InitializationError:
						reason = "An error in the initialization of the AppDomain";
						break;
					case ApplicationShutdownReason.MaxRecompilationsReached:
						reason = "The maximum number of dynamic recompiles of a resource limit was reached";
						break;
					case ApplicationShutdownReason.PhysicalApplicationPathChanged:
						reason = "A change was made to the physical path to the application";
						break;
					case ApplicationShutdownReason.ResourcesDirChangeOrDirectoryRename:
						reason = "A change was made to the App_GlobalResources foldr or the files contained within it";
						break;
					case ApplicationShutdownReason.UnloadAppDomainCalled:
						reason = "A call to UnloadAppDomain() was completed";
						break;
					default:
						reason = "Unknown shutdown reason";
						break;
				}

				string message = string.Format("Application Stopping.  Reason: {0}", reason);

				Utility.LogError(message);
			}
			catch { }

			runningTimers.Each(t => t.Stop());
			runningTimers.Clear();
		}
        
        /// <summary>
        /// Called when the application is shutting down and the app domain is going to be unloaded; should perform cleanup necessary and allow for timely app domain unload
        /// </summary>
        public static void ApplicationShutdown()
        {
            // Stop js compressor
            try { JavascriptHandler.Shutdown(); }
            catch (Exception ex) { Utility.LogError(String.Format("JavascriptHandler.Shutdown threw an exception.  Error: {0}", ex.Message)); }

            try { CssHandler.Shutdown(); }
            catch (Exception ex) { Utility.LogError(String.Format("CssHandler.Shutdown threw an exception.  Error: {0}", ex.Message)); }

            // Stop the active sync thread
            try { ActiveSyncHandler.Shutdown(); }
            catch (Exception ex) { Utility.LogError(String.Format("ActiveSyncHandler.Shutdown threw an exception.  Error: {0}", ex.Message)); }

            try
            {
                LockTrackerSummary.Stop();
            }
            catch (Exception ex)
            {
                Utility.LogError(String.Format("LockTrackerSummary.Stop threw an exception.  Error: {0}", ex.Message));
            }

            try
            {
                RemotingTrackerSummary.Stop();
            }
            catch (Exception ex)
            {
                Utility.LogError(String.Format("RemotingTrackerSummary.Stop threw an exception.  Error: {0}", ex.Message));
            }


            // Stop all the timers
            try
            {
                runningTimers.Each(t => t.Stop());
                runningTimers.Clear();
            }
            catch (Exception ex)
            {
                Utility.LogError(String.Format("Stopping timers threw an exception.  Error: {0}", ex.Message));
            }
        }
		#endregion
	}
}
