using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.Main.Sharing
{
	/// <summary>
	/// The items other users of the domain share with the current user (the shared-items node of
	/// the folder tree); a row opens frmMappedFolder, which connects the user to it. At
	/// Main/frmSharedFolders.aspx (the tree's shared-folders node) it lists the shared mail folders.
	/// </summary>
	public class frmMappedFolders : CustomPage
	{
		protected MenuBar menuMappedFolders;
		protected MenuItem btnConnect;
		protected MenuItem btnMyShares;
		protected MenuContext contextMappedFolders;
		protected UpdatePanel UP1;
		protected HyperGrid HyperGrid1;

		protected override void OnInit(EventArgs e)
		{
			Load += Page_Load;
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.MappedResources;
			btnMyShares.NavigateUrl = WebPath.VirtualAppPath + "Main/Sharing/frmMyShares.aspx";
			contextMappedFolders.CreateContext(HyperGrid1, null, btnConnect);
			if (!IsPostBack)
				BuildGrid();
		}

		private void BuildGrid()
		{
			bool foldersOnly = Request.Path.EndsWith("frmSharedFolders.aspx", StringComparison.OrdinalIgnoreCase);
			List<GridItem> rows = new List<GridItem>();
			foreach (ShareConnectorData share in RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser))
			{
				if (foldersOnly && share.ShareType != SharingItem.Folder)
					continue;
				rows.Add(new GridItem
				{
					Url = string.Format("{0}Main/Sharing/frmMappedFolder.aspx?type={1}&owner={2}&id={3}", WebPath.VirtualAppPath, share.ShareType,
						HttpUtility.UrlEncode(share.OwnerUsername), HttpUtility.UrlEncode(share.ItemID)),
					Name = share.ItemID.Length > 0 ? share.ItemID : GlobalString("@" + share.ShareType),
					Type = GlobalString("@" + share.ShareType),
					Owner = share.OwnerUsername,
					Access = GlobalString("@Sharing_" + share.Access),
					Mapped = share.Mapped ? share.FriendlyName : ""
				});
			}
			if (rows.Count == 0)
				ResultFailure = Strings.Main.Sharing.frmMappedFolders.Error_NoConnectors;

			HyperGrid1.Columns = new List<HGDataColumn>
			{
				new HGUrlColumn("Url", "{0}"),
				new HGDataColumn("Name", GlobalStrings.Resource),
				new HGDataColumn("Type", GlobalStrings.Type),
				new HGDataColumn("Owner", Strings.Main.Sharing.frmMappedFolders.OwnerUsername),
				new HGDataColumn("Access", GlobalStrings.Access),
				new HGDataColumn("Mapped", GlobalStrings.MappedResources)
			};
			HyperGrid1.DoubleClickUrlColumn = HyperGrid1.Columns[0] as HGUrlColumn;
			HyperGrid1.DataSource = rows;
			HyperGrid1.DataBind();
			SetSecondaryTitleToItemCount(rows.Count);
		}

		protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			BuildGrid();
		}

		[Serializable]
		[SmartAssembly.Attributes.DoNotObfuscateType]
		private class GridItem
		{
			public string Url { get; set; }
			public string Name { get; set; }
			public string Type { get; set; }
			public string Owner { get; set; }
			public string Access { get; set; }
			public string Mapped { get; set; }
		}
	}
}
