/*
 * Holds one attribute=value pair of a header field. The single-string constructor splits on every
 * '=' and throws unless there are exactly two pieces, so "a=b=c" is rejected.
 * MimeHeaderField.Parse instead uses the two-string constructor, splitting at the first '='.
 */
using System;

namespace EvbeDex.ZallaLio.Mime
{
	public class MimeHeaderFieldParameter
	{
		private string attribute = "";
		private string val = "";

		public string Attribute
		{
			get { return attribute; }
			set { attribute = value; }
		}

		public string Value
		{
			get { return val; }
			set { val = value; }
		}

		public MimeHeaderFieldParameter(string attribute, string val)
		{
			this.attribute = attribute;
			this.val = val;
		}

		public MimeHeaderFieldParameter(string rawParameter)
		{
			string[] pair = rawParameter.Split('=');
			if (pair.Length != 2)
			{
				throw  new Exception("malformed mime header field parameter");
			}
			attribute = pair[0].Trim();
			val = pair[1].Trim();
		}
	}//end class
}//end namespace
