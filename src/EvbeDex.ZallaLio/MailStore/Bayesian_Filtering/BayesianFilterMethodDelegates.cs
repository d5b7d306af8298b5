using System;

namespace EvbeDex.ZallaLio.MailStore.Bayesian_Filtering
{
	/// <summary>
	/// Delegate for analysis updates.
	/// </summary>
	public delegate void FolderAnalysisProgressDelegate(int fileCount, int filesCompleted);
	/// <summary>
	/// Delegate for significant word updates.
	/// </summary>
	public delegate void MostSignificantWordsDelegate(string[] significantWords, float[] probabilities);
	/// <summary>
	/// Delegate for new tokens.
	/// </summary>
	public delegate void NewTokensDelegate(string token);
	/// <summary>
	/// Delegate for filtering completion.
	/// </summary>
	/// <remarks>
	/// This delegate is called when a dictionary filter class has finished
	/// updating and is ready for another update.
	/// </remarks>
	public delegate void UpdateCompletionDelegate();

}
