// Stands in for the cloud storage services that the web interface's connected services reach, which can't be reached
// from here: their sign-in (OAuth 2: authorize sends the browser back with a code, token trades a code or a kept grant
// for a token, revoke forgets one) and the calls of the compose page's file pickers: Dropbox (API v2: list_folder,
// list_shared_links, create_shared_link_with_settings), Google Drive (API v2: files listed by parent, permissions)
// and OneDrive (drive API v1.0: an item, its children, createLink). One address (the site's ConnectedServicesSignInUrl
// setting) holds the three under dropbox/, google/ and onedrive/; every account sees the folder given at the start
// (a subfolder is a folder), and a shared file is served at its link, shared/<service>/<id>. Codes, tokens and shared
// links are kept until it stops.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace CloudStorage
{
	public class Service
	{
		readonly string root, address, basePath;
		readonly TcpListener listener;
		readonly Dictionary<string, string> codes = new Dictionary<string, string>(), tokens = new Dictionary<string, string>();
		readonly HashSet<string> shared = new HashSet<string>();
		readonly JavaScriptSerializer json = new JavaScriptSerializer();

		public Service(string folder, string prefix)
		{
			root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
			Uri uri = new Uri(prefix);
			address = uri.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/";
			basePath = uri.AbsolutePath.TrimEnd('/') + "/";
			listener = new TcpListener(IPAddress.Parse(uri.Host), uri.Port);
		}

		public void Start()
		{
			listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient client = listener.AcceptTcpClient();
						ThreadPool.QueueUserWorkItem(_ => Serve(client));
					}
				}
				catch (Exception)
				{
					// stopped
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Stop();
		}

		// One request a connection: its line, headers and body in, the answer out.
		void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					List<byte> head = new List<byte>();
					while (head.Count < 4 || Encoding.ASCII.GetString(head.Skip(head.Count - 4).ToArray()) != "\r\n\r\n")
					{
						int b = stream.ReadByte();
						if (b < 0)
							return;
						head.Add((byte)b);
					}
					string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					Dictionary<string, string> headers = lines.Skip(1).Where(l => l.Contains(':')).ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim().ToLowerInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
					byte[] body = new byte[headers.ContainsKey("content-length") ? int.Parse(headers["content-length"]) : 0];
					for (int read = 0; read < body.Length; )
						read += stream.Read(body, read, body.Length - read);
					string[] request = lines[0].Split(' ');
					string target = request[1].StartsWith(basePath) ? request[1].Substring(basePath.Length) : request[1].TrimStart('/');
					string path = target.Split('?')[0];
					string query = target.Contains('?') ? target.Substring(target.IndexOf('?') + 1) : "";
					string token = headers.ContainsKey("authorization") && headers["authorization"].StartsWith("Bearer ") ? headers["authorization"].Substring(7) : "";
					Answer answer = Route(request[0], HttpUtility.UrlDecode(path), HttpUtility.ParseQueryString(query), Encoding.UTF8.GetString(body), token);
					string text = "HTTP/1.1 " + answer.Status + "\r\nContent-Type: " + answer.ContentType + "\r\nContent-Length: " + answer.Body.Length + "\r\n"
						+ (answer.Headers ?? "") + "Connection: close\r\n\r\n";
					byte[] bytes = Encoding.ASCII.GetBytes(text);
					stream.Write(bytes, 0, bytes.Length);
					stream.Write(answer.Body, 0, answer.Body.Length);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e.Message);
				}
			}
		}

		class Answer
		{
			public string Status = "200 OK", ContentType = "application/json", Headers;
			public byte[] Body;
		}

		Answer Json(object value, string status = "200 OK")
		{
			return new Answer { Status = status, Body = Encoding.UTF8.GetBytes(json.Serialize(value)) };
		}

		Answer Error(string status, string error)
		{
			return Json(new Dictionary<string, object> { { "error", error } }, status);
		}

		Answer Route(string method, string path, System.Collections.Specialized.NameValueCollection query, string body, string token)
		{
			string[] parts = path.Split('/');
			string service = parts[0];
			switch (path)
			{
				case "dropbox/oauth2/authorize":
				case "google/auth":
				case "onedrive/oauth20_authorize":
					return Authorize(service, query);
				case "dropbox/oauth2/token":
				case "google/token":
				case "onedrive/oauth20_token":
					return Token(service, HttpUtility.ParseQueryString(body));
				case "google/revoke":
					lock (tokens)
						return tokens.Remove(query["token"] ?? "") ? Json(new Dictionary<string, object>()) : Error("400 Bad Request", "invalid_token");
			}
			if (service == "shared" && parts.Length == 3)
				return Download(parts[1], parts[2]);
			lock (tokens)
				if (!tokens.ContainsKey(token) || tokens[token] != service)
					return Error("401 Unauthorized", "invalid_token");
			Dictionary<string, object> args = method == "POST" && body.Length > 0 ? json.Deserialize<Dictionary<string, object>>(body) : new Dictionary<string, object>();
			if (service == "dropbox")
				return Dropbox(path, Convert.ToString(args.ContainsKey("path") ? args["path"] : ""));
			if (service == "google" && path == "google/drive/v2/files")
			{
				Match parent = Regex.Match(query["q"] ?? "", "'([^']*)' in parents");
				return List(parent.Groups[1].Value, items => Json(new Dictionary<string, object> { { "items", items.Select(i => new Dictionary<string, object> {
					{ "id", Id(i) }, { "title", Path.GetFileName(i) }, { "mimeType", Directory.Exists(i) ? "application/vnd.google-apps.folder" : "application/octet-stream" },
					{ "webContentLink", Directory.Exists(i) ? null : Link("google", i) } }) } }));
			}
			if (service == "google" && parts.Length == 6 && parts[5] == "permissions" && method == "POST")
				return Share("google", parts[4], link => Json(args));
			if (service == "onedrive" && parts.Length >= 6 && parts[4] == "items")
			{
				if (parts.Length == 7 && parts[6] == "children")
					return List(parts[5], items => Json(new Dictionary<string, object> { { "value", items.Select(i => new Dictionary<string, object> {
						{ "id", Id(i) }, { "name", Path.GetFileName(i) }, { Directory.Exists(i) ? "folder" : "file", new Dictionary<string, object>() } }) } }));
				if (parts.Length == 7 && parts[6] == "createLink" && method == "POST")
					return Share("onedrive", parts[5], link => Json(new Dictionary<string, object> { { "link", new Dictionary<string, object> { { "type", args.ContainsKey("type") ? args["type"] : "view" }, { "webUrl", link } } } }));
				string item = Find(parts[5]);
				return item == null ? Error("404 Not Found", "itemNotFound") : Json(new Dictionary<string, object> { { "id", parts[5] }, { "name", Path.GetFileName(item) } });
			}
			return Error("404 Not Found", "not_found");
		}

		// The browser goes back to the page that asked (the state, as the site sends it) with a new code.
		Answer Authorize(string service, System.Collections.Specialized.NameValueCollection query)
		{
			string back = string.IsNullOrEmpty(query["state"]) ? query["redirect_uri"] : query["state"];
			if (string.IsNullOrEmpty(back))
				return Error("400 Bad Request", "invalid_request");
			string code = Guid.NewGuid().ToString("N");
			lock (tokens)
				codes[code] = service;
			return new Answer { Status = "302 Found", ContentType = "text/plain", Headers = "Location: " + back + (back.Contains('?') ? "&" : "?") + "code=" + code + "\r\n", Body = new byte[0] };
		}

		// A code (once) gives an access and a refresh token; a token given before gives a new access token.
		Answer Token(string service, System.Collections.Specialized.NameValueCollection form)
		{
			Dictionary<string, object> grant = new Dictionary<string, object> { { "access_token", Guid.NewGuid().ToString("N") }, { "token_type", "bearer" }, { "expires_in", 3600 } };
			lock (tokens)
			{
				string code = form["code"] ?? "", kept = form["refresh_token"] ?? "";
				if (form["grant_type"] == "authorization_code" && codes.ContainsKey(code) && codes[code] == service)
				{
					codes.Remove(code);
					grant["refresh_token"] = Guid.NewGuid().ToString("N");
					tokens[(string)grant["refresh_token"]] = service;
				}
				else if (form["grant_type"] != "refresh_token" || !tokens.ContainsKey(kept) || tokens[kept] != service)
					return Error("400 Bad Request", "invalid_grant");
				tokens[(string)grant["access_token"]] = service;
			}
			return Json(grant);
		}

		Answer Dropbox(string path, string item)
		{
			switch (path)
			{
				case "dropbox/2/files/list_folder":
					return List(item, items => Json(new Dictionary<string, object> { { "entries", items.Select(i => new Dictionary<string, object> {
						{ ".tag", Directory.Exists(i) ? "folder" : "file" }, { "name", Path.GetFileName(i) }, { "id", Id(i) } }) }, { "cursor", "" }, { "has_more", false } }));
				case "dropbox/2/sharing/list_shared_links":
					if (Find(item) == null)
						return Error("409 Conflict", "path/not_found");
					lock (shared)
						return Json(new Dictionary<string, object> { { "links", shared.Contains("dropbox/" + item) ? new[] { new Dictionary<string, object> { { "url", Link("dropbox", Find(item)) } } } : new object[0] }, { "has_more", false } });
				case "dropbox/2/sharing/create_shared_link_with_settings":
					return Share("dropbox", item, link => Json(new Dictionary<string, object> { { "url", link }, { "name", Path.GetFileName(Find(item)) } }));
			}
			return Error("404 Not Found", "not_found");
		}

		// A folder's subfolders and files; "", "root" and "dropbox" name the folder given at the start.
		Answer List(string id, Func<IEnumerable<string>, Answer> answer)
		{
			string folder = id == "" || id == "root" ? root : Find(id);
			if (folder == null || !Directory.Exists(folder))
				return Error("404 Not Found", "not_found");
			return answer(Directory.GetDirectories(folder).OrderBy(d => d).Concat(Directory.GetFiles(folder).OrderBy(f => f)));
		}

		Answer Share(string service, string id, Func<string, Answer> answer)
		{
			string file = Find(id);
			if (file == null || !File.Exists(file))
				return Error("404 Not Found", "not_found");
			lock (shared)
				shared.Add(service + "/" + id);
			return answer(Link(service, file));
		}

		Answer Download(string service, string id)
		{
			string file = Find(id);
			lock (shared)
				if (file == null || !File.Exists(file) || !shared.Contains(service + "/" + id))
					return Error("404 Not Found", "not_found");
			return new Answer { ContentType = "application/octet-stream", Headers = "Content-Disposition: attachment; filename=\"" + Path.GetFileName(file) + "\"\r\n", Body = File.ReadAllBytes(file) };
		}

		// An item's id: "id" and the hex of its path under the folder, safe in the pages' scripts and lists.
		string Id(string item)
		{
			return "id" + BitConverter.ToString(Encoding.UTF8.GetBytes(item.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/'))).Replace("-", "").ToLowerInvariant();
		}

		// The item an id names, inside the folder; null where there is none.
		string Find(string id)
		{
			if (!Regex.IsMatch(id, "^id([0-9a-f]{2})+$"))
				return null;
			byte[] bytes = Enumerable.Range(0, (id.Length - 2) / 2).Select(i => Convert.ToByte(id.Substring(2 + i * 2, 2), 16)).ToArray();
			string item = Path.GetFullPath(Path.Combine(root, Encoding.UTF8.GetString(bytes)));
			return item.StartsWith(root + Path.DirectorySeparatorChar) && (File.Exists(item) || Directory.Exists(item)) ? item : null;
		}

		string Link(string service, string item)
		{
			return address + "shared/" + service + "/" + Id(item);
		}
	}
}
