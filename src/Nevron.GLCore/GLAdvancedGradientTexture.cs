using System;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace Nevron.GLCore
{
	/// <summary>
	/// A GLTexture built by rendering a GLAdvancedGradientDescription into a bitmap. It keeps a
	/// copy of the description it was built from.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLAdvancedGradientTexture : GLTexture	
	{
		#region Create
		/// <summary>
		/// This method creates a texture from an advanced gradient.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void Create(GLAdvancedGradientDescription rDescription,
			bool bHasBorder,
			Color BorderColor)
		{
			// Create the native gradient
			IntPtr native = new HandleRef(this, NevGLUtil.NevNew(1)).Handle;
			// The gradient is always rendered at a fixed 256 by 256 pixels, whatever size the
			// texture is later drawn at.
			HandleRef smarthandle = new HandleRef(NevGLUtil.GetSmartPtr(native), NevGLUtil.GLGetPtr(native));
			Bitmap backgroundImage;

			// Render the gradient into a bitmap
			backgroundImage = NevGLUtil.MakeBitmap(smarthandle, rDescription, new Size(256, 256));

			// Save the advanced gradient data
			GLAdvancedGradientDescription.op_Assign(m_AdvancedGradientDescription, rDescription);
		
			// Create the texture from the bitmap
			this.CreateFromBitmap(backgroundImage, bHasBorder, BorderColor, InterpolationMode.Default);

			// Get rid of the image
			backgroundImage.Dispose();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Returns the copy taken in Create, not the caller's description, so later edits to the
		/// caller's object do not show here.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public GLAdvancedGradientDescription AdvancedGradientDescription
		{
			get
			{
				return m_AdvancedGradientDescription;
			}
		}
		#endregion

		#region Protected Members
		/// <summary>
		/// The gradient description used to create the current gradient texture.
		/// </summary>
		protected GLAdvancedGradientDescription m_AdvancedGradientDescription;
		#endregion
	}
}
