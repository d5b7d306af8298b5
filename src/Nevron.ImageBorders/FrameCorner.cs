namespace Nevron.ImageBorders
{
	using System;
	using System.Drawing;
	using System.Resources;
	using Nevron.GLCore;

	/// <summary>   <p>A corner of the image frame.</p></summary>
	[System.Runtime.InteropServices.ClassInterfaceAttribute (System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	internal class FrameCorner : FramePart
	{
		protected CornerType m_Type;

		/// <summary>Initialize a new instance of class FrameCorner.</summary>
		/// <param name="nType">Cornet enumeration.</param>
		/// <param name="Frame">The frame mambers of which this object is part of.</param>
		public FrameCorner(CornerType nType,ref NImageBackgroundFrame Frame ) : base(ref Frame)
		{
		m_Type = nType;
		}
		/// <summary>Gets the corner type</summary>
		/// <returns>Corner type.</returns>
		public CornerType Type { get { return m_Type;}}
		/// <summary>Returns part of an image name</summary>
		/// <returns>Part of an image name</returns>
		public override string GetImageNameSuffix()
		{
		string pFull="";
        switch( m_Type )
			{
			case CornerType.LeftTop:
				pFull = "LeftTopCorner";
				break;
			case CornerType.RightTop:
				pFull = "RightTopCorner";
				break;
			case CornerType.LeftBottom:
				pFull = "LeftBottomCorner";
				break;
			case CornerType.RightBottom:
				pFull = "RightBottomCorner";
				break;
				}
		return( pFull );
		}
		/// <summary>Displays a corner when the corner is not selected</summary>
		/// <param name="device">GL device to use.</param>
		/// <param name="rcDraw">Rectangle to use for rendering.</param>
		/// <param name="fZ">Plane to use for rendering.</param>
		public override void RenderBackground(GLDevice device, RectangleF rcDraw, float fZ)
		{
			Size	 Half = new Size(m_ColorBitmap.Width/2,m_ColorBitmap.Height/2);
			Size	 SzDim = new Size(m_ColorBitmap.Width,m_ColorBitmap.Height);
			RectangleF rcThis = ComputeRect(rcDraw,SzDim);
			RectangleF rcDim;
			switch( m_Type )
				{
				case CornerType.LeftTop:					//Left Top
					rcDim = new RectangleF(rcThis.Left,rcThis.Top,Half.Width,m_ColorBitmap.Height);
					base.RenderBackground(device,rcDim,fZ);

					rcDim = new RectangleF(rcThis.Left,rcThis.Top,m_ColorBitmap.Width,Half.Height);
					base.RenderBackground(device,rcDim,fZ);
					break;
				case CornerType.RightTop:					//Right Top
					rcDim = new RectangleF(rcThis.Left,rcThis.Top,m_ColorBitmap.Width,Half.Height);
					base.RenderBackground(device,rcDim,fZ);

					rcDim = new RectangleF(rcThis.Left+Half.Width,rcThis.Top,Half.Width,m_ColorBitmap.Height);
					base.RenderBackground(device,rcDim,fZ);
					break;
				case CornerType.LeftBottom:					//Left Bottom
					rcDim = new RectangleF(rcThis.Left,rcThis.Top,Half.Width,m_ColorBitmap.Height);
					base.RenderBackground(device,rcDim,fZ);

					rcDim = new RectangleF(rcThis.Left,rcThis.Top+Half.Height,m_ColorBitmap.Width,Half.Height);
					base.RenderBackground(device,rcDim,fZ);
					break;
				case CornerType.RightBottom:					//Right Bottom
					rcDim = new RectangleF(rcThis.Left,rcThis.Top+Half.Height,m_ColorBitmap.Width,Half.Height);
					base.RenderBackground(device,rcDim,fZ);

					rcDim = new RectangleF(rcThis.Left+Half.Width,rcThis.Top,Half.Width,m_ColorBitmap.Height);
					base.RenderBackground(device,rcDim,fZ);
					break;
				}
		}
		/// <summary>Displays the corner when the conrel is selected</summary>
		/// <param name="device">GL device to use.</param>
		/// <param name="rcDraw">Rectangle to use for rendering.</param>
		/// <param name="fZ">Plane to use for rendering.</param>
		public override void Render(GLDevice device, RectangleF rcDraw, float fZ)
		{
			RectangleF	 rcThis = GetDisplayRect(rcDraw);
			base.Render(device,rcThis,fZ);
		}
		/// <summary>Renders the shadows</summary>
		/// <param name="device">GL device to use.</param>
		/// <param name="rcDraw">Rectangle to use for rendering.</param>
		/// <param name="fZ">Plane to use for rendering.</param>
		public override void RenderShadow(GLDevice device, RectangleF rcDraw, float fZ)
		{
			RectangleF	 rcThis = GetDisplayRect(rcDraw);
			base.RenderShadow(device,rcThis,fZ);
		}
		/// <summary>Compute the rectangle on which dimensions this object will be displayed.</summary>
		/// <param name="rcDraw">Rectangle to use for computations.</param>
		/// <returns>The displeay rectangle.</returns>
		public RectangleF GetDisplayRect(RectangleF rcDraw)
		{
			Size	 pbDimensions = new Size(m_ColorBitmap.Width,m_ColorBitmap.Height);
					return( ComputeRect(rcDraw,pbDimensions) );
		}
		/// <summary>Compute a rectangle based on given dimensions</summary>
		/// <param name="rcDraw">Rectangle to use for computations.</param>
		/// <param name="szDimensions">Object dimensions.</param>
		/// <returns>The displeay rectangle.</returns>
		public RectangleF ComputeRect( RectangleF rcDraw,Size szDimensions )
		{
			RectangleF	 rcThis;
            switch( m_Type )
				{
				case CornerType.LeftTop:	//Left Top
					rcThis = new RectangleF(0,0,szDimensions.Width,szDimensions.Height);
					break;
				case CornerType.RightTop:	//Right Top
					rcThis = new RectangleF(rcDraw.Width-szDimensions.Width,0,szDimensions.Width,szDimensions.Height);
					break;
				case CornerType.LeftBottom:	//Left Bottom
					rcThis = new RectangleF(0,rcDraw.Height-szDimensions.Height,szDimensions.Width,szDimensions.Height);
					break;
				case CornerType.RightBottom:	//Right Bottom
					rcThis = new RectangleF(rcDraw.Width-szDimensions.Width,rcDraw.Height-szDimensions.Height,
						szDimensions.Width,szDimensions.Height);
					break;
				default: // This could never be happen
					rcThis=new RectangleF(0,0,0,0);
					break;
				}
			return( rcThis );
		}
	}
}
