using System;
using System.Drawing;
using System.Collections;
using System.Security.Permissions;
using System.Windows.Forms;
using Nevron;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLWindowRenderSurface.
	/// </summary>
	public class GLWindowRenderSurface : GLRenderSurface
	{
		/// <summary>
		/// The list of active OpenGL surfaces.
		/// </summary>
		static internal SortedList s_pActiveOpenGLSurfaceList ;
#region Fields
		//OpenGL surface in which the window render surface draws
		/// <summary>
		/// The surface.
		/// </summary>
		protected unsafe HWND__*		m_hwnd;
		/// <summary>
		/// The drawing context
		/// </summary>
		protected unsafe HDC__*		m_hDrawingContext;
#endregion

#region Constructor/Destructor
		static GLWindowRenderSurface()
		{
			s_pActiveOpenGLSurfaceList		= new SortedList();
		}
		/// <summary>
		/// Disposes the render surface.
		/// </summary>
		public override void Dispose()
		{
			GC.SuppressFinalize(this);
			Clear();
		}
#endregion
#region Public override
		/// <summary>
		/// Activates the device.
		/// </summary>
		public override unsafe void Activate()
		{ 
			// The counter nests activations; only the outermost call sets the pixel format and
			// makes the shared context current.
			if(s_nActiveSurface++ == 0)
			{
				if(s_pOwner != null)
				{
					// s_bForceABGR selects descriptor type 0, otherwise 1.
					int nTypePFD = s_bForceABGR?0:1;
					s_pOwner.SetPixelFormatDescriptor(m_hDrawingContext,nTypePFD);
				}
				Gl.wglMakeCurrent(m_hDrawingContext, s_hRC); 
			}
		}
		/// <summary>
		/// Deactivates the device.
		/// </summary>
		public override unsafe void Deactivate()
		{ 
			// Only the last matching Deactivate releases the context and swaps buffers; each
			// Activate must be paired with one Deactivate.
			if(--s_nActiveSurface == 0)
			{
				Gl.wglMakeCurrent(0,0); 
				Gl.SwapBuffers(m_hDrawingContext);
			}
		}
		/// <summary>
		/// Refreshes the control.
		/// </summary>
		public override unsafe void Refresh()
		{
			if(m_hwnd!=null)
			{
				int nEraseBKGround ;
				nEraseBKGround= 1;

				Gl.InvalidateRect(m_hwnd, 0, nEraseBKGround); 
			}
		}
		/// <summary>
		/// Captures the mouse.
		/// </summary>
		public override unsafe void CaptureMouse()
		{
			if(m_hwnd!=null)
				Gl.SetCapture(m_hwnd);
		}
		/// <summary>
		/// Sets the cursor.
		/// </summary>
		public override void SetCursor(System.Windows.Forms.Cursor pCursor)
		{
			System.Windows.Forms.Cursor.Current = pCursor;
		}
		/// <summary>
		/// Releases the mouse capture.
		/// </summary>
		public override unsafe void ReleaseMouseCapture()
		{
			if(m_hwnd!=null)
				Gl.ReleaseCapture();
		}
#endregion
#region Public
		/// <summary>
		/// Gets the inner handle.
		/// </summary>
		public unsafe HWND__* InnerHWND
		{
			get{return m_hwnd;}
		}
		/// <summary>
		/// Called when the control is resized.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual unsafe void OnResize(object sender, EventArgs e)
		{
			System.Drawing.Rectangle rect = m_pControl.ClientRectangle;
			Size pSize ;
			Rectangle r;
			r = rect;
			pSize = new Size(r.Width,r.Height);
			s_pLastSurfaceSize = pSize;
			// The inner window is resized to the whole client area, and the selection state is
			// cleared because its pixel data no longer matches the new size.
			Gl.MoveWindow(m_hwnd,0,0,r.Width,r.Height,Gl.TRUE);
			s_pDevice.ClearSelectionState();
		}
#endregion
#region Internal
		internal void OnPaint(uint message, uint wParam, int lParam)
		{
			s_pDevice.Render();
		}
		internal  void OnDestroy(uint message, uint wParam, int lParam)
		{
			// GL resources are freed before the base clear, while the window still exists.
			s_pDevice.ClearGLResources();
			base.Clear();
		}
		internal override unsafe void GetPixelColor(int nX, int nY,byte* arrPoint)
		{
			// Alignment 1 keeps the single 3 byte RGB pixel from being padded; dithering is turned
			// off so the read color is exact, then turned back on.
			Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);       //for tight pixel packing
			Gl.glDisable(Gl.GL_DITHER);
			// arrPoint must hold at least 3 bytes.
			Gl.glReadPixels(nX,nY,1,1,Gl.GL_RGB,Gl.GL_UNSIGNED_BYTE,(void*)arrPoint);
			Gl.glEnable(Gl.GL_DITHER);
		}
		internal override void GetData(ref RenderSurfaceInfo pRenderSurfaceInfo)
		{
			pRenderSurfaceInfo.s_bTransparent = false;
			pRenderSurfaceInfo.s_pControl     = m_pControl;
			Size size = SurfaceDimensions;
		
			pRenderSurfaceInfo.s_pControlSize	= size;
			pRenderSurfaceInfo.s_pOwner			= s_pSurfaceOwner; 
		}
		/// <summary>
		/// Gets the drawing context.
		/// </summary>
		/// <returns></returns>
		internal virtual unsafe HDC__* GetDrawingContext()
		{
			return m_hDrawingContext;
		}
#endregion
	}
}
