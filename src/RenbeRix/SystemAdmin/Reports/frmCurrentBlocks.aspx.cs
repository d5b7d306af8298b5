namespace RenbeRix.SystemAdmin.Reports
{
    using LoginAttemptsInfo = RenbeRix.Mobile.HelperClasses.UserHelper.loginattempts;
    using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
    using HelperClasses;
    using HelperClasses.Users;
    using ZallaLio.Config.Security;
    using ZallaLio.RemoteInterface.DataClasses;
    using EvbeDex.ZallaLio.MailStore.GeoIP;
    using EvbeDex.HyperControls;
    using EvbeDex.Web.WebControls;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Linq.Dynamic.Core;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.Caching;

    /// <summary>
    /// Current Blocks page
    /// </summary>
    public class frmCurrentBlocks : HelperClasses.CustomPage
    {
        #region Controls

        protected MenuBar menuCurrentBlocks;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.Web.WebControls.MenuItem btnRefresh;
        protected MenuContext contextMenuBlocks;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the meta data for this page
        /// </summary>
        private CurrentBlocksMetaData PageMetaData => GetCurrentBlocksMetaData(SessionKey);

        /// <summary>
        /// Gets or sets the session key for this customer for meta data
        /// </summary>
        protected string SessionKey
        {
            get
            {
                if (ViewState["sessionKey"] == null)
                    ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
                return (string)ViewState["sessionKey"];
            }
        }

        #endregion

        #region Overriden Methodds

        /// <summary>
        /// Initializes the page
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnInit(EventArgs e)
        {
            this.btnDelete.Click += this.RemoveBlock_Click;
            this.btnRefresh.Click += this.GetReportButton_Click;
            this.Load += this.frmCurrentBlocks_Load;
            HyperGrid1.SortChanged += this.HyperGrid1OnSortChanged;

            base.OnInit(e);
        }

        #endregion

        #region Events

        /// <summary>
        /// Handles the load event to the page to generate the current blocks report
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The event data</param>
        private void frmCurrentBlocks_Load(object sender, EventArgs e)
        {
            this.Title = GlobalStrings.CurrentBlocks;
            this.contextMenuBlocks.CreateContext(this.HyperGrid1, null, new[] { this.btnDelete });
            if (!IsPostBack)
            {
                this.PageMetaData.SkinPath = this.SkinPath;
                HyperGrid1.SortString = PageMetaData.SortString = "ip asc";
                this.GenerateGrid();
            }
        }

        /// <summary>
        /// Click event for removing a block
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event data</param>
        private void RemoveBlock_Click(object sender, EventArgs e)
        {
            var rows = this.HyperGrid1.CheckedRows;
            foreach (var row in rows)
            {
                var index = row.LastIndexOf(' ');
                if (index != -1)
                {
                    var ip = row.Substring(0, index);
                    var type = (ServiceType)Enum.Parse(typeof(ServiceType), row.Substring(index).Trim());
                    if (type == ServiceType.Webmail)
                    {
                        Cache.Remove("LoginFor_" + ip);
                    }
                    else
                    {
                        // Going to allow any user to do this since we don't have a specific permission for it, and users can set up these blocking methods now
                        RemoteWrapper.UnblockIP(Global.CurrentUser, ip, type);
                    }
                }
            }

            this.GenerateGrid();
        }

        /// <summary>
        /// Click event for the refresh button
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The event data</param>
        private void GetReportButton_Click(object sender, EventArgs e)
        {
            this.GenerateGrid();
        }

        /// <summary>
        /// Generates the grid of blocked IPs for the selected mode
        /// </summary>
        private void GenerateGrid()
        {
            var items = new List<GridData>();
            switch ((Request.QueryString["mode"] ?? "all").ToLowerInvariant())
            {
                case "smtp":
                    LoadIPs(items, ServiceType.Smtp);
                    break;
                case "imap":
                    LoadIPs(items, ServiceType.Imap);
                    break;
                case "pop":
                    LoadIPs(items, ServiceType.Pop);
                    break;
                case "delivery":
                    LoadIPs(items, ServiceType.Delivery);
                    break;
                case "ldap":
                    LoadIPs(items, ServiceType.LDAP);
                    break;
                case "xmpp":
                    LoadIPs(items, ServiceType.XMPP);
                    break;
                case "harvest":
                    LoadIPs(items, ServiceType.EmailHarvesting);
                    break;
                case "webmail":
                    LoadIPs(items, ServiceType.Webmail);
                    break;
                default:
                    LoadIPs(items, ServiceType.Smtp, ServiceType.Imap, ServiceType.Pop, ServiceType.Delivery, ServiceType.LDAP, ServiceType.XMPP, ServiceType.EmailHarvesting, ServiceType.Webmail);
                    break;
            }

            this.HyperGrid1.SortString = GetCurrentBlocksMetaData(SessionKey).SortString;
            HyperGrid1.Columns = new List<HGDataColumn>(new HGDataColumn[]
            {
                new HGCheckBoxColumn("uid"),
                new HGDataColumn(nameof(GridData.ip), GlobalStrings.IPAddress)
                {
                    AutoSort = nameof(GridData.ip),
                },
                new HGDataColumn(nameof(GridData.IPLocation), GlobalStrings.Location)
                {
                    AutoSort = nameof(GridData.IPLocation),
                    DashOnEmpty = true,
                },
                new HGDataColumn(nameof(GridData.BlockProtocolName), GlobalStrings.Service)
                {
                    AutoSort = nameof(GridData.BlockProtocolName),
                    DashOnEmpty = true,
                    HorizontalAlign = HorizontalAlign.Center,
                },
                new HGDataColumn(nameof(GridData.BlockDescription), GlobalStrings.DetectionType)
                {
                    AutoSort = nameof(GridData.BlockDescription),
                    DashOnEmpty = true,
                },
                new HGDataColumn(nameof(GridData.RuleDescription), GlobalStrings.Rule)
                {
                    AutoSort = nameof(GridData.RuleDescription),
                    DashOnEmpty = true,
                },
            });
            this.HyperGrid1.DataSource = items.AsQueryable().OrderBy(PageMetaData.SortString).ToList();
            HyperGrid1.DataBind();
            this.SetSecondaryTitleToItemCount(items.Count);
        }

        /// <summary>
        /// Handles a change of the grid's sort order
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="args">The event data</param>
        private void HyperGrid1OnSortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            PageMetaData.SortString = args.SortString;
            GenerateGrid();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Loads the gridview with all IPs found which match the specified service(s).
        /// </summary>
        /// <param name="data">Data structure to add IPs to</param>
        /// <param name="serviceTypes">Service types to get IPs from</param>
        private void LoadIPs(List<GridData> data, params ServiceType[] serviceTypes)
        {
            if (serviceTypes == null)
                return;

            var file = Path.Combine(Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, "App_Data"), "GeoIP.dat");
            var lookupService = new LookupService(file, 0);

            foreach (var serverType in serviceTypes)
            {
                if (serverType == ServiceType.Webmail)
                {
                    int maxTries;
                    if (!int.TryParse(ConfigurationManager.AppSettings["Login.BruteForceDetection.TriesBeforeBlock"], out maxTries))
                        maxTries = 10;
                    if (maxTries < 1)
                        maxTries = 9999;
                    int minutesToBlock;
                    if (!int.TryParse(ConfigurationManager.AppSettings["Login.BruteForceDetection.BlockTime"], out minutesToBlock))
                        minutesToBlock = 5;

                    IDictionaryEnumerator cacheEnum = HttpRuntime.Cache.GetEnumerator();

                    try
                    {
                        while (cacheEnum.MoveNext())
                        {
                            string cacheKey = cacheEnum.Key as string;
                            if (cacheKey.StartsWith("LoginFor_") && cacheKey.Length > 9)
                            {
                                LoginAttemptsInfo lai = cacheEnum.Value as LoginAttemptsInfo;
                                if (lai != null && lai.Suspended(maxTries, new TimeSpan(0, minutesToBlock, 0)))
                                {
                                    var ip = cacheKey.Substring(9);
                                    var country = lookupService.getCountry(ip);
                                    data.Add(new GridData
                                    {
                                        ip = ip,
                                        uid = ip + " " + serverType,
                                        BlockProtocol = ServiceType.Webmail,
                                        BlockType = IpBlockInfo.BlockTypes.PasswordBruteForceIP,
                                        RuleDescription = GlobalStrings.NA,
                                        IPLocation = country == null ? null : country.getName(),
                                    });
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    IpBlockInfo[] ips = RemoteWrapper.GetCurrentlyBlockedIPs(Global.CurrentUser, serverType);
                    data.AddRange(ips.Select(p => new { p, loc = lookupService.getCountry(p.IP) }).Select(a => new GridData
                    {
                        ip = a.p.IP,
                        uid = a.p.IP + " " + serverType,
                        BlockProtocol = a.p.Protocol,
                        BlockType = a.p.BlockType,
                        RuleDescription = a.p.RuleDescription,
                        IPLocation = a.loc == null ? null : a.loc.getName(),
                    }));
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="CurrentBlocksMetaData" /> for this page
        /// </summary>
        /// <param name="sessionKey">The session key to use for meta data storage and retrieval</param>
        /// <returns>The page's meta data</returns>
        public static CurrentBlocksMetaData GetCurrentBlocksMetaData(string sessionKey)
        {
            if (HttpContext.Current == null || HttpContext.Current.Session == null)
                return new CurrentBlocksMetaData();

            if (HttpContext.Current.Session[sessionKey] == null)
                HttpContext.Current.Session[sessionKey] = new CurrentBlocksMetaData();

            return (CurrentBlocksMetaData)HttpContext.Current.Session[sessionKey];
        }

        /// <summary>
        /// Stores Meta Data for <see cref="frmCurrentBlocks" />
        /// </summary>
        [Serializable]
        [SmartAssembly.Attributes.DoNotObfuscateType()]
        public class CurrentBlocksMetaData
        {
            /// <summary>
            /// Gets or sets the skin path
            /// </summary>
            public string SkinPath { get; set; }

            /// <summary>
            /// Gets or sets the sort string
            /// </summary>
            public string SortString { get; set; }
        }

        /// <summary>
        /// Holds bind data for the grid
        /// </summary>
        [SmartAssembly.Attributes.DoNotObfuscateType()]
        class GridData
        {
            /// <summary>
            /// Gets or sets IP
            /// </summary>
            public string ip { get; set; }

            /// <summary>
            /// Gets or sets geo location
            /// </summary>
            public string IPLocation { get; set; }

            /// <summary>
            /// Gets or sets the unique row id
            /// </summary>
            public string uid { get; set; }

            /// <summary>
            /// Gets the description name of the type of block
            /// </summary>
            public string BlockDescription
            {
                get
                {
                    string text = null;
                    switch (this.BlockType)
                    {
                        case IpBlockInfo.BlockTypes.PasswordBruteForceIP:
                            text = GlobalStrings.PasswordBruteForceByIp;
                            break;
                        case IpBlockInfo.BlockTypes.DenialOfService:
                            text = GlobalStrings.DenialOfService;
                            break;
                        case IpBlockInfo.BlockTypes.Harvesting:
                            text = GlobalStrings.EmailHarvesting;
                            break;
                        case IpBlockInfo.BlockTypes.BouncedSpammer:
                            text = GlobalStrings.BouncesIndicateSpammer;
                            break;
                        case IpBlockInfo.BlockTypes.InternalSpammer:
                            text = GlobalStrings.InternalSpammer;
                            break;
                    }

                    return text;
                }
            }

            /// <summary>
            /// Gets the name of the protocol the block was found on
            /// </summary>
            public string BlockProtocolName
            {
                get
                {
                    string text = null;
                    switch (BlockProtocol)
                    {
                        case ServiceType.Imap:
                            text = GlobalStrings.IMAP;
                            break;
                        case ServiceType.LDAP:
                            text = GlobalStrings.LDAP;
                            break;
                        case ServiceType.Pop:
                            text = GlobalStrings.POP;
                            break;
                        case ServiceType.Smtp:
                            text = GlobalStrings.SMTP;
                            break;
                        case ServiceType.XMPP:
                            text = GlobalStrings.XMPP;
                            break;
                        case ServiceType.Webmail:
                            text = GlobalStrings.Webmail;
                            break;
                        case ServiceType.Delivery:
                            text = GlobalStrings.Delivery;
                            break;
                    }

                    return text;
                }
            }

            /// <summary>
            /// Gets or sets the protocol the block was found on
            /// </summary>
            public ServiceType BlockProtocol { get; set; }

            /// <summary>
            /// Gets or sets the type of block that was found
            /// </summary>
            public IpBlockInfo.BlockTypes BlockType { get; set; }

            /// <summary>
            /// Gets or sets the description of the rule
            /// </summary>
            public string RuleDescription { get; set; }
        }

        #endregion
    }
}
