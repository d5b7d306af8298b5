/*
 * Lists the server's IP addresses with how many ports are bound to each, in a grid whose rows link
 * to frmBinding.aspx for that address. Addresses the server reports and addresses that appear only
 * in stored bindings are merged into one row each, and the latter are flagged IPNotFound. The grid
 * is built on first load and again when the refresh link is clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartAssembly.Attributes;
using ZallaLio.Config.Bindings;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    public class frmBindings : CustomPage
    {
        /// <summary>
        /// Row model for the grid; the grid columns bind to these property names.
        /// </summary>
        [DoNotObfuscateType]
        private class IPBindingGridItem
        {
            public string IPAddress { get; set; }
            public int PortCount { get; set; }
            public string Description { get; set; }
            public bool IPNotFound { get; set; }
        }

        protected EvbeDex.Web.WebControls.MenuBar menuBindings;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuContext contextMenuBindings;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

        protected override void OnInit(EventArgs e)
        {
            lnkRefresh.Click += lnkRefresh_Click;
            Load += frmBindings_Load;
            base.OnInit(e);
        }

        private void frmBindings_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.IPAddresses;

            // The context menu is attached on every request, postbacks included, while the grid is
            // rebuilt only on first load and on refresh.
            contextMenuBindings.CreateContext(HyperGrid1, null, btnEdit);

            if (!IsPostBack)
            {
                GenerateGrid();
            }
        }

        private void GenerateGrid()
        {
            var list = GetIPBindingList().OrderBy(b => b.IPAddress);
            HyperGrid1.Columns = new List<EvbeDex.HyperControls.HGDataColumn>
            {
                new EvbeDex.HyperControls.HGUrlColumn("IPAddress", WebPath.VirtualAppPath + "SystemAdmin/frmBinding.aspx?ip={0}"),
                new EvbeDex.HyperControls.HGCheckBoxColumn("IPAddress"),
                new EvbeDex.HyperControls.HGDataColumn("IPAddress", GlobalStrings.IPAddress),
                new EvbeDex.HyperControls.HGNumberColumn("PortCount", GlobalStrings.Ports),
                new EvbeDex.HyperControls.HGDataColumn("Description", GlobalStrings.Description) {HtmlEncode = true},
            };

            // Double-click opens the first column's URL, frmBinding.aspx?ip= followed by the row's
            // address.
            HyperGrid1.DoubleClickUrlColumn = (EvbeDex.HyperControls.HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            HyperGrid1.DataSource = list;
            HyperGrid1.DataBind();
            SetSecondaryTitleToItemCount(list.Count());
        }     

        /// <summary>
        /// Merges reported addresses with stored bindings, keyed by address text. A reported
        /// address loses everything from its first '%', so "fe80::1%4" becomes "fe80::1". Addresses
        /// that differ only in that part collapse into one row. A binding whose address is not
        /// reported gets its own row with IPNotFound set. If several bindings share an address, the
        /// last one's port count and description win. Addresses with no binding keep PortCount 0.
        /// </summary>
        private List<IPBindingGridItem> GetIPBindingList()
        {
            var bindManager = RemoteWrapper.GetBindingInfo(Global.CurrentAdmin);

            var dictionary = new Dictionary<string, IPBindingGridItem>();
            foreach (var address in bindManager.AvailableAddresses)
            {
                string clean = address.ToString().Split('%')[0];
                dictionary[clean] = new IPBindingGridItem
                {
                    IPAddress = clean
                };
            }

            foreach (var binding in bindManager.BindingInfo)
            {
                if (!dictionary.ContainsKey(binding.IPAddress))
                {
                    dictionary[binding.IPAddress] = new IPBindingGridItem
                    {
                        IPAddress = binding.IPAddress,
                        IPNotFound = true
                    };
                }

                var item = dictionary[binding.IPAddress];
                item.PortCount = binding.Items.Count;
                item.Description = binding.Description;
            }

            return dictionary.Values.ToList();
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }
    }
}
