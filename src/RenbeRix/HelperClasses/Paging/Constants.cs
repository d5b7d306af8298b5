using System.Web;

namespace RenbeRix.HelperClasses.Paging
{
    class Constants
    {
        public static int User_MaxItemsOnPage
        {
            get
            {
                return 50;
            }
        }

        /// <summary>
        /// Read from the global mail settings on every access, so a change to rows per page takes
        /// effect without a restart.
        /// </summary>
        public static int Admin_MaxItemsOnPage
        {
            get
            {             
               // Get the number of rows per page from the global mail settings
               return RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin).SysAdminSettings.rowsPerPage;            
            }
        }
    }
}
