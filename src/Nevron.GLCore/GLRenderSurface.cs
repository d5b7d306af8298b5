/*
 * Base render surface that holds an OpenGL rendering context and the display size, with virtual
 * hooks that window and bitmap surfaces override. Create picks the subclass by whether an outer
 * control is given and calls Init; Clear, reached through Dispose, deletes the context. Pixel
 * reads convert a point to the surface's own bitmap coordinates through the subclass's
 * GetWidthValue and GetHeightValue.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Nevron.GLCore
{
	[ClassInterface( ClassInterfaceType.AutoDual)]
	public class GLRenderSurface : IDisposable
	{
		internal tagPIXELFORMATDESCRIPTOR pfd;
		protected GLPaletteMaterial colorMaterial;
		protected Control pOuterControl;
		protected GLDevice pDevice;
		protected unsafe HGLRC__ *hglrcOuputRC;
		protected bool bSelect;
		protected int m_nSurfaceBitsPerPixel;
		protected int nOutputColorDepth;
		/// <summary>
		/// Nesting count of Activate calls; the bitmap surface makes its context current only when
		/// this leaves 0 and releases it when it returns to 0.
		/// </summary>
		protected int nIgnoreMakeCurrent;
		protected Size m_DisplayDimensions;
		/// <summary>
		/// Added to every viewport origin set through SetViewport.
		/// </summary>
		protected int nOutputOffsetX;
		protected int nOutputOffsetY;

		public unsafe GLRenderSurface(GLDevice pDevice)
		{
			this.pDevice = pDevice;
			this.nIgnoreMakeCurrent = 0;
			this.nOutputOffsetX = 0;
			this.nOutputOffsetY = 0;
			this.hglrcOuputRC = null;
			this.bSelect = false;
		}

		/// <summary>
		/// The color depth comes from the screen, not from nColorDepth, and a zero width or height
		/// is stored as 1.
		/// </summary>
		public virtual void Init( Control pOuterControl, Size rcSurfaceDimensions, int nColorDepth )
		{
			nOutputColorDepth = GetBitsPerPixel();
			this.pOuterControl = pOuterControl;

			// Do not create the openGL device with 0 dimensions.
			if(rcSurfaceDimensions.Width == 0)
				m_DisplayDimensions.Width = 1;
			else 
				m_DisplayDimensions.Width = rcSurfaceDimensions.Width;

			if(rcSurfaceDimensions.Height == 0)
				m_DisplayDimensions.Height = 1;
			else
				m_DisplayDimensions.Height = rcSurfaceDimensions.Height;
		}

		public virtual void Refresh()
		{

		}

		/// <summary>
		/// Clear is virtual, so this also runs a subclass's cleanup.
		/// </summary>
		public virtual void Dispose()
		{
			GC.SuppressFinalize(this);
			Clear();
		}

		public unsafe int GetBitsPerPixel()
		{
			HDC__ *screenDC;
			screenDC = Module1.GetDC(null);

			int bitspixel = Module1.GetDeviceCaps(screenDC, 12);
			Module1.ReleaseDC(null, screenDC);

			return bitspixel;
		}

		public  void SetViewport(int nX, int nY, int nWidth, int nHeight)
		{
			Module1.glViewport(nOutputOffsetX + nX, nOutputOffsetY + nY, nWidth, nHeight);		
		}
		#region VirtualCallback

		public virtual void Activate()
		{

		}

		public virtual void Deactivate()
		{

		}

		public virtual void CaptureMouse()
		{

		}

		public virtual void SetCursor(System.Windows.Forms.Cursor pCursor)
		{
		}
		
		public virtual void ReleaseMouseCapture()
		{

		}

		#endregion VirtualCallback

		#region Properties

		public bool SelectionMode
		{
			set
			{
				bSelect = value;
			}

			get
			{
				return bSelect;
			}
		}

		public Size SurfaceDimensions
		{
			get
			{
				return m_DisplayDimensions;
			}
		}

		public System.Drawing.Size CameraSurfaceDimensions
		{
			get
			{
				// Width and height shrink by the horizontal and vertical margins, truncated toward
				// zero: width 400 with margins 10.6 and 5 gives 400 - 15 = 385.
				System.Drawing.RectangleF viewportMargin = pDevice.CameraViewportMargin;
				Size cameraSize = new Size();
				System.Drawing.RectangleF margin;
				System.Drawing.RectangleF marginCopy = viewportMargin;
				margin = marginCopy;

				cameraSize = new Size(m_DisplayDimensions.Width - (int)(double)(margin.Right + margin.Left), 
								m_DisplayDimensions.Height - (int)(double)(margin.Bottom + margin.Top));

				return cameraSize;
			}
		}

		public int ViewportOffsetX
		{
			set
			{
				nOutputOffsetX = value;
			}

			get
			{
				return nOutputOffsetX;
			}
		}

		public int ViewportOffsetY
		{
			set
			{
				nOutputOffsetY = value;
			}

			get
			{
				return nOutputOffsetY;
			}
		}

		public GLDevice Device
		{
			get
			{
				return pDevice;
			}
		}

		public System.Windows.Forms.Control OuterControl
		{
			get
			{
				return pOuterControl;
			}
		}

		#endregion Properties

		#region InternalCalls
		internal virtual void QueryRenderSurfaceInfo( ref RenderSurfaceInfo pRenderSurfaceInfo )
		{
		}

		internal virtual unsafe void GetPixelColorInfo(int nX, int nY, byte* arrPoint)
		{
		}

		internal virtual System.Drawing.Graphics GetGraphics()
		{
			return null;
		}

		internal int GetMakeCurrentCount()
		{
			return nIgnoreMakeCurrent;
		}

		internal unsafe HGLRC__ * GetSurfaceContext()
		{
			return hglrcOuputRC;
		}

		/// <summary>
		/// The base returns 0, so GetPixelColor uses the point unchanged; the bitmap surface
		/// returns the start of the tile that holds the value.
		/// </summary>
		internal virtual int GetWidthValue(int nXValue)
		{
			return 0;
		}

		internal virtual int GetHeightValue(int nYValue)
		{
			return 0;
		}
		#endregion InternalCalls

		#region Factory

		/// <summary>
		/// A bitmap surface is given the info's null outer control, so it has no control to
		/// invalidate or repaint.
		/// </summary>
		internal static GLRenderSurface Create(GLDevice pDevice, ref RenderSurfaceInfo pRenderSurfaceInfo)
		{
			// Create a Window.
			if(pRenderSurfaceInfo.pOuterControl != null)
			{
				GLWindowRenderSurface windowSurface = new GLWindowRenderSurface(pDevice);
				windowSurface.Init(pRenderSurfaceInfo.pOuterControl, pRenderSurfaceInfo.pSize, pRenderSurfaceInfo.nColorDepth);
				return windowSurface;
			}
			else
			{
				GLBitmapRenderSurface bitmapSurface = new GLBitmapRenderSurface(pDevice);
				bitmapSurface.Init(pRenderSurfaceInfo.pOuterControl, pRenderSurfaceInfo.pSize, pRenderSurfaceInfo.nColorDepth);
				return bitmapSurface;
			}
		}
		#endregion Factory

		#region Internal Utility

		protected virtual unsafe void Clear()
		{
			if (hglrcOuputRC != null)	// Delete RC
			{
				Module1.wglDeleteContext(hglrcOuputRC);
				hglrcOuputRC = (HGLRC__ *)(IntPtr)0;
			}
		}

		protected void InitColorMaterialForPallete()
		{
			// A palette material is created only at 8 bits per pixel; other depths leave
			// colorMaterial unchanged.
			if (nOutputColorDepth == 8)
			{
				this.colorMaterial = new GLPaletteMaterial();
				this.colorMaterial.CreateColorMippedPaletteIndex(0);
			}
		}

		protected unsafe void GetPixelColor(HDC__ *hDC, int nX,int nY, byte* arrColor)
		{
			// Flip y against the surface height, then subtract the tile origin: height 300 turns y
			// 10 into 290, and with a tile width of 1000, x 2350 is read at 350.
			nY = m_DisplayDimensions.Height - nY;
			// Only the low three bytes of the returned value are stored, lowest first, into
			// arrColor[0..2].
			uint pixelColor = Module1.GetPixel(hDC, (nX - GetWidthValue(nX)), (nY - GetHeightValue(nY)));

			*( sbyte *)arrColor = (sbyte)pixelColor;
			*( sbyte *)((byte *)arrColor + 1) = (sbyte)((ushort)pixelColor >> 8);
			*( sbyte *)((byte *)arrColor + 2) = (sbyte)((int)pixelColor >> 16);
		}

		#endregion Internal Utility
	}
}
