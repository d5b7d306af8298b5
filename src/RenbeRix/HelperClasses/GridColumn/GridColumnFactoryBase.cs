using System.Collections.Generic;
using System.Linq;
using EvbeDex.HyperControls;
using ZallaLio.Config.GridColumn;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.HelperClasses.GridColumn
{
    /// <summary>
    /// Base of the list column factories (contacts, notes, tasks, calendar, domains): the column
    /// IDs kept in a user's saved column settings, and the grid columns built from the columns the
    /// current user has selected, in their sort order.
    /// </summary>
    public abstract class GridColumnFactoryBase
    {
        // Contact columns. The values are stored in the users' settings: never renumber them.
        public const int Display = 1;
        public const int Email = 2;
        public const int Company = 3;
        public const int Phone1 = 4;
        public const int Phone2 = 5;
        public const int Title = 6;
        public const int FirstName = 7;
        public const int LastName = 8;
        public const int Suffix = 9;
        public const int IM = 10;
        public const int HomePage = 11;
        public const int Birthday = 12;
        public const int JobTitle = 13;
        public const int Department = 14;
        public const int Office = 15;
        public const int BusAddress = 16;
        public const int BusCity = 17;
        public const int BusState = 18;
        public const int BusZip = 19;
        public const int BusCountry = 20;
        public const int Website = 21;
        public const int Phone3 = 22;
        public const int Pager = 23;
        public const int Fax1 = 24;
        public const int Fax2 = 25;
        public const int IPPhone = 26;
        public const int HomeAddress = 27;
        public const int HomeCity = 28;
        public const int HomeState = 29;
        public const int HomeZip = 30;
        public const int HomeCountry = 31;
        public const int Account = 32;

        // Note columns (Account above is shared).
        public const int Line1 = 40;
        public const int Line2 = 41;
        public const int Line3 = 42;
        public const int Color = 43;
        public const int Modified = 44;

        // Task columns.
        public const int TSubject = 50;
        public const int TStatus = 51;
        public const int TDate = 52;
        public const int TPercent = 53;
        public const int TPriority = 54;
        public const int TStartDate = 55;
        public const int TAccount = 56;
        public const int TDrag = 57;

        // Domain columns.
        public const int DName = 60;
        public const int DUsers = 61;
        public const int DAliases = 62;
        public const int DLists = 63;
        public const int DDomainAliases = 64;
        public const int DSize = 65;
        public const int DStatus = 66;

        /// <summary>
        /// The data field a column ID binds to; null for an ID the list does not know.
        /// </summary>
        protected abstract string DataFieldLookup(int id);

        /// <summary>
        /// Columns no longer offered; GetAll leaves them out.
        /// </summary>
        protected virtual bool IsDeprecated(int id)
        {
            return false;
        }

        /// <summary>
        /// The user's saved columns of this list, or its defaults.
        /// </summary>
        public abstract List<GridColumnConfig> GetAll(UserMailSettingsData umsd);

        /// <summary>
        /// The current user's selected columns that bind to a field, by sort order.
        /// </summary>
        protected List<GridColumnConfig> GetSelected()
        {
            // A system administrator has no mailbox, so no saved columns: the list's defaults.
            UserMailSettingsData umsd = Global.CurrentUser == null || Global.CurrentUser.SecurityFlags.IsSystemAdmin ? null
                : UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            return GetAll(umsd)
                .Where(c => c.Selected && DataFieldLookup(c.ID) != null)
                .OrderBy(c => c.SortOrder)
                .ToList();
        }

        /// <summary>
        /// One sortable grid column a selected column: a date column, a number column or a plain
        /// one after its data type.
        /// </summary>
        public List<HGDataColumn> GenerateColumns()
        {
            List<HGDataColumn> columns = new List<HGDataColumn>();
            foreach (GridColumnConfig config in GetSelected())
            {
                string dataField = DataFieldLookup(config.ID);
                HGDataColumn column;
                if (config.DataType == GridDataType.Date)
                    column = new HGDateTimeColumn(dataField, config.Name);
                else if (config.DataType == GridDataType.Number)
                    column = new HGNumberColumn(dataField, config.Name);
                else
                    column = new HGDataColumn(dataField, config.Name);
                column.SortingEnabled = true;
                columns.Add(column);
            }
            return columns;
        }

        /// <summary>
        /// The data fields of the selected columns, comma-separated, for a multi-line cell.
        /// </summary>
        public string GenerateMultiLineString()
        {
            return string.Join(",", GetSelected().Select(c => DataFieldLookup(c.ID)));
        }

        /// <summary>
        /// What a multi-line cell shows for a selected field without data: nothing, so the other
        /// lines keep their places.
        /// </summary>
        public Dictionary<string, string> GenerateEmptyStringValues()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (GridColumnConfig config in GetSelected())
                values[DataFieldLookup(config.ID)] = string.Empty;
            return values;
        }

        /// <summary>
        /// The label a multi-line cell puts before a field's value ("Work: ..."), for the selected
        /// columns that have one.
        /// </summary>
        public Dictionary<string, string> GeneratePrefixStringValues()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (GridColumnConfig config in GetSelected())
                if (!string.IsNullOrEmpty(config.PrefixValue))
                    values[DataFieldLookup(config.ID)] = config.PrefixValue;
            return values;
        }
    }
}
