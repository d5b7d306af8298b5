namespace Nevron.ImageBorders
{
	/// <summary>Identifies a corner of the image frame.</summary>
	internal enum CornerType
	{
		/// <summary>Left top corner</summary>
		LeftTop,
		/// <summary>Right top corner</summary>
		RightTop,
		/// <summary>Left bottom corner</summary>
		LeftBottom,
		/// <summary>Right bottom corner</summary>
		RightBottom
	}
}
