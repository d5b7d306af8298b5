using System;

namespace EvbeDex.Common.IO.Rss
{
    /// <summary>
    /// The icon of a feed's site: creating one fetches "favicon.ico" under the site's root address
    /// into the given file. A site without one leaves the file as it was.
    /// </summary>
    public class FavIcon
    {
        public FavIcon(string siteUrl, string fileName)
        {
            try
            {
                FeedDownloader.Download(new Uri(new Uri(siteUrl), "favicon.ico").AbsoluteUri, fileName);
            }
            catch (Exception)
            {
            }
        }
    }
}
