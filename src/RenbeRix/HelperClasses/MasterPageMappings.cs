/*
 * Picks a master page file for each request from a mapping list in App_Data. The list is parsed
 * into a dictionary that is kept in the ASP.NET cache and reloaded when the file changes.
 * GetMasterPage looks up the request path relative to the application root. Without an exact entry
 * it falls back to the longest key that prefixes the path, and stores that answer back into the
 * cached dictionary.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using EvbeDex.Web;

namespace RenbeRix.HelperClasses
{
  public class MasterPageMappings
  {
      static string cacheKey = "{B8242DD9-9340-4a8c-8513-FA212FD67325}";
      static object cacheLocker = new object();

      private static string Filename { get { return WebPath.PhysicalAppPath + "App_Data/MasterPageList.txt"; } }

      /// <summary>
      /// Checks the cache, then checks again inside the lock, so concurrent first requests parse
      /// the file only once.
      /// </summary>
      private static Dictionary<string, string> MasterPageHash
      {
          get
          {
              Dictionary<string, string> ret = HttpContext.Current.Cache[cacheKey] as Dictionary<string, string>;

              if (ret != null)
                  return ret;

              lock (cacheLocker)
              {
                  ret = HttpContext.Current.Cache[cacheKey] as Dictionary<string, string>;

                  if (ret != null)
                      return ret;

                  ret = LoadMasterPageHash(Filename);
                  HttpContext.Current.Cache.Insert(cacheKey, ret, new System.Web.Caching.CacheDependency(Filename));

                  return ret;
              }
          }
      }

      /// <summary>
      /// Whitespace is stripped anywhere in a line, so "Admin/ | Admin" becomes key "admin/" with
      /// value "Admin.master". Blank lines, lines starting with --, and lines without exactly one
      /// pipe are skipped, and later duplicates overwrite earlier ones.
      /// </summary>
      private static Dictionary<string, string> LoadMasterPageHash(string filename)
      {
          Dictionary<string, string> ret = new Dictionary<string, string>();

          string[] lines = File.ReadAllLines(filename);

          foreach (var data in lines)
          {
              string line = data.Replace(" ", "").Replace("\t", "").Trim();

              if (line.Length == 0 || line.StartsWith("--"))
                  continue;

              string[] parts = line.Split('|');
              if (parts.Length != 2)
                  continue;

              ret[parts[0].ToLowerInvariant()] = parts[1] + ".master";
          }

          return ret;
      }

    public static string GetMasterPage(HttpContext context)
    {
      Dictionary<string, string> hash = MasterPageHash;

      string url = context.Request.Url.AbsolutePath;

      string root = WebPath.VirtualAppPath;
      if (url.Length > root.Length)
        url = url.Substring(root.Length);

      url = url.ToLowerInvariant();

      string ret = "";
      // Reads take the same lock because the fallback below writes new entries into the shared
      // cached dictionary.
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
