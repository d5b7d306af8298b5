namespace Nevron.ImageBorders
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Resources;
	using Nevron.GLCore;

	[System.Runtime.InteropServices.ClassInterfaceAttribute (System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	internal class FramePart : IDisposable
	{
		protected NImageBackgroundFrame m_Frame;
		protected GLTexture m_ColorTexture;
		protected GLTexture m_ShadowTexture;
		protected Bitmap m_ColorBitmap;
		protected Bitmap m_ShadowBitmap;
		protected GLTextureMapper m_TextureMapper;

		/// <summary>Initializes a new instance of class FramePart.</summary>
		/// <param name="Frame">Object that encompasses (this) object.</param>
		public FramePart(ref NImageBackgroundFrame Frame)
		{
			m_Frame = Frame;
			m_ColorBitmap = null;
			m_ShadowBitmap = null;
			m_ColorTexture = null;
			m_ShadowTexture = null;
			m_TextureMapper = new GLTextureMapper();
		}
		/// <summary>Releases the resources of this object when it is finalized.</summary>
		~FramePart()
		{
			Clear();
		}
		#region Disposable
		/// <summary>   <p>This function is part of the disposable pattern. </p>
		///           <p>After it executes the object is destroyed/disposed.</p></summary>
		public virtual void Dispose()
		{
			GC.SuppressFinalize(this);
			Clear();
		}
		#endregion Disposable

		/// <summary>   <p>Releases references to most allocated shared objects.</p> 
		///           <p>This is done automatically when the destructor is called.</p></summary>
		public void Clear()
		{
			if( m_ColorBitmap != null )
			{
				m_ColorBitmap.Dispose();
				m_ColorBitmap = null;
			}

		if( m_ShadowBitmap != null )
			{
			m_ShadowBitmap.Dispose();
			m_ShadowBitmap = null;
		}

			if(m_ColorTexture!=null) { m_ColorTexture.Release();m_ColorTexture=null; }
			if(m_ShadowTexture!=null){m_ShadowTexture.Release();m_ShadowTexture=null;}
		}

		/// <summary>   <p>Loads the image for this graphical object and for its shadow.</p></summary>
		/// <param name="FrameName">Name of the image.</param>
		/// <param name="pResManager">ResourceManager to use for the loading.</param>
		public void LoadImages(string FrameName,ResourceManager pResManager)
		{
			string ItemName;
			System.Text.StringBuilder Builder = new System.Text.StringBuilder();

			Builder.Append (FrameName);
			Builder.Append ("Color" + GetImageNameSuffix ());
			ItemName = Builder.ToString ();
			m_ColorBitmap = (Bitmap) pResManager.GetObject( ItemName );

			Builder.Remove (0, Builder.Length);

			Builder.Append (FrameName);
			Builder.Append ("Shadow" + GetImageNameSuffix ());
			ItemName = Builder.ToString ();
			m_ShadowBitmap = (Bitmap) pResManager.GetObject( ItemName );
		}
		/// <summary>   <p>Sizes allocated for this graphical object</p></summary>
		/// <returns>The <b>Size</b> requested.</returns>
		public Size GetSize()
		{
			return new Size( m_ColorBitmap.Width, m_ColorBitmap.Height ); 
		}
		/// <summary>Returns part of an image name</summary>
		/// <returns>Part of an image name</returns>
		public virtual string GetImageNameSuffix()
		{
			return "";
		}
		/// <summary>   <p>Replaces the bitmap to be rendered by object. </p>
		///           <p>This method is used in cases where, for some reason, the object needs</p>
		///           <p>to display a replacement image.</p></summary>
		/// <param name="pBitmap">
		///           <p>The replacement <b>Bitmap</b> object.</p>
		///         </param>
		public void SetBitmap( Bitmap pBitmap )
		{
			m_ColorBitmap = pBitmap;
			if(m_ColorTexture!=null) { m_ColorTexture.Release();m_ColorTexture=null; }
		}
		/// <summary>Render the background.</summary>
		/// <param name="device">GL device to use.</param>
		/// <param name="rcDraw">Rectangle to redner in.</param>
		/// <param name="fZ">Back plane.</param>
		public virtual void Render( GLDevice device, RectangleF rcDraw, float fZ )
		{
			GLRectangle2D Rect2D = device.Rectangle2D;

			if( m_ColorTexture == null )
				LoadColorTexture( device );

			device.SetTexture( m_ColorTexture, m_TextureMapper );

			Rect2D.Render( rcDraw, fZ );
		}
		/// <summary>Render the shadows.</summary>
		/// <param name="device">GL device to use.</param>
		/// <param name="rcDraw">Rectangle to redner in.</param>
		/// <param name="fZ">Back plane.</param>
		public virtual void RenderShadow( GLDevice device, RectangleF rcDraw, float fZ )
		{
			GLRectangle2D Rect2D = device.Rectangle2D;

			if(m_ShadowTexture==null) LoadShadowTexture(device);

			if(m_ShadowTexture!=null)
				{
				device.SetTexture(m_ShadowTexture,m_TextureMapper);
				Rect2D.Render(rcDraw,fZ);
			}
		}
		/// <summary>Render the background in a non selected frame.</summary>
		/// <param name="device">GL device to use.</param>
		/// <param name="rcDraw">Rectangle to redner in.</param>
		/// <param name="fZ">Back plane.</param>
		public virtual void RenderBackground( GLDevice device, RectangleF rcDraw, float fZ )
		{
			GLRectangle2D Rect2D = device.Rectangle2D;

			Rect2D.Render(rcDraw,fZ);
		}
		/// <summary>Load the background for the object</summary>
		/// <param name="device">GL device to use.</param>
		protected void LoadShadowTexture(GLDevice device)
		{
			if(m_ShadowBitmap==null)
				return;

			string TheName = m_Frame.l1llIl1I1();

			System.Text.StringBuilder Builder = new System.Text.StringBuilder();

			Builder.Append (TheName);
			Builder.Append ("Shadow" + GetImageNameSuffix ());
			TheName = Builder.ToString ();

			m_ShadowTexture=device.TextureCollection.RequestNamedTexture( 
				TheName,m_ShadowBitmap,
				false,Color.Black,System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor,
				GLTextureImportMode.BpbGL_TI_ALL_ALPHA );

			if(m_ShadowTexture!=null)
				m_ShadowTexture.AddRef();

		}
		/// <summary>Loads the background for the object</summary>
		/// <param name="device">GL device to use.</param>
		protected void LoadColorTexture(GLDevice device)
		{
			string TheName = m_Frame.l1llIl1I1();

			System.Text.StringBuilder Builder = new System.Text.StringBuilder();

			Builder.Append (TheName);
			Builder.Append ("Color" + GetImageNameSuffix ());
			TheName = Builder.ToString ();

			m_ColorTexture = device.TextureCollection.RequestNamedTexture(TheName,
				m_ColorBitmap,false,Color.Black,System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor,
				GLTextureImportMode.BpbGL_TI_ALL_CHANNELS);

			if(m_ColorTexture!=null)
				m_ColorTexture.AddRef();


		}
	}
}
