/*
 * Loads a message as an RFC2822Header plus a body string, either from a file or from given texts.
 * From a file, lines up to the first empty one form the header, and everything after it forms the
 * body. SetBody replaces the body. GetText rebuilds the message as the header's string form, a
 * CRLF and then the body, and Write saves that text to a file.
 */
using System.IO;
using System.Text;
namespace EvbeDex.ZallaLio.Mime
{
	public class MimeWriter
	{
		private RFC2822Header header = null;
		private string body = "";

		public RFC2822Header Header
		{
			get { return header; }
		}

		public string Body
		{
			get { return body; }
		}

		public MimeWriter(string filePath)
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
				// Reading stops at the first empty line or at end of stream. Each header line is
				// ended with CRLF whatever its original ending, and a whitespace-only line is not
				// empty, so it stays in the header.
				while(line != "" && line != null)
				{
					textHeader.AppendFormat("{0}\r\n", line);
					line = sr.ReadLine();
				}

				header = new RFC2822Header(textHeader.ToString());
				// The blank separator line has already been consumed, so the body starts just
				// after it.
				body = sr.ReadToEnd();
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

		public MimeWriter(ref string headerText, ref string bodyText)
		{
			body = bodyText;
			header = new RFC2822Header(headerText);
		}

		public void Write(string filePath)
		{
			StreamWriter fs = null;
			try
			{
				// FileMode.Create replaces any existing file at this path.
				Stream fs2 = new BufferedStream(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read));
				fs = new StreamWriter(fs2, Encoding.Default);
				string text;
				GetText(out text);
				fs.Write(text);
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
		}

		public void SetBody(string bodyText)
		{
			body = bodyText;
		}
		
		public void GetText(out string text)
		{
			// The capacity is the header's Size plus the body length plus 10.
			StringBuilder sb = new StringBuilder(header.Size + body.Length + 10);
			sb.AppendFormat("{0}\r\n{1}", header.ToString(), body);
			text = sb.ToString();
		}
	}//end class
}//end namespace
