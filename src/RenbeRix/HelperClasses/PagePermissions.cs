/*
 * Looks up which roles may view the requested page, using a list read from
 * App_Data/PagePermissions.txt. The parsed list lives in the ASP.NET cache until the file changes.
 * A path with no exact entry uses the longest matching prefix key, and that result is stored under
 * the path for later requests.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using EvbeDex.Web;

namespace RenbeRix.HelperClasses
{
  public class PagePermissions
  {
      static string cacheKey = "{6CDFC525-2325-40a3-90D6-99572182D814}";
      static object cacheLocker = new object();

      private static string Filename { get { return WebPath.PhysicalAppPath + "App_Data/PagePermissions.txt"; } }

      /// <summary>
      /// A second cache read inside the lock keeps concurrent first requests from each parsing the
      /// file.
      /// </summary>
      private static Dictionary<string, string[]> PermissionHash
      {
          get
          {
              Dictionary<string, string[]> ret = HttpContext.Current.Cache[cacheKey] as Dictionary<string, string[]>;

              if (ret != null)
                  return ret;

              lock (cacheLocker)
              {
                  ret = HttpContext.Current.Cache[cacheKey] as Dictionary<string, string[]>;

                  if (ret != null)
                      return ret;

                  ret = LoadPermissionHash(Filename);
                  HttpContext.Current.Cache.Insert(cacheKey, ret, new System.Web.Caching.CacheDependency(Filename));

                  return ret;
              }
          }
      }

      /// <summary>
      /// Spaces and tabs are removed before splitting, so "reports/ | admin, user" yields key
      /// "reports/" with roles admin and user. Lines that are blank, start with --, or lack exactly
      /// one pipe are ignored.
      /// </summary>
      private static Dictionary<string, string[]> LoadPermissionHash(string filename)
      {
          Dictionary<string, string[]> ret = new Dictionary<string, string[]>();

          string[] lines = File.ReadAllLines(filename);

          foreach (var data in lines)
          {
              string line = data.Replace(" ", "").Replace("\t", "").Trim();

              if (line.Length == 0 || line.StartsWith("--"))
                  continue;

              string[] parts = line.Split('|');
              if (parts.Length != 2)
                  continue;

              ret[parts[0].ToLowerInvariant()] = parts[1].Split(',');
          }

          return ret;
      }

    public static string[] GetRolesForPage(HttpContext context)
    {
      Dictionary<string, string[]> hash = PermissionHash;

      string url = context.Request.Url.AbsolutePath;

      string root = WebPath.VirtualAppPath;
      // Strips the virtual application root, so keys are written relative to the application.
      if (url.Length > root.Length)
        url = url.Substring(root.Length);

      url = url.ToLowerInvariant();

      string[] ret;
      lock (cacheLocker)
      {
        if (hash.TryGetValue(url, out ret))
          return ret;
      }

      // No exact entry for this page, so find the longest partial match
      // and store it under the page's url so the next lookup is direct.

      string bestPartialMatch = "";
      lock (cacheLocker)
      {
        foreach (string key in hash.Keys)
        {
          // The longest prefix wins: with keys "reports/" and "reports/daily/", the url
          // "reports/daily/view.aspx" uses "reports/daily/".
          if (key.Length > bestPartialMatch.Length && url.StartsWith(key))
            bestPartialMatch = key;
        }
        hash.TryGetValue(bestPartialMatch, out ret);

        hash[url] = ret;
      }
      return ret;
    }
  }
}
