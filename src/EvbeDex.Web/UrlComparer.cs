using System;
using System.Collections.Specialized;
using System.Web;

namespace EvbeDex.Web
{
    /// <summary>
    /// Scores how well addresses match one address: the same page scores 25, plus 5 for each
    /// query value both have alike and less 5 for each they have unlike; a page in the same folder
    /// scores 10; anything else 0. Paths compare without case.
    /// </summary>
    public class UrlComparer
    {
        private readonly string path;
        private readonly NameValueCollection query;

        public UrlComparer(string url)
        {
            Split(url, out path, out query);
        }

        private static void Split(string url, out string path, out NameValueCollection query)
        {
            url = url ?? string.Empty;
            int mark = url.IndexOf('?');
            path = (mark >= 0 ? url.Substring(0, mark) : url).ToLowerInvariant();
            if (path.StartsWith("~/"))
                path = WebPath.VirtualAppPath.ToLowerInvariant() + path.Substring(2);
            query = HttpUtility.ParseQueryString(mark >= 0 ? url.Substring(mark + 1) : string.Empty);
        }

        private static string Folder(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(0, slash) : string.Empty;
        }

        public int Compare(string url)
        {
            if (string.IsNullOrEmpty(url) || path.Length == 0)
                return 0;
            string otherPath;
            NameValueCollection otherQuery;
            Split(url, out otherPath, out otherQuery);
            if (otherPath.Length == 0)
                return 0;
            bool samePage = otherPath == path || otherPath.EndsWith("/" + path.TrimStart('/')) || path.EndsWith("/" + otherPath.TrimStart('/'));
            if (!samePage)
                return Folder(otherPath) == Folder(path) && Folder(path).Length > 0 ? 10 : 0;
            int score = 25;
            foreach (string key in query.AllKeys)
            {
                if (key == null || otherQuery[key] == null)
                    continue;
                score += string.Equals(query[key], otherQuery[key], StringComparison.OrdinalIgnoreCase) ? 5 : -5;
            }
            return score;
        }
    }
}
