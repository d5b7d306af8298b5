using System;
using System.IO;
using EvbeDex.Common;
using EvbeDex.Common.ZallaLioLogAnalyzer;
using Xunit;

namespace ZallaLio.Tests.Web
{
    // The ZallaLio-side pieces the web interface's start and login rest on.
    public class LoginCookieLogSearchAndFeedTests
    {
        // The "settings" cookie of the silent re-login: "address|password" under the numeric key.
        [Fact]
        public void LoginCookieRoundTripsWithNumericKey()
        {
            string cookie = CryptographyHelper.EncodeToBase64(0, 5280, "ann@example.test|Secret1!");
            Assert.Equal("ann@example.test|Secret1!", CryptographyHelper.DecodeFromBase64(0, 5280, cookie));
            Assert.Equal(cookie, CryptographyHelper.EncodeToBase64(CryptographyHelper.EncryptionAlgorithm.Blowfish, "5280", "ann@example.test|Secret1!"));
        }

        [Fact]
        public void LogSearchKeepsMatchingLinesIgnoringCase()
        {
            string file = Path.Combine(Path.GetTempPath(), "log-search-" + Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, new[] { "10:00 [1] Login ann", "10:01 [2] LOGIN bob", "10:02 [3] logout ann" });
            try
            {
                Assert.Equal("10:00 [1] Login ann\r\n10:01 [2] LOGIN bob\r\n", new LogAnalyzer(file).Search("login").ToString());
                Assert.Equal("", new LogAnalyzer(file + ".missing").Search("login").ToString());
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void FeedIsSafeForLeftBarOnlyWhenItsFileReads()
        {
            string file = Path.Combine(Path.GetTempPath(), "left-bar-feed-" + Guid.NewGuid() + ".xml");
            try
            {
                Assert.False(new global::EvbeDex.Common.RSS.RSS(file, "http://feed.test/").SafeForLeftBar);
                File.WriteAllText(file, "<rss><channel><item><title>t");
                Assert.False(new global::EvbeDex.Common.RSS.RSS(file, "http://feed.test/").SafeForLeftBar);
                File.WriteAllText(file, "<rss><channel><item><title>t</title></item></channel></rss>");
                Assert.True(new global::EvbeDex.Common.RSS.RSS(file, "http://feed.test/").SafeForLeftBar);
            }
            finally { File.Delete(file); }
        }
    }
}
