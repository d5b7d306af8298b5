/*
 * Builds a tree of MimePart objects from a message file in one forward pass over
 * MessageLineFeeder. Each part's header is read up to its blank line, and its body is then skipped
 * by scanning for boundary lines. The parser recurses into multipart and message/rfc822 parts.
 * Shared state ties the recursion levels together: a stack of boundaries, plus the
 * closingBoundary, boundaryIndex and eof values set by GoToNextBoundary, tells each level when its
 * children end. Inside multipart/digest the default type becomes message/rfc822. The tree is
 * cached after the first Parse.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.Mime
{
	public class MimeParser
	{
		private string filePath = "";
		private MimePart mainPart = null;
		private MessageLineFeeder mlf = null;
		private string currentLine = "";
		private ArrayList boundaryList = new ArrayList();
		private bool closingBoundary = false;
		private int boundaryIndex = 0;
		private bool eof = false;
		private string defaultContentType = "text";
		private string defaultContentSubtype = "plain";
		private int partID = 0;

		public MimeParser(string filePath)
		{
			this.filePath = filePath;
		}

		public MimePart Parse()
		{
			// Later calls return the cached tree without reading the file again.
			if (mainPart != null)
			{
				return mainPart;
			}

			// The reader, and with it the feeder, is closed once parsing ends, so the feeder
			// cannot be used afterwards.
			using(BinaryReader br = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read), Encoding.Default))
			{
				mlf = new MessageLineFeeder(br, filePath);
				mainPart = new MimePart();
				ReadPart(mainPart, 0);
			}
			return mainPart;
		}

		private void ReadPart(MimePart part, int depth)
		{
			part.HeaderStartFilePosition = mlf.FilePosition;
			part.LineStart = mlf.LineNumber;
			part.Header = ReadHeader();
			part.BodyStartFilePosition = mlf.FilePosition;
			part.BodyLineStart = mlf.LineNumber;
			// IDs are given in depth-first pre-order, so the root part is 0 and its first child is
			// 1.
			part.PartID = partID++;
			string boundary;
			MimePart newPart;
			int depthCheck;
			bool digest;
			MimePart subPart;

			switch(part.Header.ContentType.ToLower())
			{
				case "message":
					if (part.Header.ContentSubtype.ToLower() == "rfc822")
					{
						//read this message (recursive)
						string savedContentType = defaultContentType;
						string savedContentSubtype = defaultContentSubtype;
						defaultContentType = "text";
						defaultContentSubtype = "plain";
						newPart = new MimePart();
						part.Parts.Add(newPart);
						ReadPart(newPart, depth + 1);
						defaultContentType = savedContentType;
						defaultContentSubtype = savedContentSubtype;
					}
					else
					{
						GoToNextBoundary();
					}
					break;
				case "multipart":
					// depthCheck is the stack index where this part's own boundary is about to go.
					// Children keep being read while the last boundary found is this level's or a
					// deeper one. Example: with the outer boundary at index 0 and the inner one at
					// 1, a line with the outer boundary sets boundaryIndex to 0, which is less
					// than 1, and the inner loop ends.
					depthCheck = boundaryList.Count;
					digest = part.Header.ContentSubtype.ToLower() == "digest";
					boundary = GetBoundary(part.Header["content-type"]);
					boundaryList.Add(boundary);
					if (digest)
					{
						defaultContentType = "message";
						defaultContentSubtype = "rfc822";
					}
					// This skips the preamble up to the first delimiter.
					GoToNextBoundary();//go to end of this part

					do
					{
						//read sub part (recursive) ---------------------------------
						subPart = new MimePart();
						part.Parts.Add(subPart);
						ReadPart(subPart, depth + 1);
					}while(!eof && !closingBoundary && boundaryIndex >= depthCheck);
					
					if (digest)
					{
						// After a digest, the defaults are reset to text/plain rather than to the
						// values they held before.
						defaultContentType = "text";
						defaultContentSubtype = "plain";
					}
					break;
				default:
					GoToNextBoundary();
					break;
			}
			
			//go to end of part
			if (eof)
			{
				// At end of file, the counts include the last line and the size runs to the end of
				// the file.
				part.BodyLineCount = mlf.LineNumber - part.BodyLineStart + 1;
				part.LineCount = mlf.LineNumber - part.LineStart + 1;
				part.Size = mlf.FilePosition - part.HeaderStartFilePosition;
			}
			else
			{
				// Otherwise the current line is the boundary that ended the part. It is left out
				// of the counts, and its string length plus two is taken off the size.
				part.BodyLineCount = (mlf.LineNumber - part.BodyLineStart - 1);
				part.LineCount = (mlf.LineNumber - part.LineStart - 1);
				part.Size = mlf.FilePosition - part.HeaderStartFilePosition - currentLine.Length - 2;
			}
			// A closing delimiter moves the scan on to the next boundary. On return
			// closingBoundary is therefore always false, and a caller's loop ends only on eof or
			// on a boundary of a shallower level.
			while(closingBoundary)
			{
				GoToNextBoundary();
			}
		}

		private string GetBoundary(MimeHeaderField contentTypeField)
		{
			// "no boundary" is used when the part has no Content-Type field.
			string retVal = "no boundary";
			if (contentTypeField != null)
			{
				retVal = RFC2822Helper.DeQuote(contentTypeField["boundary"]);
			}
			return retVal;
		}

		private MimeHeader ReadHeader()
		{
			StringBuilder headerText = new StringBuilder();
			// Lines are collected up to and including the first blank or whitespace-only line, or
			// until end of file. The current default type and subtype go along with the header
			// text.
			while (mlf.ReadLine(out currentLine))
			{
				headerText.Append(currentLine);
				if (currentLine.Trim().Length == 0)
				{
					break;
				}
			}
			string text = headerText.ToString();
			return new MimeHeader(ref text, defaultContentType, defaultContentSubtype);
		}

		//will find the next body part boundary on the stack of boundaries or 
		//the closing boundary.
		private void GoToNextBoundary()
		{
			string boundary = "";
			closingBoundary = false;
			while (mlf.ReadLine(out currentLine))
			{
				if (currentLine.StartsWith("--"))
				{
					// The stack is searched from the innermost boundary outward, and the match is
					// a plain substring test. The index of the matching level is kept in
					// boundaryIndex, and a following "--" marks it as a closing delimiter.
					for(int i=boundaryList.Count - 1; i >= 0; i--)
					{
						boundary = (string)boundaryList[i];
						if (currentLine.IndexOf(boundary) != -1)
						{
							boundaryIndex = i;
							if (currentLine.IndexOf(boundary + "--") != -1)
							{
								closingBoundary = true;
							}
							return;
						}
					}
				}
			}
			
			// Reached only when the stream runs out without another boundary line.
			eof = true;
		}
	}
}
