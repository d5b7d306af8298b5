using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Nevron.GLCore
{
	/// <summary>
	/// This class can be used to customize the back ground color of the scenes that
	/// are rendered.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLBackground : IDisposable
	{
		/// <summary>
		/// The device into which to render.
		/// </summary>
		protected GLDevice m_Device;

		/// <summary>
		/// Initializes the class.
		/// </summary>
		/// <param name="pDevice">
		/// The device into which to render.
		/// </param>
		public GLBackground(GLDevice pDevice)
		{
			// Copy
			m_Device = pDevice;
		}
		/// <summary>
		/// The base class holds nothing to release.
		/// </summary>
		public virtual void Dispose()
		{
		}
		/// <summary>
		/// This method is called by the library to render the backdrop.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void Render()
		{
		}
	}
	/// <summary>
	/// This class can be used to customize the back ground color of the scenes that
	/// are rendered.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLBackgroundColor : GLBackground
	{
		public GLBackgroundColor(GLDevice pDevice)
			: base(pDevice)
		{
		}
		/// <summary>
		/// This method is called by the library to render the backdrop.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void Render()
		{
			// Both branches clear the colour and depth buffers. Only the on-screen mode first sets
			// the clear colour, so other modes clear with whatever clear colour the GL state
			// already holds.
			if (m_Device.RenderMode != eRenderMode.eRenderMode_OnScreen)
			{
				NevGLUtil.glClear((int)GLPrimitives.GL_COLOR_BUFFER_BIT | (int)GLPrimitives.GL_DEPTH_BUFFER_BIT);
			}
			else
			{
				// Set the clear color.
				NevGLUtil.glClearColor(m_fRed, m_fGreen, m_fBlue, m_fAlpha);

				// Clear the color and the depth buffers
				NevGLUtil.glClear((int)GLPrimitives.GL_COLOR_BUFFER_BIT | (int)GLPrimitives.GL_DEPTH_BUFFER_BIT);
			}
		}
		/// <summary>
		/// Call this method to set the color of the background.
		/// </summary>
		/// <param name="rgbColor">
		/// The new background color.
		/// </param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetColor(Color rgbColor)
		{
			// Store normalized values for the color channels
			m_fRed		= (float)rgbColor.R * 0.003921569f;
			// 0.003921569 is about 1/255, which maps the byte channels to the 0 to 1 range GL
			// expects. For example, 255 becomes about 1.0 and 128 becomes about 0.502. Red is
			// scaled the same way.
			m_fGreen	= (float)rgbColor.G * 0.003921569f;
			m_fBlue		= (float)rgbColor.B * 0.003921569f;
			m_fAlpha	= 255.0f;
		}

		/// <summary>
		/// Stores the color of the backdrop.
		/// </summary>
		protected float m_fRed;
		/// <summary>
		/// These values are read by Render in on-screen mode and are all zero until SetColor is
		/// called.
		/// </summary>
		protected float m_fGreen;
		protected float m_fBlue;
		protected float m_fAlpha;
	}
}
