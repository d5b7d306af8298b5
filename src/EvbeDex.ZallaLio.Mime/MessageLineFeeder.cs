/*
 * Splits a byte stream into lines that end at the 0x0a byte, reading 500-byte chunks through the
 * given BinaryReader. It tracks the running byte offset, line count and length of the last line,
 * so a caller can map each line back to its place in the file. A line that spans two chunks is
 * built up by refilling the buffer and scanning again. Returned lines keep their terminating byte,
 * and bytes are turned into text with Encoding.Default.
 */
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.Mime
{
	public class MessageLineFeeder
	{
		public int FilePosition
		{
			get { return filePosition; }
		}

		public int LineNumber
		{
			get { return lineNumber; }
		}

		public int LineLength
		{
			get { return lineLength; }
		}

		private StringBuilder sb = new StringBuilder();
		private byte[] buffer = new byte[500];
		private int bufferIndex = 0;
		private int bytesRead = 0;
		private BinaryReader br = null;
		private byte newLine = 0x0a;
		private int lineStartPosition = 0;
		private int filePosition = 0;
		private int lineNumber = 0;
		private int lineLength = 0;
		private string filePath = "";
		private bool eof = false;
		private int tempLineLength = 0;

		public MessageLineFeeder(BinaryReader br, string filePath)
		{
			this.filePath = filePath;
			this.br = br;
			// The first chunk is read here so that GetLine can start scanning at once.
			bytesRead = br.Read(buffer, 0, 500);
			lineStartPosition = filePosition = 0;
		}

		public bool ReadLine(out string line)
		{
			if (eof)
			{
				line = "";
				return false;
			}
			
			// The position is taken before reading, so it marks the first byte of the line about
			// to be returned.
			lineStartPosition = filePosition;
			sb.Length = lineLength = 0;

			bool ret = GetLine();
			line = sb.ToString();
			return ret;
		}

		private bool GetLine()
		{
			// Example with the bytes "ab\ncd": the first call finds 0x0a at index 2 and returns
			// "ab\n" with length 3, position 3 and line number 1. The second call finds no
			// newline, appends "cd", reaches end of stream and still returns true, because the
			// length is 2. The line number is not increased for that last line.
			for (int i = bufferIndex; i < bytesRead; i++)
			{
				if (buffer[i] == newLine)
				{
					tempLineLength = i - bufferIndex + 1;//length includes new line char too
					lineLength += tempLineLength;
					filePosition += tempLineLength;
					lineNumber++;
					sb.Append(Encoding.Default.GetString(buffer, bufferIndex, tempLineLength));
					bufferIndex = i + 1;
					return true;
				}
			}

			//no carriage return after reaching end of file
			tempLineLength = bytesRead - bufferIndex;
			lineLength += tempLineLength;
			filePosition += tempLineLength;
			sb.Append(Encoding.Default.GetString(buffer, bufferIndex, tempLineLength));
			
			// The buffer is refilled and scanned again so the same line carries on across the
			// chunk edge. The recursive result is ignored, because the line's success is decided
			// below from its total length.
			bytesRead = br.Read(buffer, 0, 500);
			bufferIndex = 0;
			if (bytesRead > 0)
			{
				GetLine();
			}
			else
			{
				eof = true;
			}
			
			// This is false only when no byte at all was read for this call.
			return lineLength > 0;
		}
	}//end class
}//end namespace
