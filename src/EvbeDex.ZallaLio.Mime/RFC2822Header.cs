/*
 * Holds raw header text and parses it lazily, on first use of Fields, TraceFields, ReturnPath,
 * SendersIP, GetField or the indexer. Parse joins continuation lines to their field and sorts the
 * fields into one Return-Path field, the Received trace fields, and a collection of all other
 * fields. Changes made through SetField or the collection set isDirty, and ToString and Size then
 * rebuild the text from the parsed parts. RebuildHeader reads traceFields and fields, so it relies
 * on Parse having run; both routes that set isDirty exist only after parsing.
 */
using System;
using System.Collections;
using EvbeDex.ZallaLio.Mime;

namespace EvbeDex.ZallaLio.Mime
{
	public partial class RFC2822Header 
	{
		private string text;
		private RFC2822HeaderFieldCollection fields = null;
		private RFC2822HeaderField[] traceFields = null;
		private RFC2822HeaderField returnPathField = null;
		/// <summary>
		/// "****" means "not parsed yet". The extract methods set "" when nothing is found, so a
		/// missing value does not cause a second parse.
		/// </summary>
		private string returnPath = "****";
		private string sendersIp = "****";
		private int size;

		private bool isDirty = false;

		
		//INSTANCE INITIALIZATION
		public RFC2822Header(string text)
		{
			this.text = text;
			// Size counts characters, not encoded bytes.
			size = text.Length;
		}


        public RFC2822HeaderFieldCollection Fields
        {
            get
            {
                if (fields == null)
                    Parse();

                return fields;
            }
        }
		public string this[string fieldName]
		{
			get
			{
				RFC2822HeaderField field = GetField(fieldName);
				if(field != null)
					return field.UnfoldedValue;
				// A missing field reads as "", the same as a field with an empty value.
				return "";
			}
			set
			{
				SetField(fieldName, value);
			}
		}
		/// <summary>
		/// The Received fields, newest first.
		/// </summary>
		public RFC2822HeaderField[] TraceFields
		{
			get
			{
				if(traceFields == null)
					Parse();

				return traceFields;
			}
		}
		public string ReturnPath
		{
			get
			{
				if(returnPath == "****")
					Parse();

				return returnPath;
			}
		}
		public string SendersIP
		{
			get
			{
				if(sendersIp == "****")
					Parse();

				return sendersIp;
			}
		}

		private string[] Lines
		{
			// Each line keeps its line break, so a folded field keeps its folding.
			get { return System.Text.RegularExpressions.Regex.Split(text, "(?<=\n)"); }
		}

		public int Size
		{
			get
			{
				if (isDirty)
					RebuildHeader();

				return size;
			}
		}

		public override string ToString()
		{
			if(isDirty)
				RebuildHeader();

			return text;
		}

		private void RebuildHeader()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Output order is Return-Path, then the Received fields in stored order, then all
			// other fields, each followed by CRLF. A blank line closes the header.
			if(returnPathField != null)
				sb.AppendFormat("{0}\r\n", returnPathField);
			foreach(RFC2822HeaderField f in traceFields)
				sb.AppendFormat("{0}\r\n", f.ToString());
			foreach(RFC2822HeaderField f in fields)
				sb.AppendFormat("{0}\r\n", f.ToString());
			sb.Append("\r\n");

			text = sb.ToString();
			size = text.Length;
			isDirty = false;
		}

		private void Parse()
		{
			ArrayList fieldList = new ArrayList();
			string[] lines = Lines;
			string tmpLine = "", fieldLine = "";
			int lineCounter = 0;
	
			while(lineCounter < lines.Length)
			{
				tmpLine = lines[lineCounter++];
				// A line starting with a space or tab continues the current field. A line with ':'
				// after its first character flushes the pending field and starts a new one. Any
				// other line, such as the blank line that ends the header, flushes the pending
				// field and clears it.
				if(tmpLine.StartsWith(" ") || tmpLine.StartsWith("\t"))
				{
					fieldLine += tmpLine;
				}
				else if(tmpLine.IndexOf(":") > 0)
				{
					if(fieldLine.Length > 0 && fieldLine.IndexOf(":") > 0)
						fieldList.Add(new RFC2822HeaderField(fieldLine));
					fieldLine = tmpLine;
				}
				else
				{
					if(fieldLine.Length > 0 && fieldLine.IndexOf(":") > 0)
						fieldList.Add(new RFC2822HeaderField(fieldLine));
					fieldLine = "";
				}
			}

			ProcessParsedFields(fieldList);
		}
		private void ProcessParsedFields(ArrayList fieldList)
		{
			ArrayList rcvdFieldList = new ArrayList();
			fields = new RFC2822HeaderFieldCollection();

			foreach(RFC2822HeaderField f in fieldList)
			{
				// IsInterned returns null for names that are not interned, and null falls to
				// default. The two literals are interned, so matching names compare equal. If
				// there are several Return-Path fields, the last one wins.
				switch(String.IsInterned(f.Name.ToUpper()))
				{
					case "RETURN-PATH":
						returnPathField = f;
						break;
					case "RECEIVED":
						rcvdFieldList.Add(f);
						break;
					default:
						fields.Add(f);
						break;
				}
			}

			// The handler is hooked only after filling, so the Adds above do not mark the header
			// dirty.
			fields.collectionModifiedEvent += new FieldCollectionModifiedDelegate(FieldCollectionModified);
			traceFields = (RFC2822HeaderField[])rcvdFieldList.ToArray(typeof(RFC2822HeaderField));
			ExtractSendersIp();
			ExtractReturnPath();
		}
		public RFC2822HeaderField GetField(string fieldName)
		{
			if(fields == null)
				Parse();

			// "subject:" finds "Subject" because colons and spaces are removed and case is
			// ignored. Only the general fields are searched; Return-Path and Received are not.
			fieldName = fieldName.Replace(":", "").Trim().ToUpper();
			foreach(RFC2822HeaderField field in fields)
				if(fieldName == field.Name.ToUpper())
					return field;

			return null;
		}
		private void SetField(string fieldName, string newValue)
		{
			if(fields == null)
				Parse();
			
			bool addField = true;
			fieldName = fieldName.Replace(":", "").Trim();
			if(fieldName.ToUpper() == "RETURN-PATH" && returnPathField != null)
			{
				returnPathField.Value = newValue;
				addField = false;
				ExtractReturnPath();
			}
			else if(fieldName.ToUpper() == "RECEIVED" && traceFields.Length > 0)
			{
				// Only the newest trace field is changed.
				traceFields[0].Value = newValue;
				addField = false;
				ExtractSendersIp();
			}
			foreach(RFC2822HeaderField field in fields)
			{
				if(fieldName.ToUpper() == field.Name.ToUpper())
				{
					// Only the first field with a matching name is changed. When none matches, a
					// new field is appended.
					field.Value = newValue;
					addField = false;
					break;
				}
			}
			if(addField)
				fields.Add(new RFC2822HeaderField(fieldName, newValue));

			isDirty = true;
		}
		private void FieldCollectionModified()
		{
			isDirty = true;
		}

		private void ExtractSendersIp()
		{
			sendersIp = "";
			if(traceFields.Length == 0)
				return;

			int start, end;
			string t = traceFields[0].ToUnfoldedString();
			start = t.IndexOf('[',0);
			end = t.IndexOf(']',(start == -1)?0:start);
			if(start != -1 && end > start+1)
			{
				sendersIp = t.Substring(start+1,end-start-1);
				string[] octets = sendersIp.Split('.');
				if(octets.Length != 4)
					sendersIp = "";
			}
		}
		/// <summary>
		/// The address of the first Received line that is not one of the given ranges (the
		/// server's own gateways), or "" when there is none.
		/// </summary>
		public string GetSendersIP(EvbeDex.ZallaLio.MailStore.IPRange[] skipIPs)
		{
			// Unlike ExtractSendersIp, this checks every Received field, newest first. With an
			// empty skipIPs, it returns the newest well-formed address.
			if(traceFields == null)
				Parse();

			foreach(RFC2822HeaderField traceField in traceFields)
			{
				string t = traceField.ToUnfoldedString();
				int start = t.IndexOf('[');
				int end = t.IndexOf(']', (start == -1)?0:start);
				if(start == -1 || end <= start+1)
					continue;

				string ip = t.Substring(start+1, end-start-1);
				if(ip.Split('.').Length != 4)
					continue;

				bool skip = false;
				foreach(EvbeDex.ZallaLio.MailStore.IPRange range in skipIPs)
					skip = skip || range.CheckIP(ip);
				if(!skip)
					return ip;
			}
			return "";
		}
		private void ExtractReturnPath()
		{
			returnPath = "";
			if(returnPathField == null)
				return;

			int start, end;
			string t = returnPathField.ToUnfoldedString();
			start = t.IndexOf('<');
			// The path is the text between the first '<' and the next '>'. "<>" gives "".
			end = t.IndexOf('>', (start == -1)?0:start);
			if(start != -1 && end > start+1)
			{
				returnPath = t.Substring(start+1,end-start-1);
			}
		}
	}
}
