/*
 * Popup page that lists the current domain's users in a checkbox grid and passes the checked
 * usernames back to its opener. On the first request, rows whose username already appears in the
 * hidden txtContents field are pre-checked. Later regenerations and submits rebuild the columns
 * and data through SetLinks and GetAndBindData. OK joins the checked usernames into one JavaScript
 * string, assigns it to GetRadWindow().element.value and closes the popup. The sort order is kept
 * in view state so it survives postbacks.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.UserControls;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using System.Text;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
    public partial class frmPopupUserList : RenbeRix.HelperClasses.CustomPage
    {

      protected override void OnInit(EventArgs e)
      {
        Load += new System.EventHandler(Page_Load);
        base.OnInit(e);

        // This is registered on every request, so the client-side LoadContents() runs after each
        // full page load.
        ClientScript.RegisterStartupScript(GetType(), "loadcontents", "LoadContents();", true);
      }

      private void Page_Load(object sender, System.EventArgs e)
      {
        Title = GlobalStrings.Users;
        // The handler is wired on every request, postbacks included, because the click event is
        // raised after Load and needs the handler attached by then.
        OKImageButton.Click += new EventHandler(btnSubmit_Click);
        if (!IsPostBack)
          {
            SetLinks();
            GetAndBindData();
          }
      }

      public void SetLinks()
      {

        btnSubmit.Text = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@OK");

        HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("email"));
        HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("fullName", GlobalStrings.DisplayName));
        HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("email", GlobalStrings.Username));
      }

      protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
      {
        SetLinks();
        GetAndBindData();
      }

      private void GetAndBindData()
      {
        System.Data.DataTable dt = GetInfo();

        int i;
        if (!IsPostBack)
          for (i = 0; i < dt.Rows.Count; i++)
            if (txtContents.Value.Contains(dt.Rows[i]["email"].ToString()))
              HyperGrid1.CheckedRows.Add(dt.Rows[i]["email"].ToString());

        System.Data.DataView dv = dt.DefaultView;
        dv.Sort = SortString;

        HyperGrid1.DataSource = dv;

        HyperGrid1.DataBind();
      }
      private System.Data.DataTable GetInfo()
      {
        // The email column is filled from userName, so the checkbox keys and the values sent back
        // are usernames.
        UserData[] users = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain);

        System.Data.DataTable dt = new System.Data.DataTable("data");
        dt.Columns.Add("fullName");
        dt.Columns.Add("email");

        System.Data.DataRow dr;
        foreach (UserData user in users)
          {
            dr = dt.NewRow();
            dr["fullName"] = user.fullName;
            dr["email"] = user.userName;
            dt.Rows.Add(dr);
          }

        return dt;
      }
      private void HoverGridResults_SortCommand(Object source, DataGridSortCommandEventArgs e)
      {
        SortString = e.SortExpression;
        GetAndBindData();
      }

      private void btnSubmit_Click(object sender, System.EventArgs e)
      {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        bool selected = false;

        foreach (string email in HyperGrid1.CheckedRows)
          {
            selected = true;

            // The C# literal holds backslash-r-backslash-n as four characters, which the
            // JavaScript string literal turns into a CR LF break between usernames.
            if (sb.Length > 0)
              sb.Append("\\r\\n");

            sb.AppendFormat("{0}", HttpUtility.JavaScriptStringEncode(email));
          }


        // When nothing is checked, no script is registered and the popup stays open.
        if (selected)
          {
            // Addresses go into a double-quoted script string, each encoded for JavaScript.
            string script = "GetRadWindow().element.value = \"" + sb.ToString() + "\"; ClosePopup();";
            ScriptManager.RegisterStartupScript(Page, GetType(), "close", script, true);
          }
        SetLinks();
        GetAndBindData();
      }


      private string SortString
      {
        get 
        {
          if (ViewState["___sortstring"] != null) return (string)ViewState["___sortstring"];
          else return "fullname";
        }
        set 
        { 
          // Choosing the current expression again toggles the direction. With fullname stored,
          // setting fullName stores fullname desc; setting fullname next compares it against
          // fullname desc, finds them different, and stores fullname again.
          if (SortString.ToLowerInvariant() == value.ToLowerInvariant()) 
          {
            ViewState["___sortstring"] = value.ToLowerInvariant() + " desc";
          }
          else 
          {
            ViewState["___sortstring"] = value.ToLowerInvariant();
          }
        }
      }
    }
}
