using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.Main.Sharing
{
	/// <summary>
	/// The shared items the current user is connected to (frmMappedFolder comes back here after a
	/// connect, with reload=true); a row opens frmMappedFolder to rename the connection, delete
	/// disconnects.
	/// </summary>
	public class frmMyShares : CustomPage
	{
		protected MenuBar menuMyShares;
		protected MenuItem btnAdd;
		protected MenuItem btnEdit;
		protected MenuItem btnDelete;
		protected MenuContext contextMyShares;
		protected UpdatePanel UP1;
		protected HyperGrid HyperGrid1;

		protected override void OnInit(EventArgs e)
		{
			btnDelete.Click += btnDelete_Click;
			Load += Page_Load;
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.MappedResources;
			btnAdd.NavigateUrl = "frmMappedFolders.aspx";
			contextMyShares.CreateContext(HyperGrid1, null, btnEdit, btnDelete);
			if (Request.QueryString["reload"] == "true")
				UserCache.InvalidateGetUsersShareConntectors(Global.CurrentUser);
			if (!IsPostBack)
				BuildGrid();
		}

		private void BuildGrid()
		{
			List<GridItem> rows = new List<GridItem>();
			try
			{
				foreach (ShareConnectorData share in RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser))
				{
					rows.Add(new GridItem
					{
						Key = share.ShareType + "|" + share.OwnerUsername + "|" + share.ItemID,
						Url = string.Format("frmMappedFolder.aspx?type={0}&owner={1}&id={2}", share.ShareType, HttpUtility.UrlEncode(share.OwnerUsername), HttpUtility.UrlEncode(share.ItemID)),
						Name = share.FriendlyName,
						Type = GlobalString("@" + share.ShareType),
						Owner = share.OwnerUsername,
						Access = GlobalString("@Sharing_" + share.Access)
					});
				}
			}
			catch (Exception ex)
			{
				ResultFailure = Strings.Main.Sharing.frmMyShares.Error_NoShareInfo + "<br/>" + ex.Message;
			}

			HyperGrid1.Columns = new List<HGDataColumn>
			{
				new HGUrlColumn("Url", "{0}"),
				new HGCheckBoxColumn("Key"),
				new HGDataColumn("Name", GlobalStrings.Name),
				new HGDataColumn("Type", GlobalStrings.Type),
				new HGDataColumn("Owner", GlobalStrings.Owner),
				new HGDataColumn("Access", GlobalStrings.Access)
			};
			HyperGrid1.DoubleClickUrlColumn = HyperGrid1.Columns[0] as HGUrlColumn;
			HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
			HyperGrid1.DataSource = rows;
			HyperGrid1.DataBind();
			SetSecondaryTitleToItemCount(rows.Count);
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			foreach (string key in HyperGrid1.CheckedRows)
			{
				string[] parts = key.Split(new[] { '|' }, 3);
				try
				{
					RemoteWrapper.DisconnectFromShare(Global.CurrentUser, parts[1], (SharingItem)Enum.Parse(typeof(SharingItem), parts[0]), parts[2]);
				}
				catch (Exception)
				{
					ResultFailure = Strings.Main.Sharing.frmMyShares.Error_NotDeleted;
				}
			}
			UserCache.InvalidateGetUsersShareConntectors(Global.CurrentUser);
			BuildGrid();
		}

		protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			BuildGrid();
		}

		[Serializable]
		[SmartAssembly.Attributes.DoNotObfuscateType]
		private class GridItem
		{
			public string Key { get; set; }
			public string Url { get; set; }
			public string Name { get; set; }
			public string Type { get; set; }
			public string Owner { get; set; }
			public string Access { get; set; }
		}
	}
}
