using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Nevron.GLCore
{
	#region CGLCamera
	/// <summary>
	/// The CGLCamera class represents an OpenGL camera view. It's protected member functions can
	/// be changed by deriving from the class.
	/// </summary>
	[Serializable] 
	[ClassInterface(ClassInterfaceType.AutoDual)] 
	public class GLCamera 
	{
		#region CGLCamera: Data
		//OpenGL matrix modes
		private const uint GL_MODELVIEW = 0x1700;
		private const uint GL_PROJECTION = 0x1701;

		protected float m_fRotation;
		protected float m_fElevation;
		protected float m_fViewerRotation;
		protected float m_fLeftMargin;
		protected float m_fRightMargin;
		protected float m_fTopMargin;
		protected float m_fBottomMargin;
		protected float m_fViewingVolume;
		protected float m_fZoom;
		protected GLProjectionType m_nProjection;
		protected bool m_bUseJittering;
		protected float m_fPerspectiveAngle;
		protected float m_fXDepth;
		protected float m_fYDepth;

		//runtime members
		[NonSerialized] protected bool m_bUseViewportMargins;
		[NonSerialized] protected float m_fMinAspect;
		[NonSerialized] protected float m_fMaxAspect;
		[NonSerialized] protected GLVector m_vUpDirection;
		[NonSerialized] protected float m_lMinX;
		[NonSerialized] protected float m_lMinY;
		[NonSerialized] protected float m_lMaxX;
		[NonSerialized] protected float m_lMaxY;
		[NonSerialized] protected float m_fAspect;
		[NonSerialized] protected unsafe Tag_GLW_Mtx* m_pProjectionMtx;
		[NonSerialized] protected GLDevice m_pCurrentDevice;
		[NonSerialized] protected GLNativeValue m_pCurrentGraphicsUnit;
		[NonSerialized] protected GLNativeValue m_ptCurrentViewportScale;
		[NonSerialized] protected GLNativeRegion m_rcCurrentScissor;
		#endregion
	
		#region CGLCamera: Public
		/// <summary>
		/// Activates the current camera.
		/// </summary>
		public virtual void Activate()
		{
			// Jittering is applied only when the device enables it and this camera's UseJittering
			// is also set.
			SetProjection(m_pCurrentDevice.EnableJittering);
		}
		#endregion
		 
		#region CGLCamera: Public Properties
		/// <summary>
		/// Sets / gets the projection type.
		/// </summary>
		public GLProjectionType Projection
		{
			get{return m_nProjection;}
			set{m_nProjection = value;}
		}
		/// <summary>
		/// Sets / gets the left viewport margin.
		/// </summary>
		public float LeftMargin
		{
			get
			{
				return m_fLeftMargin;
			}
			set
			{
				// Left is clamped to never exceed right, so the horizontal margin span stays zero
				// or positive.
				if(value > m_fRightMargin)
					value = m_fRightMargin;
				m_fLeftMargin = value;
			}
		}
		/// <summary>
		/// Sets / gets the right viewport margin.
		/// </summary>
		public float RightMargin
		{
			get
			{
				return m_fRightMargin;
			}
			set
			{
				if(value < m_fLeftMargin)
					value = m_fLeftMargin;
				m_fRightMargin = value;
			}
		}
		/// <summary>
		/// Sets / gets the top viewport margin.
		/// </summary>
		public float TopMargin
		{
			get
			{
				return m_fTopMargin;
			}
			set
			{
				// Top is clamped to never exceed bottom; margins are percentages of the surface,
				// with top measured downward.
				if(value > m_fBottomMargin)
					value = m_fBottomMargin;
				m_fTopMargin = value;
			}
		}
		/// <summary>
		/// Sets / gets the bottom viewport margin.
		/// </summary>
		public float BottomMargin
		{
			get{return m_fBottomMargin;}
			set
			{
				if(value < m_fTopMargin)
					value = m_fTopMargin;
				m_fBottomMargin = value;
			}
		}
		/// <summary>
		/// Sets / gets the viewer - up direction.
		/// </summary>
		public GLVector UpDirection
		{
			get
			{
				GLVector vDir = m_vUpDirection;
				return vDir;
			} 
			set
			{
				ref GLVector vDir = ref m_vUpDirection;
				vDir = value;
			}
		}
		/// <summary>
		/// Sets / gets the viewing volume.
		/// </summary>
		public float ViewingVolume
		{
			get
			{
				return m_fViewingVolume;
			}
			set
			{
				m_fViewingVolume = value;
			}
		}
		/// <summary>
		/// Sets / gets the zoom percent.
		/// </summary>
		public float Zoom
		{
			get
			{
				return m_fZoom;
			}
			set
			{
				// Negative zoom is stored as 0. The projections scale by zoom * 0.01, so 100 means
				// 1:1 and 0 collapses the scene.
				if (value < 0) 
					value = 0;
				m_fZoom = value;
			}
		}
		/// <summary>
		/// Sets / gets the perspective angle.
		/// </summary>
		public float PerspectiveAngle
		{
			get{return m_fPerspectiveAngle;}
			set
			{
				// Clamped to 0.01..179.99 degrees, so the half-angle tangent used in
				// SetPerspective stays finite and positive.
				if (value < 0.01) 
					value = 0.01f;
				else if (value > 179.99) 
					value = 179.99f;
				m_fPerspectiveAngle = value;
			}
		}
		/// <summary>
		/// Sets / gets the viewer rotation.
		/// </summary>
		public float ViewerRotation
		{
			get{return m_fViewerRotation;}
			set{m_fViewerRotation = value;}
		}
		/// <summary>
		/// Sets / gets the x viewport depth.
		/// </summary>
		public float XDepth
		{
			get{return m_fXDepth;}
			set{m_fXDepth = value;}
		}
		/// <summary>
		/// Sets / gets the y viewport depth.
		/// </summary>
		public float YDepth
		{
			get{return m_fYDepth;}
			set{m_fYDepth = value;}
		}
		/// <summary>
		/// Sets / gets the rotation.
		/// </summary>
		public float Rotation
		{
			get
			{				
				return m_fRotation;
			}
			set
			{
				m_fRotation = value;
			}
		}
		/// <summary>
		/// Sets / gets the elevation.
		/// </summary>
		public float Elevation
		{
			get
			{
				return m_fElevation;
			}
			set
			{
				m_fElevation = value;
			}
		}
		/// <summary>
		/// Sets / gets the flag, which controls jittering.
		/// </summary>
		public bool UseJittering
		{
			get
			{
				return m_bUseJittering;
			}
			set
			{
				m_bUseJittering = value;
			}
		}
		/// <summary>
		/// Sets / gets the flag, which controls viewport margins.
		/// </summary>
		public bool UseViewportMargins
		{
			get{return m_bUseViewportMargins;}
			set{m_bUseViewportMargins = value;}
		}
		/// <summary>
		/// Sets / gets the device for this camera.
		/// </summary>
		public GLDevice Device
		{
			get
			{
				return m_pCurrentDevice;
			}
			set
			{
				m_pCurrentDevice = value;
			}
		}
		#endregion

		#region CGLCamera: Public Internal
		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public void Rebind(GLDevice pDevice)
		{
			//bind to the device
			m_pCurrentDevice = pDevice;
 
			//allocate a new projection matrix
			void* pMtxMemory = Module1.@new(20u);
			// On allocation failure pMtx stays null and is still stored in m_pProjectionMtx.
			Tag_GLW_Mtx* pMtx = null;
			try
			{
				if(pMtxMemory != null)
					pMtx = Module1.MtxCreate(pMtxMemory, 4, 4);
			}
			catch
			{
				// If MtxCreate throws, the raw block is deleted here before rethrowing, so it is
				// not leaked.
				Module1.delete(pMtxMemory);
				throw;
			}
			m_pProjectionMtx = pMtx;

			//update aspect variables			
			m_fMaxAspect = 2.0f;
			// Both aspect bounds are 2, so the shorter side of the projection window is always 2
			// units long.
			m_fMinAspect = 2.0f;

			//initialize the up direction
			m_vUpDirection.SetXYZ(0.0f, 1.0f, 0.0f);

			//initialize miscellaneous variables
			m_bUseViewportMargins = true;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public Size GetViewportSize()
		{
			//get the drawing surface dimensions
			if(m_pCurrentDevice.RenderSurface == null)
				return new Size(0, 0);

			// Margin percentages are applied to the surface size less the device camera margins.
			// For example, an 800-pixel width with a 10..90 span gives 640.
			Size vpm = GetViewportMargin();
			SizeF fViewportMargin = vpm;

			//viewport width
			return new Size((int)(fViewportMargin.Width * (m_fRightMargin - m_fLeftMargin) * 0.01f + 0.5),
				(int)(fViewportMargin.Height * (m_fBottomMargin - m_fTopMargin) * 0.01f + 0.5));
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public Point GetViewportOrigin()
		{
			//get the drawing surface dimensions
			if(m_pCurrentDevice.RenderSurface == null)
				return new Point(0, 0);
			
			Size vpm = GetViewportMargin();
			SizeF fViewportMargin = vpm;

			//viewport left, top
			Point ptTopLeft = new Point();
			// Adding 0.5 before the int cast rounds to nearest; e.g. 800 * 12.5 * 0.01 = 100.0
			// becomes 100.
			ptTopLeft.X = (int)(fViewportMargin.Width * m_fLeftMargin * 0.01f + 0.5);
			ptTopLeft.Y = (int)(fViewportMargin.Height * m_fTopMargin * 0.01f + 0.5);
			return ptTopLeft;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public Size GetViewportMargin()
		{
			//get the drawing surface dimensions
			Size sizeSurface = m_pCurrentDevice.RenderSurface.SurfaceDimensions;
			Size size = sizeSurface;

			//check to see if viewport margins should be considered
			if(m_bUseViewportMargins)
			{
				//get the camera viewport margins
				RectangleF rcPixelTSMM_Margins =  m_pCurrentDevice.CameraViewportMargin;
				
				//adjust the surface size
				size = new Size(sizeSurface.Width - (int)(rcPixelTSMM_Margins.Left + rcPixelTSMM_Margins.Right),
					sizeSurface.Height - (int)(rcPixelTSMM_Margins.Top + rcPixelTSMM_Margins.Bottom));
			}

			//return the result
			return size;
		}
		/// <summary>
		/// Sets the various projection matrices.
		/// </summary>
		unsafe protected void SetProjection(bool bEnableJittering)
		{			
			//get the surface dimensions
			Size SizeDeviceSurface = m_pCurrentDevice.RenderSurface.SurfaceDimensions;
			
			//set the viewport size
			m_lMaxX = SizeDeviceSurface.Width;
			// These maxima are written here but the projections use m_lMinX/m_lMinY, which
			// SetViewport sets next.
			m_lMaxY = SizeDeviceSurface.Height;

			//calculate the viewport
			SetViewport();

			//reset the projection matrix
			Module1.glMatrixMode(GL_PROJECTION);
			Module1.glLoadIdentity();

			//check projection type
			if(m_lMinX != 0 && m_lMinY != 0)
			{
				switch(m_nProjection)
				{
					case GLProjectionType.Perspective:
						SetPerspective(bEnableJittering);
						break;
					case GLProjectionType.Orthogonal:						
						SetOrthogonal(bEnableJittering);
						break;
					case GLProjectionType.OrthogonalViewport:							
						SetOrthogonalViewport(bEnableJittering);
						break;
				}
			}
			else
			{
				//set modelview matrix
				Module1.glMatrixMode(GL_MODELVIEW);
				Module1.glLoadIdentity();
			}
		}
		
		/// <summary>
		/// Sets the perspective projection.
		/// </summary>
		unsafe protected void SetPerspective(bool bEnableJittering)
		{
			//calculate the factors of the projection matrix
			float fAngle = GLUtils.ToRad(m_fPerspectiveAngle * 0.5f);
			float fOrg = m_fViewingVolume * 0.5f;

			float fNear;
			float fWidth;
			float fHeight;

			// The shorter screen side maps to 2 units and the longer side scales by aspect. For a
			// 800x400 viewport the height is 2 and the width is 4. fNear is the distance at which
			// that window spans the field of view.
			if(m_lMinX > m_lMinY)
			{
				fNear = m_fMaxAspect / ((float)System.Math.Tan(fAngle) * 2);
				fHeight = m_fMaxAspect;
				fWidth = m_lMinX / m_lMinY * fHeight;
			}
			else
			{
				fNear = m_fMinAspect / ((float)System.Math.Tan(fAngle) * 2);
				fWidth = m_fMinAspect;
				fHeight = m_lMinY / m_lMinX * fWidth;
			}

			//incorporate fOrg
			float fOrgPoint = fNear + fOrg;
			// Ratio of eye distance to near distance; the zoom scale below is multiplied by it to
			// offset the eye being pulled back by half the viewing volume.
			float fAspect = fOrgPoint / fNear;

			//calculate the rest of the factors
			float fFar = m_fViewingVolume + fNear;

			//========================================
			//===== Set the perspective projection ===
			//========================================

			Module1.glMatrixMode(GL_PROJECTION);
			Module1.glLoadIdentity();

			//set the projection
			float fLeft = fWidth * -0.5f;
			float fTop = fHeight * 0.5f;
			float fRight = fWidth * 0.5f;
			float fBottom = fHeight * -0.5f;

			Module1.MtxIdentity(m_pProjectionMtx);

			//calculate perspective projection
			float fDoubleNear = fNear * 2.0f;
			float fWidthRange = fRight - fLeft;
			// These entries follow the standard glFrustum matrix. Rows 0 and 1 keep a zero centre
			// term because the window is symmetric.
			Module1.MtxMutable(m_pProjectionMtx, 0, 0, fDoubleNear / fWidthRange);
			Module1.MtxMutable(m_pProjectionMtx, 0, 2, (fRight + fLeft) / fWidthRange);

			float fHeightRange = fTop - fBottom;
			Module1.MtxMutable(m_pProjectionMtx, 1, 1, fDoubleNear / fHeightRange);
			Module1.MtxMutable(m_pProjectionMtx, 1, 2, (fBottom + fTop) / fHeightRange);

			float fDepthRange = fFar - fNear;
			Module1.MtxMutable(m_pProjectionMtx, 2, 2, -((fFar + fNear) / fDepthRange));
			Module1.MtxMutable(m_pProjectionMtx, 2, 3, -(fFar * fNear * 2.0f / fDepthRange));

			Module1.MtxMutable(m_pProjectionMtx, 3, 2, -1.0f);
			Module1.MtxMutable(m_pProjectionMtx, 3, 3, 0.0f);

			//load identity
			Module1.glLoadIdentity();
 
			//enable jittering
			if(bEnableJittering && m_bUseJittering)
			{
				float fJitterWidth;
				float fJitterHeight;

				if(m_lMinX > m_lMinY)
				{
					fJitterHeight = m_fMaxAspect;
					fJitterWidth = m_lMinX / m_lMinY * fJitterHeight;
				}
				else
				{
					fJitterWidth = m_fMinAspect;
					fJitterHeight = m_lMinY / m_lMinX * fJitterWidth;
				}

				//activate the jitter offset in device space
				Module1.glTranslatef(m_pCurrentDevice.JitterOffsetX * (fJitterWidth / m_lMinX),
					m_pCurrentDevice.JitterOffsetY * (fJitterHeight / m_lMinY),
					0.0f);
			}

			// Reads the float array pointer stored 12 bytes into the native matrix structure. This
			// depends on that native layout.
			Module1.glMultMatrixf(*(float**)((byte*)m_pProjectionMtx + 12));

			//rotate viewer
			Module1.glRotatef(m_fViewerRotation, 0.0f, 0.0f, 1.0f);

			Module1.glScalef((m_fZoom * 0.01f) * fAspect,(m_fZoom * 0.01f) * fAspect, 1.0f);

			//the modelview matrix does not ambiguate with jittering
			Module1.glMatrixMode(GL_MODELVIEW);
			Module1.glLoadIdentity();
			Module1.gluLookAt(0.0,
				0.0,
				fOrgPoint,
				0.0,
				0.0,
				0.0,
				m_vUpDirection.x,
				m_vUpDirection.y,
				m_vUpDirection.z);
 
			Module1.glRotatef(this.m_fRotation, 0.0f, 1.0f, 0.0f);
			Module1.glRotatef(this.m_fElevation, 0.1f, 0.0f, 0.0f);
		}		
		/// <summary>
		/// Sets the orthogonal projection.
		/// </summary>
		unsafe protected void SetOrthogonal(bool bEnableJittering)
		{
			//calculate the extents of the projection
			float fExtentX;
			float fExtentY;

			if(m_lMinX > m_lMinY)
			{
				fExtentY = m_fMaxAspect;
				fExtentX = m_lMinX / m_lMinY * fExtentY;
			}
			else
			{
				fExtentX = m_fMinAspect;
				fExtentY = m_lMinY / m_lMinX * fExtentX;
			}

			float fRight = fExtentX * 0.5f;
			float fTop = fExtentY * 0.5f;
			float fLeft = -fRight;
			float fBottom = -fTop;

			Module1.MtxIdentity(m_pProjectionMtx);

			float fWidth = fRight - fLeft;
			float fHeight = fTop - fBottom;
			// The depth range is centred on the eye distance of 10 used by gluLookAt below. With a
			// viewing volume of 4, near = 8 and far = 12.
			float fNear = 10.0f - m_fViewingVolume * 0.5f;
			float fFar = m_fViewingVolume * 0.5f + 10.0f;

			//calculate the depth shear factors
			float fOneOverWidth;
			float fOneOverHeight;
			float fShearX;
			float fShearY;
			float fScaleX;
			float fScaleY;

			// Shear tilts depth into x/y to give an oblique look from XDepth and YDepth, which are
			// scaled by zoom. The shear on the longer axis is corrected by the aspect ratio so
			// both axes shift equally on screen.
			if(fWidth > fHeight)
			{
				fShearY = m_fZoom * 0.01f * m_fYDepth;
				fOneOverWidth = 1.0f / fWidth;
				fShearX = m_fZoom * 0.01f * m_fXDepth * (fOneOverWidth * fHeight);
				fOneOverHeight = 1.0f / fHeight;
				fScaleX = fOneOverHeight * fWidth;
				fScaleY = 1.0f;
			}
			else
			{
				fOneOverHeight = 1.0f / fHeight;
				fShearY = m_fZoom * 0.01f * m_fYDepth * (fOneOverHeight * fWidth);
				fShearX = m_fZoom * 0.01f * m_fXDepth;
				fScaleX = 1.0f;
				fOneOverWidth = 1.0f / fWidth;
				fScaleY = fOneOverWidth * fHeight;
			}

			//============================================
			//===== Set the orthogonal projection ========
			//============================================

			float fDepthRange = fFar - fNear;
			float fDepthOffset = -((fFar + fNear) / fDepthRange);
			float fDepthFactor = -2.0f / fDepthRange;

			Module1.MtxMutable(m_pProjectionMtx, 0, 0, fOneOverWidth * 2.0f);
			Module1.MtxMutable(m_pProjectionMtx, 0, 2, fDepthFactor * fShearX);
			Module1.MtxMutable(m_pProjectionMtx, 0, 3, -((fLeft + fRight) / fWidth));
			Module1.MtxMutable(m_pProjectionMtx, 1, 1, fOneOverHeight * 2.0f);
			Module1.MtxMutable(m_pProjectionMtx, 1, 2, fDepthFactor * fShearY);
			Module1.MtxMutable(m_pProjectionMtx, 1, 3, -((fBottom + fTop) / fHeight));
			Module1.MtxMutable(m_pProjectionMtx, 2, 2, fDepthFactor);
			Module1.MtxMutable(m_pProjectionMtx, 2, 3, fDepthOffset);
			Module1.MtxMutable(m_pProjectionMtx, 3, 3, 1.0f);

			//set the projection matrix
			Module1.glMatrixMode(GL_PROJECTION);
			Module1.glLoadIdentity();
			Module1.glLoadMatrixf(*(float**)((byte*)m_pProjectionMtx + 12));
			// Moves the sheared depth centre back onto the screen centre, so the scene's middle
			// depth stays fixed.
			Module1.glTranslatef(fDepthOffset * fScaleX * fShearX, fDepthOffset * fScaleY * fShearY, 0.0f);

			//rotate viewer
			Module1.glRotatef(m_fViewerRotation, 0.0f, 0.0f, 1.0f);

			//enable jittering
			if(bEnableJittering && m_bUseJittering)
				Module1.glTranslatef(m_pCurrentDevice.JitterOffsetX * (fWidth / m_lMinX), m_pCurrentDevice.JitterOffsetY * (fHeight / m_lMinY), 0.0f);

			Module1.glScalef((m_fZoom * 0.01f),(m_fZoom * 0.01f), 1.0f);

			//the modelview matrix does not ambiguate with jittering
			Module1.glMatrixMode(GL_MODELVIEW);
			Module1.glLoadIdentity();
			Module1.gluLookAt(0.0, 0.0, 10.0, 0.0, 0.0, 0.0, m_vUpDirection.x, m_vUpDirection.y, m_vUpDirection.z);
 
			Module1.glRotatef(this.m_fRotation, 0.0f, 1.0f, 0.0f);
			Module1.glRotatef(this.m_fElevation, 0.1f, 0.0f, 0.0f);
		}
		/// <summary>
		/// Sets projection matrix - orthographics views and viewers from top.
		/// </summary>
		unsafe protected void SetOrthogonalViewport(bool bEnableJittering)
		{						 
			Module1.glGetError();

			//set the projection mapping to pixels
			Module1.glMatrixMode(GL_PROJECTION);
			Module1.glLoadIdentity();
			// Maps one unit to one pixel with the origin at the top-left and y pointing down.
			Module1.glOrtho(0,m_lMinX,m_lMinY,0,0.0f,-1.0f);
			// A sub-pixel offset, so integer coordinates fall inside pixels rather than on their
			// edges.
			Module1.glTranslatef(0.3f, 0.3f, 0.0f);
			
			//active the jitter offset in device space
			if(bEnableJittering && m_bUseJittering)
				Module1.glTranslatef(m_pCurrentDevice.JitterOffsetX, -m_pCurrentDevice.JitterOffsetY, 0.0f);

			//scale viewport with zoom
			Module1.glScalef((m_fZoom * 0.01f),(m_fZoom * 0.01f), 1.0f);

			//the modelview matrix does not ambiguate with jittering
			Module1.glMatrixMode(GL_MODELVIEW);
			Module1.glLoadIdentity();
			Module1.glRotatef(this.m_fRotation, 0.0f, 1.0f, 0.0f);
			Module1.glRotatef(this.m_fElevation, 0.1f, 0.0f, 0.0f);
		}
		/// <summary>
		/// Computes and sets the viewport
		/// </summary>
		unsafe protected void SetViewport()
		{	
			//get the surface dimensions
			Size sizeSurface = m_pCurrentDevice.RenderSurface.SurfaceDimensions;

			//calculate margins in device pixels
			float lMarginLeft = sizeSurface.Width * this.m_fLeftMargin * 0.01f;
			float lMarginTop = sizeSurface.Height * this.m_fTopMargin * 0.01f;
			float lMarginRight = sizeSurface.Width * this.m_fRightMargin * 0.01f;
			float lMarginBottom = sizeSurface.Height * this.m_fBottomMargin * 0.01f;

			if(this.m_bUseViewportMargins)
			{
				//adjust margins by the camera viewport margins
				RectangleF rcTSMM_Margins =  m_pCurrentDevice.CameraViewportMargin;
		
				// Device camera margins shrink the viewport inward: left and top are added, right
				// and bottom are subtracted.
				lMarginLeft = rcTSMM_Margins.Left + lMarginLeft;
				lMarginTop = rcTSMM_Margins.Top + lMarginTop;
				lMarginRight = lMarginRight - rcTSMM_Margins.Right;
				lMarginBottom = lMarginBottom - rcTSMM_Margins.Bottom;
			}

			//normalize edge markers
			if(lMarginLeft > lMarginRight)
				lMarginLeft = lMarginRight;

			if(lMarginTop > lMarginBottom)
				lMarginTop = lMarginBottom;

			//calculate viewport dimensions
			//these calculations are entirely in device pixels
			float fHeight = lMarginBottom - lMarginTop;
			float fWidth = lMarginRight - lMarginLeft;

			//calculate viewport
			m_pCurrentDevice.RenderSurface.SetViewport((int)(lMarginLeft + 0.5),
				(int)(sizeSurface.Height - lMarginBottom),
				(int)(fWidth + 0.5),
				(int)(fHeight + 0.5));
			m_lMinX = fWidth;
			m_lMinY = fHeight;
			
			//remember the aspect
			m_fAspect = m_lMinX / m_lMinY;
		}
		/// <summary>
		/// Scales the four margins in place by 1 / (3 * zoom%). At zoom 100 each is divided by 3; a
		/// zoom of 0 zeroes them all.
		/// </summary>
		unsafe protected void NormalizeMargins(float fZoom, float* rfLeft, float* rfTop, float* rfRight, float* rfBottom)
		{
			//check zoom factor
			if(fZoom == 0)
			{
				*rfLeft = 0;
				*rfTop = 0;
				*rfRight = 0;
				*rfBottom = 0;
				return;
			}

			//normalize margins
			float fZoomFactor = 1.0f / (fZoom * 0.01f * 3.0f);

			*rfLeft = *rfLeft * fZoomFactor;
			*rfTop = *rfTop * fZoomFactor;
			*rfRight = *rfRight * fZoomFactor;
			*rfBottom = *rfBottom * fZoomFactor;
		}
		#endregion
	};
	#endregion   
}
