/*
 * Lists the mail server's services in a grid with their running state, and starts or stops them
 * one by one, for the checked rows, or all at once. OnInit wires the four menu buttons and the
 * Load handler. Each click handler passes service keys to Start or Stop, then calls LoadTable so
 * the status column shows the state after the change. Start and Stop map an upper-cased, trimmed
 * key to a remote server call. SyncML is the exception: it is switched by rewriting a flag in the
 * global mail settings. Every call to Start or Stop also writes an administrative log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZallaLio;

using SmartAssembly.Attributes;

using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.Controls;

using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
	public class frmEnableDisableServices : CustomPage
	{
		protected EvbeDex.Web.WebControls.MenuBar menuServices;
		protected EvbeDex.Web.WebControls.MenuItem btnStart;
		protected EvbeDex.Web.WebControls.MenuItem btnStop;
		protected EvbeDex.Web.WebControls.MenuItem btnStartAll;
		protected EvbeDex.Web.WebControls.MenuItem btnStopAll;
		protected EvbeDex.Web.WebControls.MenuContext contextMenuServices;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		/// <summary>
		/// CheckedRows is read as strings and passed straight to Start or Stop, so the values must
		/// match their case labels after upper-casing; LoadTable binds the checkbox column to uid
		/// for this reason.
		/// </summary>
		protected HyperGrid HyperGrid1;

		protected override void OnInit(EventArgs e)
		{
			// Handlers are attached before base.OnInit, so they are in place before postback
			// events are raised.
			btnStart.Click += new EventHandler(StartIcon_Click);
			btnStop.Click += new EventHandler(StopIcon_Click);
			btnStartAll.Click += new EventHandler(StartAllImageButton_Click);
			btnStopAll.Click += new EventHandler(StopAllImageButton_Click);
			// Load is raised from inside base.OnLoad, so frmEnableDisableServices_Load runs before
			// Title is set in OnLoad below.
			Load += new EventHandler(frmEnableDisableServices_Load);

			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Title = GlobalStrings.Services;
		}

		private void StopIcon_Click(object sender, System.EventArgs e)
		{
			// Each checked uid is handled in turn; if no rows are checked, only the grid is
			// reloaded.
			foreach (string service in HyperGrid1.CheckedRows)
			{
				Stop(service);
			}
			// The grid is rebuilt after the actions, so the isEnabled column re-reads each
			// Is...Running flag.
			LoadTable();
		}

		private void StartIcon_Click(object sender, System.EventArgs e)
		{
			foreach (string service in HyperGrid1.CheckedRows)
			{
				Start(service);
			}
			LoadTable();
		}

		private void StopAllImageButton_Click(object sender, System.EventArgs e)
		{
			// "ALL" has its own case in Stop and is not expanded into separate calls here.
			Stop("ALL");
			LoadTable();
		}

		private void StartAllImageButton_Click(object sender, System.EventArgs e)
		{
			Start("ALL");
			LoadTable();
		}

		private void Stop(string service)
		{

			// Normalising the key lets the mixed-case "SyncML" uid from LoadTable match "SYNCML".
			// A key matching no case does nothing but is still logged below.
			switch (service.ToUpperInvariant().Trim())
			{
				// SyncML has no stop call; it is turned off by reading the global settings,
				// clearing the flag and writing the whole settings object back.
				case "SYNCML":
					var settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
					settings.ServiceSettings.syncMLServiceEnabled = false;
					RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settings);
					break;

				case "SMTP":
					RemoteServers.StopSMTPServer();
					break;

				case "POP":
					RemoteServers.StopPOPServer();
					break;
				case "IMAP":
					RemoteServers.StopIMAPServer();
					break;

				case "LDAP":
					RemoteServers.LDAP_StopServer();
					break;
				case "SPOOL":
					RemoteServers.StopSpool();
					// Blocks the request thread for 1000 ms before the log entry and the grid
					// reload.
					System.Threading.Thread.Sleep(1000);
					break;
				case "POPRETRIEVAL":
					RemoteServers.StopPopRetrievalServer();
					System.Threading.Thread.Sleep(1000);
					break;
				case "IMAPRETRIEVAL":
					RemoteServers.StopImapRetrievalServer();
					System.Threading.Thread.Sleep(1000);
					break;
				case "INDEXING":
					RemoteServers.StopIndexingServer();
					System.Threading.Thread.Sleep(1000);
					break;
				case "XMPP":
					RemoteServers.StopXmppServer();
					System.Threading.Thread.Sleep(1000);
					break;
				// Stops every server, then clears the SyncML flag, and pauses only once for 1000
				// ms instead of once per service.
				case "ALL":
					RemoteServers.StopSMTPServer();
					RemoteServers.StopPOPServer();
					RemoteServers.StopIMAPServer();
					RemoteServers.LDAP_StopServer();
					RemoteServers.StopSpool();
					RemoteServers.StopPopRetrievalServer();
					RemoteServers.StopImapRetrievalServer();
					RemoteServers.StopIndexingServer();
					RemoteServers.StopXmppServer();
					settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
					settings.ServiceSettings.syncMLServiceEnabled = false;
					RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settings);
					System.Threading.Thread.Sleep(1000);
					break;
			}
			// Logs the key as received, not normalised; for example, a SyncML row logs "'SyncML'
			// service stopped by ...".
			HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("'{0}' service stopped by '{1}'", service, Global.CurrentAdmin), LogLevels.Information);
		}

		private void Start(string service)
		{

			// Same key handling as Stop, including the fall-through to logging for unknown keys.
			switch (service.ToUpperInvariant().Trim())
			{
				// Sets the SyncML flag through the same read-modify-write of the global mail
				// settings used by Stop.
				case "SYNCML":
					var settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
					settings.ServiceSettings.syncMLServiceEnabled = true;
					RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settings);
					break;

				case "SMTP":
					RemoteServers.StartSMTPServer();
					break;

				case "POP":
					RemoteServers.StartPOPServer();
					break;
				case "IMAP":
					RemoteServers.StartIMAPServer();
					break;

				case "LDAP":
					RemoteServers.LDAP_StartServer();
					break;
				case "SPOOL":
					RemoteServers.StartSpool();
					System.Threading.Thread.Sleep(1000);
					break;
				case "POPRETRIEVAL":
					RemoteServers.StartPopRetrievalServer();
					System.Threading.Thread.Sleep(1000);
					break;
				case "IMAPRETRIEVAL":
					RemoteServers.StartImapRetrievalServer();
					System.Threading.Thread.Sleep(1000);
					break;
				case "INDEXING":
					RemoteServers.StartIndexingServer();
					System.Threading.Thread.Sleep(1000);
					break;
				case "XMPP":
					RemoteServers.StartXmppServer();
					System.Threading.Thread.Sleep(1000);
					break;
				// Starts all servers and sets the SyncML flag, with a single 1000 ms pause at the
				// end.
				case "ALL":
					RemoteServers.StartSMTPServer();
					RemoteServers.StartPOPServer();
					RemoteServers.StartIMAPServer();
					RemoteServers.LDAP_StartServer();
					RemoteServers.StartSpool();
					RemoteServers.StartPopRetrievalServer();
					RemoteServers.StartImapRetrievalServer();
					RemoteServers.StartIndexingServer();
					RemoteServers.StartXmppServer();
					settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
					settings.ServiceSettings.syncMLServiceEnabled = true;
					RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settings);
					System.Threading.Thread.Sleep(1000);
					break;
			}
			// Logs even when no case matched the key.
			HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("'{0}' service started by '{1}'", service, Global.CurrentAdmin), LogLevels.Information);
		}

		private void frmEnableDisableServices_Load(object sender, System.EventArgs e)
		{
			// The context menu is built on every request, postbacks included, and offers only the
			// start and stop items.
			contextMenuServices.CreateContext( HyperGrid1, null, btnStart, btnStop );
			// On postbacks the grid is rebuilt by the click handlers, not here.
			if (!IsPostBack)
			{
				LoadTable();
			}
		}

		private void LoadTable()
		{
			// Settings are read only to show the SyncML flag in the last row.
			var gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
			// These eight rows are always shown; their status comes from the RemoteServers running
			// flags at the time of the call.
			var data = new List<GridItem>() 
			{
				new GridItem() { uid = "SPOOL", protocol = GlobalStrings.Spool, description = Strings.SystemAdmin.frmEnableDisableServices.SpoolDesc, isEnabled = RemoteServers.IsSpoolRunning },
				new GridItem() { uid = "SMTP", protocol = GlobalStrings.SMTP, description = Strings.SystemAdmin.frmEnableDisableServices.SMTPDesc, isEnabled = RemoteServers.IsSMTPRunning },
				new GridItem() { uid = "POP", protocol = GlobalStrings.POP, description = Strings.SystemAdmin.frmEnableDisableServices.POPDesc, isEnabled = RemoteServers.IsPOPRunning },
				new GridItem() { uid = "XMPP", protocol = GlobalStrings.XMPP, description = Strings.SystemAdmin.frmEnableDisableServices.XMPPDesc, isEnabled = RemoteServers.IsXMPPRunning },
				new GridItem() { uid = "IMAP", protocol = GlobalStrings.IMAP, description = Strings.SystemAdmin.frmEnableDisableServices.IMAPDesc, isEnabled = RemoteServers.IsIMAPRunning },
				new GridItem() { uid = "POPRETRIEVAL", protocol = GlobalStrings.POPRetrieval, description = Strings.SystemAdmin.frmEnableDisableServices.PopRetrievalDesc, isEnabled = RemoteServers.IsPopRetrievalRunning },
				new GridItem() { uid = "IMAPRETRIEVAL", protocol = GlobalStrings.IMAPRetrieval, description = Strings.SystemAdmin.frmEnableDisableServices.IMAPRetrievalDesc, isEnabled = RemoteServers.IsIMAPRetrievalRunning },
				new GridItem() { uid = "INDEXING", protocol = GlobalStrings.Indexing, description = Strings.SystemAdmin.frmEnableDisableServices.IndexingDescription, isEnabled = RemoteServers.IsIndexingRunning },
			};

			// LDAP and SyncML rows appear only with enterprise functionality, so Start and Stop
			// never get those keys from checked rows otherwise.
			if (CustomMailPage.HasEnterpriseFunctionality)
			{
				data.Add(new GridItem() { uid = "LDAP", protocol = GlobalStrings.LDAP, description = Strings.SystemAdmin.frmEnableDisableServices.LDAPDesc, isEnabled = RemoteServers.IsLDAPRunning });
				data.Add(new GridItem() { uid = "SyncML", protocol = GlobalStrings.SyncML, description = Strings.SystemAdmin.frmEnableDisableServices.SyncMLDesc, isEnabled = gms.ServiceSettings.syncMLServiceEnabled });
			}

			// The columns are redefined on each bind. The checkbox column carries uid, which is
			// what CheckedRows returns.
			HyperGrid1.Columns = new List<HGDataColumn>()
			{
				new HGCheckBoxColumn("uid"),
				new HGDataColumn("protocol", GlobalStrings.Service),
				new HGTextStatusColumn("isEnabled") { MinWidth = System.Web.UI.WebControls.Unit.Pixel( 70 ), MaxWidth = System.Web.UI.WebControls.Unit.Pixel( 70 ) },
				new HGDataColumn("description", GlobalStrings.Description),

			};
			// Rows are sorted by their display name, so the order in which they are added does not
			// affect the display.
			HyperGrid1.DataSource = data.OrderBy(p => p.protocol);
			HyperGrid1.DataBind();
		}

		/// <summary>
		/// Row type for the grid. Columns find its properties by the string names protocol, uid,
		/// description and isEnabled, so renaming a property breaks the binding.
		/// </summary>
		[DoNotObfuscateType]
		private class GridItem
		{
			public string protocol { get; set; }
			public string uid { get; set; }
			public string description { get; set; }
			public bool isEnabled { get; set; }

		}
	}
}
