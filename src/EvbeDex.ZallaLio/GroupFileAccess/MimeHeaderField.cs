/*
 * Parses RFC 2822 style header fields into a name and a value, joins folded continuation lines,
 * and splits MIME field values into a primary value plus attribute=value parameters. ParseHeader
 * cuts a raw header block into MimeHeaderField objects. Each field parses its value lazily, the
 * first time Parameters, PrimaryValue or the string indexer is read, and keeps the results in its
 * own state. MimeHeaderFieldCollection is a typed wrapper over CollectionBase that only casts to
 * and from MimeHeaderField.
 */
using System;
using System.Collections;
using System.Text;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	public class MimeHeaderFieldCollection : System.Collections.CollectionBase 
	{
		public int Add(MimeHeaderField part)
		{
			return List.Add(part);
		}

		public void Insert(int index, MimeHeaderField part)
		{
			List.Insert(index, part);
		}

		public void Remove(MimeHeaderField part)
		{
			List.Remove(part);
		}

		public bool Contains(MimeHeaderField part)
		{
			return List.Contains(part);
		}

		public int IndexOf(MimeHeaderField part)
		{
			return List.IndexOf(part);
		}

		public void CopyTo(MimeHeaderField[] array, int index)
		{
			List.CopyTo(array, index);
		}

		public MimeHeaderField this[int index]
		{
			get { return (MimeHeaderField)List[index]; }
			set { List[index] = value; }
		}
	}

	public class RFC2822HeaderField
	{
		protected string name = "";

		public string Name
		{
			get{ return name; }
			set { name = value; }
		}

		protected string valueStr = "";

		public string Value
		{
			get{ return valueStr; }
			set { valueStr = value; }
		}

		/// <summary>
		/// Turns CRLF into CR and splits on CR, so a lone CR also starts a new line. The first line
		/// is kept as is, and each later line is trimmed and joined with one space; "a\r\n   b"
		/// gives "a b".
		/// </summary>
		public string UnfoldedValue
		{
			get
			{
				StringBuilder tmpBuilder = new StringBuilder();

				string[] valueLines = valueStr.Replace("\r\n", "\r").Split('\r');
                tmpBuilder.Append(valueLines[0]);
				for (int i = 1; i < valueLines.Length; i++)
				{
                    tmpBuilder.AppendFormat(" {0}", valueLines[i].Trim());
				}

				return tmpBuilder.ToString();
			}
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", name, valueStr);
		}

		public string ToUnfoldedString()
		{
			return string.Format("{0}: {1}", name, UnfoldedValue);
		}

		/// <summary>
		/// Splits at the first colon only, so later colons stay in the value: "Subject: Re: x"
		/// gives name "Subject" and value "Re: x". Input with no colon throws.
		/// </summary>
		public RFC2822HeaderField(string rawText)
		{
			int colonIndex = rawText.IndexOf(":");
			if (colonIndex == -1)
				throw new Exception("rawText does not contain a valid rfc2822 header field");

			name = rawText.Substring(0, colonIndex).Trim();
			valueStr = rawText.Substring(colonIndex + 1).Trim();
		}

		public RFC2822HeaderField(string name, string valueStr)
		{
			// Strips every colon from the name, not only a trailing one, and trims both parts.
			this.name = name.Replace(":", "").Trim();
			this.valueStr = valueStr.Trim();
		}
	}

	public class MimeHeaderField : RFC2822HeaderField
	{
		private MimeHeaderFieldParameterCollection parameters = null;

		public MimeHeaderFieldParameterCollection Parameters
		{
			get 
			{
				if (parameters == null)
					Parse();
				return parameters; 
			}
		}

		public string this[string parameterName]
		{
			get{ return GetParameter(parameterName); }
		}

		/// <summary>
		/// The sentinel marks "not parsed yet". Parse runs again on every read while the stored
		/// value still equals it.
		/// </summary>
		private string primaryValue = "****";

		public string PrimaryValue
		{
			get
			{
				if (primaryValue == "****")
				{
					Parse();
				}
				return primaryValue;
			}
		}


		public MimeHeaderField(string rawText) : base(rawText)
		{
		}

		public MimeHeaderField(string name, string valueStr) : base(name, valueStr)
		{
		}

		/// <summary>
		/// Matches the trimmed name against each attribute without regard to case and returns the
		/// dequoted value of the first match. Returns "" when nothing matches.
		/// </summary>
		private string GetParameter(string parameterName)
		{
			if (parameters == null)
				Parse();

			string parameterNameUpper = parameterName.Trim().ToUpperInvariant();
			foreach (MimeHeaderFieldParameter parameter in parameters)
			{
                if (parameter.Attribute.ToUpperInvariant() == parameterNameUpper)
					return RFC2822Helper.DeQuote(parameter.Value);
			}
			
			return "";
		}

		/// <summary>
		/// Rebuilds the parameter list and sets the primary value from the unfolded value. Example
		/// "text/plain; charset=\"utf-8\"; format=flowed": the first ';' makes "text/plain" the
		/// primary value, then GetParameterEndIndex cuts " charset=\"utf-8\"" and " format=flowed".
		/// Each piece is split at its first '=', and the quotes are kept until GetParameter
		/// dequotes them.
		/// </summary>
		private void Parse()
		{
			int parsePos = -1;
			int lastStartIndex = 0;

			// Just parse this into it's primary value and a parameter list

			int tmpInt = 0;
			string attribute = "";
			string param = "";
			string paramText = "";

			string unfoldedValue = UnfoldedValue;
			bool primaryValueFound = false;

			parameters = new MimeHeaderFieldParameterCollection();

			try
			{
				// The pre-increment together with Length - 1 means the final character of the
				// value is never examined here.
				while ((++parsePos) < unfoldedValue.Length - 1)
				{
					switch (unfoldedValue[parsePos])
					{
						case '"':
							lastStartIndex = parsePos;
							parsePos = RFC2822Helper.GetQuotedStringEndIndex(unfoldedValue, parsePos);
							primaryValue = RFC2822Helper.DeQuote(unfoldedValue.Substring(lastStartIndex, parsePos - lastStartIndex + 1));
							primaryValueFound = true;
							break;
						case '(':
							parsePos = RFC2822Helper.GetCommentEndIndex(unfoldedValue, parsePos) + 1;
							break;
						case ';':
							if (!primaryValueFound)
							{
								// The primary value is the untrimmed text before the first ';',
								// unless a quoted string found earlier has already set it.
								primaryValue = unfoldedValue.Substring(0, parsePos);
								primaryValueFound = true;
							}

							lastStartIndex = parsePos + 1;
							parsePos = GetParameterEndIndex(unfoldedValue, parsePos);
							paramText = unfoldedValue.Substring(lastStartIndex, parsePos - lastStartIndex + 1);
							tmpInt = paramText.IndexOf('=');
							// Parameter text without '=' is dropped.
							if (tmpInt != -1)
							{
								attribute = paramText.Substring(0, tmpInt).Trim();
								param = paramText.Substring(tmpInt + 1).Trim();
								parameters.Add(new MimeHeaderFieldParameter(attribute, param));
							}
							break;
					}
				}
			}
			catch{}

			// No params, just a primary value
			if (!primaryValueFound)
			{
				primaryValue = unfoldedValue;
			}
		}

		/// <summary>
		/// Returns the index of the parameter's last character: one before the next ';' outside
		/// quotes, or the last index of the text. Semicolons inside quoted strings are skipped.
		/// </summary>
		private int GetParameterEndIndex(string text, int startIndex)
		{
			int pos = startIndex;
			bool parameterEndFound = false;
			while ((++pos) < text.Length)
			{
				switch (text[pos])
				{
					case '"':
						pos = RFC2822Helper.GetQuotedStringEndIndex(text, pos);
						break;
					case ';':
						parameterEndFound = true;
						break;
				}
				if (parameterEndFound)
					break;
			}
			return pos - 1;
		}

		/// <summary>
		/// Removes one trailing CRLF, then walks the lines. A line starting with a space or tab is
		/// appended to the current field after a single space. Any other line first emits the field
		/// gathered so far and then starts a new one. Lines without a colon, including blank ones,
		/// produce no field. The last line emits whatever is pending.
		/// </summary>
		public static ArrayList ParseHeader(string header)
		{
			ArrayList parts = new ArrayList();

			string unfoldedLine = "";
			if (header.EndsWith("\r\n"))
				header = header.Substring(0, header.Length - 2);

			string[] lines = header.Replace("\r\n", "\r").Split('\r');
			for (int a = 0; a < lines.Length; a++)
			{
				if (lines[a].StartsWith(" ") || lines[a].StartsWith("\t"))
				{
					unfoldedLine = unfoldedLine + " " + lines[a].Trim();
				}
				else
				{
					int colonIndex = unfoldedLine.IndexOf(":");
					if (colonIndex != -1)
					{
						string name = unfoldedLine.Substring(0, colonIndex);
						string value = unfoldedLine.Substring(colonIndex + 1).Trim();

						parts.Add(new MimeHeaderField(name, value));
					}

					unfoldedLine = lines[a];
				}

				if (a == lines.Length - 1)
				{
					int colonIndex = unfoldedLine.IndexOf(":");
					if (colonIndex != -1)
					{
						string name = unfoldedLine.Substring(0, colonIndex);
						string value = unfoldedLine.Substring(colonIndex + 1).Trim();

						parts.Add(new MimeHeaderField(name, value));
					}
				}
			}
			return parts;
		}
	}

}
