using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// A spam check by name and the weight a domain gives it.
	/// </summary>
	[Serializable]
	public class SpamCheckData
	{
		public string Name = "";
		public int Weight;
		public string Description = "";

		public SpamCheckData()
		{
		}

		public SpamCheckData(string name, int weight)
		{
			Name = name;
			Weight = weight;
		}

		/// <summary>
		/// "Name [Weight = N]": the domain spam page reads the weight back from this text.
		/// </summary>
		public override string ToString()
		{
			return Name + " [Weight = " + Weight + "]";
		}
	}
}
