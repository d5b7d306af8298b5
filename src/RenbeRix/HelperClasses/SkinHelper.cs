/*
 * Works out which UI skin a request should use, and decides whether navigation tree nodes are
 * shown by checking comma-separated requirement tokens against licensing, global, domain and user
 * settings. GetTheme follows a precedence chain. A lite license forces the default skin. A
 * signed-in user with a domain gets the user, domain or server default, depending on what the
 * system admin allows, and the result is stored in session and a cookie. A request with no current
 * user reads that cookie or falls back to the server default. AdjustTree walks tree nodes
 * recursively and sets each node's visibility from HasPermissions on its "Requires" attribute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using EvbeDex.Web;
using EvbeDex.HyperControls;

using RenbeRix.HelperClasses;
using ZallaLio.Config;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.HelperClasses
{
  public class SkinHelper
  {

    #region " Member Variables "

    /// <summary>
    /// Format placeholders are {0} for the link href, {1} for the image src and {2} for the text
    /// shown after the image.
    /// </summary>
    public const string LinkTemplate = "<a href=\"{0}\" class=\"ButtonBarImageButton\"><img src=\"{1}\" align=\"absmiddle\" border=\"0\"> {2}</a>";

    /// <summary>
    /// GetTheme returns this for lite licenses and starts from it before any settings are read.
    /// </summary>
    public static string DefaultSkin = "Default";

    /// <summary>
    /// Matching against the installed skin names ignores case, so "blue" matches "Blue".
    /// </summary>
    public static bool ThemeExists(string Theme)
    {
      // "sm5" is rejected in any casing, such as "SM5", before the list is consulted, so it never
      // counts as an existing theme even if it is listed.
      if (string.Compare(Theme, "sm5", true, CultureInfo.InvariantCulture) == 0)
        return false;

      string[] themeNames = SkinXml.GetSTIF3Skins();
      foreach (string name in themeNames)
        if (Theme.ToLowerInvariant() == name.ToLowerInvariant())
          return true;
      return false;
    }

    public static string GetTheme()
    {
      // Returns before any remote call, session write or cookie write, so lite installations never
      // store a skin.
      if (LicensingHelper.Details.IsLite)
        return DefaultSkin;

      string skin = DefaultSkin;
      if (Global.CurrentUser != null)
      {
        ZallaLio.Config.GlobalMailSettingsData gsettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
        // Only users with a non-empty domain go through the domain and user precedence chain
        // below.
        if (Global.CurrentUser.domain != null && Global.CurrentUser.domain != "")
        {
          DomainSettingsData dsettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
          UserMailSettingsData muser = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
          // Worked example: the domain allows user skins, the user's defaultSkin is "Use Domain
          // Default", and the domain's defaultSkin is "Use Server Default". The skin then becomes
          // the domain value, and the check below swaps in the server default. A user value of
          // "Use Server Default" reaches that same check directly.
          if (gsettings.SysAdminSettings.allowSkinSettingForDomains)
          {
            if (dsettings.allowSkinSettingForUsers)
            {
              skin = muser.defaultSkin;
              if (skin == "Use Domain Default") skin = dsettings.defaultSkin;
            }
            else
            {
              skin = dsettings.defaultSkin;
            }

            // The sentinel is resolved only inside the branch where domains may set skins. It
            // applies whether the value came from the user or from the domain.
            if (skin == "Use Server Default")
              skin = gsettings.SysAdminSettings.defaultSkin;
          }
          else
          {
            skin = gsettings.SysAdminSettings.defaultSkin;
          }

          // Session and cookie are written only on this branch. The "SM5Skin" cookie lasts ten
          // years, so a later request with no current user reuses the last resolved skin.
          System.Web.HttpContext.Current.Session["Theme"] = skin;

          HttpCookie Cookie = new HttpCookie("SM5Skin", skin);
          Cookie.Expires = DateTime.Now.AddYears(10);
          System.Web.HttpContext.Current.Response.Cookies.Add(Cookie);
        }
        else
        {
          // A user without a domain gets the server default, and nothing is stored in session or
          // cookie.
          skin = gsettings.SysAdminSettings.defaultSkin;
        }
      }
      else
      {
        // With no current user, the cookie value is returned exactly as stored. It is not checked
        // against ThemeExists.
        HttpCookie skin2 = System.Web.HttpContext.Current.Request.Cookies["SM5Skin"];
        if (skin2 != null)
        {
          skin = skin2.Value;
        }
        else
        {
          // UserData.Empty stands in as the caller for the remote fetch because there is no
          // current user here.
          ZallaLio.Config.GlobalMailSettingsData gsettings = RemoteWrapper.GetGlobalMailSettings(UserData.Empty);
          skin = gsettings.SysAdminSettings.defaultSkin;
        }
      }
      return skin;
    }

    /// <summary>
    /// Visits nodes depth first. Nodes without a "Requires" attribute keep their current
    /// visibility. Children are still visited under a hidden parent, and each child's own Visible
    /// value is set.
    /// </summary>
    public static void AdjustTree(HyperTreeViewNodeCollection RTNC, Page thePage)
    {
      foreach (HyperTreeViewNode node in RTNC)
      {
        if (node.Attributes.ContainsKey("Requires"))
        {
          string requires = node.Attributes["Requires"];
          node.Visible = HasPermissions(requires);
        }
        if (node.Nodes.Count > 0)
        {
          AdjustTree(node.Nodes, thePage);
        }
      }
    }

    /// <summary>
    /// Static cache shared by every request and user. It is filled on the first call with that
    /// caller's user and is not cleared anywhere in this class.
    /// </summary>
    private static List<string> _serverDrives = null;

    /// <summary>
    /// A null result from the remote call leaves the field null, so the next call fetches again.
    /// </summary>
    private static List<string> GetServerDrives(UserData user)
    {
      if (_serverDrives == null)
      {
        _serverDrives = RemoteWrapper.GetServerDrives(user, false, false, false);
      }
      return _serverDrives;
    }

    /// <summary>
    /// A null or empty req returns true. Tokens are ANDed: a failing check returns false at once, a
    /// passing check breaks and moves to the next token, and unknown tokens are skipped. Several
    /// tokens return their own result directly and end evaluation. For example, with
    /// "ADMIN,HAS_C_DRIVE,CALENDAR", an admin on a server with C:\ gets true without CALENDAR ever
    /// being checked.
    /// </summary>
    public static bool HasPermissions(string req)
    {
      UserData user = Global.CurrentUser;

      // Starts from a fresh DomainSettingsData. Domain-based tokens read its defaults when the
      // user has no domain or the lookup below throws.
      DomainSettingsData domainSettings = new DomainSettingsData();
      GlobalMailSettingsData globalMailSettings = UserCache.GetGlobalMailSettings(Global.CurrentUser);

      // Fetched on every call whatever the tokens are; only the first call across the process
      // reaches the server.
      List<string> drives = GetServerDrives(user);

      // Any exception from the domain lookup is swallowed, leaving the fresh defaults in place.
      try
      {
        if (!string.IsNullOrEmpty(user.domain) )
        {
          domainSettings = UserCache.GetDomainSettings(user, user.domain);
        }
      }
      catch
      {
      }
      if (req != null && req.Length > 0)
      {
        // Each piece is trimmed and upper-cased before matching, so " calendar" matches CALENDAR.
        // An empty piece, such as the one after "ADMIN,", falls to the default case.
        string[] reqs = req.Split(new char[]{','});
        foreach (string r in reqs)
        {
          switch (r.ToUpperInvariant().Trim())
          {
            case "ALLOWDOMAINSKINS":
              // These try/catch wrappers turn a failure while reading a setting into a hidden node
              // instead of an exception.
              try
              {
                if (globalMailSettings.SysAdminSettings.allowSkinSettingForDomains == false)
                  return false;
              }
              catch
              {
                return false;
              }
              break;
            case "ALLOWUSERSKINS":
              try
              {
                if (domainSettings.allowSkinSettingForUsers == false)
                  return false;
              }
              catch
              {
                return false;
              }
              break;
            case "ADMIN":
              // Passes when a separate admin session exists or the user is a system admin.
              if (Global.CurrentAdmin == null && user.securityFlags.IsSystemAdmin == false)
                return false;
              break;
            case "AUTORESPONDER":
              try
              {
                if (globalMailSettings.DeliverySettings.arRestrictionLevel == ZallaLio.Config.Delivery.AutoResponseRestrictionLevel.Only_Admins)
                  return false;
              }
              catch
              {
                return false;
              }
              break;
            case "CALENDAR":
              if (domainSettings.showCalendar == false)
                return false;
              break;
            case "DECLUDE":
              try
              {
                SpamSettingsData ssettings = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
                return ssettings.spamCheckDeclude.Enabled;
              }
              catch
              {
                return false;
              }
            case "FREEVERSION":
              if (LicensingHelper.IsFreeKey(LicensingHelper.CurrentLicenseKey) == false)
                return false;
              break;
            case "DOMAINFOLDERAUTOCLEAN":
              if (globalMailSettings.AutoCleanSettings.autoCleanAllowDomainOverride == false)
                return false;
              break;
            case "DOMAINADMIN":
              if (user.securityFlags.IsDomainAdmin == false && user.securityFlags.IsSystemAdmin == false)
                return false;
              break;
            case "DOMAINFOOTERS":
              if (globalMailSettings.FooterSettings.AllowOverride == false)
                return false;
              break;
            case "DOMAINSETTINGS":
              // Returns directly: true only if at least one of the four domain-related options is
              // on and the license is not lite.
              if (globalMailSettings.SysAdminSettings.allowSkinSettingForDomains || globalMailSettings.SysAdminSettings.allowDomainsToOverrideUrl || domainSettings.sharedCalendars || domainSettings.showListMenu)
              {
                if (LicensingHelper.Details.IsLite == false)
                  return true;
              }
              return false;
            case "DOMAINHISTORY":
              // System admins pass no matter what the domain's history flag says.
              if (user.securityFlags.IsSystemAdmin == false && domainSettings.enableDomainHistory == false)
                return false;
              return true;
            case "ENABLEMESSAGERETRIEVAL":
              // Passes if POP or IMAP retrieval is on at both the domain and the user level. For
              // example, domain POP on with user POP off, plus domain IMAP on with user IMAP on,
              // gives true.
              if ((domainSettings.enablePopRetrieval == false || user.enablePopRetrieval == false) &&
                  (domainSettings.enableImapRetrieval == false || user.enableImapRetrieval == false))
                return false;
              return true;
            case "NOTDOMAINADMIN":
              if (user.securityFlags.IsDomainAdmin || user.securityFlags.IsSystemAdmin)
                return false;
              break;
            case "SYNCPAGE":
              // Needs both enterprise functionality and the domain's syncML flag.
              if (CustomMailPage.HasEnterpriseFunctionality == false ||
                  domainSettings.syncML == false)
                return false;
              break;
            case "ENTERPRISE":
              if (CustomMailPage.HasEnterpriseFunctionality == false)
                return false;
              break;
              case "FAILOVER":
              if (globalMailSettings.ServerSettings.functionality != EvbeDex.LicensingEx.EditionType.Enterprise)
                return false;
              break;
            case "NOTLITE":
              if (LicensingHelper.Details.IsLite != false)
                return false;
              break;
            case "FILESTORAGE":
              if (domainSettings.EnableFileStorage == false)
                return false;
              break;
            // DOMAINKEYS and MAILSIGNING test the same domain flag.
            case "DOMAINKEYS":
              if (domainSettings.enableMailSigning == false)
                return false;
              break;
            case "MAILSIGNING":
              if (domainSettings.enableMailSigning == false)
                return false;
              break;
            case "REPORTEMAIL":
              return EvbeDex.Reports.ReportHelper.IsEmailEnabled();
            case "LISTMODERATOR":
              if (user.isListModerator == false && user.securityFlags.IsDomainAdmin == false && user.securityFlags.IsSystemAdmin == false)
                return false;
              break;
            case "SHARING":
              // Passes when at least one of the six sharing features is on for the domain.
              if (domainSettings.sharedCalendars == false && domainSettings.sharedContacts == false && domainSettings.sharedFolders == false &&
                  domainSettings.sharedGlobalAddressList == false && domainSettings.sharedTasks == false && domainSettings.sharedNotes == false)
                return false;
              break;
            case "SHOWLISTMENU":
              if (domainSettings.showListMenu == false)
                return false;
              break;
            case "SHOWDOMAINALIASMENU":
              if (domainSettings.showDomainAliasMenu == false)
                return false;
              break;
            case "SHOWCONTENTFILTERMENU":
              if (domainSettings.showContentFilteringMenu == false)
                return false;
              break;
            case "SHOWSPAMMENU":
              if (domainSettings.showSpamMenu == false)
                return false;
              break;
            case "SHOWSPAMQUARANTINE":
              return globalMailSettings.SpamCheckSettings.spamOutgoingQuarantineEnabled;
            case "SHOWVIRUSQUARANTINE":
              return globalMailSettings.VirusSettings.virusQuarantineEnabled;
            case "USERREPORTS":
              if (domainSettings.showUserReports == false)
                return false;
              break;
            case "DOMAINREPORTS":
              if (domainSettings.showDomainReports == false)
                return false;
              break;
            case "ADI":
              if (domainSettings.ActiveDirectoryIntegration == false)
                return false;
              break;
            case "PRIMARYADMIN":
              // PRIMARYADMIN and SYSTEMADMINNOTPRIMARYADMIN read the flags of Global.CurrentAdmin,
              // not of the current user.
              if (Global.CurrentAdmin.securityFlags.IsPrimarySystemAdmin == false)
                return false;
              break;
            case "SYSTEMADMINNOTPRIMARYADMIN":
              if (Global.CurrentAdmin.securityFlags.IsPrimarySystemAdmin)
                return false;

              if (Global.CurrentAdmin.securityFlags.IsSystemAdmin == false)
                return false;
              break;
            case "HAS_A_DRIVE":
              // Drive tokens need an exact entry such as "C:\" in the cached list, and return that
              // result directly.
              return drives.Contains("A:\\");
            case "HAS_B_DRIVE":
              return drives.Contains("B:\\");
            case "HAS_C_DRIVE":
              return drives.Contains("C:\\");
            case "HAS_D_DRIVE":
              return drives.Contains("D:\\");
            case "HAS_E_DRIVE":
              return drives.Contains("E:\\");
            case "HAS_F_DRIVE":
              return drives.Contains("F:\\");
            case "HAS_G_DRIVE":
              return drives.Contains("G:\\");
            case "HAS_H_DRIVE":
              return drives.Contains("H:\\");
            case "HAS_I_DRIVE":
              return drives.Contains("I:\\");
            case "HAS_J_DRIVE":
              return drives.Contains("J:\\");
            case "HAS_K_DRIVE":
              return drives.Contains("K:\\");
            case "HAS_L_DRIVE":
              return drives.Contains("L:\\");
            case "HAS_M_DRIVE":
              return drives.Contains("M:\\");
            case "HAS_N_DRIVE":
              return drives.Contains("N:\\");
            case "HAS_O_DRIVE":
              return drives.Contains("O:\\");
            case "HAS_P_DRIVE":
              return drives.Contains("P:\\");
            case "HAS_Q_DRIVE":
              return drives.Contains("Q:\\");
            case "HAS_R_DRIVE":
              return drives.Contains("R:\\");
            case "HAS_S_DRIVE":
              return drives.Contains("S:\\");
            case "HAS_T_DRIVE":
              return drives.Contains("T:\\");
            case "HAS_U_DRIVE":
              return drives.Contains("U:\\");
            case "HAS_V_DRIVE":
              return drives.Contains("V:\\");
            case "HAS_W_DRIVE":
              return drives.Contains("W:\\");
            case "HAS_X_DRIVE":
              return drives.Contains("X:\\");
            case "HAS_Y_DRIVE":
              return drives.Contains("Y:\\");
            case "HAS_Z_DRIVE":
              return drives.Contains("Z:\\");
            case "HASCOMMTOUCHANTISPAM":
              return RemoteWrapper.HasCommtouchAntispam(user);
            case "HASCOMMTOUCHANTIVIRUS":
              return RemoteWrapper.HasCommtouchAntivirus(user);
            default:
              // do nothing
              break;
          }          
        }

        
      }
      // Reached when req is empty or every token passed or was unknown.
      return true;
    }

    #endregion

  }

}
