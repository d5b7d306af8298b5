using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using ZallaLio.Tests.Servers;

namespace ZallaLio.Tests.Web
{
	// A user's browser session on the site as the web host runs it: the site folder served by WebHost's SiteHost
	// over the service's remoting hosted in this process, the pages read and posted back as a browser does.
	public class SiteBrowser
	{
		private readonly CookieContainer cookies = new CookieContainer();
		private readonly int port;
		public string Html;
		// The path and query of the page last read (after redirects), and its Content-Disposition header.
		public string Url;
		public string Disposition;

		// Hosts src/RenbeRix on a free port, and gives the port.
		public static int HostSite()
		{
			// The IM server replacement that the domain admin tests start takes 17002 before any site's
			// two-way remoting does (a site takes the first free port from 17002).
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DomainAdminTests).TypeHandle);
			string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src", "RenbeRix"));
			WebHost.SiteHost host = (WebHost.SiteHost)ApplicationHost.CreateApplicationHost(typeof(WebHost.SiteHost), "/", site);
			int free = ServerStore.FreePort();
			host.Start(free);
			return free;
		}

		// Signs the user in on the login page of the site on the port given (a visitor's session with no user).
		public SiteBrowser(int port, string user = null, string password = null)
		{
			this.port = port;
			if (user == null)
				return;
			Get("login.aspx");
			Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=" + user + "@" + ServerStore.Domain, "ctl00$MPH$txtPassword=" + password);
		}

		public void Get(string page)
		{
			Send(page);
		}

		// Posts the page last read back to itself: its hidden fields, the event target and the fields given
		// (a name given twice posts both values).
		public void Post(string page, string target, params string[] fields)
		{
			Send(page, "application/x-www-form-urlencoded", string.Join("&", Form(target, fields).Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
		}

		// Posts the page last read back with a file in the field named, as a browser's form upload.
		public void Upload(string page, string target, string fileField, string fileName, string fileType, string content, params string[] fields)
		{
			string boundary = Guid.NewGuid().ToString("N");
			StringBuilder body = new StringBuilder();
			foreach (var field in Form(target, fields))
				body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
			body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fileField + "\"; filename=\"" + fileName
				+ "\"\r\nContent-Type: " + fileType + "\r\n\r\n" + content + "\r\n--" + boundary + "--\r\n");
			Send(page, "multipart/form-data; boundary=" + boundary, body.ToString());
		}

		private List<KeyValuePair<string, string>> Form(string target, string[] fields)
		{
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			foreach (Match input in Regex.Matches(Html, "<input type=[\"']hidden[\"'][^>]*>"))
			{
				string name = Regex.Match(input.Value, "name=[\"']([^\"']*)[\"']").Groups[1].Value;
				if (name != "__EVENTTARGET" && !fields.Any(f => f.StartsWith(name + "=")))
					form.Add(new KeyValuePair<string, string>(name, HttpUtility.HtmlDecode(Regex.Match(input.Value, "value=[\"']([^\"']*)[\"']").Groups[1].Value)));
			}
			form.Add(new KeyValuePair<string, string>("__EVENTTARGET", target));
			foreach (string field in fields)
				form.Add(new KeyValuePair<string, string>(field.Substring(0, field.IndexOf('=')), field.Substring(field.IndexOf('=') + 1)));
			return form;
		}

		// Reads the page (of the site, or at the full address given), or posts the body given to it.
		public void Send(string page, string contentType = null, string body = null, string soapAction = null)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(page.StartsWith("http") ? page : "http://127.0.0.1:" + port + "/" + page.TrimStart('/'));
			request.CookieContainer = cookies;
			if (soapAction != null)
				request.Headers["SOAPAction"] = soapAction;
			if (body != null)
			{
				request.Method = "POST";
				request.ContentType = contentType;
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				using (Stream stream = request.GetRequestStream())
					stream.Write(bytes, 0, bytes.Length);
			}
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("iso-8859-1")))
			{
				Url = response.ResponseUri.PathAndQuery;
				Disposition = response.Headers["Content-Disposition"];
				Html = reader.ReadToEnd();
			}
		}
	}
}
