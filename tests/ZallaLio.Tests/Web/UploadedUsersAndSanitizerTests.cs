using EvbeDex.Web.Utility;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Web
{
    public class UploadedUsersAndSanitizerTests
    {
        [Fact]
        public void UploadedUsersKeepTheirColumnsForMapping()
        {
            // frmUploadUsers reads the CSV; frmUserMapping shows one drop-down a column (named by
            // the column's GUID) and applies the chosen field to every user.
            UserData[] users = UserData.FromCSV("User Name,Password,Notes\r\njohn,secret,\r\nmary,\"pw 2\"\r\n", true);

            Assert.Equal(2, users.Length);
            Assert.Equal(2, users[0].CsvFields.Count); // Notes is empty in every row
            Assert.Equal("username", users[0].CsvFields[0].MappedField);
            Assert.Equal("User Name", users[0].CsvFields[0].UploadedField);
            Assert.Equal("john", users[0].CsvFields[0].Value);
            Assert.Equal("pw 2", users[1].CsvFields[1].Value);
            Assert.Equal(users[0].CsvFields[1].Guid, users[1].CsvFields[1].Guid);
            Assert.NotEqual(users[0].CsvFields[0].Guid, users[0].CsvFields[1].Guid);
        }

        [Fact]
        public void SanitizerReportsOnlyWhenItRemovedSomething()
        {
            // The domain settings page stores the sanitized badge HTML only when unsafe code was found.
            HtmlSanitizerResults unsafeResult = HtmlSanitizer.Sanitize("<b>Hi</b><script>alert(1)</script>");
            HtmlSanitizerResults safeResult = HtmlSanitizer.Sanitize("<b>Hi</b>");

            Assert.True(unsafeResult.HadUnsafeCode);
            Assert.DoesNotContain("script", unsafeResult.Html);
            Assert.False(safeResult.HadUnsafeCode);
        }
    }
}
