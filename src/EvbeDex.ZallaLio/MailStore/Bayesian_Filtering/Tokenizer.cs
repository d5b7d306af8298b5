/*
 * Splits a message file into lowercase tokens and raises newTokensEvent once for each distinct
 * token in that file. AnalyzeFile reads headers up to the first blank line, then the body, and
 * stops once about 30720 bytes have been counted. Return-Path, Received and X-Rcpt-To headers,
 * with their folded continuation lines, are left out. AnalyzeFolder repeats this for each .eml
 * file in a folder and reports (total, done) counts through folderProgressEvent. tokenHash is
 * cleared per file, so a token is raised again for a new file.
 */
#region

using System;
using System.Collections;
using System.IO;

#endregion

namespace EvbeDex.ZallaLio.MailStore.Bayesian_Filtering
{
	/// <summary>
	/// Splits messages into tokens for the Bayesian filter
	/// </summary>
	public class Tokenizer
	{
		private const int MaxBytesAnalyzed = 30720;

		public event NewTokensDelegate newTokensEvent;
		public event FolderAnalysisProgressDelegate folderProgressEvent;
		private Hashtable tokenHash = new Hashtable();

		public Tokenizer()
		{
		}

		/// <summary>
		/// Analyzes every .eml file in a folder
		/// </summary>
		/// <param name="folderPath">Folder to analyze</param>
		public void AnalyzeFolder(string folderPath)
		{
			string[] files = Directory.GetFiles(folderPath, "*.eml");
			if (folderProgressEvent != null)
				folderProgressEvent(files.Length, 0);
			for (int i = 0; i < files.Length; i++)
			{
				AnalyzeFile(files[i]);
				if (folderProgressEvent != null)
					folderProgressEvent(files.Length, i + 1);
			}
		}

		/// <summary>
		/// Raises an event for each distinct token found in the headers and body of a file
		/// </summary>
		/// <param name="filePath">File to analyze</param>
		public void AnalyzeFile(string filePath)
		{
			string line;
			string[] tokens;
			bool skippingHeader = false;
			int bytesRead = 0;
			tokenHash.Clear();
			using (StreamReader reader = new StreamReader(filePath))
			{
				line = reader.ReadLine();
				while (line != null)
				{
					// Each line counts its length plus 2 for a line ending, so the limit is an
					// estimate, not an exact byte count.
					bytesRead += line.Length + 2;
					// A blank line ends the headers; because blank and whitespace-only lines leave
					// here, line[0] below always exists.
					if (bytesRead > MaxBytesAnalyzed || line.Trim().Length == 0)
						break;

					string lowerLine = line.ToLowerInvariant();
					if (lowerLine.StartsWith("return-path:") || lowerLine.StartsWith("received:") || lowerLine.StartsWith("x-rcpt-to"))
					{
						skippingHeader = true;
					}
					else if (!skippingHeader || (line[0] != ' ' && line[0] != '\t'))
					{
						skippingHeader = false;
						tokens = AnalyzeLine(ref line);
						for (int i = 0; i < tokens.Length; i++)
						{
							tokens[i] = tokens[i].ToLowerInvariant();
							if (!tokenHash.Contains(tokens[i]))
							{
								tokenHash.Add(tokens[i], 0);
								if (newTokensEvent != null)
									newTokensEvent(tokens[i]);
							}
						}
					}
					line = reader.ReadLine();
				}

				// If the header loop stopped on the byte limit, bytesRead is already over it, so
				// the first body line read breaks at once.
				line = reader.ReadLine();
				while (line != null)
				{
					bytesRead += line.Length + 2;
					if (bytesRead > MaxBytesAnalyzed)
						break;

					tokens = AnalyzeLine(ref line);
					for (int i = 0; i < tokens.Length; i++)
					{
						tokens[i] = tokens[i].ToLowerInvariant();
						if (!tokenHash.Contains(tokens[i]))
						{
							tokenHash.Add(tokens[i], 0);
							if (newTokensEvent != null)
								newTokensEvent(tokens[i]);
						}
					}
					line = reader.ReadLine();
				}
			}
		}

		/// <summary>
		/// Splits a line into tokens of 3 to 29 characters
		/// </summary>
		/// <param name="line">Line to split</param>
		/// <returns>Tokens found in the line</returns>
		public static string[] AnalyzeLine(ref string line)
		{
			ArrayList tokens = new ArrayList();
			int tokenStart = 0;
			int tokenLength;
			int position = 0;
			// Token characters are the digits 1 to 9, ASCII letters, '$', apostrophe and '-'; any
			// other character, including '0', ends a token. Example: "Buy now-only $99!" gives
			// "Buy", "now-only" and "$99".
			for (; position < line.Length; position++)
			{
				char ch = line[position];
				if ((ch >= '1' && ch <= '9') || (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z'))
					continue;
				if (ch == '$' || ch == '\'' || ch == '-')
					continue;

				tokenLength = position - tokenStart;
				// Only pieces of 3 to 29 characters are kept.
				if (tokenLength > 2 && tokenLength < 30)
					tokens.Add(line.Substring(tokenStart, tokenLength));
				tokenStart = position + 1;
			}
			// Adds the token that runs to the end of the line, which no separator closed.
			tokenLength = position - tokenStart;
			if (tokenLength > 2 && tokenLength < 30)
				tokens.Add(line.Substring(tokenStart));
			return tokens.ToArray(typeof(string)) as string[];
		}
	}
}
