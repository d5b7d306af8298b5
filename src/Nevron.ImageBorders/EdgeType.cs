namespace Nevron.ImageBorders
{
	/// <summary>Identifies an edge of the image frame.</summary>
	internal enum EdgeType
	{
		/// <summary>Left edge</summary>
		Left,
		/// <summary>Right edge</summary>
		Right,
		/// <summary>Top edge</summary>
		Top,
		/// <summary>Bottom edge</summary>
		Bottom
	}
}
