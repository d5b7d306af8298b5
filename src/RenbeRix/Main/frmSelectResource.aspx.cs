using System;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using Strings = RenbeRix.HelperClasses.Strings.Main.frmSelectResource;

/*
This page is used to select what kind of resource
is being shared.  it is kind of like the 1st step of a
wizard.
*/
namespace RenbeRix.Main
{
  /// <summary>
  /// Chooses which resource type to share before the people step of the sharing flow.
  /// </summary>
  public class frmSelectResource : CustomPage
  {
    protected MenuBar menuResources;
    protected EvbeDex.Web.WebControls.MenuItem btnNext;
    protected EvbeDex.Web.WebControls.MenuItem btnBack2;
    protected RadioSetting radContacts;
    protected RadioSetting radCals;
    protected RadioSetting radTasks;
    protected RadioSetting radNotes;
    protected ExtensibleSetting FoldersRow;
    protected GlobalizedRadioButton radFolders;
    protected DropDownList ddFolders;

    protected void Page_Load(object sender, EventArgs e)
    {
      Title = GlobalStrings.SharedResources;
      if (!IsPostBack)
      {
        SetLinks();
      }
    }

    /// <summary>
    /// Set the links of this dialog based on the domain's sharing settings. For example, if
    /// shared notes are disabled for the domain, it doesn't show a link to that item
    /// </summary>
    void SetLinks()
    {
      ZallaLio.RemoteInterface.DataClasses.DomainSettingsData setting = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

      radCals.Visible = setting.SharedCalendars;
      radContacts.Visible = setting.SharedContacts;
      radNotes.Visible = setting.SharedNotes;
      radTasks.Visible = setting.SharedTasks;
      // Hidden options cannot be checked, so a disabled resource type can never be submitted from
      // this page.
      FoldersRow.Visible = setting.SharedFolders;

      //populate the folders listbox with folders that can be shared with others
      ddFolders.Items.Clear();
      foreach(ZallaLio.RemoteInterface.DataClasses.Folder folder in RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress))
      {
        System.Web.UI.WebControls.ListItem item = new System.Web.UI.WebControls.ListItem(folder.TranslatedName, folder.Name);
        ddFolders.Items.Add(item);
      }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
      // With nothing checked the selection stays None and the user gets an error instead of being
      // redirected.
      SharingItem share = SharingItem.Undefined;
      string location = "";

      if (radContacts.Checked)
      {
        share = SharingItem.AddressBook;
      }
      else if (radCals.Checked)
      {
        share = SharingItem.Calendar;
      }
      else if (radTasks.Checked)
      {
        share = SharingItem.Tasks;
      }
      else if (radNotes.Checked)
      {
        share = SharingItem.Notes;
      }
      else if (radFolders.Checked)
      {
        share = SharingItem.Folder;
        // Only mail folders carry a location; every other type sends an empty data value.
        location = ddFolders.SelectedValue;
      }

      if(share == SharingItem.Undefined)
      {
        ResultFailure = Strings.SelectResource;
        return;
      }

      // The location is URL-encoded because folder names can contain characters with special
      // meaning in a query string; the redirect ends this request.
      Response.Redirect("frmSharingPeople.aspx?mode=add&wiz=true&type=" + share + "&data=" + System.Web.HttpUtility.UrlEncode(location), true); 
    }
  }
}
