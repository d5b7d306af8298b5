/*
 * Reads a message file's header lines to find its date, returning DateTime.Now and false when none
 * parses. TryExtractDate scans up to the first blank line for headers beginning received: or
 * date:. It joins folded continuation lines and keeps the text after the last semicolon.
 * TryParseDateString then drops any parenthesised comment before parsing.
 */
using System;
using System.IO;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval
{
	public class MessageRetrievalHelper
	{
		public static bool TryExtractDate(string filePath, out DateTime fileDate)
		{
			try
			{
				using (StreamReader sr = new StreamReader(filePath))
				{
					string line = sr.ReadLine();
					while (line != null && line.Trim().HasValue())
					{
						string dateString = "";
						if (line.StartsWithInvariant("received:") || line.StartsWithInvariant("date:"))
						{
							int indexOfSemi = line.IndexOf(':');
							dateString = line.Substring(indexOfSemi + 1);
						}

						if (dateString.HasValue())
						{
							line = sr.ReadLine();
							while (line != null && line.Trim().HasValue())
							{
								if (line.StartsWith(" ") == false && line.StartsWith("\t") == false)
									break;
								dateString = string.Format("{0} {1}", dateString, line.Trim());
								line = sr.ReadLine();
							}
							int indexOfLastSemi = dateString.LastIndexOf(';');
							if (indexOfLastSemi != -1)
								dateString = dateString.Substring(indexOfLastSemi + 1).Trim();
							if (TryParseDateString(dateString, out fileDate))
								return true;
							// Skips the ReadLine below because line already holds the next unread
							// header, so a failed parse resumes the scan from there.
							continue;
						}

						line = sr.ReadLine();
					}
				}
			}
			catch { }

			fileDate = DateTime.Now;
			return false;
		}

		private static bool TryParseDateString(string messageDateText, out DateTime fileDate)
		{
			try
			{
				int parenIndex = messageDateText.IndexOf('(');
				if (parenIndex != -1)
					messageDateText = messageDateText.Substring(0, parenIndex).Trim();



				return DateTime.TryParse(messageDateText, out fileDate);
			}
			catch { }

			fileDate = DateTime.Now;
			return false;
		}
	}
}
