/*
 * Models one node of a parsed MIME message: its header, its child parts, and where it lies in the
 * source file as both byte offsets and line ranges, all set from outside through the properties.
 * Parts form a tree through Parts and Parent. GetLinearPartList flattens that tree in depth-first
 * order so that a part can be addressed by a single index, as MimeReader.GetPart does.
 * MimePartCollection is a typed wrapper over CollectionBase that holds the children.
 */
using System;
using System.Collections;
using System.Text;

namespace EvbeDex.ZallaLio.Mime
{
	public class MimePartCollection : CollectionBase
	{
		public int Add(MimePart part)
		{
			return List.Add(part);
		}

		public void Insert(int index, MimePart part)
		{
			List.Insert(index, part);
		}

		public void Remove(MimePart part)
		{
			List.Remove(part);
		}

		public bool Contains(MimePart part)
		{
			return List.Contains(part);
		}

		public int IndexOf(MimePart part)
		{
			return List.IndexOf(part);
		}

		public void CopyTo(MimePart[] array, int index)
		{
			((ICollection)List).CopyTo(array, index);
		}

		public MimePart this[int index]
		{
			get { return (MimePart)List[index]; }
			set { List[index] = value; }
		}
	}//end class
	
	public class MimePart
	{
		/// <summary>
		/// Created empty along with the part, so Parts is never null and a leaf has zero children.
		/// </summary>
		private MimePartCollection parts = new MimePartCollection();
		private MimeHeader header = null;
		private int headerStartFilePosition = 0;
		private int bodyStartFilePosition = 0;
		private int bodyLineCount = 0;
		private int bodyLineStart = 0;
		private int size = 0;
		private int partID = 0;
		private int lineStart = 0;
		private int lineCount = 0;

		private MimePart parent = null;

		public MimeHeader Header
		{
			get { return header; }
			set { header = value; }
		}

		public MimePartCollection Parts
		{
			get { return parts; }
		}

		public MimePart Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public int HeaderStartFilePosition
		{
			get { return headerStartFilePosition; }
			set { headerStartFilePosition = value; }
		}

		public int BodyStartFilePosition
		{
			get { return bodyStartFilePosition; }
			set { bodyStartFilePosition = value; }
		}

		public int BodySize
		{
			// Size counts from the header start, so the body length is the part's end minus the
			// body start: a header at byte 100, a size of 500 and a body at byte 160 give 100 +
			// 500 - 160 = 440.
			get { return headerStartFilePosition + size - bodyStartFilePosition; }
		}

		public int BodyLineCount
		{
			get { return bodyLineCount; }
			set { bodyLineCount = value; }
		}

		public int BodyLineStart
		{
			get { return bodyLineStart; }
			set { bodyLineStart = value; }
		}
  
		public int LineCount
		{
			get { return lineCount; }
			set { lineCount = value; }
		}

		public int LineStart
		{
			get { return lineStart; }
			set { lineStart = value; }
		}

		public int Size
		{
			get { return size; }
			set { size = value; }
		}

		public int PartID
		{
			get { return partID; }
			set { partID = value; }
		}

		public MimePart()
		{
		}

		/// <summary>
		/// A text/plain body of the message, not an attachment: no "attachment" disposition and no file name.
		/// </summary>
		public bool IsPrimaryPlainTextPart
		{
			get { return IsPrimaryTextPart("plain"); }
		}

		/// <summary>
		/// A text/html body of the message, not an attachment: no "attachment" disposition and no file name.
		/// </summary>
		public bool IsPrimaryHtmlPart
		{
			get { return IsPrimaryTextPart("html"); }
		}

		private bool IsPrimaryTextPart(string subtype)
		{
			// Type and subtype compare case-insensitively; a text part counts as primary when it
			// has no Content-Disposition, or one such as "inline" without a filename parameter.
			if (Header.ContentType.ToLower() != "text" || Header.ContentSubtype.ToLower() != subtype)
			{
				return false;
			}
			MimeHeaderField disposition = Header["Content-Disposition"];
			return disposition == null || (disposition.PrimaryValue.ToLower() != "attachment" && disposition["filename"].Length == 0);
		}

		public void AddPart(MimePart subPart)
		{
			parts.Add(subPart);
		}

		public override string ToString()
		{
			string childCountInfo = "";
			if (parts.Count > 0)
			{
				childCountInfo = string.Format(" has {0} parts", parts.Count);
			}
			// Placeholder {11} adds the child count after the type, and only when there are
			// children.
			return string.Format(
				"{0}. {1}/{2}{11}\r\n" +
				"{3} bytes starting at byte {4}\r\nBody is {5} bytes starting at byte {6}\r\n" +
				"{7} lines starting at line {8}\r\nBody is {9} lines starting at line {10}",
				partID, Header.ContentType, Header.ContentSubtype, size, headerStartFilePosition, BodySize, bodyStartFilePosition, lineCount, lineStart, bodyLineCount, bodyLineStart, childCountInfo);
		}

		public string ToString(string indent)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0}id: {5}\r\n{0}start, end index: {1}, {2}\r\n{0}type: {3}\r\n{0}sub type: {4}\r\n", indent, bodyLineStart, bodyLineStart+bodyLineCount, header.ContentType, header.ContentSubtype, partID);
			
			string retVal = sb.ToString();
			// Drops the final "\r\n" left by the format string, so the text ends on the sub type
			// line.
			return retVal.Substring(0, retVal.Length-2);
		}
				
		//just to get a linear array.  needed since multiple mails could be contained in one body part
		//which would cause another block to be written if we doing the sub parts recursively
		public static ArrayList GetLinearPartList(MimePart rootPart)
		{
			ArrayList partList = new ArrayList();
			UnfoldParts(rootPart, partList);
			return partList;
		}
		
		/// <summary>
		/// Pre-order walk: a part is added before its children, so the root is index 0; a root with
		/// children A (holding A1) and B yields root, A, A1, B.
		/// </summary>
		private static void UnfoldParts(MimePart messagePart, ArrayList partList)
		{
			partList.Add(messagePart);
			foreach(MimePart subPart in messagePart.parts)
			{
				UnfoldParts(subPart, partList);
			}
		}
	}//end class
}//end namespace
