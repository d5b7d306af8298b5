/*
 * Event data that bundles the request path, the HttpApplication and the per-request settings into
 * public fields, which the constructor sets.
 */
using System;
using System.Web;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
	public class GetProviderRequestArgs : EventArgs
	{
        public HttpApplication Context;
        public string Path;
        public RequestSettings RequestSettings;

		public GetProviderRequestArgs(string path, HttpApplication context, RequestSettings requestSettings)
		{
			Context = context;
			RequestSettings = requestSettings;
			Path = path;
		}
	}
}
