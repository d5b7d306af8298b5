using System;
using System.IO;
using System.Text;
using System.Xml;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.WebDAV;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses {
    /// <summary>
    /// Logging Helper Methods
    /// </summary>
	public static class Logging {

        /// <summary>
        /// Logs a log event at a level of 10
        /// </summary>
        /// <param name="text"></param>
        /// <param name="email"></param>
        /// <param name="sessionId"></param>
		public static void LogDetailed(string text, string email, string sessionId)
		{
			// Trailing line breaks are removed so each entry does not end with an empty line.
			WebDAVModule.OnLogEvent(new LogEventArgs(text.TrimEnd(new [] {'\r', '\n'}), email, 10, sessionId));
		}

        /// <summary>
        /// Logs a log event at a level of 1000
        /// </summary>
        /// <param name="text"></param>
        /// <param name="sessionId"></param>
		public static void LogException(string text, string sessionId)
		{
			WebDAVModule.OnLogEvent(new LogEventArgs(text.TrimEnd(new [] {'\r', '\n'}), "", 1000, sessionId));
		}

        /// <summary>
        /// Logs the request
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="email"></param>
        /// <param name="path"></param>
        /// <param name="ip"></param>
        /// <param name="content"></param>
        /// <param name="method"></param>
        /// <param name="headers"></param>
		public static void LogRequest(string sessionId, string email, string path, string ip, byte[] content, string method, string headers)
		{
			// The body is decoded as ASCII, so any non-ASCII bytes appear as '?' in the log.
			var request = Encoding.ASCII.GetString(content);
			if (string.IsNullOrEmpty(request))
			{
				request = "[NO REQUEST]";
			}
			else
			{
				try
				{
					var xml = new XmlDocument();
					// With no resolver, external entities and DTDs in the logged body are not
					// fetched.
					xml.XmlResolver = null;
					using (var reader = new StringReader(request)) {
						xml.Load(reader);
					}
					// Reloading and saving re-indents XML bodies; a body that is not XML is logged
					// as received because the exception is swallowed.
					var writer = new StringWriter();
					xml.Save(writer);
					request = writer.ToString();
				}
				catch
				{
				}
			}
			LogDetailed("\r\nMethod: " + method + ", Path: " + path + ", IP: " + ip + ", Email: " + email + "\r\nRequest:\r\n" + request, email, sessionId);
		}

        /// <summary>
        /// Logs the response
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="code"></param>
        /// <param name="text"></param>
		public static void LogResponse(string sessionId, int code, string text) {
			LogDetailed("Response (Code " + Convert.ToString(code) + "):\r\n" + text, "", sessionId);
		}
	}
}
