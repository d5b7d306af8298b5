using System;
using System.Collections;
using System.Text;
using System.IO;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// A collection of message parts.
	/// <p class="revised"/>
	/// </summary>
	public class MimePartCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Adds a part to the collection.
		/// </summary>
		/// <param name="part">
		/// A part to add
		/// </param>
		/// <returns>
		/// The 0-based index of the added part.
		/// </returns>
		public int Add(MimePart part)
		{
			return List.Add(part);
		}
		
		/// <summary>
		/// Inserts a part into the collection at the specified index.
		/// </summary>
		/// <param name="index">
		/// The 0-based index of the insertion point.
		/// </param>
		/// <param name="part">
		/// The part to insert.
		/// </param>
		public void Insert(int index, MimePart part)
		{
			List.Insert(index, part);
		}
		
		/// <summary>
		/// Removes a part from the collection.
		/// </summary>
		/// <param name="part">
		/// The part to remove.
		/// </param>
		public void Remove(MimePart part)
		{
			List.Remove(part);
		}
		
		/// <summary>
		/// Tests for existence of a part in the collection.
		/// </summary>
		/// <param name="part">
		/// The part to find.
		/// </param>
		/// <returns>
		/// <b>True</b> if the item is found, otherwise <b>false</b>.
		/// </returns>
		public bool Contains(MimePart part)
		{
			return List.Contains(part);
		}
		
		/// <summary>
		/// Returns the 0-based index of the item specified.
		/// </summary>
		/// <param name="part">
		/// The part to find.
		/// </param>
		/// <returns>
		/// The 0-based index of the item or -1 if the item is not found.
		/// </returns>
		public int IndexOf(MimePart part)
		{
			return List.IndexOf(part);
		}
		
		/// <summary>
		/// Copies this instance to the specified array at 
		/// the specified index.
		/// </summary>
		/// <param name="array">The array to copy to.</param>
		/// <param name="index">The index into the array to copy to.</param>
		public void CopyTo(MimePart[] array, int index)
		{
			List.CopyTo(array, index);
		}
		
		/// <summary>
		/// Returns the part at the specified index.
		/// </summary>
		public MimePart this[int index]
		{
			get { return (MimePart)this.List[index]; }
			set { this.List[index] = value; }
		}
	}
	
	/// <summary>
	/// Contains information about a MIME part of an email message
	/// </summary>
	public class MimePart
	{
		/// <summary>The content header portion of the part</summary>
		private MimeHeader				header;
		/// <summary>Collection of child parts</summary>
		private MimePartCollection		parts				= new MimePartCollection();
		/// <summary>File position of the start of the content header</summary>
		private int						headerStartFilePosition;
		/// <summary>File position of the start of the content body</summary>
		private int						bodyStartFilePosition;
		/// <summary>Number of lines in the content body</summary>
		private int						bodyLineCount;
		/// <summary>Line the content body starts at</summary>
		private int						bodyLineStart;
		/// <summary>File size of the entire part</summary>
		private int						size;
		/// <summary>The part ID of this part</summary>
		private int						partID;
		/// <summary>The line this part starts at</summary>
		private int						lineStart;
		/// <summary>Number of lines in this part</summary>
		private int						lineCount;
		/// <summary>The parent part</summary>
		private MimePart				parent;
		
		/// <summary>
		/// Construction
		/// </summary>
		public MimePart()
		{
		}
		
		/// <summary>
		/// Get or set the mime header
		/// </summary>
		public MimeHeader Header
		{
			get {return header;}
			set {header = value;}
		}
		
		/// <summary>
		/// Get sub message parts
		/// </summary>
		public MimePartCollection Parts
		{
			get {return parts;}
		}
		
		/// <summary>
		/// Get or set parent mime part
		/// </summary>
		public MimePart Parent
		{
			get {return parent;}
			set {parent = value;}
		}
		
		/// <summary>
		/// File position of start of header
		/// </summary>
		public int HeaderStartFilePosition
		{
			get {return headerStartFilePosition;}
			set {headerStartFilePosition =  value;}
		}
		
		/// <summary>
		/// File position of start of body
		/// </summary>
		public int BodyStartFilePosition
		{
			get {return bodyStartFilePosition;}
			set {bodyStartFilePosition =  value;}
		}
		
		/// <summary>
		/// Size of body data
		/// </summary>
		public int BodySize
		{
			// The part spans size bytes from the header start, so the body is what remains after
			// the body start. For example, header at 100, size 500 and body at 160 give a body of
			// 440 bytes.
			get {return headerStartFilePosition + size - bodyStartFilePosition;}
		}
		
		/// <summary>
		/// Get or set number of body lines
		/// </summary>
		public int BodyLineCount
		{
			get {return bodyLineCount;}
			set {bodyLineCount = value;}
		}
		
		/// <summary>
		/// Get or set body line start
		/// </summary>
		public int BodyLineStart
		{
			get {return bodyLineStart;}
			set {bodyLineStart = value;}
		}
		
		/// <summary>
		/// Get or set part line count
		/// </summary>
		public int LineCount
		{
			get {return lineCount;}
			set {lineCount = value;}
		}
		
		/// <summary>
		/// Get or set part line start
		/// </summary>
		public int LineStart
		{
			get {return lineStart;}
			set {lineStart = value;}
		}
		
		/// <summary>
		/// Get or set part size
		/// </summary>
		public int Size
		{
			get {return size;}
			set {size = value;}
		}
		
		/// <summary>
		/// Get or set part ID
		/// </summary>
		public int PartID
		{
			get {return partID;}
			set {partID = value;}
		}
		
		/// <summary>
		/// Add a sub part
		/// </summary>
		/// <param name="subPart">Sub part to add</param>
		public void AddPart(MimePart subPart)
		{
			this.parts.Add(subPart);
		}
		
		/// <summary>
		/// Return string representation of this class
		/// </summary>
		/// <returns>String representation of this class</returns>
		public override string ToString()
		{
			//return a summary of this part
			string strChildSummary = "";

            // The child count is appended only when there are children, filling placeholder 11
            // after the type.
            if (parts.Count > 0)
                strChildSummary = string.Format(" has {0} parts", this.parts.Count);

			// Header must be set before this call, as ContentType is read from it directly.
			return string.Format(
								"{0}. {1}/{2}{11}\r\n{3} bytes starting at byte {4}\r\nBody is {5} bytes starting at byte {6}\r\n{7} lines starting at line {8}\r\nBody is {9} lines starting at line {10}",
								this.partID,
                                this.Header.ContentType,
								this.Header.ContentSubtype,
								this.size,
								this.headerStartFilePosition,
								this.BodySize,
								this.bodyStartFilePosition,
								this.lineCount,
								this.lineStart,
								this.bodyLineCount,
								this.bodyLineStart,
								strChildSummary);
		}
		
		/// <summary>
		/// Return display name for this part
		/// </summary>
		/// <param name="indent">Indent string</param>
		public string ToString(string indent)
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			s.AppendFormat("{0}id: {5}\r\n{0}start, end index: {1}, {2}\r\n{0}type: {3}\r\n{0}sub type: {4}\r\n",
				indent,
				this.BodyLineStart,
				this.BodyLineStart + this.BodyLineCount,
				this.Header.ContentType,
				this.Header.ContentSubtype,
				this.partID
				);
			string ret = s.ToString();
			// Every format line ends in CRLF, so cutting two characters drops only the final
			// break.
			return ret.Substring(0, ret.Length - 2);		//strip of the last "\r\n"
		}
		
		/// <summary>
		/// Get single dimension list of parts
		/// </summary>
		/// <param name="rootPart">Root part to unfold</param>
		/// <returns>ArrayList of parts</returns>
		public static System.Collections.ArrayList GetLinearPartList(MimePart rootPart)
		{
			ArrayList partList = new ArrayList();
			MimePart.UnfoldParts(rootPart, partList);
			return partList;
		}
		
		/// <summary>
		/// Recursive method for finding parts
		/// </summary>
		/// <param name="messagePart">Part to start from</param>
		/// <param name="partList">ArrayList to add parts to</param>
		private static void UnfoldParts(MimePart messagePart, ArrayList partList)
		{
			// Adding the part before its children gives a depth-first, pre-order list with the
			// root at index 0.
			partList.Add(messagePart);
			// Recursion depth equals the nesting depth of the parts.
			foreach (MimePart part in messagePart.parts)
				UnfoldParts(part, partList);
		}
		
		/// <summary>
		/// Get the text of this mime part by reading in the stream
		/// </summary>
		/// <param name="sr">The StreamReader of the .eml file</param>
		/// <returns>The text of the mime part</returns>
		public string GetText(StreamReader sr)
		{
			int nLineCount = 0;
			// Each line is assumed to be about 85 characters, which only sizes the initial buffer.
			// A body line count of zero reads one line and returns an empty string.
			StringBuilder sb = new StringBuilder(this.BodyLineCount * 85);
			string s = sr.ReadLine();
			// The null check comes first so an early end of stream stops the loop. Afterwards the
			// counter is incremented after each comparison, so at most BodyLineCount lines are
			// appended. The caller must have positioned the reader at the body's first line, since
			// this method does not seek.
			while (s != null && nLineCount++ < this.BodyLineCount)
			{
				// AppendLine uses the platform newline, which the CRLF removal in
				// GetSearchableText relies on.
				sb.AppendLine(s);
				s = sr.ReadLine();
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Gets the text of this mime part by reading in the stream. If necessary, decodes it from the encoding used in the file.
		/// This routine is less efficient than the routines that use encodings to read in the data stream.
		/// </summary>
		/// <param name="sr">The StreamReader of the .eml file</param>
		/// <returns>The text of the mime part, with line breaks removed.</returns>
		public string GetSearchableText(StreamReader sr)
		{
			string s = GetText(sr);

			//Get the character set
			string contentCharset = "iso-8859-1";
			try
			{
				// When the content-type field is missing, the indexer returns null and the
				// exception is swallowed, leaving the iso-8859-1 default. If several charset
				// parameters appear, the last one wins.
				foreach (MimeHeaderFieldParameter mhfp in this.Header["content-type"].Parameters)
				{
					if (mhfp.Attribute.EqualsInvariant("charset"))
						contentCharset = mhfp.Value.Trim('"', ' ');
				}
			}
			catch {}
			
			string contentTransferEncoding = "";
			try
			{
				// A missing transfer-encoding field leaves the empty string, so the text is
				// returned undecoded.
				contentTransferEncoding = this.Header["Content-Transfer-Encoding"].PrimaryValue;
			}
			catch {}

			//Decode (if need be) according to the content transfer encoding
			System.Text.Encoding enc = System.Text.Encoding.Default;
			try
			{
				// An unknown charset name throws and is ignored, keeping the system default
				// encoding.
				enc = System.Text.Encoding.GetEncoding(contentCharset);
			}
			catch {}

			// The test is a substring match, so any value containing "base64" or "quoted" selects
			// that decoder. Base64 is checked first.
			if (contentTransferEncoding.ToLowerInvariant().IndexOf("base64") > -1)
				return EvbeDex.Common.Text.TextEncodingConverter.DecodeMimePartBase64(s, enc).Replace("\r\n", "");

			if (contentTransferEncoding.ToLowerInvariant().IndexOf("quoted") > -1)
				return EvbeDex.Common.Text.TextEncodingConverter.DecodeQuotedPrintable(s, enc).Replace("\r\n", "");

			return s.Replace("\r\n", "");
		}
	}

}
