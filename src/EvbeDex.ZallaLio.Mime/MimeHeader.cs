/*
 * Parses a MIME header block lazily. The raw text is kept as given, and it is split into fields
 * with a content type and subtype derived only on first use of ContentType, ContentSubtype, Fields
 * or a field lookup. Parse rebuilds the field collection on each call. It falls back to the
 * constructor's default type and subtype when Content-Type is missing or is not of the form
 * type/subtype.
 */
using System;
namespace EvbeDex.ZallaLio.Mime
{
	public partial class MimeHeader
	{
		private string text = "";
		/// <summary>
		/// "****" marks the value as not yet parsed; Parse overwrites it with either the default or
		/// the parsed type.
		/// </summary>
		private string contentType = "****";
		private string contentSubtype = "****";
		private MimeHeaderFieldCollection fields = null;
		private string defaultType = "text";
		private string defaultSubtype = "plain";

		public string ContentType
		{
			get
			{
				if (contentType=="****")
				{
					Parse();
				}
				return contentType;
			}
		}

		public string ContentSubtype
		{
			get
			{
				if (contentSubtype=="****")
				{
					Parse();
				}
				return contentSubtype;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
		}

		public MimeHeaderField this[string fieldName]
		{
			get { return GetField(fieldName); }
		}

		public MimeHeaderFieldCollection Fields
		{
			get
			{
				if (fields == null)
				{
					Parse();
				}
				return fields;
			}
		}

		public MimeHeader(ref string text, string defaultType, string defaultSubtype)
		{
			this.text = text;
			this.defaultType = defaultType;
			this.defaultSubtype = defaultSubtype;
		}

		private MimeHeaderField GetField(string fieldName)
		{
			if (fields == null)
			{
				Parse();
			}

			// Lookup ignores colons, surrounding space and case, so "content-type: " and
			// "Content-Type" both become "CONTENT-TYPE"; the first matching field wins, and null
			// means none.
			string lookFor = fieldName.Replace(":", "").Trim().ToUpper();
			foreach (MimeHeaderField field in fields)
			{
				if (field.Name.ToUpper() == lookFor)
				{
					return field;
				}
			}
			return null;
		}

		// The fields as they now stand, one a line; the caller ends the header (ActiveSync's SendMail).
		public override string ToString()
		{
			string header = "";
			foreach (MimeHeaderField field in Fields)
				header += (header.Length > 0 ? "\r\n" : "") + field;
			return header;
		}

		private void Parse()
		{
			fields = new MimeHeaderFieldCollection();
			contentType = defaultType;
			contentSubtype = defaultSubtype;

			foreach (MimeHeaderField field in MimeHeaderField.ParseHeader(text))
			{
				fields.Add(field);
			}

			MimeHeaderField typeField = GetField("Content-Type");
			if (typeField != null)
			{
				// "text/html" gives text and html, while "text" or "a/b/c" leave the defaults in
				// place.
				string[] typeParts = typeField.PrimaryValue.Split('/');
				if (typeParts.Length == 2)
				{
					contentType = typeParts[0];
					contentSubtype = typeParts[1];
				}
			}
		}
	}//end class
}//end namespace
