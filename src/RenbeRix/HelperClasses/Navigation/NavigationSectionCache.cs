/*
 * Keeps a static table of navigation sections and tracks the current section for each session.
 * SetCurrentSection stores a section name in session state. GetCurrentSection resolves that name
 * through the Navigation dictionary by its lowercased form. When that fails, it falls back to a
 * default chosen from the user type that the replaceable GetUserType delegate returns.
 * NavigationSectionEx holds one section's settings and an optional requirements check.
 */
using System;
using System.Collections.Generic;
using System.Web.SessionState;
using EvbeDex.Web.Controls;

namespace RenbeRix.HelperClasses.Navigation
{
  /// <summary>
  /// Overrides navigator creation to produce an empty string.
  /// </summary>
  public class HeaderNavigatorEx : HeaderNavigator
  {
    public override string CreateNavigator()
    {
      return string.Empty;
    }
  }

  public class NavigationSectionCache
  {
    public static Dictionary<string,NavigationSectionEx> Navigation = new Dictionary<string,NavigationSectionEx>();
    public static GetUserTypeDelegate GetUserType = GetUserDefault;

    private static string GetUserDefault()
    {
      return "User";
    }

    public static void SetCurrentSection(HttpSessionState Session, string sectionName)
    {
      if (sectionName == "default")
      {
        // "default" sets a section only when the session has none yet, so it never replaces an
        // explicit choice.
        if (Session["NavigationSessionCurrent"] != null) return;
        Session["NavigationSessionCurrent"] = GetDefaultSection().SectionName;
      }
      else
        Session["NavigationSessionCurrent"] = sectionName;
    }

    /// <summary>
    /// A section whose DefaultForRole matches the user type wins. Otherwise the first section whose
    /// pipe-separated Type list contains that type is used: Type "user|admin" matches "user"
    /// because "|user|admin|" contains "|user|". Returns null when neither test matches.
    /// </summary>
    public static NavigationSectionEx GetDefaultSection()
    {
      string userType = GetUserType().ToLowerInvariant();
      foreach (var sect in Navigation.Values)
        if (!string.IsNullOrEmpty(sect.DefaultForRole) && sect.DefaultForRole.EqualsInvariant(userType))
          return sect;
      foreach (var sect in Navigation.Values)
        if (("|" + sect.Type + "|").IndexOfInvariant("|" + userType + "|") != -1)
          return sect;
      return null;
    }

    public static NavigationSectionEx GetCurrentSection(HttpSessionState Session)
    {
      string current = (string)Session["NavigationSessionCurrent"];
      // Lookups lowercase the stored name, so Navigation keys must be lowercase to be found.
      if (current == null || !Navigation.ContainsKey(current.ToLower())) return GetDefaultSection();
      return Navigation[current.ToLower()];
    }

    public static string GetCurrentSectionName(HttpSessionState Session)
    {
      return GetCurrentSection(Session).SectionName;
    }

    public static string GetCurrentSectionLanguage(HttpSessionState Session)
    {
      return GetCurrentSection(Session).LanguageEntry;
    }

    public static string GetRedirectURL(HttpSessionState Session)
    {
      return GetCurrentSection(Session).PageURL;
    }
  }

  public class NavigationSectionEx
  {
    public string[] Requirements = new string[0];
    public List<string> PanelBarTemplates = new List<string>();
    public bool IsSplitter;
    public string LanguageEntry = "";
    public string PageURL = "";
    public string Type = "";
    public string SectionName = "";
    public string DefaultForRole = "";

    public event CheckRequirementsDelegate CheckRequirements;

    /// <summary>
    /// With no handler attached, every section passes its requirements.
    /// </summary>
    public bool FireCheckRequirements()
    {
      if (CheckRequirements == null) return true;
      return CheckRequirements(Requirements);
    }

    public NavigationSectionEx(bool isSplitter, string type)
    {
      IsSplitter = isSplitter;
      Type = type;
    }

    /// <summary>
    /// Only comma-separated entries ending in .ascx are kept, so "a.ascx, b.aspx,c.ascx" gives
    /// a.ascx and c.ascx.
    /// </summary>
    public NavigationSectionEx(string lang, string name, string type, string url, string pbt)
    {
      string[] tpls = pbt.Split(',');
      foreach (string t in tpls)
      {
        string s = t.Trim();
        if (s.Length > 0 && s.EndsWith(".ascx")) PanelBarTemplates.Add(s);
      }
      Type = type;
      LanguageEntry = lang;
      SectionName = name;
      PageURL = url;
    }
  }
}
