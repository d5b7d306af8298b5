namespace Nevron.ImageBorders
{
	/// <summary>Specifies the style of an image frame.</summary>
	public enum ImageFrameType
	{
		/// <summary>No frame</summary>
		None,
		/// <summary>Border with colonial look.</summary>
		Colonial,
		/// <summary>Standard border for most of the skins</summary>
		Common,
		/// <summary>3 D border look</summary>
		Embed,
		/// <summary>3 D border look</summary>
		Emboss,
		/// <summary>border with opened for right look</summary>
		FrameOpenRight,
		/// <summary>border with opened for right and left look</summary>
		FrameOpenRL,
		/// <summary>border with opened left look in the head colorus and gradients used</summary>
		OneBarGradient,
		/// <summary>  <p> border  ffor menusform style</p></summary>
		RoundedUp,
		/// <summary><p>huts of shadow and round corners</p></summary>
		SlimRoundedShadowed
	}
}
