#region

using System;
using RFC2822Header = EvbeDex.ZallaLio.Mime.RFC2822Header;

#endregion

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// A stored message whose header and MIME parts are read on first use and kept until
	/// FreeMemory.
	/// </summary>
	public abstract class MimeReader
	{
		protected RFC2822Header header = null;
		protected MimePart mainPart = null;

		/// <summary>
		/// The message header.
		/// </summary>
		public RFC2822Header Header
		{
			get
			{
				if (header == null)
					header = LoadHeader();
				return header;
			}
		}

		/// <summary>
		/// The outer MIME part of the message.
		/// </summary>
		public MimePart MainPart
		{
			get
			{
				if (mainPart == null)
					mainPart = LoadParts();
				return mainPart;
			}
		}

		/// <summary>
		/// Drops the cached header and MIME parts.
		/// </summary>
		public void FreeMemory()
		{
			header = null;
			mainPart = null;
		}

		/// <summary>
		/// Returns the body lines of a part of the message.
		/// </summary>
		public abstract string ExtractPart(MimePart messagePart);

		/// <summary>
		/// Feeds readCount bytes from startByte, counted from the start of the message.
		/// </summary>
		public abstract void FeedMessagePart(MessageByteFeederDelegate partFeeder, int startByte, int readCount);

		/// <summary>
		/// Feeds the body lines of a part of the message.
		/// </summary>
		public abstract void FeedMessagePart(MessageLineFeederDelegate partFeeder, MimePart messagePart);

		protected abstract RFC2822Header LoadHeader();

		protected abstract MimePart LoadParts();
	}
}
