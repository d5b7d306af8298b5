/*
 * Parses a MIME message, read line by line from a MessageLineFeeder, into a tree of MimePart
 * objects, recording each part's header and body start positions, line counts, byte size and an
 * ID. Parse stores the feeder and starts ReadPart on the root, which reads a header and then
 * recurses into message/rfc822 bodies and into each child of a multipart. All levels share one
 * parser state: the last line read, the list of active boundaries, the index of the boundary last
 * matched, whether it was a closing one, and end of input.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	public class MimeParser
	{
		private MimePart mainPart;
		private MessageLineFeeder mlf;
		private string currentLine = "";
		/// <summary>
		/// Boundaries of the enclosing multipart parts, outermost first, so a boundary's index
		/// matches the nesting order in which it was added.
		/// </summary>
		private ArrayList boundaryList = new ArrayList();
		private bool closingBoundary;	// boundary has "--" after it
		/// <summary>
		/// Index in boundaryList of the boundary GoToNextBoundary last matched, which lets a
		/// multipart loop tell its own or a deeper boundary from an ancestor's.
		/// </summary>
		private int boundaryIndex;
		private bool eof;			// end of file
		private int partID;

		public MimeParser()
		{
		}
		
		public MimePart Parse(MessageLineFeeder mlf)
		{
			this.mlf = mlf;

			mainPart = new MimePart();
			ReadPart(mainPart, 0, "text", "plain");
			return mainPart;
		}

		private void ReadPart(MimePart part, int depth, string defaultContentType, string defaultContentSubtype)
		{
			// Nested parts recurse once per level, so this throws
			// InsufficientExecutionStackException before the stack can overflow.
			RuntimeHelpers.EnsureSufficientExecutionStack();

			part.HeaderStartFilePosition = mlf.FilePosition;
			part.LineStart = mlf.LineNumber;
			part.Header = ReadHeader(defaultContentType, defaultContentSubtype);

			part.BodyStartFilePosition = mlf.FilePosition;
			part.BodyLineStart = mlf.LineNumber;

            // IDs are given in pre-order: a parent is numbered before its children, so the root is
            // 0.
            part.PartID = partID++;

            if (part.Header.ContentType.ToLowerInvariant() == "message")
            {
                if (part.Header.ContentSubtype.ToLowerInvariant() == "rfc822")
                {
                    MimePart newPart = new MimePart();
                    part.Parts.Add(newPart);
                    ReadPart(newPart, depth + 1, "text", "plain");
                }
                else
                    GoToNextBoundary();
            }
            else if (part.Header.ContentType.ToLowerInvariant() == "multipart")
            {
                // This part's boundary is about to take this index; subparts are read while the
                // matched boundary is this one or a deeper one, and reading stops once an
                // ancestor's boundary turns up.
                int prevBoundaryIndex = boundaryList.Count;
                // In a digest, subparts with no Content-Type default to message/rfc822 instead of
                // text/plain.
                bool messageDigest = part.Header.ContentSubtype.ToLowerInvariant() == "digest";
                string defaultSubType = "text";
                string defaultContentSubtype1 = "plain";

                string boundary = GetBoundary(part.Header["content-type"]);
                boundaryList.Add(boundary);

                if (messageDigest)
                {
                    defaultSubType = "message";
                    defaultContentSubtype1 = "rfc822";
                }

                // Skips the preamble up to the first boundary.
                GoToNextBoundary();

                // read all subparts of part
                do
                {
                    MimePart newPart = new MimePart();
                    part.Parts.Add(newPart);
                    ReadPart(newPart, depth + 1, defaultSubType, defaultContentSubtype1);

                    if (eof || closingBoundary)
                        break;

                } while (boundaryIndex >= prevBoundaryIndex);
            }
            else
                GoToNextBoundary();

			// back from recursion
			if (eof)
			{
				part.BodyLineCount = mlf.LineNumber - part.BodyLineStart;
				part.LineCount = mlf.LineNumber - part.LineStart;
				part.Size = mlf.FilePosition - part.HeaderStartFilePosition;
			}
			else
			{
				// Otherwise the last line read is the boundary that ended the part and is left
				// out: with the header at byte 100, position now 500 and boundary line "--abc",
				// Size is 400 - 5 - 2 = 393.
				part.BodyLineCount = mlf.LineNumber - part.BodyLineStart - 1;
				part.LineCount = mlf.LineNumber - part.LineStart - 1;
				part.Size = (mlf.FilePosition - part.HeaderStartFilePosition) - currentLine.Length - 2;
			}

			// skip to next boundary at previous level before
			// continuing in parent part loop
			while (closingBoundary)
				GoToNextBoundary();
		}

		private string GetBoundary(MimeHeaderField contentTypeField)
		{
			// Used when there is no Content-Type field, so GoToNextBoundary then matches only
			// lines containing this literal text.
			string result = "no boundary";

			if (contentTypeField != null)
				result = RFC2822Helper.DeQuote(contentTypeField["boundary"]);

			return result;
		}

		private MimeHeader ReadHeader(string defaultContentType, string defaultContentSubtype)
		{
			StringBuilder sb = new StringBuilder();
			// The blank line ending the header is kept in the header text; if input runs out
			// first, whatever was read becomes the header.
			while (mlf.ReadLine(out currentLine))
			{
				sb.Append(currentLine);
				if (currentLine.Trim().Length == 0) // empty line - end of header
					break;
			}

			string headerString = sb.ToString();
			return new MimeHeader(ref headerString, defaultContentType, defaultContentSubtype);
		}

		private void GoToNextBoundary()
		{
			string tmpBoundary = "";

			closingBoundary = false;
			// Only lines starting with "--" are tested, a boundary may appear anywhere in the
			// line, and the scan runs innermost first so a nested boundary wins over an outer one.
			while (mlf.ReadLine(out currentLine))
			{
				if (currentLine.StartsWith("--"))
					for (int i = boundaryList.Count - 1; i >= 0; i--)
					{	// scan from inner to outer part
						tmpBoundary = (string)boundaryList[i];
						if (currentLine.IndexOf(tmpBoundary) != -1)
						{
							boundaryIndex = i;
							if (currentLine.IndexOf("--" + tmpBoundary + "--") != -1)
								closingBoundary = true;
							return;
						}
					}
			}
			// Reached when input ends with no boundary found.
			eof = true;
		}
	}
}
