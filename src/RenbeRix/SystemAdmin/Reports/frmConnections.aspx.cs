/*
 * Lists the live network connections of one selected service, or of all of them, as a sortable
 * grid of rows grouped by host, port and SSL flag. GenerateGrid chooses services from the "mode"
 * query value and calls LoadConnections for each, sharing one dictionary. GetDataTable merges each
 * connection into that dictionary, and GenerateGrid turns its entries into GridData rows and binds
 * them. Sort order is kept in a ConnectionsMetaData object held in Session under a per-page key
 * from ViewState. Page_Load seeds that sort on first load, and later sort or refresh events
 * rebuild the grid from it.
 */
namespace RenbeRix.SystemAdmin.Reports
{
    using RenbeRix.HelperClasses;
    using SmartAssembly.Attributes;
    using ZallaLio.Config.Security;
    using ZallaLio.RemoteInterface.DataClasses;
    using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
    using EvbeDex.HyperControls;
    using EvbeDex.Web.WebControls;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Linq.Dynamic.Core;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class frmConnections : CustomPage
    {
        protected MenuBar menuConnections;
        protected EvbeDex.Web.WebControls.MenuItem btnBlacklist;
        protected EvbeDex.Web.WebControls.MenuItem btnRefresh;
        protected MenuContext contextMenuConnections;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;

        /// <summary>
        /// Resolved on every access, so changes to SortString go to the session-held object when a
        /// session exists.
        /// </summary>
        private ConnectionsMetaData PageMetaData => GetConnectionsMetaData(this.SessionKey);

        /// <summary>
        /// A GUID created once per page instance and kept in ViewState, so two open copies of the
        /// page get separate sort state in Session.
        /// </summary>
        protected string SessionKey
        {
            get
            {
                if (base.ViewState["sessionKey"] == null)
                {
                    base.ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
                }
                return (string) base.ViewState["sessionKey"];
            }
        }

        public string SelectOneItem => GlobalStrings.NoItemSelected;

        /// <summary>
        /// Encoded form of the "mode" query value, exposed for markup use; GenerateGrid reads the
        /// raw value itself.
        /// </summary>
        public string Mode => HttpUtility.HtmlEncode(base.Request.QueryString["mode"].ToLowerInvariant());

        protected override void OnInit(EventArgs e)
        {
            this.btnRefresh.Click += new EventHandler(this.btnRefresh_Click);
            base.Load += new EventHandler(this.Page_Load);
            this.HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(this.HyperGrid1OnSortChanged);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            base.Title = GlobalStrings.CurrentConnections;
            // Attaches the blacklist item to the grid's context menu on every request, postbacks
            // included.
            this.contextMenuConnections.CreateContext(this.HyperGrid1, null, new object[] { this.btnBlacklist });
            if (!base.IsPostBack)
            {
                // Only the first GET seeds the session metadata and sort; postbacks rely on the
                // stored SortString.
                this.PageMetaData.SkinPath = this.SkinPath;
                this.HyperGrid1.SortString = this.PageMetaData.SortString = "ip asc";
                this.GenerateGrid();
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            this.GenerateGrid();
        }

        /// <summary>
        /// Rebuilds columns and data on every call, so refresh and sort both fetch fresh connection
        /// lists.
        /// </summary>
        private void GenerateGrid()
        {
            Dictionary<string, int> dict = new Dictionary<string, int>();
            // Any mode other than the listed ones, such as "smtp", falls to the SMTP-only default.
            switch (base.Request.QueryString["mode"].ToLowerInvariant())
            {
                case "imap":
                    this.LoadConnections(ServiceType.Imap, dict);
                    break;

                case "pop":
                    this.LoadConnections(ServiceType.Pop, dict);
                    break;

                case "ldap":
                    this.LoadConnections(ServiceType.LDAP, dict);
                    break;

                case "xmpp":
                    this.LoadConnections(ServiceType.XMPP, dict);
                    break;

                case "eas":
                    this.LoadConnections(ServiceType.EAS, dict);
                    break;

                // All services write into the same dictionary, so one host, port and SSL
                // combination seen by several services becomes a single row with summed counts.
                case "all":
                    this.LoadConnections(ServiceType.Smtp, dict);
                    this.LoadConnections(ServiceType.Imap, dict);
                    this.LoadConnections(ServiceType.Pop, dict);
                    this.LoadConnections(ServiceType.LDAP, dict);
                    this.LoadConnections(ServiceType.XMPP, dict);
                    this.LoadConnections(ServiceType.EAS, dict);
                    break;

                default:
                    this.LoadConnections(ServiceType.Smtp, dict);
                    break;
            }
            List<GridData> list = new List<GridData>();
            foreach (KeyValuePair<string, int> pair in dict)
            {
                // Splits the "name|port|ssl" key built in GetDataTable back into its three parts.
                string[] strArray = pair.Key.Split(new char[] { '|' });
                int port;
                // TryParse leaves port as 0 if the middle part is not numeric.
                int.TryParse(strArray[1], out port);
                list.Add(new GridData { 
                    ip = strArray[0],
                    port = port,
                    ssl = strArray[2].EqualsInvariant("true") ? GlobalStrings.Yes : GlobalStrings.No,
                    count = pair.Value
                });
            }
            // Keeps the grid's sort indicator in step with the stored sort, which
            // HyperGrid1OnSortChanged may have just changed.
            this.HyperGrid1.SortString = GetConnectionsMetaData(this.SessionKey).SortString;
            HyperGrid grid = this.HyperGrid1;
            List<HGDataColumn> columns = new List<HGDataColumn>();
            // Checkbox column bound to ip, so selected rows are identified by address for
            // context-menu actions such as btnBlacklist.
            columns.Add(new HGCheckBoxColumn("ip") {
                HtmlEncode = true
            });
            columns.Add(new HGDataColumn("ip", GlobalStrings.IPAddress) {
                AutoSort = "ip",
                HtmlEncode = true
            });
            columns.Add(new HGNumberColumn("port", GlobalStrings.Port) {
                AutoSort = "port",
                DataFormatString = "{0}"
            });
            columns.Add(new HGNumberColumn("count", GlobalStrings.Connections) {
                AutoSort = "count"
            });
            columns.Add(new HGDataColumn("ssl", $"{GlobalStrings.SSL}/{GlobalStrings.TLS}") {
                AutoSort = "ssl",
                HorizontalAlign = HorizontalAlign.Center
            });
            grid.Columns = columns;
            // Dynamic LINQ parses the stored sort string, for example "ip asc" or "count desc",
            // against GridData property names.
            this.HyperGrid1.DataSource = list.AsQueryable<GridData>().OrderBy<GridData>(this.PageMetaData.SortString).ToList<GridData>();
            this.HyperGrid1.DataBind();
            // The shown count is the number of grouped rows, not the total of connection counts.
            this.SetSecondaryTitleToItemCount(list.Count);
        }

        /// <summary>
        /// Saves the new sort before rebuilding, because GenerateGrid reads sort only from the
        /// metadata.
        /// </summary>
        private void HyperGrid1OnSortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            this.PageMetaData.SortString = args.SortString;
            this.GenerateGrid();
        }

        /// <summary>
        /// Any failure while fetching is swallowed, and the empty array then adds nothing, so a
        /// service that cannot be queried simply has no rows.
        /// </summary>
        private void LoadConnections(ServiceType type, Dictionary<string, int> dict)
        {
            ServerConnection[] connectionArray = new ServerConnection[0];
            try
            {
                if (type == ServiceType.EAS)
                {
                    connectionArray = this.GetActiveSyncConnections();
                }
                else
                    connectionArray = RemoteWrapper.GetConnections(Global.CurrentUser, type);
            }
            catch
            {
            }
            this.GetDataTable(connectionArray, dict);
        }

        /// <summary>
        /// Copies pending ping requests under PingThread's lock, then reads them outside it to keep
        /// the lock short; each request counts as one connection.
        /// </summary>
        private ServerConnection[] GetActiveSyncConnections()
        {
            List<ServerConnection> list = new List<ServerConnection>();
            List<EvbeDex.ActiveSync.AsyncRequest> pings;
            lock (EvbeDex.ActiveSync.PingThread.lockObj)
                pings = new List<EvbeDex.ActiveSync.AsyncRequest>(EvbeDex.ActiveSync.PingThread.Requests.Values);
            foreach (EvbeDex.ActiveSync.AsyncRequest ping in pings)
            {
                System.Web.HttpContext context = ping.State._ctx;
                ServerConnection item = new ServerConnection {
                    ConnectedName = context.Request.UserHostName,
                    Count = 1,
                    IsSSL = context.Request.IsSecureConnection,
                    Port = context.Request.Url.Port
                };
                list.Add(item);
            }
            return list.ToArray();
        }

        private void GetDataTable(ServerConnection[] info, Dictionary<string, int> dict)
        {
            foreach (ServerConnection connection in info)
            {
                string key = connection.ConnectedName + "|" + connection.Port.ToString() + "|" + connection.IsSSL.ToString();
                if (dict.ContainsKey(key))
                {
                    dict[key] += connection.Count;
                }
                else
                {
                    dict[key] = connection.Count;
                }
            }
        }

        /// <summary>
        /// Without an HTTP context or session, returns a new unstored object, so values set on it
        /// are lost after the call.
        /// </summary>
        public static ConnectionsMetaData GetConnectionsMetaData(string sessionKey)
        {
            if ((HttpContext.Current == null) || (HttpContext.Current.Session == null))
            {
                return new ConnectionsMetaData();
            }
            if (HttpContext.Current.Session[sessionKey] == null)
            {
                HttpContext.Current.Session[sessionKey] = new ConnectionsMetaData();
            }
            return (ConnectionsMetaData) HttpContext.Current.Session[sessionKey];
        }

        /// <summary>
        /// Serializable so it can be stored in Session.
        /// </summary>
        [DoNotObfuscateType, Serializable]
        public class ConnectionsMetaData
        {
            public string SkinPath { get; set; }

            public string SortString { get; set; }
        }

        [DoNotObfuscateType]
        private class GridData
        {
            public string ip { get; set; }

            public int port { get; set; }

            public string ssl { get; set; }

            public int count { get; set; }
        }
    }
}
