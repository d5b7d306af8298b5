using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using EWS;

namespace EvbeDex.ZallaLio.RelayServer.ExchangeWebSvc
{
	/// <summary>
	/// The Exchange Web Services client: each call posts the request as a SOAP 1.1 envelope to
	/// Url with the Credentials and reads the answer's body into the response class.
	/// </summary>
	public class ExchangeServiceBinding
	{
		public string Url { get; set; }

		public ICredentials Credentials { get; set; }

		/// <summary>
		/// The address of the mailbox to act as (ExchangeImpersonation); none when empty.
		/// </summary>
		public string ImpersonatedAddress { get; set; }

		public SyncFolderHierarchyResponseType SyncFolderHierarchy(SyncFolderHierarchyType request)
		{
			return Call<SyncFolderHierarchyResponseType>("SyncFolderHierarchy", request);
		}

		public FindFolderResponseType FindFolder(FindFolderType request)
		{
			return Call<FindFolderResponseType>("FindFolder", request);
		}

		public FindItemResponseType FindItem(FindItemType request)
		{
			return Call<FindItemResponseType>("FindItem", request);
		}

		public GetItemResponseType GetItem(GetItemType request)
		{
			return Call<GetItemResponseType>("GetItem", request);
		}

		private T Call<T>(string operation, object request)
		{
			HttpWebRequest web = (HttpWebRequest)WebRequest.Create(Url);
			web.Method = "POST";
			web.ContentType = "text/xml; charset=utf-8";
			web.Credentials = Credentials;
			using (XmlWriter writer = XmlWriter.Create(web.GetRequestStream(), new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
			{
				writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
				writer.WriteAttributeString("xmlns", "t", null, EwsSoapSerializer.TypesNs);
				writer.WriteAttributeString("xmlns", "m", null, EwsSoapSerializer.MessagesNs);
				writer.WriteStartElement("Header", "http://schemas.xmlsoap.org/soap/envelope/");
				writer.WriteStartElement("RequestServerVersion", EwsSoapSerializer.TypesNs);
				writer.WriteAttributeString("Version", "Exchange2007_SP1");
				writer.WriteEndElement();
				if (!string.IsNullOrEmpty(ImpersonatedAddress))
				{
					writer.WriteStartElement("ExchangeImpersonation", EwsSoapSerializer.TypesNs);
					writer.WriteStartElement("ConnectingSID", EwsSoapSerializer.TypesNs);
					writer.WriteElementString("PrimarySmtpAddress", EwsSoapSerializer.TypesNs, ImpersonatedAddress);
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteStartElement("Body", "http://schemas.xmlsoap.org/soap/envelope/");
				EwsSoapSerializer.Write(writer, operation, EwsSoapSerializer.MessagesNs, request, EwsSoapSerializer.MessagesNs);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			XDocument answer;
			try
			{
				using (WebResponse response = web.GetResponse())
					answer = XDocument.Load(response.GetResponseStream());
			}
			catch (WebException ex)
			{
				// A SOAP fault comes with status 500; its faultstring is the error.
				if (ex.Response == null || ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.InternalServerError)
					throw;
				using (Stream stream = ex.Response.GetResponseStream())
					answer = XDocument.Load(stream);
			}
			XElement body = answer.Root.Elements().First(e => e.Name.LocalName == "Body").Elements().First();
			if (body.Name.LocalName == "Fault")
				throw new InvalidOperationException((string)body.Element("faultstring") ?? body.Value);
			return (T)EwsSoapSerializer.Read(body, typeof(T));
		}
	}
}
