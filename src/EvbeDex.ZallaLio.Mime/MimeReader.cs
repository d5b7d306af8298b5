/*
 * Gives access to one MIME message stored in a file without keeping its whole text in memory. The
 * header and the part tree are loaded lazily on first use and cached until FreeMemory or Reload
 * clears them. The part tree from MimeParser supplies byte offsets and line counts, which the
 * search, extraction and feeding methods use to seek into the file and read only a part's body.
 * Each read opens its own stream on the file, so no handle stays open between calls.
 */
using System;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.Mime
{
	[Serializable]
	public class MimeReader
	{
		private string filePath;
		protected int size = -1;
		protected RFC2822Header header = null;
		protected MimePart mainPart = null;

		public string FilePath
		{
			get { return filePath; }
		}

		public int Size
		{
			get
			{
				// A size of zero or less, including the -1 set by the constructor and by Reload,
				// means unknown; the file length is then read and cached.
				if (size <= 0)
				{
					FileInfo fi = new FileInfo(filePath);
					size = (int)fi.Length;
				}
				return size;
			}
		}

		public RFC2822Header Header
		{
			get
			{
				if (header == null)
				{
					LoadHeader();
				}
				return header;
			}
		}

		public MimePart MainPart
		{
			get
			{
				if (mainPart == null)
				{
					mainPart = GetParts();
				}
				return mainPart;
			}
			set { mainPart = value; }
		}

		public bool IsLoaded
		{
			get { return header != null; }
		}

		public void FreeMemory()
		{
			header = null;
			mainPart = null;
		}
		
		public MimeReader(string filePath)
		{
			this.filePath = filePath;
			this.size = -1;
		}

		public MimeReader(string filePath, int size)
		{
			this.filePath = filePath;
			this.size = size;
		}

		public void Reload()
		{
			header = null;
			mainPart = null;
			try
			{
				FileInfo fi = new FileInfo(filePath);
				// Resetting size makes the next Size call read the file length again, and clearing
				// the caches makes the next access re-read and re-parse the file.
				size = -1;
			}
			catch
			{
				size = -1;
			}
		}

		private void LoadHeader()
		{
			string line;
			StringBuilder textHeader = new StringBuilder();
			Stream fs = null;
			StreamReader sr = null;
			
			try
			{
				fs = new BufferedStream(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
				sr = new StreamReader(fs, Encoding.Default);
			
				line = sr.ReadLine();
				// The header ends at the first empty line or at end of file. Each line is stored
				// with "\r\n", and a final blank line is added after the loop.
				while(line != "" && line != null)
				{
					textHeader.AppendFormat("{0}\r\n", line);
					line = sr.ReadLine();
				}
				textHeader.Append("\r\n");
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
				
				if (sr != null)
				{
					sr.Close();
				}
			}
			
			header = new RFC2822Header(textHeader.ToString());
		}
		
		public void GetText(ref string text)
		{
			Stream fs = null;
			StreamReader sr = null;
			
			try
			{
				fs = new BufferedStream(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
				sr = new StreamReader(fs, Encoding.Default);
				text = sr.ReadToEnd();
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
				
				if (sr != null)
				{
					sr.Close();
				}
			}
		}

		//Will scan mail for one pass.  Will not load the whole thing in memory at once
		public bool Contains(string matchStr)
		{
			try
			{
				// The search text is lower-cased once here and each line is lower-cased in the
				// recursive search, so matching ignores case; any exception there yields false.
				return Contains(MainPart, matchStr.ToLower());
			}
			catch
			{
				return false;
			}
		}

		private bool Contains(MimePart mimePart, string matchStr)
		{
			// Only text parts are read, and multipart parts are searched through their children;
			// parts of any other type never match.
			if (mimePart.Header.ContentType.ToLower()=="text")
			{
				using(StreamReader sr = new StreamReader(filePath, Encoding.Default))
				{
					sr.BaseStream.Seek(mimePart.BodyStartFilePosition, SeekOrigin.Begin);
					int i = 0;
					string comp = sr.ReadLine();
					// Reads at most BodyLineCount lines from the body start: with a count of 3,
					// i++ < 3 holds for 0, 1 and 2 and then stops; an early end of file also stops
					// the loop.
					while (comp != null && i++ < mimePart.BodyLineCount)
					{
						if (comp.ToLower().IndexOf(matchStr) != -1)
						{
							return true;
						}
						comp = sr.ReadLine();
					}
				}
			}
			else if (mimePart.Header.ContentType.ToLower()=="multipart")
			{
				for (int i=0; i < mimePart.Parts.Count; i++)
				{
					if (Contains(mimePart.Parts[i], matchStr))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Whether a text part holds any of the search texts, or with wildcards, whether any of
		/// its lines matches one of the patterns as a whole.
		/// </summary>
		public bool ContainsText(string[] searchArgs, bool wildcardSearch)
		{
			// Search texts are tried in order and the first hit returns true; an exception for one
			// text is swallowed so the next one is still tried, and an empty array gives false.
			foreach (string searchArg in searchArgs)
			{
				try
				{
					if (wildcardSearch ? ContainsMatch(MainPart, new EvbeDex.ZallaLio.MailStore.WildCard(searchArg)) : Contains(searchArg))
					{
						return true;
					}
				}
				catch
				{
				}
			}
			return false;
		}

		private bool ContainsMatch(MimePart mimePart, EvbeDex.ZallaLio.MailStore.WildCard wildCard)
		{
			if (mimePart.Header.ContentType.ToLower()=="text")
			{
				using(StreamReader sr = new StreamReader(filePath, Encoding.Default))
				{
					sr.BaseStream.Seek(mimePart.BodyStartFilePosition, SeekOrigin.Begin);
					int i = 0;
					string line = sr.ReadLine();
					while (line != null && i++ < mimePart.BodyLineCount)
					{
						// Neither pattern nor line is lower-cased on this path, so case handling
						// is left to WildCard.
						if (wildCard.Match(ref line))
						{
							return true;
						}
						line = sr.ReadLine();
					}
				}
			}
			else if (mimePart.Header.ContentType.ToLower()=="multipart")
			{
				for (int i=0; i < mimePart.Parts.Count; i++)
				{
					if (ContainsMatch(mimePart.Parts[i], wildCard))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		public MimePart GetParts()
		{
			// Shares its cache with MainPart, so the file is parsed once until FreeMemory or
			// Reload clears it.
			if (mainPart == null)
			{
				MimeParser parser = new MimeParser(filePath);
				mainPart = parser.Parse();
			}
			return mainPart;
		}

		public MimePart GetPart(int partID)
		{
			if (partID < 0)
			{
				throw new Exception("Message partID cannot be less than 0");
			}

			if (mainPart == null)
			{
				MimeParser parser = new MimeParser(filePath);
				mainPart = parser.Parse();
			}
			
			// partID indexes the pre-order list, so 0 is always the main part itself.
			System.Collections.ArrayList bodyParts = MimePart.GetLinearPartList(mainPart);
			
			if (partID >= bodyParts.Count)
			{
				throw new Exception("Message does not contain a part with partID of " + partID.ToString());
			}
			return (MimePart)bodyParts[partID];
		}
		
		//so you can feed this method are every line of a massively large multipart
		//message without loading the whole thing into ram...
		public void FeedMessage(MessageLineFeederDelegate messageFeeder)
		{
			Stream fs = null;
			StreamReader sr = null;
			
			try
			{
				fs = new BufferedStream(File.OpenRead(filePath));
				sr = new StreamReader(fs, Encoding.Default);
				
				// Lines arrive without their line endings; the delegate gets each one by
				// reference, but changes to it are not kept.
				while(sr.Peek() != -1)
				{
					string line = sr.ReadLine();
					messageFeeder(ref line);
				}
			}
			finally
			{
				// Closing the reader also closes the stream it wraps, so the stream is closed
				// directly only when the reader was never built.
				if (sr != null)
				{
					sr.Close();
				}
				else if (fs != null)
				{
					fs.Close();
				}
			}
		}

		public void FeedMessage(MessageByteFeederDelegate messageFeeder)
		{
			BinaryReader br = null;
			Stream fs = null;
			byte[] buffer = null;
			try
			{
				fs = new BufferedStream(File.OpenRead(filePath));
				// One-byte encoding: PeekChar reads any byte of the message (Mono's UTF-8 default throws on some).
				br = new BinaryReader(fs, Encoding.GetEncoding(28591));
				while(br.PeekChar() != -1)
				{
					// The file goes out in 200-byte chunks, and the last one is shorter when fewer
					// bytes remain.
					buffer = br.ReadBytes(200);
					messageFeeder(buffer);
				}
			}
			finally
			{
				if (br != null)
				{
					br.Close();
				}
				else if (fs != null)
				{
					fs.Close();
				}
			}
		}

		public void FeedMessagePart(MessageByteFeederDelegate partFeeder, int startByte, int readCount)
		{
			byte[] buffer = null;
			int total = 0;
			using (BinaryReader br = new BinaryReader(File.OpenRead(filePath), Encoding.GetEncoding(28591)))
			{
				br.BaseStream.Seek(startByte, SeekOrigin.Begin);

				while(br.PeekChar() != -1)
				{
					// Full chunks go out while one more still ends short of readCount, and the
					// rest goes out in one final read; for a readCount of 450 that is 200, then
					// 200 (total 400), then 50.
					if (total + 200 < readCount)
					{
						buffer = br.ReadBytes(200);
						partFeeder(buffer);
						total += 200;
					}
					else
					{
						buffer = br.ReadBytes(readCount-total);
						partFeeder(buffer);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// The text of a text part undone from its Content-Transfer-Encoding (quoted-printable,
		/// base64) in its charset (ISO-8859-1 when it names none or an unknown one).
		/// </summary>
		public string GetTextPartExact(MimePart messagePart)
		{
			string text = ExtractPart(messagePart);
			MimeHeaderField transferField = messagePart.Header["Content-Transfer-Encoding"];
			// With no Content-Transfer-Encoding the text counts as 7bit; only quoted-printable and
			// base64 are decoded, and any other value returns the lines as read.
			string transferEncoding = transferField == null ? "7bit" : transferField.PrimaryValue.ToLower();
			Encoding encoding = Encoding.GetEncoding("iso-8859-1");
			MimeHeaderField typeField = messagePart.Header["Content-Type"];
			try
			{
				if (typeField != null && typeField["charset"].Length > 0)
				{
					encoding = Encoding.GetEncoding(typeField["charset"]);
				}
			}
			catch
			{
			}
			if (transferEncoding == "quoted-printable")
			{
				return EvbeDex.Common.Text.TextEncodingConverter.DecodeQuotedPrintable(text, encoding);
			}
			if (transferEncoding == "base64")
			{
				return EvbeDex.Common.Text.TextEncodingConverter.DecodeMimePartBase64(text, encoding);
			}
			return text;
		}

		//probably do not use this with a file that may have lots of data
		public string ExtractPart(MimePart messagePart)
		{
			StringBuilder sb = new StringBuilder();
			StreamReader sr = null;
			Stream fs = null;

			try
			{
				fs = new BufferedStream(File.OpenRead(filePath));
				sr = new StreamReader(fs, Encoding.Default);
				// Lines are read from the body start and each is ended with "\r\n" whatever its
				// original ending; a line read past end of file comes back null and adds an empty
				// line.
				fs.Seek(messagePart.BodyStartFilePosition, SeekOrigin.Begin);

				for (int i=0; i < messagePart.BodyLineCount; i++)
				{
					sb.AppendFormat("{0}\r\n", sr.ReadLine());
				}
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}
				else if (fs != null)
				{
					fs.Close();
				}
			}
			return sb.ToString();
		}
	}//end class
}//end namespace
