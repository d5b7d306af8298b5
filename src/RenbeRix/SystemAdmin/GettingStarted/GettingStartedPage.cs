/*
 * Base page that holds the list of getting-started items for subclasses to fill, renumbers them on
 * request, and registers the shared GettingStarted and Popup stylesheets during page init.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using EvbeDex.Web.HttpHandlers;
using RenbeRix.HelperClasses;
using ZallaLio.Config;

namespace RenbeRix.SystemAdmin.GettingStarted
{
    /// <summary>
    /// A base class for inheriting getting started pages
    /// </summary>
    public abstract class GettingStartedPage : CustomPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        protected GettingStartedPage()
        {
            _listItems = new List<GettingStartedListItem>();
        }
        private readonly List<GettingStartedListItem> _listItems;
        /// <summary>
        /// The list items
        /// </summary>
        protected List<GettingStartedListItem> ListItems
        {
            get { return _listItems; }
        }
        /// <summary>
        /// Sets each item's Index to its current position, so indices follow list order after items
        /// are inserted or removed; for example, removing the item at 1 of three moves the old
        /// index 2 down to 1.
        /// </summary>
        protected void ReindexListItems()
        {
            for (int i = 0; i < _listItems.Count; i++)
            {
                _listItems[i].Index = i;
            }
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            CommonCssHandler.RegisterCommonCssFile(this, "GettingStarted/");
            CommonCssHandler.RegisterCommonCssFile(this, "Popup/");
        }
    }
}
