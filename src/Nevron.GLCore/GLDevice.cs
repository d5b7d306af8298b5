using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Nevron.GLCore.Win32Structs;
using Nevron.GLCore.Win32Enumerations;

namespace Nevron.GLCore
{
	/// <summary>
	/// GLDevice wraps the OpenGL rendering library and provides high level methods
	/// for 2D\3D rendering
	/// </summary>
    unsafe public partial class GLDevice : IDisposable
    {

		public static sbyte * m_sGLWindowClassName;
		
		#region Constructors

		unsafe public GLDevice()
		{
			m_bHardwareAcceleration = true;
			m_pRenderSurface = null;
			m_pTexture = null;
			m_pTextureMapper = null;
			m_lObjectCounter = 0;
			m_bRenderLargeBitmapsOnPortions = false;
			m_bMaxBitmapSizeEqualsScreen = false;
			m_lMaxBitmapHeight = GL_DEFAULT_MAX_BITMAP_SIZE;
			m_lMaxBitmapWidth = GL_DEFAULT_MAX_BITMAP_SIZE;
			m_bAntialiasingEnabled = true;
			m_bJitteringEnabled = false;
			m_lJitteringSteps = 2;
			m_fJitteringDeviation = 1f;
			m_fJitterOffsetW = 0;
			m_fJitterOffsetH = 0;
			m_eRenderMode = GLRenderMode.rmImage;
			m_pImageMapState = null;
			m_lObjectCount = 0;
			m_fScale2DObjects = 1f;
			m_fCoordRatio = 1f;
			m_pFormControlCallback = null;
			m_bCacheSelectionRendering = true;
			m_pTextBrush = null;

			RectangleF rectCameraMargin = new RectangleF(0, 0, 0, 0);
			m_rectCameraMargin = rectCameraMargin;

			this.m_bBlending = true;
			this.m_bLightingEnabled = true;
			this.m_bLightingActive = true;
			this.m_pTextures = new GLTextureCollection(this);
			this.m_pFonts = new GLFontCollection(this);

			// The native vertex array is allocated raw and then constructed in place; if
			// construction throws, the finally block frees the raw allocation so it does not leak.
			// When the allocation returns null, construction is skipped and the field stays null.
			GLVertexArray * pVertexArray = (GLVertexArray *) NativeMethods.@new((uint) sizeof(GLVertexArray));
			GLVertexArray * pConstructedArray = null;
			bool bConstructed = false;
			try
			{
				if (pVertexArray != null)
					pConstructedArray = NativeMethods.GLvertexarray_Construct(pVertexArray);
				bConstructed = true;
			}
			finally
			{
				if (!bConstructed)
					NativeMethods.delete(pVertexArray);
			}

			this.m_lVertexArray = pConstructedArray;
			// The vertex array capacity reuses the default maximum bitmap size constant, 1024.
			NativeMethods.GLvertexarray_Init(m_lVertexArray, GL_DEFAULT_MAX_BITMAP_SIZE);
			this.m_pInteractOp = null;
		}
		
		#endregion
		
	
      #region IDispose implementation
		public virtual void Dispose() 
		{
			System.GC.SuppressFinalize (this);
         
			// Free the native opengl resources
			ClearGLResources();
			m_pTextures.Dispose();
			m_pFonts.Dispose();

			if (m_pTextBrush != null)
			{
				m_pTextBrush.Dispose();
				m_pTextBrush = null;
			}

			if (m_pRenderSurface != null)
			{
				m_pRenderSurface.Dispose();
				m_pRenderSurface = null;
			}

			// Free the created geometry
			Sphere.Dispose();
			LineArray.Dispose();
			LineStrip.Dispose();
			
			// Free the vertex array
			FreePrimitives();
		}
		
		#endregion

		public virtual void OnRender()
		{
		}

		internal void Init(ref RenderSurfaceInfo rRenderSurfaceInfo)
		{
			// Unpacks the surface description and forwards it to the public Init overload.
			Init(rRenderSurfaceInfo.m_bRenderToBitmap, 
				rRenderSurfaceInfo.m_pOuterControl,
				rRenderSurfaceInfo.m_SurfaceDimensions,
				rRenderSurfaceInfo.m_nColorDepth);
		}

		/// <summary>
		/// Method Init initializes the GL Device.
		/// </summary>
		/// <param name="bRenderToBitmap">If this parameter is true the created surface will be virtual and will render in a bitmap.
		/// Otherwise the created surface will be non virtual and will be attached to the displayed control.
		/// </param>
		/// <param name="pOuterControl">Control pointer to a valid displayed Win32 control. If this parameter is non NULL and the
		/// control is valid the device will work in non virtual mode, otherwise if the the control is NULL or ont valid the device
		/// will work in virtual mode and will be able to render to a bitmap</param>
		/// <param name="SurfaceDimensions">Defines the dimensions of the device's rendering surface.</param>
        /// <param name="ColorDepth">Defines the device rendering surface's color depth</param>
		public void Init([MarshalAsAttribute(UnmanagedType.U1)] bool bRenderToBitmap, Control pOuterControl, Size SurfaceDimensions, int ColorDepth)
		{
			// Create a render context for the GL
			bool bFirstTime = false;

			// When no primitives exist yet, the shared shape primitives are built once. When a
			// surface exists, its textures and fonts are released while its context still
			// exists, and then the surface is disposed.
			if (this.m_pRenderSurface == null)
			{
                bFirstTime = (this.Sphere == null);
                if (bFirstTime)
                    CreateGLPrimitives();
			}
			else
			{
				bFirstTime = false;
				ClearGLResources();
				this.m_pRenderSurface.Dispose();
			}

			// A bitmap surface is created whenever bitmap rendering is requested, regardless of
			// whether a control is passed.
			if (bRenderToBitmap)
				this.m_pRenderSurface = new GLBitmapRenderSurface(this);
			else
				this.m_pRenderSurface = new GLWindowRenderSurface(this);
		
			this.m_pRenderSurface.Init(pOuterControl, SurfaceDimensions, ColorDepth);

			// Select the GL context
			try
			{
				// The context must be current for the GL state calls that follow. The finally
				// block always deactivates it, even when initialization throws.
				SelectContext(true);

                InitOpenGLContext();

                // Textures and fonts were cleared from the old context above, so they are rebuilt
                // in the new one. On the first call there is nothing to rebuild.
                if (!bFirstTime)
					CreateGLResources();

				this.InitializeGLState();
			}
			finally
			{
				SelectContext(false);
			}



		}

		/// <summary>
		/// Method Refresh displays the visual surface using the render method defined with the Init method. The method uses the
		/// cached rendered image.
		/// </summary>
		public void Refresh()
		{
			// A refresh invalidates the cached selection map, so the next point lookup renders a
			// new one.
			if (m_pRenderSurface != null)
				m_pRenderSurface.Refresh();

			if (m_pImageMapState != null)
			{
				m_pImageMapState.Dispose();
				m_pImageMapState = null;
			}
		}

		/// <summary>
		/// Method SelectContext (de)activates the GL render context.
		/// </summary>
		/// <param name="bSelect">If this parameter is true then the thread's current GL render context is activated
		/// for the device's rendering surface. Othewise the render contex for the device's surface is deactivated.</param>
		/// <returns></returns>
		[return:MarshalAsAttribute(UnmanagedType.U1)]
		public bool SelectContext([MarshalAsAttribute(UnmanagedType.U1)] bool bSelect)
		{
			// Returns false without any GL call when no surface exists yet.
			if (this.m_pRenderSurface == null) return false;
			if (bSelect)
			{
				this.m_pRenderSurface.Activate();
			}
			else
			{   
				m_pRenderSurface.Deactivate();
			}
			return true;
		}

		/// <summary>
		/// Method IsBitmapRenderSurface checks if the device is currently using bitmap rendering surface.
		/// </summary>
		/// <returns></returns>
		[return:MarshalAsAttribute(UnmanagedType.U1)]
		public bool IsBitmapRenderSurface()
		{
			if (this.m_pRenderSurface == null)
			{
				return false;
			}

			if (!((this.m_pRenderSurface as GLBitmapRenderSurface)==null))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Method RenderToBitmap renders the scene to a bitmap with size as that of the device's surface size.
		/// </summary>
		/// <param name="pBitmap"></param>
		public void RenderToBitmap(Bitmap pBitmap)
		{
			// Comparison of old and new surface descriptions decides whether a temporary bitmap
			// surface is needed. When they match, the current surface is reused as is.
			RenderSurfaceInfo newRSInfo = new RenderSurfaceInfo();
			RenderSurfaceInfo oldRSInfo = new RenderSurfaceInfo();
			GLRenderSurface pRenderSurface = null;
            bool bReinitSurface;

			// Fill out the new render surface information with the given bitmap information.
			newRSInfo.m_bRenderToBitmap = true;
			newRSInfo.m_pOuterControl = null;
			newRSInfo.m_SurfaceDimensions = pBitmap.Size;
			newRSInfo.m_nColorDepth = Image.GetPixelFormatSize(pBitmap.PixelFormat);

			// Fill out the out information with the current surface information.
			m_pRenderSurface.GetRenderSurfaceInfo(ref oldRSInfo);

			// See if there is a difference in the render surface settings.
			bReinitSurface = (oldRSInfo == newRSInfo) ? false : true;

			// If there is difference in the surface settings assigned a virtual surface 
			// to the device and re-initialize it.
			if (bReinitSurface)
			{
				// The old surface is detached but not disposed, so it can be restored once the
				// bitmap is drawn. The new surface is always created with 24-bit colour, whatever
				// the pixel format of the bitmap.
				pRenderSurface = this.ReleaseRenderSurface();
				Init(true, oldRSInfo.m_pOuterControl, new Size(pBitmap.Size.Width, pBitmap.Size.Height), 24);
			}

			// Do the scene render in the bitmap.
			RenderToBitmapInternal(pBitmap);

			// Restore the render surface if it was used.
			if (bReinitSurface) 
				this.SwitchRenderingContext(pRenderSurface);
		}

		/// <summary>
		/// Method RenderToGrayBitmap renders the scene to a bitmap, and converts the rendered bitmap to a gray scaled one.
		/// </summary>
		/// <param name="pBitmap"></param>
		public void RenderToGrayBitmap(Bitmap pBitmap)
		{
			// The grey-scale conversion works on the bitmap after it has been rendered, so the
			// order of these calls matters.
			RenderToBitmap(pBitmap);
			GLEffectsPipeline newEffectsPipeline = new GLEffectsPipeline(pBitmap);
			newEffectsPipeline.ConvertToGrayScale();
		}

		/// <summary>
		/// Method RenderToBitmapAndLeaveSurface renders the scene to a bitmap with size as that of the Bitmap parameter.
		/// </summary>
		/// <param name="pBitmap"></param>
		public void RenderToBitmapAndLeaveSurface(Bitmap pBitmap)
		{
			// Same steps as RenderToBitmap, except that the bitmap surface stays attached
			// afterwards and the previous surface is disposed.
			RenderSurfaceInfo newRSInfo = new RenderSurfaceInfo();
			RenderSurfaceInfo oldRSInfo = new RenderSurfaceInfo();
			GLRenderSurface pRenderSurface = null;
			bool bReinitSurface;

			// Fill out the new render surface information with the given bitmap information.
			newRSInfo.m_bRenderToBitmap = true;
			newRSInfo.m_pOuterControl = null;
			newRSInfo.m_SurfaceDimensions = pBitmap.Size;
			newRSInfo.m_nColorDepth = Image.GetPixelFormatSize(pBitmap.PixelFormat);

			// Fill out the out information with the current surface information.
			this.m_pRenderSurface.GetRenderSurfaceInfo(ref oldRSInfo);

			// See if there is a differnece in the render surface settings.
			bReinitSurface = (oldRSInfo == newRSInfo) ? false : true;

			// If there is difference in the surface settings assigned a virtual surface 
			// to the device and re-initialize it.
			if (bReinitSurface)
			{
				pRenderSurface = this.ReleaseRenderSurface();
				Init(true, oldRSInfo.m_pOuterControl, new Size(pBitmap.Size.Width, pBitmap.Size.Height), 24);

				if (pRenderSurface != null)
					pRenderSurface.Dispose();
			}

			// Render the scene in the bitmap.
			RenderToBitmapInternal(pBitmap);
		}

		/// <summary>
		/// Method ResetSelectionState clears the mapping information from the 2D image map without creating new one.
		/// </summary>
		public void ResetSelectionState()
		{
			// In image mode there is no selection map, and m_pImageMapState may be null. The
			// selection and mask cases assume a map was created through GetImageMapState.
			switch (m_eRenderMode)
			{
				// Clears the map only in selection and mask modes.
				case GLRenderMode.rmSelection:
				case GLRenderMode.rmMask:

					m_pImageMapState.Reset();
					break;
			}
		}

		/// <summary>
		/// Method ClearSelectionState clears the image map state.
		/// </summary>
		public void ClearSelectionState()
		{
			// This only drops the reference without disposing it. The bitmap is freed later by the
			// garbage collector.
			this.m_pImageMapState= null;
		}

		/// <summary>
		/// Method ClearGLResources clears all GL resources thread GL render context is
		/// activated and the rendering surface is valid.
		/// </summary>
		public void ClearGLResources()
		{
            // GL resources can only be released with a live window context, so nothing happens
            // when there is no surface or no application window.
            if (this.m_pRenderSurface != null && this.m_pRenderSurface.GetApplicationWnd() != null)
            {
				try
				{
					SelectContext(true);
					m_pTextures.ClearGLResources();
					m_pFonts.ClearGLResources();
				}
				finally
				{
					SelectContext(false);
				}
            }
		}

		/// <summary>
		/// Method AttachInteractivity attaches a collection for interctivity operations to the current device.
		/// </summary>
		/// <param name="pInteractOp">A valid non NULL pointer to a GLInteractivityOperationsCollection instance,
		/// this collection will be attached to the GLDevice, and filled out by developer with user defined operations.
		/// On OnMouse* calls the assigned operations to this device will be invoked for the specific event.</param>
		public void AttachInteractivity(GLInteractivityOperationsCollection pInteractOp)
		{
			// A null argument is ignored, which keeps any previously attached collection in place.
			if (pInteractOp != null)
			{
				this.m_pInteractOp = pInteractOp;
				this.m_pInteractOp.Rebind(this, this.m_pFormControlCallback);
			}
		}

		#region Rendering methods
		/// <summary>
		/// Method ActivatePolygonRendering enabls specific rendering features for polygon rendering
		/// e.g. culling, lighting .. etc
		/// </summary>
		public void ActivatePolygonRendering()
		{
			// Culling is enabled in every render mode. Blending and lighting are changed only in
			// image mode, so selection colours are left untouched.
			Gl.glEnable(Enabling.GL_CULL_FACE);
			

			if (this.m_eRenderMode == GLRenderMode.rmImage)
			{
				Gl.glDisable(Enabling.GL_BLEND);
				
				if (this.m_bLightingEnabled)
				{
					Gl.glEnableClientState(ClientStates.GL_NORMAL_ARRAY);
			 		Gl.glEnable(Enabling.GL_LIGHTING);
					this.m_bLightingActive = true; 
				}
				else
				{
					Gl.glDisableClientState(ClientStates.GL_NORMAL_ARRAY);
					Gl.glDisable(Enabling.GL_LIGHTING);
					this.m_bLightingActive = false; 
				}
					
			}
		}
		/// <summary>
		/// Method DeactivatePolygonRendering disables polygon specific rendering features. This
		/// should be called after each activate event, to ensure performance.
		/// </summary>
		unsafe public void DeactivatePolygonRendering()
		{
			// Every Deactivate method flushes the batched vertices, so they are drawn with the
			// state that was active when they were queued.
			NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);
		}

		/// <summary>
		/// Method ActivateAlphaRendering eanbles specific rendering features for alpha
		/// rendering procedures.
		/// </summary>
		public void ActivateAlphaRendering()
		{
			// In image mode, transparent geometry is drawn blended, without culling and without
			// depth writes, so surfaces behind it stay visible. DeactivateAlphaRendering turns
			// depth writes back on.
			switch (this.m_eRenderMode)
			{
				case GLRenderMode.rmImage:
	            
					Gl.glEnable(Enabling.GL_BLEND);
		
					Gl.glDisable(Enabling.GL_CULL_FACE);
		
			
					if (this.m_bLightingEnabled)
					{
						Gl.glEnableClientState(ClientStates.GL_NORMAL_ARRAY);
			 			Gl.glEnable(Enabling.GL_LIGHTING);
						this.m_bLightingActive = true; 
					}
					else
					{
						Gl.glDisableClientState(ClientStates.GL_NORMAL_ARRAY);
						Gl.glDisable(Enabling.GL_LIGHTING);
						this.m_bLightingActive = false; 
					}
		
					Gl.glDepthMask ((sbyte)Gl.GL_FALSE);

					break;

				default:

					// Selection and mask modes keep culling on and never blend, so the flat ID
					// colours stay exact.
					Gl.glEnable(Enabling.GL_CULL_FACE);
	
					break;
			}
		}
		/// <summary>
		/// Method DeactivateAlphaRendering disables specific rendering features for
		/// alpha rendering procedues.
		/// </summary>
		unsafe public void DeactivateAlphaRendering()
		{
			NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);

			Gl.glDepthMask ((sbyte)Gl.GL_TRUE);
		}

		/// <summary>
		/// Method ActivateLineRendering enables specific rendering features for
		/// line rendering procedures.
		/// </summary>
		public void ActivateLineRendering()
		{
			switch (this.m_eRenderMode)
			{
				case GLRenderMode.rmImage:

					// Lines are drawn untextured and unlit, and the cached texture is cleared so
					// that the next SetTexture call binds it again.
					Gl.glDisable( Enabling.GL_TEXTURE_2D );

					// Remove the texture
					m_pTexture = null;
					m_pTextureMapper = null;

					// Disable the lighting
					Gl.glDisable(Enabling.GL_LIGHTING);

					// Disable client light
					Gl.glDisableClientState(ClientStates.GL_NORMAL_ARRAY);
					m_bLightingActive = false;
            
					if (this.m_bAntialiasingEnabled)
					{
						Gl.glEnable(Enabling.GL_LINE_SMOOTH);
						Gl.glEnable(Enabling.GL_POINT_SMOOTH);
						Gl.glEnable(Enabling.GL_BLEND);

						m_bBlending = true;
					}
					else
					{
						Gl.glDisable(Enabling.GL_LINE_SMOOTH);
						Gl.glDisable(Enabling.GL_POINT_SMOOTH);
						Gl.glDisable(Enabling.GL_BLEND);

						m_bBlending = false;
					}

					break;

				default:

					// Outside image mode only line smoothing follows the antialiasing flag.
					if (this.m_bAntialiasingEnabled)
						Gl.glEnable(Enabling.GL_LINE_SMOOTH);
					else
						Gl.glDisable(Enabling.GL_LINE_SMOOTH);

					break;
			}
          
		}
		
		/// <summary>
		/// Method DeactivateLineRendering disables specific rendering features for
		/// line rendering procedures.
		/// </summary>
		unsafe public void DeactivateLineRendering()
		{
			NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);

			Gl.glDisable(Enabling.GL_POINT_SMOOTH);
			// Restores the depth and colour masks, which may have been changed while lines were
			// drawn.
			Gl.glDepthMask (Gl.GL_TRUE);
			Gl.glColorMask (Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE, Gl.GL_TRUE);
		}

		/// <summary>
		/// Method Activate2DRendering activates specific rendering features for rendering 2D objects.
		/// </summary>
		public void Activate2DRendering()
		{
			// 2D overlays are drawn with no depth test, no depth writes and no culling, so they
			// always appear on top. Deactivate2DRendering restores depth testing and depth writes.
			Gl.glDepthMask (Gl.GL_FALSE);
			Gl.glDisable(Enabling.GL_DEPTH_TEST);
			Gl.glDisable(Enabling.GL_CULL_FACE);
		    
			if (this.m_eRenderMode == GLRenderMode.rmImage)
			{
				// Disable client light
				Gl.glDisableClientState(ClientStates.GL_NORMAL_ARRAY);
				Gl.glDisable(Enabling.GL_LIGHTING);
				m_bLightingActive = false;
				
				// Only the flag is cleared here; GL_BLEND itself is left as it was.
				this.m_bBlending = false;
			}
		}
        /// <summary>
		/// Method Deactivate2DRendering desctivates the specific 2D rendering features.
		/// </summary>
		unsafe public void Deactivate2DRendering()
		{
			NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);
			Gl.glDepthMask (Gl.GL_TRUE);
			Gl.glEnable(Enabling.GL_DEPTH_TEST);
			Gl.glDisable(Enabling.GL_BLEND);
		}

		/// <summary>
		/// Method Activate2DTexts activates specific rendering features for 2D text rendering.
		/// </summary>
		public void Activate2DTexts()
		{
			if (this.m_eRenderMode == GLRenderMode.rmImage)
			{
				Gl.glEnable(Enabling.GL_BLEND);
				Gl.glEnableClientState(ClientStates.GL_TEXTURE_COORD_ARRAY);
			}
		}
        /// <summary>
		/// Method Deactivate2DTexts desctivates the specific 2D text rendering features.
		/// </summary>
		unsafe public void Deactivate2DTexts()
		{
			// Flushes any queued glyph quads before the texture coordinate array is turned off.
			NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);
			Gl.glDisableClientState(ClientStates.GL_TEXTURE_COORD_ARRAY);
		}

		/// <summary>
		/// Method Activate2DPolygons activates specific rendering features for 2D polygon rendering.
		/// </summary>
		/// <param name="bEnableBlending">This parameter controls the alpha blending, defining weather or not it should be enabled</param>
		public void Activate2DPolygons([MarshalAsAttribute(UnmanagedType.U1)] bool bEnableBlending)
		{
			if (this.m_eRenderMode == GLRenderMode.rmImage)
			{
				if (bEnableBlending)
					Gl.glEnable(Enabling.GL_BLEND);
				else
					Gl.glDisable(Enabling.GL_BLEND);
			}
		}

		/// <summary>
		/// Method Deactivate2DPolygons desctivates the specific 2D polygon rendering features.
		/// </summary>
		unsafe public void Deactivate2DPolygons()
		{
			NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);
		}

		/// <summary>
		/// Method Activate2DLines activates specific rendering features for 2D lines rendering.
		/// </summary>
		/// <param name="bEnableBlending">This parameter controls the alpha blending, defining weather or not it should be enabled</param>
		public void Activate2DLines([MarshalAsAttribute(UnmanagedType.U1)] bool bEnableBlending)
		{
			if (this.m_eRenderMode == GLRenderMode.rmImage)
			{
				Gl.glDisable(Enabling.GL_TEXTURE_2D);
				
				// Remove the texture
				m_pTexture = null;
				m_pTextureMapper = null;
					
				// Blending and line smoothing are used only when the caller asks for blending and
				// antialiasing is enabled.
				if ((bEnableBlending) && m_bAntialiasingEnabled)
				{
					Gl.glEnable(Enabling.GL_BLEND);
					
					Gl.glEnable(Enabling.GL_LINE_SMOOTH);
 				}
				else
				{
					Gl.glDisable(Enabling.GL_BLEND);
					
					Gl.glDisable(Enabling.GL_LINE_SMOOTH);
				}
			}
		}
		
		/// <summary>
		/// Method Activate2DLinesNoAA activates the device for 2D line drawing with not antialiasing
		/// </summary>
		public void Activate2DLinesNoAA()
		{
			if (this.m_eRenderMode == GLRenderMode.rmImage)
			{
				Gl.glDisable(Enabling.GL_TEXTURE_2D);
				
				// Remove the texture
				m_pTexture = null;
				m_pTextureMapper = null;
				
				Gl.glDisable(Enabling.GL_LINE_SMOOTH);
				Gl.glDisable(Enabling.GL_BLEND);
			}
		}

		/// <summary>
		/// Method Deactivate2DLines desctivates the specific 2D lines rendering features.
		/// </summary>
		unsafe public void Deactivate2DLines()
		{
			NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);
		}

		#endregion

		/// <summary>
		/// SetEventSink assigns event sink interface that will be used to process the events from GL objects int places
		/// where it is applicable.
		/// </summary>
		/// <param name="pObjectEventSink"></param>
		unsafe public void SetEventSink(IObjectEventSink pObjectEventSink, int nID)
		{
			// Selection mode encodes the map ID in the vertex colour, using the low three bytes as
			// red, green and blue. For example, ID 0x00010005 becomes red 5/255, green 0, blue
			// 1/255. The batch is flushed first so that earlier objects keep their own colour.
			// Only 24 bits can be encoded, so bits above 0xFFFFFF are lost.
			switch (m_eRenderMode)
			{
				case GLRenderMode.rmSelection:

					NativeMethods.GLvertexarray_RenderArray(this.m_lVertexArray);

					uint _nEventMapID;
					_nEventMapID = m_pImageMapState.AddObject(pObjectEventSink, nID);
					Gl.glColor3f((byte)(_nEventMapID) * 1f/255f, (byte)(_nEventMapID>>8) * 1f/255f, (byte)(_nEventMapID>>16) * 1f/255f);
					break;

				// Mask mode draws the first object in black and every later object in white,
				// tracking them with the map's counter.
				case GLRenderMode.rmMask:

					if (m_pImageMapState.ObjectCounter != 0)
						Gl.glColor3f(1f, 1f, 1f);
					else
						Gl.glColor3f(0f, 0f, 0f);

					m_pImageMapState.IncrObjectCounter();

					break;
			}
		}

		/// <summary>
		/// SetEventSinkBackground assigns event sink interface that will be used to process the events from GL objects but the
		/// color will be set as a clear color that will be spread as background for the all GL surface.
		/// </summary>
		/// <param name="pObjectEventSink"></param>
		unsafe public void SetEventSinkBackground(IObjectEventSink pObjectEventSink)
		{
			switch (this.m_eRenderMode)
			{
				// Same 24-bit colour encoding as SetEventSink, applied to the clear colour so that
				// every pixel not covered by geometry resolves to this sink.
				case GLRenderMode.rmSelection:
					{
						NativeMethods.GLvertexarray_RenderArray(  m_lVertexArray );

						uint _nEventMapID;
						_nEventMapID = m_pImageMapState.AddObject(pObjectEventSink, 0);
						Gl.glClearColor((byte)(_nEventMapID) * 1f/255f, (byte)(_nEventMapID>>8) * 1f/255f, (byte)(_nEventMapID>>16) * 1f/255f, 0);
						break;
					}

				case GLRenderMode.rmMask:
					if (m_pImageMapState.ObjectCounter != 0)
						Gl.glClearColor(1f, 1f, 1f, 0f);
					else
						Gl.glClearColor(0f, 0f, 0f, 0f);

					m_pImageMapState.IncrObjectCounter();
					break;
			}
		}

		/// <summary>
		/// Method SetTexture Assigns a texture to be rendered with following 3D object.
		/// </summary>
		/// <param name="pTexture">Instance for GLTexture from the device's collection</param>
		/// <param name="pTextureMapper">Pointer to a GLTextureMapper instance that defines the mapping that should
		/// be applied for all following 3D objects when texturing</param>
		unsafe public void SetTexture(GLTexture pTexture, GLTextureMapper pTextureMapper)
		{
			// Outside image mode no texture is bound, and the cached texture is cleared so that
			// image mode rebinds it. In image mode nothing changes when the texture and mapper are
			// already current.
			if (this.m_eRenderMode != GLRenderMode.rmImage)
			{
				m_pTexture = null;
				m_pTextureMapper = null;
			}
			else if ((m_pTexture != pTexture) || (m_pTextureMapper != pTextureMapper))
			{
				// Flushes queued vertices before the bound texture changes, so they are drawn with
				// the previous texture.
				NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);

				m_pTexture = pTexture;
				m_pTextureMapper = pTextureMapper;

				if (pTexture != null)
				{
					pTexture.Activate();
					
					if (pTextureMapper!= null)
					{
						// S and T texture coordinates are generated automatically only when a
						// mapper is supplied.
						Gl.glEnable(Enabling.GL_TEXTURE_GEN_S);
						Gl.glEnable(Enabling.GL_TEXTURE_GEN_T);
					}
					else
					{
						Gl.glDisable(Enabling.GL_TEXTURE_GEN_S);
						Gl.glDisable(Enabling.GL_TEXTURE_GEN_T);
					}
				}
				else
					Gl.glDisable(Enabling.GL_TEXTURE_2D);
			}
		}

		/// <summary>
		/// Method SetColor assigns RGBA color attributes to any object that is rendered afterwards.
		/// </summary>
		/// <param name="r">Red component of the color</param>
		/// <param name="g">Green component of the color</param>
		/// <param name="b">Blue component of the color</param>
		/// <param name="a">Alpha blending factor of the color</param>
		unsafe public void SetColor(float r, float g, float b, float a)
		{
			// Outside image mode, colours are owned by the selection and mask encoding, so the
			// request is ignored. Queued vertices are flushed so that they keep the old colour.
			if (this.m_eRenderMode == GLRenderMode.rmImage)
			{
				NativeMethods.GLvertexarray_RenderArray( m_lVertexArray );
				Gl.glColor4f(r, g, b, a);
			}
		}

		/// <summary>
		/// Method SetLineProperties assignes line rendering attributes to any line rendered afterwards.
		/// </summary>
		/// <param name="fWidth">Line width size</param>
		/// <param name="nPattern">Represents the stripple pattern that should be applied to the rendering primitive</param>
		/// <param name="nFactor"></param>
		unsafe public void SetLineProperties(float fWidth, short nPattern, short nFactor)
		{
			NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);

			Gl.glLineWidth(fWidth);
			// A pattern of 65535 arrives here as a short with value -1, so this branch is never
			// taken and stippling is always enabled. After the cast to ushort, -1 gives the solid
			// pattern 0xFFFF.
			if (nPattern == 65535)
			{
				Gl.glDisable(Enabling.GL_LINE_STIPPLE);
			}
			else
			{
				Gl.glEnable(Enabling.GL_LINE_STIPPLE);
				ushort _nPattern = (ushort)nPattern;
				Gl.glLineStipple(nFactor, _nPattern);
			}
		}

		/// <summary>
		/// Method SetTextureNF assigns a texture to be rendered with following 3D object.
		/// </summary>
		/// <param name="pTexture">Instance for GLTexture from the device's collection</param>
		/// <param name="pTextureMapper">Pointer to a GLTextureMapper instance that defines the mapping that should
		/// be applied for all following 3D objects when texturing</param>
		public void SetTextureNF(GLTexture pTexture, GLTextureMapper pTextureMapper)
		{
			// Same as SetTexture, but without flushing the vertex array. The caller must flush
			// first if queued vertices need the previous texture.
			if (this.m_eRenderMode != GLRenderMode.rmImage)
			{
				m_pTexture = null;
				m_pTextureMapper = null;
			}
			else if ((m_pTexture != pTexture) || (m_pTextureMapper != pTextureMapper))
			{
				m_pTexture = pTexture;
				m_pTextureMapper = pTextureMapper;

				if (pTexture != null)
				{
					pTexture.Activate();
					
					if (pTextureMapper!= null)
					{
						Gl.glEnable(Enabling.GL_TEXTURE_GEN_S);
						Gl.glEnable(Enabling.GL_TEXTURE_GEN_T);
					}
					else
					{
						Gl.glDisable(Enabling.GL_TEXTURE_GEN_S);
						Gl.glDisable(Enabling.GL_TEXTURE_GEN_T);
					}
				}
				else
					Gl.glDisable(Enabling.GL_TEXTURE_2D);
			}
		}

		/// <summary>
		/// Method SetColor assigns RGBA color attributes to any object that is rendered afterwards.
		/// </summary>
		public void SetColorNF(ref Color rgbColor)
		{
			if (this.m_eRenderMode == GLRenderMode.rmImage)
				Gl.glColor4f((float)(rgbColor).R / 255, (float)(rgbColor).G / 255, (float)(rgbColor).B / 255, (float)(rgbColor).A / 255);
		}

		/// <summary>
		/// Method SetColor assigns RGBA color attributes to any object that is rendered afterwards.
		/// </summary>
		/// <param name="r">Red component of the color</param>
		/// <param name="g">Green component of the color</param>
		/// <param name="b">Blue component of the color</param>
		/// <param name="a">Alpha blending factor of the color</param>
		public void SetColorNF(float r, float g, float b, float a)
		{
			if (this.m_eRenderMode == GLRenderMode.rmImage)
				Gl.glColor4f(r, g, b, a);
		}

		/// <summary>
		/// Method SetLineProperties assignes line rendering attributes to any line rendered afterwards.
		/// </summary>
		/// <param name="fWidth">Line width size</param>
		/// <param name="nPattern">Represents the stripple pattern that should be applied to the rendering primitive</param>
		/// <param name="nFactor"></param>
		public void SetLinePropertiesNF(float fWidth, short nPattern, short nFactor)
		{
			Gl.glLineWidth(fWidth);
			// This checks nFactor rather than nPattern. A short value can never equal 65535, so
			// stippling is always enabled here.
			if (nFactor == 65535)
			{
				Gl.glDisable(Enabling.GL_LINE_STIPPLE);
			}
			else
			{
				Gl.glEnable(Enabling.GL_LINE_STIPPLE);
				ushort _nPattern = (ushort)nPattern;
				Gl.glLineStipple(nFactor, _nPattern);
			}
		}

        /// <summary>
		/// Method EnablePolygonOffset enables the polygon offset for filled polygons.
		/// </summary>
		public void EnablePolygonOffset()
		{
			Gl.glEnable(Enabling.GL_POLYGON_OFFSET_FILL);
        }


		/// <summary>
		/// Method PolygonOffset sets the polygon offset parameters
		/// </summary>
		/// <param name="fFactor"></param>
		/// <param name="fUnits"></param>
		public void PolygonOffset(float fFactor, float fUnits)
        {
			Gl.glPolygonOffset( fFactor, fUnits );
        }

		/// <summary>
		/// Method DisablePolygonOffset disables polygon offset functionality
		/// </summary>
		public void DisablePolygonOffset()
		{
			Gl.glDisable(Enabling.GL_POLYGON_OFFSET_FILL);
		}

		/// <summary>
		/// Method EnableCulling enables face culling functionality
		/// </summary>
		public void EnableCulling()
		{
			Gl.glEnable(Enabling.GL_CULL_FACE);
		}


		/// <summary>
		/// Method DisableCulling disables face culling functionality
		/// </summary>
		public void DisableCulling()
		{
			Gl.glDisable(Enabling.GL_CULL_FACE);
		}

		/// <summary>
		/// Method EnableDepthTest enables depth test functionality for depth buffer
		/// </summary>
		public void EnableDepthTest()
		{
			Gl.glEnable(Enabling.GL_DEPTH_TEST);
		}


		/// <summary>
		/// Method DisableDepthTest disables depth test functionality for depth buffer
		/// </summary>
		public void DisableDepthTest()
		{
			Gl.glDisable(Enabling.GL_DEPTH_TEST);
		}

		/// <summary>
		/// Method DisableClipPlane disables specific clipping plane
		/// </summary>
		/// <param name="nClipPlane">Clipping plane's number</param>
		public void DisableClipPlane(int nClipPlane)
		{
			// Clip planes are numbered from zero and offset from GL_CLIP_PLANE0.
			Gl.glDisable((uint)(nClipPlane + Gl.GL_CLIP_PLANE0));
		}

        /// <summary>
		/// Property CachedGraphicsObject gets the cached graphics context of the device surface control.
		/// </summary>
		public Graphics CachedGraphicsObject
		{
			get
			{
				if (this.m_pRenderSurface == null) return null;
				return (this.m_pRenderSurface.GetCachedGraphicsContext());
			}
		}


		/// <summary>
		/// Property TextBrush gets or sets the current text brush of the device.
		/// </summary>
		public Brush TextBrush
		{
			get 
			{
				return m_pTextBrush;
			}
			set
			{
				// The device owns the brush, so the previous brush is disposed when a new one is
				// assigned.
				if (m_pTextBrush != null)
				{
					m_pTextBrush.Dispose();
					m_pTextBrush = null;
				}

				m_pTextBrush = value;
			}
		}
		


		/// <summary>
		/// Method BeginTransformNF begins transformation of the current OpenGL matrix stack.
		/// </summary>
		unsafe public void BeginTransformNF()
		{
			// The NF variants skip the vertex array flush. Vertices still queued would then be
			// drawn with the matrix that is current at flush time.
			Gl.glPushMatrix ();
		}
		
	
		/// <summary>
		/// Method BeginTransform begins transformation of the current OpenGL matrix stack.
		/// </summary>
		unsafe public void BeginTransform()
		{
			// Flushes queued vertices so that they use the matrix from before the push.
			NativeMethods.GLvertexarray_RenderArray( m_lVertexArray );
			Gl.glPushMatrix ();
		}

		/// <summary>
		/// Method EndTransformNF ends transformation of the current OpenGL matrix stack.
		/// </summary>
		public void EndTransformNF()
		{
			Gl.glPopMatrix();
		}

		/// <summary>
		/// Method EndTransform ends transformation of the current OpenGL matrix stack.
		/// </summary>
		unsafe public void EndTransform()
		{
			NativeMethods.GLvertexarray_RenderArray( m_lVertexArray );
			Gl.glPopMatrix();
		}

		/// <summary>
		/// Method SetRotation applies rotation transformation for the current OpenGL matrix.
		/// </summary>
		/// <param name="angle">Angle of rotation</param>
		/// <param name="x">x component of vector along which the rotation is going to be performed</param>
		/// <param name="y">y component of vector along which the rotation is going to be performed</param>
		/// <param name="z">z component of vector along which the rotation is going to be performed</param>
		public void SetRotation(float angle, float x, float y, float z)
		{
			Gl.glRotatef( angle, x, y, z);
		}	


		/// <summary>
		/// Method SetTranslation applies translation transformation for the current OpenGL matrix.
		/// </summary>
		/// <param name="x">x component of translation vector</param>
		/// <param name="y">y component of translation vector</param>
		/// <param name="z">z component of translation vector</param>
		public void SetTranslation(float x, float y, float z)
		{
			Gl.glTranslatef(x, y, z);
		}	
	


		/// <summary>
		/// Method SetScale appies scale transformations for the current OpenGL matrix.
		/// </summary>
		/// <param name="x">x component of scale vector</param>
		/// <param name="y">y component of scale vector</param>
		/// <param name="z">z component of scale vector</param>
		public void SetScale(float x, float y, float z)
		{
			Gl.glScalef(x, y, z);
		}
	

		/// <summary>
		/// FlushArrays renders all vertices from the vertex array.
		/// </summary>
		unsafe public void FlushArrays()
		{
			NativeMethods.GLvertexarray_RenderArray(m_lVertexArray);
		}
		
		/// <summary>
		/// Method GetImageMapState creates an image map state for the specific device. The method
		/// will create a new image map and will render the scene in it, not affection the render surface's current
		/// render bitmap.
		/// </summary>
		/// <returns>The image map state.</returns>
		public GLImageMapState GetImageMapState()
		{
			// The map is stored before rendering because SetEventSink writes into m_pImageMapState
			// during the selection pass.
			GLImageMapState pImageMapState = new GLImageMapState();
			this.m_pImageMapState = pImageMapState;

			GLRenderMode eRenderMode = m_eRenderMode;

			// Forces selection mode for this pass only and restores the caller's mode afterwards.
			// An exception during rendering would leave the device in selection mode.
			m_eRenderMode = GLRenderMode.rmSelection;

			Size pDim = m_pRenderSurface.SurfaceDimensions;
			pImageMapState.Init(pDim);
			// Renders into the map's bitmap through RenderToBitmap, which may switch to a
			// temporary bitmap surface and then restore the current one.
			RenderToBitmap(pImageMapState.GetBitmap());

			m_eRenderMode = eRenderMode;

			return pImageMapState;
		}

    

		#region EventFunctions
		/// <summary>
		/// added for handling mouse events
		/// </summary>
		/// <param name="e"></param>
		/// <param name="bRelayToParent"></param>
		unsafe public void OnMouseDown(MouseEventArgs e, bool * bRelayToParent)
		{
			// The interaction collection must already be attached with AttachInteractivity,
			// because no null check is made here.
			m_pInteractOp.ProcessMouseEvent(MouseAction.maMouseDown, e, bRelayToParent);
		}
        /// <summary>
		/// Method responsible for handling mouse up events.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="bRelayToParent"></param>
		unsafe public void OnMouseUp(MouseEventArgs e, bool * bRelayToParent)
		{
			m_pInteractOp.ProcessMouseEvent(MouseAction.maMouseUp,e, bRelayToParent);
		}
        /// <summary>
		/// Method responsible for handling mouse move events.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="bRelayToParent"></param>
		unsafe public void OnMouseMove(MouseEventArgs e, bool * bRelayToParent)
		{
			m_pInteractOp.ProcessMouseEvent(MouseAction.maMouseMove,e, bRelayToParent);
		}
        /// <summary>
		/// Method responsible for handling mouse leave events.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="bRelayToParent"></param>
		unsafe public void OnMouseLeave (EventArgs e, bool * bRelayToParent)
		{
			m_pInteractOp.ProcessMouseEvent(MouseAction.maMouseLeave,e,bRelayToParent);
		}
        /// <summary>
		/// Method responsible for handling mouse enter events.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="bRelayToParent"></param>
		unsafe public void OnMouseEnter(EventArgs e, bool * bRelayToParent)
		{
			m_pInteractOp.ProcessMouseEvent(MouseAction.maMouseEnter,e,bRelayToParent);
		}
        /// <summary>
		/// Method responsible for handling mouse hover events.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="bRelayToParent"></param>
		unsafe public void OnMouseHover(EventArgs e, bool * bRelayToParent)
		{
			m_pInteractOp.ProcessMouseEvent(MouseAction.maMouseHover,e,bRelayToParent);
		}
        /// <summary>
		/// Method responsible for handling mouse wheel events.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="bRelayToParent"></param>
		unsafe public void OnMouseWheel(MouseEventArgs e, bool * bRelayToParent)
		{
			m_pInteractOp.ProcessMouseEvent(MouseAction.maMouseWheel,e, bRelayToParent);
		}

		#endregion

        /// <summary>
		/// Method GetGLWindowClassName returns the name of the class of the opengl window
		/// created by the GLDevice's Initialize method.
		/// </summary>
		/// <returns></returns>
		public unsafe static sbyte * GetGLWindowClassName()
		{
			return m_sGLWindowClassName;
		}

		#region Properties

		/// <summary>
		/// Returns a render surface object used internally. You should consider this surface as a read-only
		/// surface, since it is ussed internally by the GL device.
		/// </summary>
		public GLRenderSurface RenderSurface
		{
			get 
			{
				return this.m_pRenderSurface;
			}
		}

        /// <summary>
		/// Property TextureCollection gets the collection of textures used by the current device.
		/// </summary>
		public GLTextureCollection TextureCollection
		{
			get 
			{
				return m_pTextures;
			}
		}

		/// <summary>
		/// Property FontCollection gets a collection of font sets used by the current device.
		/// </summary>
		public GLFontCollection FontCollection
		{
			get
			{
				return m_pFonts;
			}
		}

		/// <summary>
		/// Property GetInteractivityOperationsCollection gets the interactivity operations collection
		/// attached to the device, this collection has valid data when the device is using bitmap rendering.
		/// </summary>
		public GLInteractivityOperationsCollection InteractivityOperations
		{
			get 
			{
				return m_pInteractOp;
			}
		}

		/// <summary>
		/// Property Scale2DObjects gets or sets a scaling value for all fonts that are allocated
		/// in this GLDevice. It's useful to be used with printing
		/// </summary>
		public float Scale2DObjects
		{
			get 
			{
				return m_fScale2DObjects;
			}
			set 
			{
				// Fonts are rescaled only when the value actually changes, inside an activated
				// context, because the font GL resources are rebuilt.
				if (value != m_fScale2DObjects)
				{
					m_fScale2DObjects = value;

					try
					{
						SelectContext(true);

						m_pFonts.SetFontScale(value);
					}
					finally
					{
						SelectContext(false);
					}
				}
			}
		}

		/// <summary>
		/// Property EnableJittering gets or sets the jittering rendering state.
		/// </summary>
		public bool EnableJittering
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				return m_bJitteringEnabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
				m_bJitteringEnabled = value;
			}
		}

		/// <summary>
		/// Property JitteringSteps gets or sets the GL device jittering steps.
		/// </summary>
		public int JitteringSteps
		{
			get 
			{
				return m_lJitteringSteps;
			}
			set 
			{
				m_lJitteringSteps = value;
			}
		}

		/// <summary>
		/// Property JitteringDeviation gets or sets the GL device jittering deviation.
		/// </summary>
		public float JitteringDeviation
		{
			get 
			{
				return m_fJitteringDeviation;
			}
			set 
			{
				m_fJitteringDeviation = value;
			}
		}

		/// <summary>
		/// Property JitterOffsetX returns the jittering offset of the surface on axis X
		/// </summary>
		public float JitterOffsetX
		{
			get 
			{
				return m_fJitterOffsetW;
			}
		}

		/// <summary>
		/// Property JitterOffsetY returns the jittering offset of the surface on axis Y
		/// </summary>
		public float JitterOffsetY
		{
			get 
			{
				return m_fJitterOffsetH;
			}
		}

		/// <summary>
		/// Property CurrentTexture gets the texture that is currently selected by the GLDevice
		/// </summary>
		public GLTexture CurrentTexture
		{
			get 
			{
				return this.m_pTexture;
			}
		}

		/// <summary>
		/// Property CurrentTextureMapper gets the texture mapping information that is currently selected
		/// by the GLDevice
		/// </summary>
		public GLTextureMapper TextureMapper
		{
			get 
			{
				return this.m_pTextureMapper;
			}
		}

		/// <summary>
		/// Property CoordinatesRatio gets or sets the coordinate ration assigned
		/// to the current GLDevice
		/// </summary>
		public float CoordinatesRatio
		{
			get 
			{
				return m_fCoordRatio;
			}
			set 
			{
				m_fCoordRatio = value;
			}
		}

		/// <summary>
		/// Property EnableAntialiasing gets or sets the antialiasing rendering state.
		/// </summary>
		public bool EnableAntialiasing
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{	
				return m_bAntialiasingEnabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
				m_bAntialiasingEnabled = value;
			}
		}

		/// <summary>
		/// Property CacheSelectionRendering controls the caching of the bitmap provided by the surface after selection rendering takes place.
		/// </summary>
		public bool CacheSelectionRendering
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				return m_bCacheSelectionRendering;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
				// Turning caching off drops any cached selection map at once.
				if (!value && m_pImageMapState != null)
				{
					m_pImageMapState.Dispose();
					m_pImageMapState = null;
				}

				m_bCacheSelectionRendering = value;
			}
		}

		/// <summary>
		/// Property EnableHardwareAcceleration gets or sets the hardware acceleration rendering state.
		/// </summary>
        public bool EnableHardwareAcceleration
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				return m_bHardwareAcceleration;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
				m_bHardwareAcceleration = value;
			}
		}

		/// <summary>
		/// Property RenderLargeBitmapsOnPortions gets or sets the property controlling the portion based rendering of bitmaps bigger
		/// than MaxBitmapSizeEqualsScreen
		/// </summary>
		public bool RenderLargeBitmapsOnPortions
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				return m_bRenderLargeBitmapsOnPortions;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
				m_bRenderLargeBitmapsOnPortions = value;
			}
		}

		/// <summary>
		/// Property MaxBitmapSizeEqualsScreen specifies whether the maximum height and width of the rendered bitmap should
		/// be fixed to the screen dimensions. For exporting large amount of images in bitmap
		/// file it should be set to false which is default. The maximum height and width are always limited to 1024 so that they
		/// can be rendered on video cards that do not support this size.
		/// </summary>
		public bool MaxBitmapSizeEqualsScreen
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				return m_bMaxBitmapSizeEqualsScreen;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
				m_bMaxBitmapSizeEqualsScreen = value;
			}
		}

		/// <summary>
		/// Property MaxBitmapHeight gets or sets the maximum bitmap height possible.If MaxBitmapSizeEqualsScreen is set to true
		/// then this property is read only.
		/// </summary>
		public int MaxBitmapHeight
		{
			get 
			{
				return m_lMaxBitmapHeight;
			}
			set 
			{
				m_lMaxBitmapHeight = value;
			}
		}

		/// <summary>
		/// Property MaxBitmapWidth gets or sets the maximum bitmap width possible.If MaxBitmapSizeEqualsScreen is set to true
		/// then this property is read only.
		/// </summary>
		public int MaxBitmapWidth
		{
			get 
			{
				return m_lMaxBitmapWidth;
			}
			set 
			{
				m_lMaxBitmapWidth = value;
			}
		}

		/// <summary>
		/// Property CameraViewportMargin get or sets the camera viewport rect margin, that means the camera margins our a specified rectangle
		/// shrink in all 4 sides.
		/// </summary>
		public RectangleF CameraViewportMargin
		{
			get 
			{
				return m_rectCameraMargin;
			}
			set 
			{
				this.m_rectCameraMargin = value;
			}
		}

        /// <summary>
		/// Property RenderMode gets or sets the render mode of the GLDevice
		/// </summary>
        public GLRenderMode RenderMode
		{
			get 
			{
				return m_eRenderMode;
			}
			set 
			{
				m_eRenderMode = value;
			}
		}

		/// <summary>
		/// Property FormControlCallback gets or sets the IFormControlCallback
		/// assigned to this GLDevice.
		/// </summary>
		public IFormControlCallback FormControlCallback 
		{
			get 
			{
				return m_pFormControlCallback;
			}

			set 
			{
				m_pFormControlCallback = value;
			}
		}
		#endregion

		#region Private methods
	
		/// <summary>
		/// Method FreePrimitives releases the native vertex array
		/// used for batched rendering.
		/// </summary>
		unsafe private void FreePrimitives()
		{
			if (this.m_lVertexArray != null)
			{
				// The vertex array is destroyed explicitly and then deleted, matching the raw
				// allocation followed by in-place construction in the constructor.
				GLVertexArray * pVertexArray = m_lVertexArray;
				if (pVertexArray != null)
				{
					NativeMethods.GLvertexarray_Destruct(pVertexArray);
					NativeMethods.delete(pVertexArray);
				}
				this.m_lVertexArray = null;
			}
		}

		/// <summary>
		/// Method InitializeGLState initializes the OpenGl initial state machine.
		/// </summary>
		private void InitializeGLState()
		{
			// Setup values for z-buffering
			Gl.glClearDepth(1.0f);
			Gl.glEnable(Enabling.GL_DEPTH_TEST);
			Gl.glDepthFunc(Gl.GL_LEQUAL);

			// The default is RIGHT but the system is LEFT
			Gl.glFrontFace(Gl.GL_CW);
			Gl.glCullFace(Gl.GL_BACK);
						
			// Nice perspective calculations
			Gl.glHint(Hinting .GL_PERSPECTIVE_CORRECTION_HINT, Gl.GL_NICEST);
			Gl.glHint(Hinting.GL_LINE_SMOOTH_HINT, Gl.GL_NICEST);
			
			// Blending function. Needed to
			// make 2D graphics work
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

			// Always enabled states
			Gl.glEnableClientState(ClientStates.GL_VERTEX_ARRAY);
			// Vertex arrays and polygon offset stay enabled for the lifetime of the context.
			Gl.glEnable(Enabling.GL_POLYGON_OFFSET_LINE);
			Gl.glEnable(Enabling.GL_POLYGON_OFFSET_FILL);
		}

		/// <summary>
		/// Method DeactivateRenderMode deactivates a render mode in case that the device is currently using a 2D
		/// texture map for rendering.
		/// </summary>
		private void DeactivateRenderMode()
		{
			// check render mode
			switch (this.m_eRenderMode)
			{
				// Selection and mask passes must produce exact flat colours, so texturing,
				// lighting and blending are all turned off.
				case GLRenderMode.rmSelection:
				case GLRenderMode.rmMask:

					Gl.glDisable(Enabling.GL_TEXTURE_2D);

					// Remove the texture
					m_pTexture = null;
					m_pTextureMapper = null;

					// Disable the lighting
					Gl.glDisable(Enabling.GL_LIGHTING);

					// Disable client light
					Gl.glDisableClientState(ClientStates.GL_NORMAL_ARRAY);
					m_bLightingActive = false;

					Gl.glDisable(Enabling.GL_BLEND);
					m_bBlending = false;
            
					break;

				default:

					break;
			}
		}

		/// <summary>
		/// Method CreateGLPrimitives creates all GL primipives in the
		/// cache to avoid context switches.
		/// </summary>
		private void CreateGLPrimitives() 
		{
			// Create all GL primitives. Must be created after
			// device flags have been set
			Bar = new GLBar();
			// Shapes must be created after device flags are set. The sphere takes a subdivision
			// level of 4, and the line array and line strip get a capacity of 64.
			Bar.Init(this);

			Pyramid = new GLPyramid();
			Pyramid.Init(this);

			InvertedPyramid = new GLInvertedPyramid();
			InvertedPyramid.Init(this);

			IntersectedPyramid = new GLIntersectedPyramid();
			IntersectedPyramid.Init(this);

			Cone = new GLCone();
			Cone.Init(this);

			InvertedCone = new GLInvertedCone();
			InvertedCone.Init(this);

			IntersectedCone = new GLIntersectedCone();
			IntersectedCone.Init(this);

			Quad = new GLQuad();
			Quad.Init(this);

			Pie = new GLPie();
			Pie.Init(this);

			Line = new GLLine();
			Line.Init(this);

			Cylinder = new GLCylinder();
			Cylinder.Init(this);

			Sphere = new GLSphere();
			Sphere.Init(this, 4);

			Triangle = new GLTriangle();
			Triangle.Init(this);

			TorusSegment = new GLTorusSegment();
			TorusSegment.Init(this);	

			Diamond2D = new GLDiamond2D();
			Diamond2D.Init(this);
  
			Triangle2D = new GLTriangle2D();
			Triangle2D.Init(this);

			InvertedTriangle2D = new GLInvertedTriangle2D();
			InvertedTriangle2D.Init(this);

			Rectangle = new GLRectangle();
			Rectangle.Init(this);

			Rectangle2D = new GLRectangle2D();
			Rectangle2D.Init(this);

			Ellipse = new GLEllipse();
			Ellipse.Init(this);

			Ellipse2D = new GLEllipse2D();
			Ellipse2D.Init(this);

			CutEdgeRect = new GLCutEdgeRect();
			CutEdgeRect.Init(this);

			CutEdgeRect2D = new GLCutEdgeRect2D();
			CutEdgeRect2D.Init(this);

			SmoothEdgeRect2D = new GLSmoothEdgeRect2D();
			SmoothEdgeRect2D.Init(this);

			Star = new GLStar();
			Star.Init(this);

			Cross = new GLCross();
			Cross.Init(this);

			DiagonalCross = new GLDiagonalCross();
			DiagonalCross.Init(this);

			Quad2S = new GL2SidedQuad();
			Quad2S.Init(this);

			Triangle2S = new GL2SidedTriangle();
			Triangle2S.Init(this);

			LineArray = new GLLineArray();
			LineArray.Init(this, 64);
			
			LineStrip = new GLLineStrip();
			LineStrip.Init(this, 64);

			Point = new GLPoint();
			Point.Init(this);

			SmoothEdgePie = new GLSmoothEdgePie();
			SmoothEdgePie.Init(this);

			SmoothEdgeBar = new GLSmoothEdgeBar();
			SmoothEdgeBar.Init(this);

			CutEdgeBar = new GLCutEdgeBar();
			CutEdgeBar.Init(this);
		}

		/// <summary>
		/// Method ReleaseRenderSurface detaches the current render surface from the device after clearing
		/// its GL resources and returns it.
		/// </summary>
		/// <returns>The detached render surface or null if the device has none.</returns>
		internal GLRenderSurface ReleaseRenderSurface()
		{
			if (this.m_pRenderSurface == null)
				return null;

			GLRenderSurface pRenderSurface = this.m_pRenderSurface;
			// Textures and fonts are released while this surface's context is still valid. The
			// surface itself is returned undisposed to the caller, who then owns it.
			ClearGLResources();
			this.m_pRenderSurface = null;
			return pRenderSurface;
		}
	
		/// <summary>
		/// Method SwitchRenderingContxt switches to a new rendering surface or context.
		/// </summary>
		/// <param name="pRenderSurface">Pointer to the new render surface that should be assigned to the device.
		/// All pevious GL resources will be erased and rebuilt.</param>
		internal void SwitchRenderingContext(GLRenderSurface pRenderSurface)
		{
			// When no surface is attached, the primitives are built here; otherwise the current
			// surface is cleared and disposed before it is replaced.
			if (this.m_pRenderSurface == null)
			{
                CreateGLPrimitives();
			}
			else
			{
				ClearGLResources();
				this.m_pRenderSurface.Dispose();
			}
                
			this.m_pRenderSurface = pRenderSurface;
        
			// Select the GL context
			try
			{
				SelectContext(true);
				InitOpenGLContext();
				// Unlike the first Init call, this always rebuilds textures and fonts in the new
				// context.
				CreateGLResources();
				this.InitializeGLState();
			}
			finally
			{
				SelectContext(false);
			}
		}



		/// <summary>
		/// Method RenderInternal draws OpenGL graphics into the
		/// device context.
		/// </summary>
		internal void RenderInternal()
		{
			this.DeactivateRenderMode();

			// Lighting is turned off before every render, so OnRender must turn it back on when it
			// needs it.
			m_bLightingEnabled = false;

			OnRender();

			// glFinish blocks until drawing completes, so the pixels are ready to be read back
			// afterwards.
			Gl.glFinish();
		}

		/// <summary>
		/// Method CreateGLResources this method creates all
		/// GL object to keep there according to the current texture collection
		/// and font collection.
		/// </summary>
		internal void CreateGLResources()
		{
			this.m_pTextures.CreateGLResources();
			this.m_pFonts.CreateGLResources();
		}

        /// <summary>
		/// Method GetEventSinkForPoint gets an event sink (object with IObjectEventSink interface)
		/// that is displayed at a specific point in the GL surface.This method uses caching of the
		/// rendering on the surface so after the first method call the other call
		/// will be almost ALLMOST instantaneous.
		/// </summary>
		/// <param name="nX"></param>
		/// <param name="nY"></param>
		/// <param name="pEventSinkDescription"></param>
		/// <returns></returns>
		[return:MarshalAs(UnmanagedType.U1)]
		internal bool GetEventSinkForPointInternal(int nX, int nY , GLEventSinkDescription pEventSinkDescription)
		{
			// The selection map is rendered lazily on the first query and then reused until
			// Refresh or a caching change discards it.
			if (this.m_pImageMapState == null)
				this.m_pImageMapState = GetImageMapState();

			bool retVal = m_pImageMapState.GetEventSinkForPoint(nX, nY, pEventSinkDescription);

			// When caching is off, the map is built and discarded on every query.
			if (this.m_bCacheSelectionRendering == false)
			{
				this.m_pImageMapState.Dispose();
				this.m_pImageMapState = null;
			}

			return retVal;
		}

		/// <summary>
		/// Method GetObjectCount gets the actual number of rendered objects until the moment in
		/// OpenGL window.
		/// </summary>
		/// <returns></returns>
		internal int GetObjectCount()
		{
			return this.m_lObjectCount;
		}

		/// <summary>
		/// Method GetObjectMaskCount gets the actual number of rendered scene objects to a bitmap.
		/// </summary>
		/// <returns></returns>
		internal int GetObjectMaskCount()
		{
			return this.m_lObjectCounter;
		}

		#endregion

		#region Private variables

		// Flag specifying software rendering
		// Performance is increase when we use
		// hardware rendering
		private bool m_bHardwareAcceleration = true;
		private bool m_bMaxBitmapSizeEqualsScreen = false;
		private bool m_bRenderLargeBitmapsOnPortions = false;
		private bool m_bCacheSelectionRendering = true;
		private bool m_bAntialiasingEnabled = true;

		// Defines the maximum height of a bitmap that can be rendered to in a bitmap file.
		private int m_lMaxBitmapHeight = GL_DEFAULT_MAX_BITMAP_SIZE;

		// Defines the maximum width of a bitmap that can be rendered to in a bitmap file.
		private int m_lMaxBitmapWidth = GL_DEFAULT_MAX_BITMAP_SIZE;

		// Defines the margin to apply to the specified rectangle when setting up the camera with SetupCamera method.
		private RectangleF m_rectCameraMargin;

		// Links a surface description with specific device context
		private GLRenderSurface m_pRenderSurface = null;

		// Cached graphics object
		private Graphics m_pCachedGraphics;

		// Texture parameters
		internal GLTexture m_pTexture;
		internal GLTextureMapper m_pTextureMapper;
		internal GLTextureCollection m_pTextures;
        
		// True when lighting is enabled
		internal bool m_bLightingEnabled;
		// True when lightning is active
		internal bool m_bLightingActive;
		internal bool m_bBlending;
		// Could be used to multi-accumulate scene
		// to antialias, blur, and improve quality
		private bool m_bJitteringEnabled;
		private int m_lJitteringSteps;
		private float m_fJitteringDeviation;
		private float m_fJitterOffsetW;
		private float m_fJitterOffsetH;

		private GLRenderMode m_eRenderMode;

		// Allows 2D texts rendering in OpengGL
		internal GLFontCollection m_pFonts;

		// Pointer to the display list vertex array
		unsafe internal GLVertexArray * m_lVertexArray;

		// Image map state for object selection
		private GLImageMapState m_pImageMapState;

		// Defines the count of objects currently rendered in the OpenGL rendering surface.
		private int m_lObjectCount;
		private int m_lObjectCounter;

		// Pointer to the intractivity operations collection, the device
		// will proceed events according to its rules.
		private GLInteractivityOperationsCollection m_pInteractOp;

		// Defines a scale to apply to all 2D objects defined using world coordinates.
		// The property is mainly used for scaling when printing.
		internal float m_fScale2DObjects;

		internal float m_fCoordRatio;

		// Pointer to the IFormControlCallback interface which will be used to attach messages to the Form\Control onto which
		// the GLDevice is attached.
		private IFormControlCallback m_pFormControlCallback = null;
		
		private Brush m_pTextBrush = null;

		#endregion Private variables

		// Default maximum bitmap dimension and vertex array size
		internal const int GL_DEFAULT_MAX_BITMAP_SIZE = 1024;

		public GLBar Bar;
		public GLPyramid Pyramid;
		public GLInvertedPyramid InvertedPyramid;
		public GLIntersectedPyramid IntersectedPyramid;
		public GLCone Cone;
		public GLInvertedCone InvertedCone;
		public GLIntersectedCone IntersectedCone;
		public GLSphere Sphere;
		public GLCylinder Cylinder;
		public GLSmoothEdgeBar SmoothEdgeBar;
		public GLCutEdgeBar CutEdgeBar;
		public GLPie Pie;
		public GLSmoothEdgePie SmoothEdgePie;
		public GLTorusSegment TorusSegment;
		public GLQuad Quad;
		public GLTriangle Triangle;
		public GL2SidedQuad Quad2S;
		public GL2SidedTriangle Triangle2S;
		public GLLine Line;
		public GLPoint Point;
		public GLLineArray LineArray;
		public GLLineStrip LineStrip;
		public GLEllipse Ellipse;
		public GLRectangle Rectangle;
		public GLCutEdgeRect CutEdgeRect;
		public GLStar Star;
		public GLCross Cross;
		public GLDiagonalCross DiagonalCross;
		public GLEllipse2D Ellipse2D;
		public GLRectangle2D Rectangle2D;
		public GLCutEdgeRect2D CutEdgeRect2D;
		public GLSmoothEdgeRect2D SmoothEdgeRect2D;
		public GLDiamond2D Diamond2D;
		public GLTriangle2D Triangle2D;
		public GLInvertedTriangle2D InvertedTriangle2D;
	}
}
