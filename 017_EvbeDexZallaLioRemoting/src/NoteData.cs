using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A user's note; GetNote and UpdateNote find it by its guid.
	/// </summary>
	[Serializable]
	public class NoteData
	{
		public string guid = "";
	}
}
