/*
 * Lets a domain administrator pick which alias, if any, receives the domain's catch-all mail. On
 * first load the page fills a drop-down with a "no catch-all" entry and the domain's aliases in
 * sorted order, then selects the current setting. Saving reads the domain settings, replaces only
 * the catch-all value and writes them back, then returns to the alias list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using ZallaLio.Config;

using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using static RenbeRix.HelperClasses.Strings;
using static RenbeRix.HelperClasses.Strings.DomainAdmin;
using CatchAllStrings = RenbeRix.HelperClasses.Strings.DomainAdmin.frmEmailAliasCatchAll;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.DomainAdmin
{
	public class frmEmailAliasCatchAll : CustomPage
	{
		protected ButtonBarIcon SaveTextImageButton;
		protected ButtonBarIcon btnCancel;
		
		protected EvbeDex.HyperControls.DropDownSetting CatchAllDropDown;

		protected override void OnInit(System.EventArgs e)
		{
			this.SaveTextImageButton.Click += new EventHandler(this.SaveTextImageButton_Click);
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		/// <summary>
		/// Page Load function
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
            btnCancel.NavigateURL = "frmAliases.aspx";
			// The list is built only on the first request, so on postback the drop-down keeps the
			// value the user chose.
			if( !this.IsPostBack )
			{
                SetCatchAll();
			} 
		}

		/// <summary>
		/// Saves the selected catch-all alias.
		/// </summary>
		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			// Fresh settings are read just before the write, so every other domain setting is
			// written back unchanged and only catchAll is replaced.
			DomainSettingsData settingsData = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            settingsData.catchAll = CatchAllDropDown.SelectedValue;
			
			RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, settingsData);
			Response.Redirect("frmAliases.aspx");
		}

        private void SetCatchAll()
        {
            CatchAllDropDown.Items.Clear();
            // The empty value stands for "no catch-all". Saving with this entry selected stores an
            // empty string.
            CatchAllDropDown.Items.Add(new ListItem(CatchAllStrings.NoCatchAll, ""));

            //Get Aliases for the domain.
            string[] allAliases = RemoteWrapper.ListAliases(Global.CurrentUser, Global.CurrentUser.domain);
            // The names are wrapped in AliasData only so that Array.Sort can order them with that
            // type's comparison. Those objects have no targets, and the false flag is passed as
            // is.
            AliasData[] aliasArray = new AliasData[allAliases.Length];
            for (int i = 0; i < aliasArray.Length; i++)
            {
                aliasArray[i] = new AliasData(allAliases[i], new string[] { }, false);
            }
            Array.Sort<AliasData>(aliasArray);

            DomainSettingsData settingsData = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);            

            foreach (AliasData aliasEntry in aliasArray)
            {
                // Values are lowercased so the stored catch-all, which is also lowercased below,
                // matches whatever its casing.
                CatchAllDropDown.Items.Add(new ListItem(aliasEntry.Name, aliasEntry.Name.ToLowerInvariant()));                
            }

            // If catchAll is null, or its value is not among the items, the exception is swallowed
            // and the drop-down keeps its default first entry.
            try
            {
                CatchAllDropDown.SelectedValue = settingsData.catchAll.ToLowerInvariant();
            }
            catch { }
        }

	}
}
