/*
 * Static query-string helpers: SetQuerystringValue rewrites a URL so that a key carries a new
 * value, and GetQuerystringValue reads a key from the current request, falling back to a default.
 */
using System;
using System.Web;
using System.Collections.Specialized;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
	internal class UrlHelper
	{
		/// <summary>
		/// The private constructor stops the all-static class from being instantiated.
		/// </summary>
		private UrlHelper(){;}

		public static string SetQuerystringValue(string url, string queryKey, string queryValue, bool urlEncodeValue)
		{
			if (urlEncodeValue)
				queryValue = System.Web.HttpUtility.UrlEncode(queryValue);
			
			// Outer '?' marks are trimmed before the split. One piece means no query, and two
			// pieces mean a single query. More than two pieces only get the pair appended with
			// '&', and no existing key is replaced.
			string[] splitQueryStart = url.Trim( new char[] { '?' } ).Split( new char[] { '?' } );

			if (splitQueryStart.Length == 1)
				return url + '?' + queryKey + '=' + queryValue;
			else if (splitQueryStart.Length > 2)
				return url + '&' + queryKey + '=' + queryValue;

			// Rebuilds the query without any parameter whose key equals queryKey, ignoring case,
			// and appends the new pair last. For example, a.aspx?x=1&Y=2 with key y and value 3
			// gives a.aspx?x=1&y=3.
			string[] splitParams = splitQueryStart[1].Split( new char[] { '&' } );
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (string strParam in splitParams)
			{
				string[] splitParamKeyValue = strParam.Split( new char[] { '=' }, 2 );
				// Only the first '=' separates key from value, so values containing '=' are kept
				// whole in the rebuilt query.
				if (splitParamKeyValue.Length == 1 && splitParamKeyValue[0].ToLower() != queryKey.ToLower())
					sb.AppendFormat("{0}&", splitParamKeyValue[0]);
				else if (splitParamKeyValue.Length == 2 && splitParamKeyValue[0].ToLower() != queryKey.ToLower())
					sb.AppendFormat("{0}={1}&", splitParamKeyValue[0], splitParamKeyValue[1]);
			}
			sb.AppendFormat("{0}={1}", queryKey, queryValue);

			return splitQueryStart[0] + '?' + sb.ToString();
		}

		public static string GetQuerystringValue(string key, string defaultValue, bool returnValueUrlDecoded)
		{
			// Needs a current HTTP request, because HttpContext.Current is read on every call.
			return GetQuerystringValue(HttpContext.Current.Request.QueryString, key, defaultValue, returnValueUrlDecoded);
		}

		/// <summary>
		/// The query value comes already decoded; only the default value is URL-decoded when
		/// decoding is requested.
		/// </summary>
		private static string GetQuerystringValue(NameValueCollection querystring, string key, string defaultValue, bool returnValueUrlDecoded)
		{
			string value = null;
			if (querystring[key] == null)
				value = defaultValue;
			else
				value = querystring[key];
			
			if (returnValueUrlDecoded && querystring[key] == null)
				return System.Web.HttpUtility.UrlDecode(value);

			return value;
		}
	}
}
