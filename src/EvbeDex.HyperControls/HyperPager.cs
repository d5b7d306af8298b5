using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Page links under a grid. A link puts its page index into the pager's field and posts the
    /// form, so CurrentPageIndex holds the new page from the page's Load on; the page then binds
    /// that page (SetupPageLimits, StartIndex, GetPageInList).
    /// </summary>
    [ToolboxData("<{0}:HyperPager runat=server />")]
    public class HyperPager : WebControl, IPostBackDataHandler
    {
        public HyperPager() : base(HtmlTextWriterTag.Div)
        {
            ItemsPerPage = 50;
        }

        /// <summary>
        /// The client ID of the grid the pager pages.
        /// </summary>
        public string HyperGridControl { get; set; }

        public int ItemsPerPage { get; set; }
        public int TotalCount { get; private set; }

        public int CurrentPageIndex
        {
            get { return (int)(ViewState["CurrentPageIndex"] ?? 0); }
            set { ViewState["CurrentPageIndex"] = value; }
        }

        public int PageCount
        {
            get { return ItemsPerPage <= 0 ? 1 : Math.Max(1, (TotalCount + ItemsPerPage - 1) / ItemsPerPage); }
        }

        /// <summary>
        /// The index of the current page's first item.
        /// </summary>
        public int StartIndex
        {
            get { return CurrentPageIndex * ItemsPerPage; }
        }

        /// <summary>
        /// Sets the page size and item count, and moves a current page past the end to the last.
        /// </summary>
        public void SetupPageLimits(int itemsPerPage, int totalCount)
        {
            ItemsPerPage = itemsPerPage;
            TotalCount = totalCount;
            if (CurrentPageIndex >= PageCount)
                CurrentPageIndex = PageCount - 1;
            if (CurrentPageIndex < 0)
                CurrentPageIndex = 0;
        }

        public List<T> GetPageInList<T>(IEnumerable<T> list)
        {
            return list.Skip(StartIndex).Take(ItemsPerPage).ToList();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int index;
            if (Int32.TryParse(postCollection[UniqueID + "$page"], out index) && index != CurrentPageIndex)
            {
                CurrentPageIndex = index;
                return true;
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(CssClass))
                CssClass = "HyperPager";
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" name=\"{0}$page\" value=\"{1}\" />", UniqueID, CurrentPageIndex);
            for (int i = 0; i < PageCount; i++)
            {
                if (i == CurrentPageIndex)
                {
                    writer.Write("<span class=\"current\">{0}</span> ", i + 1);
                    continue;
                }
                string script = "this.parentNode.querySelector('input[type=hidden]').value=" + i + ";"
                    + Page.ClientScript.GetPostBackEventReference(this, string.Empty) + ";return false;";
                writer.Write("<a href=\"#\" onclick=\"{0}\">{1}</a> ", HttpUtility.HtmlAttributeEncode(script), i + 1);
            }
        }
    }
}
