/*
 * Shows a print preview. On the first load it builds reports from query-string values, writes
 * their generated output into a literal and opens the print dialog; any postback closes the window
 * instead. The theme is chosen in OnPreInit from the changeskin query value, then the session,
 * then SkinHelper. It falls back to "Default" if the lookup fails or the theme does not exist.
 * ReportConsoleEventArgs carries GroupBy, ImpDomainName, ImpUserEmail, a start and stop date and a
 * DataTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.ReportEngine;
using EvbeDex.Reports;
using EvbeDex.Web;
using EvbeDex.Web.HttpHandlers;
using RenbeRix.HelperClasses;
using SmartAssembly.Attributes;
using RenbeRix.HelperClasses.Misc;
using SkinHelper = RenbeRix.HelperClasses.SkinHelper;

namespace RenbeRix.Reports
{
  public class frmPrintPreview : Page
  {
    protected ScriptManager scriptManager;
    protected UpdatePanel UpdatePanel1;
    protected System.Web.UI.Timer tmr1;
    protected Literal litReport;

    private string ReportId
    {
      get { return Request.QueryString["reportId"] ?? ""; }
    }

    private string ReportType
    {
      // Lower-cased with invariant rules, so any casing of the type value reaches ReportHelper the
      // same way.
      get { return (Request.QueryString["type"] ?? "").ToLowerInvariant(); }
    }

    private string DomainFromQS
    {
      get { return Request.QueryString["domain"] ?? ""; }
    }

    private string UserFromQS
    {
      get { return Request.QueryString["user"] ?? ""; }
    }

		private bool IsUser
		{
			// Checks for a value first, so a missing level gives false.
			get { return Request.QueryString["level"].HasValue() && Request.QueryString["level"].EqualsInvariant("user"); } 
		}

    /// <summary>
    /// ASP.NET only lets Page.Theme be set at PreInit, before the controls are built.
    /// </summary>
    protected override void OnPreInit(EventArgs e)
    {
      // A changeskin value is stored in the session, so it stays in effect for later requests too.
      if(Request.QueryString["changeskin"] != null)
        Session["Theme"] = Request.QueryString["changeskin"];

      // Set the theme before page construction
      if(Session["Theme"] != null)
        Theme = (string)Session["Theme"];
      else
      {
        // Any exception from the lookup falls back to "Default".
        try
        {
            Theme = SkinHelper.GetTheme();
        }
        catch
        {
          Theme = "Default";
        }
      }
      // Also catches a session or query-string theme that names a missing theme.
      if(!SkinHelper.ThemeExists(Theme))
        Theme = "Default";
	    
      base.OnPreInit(e);
    }

    protected override void OnInit(EventArgs e)
    {
      // The common CSS is registered before base initialisation runs.
      CommonCssHandler.RegisterCommonCssFile(this, "Reporting/");
      base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      Title = GlobalStrings.PrintPreview;
      if(!IsPostBack)
      {
        ScriptManager.RegisterStartupScript(Page, GetType(), "PrintWindow", "window.print();", true);
        WriteReportPreview();
      }
      else
        ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "window.close();", true);
    }

    private void WriteReportPreview()
    {
      // Page.Theme is passed along so the reports are built with the theme picked in OnPreInit.
      List<Report> reports = ReportHelper.CreateReports(ReportType, ReportId, DomainFromQS, UserFromQS, Page.Theme, IsUser);
      StringBuilder rptText = new StringBuilder();
      foreach(Report r in reports)
      {
        // Every report gets the File target and the last-used variables for this ReportId, and the
        // outputs are joined in list order.
        r.Target = ReportTarget.File;               
        ReportHelper.ApplyLastUsedReportVars(ReportId, r);
        rptText.Append(r.Generate(true));
      }
      litReport.Text = rptText.ToString();
    }
  }

	[DoNotObfuscateType]
  public class ReportConsoleEventArgs: EventArgs
  {
    /// <summary>
    /// No property is left null: the strings are empty, both dates are DateTime.MinValue and the
    /// table is empty.
    /// </summary>
    public ReportConsoleEventArgs()
    {
      GroupBy = "";
      ImpDomainName = "";
      ImpUserEmail = "";
      DTStart = new DateTime();
      DTStop = new DateTime();
      DataTbl = new System.Data.DataTable();
    }

    public ReportConsoleEventArgs(string groupBy, string impDomainName, string impUserEmail, DateTime dtStart, DateTime dtStop)
    {
      GroupBy = groupBy;
      ImpDomainName = impDomainName;
      ImpUserEmail = impUserEmail;
      DTStart = dtStart;
      DTStop = dtStop;
      DataTbl = new System.Data.DataTable();
    }

    /// <summary>
    /// The given table is stored as passed, unlike the other constructors, which create an empty
    /// one.
    /// </summary>
    public ReportConsoleEventArgs(string groupBy, string impDomainName, string impUserEmail, DateTime dtStart, DateTime dtStop, System.Data.DataTable rptData)
    {
      GroupBy = groupBy;
      ImpDomainName = impDomainName;
      ImpUserEmail = impUserEmail;
      DTStart = dtStart;
      DTStop = dtStop;
      DataTbl = rptData;
    }

    public string GroupBy { get; set; }
    public string ImpUserEmail { get; set; }
    public string ImpDomainName { get; set; }
    public DateTime DTStart { get; set; }
    public DateTime DTStop { get; set; }
    public System.Data.DataTable DataTbl { get; set; }
  }
}
