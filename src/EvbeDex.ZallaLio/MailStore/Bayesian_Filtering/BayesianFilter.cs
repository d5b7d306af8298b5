using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore.Bayesian_Filtering
{
	/// <summary>
	/// The token spam probabilities of the statistics file (bayes.dat), one "token TAB
	/// probability" line per token, as BayesianFilterUpdater writes them.
	/// </summary>
	public class BayesianFilter
	{
		/// <summary>
		/// The probability of a token the statistics do not hold.
		/// </summary>
		public const double UnknownTokenProbability = 0.4;

		private readonly string filePath;
		private Dictionary<string, double> probabilities = new Dictionary<string, double>();

		public BayesianFilter(string filePath)
		{
			this.filePath = filePath;
		}

		/// <summary>
		/// Reads the statistics file; a missing file leaves no token statistics.
		/// </summary>
		public void Load()
		{
			Dictionary<string, double> loaded = new Dictionary<string, double>();
			if (File.Exists(filePath))
			{
				foreach (string line in File.ReadAllLines(filePath))
				{
					int tab = line.LastIndexOf('\t');
					double probability;
					if (tab > 0 && double.TryParse(line.Substring(tab + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out probability))
						loaded[line.Substring(0, tab)] = probability;
				}
			}
			probabilities = loaded;
		}

		/// <summary>
		/// Reads the statistics file again after an update.
		/// </summary>
		public void Reload()
		{
			Load();
		}

		/// <summary>
		/// The probability that a message holding the token is spam.
		/// </summary>
		public double GetSpamProbability(string token)
		{
			double probability;
			return probabilities.TryGetValue(token, out probability) ? probability : UnknownTokenProbability;
		}

		/// <summary>
		/// Combines the token probabilities: p1...pn / (p1...pn + (1-p1)...(1-pn)). Zero values are
		/// empty slots and are left out; with none left the result is 0.
		/// </summary>
		public static float CalculateSpamProbability(float[] probabilities)
		{
			double spam = 1.0, ham = 1.0;
			bool any = false;
			foreach (float p in probabilities)
			{
				if (p <= 0f)
					continue;
				spam *= p;
				ham *= 1.0 - p;
				any = true;
			}
			if (!any || spam + ham == 0)
				return 0f;
			return (float)(spam / (spam + ham));
		}
	}
}
