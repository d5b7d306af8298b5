#region

using System.IO;
using System.Text;

#endregion

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Reads lines, line ends included, from a range of a group file. FilePosition is the position
	/// in the file after the last line read, so MIME parts keep file positions.
	/// </summary>
	public class MessageLineFeeder
	{
		private readonly StringBuilder sb = new StringBuilder();
		private readonly byte[] buffer = new byte[500];
		private readonly BinaryReader br;
		private readonly long endPosition;
		private int bufferIndex = 0;
		private int bytesRead = 0;
		private int filePosition;
		private int lineNumber = 0;
		private bool eof = false;

		public int FilePosition
		{
			get { return filePosition; }
		}

		public int LineNumber
		{
			get { return lineNumber; }
		}

		/// <summary>
		/// Reads from the reader's current position to the end of the stream.
		/// </summary>
		public MessageLineFeeder(BinaryReader br)
			: this(br, (int)br.BaseStream.Position, long.MaxValue)
		{
		}

		/// <summary>
		/// Reads from startPosition up to endPosition (exclusive).
		/// </summary>
		public MessageLineFeeder(BinaryReader br, int startPosition, int endPosition)
			: this(br, startPosition, (long)endPosition)
		{
		}

		private MessageLineFeeder(BinaryReader br, int startPosition, long endPosition)
		{
			this.br = br;
			this.endPosition = endPosition;
			br.BaseStream.Seek(startPosition, SeekOrigin.Begin);
			filePosition = startPosition;
			Fill(startPosition);
		}

		private void Fill(long position)
		{
			int toRead = (int)System.Math.Min(buffer.Length, endPosition - position);
			bytesRead = toRead > 0 ? br.Read(buffer, 0, toRead) : 0;
			bufferIndex = 0;
		}

		public bool ReadLine(out string line)
		{
			sb.Length = 0;
			if (eof)
			{
				line = "";
				return false;
			}

			int lineLength = 0;
			while (true)
			{
				int i = bufferIndex;
				while (i < bytesRead && buffer[i] != 0x0a)
					i++;

				bool found = i < bytesRead;
				int count = (found ? i + 1 : bytesRead) - bufferIndex;
				sb.Append(Encoding.Default.GetString(buffer, bufferIndex, count));
				lineLength += count;
				filePosition += count;
				bufferIndex += count;

				if (found)
				{
					lineNumber++;
					break;
				}

				Fill(filePosition);
				if (bytesRead == 0)
				{
					eof = true;
					break;
				}
			}

			line = sb.ToString();
			return lineLength > 0;
		}
	}
}
