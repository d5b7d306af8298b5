namespace Nevron.ImageBorders
{
	using System;
	using System.Drawing;
	using System.Resources;
	using Nevron.GLCore;

	[System.Runtime.InteropServices.ClassInterfaceAttribute (System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	internal class FrameEdge : FramePart
	{
		protected EdgeType m_Type;
		private FrameCorner m_LeftCorner;
		private FrameCorner m_RightCorner;

		/// <summary>   <p>Initializes a new instance of class FrameEdge.</p></summary>
		/// <param name="nType">Edge type.</param>
		/// <param name="Left">Object used for left corner.</param>
		/// <param name="Right">Object used for right corner.</param>
		/// <param name="Frame">Object that encompasses (this) object.</param>
		public FrameEdge(EdgeType nType, ref FrameCorner Left, ref FrameCorner Right,ref NImageBackgroundFrame Frame ) : base(ref Frame)
		{
		m_Type = nType;
		m_LeftCorner = Left;
		m_RightCorner = Right;
		}
		/// <summary>Gets the edge type</summary>
		/// <returns>Edge type.</returns>
		public EdgeType Type { get { return m_Type;}}
		/// <summary>Returns part of an image name</summary>
		/// <returns>Part of an image name</returns>
		public override string GetImageNameSuffix()
		{
			string pFull="";
			switch( m_Type )
				{
				case EdgeType.Left:
					pFull = "LeftEdge";
					break;
				case EdgeType.Right:
					pFull = "RightEdge";
					break;
				case EdgeType.Top:
					pFull = "TopEdge";
					break;
				case EdgeType.Bottom:
					pFull = "BottomEdge";
					break;
				}
			return( pFull );
		}
		/// <summary>Displays the edge when it is not selected</summary>
		/// <param name="device">GL device to use.</param>
		/// <param name="rcDraw">Rectangle to use for rendering.</param>
		/// <param name="fZ">Plane to use for rendering.</param>
		public override void RenderBackground(GLDevice device, RectangleF rcDraw, float fZ)
		{
			Size	 SzDim = new Size(m_ColorBitmap.Width/2,m_ColorBitmap.Height/2);
			RectangleF	 rcThis = ComputeRect(rcDraw,SzDim);
			base.RenderBackground(device,rcThis,fZ);
		}
		/// <summary>Displays the edge</summary>
		/// <param name="device">GL device to use.</param>
		/// <param name="rcDraw">Rectangle to use for rendering.</param>
		/// <param name="fZ">Plane to use for rendering.</param>
		public override void Render(GLDevice device, RectangleF rcDraw, float fZ)
		{
			Size	 SzDim = new Size(m_ColorBitmap.Width,m_ColorBitmap.Height);
			RectangleF	 rcThis = ComputeRect(rcDraw,SzDim);
			base.Render(device,rcThis,fZ);
		}
		/// <summary>Renders the shadows</summary>
		/// <param name="device">GL device to use.</param>
		/// <param name="rcDraw">Rectangle to use for rendering.</param>
		/// <param name="fZ">Plane to use for rendering.</param>
		public override void RenderShadow(GLDevice device, RectangleF rcDraw, float fZ)
		{
			Size	 SzDim = new Size(m_ColorBitmap.Width,m_ColorBitmap.Height);
			RectangleF	 rcThis = ComputeRect(rcDraw,SzDim);
			base.RenderShadow(device,rcThis,fZ);
		}
		/// <summary>   <p>Compute a rectangle based on given dimensions</p></summary>
		/// <returns>  The displeay rectangle.</returns>
		/// <param name="rcDraw">Rectangle to use for computations.</param>
		/// <param name="szDimensions">Object dimensions.</param>
		protected RectangleF ComputeRect(RectangleF rcDraw, Size szDimensions)
		{
			RectangleF	 rcThis;
			RectangleF	 Left = m_LeftCorner.GetDisplayRect(rcDraw);
			RectangleF	 Right = m_RightCorner.GetDisplayRect(rcDraw);
		switch( m_Type )
				{
				case EdgeType.Left:	//left
					rcThis = new RectangleF(0,Left.Bottom,szDimensions.Width,Right.Top-Left.Bottom);
					break;
				case EdgeType.Right:	//Right
					rcThis = new RectangleF(rcDraw.Width-szDimensions.Width,Left.Bottom,
						szDimensions.Width,Right.Top-Left.Bottom);
					break;
				case EdgeType.Top:	//Top
					rcThis = new RectangleF(Left.Right,0,Right.Left-Left.Right,szDimensions.Height);
					break;
				case EdgeType.Bottom:	//Bottom
					rcThis = new RectangleF(Left.Right,rcDraw.Height-szDimensions.Height,
						Right.Left-Left.Right,szDimensions.Height);
					break;
				default: // This could never be happen
					rcThis=new RectangleF(0,0,0,0);
					break;
				}
			return( rcThis );
		}
	}
}
