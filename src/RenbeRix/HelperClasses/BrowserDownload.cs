using System;
using System.Text;
using System.IO;
using System.Web;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Prepares an http response and sends it to the client using a save as dialog style request
	/// </summary>
	class BrowserDownload
	{
		/// <summary>
		/// Keeps the requesting http context
		/// </summary>
		HttpContext m_context = null;

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="context">The requesting http context</param>
		public BrowserDownload(HttpContext context)
		{
			m_context = context;
		}

		/// <summary>
		/// Uses the save as dialog response headers
		/// </summary>
		/// <param name="suggestedFilename">The suggested name of the file to be saved</param>
		void PrepareResponseObject(string suggestedFilename)
		{
			// Output is streamed as it is written rather than held until the end, so large
			// downloads are never fully buffered in memory.
			m_context.Response.BufferOutput = false;
			m_context.Response.Clear();
			m_context.Response.ClearContent();
			// Anything already queued for this response is discarded, so only the download headers
			// set below reach the client.
			m_context.Response.ClearHeaders();
			// A generic binary type makes the browser save the content rather than try to display
			// it.
			m_context.Response.ContentType = "application/octet-stream";
			// The name is put in double quotes unescaped, so a quote inside it would end the value
			// early; the CSV and vCard callers replace quotes first.
			m_context.Response.AddHeader("content-disposition", String.Format("attachment; filename=\"{0}\"", suggestedFilename));
		}

		/// <summary>
		/// Closes the response and flushes the buffer
		/// </summary>
		void CloseResponse()
		{
			m_context.Response.Flush();
            // Close ends the connection after the flush, so nothing can be written to this
            // response afterwards.
            m_context.Response.Close();
		}

        /// <summary>
        /// Save a string to csv file, prompting the user to save
        /// </summary>
        /// <param name="fileName">File name to save as</param>
        /// <param name="CSVOutput">The string of data to save</param>
        public void BrowserSaveAsCSV(string fileName, StringBuilder CSVOutput)
        {
            if (CSVOutput == null)
                return;

            //remove illegal characters from file name
            char[] illegalChars = new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
            // Each character that is not allowed in a Windows file name becomes an underscore,
            // e.g. "Q1/Q2: sales" becomes "Q1_Q2_ sales".
            foreach (char illegalChar in illegalChars)
                fileName = fileName.Replace(illegalChar, '_');

            // The extension is added after the cleanup, so the caller passes a name without
            // ".csv".
            PrepareResponseObject(fileName + ".csv");
            m_context.Response.Write(CSVOutput.ToString());
            CloseResponse();
        }

        /// <summary>
        /// Saves a vCard, prompting the user to save
        /// </summary>
        /// <param name="contact">vCard to save</param>
        public void BrowserSaveAsVcf(ContactData contact)
        {
            if (contact == null)
                return;

            //remove illegal characters from file name
            char[] illegalChars = new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
            // The contact's display name is used as the file name.
            string fileName = contact.DisplayAs;
            foreach (char illegalChar in illegalChars)
                fileName = fileName.Replace(illegalChar, '_');

            PrepareResponseObject(fileName + ".vcf");
            m_context.Response.Write(contact.ToVCard().ToString());
            CloseResponse();
        }

		/// <summary>
		/// Write a string to the response, and set the response headers to make the client
		/// show the 'save as' dialog which the specified suggested file name
		/// </summary>
		/// <param name="fileContent">Content to send to client</param>
		/// <param name="suggestedFilename">Suggested filename for the 'save as' dialog</param>
		public void BrowserSave(string fileContent, string suggestedFilename)
		{
			PrepareResponseObject(suggestedFilename);
			m_context.Response.Write(fileContent);
			CloseResponse();
		}

		/// <summary>
		/// Write a bytearray to the response, and set the response headers to make the client
		/// show the 'save as' dialog which the specified suggested file name
		/// </summary>
		/// <param name="fileContent">Content to send to client</param>
		/// <param name="suggestedFilename">Suggested filename for the 'save as' dialog</param>
		public void BrowserSave(char[] fileContent, string suggestedFilename)
		{
			PrepareResponseObject(suggestedFilename);
			// The whole array is written from index zero.
			m_context.Response.Write(fileContent, 0, fileContent.Length);
			CloseResponse();
		}

		/// <summary>
		/// Sends the contents of a file stream to the response, and set the response
		/// headers to make the client show 'save as' dialog which the specified suggested file name
		/// </summary>
		/// <param name="fileStream">Stream to send to the client</param>
		/// <param name="suggestedFilename">Suggested filename for the 'save as' dialog</param>
		public void BrowserSaveFile(Stream fileStream, string suggestedFilename)
		{
			PrepareResponseObject(suggestedFilename);
            byte[] buffer = new byte[65536];
            int i = 0;
            // Chunks of 64 KB are copied until Read returns zero, so the stream is read from its
            // current position to its end.
            while ((i = fileStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                m_context.Response.OutputStream.Write(buffer, 0, i);
            }
            fileStream.Flush();
            // This method closes the caller's stream, so the stream cannot be used after the call.
            fileStream.Close();
            CloseResponse();
		}

        /// <summary>
        /// Sends the contents of a file at the server to the client with the specified suggested file name
        /// </summary>
        /// <param name="filename">Path to file to send to client</param>
        /// <param name="suggestedFilename">SuggestedFilename to pass as the download default filename</param>
        public void BrowserSaveFile(string filename, string suggestedFilename)
        {
            PrepareResponseObject(suggestedFilename);
            // The server path is sent as it is and is not checked here, so callers choose which
            // file is read.
            m_context.Response.WriteFile(filename);
            CloseResponse();
        }
	}
}
