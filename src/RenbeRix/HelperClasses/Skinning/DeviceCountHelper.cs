/*
 * Emits a script call that sets the UserSync sidebar count to the number of syncable devices
 * updated since the user's lastViewedSUSC time. It writes nothing for admins or when no real user
 * is logged in.
 */
using System.Text;
using System.Xml.Serialization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.ProductInfo;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.HelperClasses.Skinning
{
  public class DeviceCountHelper
  {
    public static void DetectChanges(StringBuilder sb)
    {
      if (Global.CurrentAdmin != null)
        return;
      if (Global.CurrentUser == null || Global.CurrentUser == UserData.Empty)
        return;

      var usersMailSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

      int count = 0;
      var devices = UserCache.GetSyncableDeviceList();
      // With three devices of which two were updated after that time, this appends
      // UpdateSidebarCounts('UserSync', 2);.
      foreach (var device in devices)
        if (device.LastUpdatedDate > usersMailSettings.lastViewedSUSC)
          count++;

      sb.AppendLine("UpdateSidebarCounts('UserSync', " + count + ");");
    }
  }
}
