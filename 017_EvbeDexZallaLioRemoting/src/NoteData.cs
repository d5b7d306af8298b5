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
		public string[] Categories = new string[0];
		public DateTime dateCreated = DateTime.Now;
		public DateTime LastModifiedUTC = DateTime.UtcNow;
	}
}
