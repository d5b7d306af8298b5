namespace Nevron.ImageBorders
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Runtime.InteropServices;

	using Nevron.GLCore;
	using Nevron.Standard;
	using System.Resources;
	using System.ComponentModel;
	using System.Reflection;

	/// <summary>Corner frame of a border.</summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Serializable]
	public class NImageBackgroundFrame : INBackgroundFrame, IDisposable
	{
		#region Properties
		/// <summary>Sets or retrieves the border style</summary>
		public ImageFrameType ImageFrameType
		{
		get
			{
			return( m_ImageFrameType );
			}
		set
			{
			m_ImageFrameType = value;
			Init();
			}
		}
		/// <summary>Retrieves or sets the Background color</summary>
		public Color BackgroundColor 
		{
		get
			{
				return(m_BackgroundColor);
			}
		set
			{
			m_BackgroundColor=value;
			UpdateControl();
			}
		}
		/// <summary>Retrieves or sets the frame color</summary>
		public Color FrameColor			
		{ 
		get
			{
				return(m_FrameColor);
			}
		set
			{
			m_FrameColor=value;
			UpdateControl();
			}
		}
		/// <summary>Enables or diseables casted shadows</summary>
		public bool RenderShadow		
		{ 
		get 
			{ 
				return(m_RenderShadow);
			} 
		set
			{
				m_RenderShadow = value;
			}
		}
		/// <summary>   <p>Initialize a new instance of class Nevron.NImageBackgroundFrame</p></summary>
		public NImageBackgroundFrame()
		{
			m_ImageFrameType = ImageFrameType.Emboss;

			m_BackgroundColor	=	Color.FromKnownColor(KnownColor.Control);
			m_FrameColor	=	Color.White;

			m_RenderShadow = true;

		}
		#endregion Properties

		/// <summary>Releases all resources for this object</summary>
		~NImageBackgroundFrame()
		{
			Clear();
		}
		#region Disposable
		/// <summary>   <p>This function is part of the disposable pattern. </p>
		///           <p>After it executes the object is destroyed/disposed.</p></summary>
		public void Dispose()
		{
			System.GC.SuppressFinalize(this);
			Clear();
		}
		#endregion Disposable
		/// <summary>   <p>This function will:</p> 
		///           <p>- calculate positions for all parts of the border </p>
		///           <p>- Set  the camera viewport margins of the device is drawn on</p></summary>
		/// <param name="device">GLDevice the border is drawn on.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void lIII1l11(GLDevice device)
		{
			if(m_ImageFrameType==ImageFrameType.None)
				{
				device.CameraViewportMargin = new RectangleF(0,0,0,0);
				return;
				}

			Size	 LeftTopSize = ((FrameEdge) m_Parts[4]).GetSize ();
			Size	 RightBtmSize = ((FrameEdge) m_Parts[5]).GetSize ();

			Size	 LeftBtmSize,RightTopSize;

			RightTopSize = ((FrameEdge) m_Parts[6]).GetSize ();
			LeftBtmSize = ((FrameEdge) m_Parts[7]).GetSize ();

			device.CameraViewportMargin = 
				new RectangleF(LeftTopSize.Width,RightTopSize.Height,
				RightBtmSize.Width-LeftTopSize.Width,
				LeftBtmSize.Height-RightTopSize.Height);
		}
		/// <summary>Release all resources allocated to this object.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Clear()
		{
			if(m_Parts==null)
				return;
			for(int i=0;i<m_Parts.Count;i++)
				((FramePart) m_Parts[i]).Clear ();
			m_Parts.Clear ();
		}
		/// <summary>   <p>Core function of the class.</p>
		///           <p>Called to draw the border</p></summary>
		/// <param name="device">Current GLDevice which is using framebuffer.</param>
		/// <param name="szDimensions">Size of the client ara framed by this border.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Render(GLDevice device, SizeF szDimensions)
		{
			if(m_Parts==null || m_Parts.Count==0) return;

			RectangleF	rcDraw = new RectangleF(0,0,szDimensions.Width,szDimensions.Height);

			device.SetColorNF(ref m_BackgroundColor);

			device.SetTexture(null,null);
			device.Activate2DPolygons (false);
			int i;
			for(i=0;i<m_Parts.Count;i++)
				((FramePart) m_Parts[i]).RenderBackground (device,rcDraw,0.002f);
			device.Deactivate2DPolygons ();

			Color FrameColor;

			if(m_RenderShadow==true)
				{
				FrameColor = Color.FromArgb(255,255,255,255);
				device.SetColorNF(ref FrameColor);
				device.Activate2DPolygons (true);

				for(i=0;i<m_Parts.Count;i++)
					((FramePart) m_Parts[i]).RenderShadow(device,rcDraw,0.001f);
				device.Deactivate2DPolygons ();
				}
			FrameColor=this.FrameColor;
			device.SetColorNF(ref FrameColor);

			device.Activate2DPolygons (true);

			for(i=0;i<m_Parts.Count;i++)
				((FramePart) m_Parts[i]).Render(device,rcDraw,0.001f);
			device.Deactivate2DPolygons ();
		}
		
		/// <summary>Internal use. Do not use.</summary>
		/// <param name="ctrl">Control that hosts this frame.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void lIII1l1l(INBaseControl ctrl)
		{ 
			m_Control = ctrl; 
			if(m_Parts == null)
				m_Parts = new ArrayList();
			Init();
		}
		/// <summary>Returns part of an object name</summary>
		/// <returns>Part of an object name with are used for resource names</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string l1llIl1I1()
		{
            ImageFrameType E = this.ImageFrameType;
			Type I = E.GetType ();

			FieldInfo[] FiA = typeof (ImageFrameType).GetFields(
				BindingFlags.Static | 
				BindingFlags.Public);

			foreach(FieldInfo Fi in FiA){
				if (((ImageFrameType) Fi.GetValue (null)) == m_ImageFrameType)
					return (Fi.Name);
			}
			return( "None" );
		}
		protected void Init()
		{
		if(m_Parts==null)
			return;
		Clear();
		if(m_ImageFrameType==ImageFrameType.None)
			return;
		ResourceManager pResManager;
		string FrameName= l1llIl1I1();
		NImageBackgroundFrame Frame = this;
		FrameCorner Left = new FrameCorner(CornerType.LeftTop,ref Frame);
		FrameCorner Right = new FrameCorner(CornerType.RightTop,ref Frame);
		FrameCorner mTop = new FrameCorner(CornerType.LeftBottom,ref Frame);
		FrameCorner mBottom = new FrameCorner(CornerType.RightBottom,ref Frame);

		m_Parts.Add (Left);
		m_Parts.Add (Right);
		m_Parts.Add (mTop);
		m_Parts.Add (mBottom);

		m_Parts.Add (new FrameEdge(EdgeType.Left,ref Left,ref mTop,ref Frame));
		m_Parts.Add (new FrameEdge(EdgeType.Right,ref Right,ref mBottom,ref Frame));
		m_Parts.Add (new FrameEdge(EdgeType.Top,ref Left,ref Right,ref Frame));
		m_Parts.Add (new FrameEdge(EdgeType.Bottom,ref mTop,ref mBottom,ref Frame));

		pResManager = new ResourceManager("Nevron.ImageBorders.ImageBorders",
			this.GetType().Assembly);
		for(int i=0;i<m_Parts.Count;i++)
			((FramePart) m_Parts[i]).LoadImages (FrameName,pResManager);
		}
		/// <summary>Update the control that encompasses this object.</summary>
		protected void UpdateControl()
		{
			if(m_Control!=null)
				m_Control.lIII1lIl (UpdateHint.lIII1lll);
		}
		#region Protected Members
		[NonSerialized] protected ArrayList m_Parts;
		[NonSerialized] protected INBaseControl m_Control;
		protected	ImageFrameType	m_ImageFrameType;
		protected	Color	m_BackgroundColor;
		protected	Color	m_FrameColor;
		protected	bool			m_RenderShadow;

		#endregion
		
	}
}
