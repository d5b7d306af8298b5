using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Contains a kill list entry
	/// </summary>
	public class KillListItem
	{
		#region Private Members
		/// <summary>Local storage of the string to compare against</summary>
		private string			compareStr				= "";
		/// <summary>Local storage of the description</summary>
		private string			description				= "";
		/// <summary>Local storage of the comparison type</summary>
		private KillListComparisonType	comparisonType			= KillListComparisonType.Equals;
		#endregion Private Members
		
		#region Constructors
		/// <summary>Initializes a new instance of the KillListItem class</summary>
		/// <param name="compareStr">String to compare to</param>
		/// <param name="description">Plain text description of the comparison or reason</param>
		/// <param name="comparisonType">Type of comparison to perform</param>
		public KillListItem(string compareStr, string description, KillListComparisonType comparisonType)
		{
			// Arguments are stored as given, so a null compare string or description replaces the
			// empty-string defaults.
			this.compareStr = compareStr;
			this.description = description;
			this.comparisonType = comparisonType;
		}
		
		/// <summary>
		/// Creates a new instance of the <see cref="KillListItem" /> class
		/// </summary>
		/// <param name="compareStr">String to compare to</param>
		/// <param name="description">Plain text description of the comparison or reason</param>
		/// <param name="comparisonTypeStr">Text version of the comparison</param>
		public KillListItem(string compareStr, string description, string comparisonTypeStr)
		{
			this.compareStr = compareStr;
			this.description = description;
			// The type text is parsed once here; later changes go through ComparisonType, and no
			// string form is kept for this entry.
			this.comparisonType = GetComparisonType(comparisonTypeStr);
		}
		#endregion Constructors
		
		#region Public Members
		/// <summary>Gets or sets the string to compare with</summary>
		public string CompareStr
		{
			get {return compareStr;}
			set {compareStr = value;}
		}
		
		/// <summary>Gets or sets the description</summary>
		public string Description
		{
			get {return description;}
			set {description = value;}
		}
		
		/// <summary>Gets or sets the comparison type</summary>
		public KillListComparisonType ComparisonType
		{
			get {return comparisonType;}
			set {comparisonType = value;}
		}
		#endregion Public Members
		
		/// <summary>
		/// Gets the comparison type from the string provided
		/// </summary>
		/// <param name="comparisonTypeStr">The string name of the comparison</param>
		/// <returns>The comparison enum</returns>
		public static KillListComparisonType GetComparisonType(string comparisonTypeStr)
		{
			// Matching ignores case, so "beginswith" and "BeginsWith" both select BeginsWith. Any
			// unrecognised name, including an empty one, falls through to Equals rather than
			// failing. A null name throws before the switch is reached.
			switch (comparisonTypeStr.ToUpperInvariant())
			{
				case "BEGINSWITH":
					return KillListComparisonType.BeginsWith;
				case "ENDSWITH":
					return KillListComparisonType.EndsWith;
				case "EQUALS":
				default:
					return KillListComparisonType.Equals;
			}
		}
	}
}
