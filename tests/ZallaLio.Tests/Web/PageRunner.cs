using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace ZallaLio.Tests.Web
{
	// Runs a Page through ASP.NET's page cycle in this process, with a GET or a POST of form
	// fields, and returns its HTML; the hidden fields of the answer carry into the next POST.
	internal static class PageRunner
	{
		public static string Run(Page page, NameValueCollection form = null)
		{
			if (AppDomain.CurrentDomain.GetData(".appVPath") == null)
			{
				AppDomain.CurrentDomain.SetData(".appVPath", "/");
				AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
			}
			StringWriter output = new StringWriter();
			WorkerRequest request = new WorkerRequest(form, output);
			HttpContext context = new HttpContext(request);
			HttpContext.Current = context;
			try
			{
				((IHttpHandler)page).ProcessRequest(context);
				context.Response.Flush();
			}
			finally
			{
				HttpContext.Current = null;
			}
			return output.ToString();
		}

		// The hidden fields (__VIEWSTATE...) of a rendered page.
		public static NameValueCollection HiddenFields(string html)
		{
			NameValueCollection fields = new NameValueCollection();
			foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
				fields[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
			return fields;
		}

		private class WorkerRequest : HttpWorkerRequest
		{
			private readonly byte[] body;
			private readonly TextWriter output;

			public WorkerRequest(NameValueCollection form, TextWriter output)
			{
				this.output = output;
				if (form != null)
				{
					List<string> pairs = new List<string>();
					foreach (string key in form)
						foreach (string value in form.GetValues(key))
							pairs.Add(HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(value));
					body = Encoding.ASCII.GetBytes(string.Join("&", pairs));
				}
			}

			public override string GetUriPath() { return "/test.aspx"; }
			public override string GetQueryString() { return string.Empty; }
			public override string GetRawUrl() { return "/test.aspx"; }
			public override string GetHttpVerbName() { return body != null ? "POST" : "GET"; }
			public override string GetHttpVersion() { return "HTTP/1.1"; }
			public override string GetRemoteAddress() { return "127.0.0.1"; }
			public override int GetRemotePort() { return 50000; }
			public override string GetLocalAddress() { return "127.0.0.1"; }
			public override int GetLocalPort() { return 80; }
			public override string GetAppPath() { return "/"; }
			public override string GetFilePath() { return "/test.aspx"; }
			public override string GetAppPathTranslated() { return AppDomain.CurrentDomain.BaseDirectory; }
			public override string MapPath(string virtualPath)
			{
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (virtualPath ?? string.Empty).TrimStart('/', '~'));
			}

			public override string GetFilePathTranslated() { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test.aspx"); }

			public override string GetKnownRequestHeader(int index)
			{
				if (body == null)
					return null;
				if (index == HeaderContentType)
					return "application/x-www-form-urlencoded";
				if (index == HeaderContentLength)
					return body.Length.ToString();
				return null;
			}

			public override byte[] GetPreloadedEntityBody() { return body; }
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }
			public override int GetTotalEntityBodyLength() { return body != null ? body.Length : 0; }
			public override int GetPreloadedEntityBodyLength() { return body != null ? body.Length : 0; }

			public override void SendStatus(int statusCode, string statusDescription) { }
			public override void SendKnownResponseHeader(int index, string value) { }
			public override void SendUnknownResponseHeader(string name, string value) { }
			public override void SendResponseFromMemory(byte[] data, int length) { output.Write(Encoding.UTF8.GetString(data, 0, length)); }
			public override void SendResponseFromFile(string filename, long offset, long length) { }
			public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
			public override void FlushResponse(bool finalFlush) { }
			public override void EndOfRequest() { }
		}
	}
}
