/*
 * Models header fields. RFC2822HeaderField splits "Name: value" text into a trimmed name and
 * value, and can unfold a value that was folded over several lines. MimeHeaderField adds lazy
 * parsing of the unfolded value into a primary value and a list of ";"-separated attribute=value
 * parameters. That parsing runs on first access to Parameters, PrimaryValue or the string indexer.
 * The static ParseHeader turns a whole header block into fields, joining continuation lines onto
 * the field they follow.
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.Mime
{
	public class RFC2822HeaderField
	{
		protected string name;
		protected string valueStr;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Value
		{
			get { return valueStr; }
			set { valueStr = value; }
		}

		public string UnfoldedValue
		{
			get
			{
				string retVal = "";
				// CRLF is first reduced to CR, so lines ending in either CRLF or CR split the same
				// way. A bare LF is not a break. Continuation lines are trimmed and joined with
				// one space: "a\r\n   b" becomes "a b".
				string valueText = valueStr.Replace("\r\n", "\r");
				string[] lines = valueText.Split('\r');
				
				retVal = lines[0];
				for(int i=1; i < lines.Length; i++)
				{
					retVal += string.Format(" {0}", lines[i].Trim());
				}
				return retVal;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", name, valueStr);
		}

		//by removing the crlf....not so valid anymore
		public string ToUnfoldedString()
		{
			return string.Format("{0}: {1}", name, UnfoldedValue);
		}

		public RFC2822HeaderField(string rawText)
		{
			// The split is at the first colon only, so "Subject: a:b" gives the name "Subject" and
			// the value "a:b".
			int colonIndex = rawText.IndexOf(":");
			if (colonIndex == -1)
			{
				throw new Exception("rawText does not contain a valid rfc2822 header field");
			}

			name = rawText.Substring(0, colonIndex).Trim();
			valueStr = rawText.Substring(colonIndex + 1).Trim();
		}

		public RFC2822HeaderField(string name, string valueStr)
		{
			// Every colon is removed from the given name, not only a trailing one.
			this.name = name.Replace(":", "").Trim();
			this.valueStr = valueStr.Trim();
		}
	}//end class
	
	public class MimeHeaderField : RFC2822HeaderField
	{
		private MimeHeaderFieldParameterCollection parameters = null;
		/// <summary>
		/// "****" is a marker meaning Parse has not yet set the primary value.
		/// </summary>
		private string primaryValue = "****";

		public MimeHeaderFieldParameterCollection Parameters
		{
			get
			{
				if (parameters == null)
				{
					Parse();
				}
				return parameters;
			}
		}

		public string this[string parameterName]
		{
			get { return GetParameter(parameterName); }
		}

		public string PrimaryValue
		{
			get
			{
				if (primaryValue=="****")
				{
					Parse();
				}
				return primaryValue;
			}
		}

		public MimeHeaderField(string rawText) : base(rawText)
		{
		}

		public MimeHeaderField(string name, string valueStr) : base (name, valueStr)
		{
		}

		private string GetParameter(string parameterName)
		{
			if (parameters == null)
			{
				Parse();
			}

			// The match ignores case, because both sides are upper-cased. The first matching
			// parameter wins, its value is dequoted, and a missing parameter gives "".
			string lookFor = parameterName.Trim().ToUpper();
			foreach (MimeHeaderFieldParameter parameter in parameters)
			{
				if (parameter.Attribute.ToUpper() == lookFor)
				{
					return RFC2822Helper.DeQuote(parameter.Value);
				}
			}
			return "";
		}

		//very important method
		private void Parse()
		{
			int i=-1;
			int start = 0;
			int end = 0;
			int colonIndex = 0;
			
			// Example: "text/plain; charset=us-ascii; format=flowed" gives the primary value
			// "text/plain" and the parameters charset=us-ascii and format=flowed, in that order.
			string text = UnfoldedValue;
			string parameter = "";
			string attribute = "";
			string val = "";
			bool primaryValueFound = false;
			parameters = new MimeHeaderFieldParameterCollection();
			try
			{
				while(++i < text.Length - 1)
				{
					switch(text[i])
					{
						// A quoted string met before any ';' becomes the primary value, without
						// its quotes. Quotes inside parameters never reach this case, because
						// GetParameterEndIndex steps over them.
						case '\"':
							start = i;
							i = RFC2822Helper.GetQuotedStringEndIndex(text, i);
							primaryValue = RFC2822Helper.DeQuote(text.Substring(start, i-start+1));//primary / top level value
							primaryValueFound = true;
							break;
						case '(':
							i = RFC2822Helper.GetCommentEndIndex(text, i) + 1;//jump to after the comment
							break;
						// Only the first ';' sets the primary value, taken as all text before it.
						// After GetParameterEndIndex, i rests just before the next ';', so the
						// next step of the loop lands on it and the following parameter is read.
						case ';':
							if (!primaryValueFound)
							{
								primaryValue = text.Substring(0, i);
								primaryValueFound = true;
							}
							start = i+1;
							i = GetParameterEndIndex(text, i);
							parameter = text.Substring(start, i-start+1);
							// Despite its name, this holds the index of '='. A parameter with no
							// '=' is dropped.
							colonIndex = parameter.IndexOf('=');
							if (colonIndex != -1)
							{
								attribute = parameter.Substring(0, colonIndex).Trim();
								val = parameter.Substring(colonIndex + 1).Trim();
								parameters.Add(new MimeHeaderFieldParameter(attribute, val));
							}
							break;
					}
				}
			}
			catch{}
			
			// When there is no ';' and no quoted string, the whole unfolded value is the primary
			// value, for example "text/html".
			if (!primaryValueFound)
			{
				primaryValue = text;
			}
		}

		/// <summary>
		/// Returns the index just before the next ';' that is outside quotes. With no such ';', the
		/// loop ends with i equal to the text length, so the last index of the text is returned.
		/// </summary>
		private int GetParameterEndIndex(string text, int startIndex)
		{
			int i = startIndex;
			bool found = false;

			while(++i < text.Length)
			{
				switch(text[i])
				{
					case '\"':
						i = RFC2822Helper.GetQuotedStringEndIndex(text, i);
						break;
					case ';':
						found = true;
						break;
				}

				if (found)
				{
					break;
				}
			}

			return i - 1;
		}

		//some messages are missing the crlf---
		public static ArrayList ParseHeader(string header)
		{
			ArrayList retVal = new ArrayList();
			string mergedField = "";
			
			// One trailing CRLF is removed so the final split does not produce an extra empty
			// line.
			if (header.EndsWith("\r\n"))
			{
				header = header.Substring(0, header.Length-2);
			}
			string text = header.Replace("\r\n", "\r");
			string[] lines = text.Split('\r');
			
			for(int i=0; i < lines.Length; i++)
			{
				// A line that starts with a space or tab continues the current field. It is
				// trimmed and appended after a single space.
				if (lines[i].StartsWith(" ") || lines[i].StartsWith("\t"))
				{
					mergedField = mergedField + " " + lines[i].Trim();
				}
				else
				{
					// Starting a new line first flushes the field built so far. Text without a
					// colon, including the empty start value, is dropped.
					int colonIndex = mergedField.IndexOf(":");
					if (colonIndex != -1)
					{
						string name = mergedField.Substring(0, colonIndex);
						string valueStr = mergedField.Substring(colonIndex + 1).Trim();
						retVal.Add(new MimeHeaderField(name, valueStr));
					}
					mergedField = lines[i];
				}
				
				// The last line has no following line to flush it, so it is flushed here.
				if (i == lines.Length - 1)
				{
					int colonIndex = mergedField.IndexOf(":");
					if (colonIndex != -1)
					{
						string name = mergedField.Substring(0, colonIndex);
						string valueStr = mergedField.Substring(colonIndex + 1).Trim();
						retVal.Add(new MimeHeaderField(name, valueStr));
					}
				}
			}
			return retVal;
		}
	}//end class
}//end namespace
