using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Nevron.GLCore
{
	#region CGLBackgroundTexture
	/// <summary>
	/// A background implementation which uses a texture to paint the background.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLBackgroundTexture : GLBackground
	{
		#region Data
		//OpenGL constants
		private const uint GL_DEPTH_TEST = 0x0B71;
		private const uint GL_LIGHTING = 0x0B50;
		private const uint GL_COLOR_BUFFER_BIT = 0x00004000;
		private const uint GL_DEPTH_BUFFER_BIT = 0x00000100;

		protected GLTexture m_pTexture;
		protected GLTextureMapper m_pMapper;
		#endregion

		#region CGLBackgroundTexture: Construction/Destruction
		/// <summary>
		/// Releases the resources
		/// </summary>
		public override void Dispose()
		{
			GC.SuppressFinalize(this);
				
			// The texture is released only once; nulling it makes a repeated Dispose do nothing.
			if(m_pTexture != null)
			{
				m_pTexture.Release();
				m_pTexture = null;
			}
		}
		#endregion

		#region CGLBackgroundTexture: Public Internal
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Render()
		{
			//get surface dimensions
			Size sizeSurface = m_pDevice.RenderSurface.SurfaceDimensions;
			Size size = sizeSurface;

			//decide wether to clip buffer or not
			if((m_pDevice.RenderMode != GLRenderMode.None))
			{
				Module1.glClear(GL_COLOR_BUFFER_BIT | GL_DEPTH_BUFFER_BIT);
				return;
			}

	 
			// Depth testing, lighting and depth writes are turned off so the image stays unlit and
			// never hides later geometry. Both depth settings are restored at the end.
			Module1.glDisable(GL_DEPTH_TEST);
			Module1.glDisable(GL_LIGHTING);

			Module1.glClear(GL_DEPTH_BUFFER_BIT);
			Module1.glDepthMask(0);
 
			m_pDevice.SetTexture(m_pTexture, m_pMapper);
			
			// White, so the texture colours pass through unchanged.
			Module1.glColor3f(1.0f,1.0f,1.0f);
		
			//----------------------------------------
			//----------------------------------------
			//DRAW THE BACKGROUND IMAGE
			//RENDERING THE IMPRESSION AREA
			//----------------------------------------

			GLQuad pQuad = m_pDevice.Quad;
	
			//min-min
			pQuad.v1.x = -1.0f;
			// The quad reaches one unit beyond every surface edge so no border pixels stay
			// uncovered. Coordinates are in surface pixels.
			pQuad.v1.y = -1.0f;
			pQuad.v1.z = 1.0f;

			//min-max
			pQuad.v2.x = -1.0f;
			pQuad.v2.y = size.Height + 1.0f;
			pQuad.v2.z = 1.0f;

			//max-max
			pQuad.v3.x = size.Width + 1.0f;
			pQuad.v3.y = size.Height + 1.0f;
			pQuad.v3.z = 1.0f;

			//max-min
			pQuad.v4.x = size.Width + 1.0f;
			pQuad.v4.y = -1.0f;
			pQuad.v4.z = 1.0f;

			//compensate texture generation for background
			if(m_pDevice.CurrentTexture != null)
				m_pDevice.CurrentTexture.SetTextureGenerationPlanes(ref pQuad.v2, ref pQuad.v1, ref pQuad.v3);
		
			//render impression background image
			pQuad.Render();
 
			Module1.glDepthMask(1);
			Module1.glEnable(GL_DEPTH_TEST);
		}
		#endregion
	}
	#endregion
}
