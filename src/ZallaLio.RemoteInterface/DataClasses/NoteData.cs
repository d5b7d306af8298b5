using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// A user's note; GetNote and UpdateNote find it by its guid.
	/// </summary>
	[Serializable]
	public class NoteData
	{
		public string guid = "";
		public string color = "";
		public string text = "";
		/// <summary>The subject an EWS client gave the note, and whether its text is plain (not HTML); the store keeps neither, so both read as their defaults after a round trip.</summary>
		public string subject = "";
		public bool IsPlainText;
		public string[] Categories = new string[0];
		public DateTime dateCreated = DateTime.Now;
		public DateTime LastModifiedUTC = DateTime.UtcNow;
	}
}
