using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using HyperControls = EvbeDex.HyperControls;
using Note = ZallaLio.RemoteInterface.DataClasses.NoteData;

namespace RenbeRix.Main
{
    /// <summary>
    /// The notes list that the Notes panel, frmNote and the folder list open (Main/frmNotes.aspx): the notes of
    /// the user (or of the shared owner in ?user=), of one colour with ?color=, in a grid with the Notes columns;
    /// a row opens frmNote.aspx.
    /// </summary>
    public class frmNotes : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnNewNote;
        protected System.Web.UI.UpdatePanel UP1;
        protected HyperControls.HyperGrid HyperGrid1;
        protected Label CounterLabel;

        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.MyNotes;
            btnNewNote.ClientSideScriptOnClick = "OpenNewMessage('" + WebHelper.Current.AddSharingQuery("frmNote.aspx") + "&popup=true', 600, 500);";

            string owner = WebHelper.Current.ResourceOwnerUsername;
            HyperGrid1.Columns.Clear();
            HyperControls.HGUrlColumn rowClick = new HyperControls.HGUrlColumn("id", WebPath.VirtualAppPath + "Main/frmNote.aspx?popup=true&edit={0}&user=" + HttpUtility.UrlEncode(owner));
            HyperGrid1.Columns.Add(rowClick);
            HyperGrid1.DoubleClickUrlColumn = rowClick;
            HyperGrid1.Columns.Add(new HyperControls.HGCheckBoxColumn("id"));
            foreach (HyperControls.HGDataColumn column in RenbeRix.HelperClasses.GridColumn.GridColumnFactory.Notes.GenerateColumns())
                HyperGrid1.Columns.Add(column);

            DataTable table = new DataTable("Notes");
            foreach (string name in new string[] { "id", "Line1", "Line2", "Line3", "Color", "Account" })
                table.Columns.Add(name);
            table.Columns.Add("Modified", typeof(DateTime));

            foreach (Note note in RemoteWrapper.GetNotes(Global.CurrentUser, owner + "@" + Global.CurrentUser.Domain))
            {
                // The panel's colour links (?color=) list the notes of that colour.
                if (!string.IsNullOrEmpty(Request.QueryString["color"]) && !string.Equals(note.color, Request.QueryString["color"], StringComparison.OrdinalIgnoreCase))
                    continue;
                string[] lines = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(note.text, false).SplitAndTrim('\n');
                DataRow row = table.NewRow();
                row["id"] = note.guid;
                row["Line1"] = lines.Length > 0 ? lines[0] : note.subject;
                row["Line2"] = lines.Length > 1 ? lines[1] : string.Empty;
                row["Line3"] = lines.Length > 2 ? lines[2] : string.Empty;
                row["Color"] = note.color;
                row["Account"] = owner;
                row["Modified"] = note.LastModifiedUTC.Add(UserInformation.GetUserTimeZoneBias(note.LastModifiedUTC));
                table.Rows.Add(row);
            }
            table.DefaultView.Sort = "Modified desc";
            CounterLabel.Text = table.Rows.Count.ToString();
            HyperGrid1.DataSource = table.DefaultView.ToTable();
            HyperGrid1.DataBind();
        }
    }
}
