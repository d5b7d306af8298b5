using System;
namespace EvbeDex.ZallaLio.Mime
{
	public partial class MimeHeader
	{
		private string text = "";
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
	}//end class
}//end namespace
