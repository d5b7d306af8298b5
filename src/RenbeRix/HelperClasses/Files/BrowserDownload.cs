/*
 * Writes content to the HTTP response as a file download: calendar, CSV and vCard exports built in
 * memory, a stream copied through, or a disk file transmitted. Each method first calls
 * PrepareResponseObject, which wipes anything already buffered and sets octet-stream plus an
 * attachment header, so headers such as Content-Length must be added after it. Most methods then
 * flush and close the response; DownloadFile only flushes.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Files
{
    internal class BrowserDownload
    {
        private readonly HttpContext _httpContext;

        public BrowserDownload(HttpContext context)
        {
            _httpContext = context;
        }

        private void PrepareResponseObject(string suggestedFilename)
        {
            _httpContext.Response.Buffer = true;
            _httpContext.Response.Clear();
            _httpContext.Response.ClearContent();
            _httpContext.Response.ClearHeaders();
            _httpContext.Response.ContentType = "application/octet-stream";
            // The suggested name goes inside the quotes unchanged, so callers replace or encode
            // characters that would break the header or the file name.
            _httpContext.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + suggestedFilename + "\"");
        }

        private void CloseResponse()
        {
            _httpContext.Response.Flush();
            _httpContext.Response.Close();
        }

        public void BrowserSaveAsIcs(string fileName, StringBuilder output)
        {
            string suggestedname;

            // A null builder writes nothing and leaves the response untouched.
            if (output == null)
                return;

            // A null or empty name becomes calendars, giving calendars.ics.
            if (fileName.IsNullOrEmpty())
                fileName = "calendars";

            // Characters not allowed in file names become underscores: Team:Q1 downloads as
            // Team_Q1.ics.
            suggestedname = fileName.Replace(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }, '_');

            byte[] buffer = Encoding.UTF8.GetBytes(output.ToString());
            PrepareResponseObject(suggestedname + ".ics");
            _httpContext.Response.AddHeader("Content-Length", buffer.Length.ToString());

            // Mono's response stream refuses an empty buffer: an empty export is an empty file.
            if (buffer.Length > 0)
                _httpContext.Response.BinaryWrite(buffer);
            CloseResponse();
        }

        public void BrowserSaveAsCsv(string fileName, StringBuilder csvOutput)
        {
            if (csvOutput == null)
                return;

            fileName = fileName.Replace(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }, '_');

            // CSV and vCard bytes use the system default encoding, while the calendar export uses
            // UTF-8.
            byte[] buffer = Encoding.Default.GetBytes(csvOutput.ToString());
            PrepareResponseObject(fileName + ".csv");
            _httpContext.Response.AddHeader("Content-Length", buffer.Length.ToString());

            _httpContext.Response.BinaryWrite(buffer);
            CloseResponse();
        }

        public void BrowserSaveAsVcf(ContactData contact)
        {
            string vCardString;

            if (contact == null)
                return;

            string filename = contact.DisplayAs.Replace(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }, '_');
            if (_httpContext.Request.UserAgent.ContainsInvariant("Trident/") || _httpContext.Request.UserAgent.ContainsInvariant("Edge/"))
                filename = HttpUtility.UrlPathEncode(filename); // IE will decode special characters before saving file

            vCardString = contact.ToVCard("2.1").ToString();

            byte[] buffer = Encoding.Default.GetBytes(vCardString);
            PrepareResponseObject(filename + ".vcf");
            _httpContext.Response.AddHeader("Content-Length", buffer.Length.ToString());

            _httpContext.Response.BinaryWrite(buffer);
            CloseResponse();
        }

        public void BrowserSaveFile(Stream fileStream, string suggestedFilename)
        {
            PrepareResponseObject(suggestedFilename);

            var buffer = new byte[65536];
            int iRead;
            // Copies in 64 KB blocks until Read returns 0, then closes the caller's stream, so the
            // caller must not use it afterwards.
            while ((iRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                _httpContext.Response.OutputStream.Write(buffer, 0, iRead);
            }

            fileStream.Flush();
            fileStream.Close();
            CloseResponse();
        }

        public void DownloadFile(Stream fstream, string fname, long size = 0)
        {
            var buffer = new byte[65546];

            if (_httpContext.Request.UserAgent.ContainsInvariant("Trident/") || _httpContext.Request.UserAgent.ContainsInvariant("Edge/"))
                fname = HttpUtility.UrlPathEncode(fname); // IE will decode special characters before saving file

            PrepareResponseObject(fname);
            // Content-Length is sent only when the caller gives a positive size; otherwise the
            // client reads until the response ends.
            if (size > 0) _httpContext.Response.AppendHeader("content-length", size.ToString());

            int iRead;
            // Copying stops early if the client disconnects, and each block is flushed so the
            // client receives data as it is read.
            while ((iRead = fstream.Read(buffer, 0, buffer.Length)) > 0 && _httpContext.Response.IsClientConnected)
            {
                _httpContext.Response.OutputStream.Write(buffer, 0, iRead);
                _httpContext.Response.OutputStream.Flush();
            }

            fstream.Flush();
            fstream.Close();
            _httpContext.Response.Flush();
        }

        public void BrowserSaveFile(string filename, string suggestedFilename)
        {
            PrepareResponseObject(suggestedFilename);

            // TransmitFile sends the file from disk without loading it into memory.
            _httpContext.Response.TransmitFile(filename);
            CloseResponse();
        }
    }
}
