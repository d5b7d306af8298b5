/*
 * Supplies grid column layouts for contact, note and task lists and maps each column id to a data
 * field name. Each list factory builds its default columns, keyed by constant id, anew on every
 * DefaultColumns read. GetAll returns the saved columns from a UserMailSettingsData object when
 * that list has entries, and otherwise the defaults. SetAll writes a list into that same settings
 * object and then sends it through RemoteWrapper for Global.CurrentUser. Only the contact factory
 * filters deprecated ids out of what GetAll returns. GridColumnFactory holds one shared instance
 * of each factory, created once in its static constructor.
 */
#region

using System.Collections.Generic;
using System.Linq;
using ZallaLio.Config.GridColumn;
using ZallaLio.RemoteInterface.DataClasses;

#endregion

namespace RenbeRix.HelperClasses.GridColumn
{
    /// <summary>
    /// Contact list columns: 32 default entries, of which GetAll drops IPPhone and Birthday through
    /// IsDeprecated, so a caller without saved settings sees 30.
    /// </summary>
    public class ContactsColumnFactory : GridColumnFactoryBase
    {
        /// <summary>
        /// Builds a new dictionary and new configs on every read, so changing a returned entry
        /// never alters the next read. The initializer adds through Add, so two ids with the same
        /// constant value would throw ArgumentException here.
        /// </summary>
        public virtual Dictionary<int, GridColumnConfig> DefaultColumns
        {
            get
            {
                // Columns with a PrefixValue: Phone1 and the business address parts get the Work
                // string, Phone2 Mobile, Phone3 and the home address parts Home, and Fax1, Fax2
                // and Account reuse their caption string as prefix.
                return new Dictionary<int, GridColumnConfig>
                {
                    {Display, new GridColumnConfig(Display, GlobalStrings.DisplayName, true, GridDataType.Default)},
                    {
                        Email, new GridColumnConfig(Email, GlobalStrings.EmailAddress, true, GridDataType.Default)
                    },
                    {Company, new GridColumnConfig(Company, GlobalStrings.Company, true)},
                    {
                        Phone1, new GridColumnConfig(Phone1, GlobalStrings.WorkPhone, true) {PrefixValue = GlobalStrings.Work}
                    },
                    {
                        Phone2,
                        new GridColumnConfig(Phone2, GlobalStrings.MobilePhone, true) {PrefixValue = GlobalStrings.Mobile}
                    },
                    {Title, new GridColumnConfig(Title, GlobalStrings.Title)},
                    {FirstName, new GridColumnConfig(FirstName, GlobalStrings.FirstName)},
                    {LastName, new GridColumnConfig(LastName, GlobalStrings.LastName)},
                    {Suffix, new GridColumnConfig(Suffix, GlobalStrings.Suffix)},
                    {IM, new GridColumnConfig(IM, GlobalStrings.InstantMessenger)},
                    {HomePage, new GridColumnConfig(HomePage, GlobalStrings.HomePage)},
                    {Birthday, new GridColumnConfig(Birthday, GlobalStrings.Birthday)},
                    {JobTitle, new GridColumnConfig(JobTitle, GlobalStrings.JobTitle)},
                    {Department, new GridColumnConfig(Department, GlobalStrings.Department)},
                    {Office, new GridColumnConfig(Office, GlobalStrings.Office)},
                    {
                        BusAddress, new GridColumnConfig(BusAddress, GlobalStrings.BusinessAddress)
                        {PrefixValue = GlobalStrings.Work}
                    },
                    {
                        BusCity, new GridColumnConfig(BusCity, GlobalStrings.BusinessCity)
                        {PrefixValue = GlobalStrings.Work}
                    },
                    {
                        BusState, new GridColumnConfig(BusState, GlobalStrings.BusinessState)
                        {PrefixValue = GlobalStrings.Work}
                    },
                    {
                        BusZip, new GridColumnConfig(BusZip, GlobalStrings.BusinessZip)
                        {PrefixValue = GlobalStrings.Work}
                    },
                    {
                        BusCountry, new GridColumnConfig(BusCountry, GlobalStrings.BusinessCountry)
                        {PrefixValue = GlobalStrings.Work}
                    },
                    {Website, new GridColumnConfig(Website, GlobalStrings.Website)},
                    {
                        Phone3, new GridColumnConfig(Phone3, GlobalStrings.HomePhone)
                        {PrefixValue = GlobalStrings.Home}
                    },
                    {Pager, new GridColumnConfig(Pager, GlobalStrings.Pager)},
                    {
                        Fax1, new GridColumnConfig(Fax1, GlobalStrings.HomeFax)
                        {PrefixValue = GlobalStrings.HomeFax}
                    },
                    {
                        Fax2, new GridColumnConfig(Fax2, GlobalStrings.WorkFax)
                        {PrefixValue = GlobalStrings.WorkFax}
                    },
                    {IPPhone, new GridColumnConfig(IPPhone, GlobalStrings.IPPhone)},
                    {
                        HomeAddress, new GridColumnConfig(HomeAddress, GlobalStrings.HomeAddress)
                        {PrefixValue = GlobalStrings.Home}
                    },
                    {
                        HomeCity, new GridColumnConfig(HomeCity, GlobalStrings.HomeCity)
                        {PrefixValue = GlobalStrings.Home}
                    },
                    {
                        HomeState, new GridColumnConfig(HomeState, GlobalStrings.HomeState)
                        {PrefixValue = GlobalStrings.Home}
                    },
                    {
                        HomeZip, new GridColumnConfig(HomeZip, GlobalStrings.HomeZip)
                        {PrefixValue = GlobalStrings.Home}
                    },
                    {
                        HomeCountry, new GridColumnConfig(HomeCountry, GlobalStrings.HomeCountry)
                        {PrefixValue = GlobalStrings.Home}
                    },
                    {Account, new GridColumnConfig(Account, GlobalStrings.Account, true){PrefixValue = GlobalStrings.Account}}
                };
            }
        }

        /// <summary>
        /// Maps a contact column id to its data field name, and several names differ from the id:
        /// Phone1 gives "BusinessPhone", HomePage gives "WebPage" and Website gives "CompanyUrl".
        /// An id without a case leaves dataField at its initial null, which is returned.
        /// </summary>
        protected override string DataFieldLookup(int id)
        {
            string dataField = null;

            switch (id)
            {
                case Display:
                    dataField = "DisplayAs";
                    break;
                case Email:
                    dataField = "Email";
                    break;
                case Company:
                    dataField = "Company";
                    break;
                case Phone1:
                    dataField = "BusinessPhone";
                    break;
                case Phone2:
                    dataField = "MobilePhone";
                    break;
                case Title:
                    dataField = "Title";
                    break;
                case FirstName:
                    dataField = "FirstName";
                    break;
                case LastName:
                    dataField = "LastName";
                    break;
                case Suffix:
                    dataField = "Suffix";
                    break;
                case IM:
                    dataField = "IM";
                    break;
                case HomePage:
                    dataField = "WebPage";
                    break;
                case Birthday:
                    dataField = "BirthDate";
                    break;
                case JobTitle:
                    dataField = "JobTitle";
                    break;
                case Department:
                    dataField = "CompanyDepartment";
                    break;
                case Office:
                    dataField = "CompanyOffice";
                    break;
                case BusAddress:
                    dataField = "BusStreet";
                    break;
                case BusCity:
                    dataField = "BusCity";
                    break;
                case BusState:
                    dataField = "BusState";
                    break;
                case BusZip:
                    dataField = "BusZip";
                    break;
                case BusCountry:
                    dataField = "BusCountry";
                    break;
                case Website:
                    dataField = "CompanyUrl";
                    break;
                case Phone3:
                    dataField = "HomePhone";
                    break;
                case Pager:
                    dataField = "BusinessPager";
                    break;
                case Fax1:
                    dataField = "PersonalFaxNumber";
                    break;
                case Fax2:
                    dataField = "CompanyFaxNumber";
                    break;
                case IPPhone:
                    dataField = "BusinessIpPhone";
                    break;
                case HomeAddress:
                    dataField = "HomeStreet";
                    break;
                case HomeCity:
                    dataField = "HomeCity";
                    break;
                case HomeState:
                    dataField = "HomeState";
                    break;
                case HomeZip:
                    dataField = "HomeZip";
                    break;
                case HomeCountry:
                    dataField = "HomeCountry";
                    break;
                // Here Account maps to "AccountFriendlyName", while the note and task factories
                // use "Account".
                case Account:
                    dataField = "AccountFriendlyName";
                    break;
            }

            return dataField;
        }

        /// <summary>
        /// Only IPPhone and Birthday count as deprecated. Both still appear in DefaultColumns and
        /// still have DataFieldLookup cases, yet GetAll hides them.
        /// </summary>
        protected override bool IsDeprecated(int id)
        {
            if (id == IPPhone)
                return true;

            if (id == Birthday)
                return true;
            
            return false;
        }
        
        /// <summary>
        /// Picks the source list first and filters afterwards, so deprecated ids are removed from
        /// saved settings as well as from the defaults.
        /// </summary>
        public override List<GridColumnConfig> GetAll(UserMailSettingsData umsd)
        {
            List<GridColumnConfig> gridColumnConfig = new List<GridColumnConfig>(DefaultColumns.Values);
            
            // A null settings object, or one whose contactColumns list is empty, falls back to the
            // defaults; a non-null settings object must carry a non-null contactColumns, since
            // Count is read directly.
            if (umsd != null && umsd.contactColumns.Count > 0)
                gridColumnConfig = umsd.contactColumns;

            // ToList builds a new list, so removing items from the result leaves
            // umsd.contactColumns untouched, though the GridColumnConfig items themselves are
            // shared. Example: a saved list of 5 columns that includes Birthday comes back with 4.
            return gridColumnConfig
                .Where(gcc => !IsDeprecated(gcc.ID))
                .ToList();
        }

        /// <summary>
        /// Stores the given list itself, not a copy, and sends the whole settings object for the
        /// current user's address; umsd must be non-null. The assignment comes before the remote
        /// call, so the local object holds the new columns even if that call throws. Deprecated
        /// entries are saved as given and only filtered by GetAll on the next read.
        /// </summary>
        public virtual void SetAll(List<GridColumnConfig> columnConfigs, UserMailSettingsData umsd)
        {
            umsd.contactColumns = columnConfigs;
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }
    }

    /// <summary>
    /// One shared factory per list kind, reachable without creating instances.
    /// </summary>
    public static class GridColumnFactory
    {
        /// <summary>
        /// Runs once, before any of these properties is first read, so every property starts
        /// non-null.
        /// </summary>
        static GridColumnFactory()
        {
            Contacts = new ContactsColumnFactory();
            Notes = new NotesColumnFactory();
            Calendars = new CalendarColumnFactory();
            Tasks = new TasksColumnFactory();
            Domains = new DomainsColumnFactory();
        }

        /// <summary>
        /// Public setters let any caller replace a shared instance; every later read through
        /// GridColumnFactory then returns the replacement.
        /// </summary>
        public static ContactsColumnFactory Contacts { get; set; }

        public static NotesColumnFactory Notes { get; set; }

        public static CalendarColumnFactory Calendars { get; set; }

        public static TasksColumnFactory Tasks { get; set; }

        public static DomainsColumnFactory Domains { get; set; }
    }

    /// <summary>
    /// Note list columns: six defaults, and unlike the contact factory GetAll applies no
    /// deprecation filter.
    /// </summary>
    public class NotesColumnFactory : GridColumnFactoryBase
    {
        /// <summary>
        /// Built anew on each read; Line1, Color, Modified and Account pass true as the third
        /// constructor argument, Line2 and Line3 do not.
        /// </summary>
        public virtual Dictionary<int, GridColumnConfig> DefaultColumns
        {
            get
            {
                return new Dictionary<int, GridColumnConfig>
                {
                    {
                        Line1, new GridColumnConfig(Line1, GlobalStrings.Line1, true)
                    },
                    {
                        Line2, new GridColumnConfig(Line2, GlobalStrings.Line2)
                    },
                    {
                        Line3, new GridColumnConfig(Line3, GlobalStrings.Line3)
                    },
                    {
                        Color, new GridColumnConfig(Color, GlobalStrings.Color, true)
                    },
                    {
                        Modified, new GridColumnConfig(Modified, GlobalStrings.Modified, true)
                    },
                    {Account, new GridColumnConfig(Account, GlobalStrings.Account, true)}
                };
            }
        }

        /// <summary>
        /// Each id maps to the string of its own name, Account included; an unknown id gives null.
        /// </summary>
        protected override string DataFieldLookup(int id)
        {
            string dataField = null;
            switch (id)
            {
                case Line1:
                    dataField = "Line1";
                    break;
                case Line2:
                    dataField = "Line2";
                    break;
                case Line3:
                    dataField = "Line3";
                    break;
                case Color:
                    dataField = "Color";
                    break;
                case Modified:
                    dataField = "Modified";
                    break;
                case Account:
                    dataField = "Account";
                    break;
            }
            return dataField;
        }

        /// <summary>
        /// When noteColumns has entries, that list itself is returned, so changing the result
        /// changes the settings object; otherwise a fresh list of the six defaults comes back. A
        /// non-null umsd needs a non-null noteColumns.
        /// </summary>
        public override List<GridColumnConfig> GetAll(UserMailSettingsData umsd)
        {
            List<GridColumnConfig> gridColumnConfig = new List<GridColumnConfig>(DefaultColumns.Values);

            if (umsd != null && umsd.noteColumns.Count > 0)
                gridColumnConfig = umsd.noteColumns;

            return gridColumnConfig;
        }

        /// <summary>
        /// Stores the list by reference in noteColumns before the remote call; umsd must be
        /// non-null.
        /// </summary>
        public virtual void SetAll(List<GridColumnConfig> columnConfigs, UserMailSettingsData umsd)
        {
            umsd.noteColumns = columnConfigs;
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }
    }

    /// <summary>
    /// Task list columns: seven defaults, returned by GetAll without filtering.
    /// </summary>
    public class TasksColumnFactory : GridColumnFactoryBase
    {
        /// <summary>
        /// TDate and TStartDate are typed as Date and TPercent as Number; TStartDate passes false
        /// as the third argument yet sets IsSortable to true, the only default here to set it.
        /// </summary>
        public virtual Dictionary<int, GridColumnConfig> DefaultColumns
        {
            get
            {
                return new Dictionary<int, GridColumnConfig>
                {
                    {TSubject, new GridColumnConfig(TSubject, GlobalStrings.Subject, true)},
                    {
                        TStatus, new GridColumnConfig(TStatus, GlobalStrings.Status, true)
                    },
                    {
                        TDate, new GridColumnConfig(TDate, GlobalStrings.DueDate, true, GridDataType.Date)
                    },
                    {
                        TPercent, new GridColumnConfig(TPercent, GlobalStrings.PerComplete, true, GridDataType.Number)
                    },
                    {
                        TPriority, new GridColumnConfig(TPriority, GlobalStrings.Priority, true)
                    },
                    {
                        TStartDate, new GridColumnConfig(TStartDate, GlobalStrings.StartDate, false, GridDataType.Date)
                        {
                            IsSortable = true
                        }
                    },
                    {
                        TAccount, new GridColumnConfig(TAccount, GlobalStrings.Account, true)
                    }
                };
            }
        }

        /// <summary>
        /// Field names are lower case except "Account"; an unknown id gives null.
        /// </summary>
        protected override string DataFieldLookup(int id)
        {
            string dataField = null;
            switch (id)
            {
                case TSubject:
                    dataField = "subject";
                    break;
                case TStatus:
                    dataField = "status";
                    break;
                case TDate:
                    dataField = "date";
                    break;
                case TPercent:
                    dataField = "percent";
                    break;
                case TPriority:
                    dataField = "priority";
                    break;
                case TStartDate:
                    dataField = "startdate";
                    break;
                // TDrag has no default column yet shares the "Account" field with TAccount through
                // this fall-through.
                case TAccount:
                case TDrag:
                    dataField = "Account";
                    break;
            }
            return dataField;
        }

        /// <summary>
        /// When taskColumns has entries, that list itself is returned; otherwise a new list of the
        /// seven defaults. A non-null umsd needs a non-null taskColumns.
        /// </summary>
        public override List<GridColumnConfig> GetAll(UserMailSettingsData umsd)
        {
            List<GridColumnConfig> gridColumnConfig = new List<GridColumnConfig>(DefaultColumns.Values);

            if (umsd != null && umsd.taskColumns.Count > 0)
                gridColumnConfig = umsd.taskColumns;

            return gridColumnConfig;
        }

        /// <summary>
        /// Writes taskColumns by reference and then sends the whole settings object for the current
        /// user; umsd must be non-null.
        /// </summary>
        public virtual void SetAll(List<GridColumnConfig> columnConfigs, UserMailSettingsData umsd)
        {
            umsd.taskColumns = columnConfigs;
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }
    }
}
