using System.Collections;

namespace EvbeDex.ZallaLio.MailStore.Bayesian_Filtering
{
	/// <summary>
	/// StatUpdater updates the statistics based on known Ham and Spam
	/// </summary>
	public class StatUpdater
	{
		private Hashtable spamHT = new Hashtable();
		private Hashtable nonSpamHT = new Hashtable();

		private Tokenizer spamTokenizer = new Tokenizer();
		private Tokenizer goodTokenizer = new Tokenizer();
		
		public StatUpdater()
		{
		}
		
		
		/// <summary>
		/// Analyzes all the messages in the given spamFolders paths
		/// </summary>
		/// <param name="destinationFile"></param>
		/// <param name="spamFolders"></param>
		/// <param name="maxFilesPerFolder"></param>
		public void UpdateSpamStatistics(string destinationFile, string[] spamFolders, int maxFilesPerFolder)
		{
			
			// Each call adds another handler, so repeated calls subscribe the same method more
			// than once.
			spamTokenizer.newTokensEvent += new NewTokensDelegate(spamTokenizer_newTokensEvent);
						
			foreach(string folder in spamFolders)
			{
				// The destinationFile and maxFilesPerFolder arguments are not used here.
				spamTokenizer.AnalyzeFolder(folder);
			}
			
		}

		private void spamTokenizer_newTokensEvent(string token)
		{
		}


	}
}
