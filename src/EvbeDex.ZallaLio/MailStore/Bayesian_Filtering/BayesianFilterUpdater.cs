using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace EvbeDex.ZallaLio.MailStore.Bayesian_Filtering
{
	/// <summary>
	/// Builds a new statistics file from the spam and ham sample folders. A token seen in 'bad'
	/// spam and 'good' ham files gets b / (b + g), with b = bad / spam files and g = 2 * good /
	/// ham files (each at most 1), kept between 0.01 and 0.99; tokens seen fewer than 5 times
	/// (ham counted twice) are left out.
	/// </summary>
	public class BayesianFilterUpdater
	{
		public UpdateCompletionDelegate updateCompletionEvent;

		private readonly BayesianFilter filter;
		private readonly string[] spamFolders;
		private readonly string[] hamFolders;
		private readonly string outputPath;
		private readonly int maxFilesPerFolder;

		public BayesianFilterUpdater(BayesianFilter filter, string[] spamFolders, string[] hamFolders, string outputPath, int maxFilesPerFolder)
		{
			this.filter = filter;
			this.spamFolders = spamFolders;
			this.hamFolders = hamFolders;
			this.outputPath = outputPath;
			this.maxFilesPerFolder = maxFilesPerFolder;
		}

		/// <summary>
		/// Builds the file, on the calling thread if wait is true, otherwise on a background thread.
		/// updateCompletionEvent is raised when the file is written.
		/// </summary>
		public void DoUpdate(bool wait)
		{
			if (wait)
			{
				Update();
				return;
			}
			Thread thread = new Thread(Update);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Update()
		{
			Dictionary<string, int> spamCounts = new Dictionary<string, int>();
			Dictionary<string, int> hamCounts = new Dictionary<string, int>();
			int spamFiles = Count(spamFolders, spamCounts);
			int hamFiles = Count(hamFolders, hamCounts);

			using (StreamWriter writer = new StreamWriter(outputPath, false))
			{
				HashSet<string> tokens = new HashSet<string>(spamCounts.Keys);
				tokens.UnionWith(hamCounts.Keys);
				foreach (string token in tokens)
				{
					int bad, good;
					spamCounts.TryGetValue(token, out bad);
					hamCounts.TryGetValue(token, out good);
					if (2 * good + bad < 5)
						continue;

					double b = spamFiles == 0 ? 0 : Math.Min(1.0, (double)bad / spamFiles);
					double g = hamFiles == 0 ? 0 : Math.Min(1.0, 2.0 * good / hamFiles);
					if (b + g == 0)
						continue;
					double p = Math.Max(0.01, Math.Min(0.99, b / (b + g)));
					writer.WriteLine("{0}\t{1}", token, p.ToString("R", CultureInfo.InvariantCulture));
				}
			}

			if (updateCompletionEvent != null)
				updateCompletionEvent();
		}

		/// <summary>
		/// Counts in how many files of the folders each token appears, at most maxFilesPerFolder
		/// files a folder; returns the number of files read.
		/// </summary>
		private int Count(string[] folders, Dictionary<string, int> counts)
		{
			int files = 0;
			Tokenizer tokenizer = new Tokenizer();
			tokenizer.newTokensEvent += delegate(string token)
			{
				int n;
				counts.TryGetValue(token, out n);
				counts[token] = n + 1;
			};

			foreach (string folder in folders)
			{
				if (!Directory.Exists(folder))
					continue;
				string[] paths = Directory.GetFiles(folder, "*.eml");
				for (int i = 0; i < paths.Length && i < maxFilesPerFolder; i++)
				{
					tokenizer.AnalyzeFile(paths[i]);
					files++;
				}
			}
			return files;
		}
	}
}
