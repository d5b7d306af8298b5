using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.Mime
{
	/// <summary>
	/// A copy of a stored message whose header can be changed before the copy is written out;
	/// the body is kept as read.
	/// </summary>
	public class MessageCloner
	{
		public RFC2822Header header;
		private string body;

		public MessageCloner(string filePath)
		{
			string text = File.ReadAllText(filePath, Encoding.Default);
			int end = text.IndexOf("\r\n\r\n");
			if (end == -1)
			{
				header = new RFC2822Header(text.Length > 0 && !text.EndsWith("\r\n") ? text + "\r\n\r\n" : text + "\r\n");
				body = "";
			}
			else
			{
				header = new RFC2822Header(text.Substring(0, end + 4));
				body = text.Substring(end + 4);
			}
		}

		public void Write(string filePath)
		{
			File.WriteAllText(filePath, header.ToString() + body, Encoding.Default);
		}
	}
}
