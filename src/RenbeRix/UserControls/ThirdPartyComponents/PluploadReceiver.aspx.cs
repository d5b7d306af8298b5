/*
 * Receives file uploads, whole or split into chunks, and appends them to temp files tracked per
 * upload instance. Chunk 0, or a request with no chunk fields, creates a new temp file and list
 * entry. Later chunks find the newest unfinished entry with the same name and append to its file.
 * After the last chunk the entry is marked done and its size is read from disk. Any exception
 * deletes the temp file and drops the entry, and the reply is always a small JSON-RPC object, with
 * an error member on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;

using RenbeRix.HelperClasses;
using System.Web.UI;

using RenbeRix.HelperClasses.Messages;
using EvbeDex.Web;
using System.Web.UI.HtmlControls;


namespace RenbeRix.UserControls.ThirdPartyComponents
{
    public class PluploadReceiver : Page
    {
        private string FileName;
        private int Chunk;
        private int Chunks;
        protected HtmlForm form1;

        public string InstanceGuid
        {
            // The key that picks which per-instance attachment list in AttachmentsHelper is used.
            get { return Request["InstanceGuid"]; }
        }


        public void WriteLog(string format, params object[] objs)
        {
            try
            {
                string file = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Logs", "Log_Attachments.log");
                // Called with an empty format, this writes just a line break, which separates
                // requests in the log. Any failure while logging is ignored so that it cannot
                // break the upload.
                if (format.IsNullOrEmpty())
                    File.AppendAllText(file, "\r\n");
                else
                    File.AppendAllText(
                        file,
                       String.Format("{0:d} {0:hh}:{0:mm}:{0:ss}.{0:ffff} - {1} - ", DateTime.Now, Global.CurrentUser.EmailAddress) + String.Format(format, objs) + "\r\n"
                        );
            }
            catch { }

        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            string HttpResult = "";
            System.IO.FileStream fileStream = null;
            AttachmentsHelper.AttachmentFileInfo u = null;

try {

            WriteLog("");
            WriteLog(">> {0}", Request.Url.Query);

            string name = "";
            if (Request["name"] != null) {
                var items = Request["name"].Split(',');
                for (var i = 0; i < items.Length; i++) {
                    // The value is comma-separated, and the last item that isn't the literal
                    // "null" wins. For example, "null,a.txt" gives "a.txt". If there is no such
                    // item, the name is empty.
                    if (!items[i].EqualsInvariant("null")) {
                        name = items[i];
                    }
                }
            }
            FileName = AttachmentsHelper.SanitizeFilename(name ?? "");
            // An upload without a chunk field is treated as a single chunk 0, so it always starts
            // a new file.
            if (Request["chunk"] == null)
            {
                Chunk = 0;
                Chunks = 0;
            }
            else
            {
                Chunk = int.Parse(Request["chunk"]);
                Chunks = int.Parse(Request["chunks"]);
            }
            WriteLog("{2}: {0}/{1} Received Chunk", Chunk, Chunks, FileName);

            // A fixed past date makes the response expire at once, so it isn't cached.
            Response.ExpiresAbsolute = new DateTime(1997, 7, 26, 5, 0, 0, DateTimeKind.Utc);

            if (Chunk == 0)
            {
                // new file
                string temp = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Temp");
                Directory.CreateDirectory(temp);
                u = new AttachmentsHelper.AttachmentFileInfo()
                {
                    ActualFileName = FileName,
                    Size = 0,
                    TempFileName = Path.Combine(temp, "att_" + Guid.NewGuid().ToString("n") + Path.GetExtension(FileName))
                };

                AttachmentsHelper.UserUploadedAttachments(InstanceGuid).Add(u);

                // CreateNew fails if the path already exists rather than overwriting it.
                fileStream = new FileStream(u.TempFileName, FileMode.CreateNew);
                fileStream.Seek(0, SeekOrigin.Begin);
                WriteLog("{0}: {2}/{3} New Attachment (now has {1} elements)",
                    FileName,
                    AttachmentsHelper.UserUploadedAttachments(InstanceGuid).Count,
                    Chunk,
                    Chunks
                    );
            }
            else
            {
                // existing file (chunked): the latest unfinished upload of that name
                u = AttachmentsHelper.UserUploadedAttachments(InstanceGuid).LastOrDefault(p => p.ActualFileName == FileName && !p.IsDone);
                // Without a matching entry there is nothing to append to, so the request ends with
                // the error reply and no data is written.
                if (u == null)
                {
                    WriteLog("{0}: {1}/{2} Existing attachment not found", FileName, Chunk, Chunks);
                    HttpResult = "{\"code\": 102, \"message\": \"Failed to open output stream.\"}";
                }
                else
                {
                    fileStream = new FileStream(u.TempFileName, FileMode.Open);
                    // Chunks are appended at the end of the file, so they must arrive in order.
                    fileStream.Seek(0, SeekOrigin.End);
                    WriteLog("{0}: {1}/{2} New Chunk into Attachment", FileName, Chunk, Chunks);
                }
            }

            if (u != null)
                u.IsDone = Chunks <= 1 || Chunk == Chunks - 1;

            if (fileStream != null)
            {
                int count = 0;
                byte[] bytes = new byte[16384];
                Stream inputStream;
                // A multipart post carries the data as a file. Otherwise the raw request body is
                // the data.
                if (Request.Files.Count > 0)
                    inputStream = Request.Files[0].InputStream;
                else
                    inputStream = Request.InputStream;

                int nRead = 0;
                while ((nRead = inputStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    fileStream.Write(bytes, 0, nRead);
                    count += nRead;
                }
                fileStream.Close();
                WriteLog("{0}: {2}/{3} Done writing attachment - Bytes Written={4}",
                    FileName,
                    u.Size,
                    Chunk,
                    Chunks,
                    count
                    );
            }

            if (u != null && u.IsDone)
            {
                WriteLog("{0}: COMPLETED",
                   FileName
                   );

                FileInfo fi = new FileInfo(u.TempFileName);
                // Size is set only once the upload is done, from the file length on disk.
                u.Size = fi.Length;
            }

} catch (Exception ex) {
    WriteLog("{0}: {2}/{3} Attachment error: {1}", FileName, ex.ToString(), Chunk, Chunks);
    HttpResult = "{\"code\": 102, \"message\": \"Failed to open output stream.\"}";
    // A failed upload leaves no half-written file or stale entry behind, so later chunks with that
    // name will not find it.
    if (u != null && u.TempFileName.HasValue()) {
        try
        {
            File.Delete(u.TempFileName);
        }
        catch { }
        AttachmentsHelper.UserUploadedAttachments(InstanceGuid).Remove(u);
    }

} finally {
    if (fileStream != null) {
        fileStream.Dispose();
    }
}


            if (HttpResult.HasValue())
            {
                Response.Write("{\"jsonrpc\" : \"2.0\", \"error\" : " + HttpResult + ", \"id\" : \"id\"}");
            }
            else
            {
                Response.Write("{\"jsonrpc\" : \"2.0\", \"result\" : null, \"id\" : \"id\"}");
            }

            // Ends the response here so nothing else is written after the JSON.
            Response.End();
        }        
    }
}
