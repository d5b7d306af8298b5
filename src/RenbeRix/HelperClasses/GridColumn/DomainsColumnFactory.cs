using System.Collections.Generic;
using ZallaLio.Config.GridColumn;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.GridColumn
{
    /// <summary>
    /// Column factory for the system administrator's domains list; the fields are those of
    /// DomainData.
    /// </summary>
    public class DomainsColumnFactory : GridColumnFactoryBase
    {
        public virtual Dictionary<int, GridColumnConfig> DefaultColumns
        {
            get
            {
                return new Dictionary<int, GridColumnConfig>
                {
                    {DName, new GridColumnConfig(DName, GlobalStrings.DomainName, true)},
                    {DUsers, new GridColumnConfig(DUsers, GlobalStrings.Users, true, GridDataType.Number) {PrefixValue = GlobalStrings.Users}},
                    {DAliases, new GridColumnConfig(DAliases, GlobalStrings.Aliases, false, GridDataType.Number) {PrefixValue = GlobalStrings.Aliases}},
                    {DLists, new GridColumnConfig(DLists, GlobalStrings.MailingLists, false, GridDataType.Number) {PrefixValue = GlobalStrings.MailingLists}},
                    {DDomainAliases, new GridColumnConfig(DDomainAliases, GlobalStrings.DomainAliases, false, GridDataType.Number) {PrefixValue = GlobalStrings.DomainAliases}},
                    {DSize, new GridColumnConfig(DSize, GlobalStrings.DiskUsage, true, GridDataType.Number) {PrefixValue = GlobalStrings.DiskUsage}},
                    {DStatus, new GridColumnConfig(DStatus, GlobalStrings.Status, false) {PrefixValue = GlobalStrings.Status}}
                };
            }
        }

        protected override string DataFieldLookup(int id)
        {
            switch (id)
            {
                case DName: return "Name";
                case DUsers: return "UserCount";
                case DAliases: return "AliasCount";
                case DLists: return "ListCount";
                case DDomainAliases: return "DomainAliasCount";
                case DSize: return "SizeMb";
                case DStatus: return "Status";
            }
            return null;
        }

        /// <summary>
        /// The user's saved domain columns, or the defaults when none are saved.
        /// </summary>
        public override List<GridColumnConfig> GetAll(UserMailSettingsData umsd)
        {
            if (umsd != null && umsd.domainColumns.Count > 0)
                return umsd.domainColumns;
            return new List<GridColumnConfig>(DefaultColumns.Values);
        }

        /// <summary>
        /// Saves the columns in the current user's settings.
        /// </summary>
        public virtual void SetAll(List<GridColumnConfig> columnConfigs, UserMailSettingsData umsd)
        {
            umsd.domainColumns = columnConfigs;
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }
    }
}
