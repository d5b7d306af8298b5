/*
 * Holds the raw header text of one MIME part and parses it lazily into its Content-* fields and a
 * content type and subtype. ContentType, ContentSubtype, Fields and the indexer each call Parse on
 * first use, and Parse rebuilds all of that state. Unfolded header fields whose names start with
 * "content-" are kept and all others are dropped. The type and subtype come from the first
 * Content-Type field, or else from the defaults given to the constructor.
 */
using System;
using System.Text;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Content header of a MIME part.
	/// </summary>
	public class MimeHeader
	{
		private string text						=	"";
		private MimeHeaderFieldCollection fields;
		/// <summary>
		/// "****" marks the type as not yet parsed; Parse always replaces it with the default or
		/// the parsed value.
		/// </summary>
		private string contentType				=	"****";
		private string contentSubtype			=	"****";
		private string defaultType				=	"text";
		private string defaultSubtype			=	"plain";
		
		public MimeHeader(ref string text, string defaultType, string defaultSubtype)
		{
			this.text = text;
			this.defaultType = defaultType;
			this.defaultSubtype = defaultSubtype;
		}

		public string ContentType
		{
			get
			{
				if (this.contentType == "****")
					Parse();
				return this.contentType;
			}
		}
		
		public string ContentSubtype
		{
			get
			{
				if (this.contentSubtype == "****")
					Parse();
				return this.contentSubtype;
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
		}

		public MimeHeaderField this[string fieldName]
		{
			get
			{
				return GetField(fieldName);
			}
		}

		public MimeHeaderFieldCollection Fields
		{
			get
			{
				if (fields == null)
					Parse();
				return fields;
			}
		}

		private MimeHeaderField GetField(string fieldName)
		{
			if (this.fields == null)
				Parse();
			// Lookup ignores case and colons, so "content-type:" and "Content-Type" both match.
			// The first match is returned, or null if none.
			string searchField = fieldName.Replace(":", "").Trim().ToUpperInvariant();
			foreach (MimeHeaderField testField in this.fields)
			{
				if (testField.Name.ToUpperInvariant() == searchField)
					return testField;
			}
			return null;
		}
		
		private void Parse()
		{
			this.fields = new MimeHeaderFieldCollection();
			string[] lines = null;
			string line = "";
			string fieldValue = "";
			int i = 0;
			StringBuilder sb = new StringBuilder();

			this.contentType = this.defaultType;
			this.contentSubtype = this.defaultSubtype;

			//Reparse lines
			lines = this.text.Replace("\n", "").Split((char)13);
			while (i < lines.Length)
			{
				line = lines[i++];
				//if it starts with a space or tab then it's preceeding line is 'folded' into this one
				if (line.StartsWith(" ") || line.StartsWith("\t"))
				{
					sb.AppendFormat("{0}\r\n", line);
					continue;
				}
				else if (line.IndexOf(":") > 0)
				{
					//store stuff from this field, then create a new field
					fieldValue = sb.ToString();
					if (fieldValue.Length > 0)
					{
						if (fieldValue.ToLowerInvariant().StartsWith("content-"))
						{
							this.fields.Add(new MimeHeaderField(fieldValue));
						}
					}
					sb.Length = 0;
					sb.AppendFormat("{0}\r\n", line);
					continue;
				}
				else
				{
					//store stuff from this field
					fieldValue = sb.ToString();
					// A line without a colon, such as a blank one, ends the current field.
					// Indented lines after it build a colon-less buffer that is later discarded.
					if (fieldValue.Length > 0)
					{
						if (fieldValue.IndexOf(":") > 0)
						{
							if (fieldValue.ToLowerInvariant().StartsWith("content-"))
							{
								this.fields.Add(new MimeHeaderField(fieldValue));
							}
						}
					}
					sb.Length = 0;
					continue;
				}
			}
			
			//store stuff from the last field
			fieldValue = sb.ToString();
			// Flushes the field still buffered when the lines run out.
			if (fieldValue.Length > 0 && fieldValue.IndexOf(":") > 0)
			{
				if (fieldValue.ToLowerInvariant().StartsWith("content-"))
				{
					this.fields.Add(new MimeHeaderField(fieldValue));
				}
			}
			sb.Length = 0;

			foreach (MimeHeaderField mimeField in this.fields)
			{
				if (mimeField.Name.ToUpperInvariant() == "CONTENT-TYPE")
				{
					// "text/html" gives "text" and "html". A value without exactly one slash
					// leaves the defaults in place.
					string[] foo = mimeField.PrimaryValue.Split((char)'/');
					if (foo.Length != 2)
						break;
					contentType = foo[0];
					contentSubtype = foo[1];
					break;
				}
			}
		}
	}
}
