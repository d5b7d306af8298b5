using System.IO;
using System.Net;

namespace EvbeDex.Common.IO.Rss
{
    /// <summary>
    /// Reads a feed (or its icon) over HTTP into a file. The body goes to a temporary file first,
    /// so readers of the file never see half of it; a failed request leaves the file unchanged.
    /// </summary>
    public static class FeedDownloader
    {
        public static void Download(string url, string fileName)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 30000;
            string tempName = fileName + ".part";
            using (var response = (HttpWebResponse)request.GetResponse())
            using (Stream body = response.GetResponseStream())
            using (FileStream file = File.Create(tempName))
                body.CopyTo(file);
            if (File.Exists(fileName))
                File.Delete(fileName);
            File.Move(tempName, fileName);
        }
    }
}
