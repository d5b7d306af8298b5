using System;
using System.Text;
using System.Web;

namespace RenbeRix.HelperClasses.Paging
{
    /// <summary>
    /// Splits a list into pages and builds the page links of the older list pages; the page shown
    /// is the "page" query value (1 when absent).
    /// </summary>
    public static class PagingBuilder
    {
        public const string QueryKey_Page = "page";

        public static int GetCurrentPageNumber()
        {
            int page;
            if (!int.TryParse(HttpContext.Current.Request.QueryString[QueryKey_Page], out page) || page < 1)
                page = 1;
            return page;
        }

        public static string BuildPageUrl(string urlAndQuery, int pageNumber)
        {
            return UrlHelper.SetQuerystringValue(urlAndQuery, QueryKey_Page, pageNumber.ToString(), false);
        }

        public static string BuildPageUrl(string urlAndQuery)
        {
            return BuildPageUrl(urlAndQuery, GetCurrentPageNumber());
        }

        /// <summary>
        /// Puts the items of the page shown (the first page when resetPageNumber) into pagedItems
        /// and returns the links to the other pages, at most maxPageLinks around the page shown,
        /// each to returnPath with its page number.
        /// </summary>
        public static string BuildPagingGridHtml(Array items, out object[] pagedItems, int pageSize, int maxPageLinks, string returnPath, bool resetPageNumber)
        {
            int pageCount = Math.Max(1, (items.Length + pageSize - 1) / pageSize);
            int page = resetPageNumber ? 1 : Math.Min(GetCurrentPageNumber(), pageCount);

            int start = (page - 1) * pageSize;
            pagedItems = new object[Math.Max(0, Math.Min(pageSize, items.Length - start))];
            Array.Copy(items, start, pagedItems, 0, pagedItems.Length);

            if (pageCount == 1)
                return string.Empty;

            int first = Math.Max(1, page - maxPageLinks / 2);
            int last = Math.Min(pageCount, first + maxPageLinks - 1);
            StringBuilder html = new StringBuilder();
            for (int i = first; i <= last; i++)
            {
                if (i == page)
                    html.AppendFormat("<b>{0}</b> ", i);
                else
                    html.AppendFormat("<a href=\"{0}\">{1}</a> ", HttpUtility.HtmlAttributeEncode(BuildPageUrl(returnPath, i)), i);
            }
            return html.ToString();
        }
    }
}
