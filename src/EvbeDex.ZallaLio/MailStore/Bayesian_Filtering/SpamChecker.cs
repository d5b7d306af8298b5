/*
 * Scores one message file for spam by keeping its fifteen strongest tokens. GetSpamProbability
 * runs a Tokenizer over the file, and each distinct token raises tokenizer_newTokensEvent. That
 * handler asks the filter for the token's probability and ranks it by its distance from 0.5. The
 * fifteen kept probabilities then go to the optional mostSignificantWordsEvent and to
 * BayesianFilter.CalculateSpamProbability. The table is filled only in the constructor and by this
 * handler, so it carries over between calls on the same instance.
 */
#region

using System;
using EvbeDex.ZallaLio.MailStore.Bayesian_Filtering;

#endregion

namespace EvbeDex.ZallaLio.MailStore.Bayesian_Filtering
{
	public class SpamChecker
	{
		private string emailFilePath = "";
		private BayesianFilter filter;
		/// <summary>
		/// Fifteen rows, sorted by strength: column 0 is the strength, column 1 is the token's spam
		/// probability; unfilled rows stay 0.0 in both columns.
		/// </summary>
		private double[,] probabilities = new double[15,2];
		public MostSignificantWordsDelegate mostSignificantWordsEvent;
		/// <summary>
		/// Filled only while mostSignificantWordsEvent has a subscriber, so slots may be null.
		/// </summary>
		private string[] mostSignificantTokens = new string[15];

		public SpamChecker(string emailFilePath, BayesianFilter filter)
		{
			this.emailFilePath = emailFilePath;
			this.filter = filter;
			for (int i = 0; i < 15; ++i)
			{
				probabilities[i, 0] = 0.0;
				probabilities[i, 1] = 0.0;
			}
		}

		public float GetSpamProbability()
		{
			Tokenizer tokenizer = new Tokenizer();
			tokenizer.newTokensEvent += new NewTokensDelegate(tokenizer_newTokensEvent);
			tokenizer.AnalyzeFile(emailFilePath);
			float[] probabilityValues = new float[15];
			for (int i = 0; i < 15; i++)
				probabilityValues[i] = (float)probabilities[i, 1];
			if (mostSignificantWordsEvent != null)
				mostSignificantWordsEvent(mostSignificantTokens, probabilityValues);
			return BayesianFilter.CalculateSpamProbability(probabilityValues);
		}

		private void tokenizer_newTokensEvent(string token)
		{
			double thisTokenProbability = filter.GetSpamProbability(token);
			// Example: probabilities 0.9 and 0.1 both give strength 0.4, and 0.55 gives 0.05; a
			// token equal in strength to a slot does not beat it, because the test is strictly
			// greater.
			double thisTokenStrength = Math.Abs(thisTokenProbability - 0.5);
			for (int i = 0; i < 15; i++)
			{
				// The token goes into the first slot whose strength it beats; weaker entries
				// move down one slot and the weakest is dropped, so the slots stay sorted.
				if (thisTokenStrength > probabilities[i, 0])
				{
					for (int j = 14; j > i; j--)
					{
						probabilities[j, 0] = probabilities[j - 1, 0];
						probabilities[j, 1] = probabilities[j - 1, 1];
						mostSignificantTokens[j] = mostSignificantTokens[j - 1];
					}
					probabilities[i, 0] = thisTokenStrength;
					probabilities[i, 1] = thisTokenProbability;
					if (mostSignificantWordsEvent != null)
						mostSignificantTokens[i] = token;
					break;
				}
			}
		}
	}
}
