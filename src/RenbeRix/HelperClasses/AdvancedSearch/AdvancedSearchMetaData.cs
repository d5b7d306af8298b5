namespace RenbeRix.HelperClasses.AdvancedSearch
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using ZallaLio.Config.Searching;

    /// <summary>
    ///     Provides a storage mechanism for advanced search meta data used by the AdvancedSearch web control and some of its
    ///     child classes
    /// </summary>
    [Serializable]
    public class AdvancedSearchMetaData
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public AdvancedSearchMetaData()
        {
            // A new instance starts at the main menu with no criteria rows, no entered values and
            // the first control index, so a fresh search form shows no removable rows.
            CurrentSection = SearchableArea.MainMenu;
            CurrentCriteria = new List<Pair>();
            // Keeps each typed value by key so that rebuilding the rows after one is added or
            // removed can restore what the user entered.
            SearchCriteriaValues = new Dictionary<string, string>();
            CurrentControlIndex = 0;
        }

        /// <summary>
        ///     Gets or sets the current section where the meta data is used
        /// </summary>
        public SearchableArea CurrentSection { get; set; }

        /// <summary>
        ///     Gets the current criteria used when searching
        /// </summary>
        public List<Pair> CurrentCriteria { get; private set; }

        /// <summary>
        ///     Gets or sets the index of the current available search criteria control
        /// </summary>
        public int CurrentControlIndex { get; set; }

        /// <summary>
        ///     Gets the dictionary of the search criteria values as they are entered by the user
        /// </summary>
        /// <remarks>
        ///     This value is used so that the values can be retained when rows or changed dynamically in the AdvancedSearch
        ///     control
        /// </remarks>
        public Dictionary<string, string> SearchCriteriaValues { get; private set; }

        /// <summary>
        ///     Gets or sets the text search query in the advanced search control
        /// </summary>
        public string TextSearchQuery { get; set; }
    }
}
