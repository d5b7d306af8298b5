/*
 * Binds one page of a source sequence to a HyperGrid and sizes a HyperPager to match. Each
 * overload counts the whole source and lets the pager turn that count and the page size into
 * StartIndex and ItemsPerPage. It then binds only that slice as a list, shows the pager only when
 * items exist, and returns the total count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;

namespace EvbeDex.HyperControls
{
  public static class HyperGridHelper
  {
    /// <summary>
    /// Helper to bind to Linq instances. Automatically supports paging.
    /// </summary>
    /// <returns>TotalCount</returns>
    public static int DataBindToLinq<T>(this HyperGrid g, HyperPager hp, int itemsPerPage, IQueryable<T> source)
    {
      int totalCount = source.Count();
      hp.SetupPageLimits(itemsPerPage, totalCount);
      var pageInfo = source.Skip(hp.StartIndex).Take(hp.ItemsPerPage);
      g.QuickBind(pageInfo.ToList());
      if (hp != null)
        hp.Visible = totalCount > 0;
      return totalCount;
    }

    /// <summary>
    /// Helper to bind to IEnumerable instances. Automatically supports paging.
    /// </summary>
    /// <returns>TotalCount</returns>
    public static int DataBindToLinq<T>(this HyperGrid g, HyperPager hp, int itemsPerPage, IEnumerable<T> source)
    {
      int totalCount = source.Count();
      hp.SetupPageLimits(itemsPerPage, totalCount);
      // The enumerable source is walked once by Count and again for this page.
      var pageInfo = source.Skip(hp.StartIndex).Take(hp.ItemsPerPage);
      g.QuickBind(pageInfo.ToList());
      if (hp != null)
        hp.Visible = totalCount > 0;
      return totalCount;
    }
  }
}
