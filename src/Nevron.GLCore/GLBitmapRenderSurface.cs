using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Nevron.GLCore
{
	[ClassInterface( ClassInterfaceType.AutoDual)]
	public partial class GLBitmapRenderSurface : GLRenderSurface
	{
		// The original bitmap dimensions
		protected int nMaxBitmapWidth;
		protected int nMaxBitmapHeight;

		// The output bitmap.
		protected unsafe HBITMAP__ *hbitmapOutputDIBSection;
		protected unsafe HBITMAP__ *hbitmapOldOutputDIBSection;
		protected unsafe HDC__ *hDCOuputMemoryDC;
		protected System.Drawing.Graphics m_pGraphics;
		
		protected int nRCDCHandle;
		
		// The position of the origin of the output bitmap.
		protected int nBitmapOffsetPictureX;
		protected int nBitmapOffsetPictureY;

		// The offset of each sub-bitmap
		protected int nBitmapOffsetX;
		protected int nBitmapOffsetY;

		protected bool bDirty;


		#region IDisposable implementation

		public override void Dispose()
		{
			Clear();
			GC.SuppressFinalize(this);
		}

		#endregion  IDisposable implementation

		#region Activate, Deactivate, Update

		/// <summary>
		/// Nested activations are counted; only the first one binds the context and palette.
		/// </summary>
		public override unsafe void Activate()
		{
			int previousCount = nIgnoreMakeCurrent;
			nIgnoreMakeCurrent++;
			if(previousCount == 0)
			{
				if(colorMaterial != null)
					colorMaterial.SelectPaletteColors(hDCOuputMemoryDC, 0);

				Module1.wglMakeCurrent(hDCOuputMemoryDC, hglrcOuputRC);
			}
		}

		/// <summary>
		/// Each Deactivate must match an Activate; only the final one flushes and unbinds the
		/// context.
		/// </summary>
		public override unsafe void Deactivate()
		{
			nIgnoreMakeCurrent--;
			if(nIgnoreMakeCurrent == 0)
			{	
				// Finish drawing on the memory DC.
				Module1.glFinish();

				// make no context current.
				Module1.wglMakeCurrent((HDC__ *)(IntPtr)0, (HGLRC__ *)(IntPtr)0);
			}
		}

		/// <summary>
		/// Refresh only marks the bitmap stale; rendering happens later in Paint.
		/// </summary>
		public override void Refresh()
		{
			bDirty = true;
			
			if(pOuterControl != null)
				pOuterControl.Invalidate();
		}

		/// <summary>
		/// A resize rebuilds the bitmap at the new client size, limited to the tile size as in Init,
		/// and old selection results no longer match it.
		/// </summary>
		public virtual void OnResize(object sender, EventArgs e)
		{
			Rectangle clientRectangle = pOuterControl.ClientRectangle;
			Size newSize = new Size();
			System.Drawing.Rectangle rect;
			System.Drawing.Rectangle rectCopy = clientRectangle;
			rect = rectCopy;

			newSize = new Size(rect.Width, rect.Height);

			m_DisplayDimensions = newSize;

			// Adjust the bitmap size according the maximum bitmap size
			Size bitmapSize = m_DisplayDimensions;
			if(bitmapSize.Width > nMaxBitmapWidth)
				bitmapSize.Width = nMaxBitmapWidth;
			if(bitmapSize.Height > nMaxBitmapHeight)
				bitmapSize.Height = nMaxBitmapHeight;

			// Reallocate the dib surface
			CreateDIBSurface(bitmapSize, nOutputColorDepth);

			//Clear the selection on resize
			pDevice.ClearSelectionState();

			Refresh();
		}
		
		public virtual void OnDestroy(object sender, EventArgs e)
		{
			Clear();
		}
		#endregion Activate, Deactivate, Update

		#region BitmapSpecific

		/// <summary>
		/// The bitmap is limited to the tile size, while the display dimensions keep the full
		/// requested size.
		/// </summary>
		public override unsafe void Init(Control pOuterControl, System.Drawing.Size rcSurfaceDimensions, int nColorDepth)
		{
			try
			{
				// Determine the maximum bitmap size the hardware can support
				GetMaxBitmapSize();

				Size bitmapSize = new Size();
				bitmapSize = rcSurfaceDimensions;

				// Adjust the bitmap size according the maximum bitmap size
				if(bitmapSize.Width > nMaxBitmapWidth)
					bitmapSize.Width = nMaxBitmapWidth;
				if(bitmapSize.Height > nMaxBitmapHeight)
					bitmapSize.Height = nMaxBitmapHeight;

				// Initialize the base class
				base.Init(pOuterControl, rcSurfaceDimensions, nColorDepth);

				// Create a memory DC for rendering.
				CreateDIBSurface(bitmapSize, nColorDepth);

				// Set the pixel format of outputDIBSection DC - this format will be back_buffer format.
				SetupPixelFormat(hDCOuputMemoryDC, (uint)(GLConstant.PFD_DRAW_TO_BITMAP | GLConstant.PFD_SUPPORT_GDI | GLConstant.PFD_SUPPORT_OPENGL));

				// The palette must be set up before the context is created from this DC.
				SetupPalette();

				// Create an output rendering context.
				hglrcOuputRC = (HGLRC__ *)0;
				hglrcOuputRC = Module1.wglCreateContext(hDCOuputMemoryDC);

				// set the default memory DC state
				nRCDCHandle = Module1.SaveDC(hDCOuputMemoryDC);
			}
			finally
			{
				// If no context was made, the partly built DC and bitmap are freed, including when
				// an exception is thrown.
				if(hglrcOuputRC == null)
					Clear();
			}
		}

		/// <summary>
		/// Renders again if the bitmap is stale, then copies it onto the control's paint DC.
		/// </summary>
		public unsafe void Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			HDC__ *paintDC;

			// Get the paint graphics
			System.Drawing.Graphics pPaintGraphics;

			// Get graphics object
			pPaintGraphics = e.Graphics;
			IntPtr pDC = pPaintGraphics.GetHdc();

			IntPtr hdcHandle;
			hdcHandle = pDC;
			paintDC = (HDC__*)hdcHandle.ToPointer();

			if(bDirty)
			{
				Device.Render();
				bDirty = false;
			}
			// Restores the DC state saved after setup, undoing anything the render changed before
			// the copy.
			Module1.RestoreDC(hDCOuputMemoryDC, nRCDCHandle);

			// Copy DIB from output to virtual screen DC.
			Module1.BitBlt(paintDC, 0, 0, m_DisplayDimensions.Width, m_DisplayDimensions.Height, hDCOuputMemoryDC, 0, 0, GLConstant.SRCCOPY);

			IntPtr releaseHandle;
			releaseHandle = new IntPtr(paintDC);

			// Release and dispose
			pPaintGraphics.ReleaseHdc(releaseHandle);
		}

		public override void SetCursor(System.Windows.Forms.Cursor pCursor)
		{
			if(pOuterControl != null)
				pOuterControl.Cursor = pCursor;
		}
		#endregion BitmapSpecific

		#region Properties

		public unsafe HBITMAP__ *OutputBitmap
		{
			get
			{
				return hbitmapOutputDIBSection;
			}
		}

		public unsafe HDC__ *OutputMemDC
		{
			get
			{
				return hDCOuputMemoryDC;
			}
		}

		public int MaxBitmapWidth
		{
			get
			{
				return nMaxBitmapWidth;
			}
		}

		public int MaxBitmapHeight
		{
			get
			{
				return nMaxBitmapHeight;
			}
		}

		#endregion Properties

		#region InternalCalls

		/// <summary>
		/// Start of the tile holding the value; e.g. 1500 with a 1024 tile width gives 1024.
		/// </summary>
		internal override int GetWidthValue(int inputValue)
		{
			return (int)(inputValue / nMaxBitmapWidth) * nMaxBitmapWidth;
		}

		internal override int GetHeightValue(int inputValue)
		{
			return (int)(inputValue / nMaxBitmapHeight) * nMaxBitmapHeight;
		}

		internal override unsafe void GetPixelColorInfo(int nX, int nY, byte* arrPointColor)
		{
			GetPixelColor(hDCOuputMemoryDC, nX, nY, arrPointColor);
		}

		internal override void QueryRenderSurfaceInfo( ref RenderSurfaceInfo pRenderSurfaceInfo )
		{
			pRenderSurfaceInfo.bUseBitmap = true;
			pRenderSurfaceInfo.pOuterControl = null;
			Size surfaceSize = SurfaceDimensions;
			Size sizeCopy = surfaceSize;
			pRenderSurfaceInfo.pSize = sizeCopy;
			pRenderSurfaceInfo.nColorDepth = nOutputColorDepth;
		}

		internal override System.Drawing.Graphics GetGraphics()
		{
			return m_pGraphics;
		}
		#endregion InternalCalls

		#region Internal Utility
		// Free up output and intermediate memory DC.
		protected override unsafe void Clear()
		{
			if(pDevice != null)
				pDevice.ClearGLResources();

			// If we have an output memory dc.
			if (hDCOuputMemoryDC != null)
			{
                // Select the old bitmap in our memory DC, if we have one.
                if (hbitmapOldOutputDIBSection != null) 
                    Module1.SelectObject(hDCOuputMemoryDC,hbitmapOldOutputDIBSection);

				m_pGraphics.Dispose();
				m_pGraphics = null;
				Module1.DeleteDC(hDCOuputMemoryDC);
				hDCOuputMemoryDC = (HDC__ *)(IntPtr)0;
				hbitmapOldOutputDIBSection = null;
			}

			// If we have a DIB section, free it.
			if (hbitmapOutputDIBSection != null)
			{
                Module1.DeleteObject(hbitmapOutputDIBSection);
				hbitmapOutputDIBSection = (HBITMAP__ *)(IntPtr)0;
			}

			
			ReleaseColorMapping();

			base.Clear();
		}

		protected unsafe void GetMaxBitmapSize()
		{
			// Find out how big we'll be able to make the bitmap.
			if (!pDevice.RenderLargeBitmapsOnPortions) // If we'ren't doing tiling ...
			{
				// ... set the maximum bitmap size variables
				// high so that we don't ever have to worry about
				// tiling across multiple bitmaps.
				nMaxBitmapWidth = 1000000;
				nMaxBitmapHeight = 1000000;
			}
			else if (pDevice.MaxBitmapSizeEqualsScreen)
			{
				HDC__ *screenDC = Module1.GetDC(null);

				nMaxBitmapWidth = Module1.GetDeviceCaps(screenDC, 8); //HORZRES
				nMaxBitmapHeight = Module1.GetDeviceCaps(screenDC, 10); //VERTRES
				Module1.ReleaseDC(null, screenDC);
			}
			else
			{
				nMaxBitmapHeight = pDevice.MaxBitmapHeight;
				nMaxBitmapWidth = pDevice.MaxBitmapWidth;
			}
		}
		//
		// Return value:
		//      zero (FALSE)    status not ok.
		//
		//      nonzero (TRUE)  status ok.
		//
		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool CreateDIBSurface(System.Drawing.Size Size, int nColorDepth)
		{
			int nCreateColorDepth;

			// A depth of -1 means 24 bits per pixel.
			if (nColorDepth == -1)
				nCreateColorDepth = 24;
			else
				nCreateColorDepth = nColorDepth;

			// If we don't have our memory DC yet, create it.
            if (hDCOuputMemoryDC == null) 
            {
				HDC__ *screenDC = Module1.GetDC(null);
				hDCOuputMemoryDC = Module1.CreateCompatibleDC(screenDC);
				Module1.ReleaseDC(null, screenDC);
			} 
			else if(hbitmapOutputDIBSection != null) 
			{
				//select the old bitmap into DC:
				Module1.SelectObject(hDCOuputMemoryDC, hbitmapOldOutputDIBSection);

				//free the Bitmap
				Module1.DeleteObject(hbitmapOutputDIBSection);

				//init the handle with NULL value
				hbitmapOutputDIBSection = (HBITMAP__ *)(IntPtr)0;
			}

			// If we successfully made our DC ...
			if (hDCOuputMemoryDC != null) 
			{
				hbitmapOutputDIBSection = CreateDIB(Size, nCreateColorDepth);

				// Select it as the default bitmap in the memory DC.
                hbitmapOldOutputDIBSection = (HBITMAP__ *)Module1.SelectObject(hDCOuputMemoryDC, hbitmapOutputDIBSection);
			
				//Create the GDI wrapper
				System.Drawing.Graphics pGraphics = System.Drawing.Graphics.FromHdc( new IntPtr((void *)hDCOuputMemoryDC));
				if(m_pGraphics != null)
					m_pGraphics.Dispose();
				//set the new GDI wrapper
				m_pGraphics = pGraphics;
			}

			// The chosen depth overrides the screen depth taken in Init.
			nOutputColorDepth = nCreateColorDepth;
			InitColorMaterialForPallete();		

			if(nOutputColorDepth == 8)
			{
				colorMaterial.RealizePaletteColors(hDCOuputMemoryDC);
			}

			return true;
		}
		#endregion Internal Utility
	}
}
