/*
 * Declares the core types of a GL rendering layer: a light model filled from predefined light
 * schemes, a light source with read-only spot and attenuation values, named and pattern textures
 * built from bitmaps, many enums, a tooltip interactivity operation, and callback interfaces for
 * mouse events and per-object queries. SetPredefinedScheme clears LightSources, then sets
 * EnableLighting and GlobalAmbientLight and adds fresh GLLightSource objects. Both texture classes
 * hand a bitmap to the inherited CreateFromBitmap. The tooltip operation builds its WinForms
 * ToolTip only once the device has a RenderSurface, and releases it again in Dispose.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Nevron.Utility;

namespace Nevron.GLCore
{
	/// <summary>
	/// A single notification hook with no arguments, so an implementer has to read the changed
	/// gradient state again itself.
	/// </summary>
	public interface IAdvancedGradientCallback
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnGradientChanged();
	}

	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Serializable()]
	public partial class GLLightModel : ISerializable
	{
		/// <summary>
		/// Only the empty LightSources list is created here, so EnableLighting starts as false
		/// until it is set directly or through SetPredefinedScheme.
		/// </summary>
		public GLLightModel()
		{
			LightSources = new ArrayList();
		}

		/// <summary>
		/// SetPredefinedScheme sets this to false for LightScheme.None and to true for every other
		/// value.
		/// </summary>
		public bool	EnableLighting;
		/// <summary>
		/// SetPredefinedScheme does not touch this, so it keeps whatever value the caller gave it.
		/// </summary>
		public bool LocalViewpointLighting;

		/// <summary>
		/// An untyped ArrayList; SetPredefinedScheme adds GLLightSource objects to it, and each
		/// call clears it, so any sources added by hand are lost.
		/// </summary>
		public ArrayList LightSources;
		#region m_ObsAttribs
		protected ObsAttribs m_ObsAttribs;
		#endregion // m_ObsAttribs
		#region m_Device
		protected GLDevice m_Device;
		#endregion // m_Device
		#region SetDevice
		/// <summary>
		/// Stores the reference as given, with no null check, replacing any earlier device.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void SetDevice(GLDevice pDevice)
        {
            m_Device = pDevice;
        }
		#endregion // SetDevice
		#region SetPredefinedScheme
		/// <summary>
		/// Replaces the current lighting with a fixed preset. For example, MetallicLustre gives a
		/// global ambient of 32 gray and one light with black ambient, white diffuse and specular,
		/// placed at (2.6, 2.9, 3.3).
		/// </summary>
		public void SetPredefinedScheme(LightScheme lightScheme)
		{
			// The list is cleared before the switch, so a scheme replaces the previous lights
			// instead of adding to them, and None ends with an empty list.
			this.LightSources.Clear();

			// None only turns lighting off; GlobalAmbientLight keeps its previous value.
			if(lightScheme == LightScheme.None)
				this.EnableLighting = false;
			else
			{
				this.EnableLighting = true;

				// An enum value with no matching case, such as a cast integer, still leaves
				// lighting enabled, with no light sources and the ambient unchanged.
				switch(lightScheme)
				{
					// The six Soft and Shiny presets share ambient 64 and white diffuse. Soft ones
					// have black specular; Shiny ones use 64, or 128 for frontal. TopLeft and
					// TopRight differ only in the sign of X (4 versus -4). The frontal presets sit
					// on the Z axis and use a brighter global ambient of 100.
					case LightScheme.SoftTopLeft:
					{
						this.GlobalAmbientLight = Color.FromArgb(60, 60, 60);
							
						// Each case creates a new GLLightSource, so no two schemes share the same
						// light instance.
						GLLightSource light = new GLLightSource();

						light.Ambient	= Color.FromArgb(64, 64, 64);
						light.Diffuse	= Color.FromArgb(255, 255, 255);
						light.Specular  = Color.FromArgb(0 ,0 ,0);
						light.Position	= new GLVector(4, 6, 12);

						this.LightSources.Add(light);
					}
						break;
					case LightScheme.SoftFrontal:
					{
						this.GlobalAmbientLight = Color.FromArgb(100, 100, 100);
							
						GLLightSource light = new GLLightSource();

						light.Ambient	= Color.FromArgb(64, 64, 64);
						light.Diffuse	= Color.FromArgb(255, 255, 255);
						light.Specular  = Color.FromArgb(0 ,0 ,0);
						light.Position	= new GLVector(0, 0, 12);
							
						this.LightSources.Add(light);
					}
						break;
					case LightScheme.SoftTopRight:
					{
						this.GlobalAmbientLight = Color.FromArgb(60, 60, 60);

						GLLightSource light = new GLLightSource();

						light.Ambient	= Color.FromArgb(64, 64, 64);
						light.Diffuse	= Color.FromArgb(255, 255, 255);
						light.Specular  = Color.FromArgb(0 ,0 ,0);
						light.Position	= new GLVector(-4f, 6f, 12f);

						this.LightSources.Add(light);
					}
						break;
					case LightScheme.ShinyTopLeft:
					{
						this.GlobalAmbientLight = Color.FromArgb(60, 60, 60);

						GLLightSource light = new GLLightSource();

						light.Ambient	= Color.FromArgb(64, 64, 64);
						light.Diffuse	= Color.FromArgb(255, 255, 255);
						light.Specular  = Color.FromArgb(64, 64, 64);
						light.Position	= new GLVector(4f, 6f, 12f);

						this.LightSources.Add(light);
					}
						break;
					case LightScheme.ShinyFrontal:
					{
						this.GlobalAmbientLight = Color.FromArgb(100, 100, 100);

						GLLightSource light = new GLLightSource();

						light.Ambient	= Color.FromArgb(64, 64, 64);
						light.Diffuse	= Color.FromArgb(255, 255, 255);
						light.Specular  = Color.FromArgb(128, 128, 128);
						light.Position	= new GLVector(0, 0, 12);

						this.LightSources.Add(light);
					}
						break;
					case LightScheme.ShinyTopRight:
					{
						this.GlobalAmbientLight = Color.FromArgb(60, 60, 60);

						GLLightSource light = new GLLightSource();

						light.Ambient	= Color.FromArgb(64, 64, 64);
						light.Diffuse	= Color.FromArgb(255, 255, 255);
						light.Specular  = Color.FromArgb(64, 64, 64);
						light.Position	= new GLVector(-4, 6, 12);

						this.LightSources.Add(light);
					}
						break;
					case LightScheme.MetallicLustre:
					{
						this.GlobalAmbientLight = Color.FromArgb(32, 32, 32);

						GLLightSource light = new GLLightSource();

						light.Ambient	= Color.FromArgb(0, 0, 0);
						light.Diffuse	= Color.FromArgb(255, 255, 255);
						light.Specular  = Color.FromArgb(255, 255, 255);
						light.Position	= new GLVector(2.6f, 2.9f, 3.3f);

						this.LightSources.Add(light);
					}
						break;

					// This case has no braces, so light1 to light3 are scoped to the whole switch,
					// which is why their names differ from the braced cases' light.
					case LightScheme.NorthernLights:
						// A black global ambient plus black per-light ambient leaves surfaces that
						// none of the three lights reach fully black.
						this.GlobalAmbientLight = Color.FromArgb(0, 0, 0);

						GLLightSource light1 = new GLLightSource();

						light1.Ambient	= Color.FromArgb(0, 0, 0);
						light1.Diffuse	= Color.FromArgb(192, 192, 192);
						light1.Specular  = Color.FromArgb(255, 255, 255);
						// light1 and light2 mirror each other at x = 6 and x = -6, and light3 sits
						// below and in front at (0, -1.8, 6.1).
						light1.Position	= new GLVector(6f, 4f, 1f);

						this.LightSources.Add(light1);

						GLLightSource light2 = new GLLightSource();

						light2.Ambient	= Color.FromArgb(0, 0, 0);
						light2.Diffuse	= Color.FromArgb(192, 192, 192);
						light2.Specular  = Color.FromArgb(255, 255, 255);
						light2.Position	= new GLVector(-6f, 4f, 1f);

						this.LightSources.Add(light2);

						GLLightSource light3 = new GLLightSource();

						light3.Ambient	= Color.FromArgb(0, 0, 0);
						light3.Diffuse	= Color.FromArgb(192, 192, 192);
						light3.Specular  = Color.FromArgb(255, 255, 255);
						light3.Position	= new GLVector(0, -1.8f, 6.1f);

						this.LightSources.Add(light3);

						break;
				}
			}
		}
		#endregion // SetPredefinedScheme
	}

	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Serializable()]
	public partial class GLLightSource : ISerializable
	{
		#region SpotCutoff
		/// <summary>
		/// The spot and attenuation values only have getters; they change only through the
		/// protected fields below, inside this class or a derived one.
		/// </summary>
		public float	SpotCutoff
		{
			get
			{
				return m_SpotCutoff;
			}
		}
		#endregion // SpotCutoff

		#region ConstantAttenuation

		public float
			ConstantAttenuation
		{
			get
			{
				return m_ConstantAttenuation;
			}
		}
		#endregion // ConstantAttenuation
		#region LinearAttenuation
		public float LinearAttenuation
		{
			get
			{
				return m_LinearAttenuation;
			}
		}
		#endregion // LinearAttenuation
		#region QuadraticAttenuation
		public float	QuadraticAttenuation
		{
			get
			{
				return m_QuadraticAttenuation;
			}
		}
		#endregion // QuadraticAttenuation
		#region SpotExponent
		public float SpotExponent
		{
			get
			{
				return m_SpotExponent;
			}
		}
		#endregion // SpotExponent

		#region Private variables
		/// <summary>
		/// These fields back the five getters above and are 0f unless assigned.
		/// </summary>
		protected float m_SpotCutoff;
		protected float m_ConstantAttenuation;
		protected float m_LinearAttenuation;
		protected float m_QuadraticAttenuation;
		protected float m_SpotExponent;
		#endregion // Private variables

		#region Private variables
		protected ObsAttribs m_Attribs1;
		protected ObsAttribs m_Attribs2;
		protected ObsAttribs m_Attribs3;
		protected ObsAttribs m_Attribs4;
		protected ObsAttribs m_Attribs5;
		#endregion // Private variables

	}

	public class GLAxisParallelPrimitive : GLPrimitive
	{
		/// <summary>
		/// These are plain public fields with no checks on their values.
		/// </summary>
		public GLVector Center, Dimensions;
	}

	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLNamedTexture : GLTexture
	{
		#region Name
		/// <summary>
		/// Only Create assigns the name; until then it is null.
		/// </summary>
		public string Name
		{
			get
			{
				return m_Name;
			}
		}
		#endregion // Name

		#region Create
		/// <summary>
		/// The pixel work is left to the inherited CreateFromBitmap. The name is stored afterwards,
		/// so if that call throws the old name stays. The caller's bitmap is not disposed here, so
		/// the caller still owns it.
		/// </summary>
		public void Create(string pName, Bitmap pBitmap, [MarshalAs(UnmanagedType.U1)]bool bHasBorder, 
						   Color BorderColor, InterpolationMode nInterpolationMode, GLTextureImportMode nImportMode)
		{
			this.CreateFromBitmap(pBitmap, bHasBorder, BorderColor, nInterpolationMode);
			this.m_Name	 = pName;
		}
		#endregion // Create
		
		#region Equals
		/// <summary>
		/// Equality depends only on name, border color and border flag; two textures built from
		/// different bitmaps under the same name compare equal. A null argument or a different type
		/// returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object pObject)
		{
			GLNamedTexture pT = pObject as GLNamedTexture;

			if(pT == null)
				return false;

			// The string == compares by value, so two textures with null names match on name.
			if((pT.m_Name == this.m_Name)&&
				(pT.BorderColor == this.BorderColor)&&
				(pT.HasBorder == this.HasBorder))
				return true;

			return false;
		}
		#endregion // Equals

		#region m_Name
		protected string m_Name; 
		#endregion // m_Name
	} // GL_NamedTexture

	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLPatternTexture : GLTexture
	{
		#region Type
		/// <summary>
		/// Type, Color1 and Color2 report the values stored by the last Create call.
		/// </summary>
		public PatternType Type
		{
			get
			{
				return m_PatternType;
			}
		}
		#endregion // Type
		#region Color1
		public Color Color1
		{
			get
			{
				Color color = m_Color1;
				return color;
			}
		}
		#endregion // Color1
		#region Color2
		public Color Color2
		{
			get
			{
				Color color = m_Color2;
				return color;
			}
		}
		#endregion // Color2

		#region Create
		/// <summary>
		/// The pattern parameters are stored first, then a bitmap is generated from them and turned
		/// into the texture.
		/// </summary>
		public void Create(PatternType nPatternType, Color Color1, Color Color2, [MarshalAs(UnmanagedType.U1)]bool bHasBorder, Color BorderColor)
		{
			GLPatternCreator patternCreator = new GLPatternCreator();
			m_PatternType = nPatternType;
			m_Color1 = Color1;
			m_Color2 = Color2;
			// The pattern is always rendered at a fixed 64 by 64 pixels.
			Bitmap pBitmap = patternCreator.CreatePattern(nPatternType, Color1, Color2, new Size(64, 64), false);
			// Nearest-neighbor interpolation keeps the two pattern colors as hard pixels instead
			// of blending them at the edges.
			this.CreateFromBitmap(pBitmap, bHasBorder, BorderColor, InterpolationMode.NearestNeighbor);
			// Unlike in GLNamedTexture.Create, the bitmap is created here, so it is disposed here
			// once CreateFromBitmap returns.
			pBitmap.Dispose();
		}
		#endregion // Create
		#region m_PatternType
		protected PatternType m_PatternType;
		#endregion // m_PatternType
		#region m_Color1
		protected Color m_Color1;
		#endregion // m_Color1
		#region m_Color2
		protected Color m_Color2;
		#endregion // m_Color2
	}


	public enum GradientStyle
	{
		Horizontal,
		Vertical,
		DiagonalUp,
		DiagonalDown,
		FromCorner,
		FromCenter
	}

	public enum HorizontalAlign
	{
		/// <summary>
		/// Center is listed first, so it is the default value (0) for this enum; VerticalAlign
		/// below is the same.
		/// </summary>
		Center, 
		Left,
		Right,
			  
	}

	public enum VerticalAlign
	{
		Center,
		Top,
		Bottom,
	}

	public enum AdvancedGradientScheme
	{
		WhiteOnBlack,
		WhiteOnRed,
		WhiteOnGreen,
		WhiteOnBlue,
		Red,
		Green,
		Blue,
		Sunset,
		NightFall1,
		NightFall2,
		Ocean1,
		Ocean2,
		Ocean3,
		Ocean4,
		CalmWater1,
		CalmWater2,
		Desert1,
		Desert2,
		Fire1,
		Fire2,
		Fog1,
		Fog2,
		Mahogany1,
		Mahogany2
	}

	public enum GradientVariant
	{
		Variant1,
		Variant2,
		Variant3,
		Variant4
	}

	public enum LightScheme
	{
		/// <summary>
		/// None is 0, the default, and it is the only value that makes SetPredefinedScheme disable
		/// lighting.
		/// </summary>
		None,
		SoftTopLeft,
		SoftFrontal,
		SoftTopRight,
		ShinyTopLeft,
		ShinyFrontal,
		ShinyTopRight,
		MetallicLustre,
		NorthernLights
	}

	// == Enum PointShape
	public enum PointShape
	{
		Circle,
		Rectangle,
		Line
	}

	// == Enum TextureMode
	public enum TextureMode
	{
		ObjectLinear,
		EyeLinear,
		SphereMap
	}

	public enum GLProjectionType
	{
		Perspective,
		Orthogonal,
		OrthogonalViewport
	}

	// == Enum GLRenderMode
	public enum GLRenderMode
	{
		rmImage,
		rmSelection,
		rmMask
	}

	// == Enum GLColorComponent
	public enum GLColorComponent
	{
		/// <summary>
		/// R, G and B take 0, 1 and 2, and A is set to 3, so the four components map to indices 0
		/// to 3.
		/// </summary>
		R,
		G,
		B,
		A = 3
	}

	// == Enum GLTextureImportMode
	public enum GLTextureImportMode
	{
		timRGB,
		timGrayScale,
		timGrayScaleInvert
	}

	// == Enum PatternType
	public enum PatternType
	{
		Percent5,
		Percent10,
		Percent20,
		Percent25,
		Percent30,
		Percent40,
		Percent50,
		Percent60,
		Percent70,
		Percent75,
		Percent80,
		Percent90,
		LightDownwardDiagonal,
		LightUpwardDiagonal,
		DarkDownwardDiagonal,
		DarkUpwardDiagonal,
		WideDownwardDiagonal,
		WideUpwardDiagonal,
		LightVertical,
		LightHorizontal,
		NarrowVertical,
		NarrowHorizontal,
		DarkVertical,
		DarkHorizontal,
		DashedDownwardDiagonal,
		DashedUpwardDiagonal,
		DashedHorizontal,
		DashedVertical,
		SmallConfetti,
		LargeConfetti,
		ZigZag,
		Wave,
		DiagonalBrick,
		HorizontalBrick,
		Weave,
		Plaid,
		Divot,
		DottedGrid,
		DottedDiamond,
		Shingle,
		Trellis,
		Sphere,
		SmallGrid,
		LargeGrid,
		SmallCheckerBoard,
		LargeCheckerBoard,
		OutlinedDiamond,
		SolidDiamond
	}

	// == Enum MapLayout
	public enum MapLayout
	{
		Stretched,
		Fitted,
		Centered,
		Tiled,
		StretchedToWidth,
		StretchedToHeight,
		CropFitted
	}

	/// <summary>
	/// Five general float slots with an empty constructor, so each starts at 0f.
	/// </summary>
	public class GLFloatAttribs : AttribsBase
	{
		#region Constructor
		public GLFloatAttribs()
		{
		}
		#endregion // Constructor

		public float Value1;
		public float Value2;
		public float Value3;
		public float Value4;
		public float Value5;
	}
	
	// == Enum MouseAction
	public enum MouseAction
	{
		maMouseDown,
		maMouseUp,
		maMouseMove,
		maMouseLeave,
		maMouseEnter,
		maMouseHover,
		maMouseWheel
	}
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Serializable()]
	public class GLTooltipInteractivityOperation : GLInteractivityOperation
	{
		/// <summary>
		/// Releasing the ToolTip is the only work done here, and DestroyToolTip makes repeated
		/// calls harmless.
		/// </summary>
		public override void Dispose()
		{
			DestroyToolTip();
		}		

		#region public int AutoPopDelay
		/// <summary>
		/// Like InitialDelay and ReshowDelay, this setter only stores the value; an existing
		/// ToolTip picks it up on the next InitToolTip call.
		/// </summary>
		public int AutoPopDelay
		{
			get
			{
				return this.m_AutoPopDelay;
			}
			set
			{
				this.m_AutoPopDelay = value;
			}
		}
		#endregion // public int AutoPopDelay

		#region public int InitialDelay
		public int InitialDelay
		{
			get
			{
				return this.m_InitialDelay;
			}
			set
			{
				this.m_InitialDelay = value;
			}
		}
		#endregion // public int InitialDelay

		#region public int ReshowDelay
		public int ReshowDelay
		{
			get
			{
				return this.m_ReshowDelay;
			}
			set
			{
				this.m_ReshowDelay = value;
			}
		}
		#endregion // public int ReshowDelay

		#region Implementation 
		#region m_AutoPopDelay
		protected int m_AutoPopDelay;
		#endregion // m_AutoPopDelay

		#region m_InitialDelay
		protected int m_InitialDelay;
		#endregion // m_InitialDelay

		#region m_ReshowDelay
		protected int m_ReshowDelay;
		#endregion // m_ReshowDelay

		#region m_TooltipText
		/// <summary>
		/// The tooltip texts and the ToolTip control are not serialized, so after deserialization
		/// m_ToolTip is null until InitToolTip runs again.
		/// </summary>
		[NonSerialized()]
		protected string m_TooltipText;
		#endregion // m_TooltipText

		#region m_LastTooltipText
		[NonSerialized()]
		protected string m_LastTooltipText;
		#endregion // m_LastTooltipText

		#region m_ToolTip
		[NonSerialized()]
		protected ToolTip m_ToolTip;
		#endregion // m_ToolTip

		// -- Methods
		#region Method InitToolTip
		protected void	InitToolTip()
		{
			// m_Device must already be set. Without a RenderSurface nothing happens and m_ToolTip
			// may stay null. Otherwise an existing ToolTip is reused and the three delays are
			// applied again on each call.
			if(this.m_Device.RenderSurface != null)
			{
				if(this.m_ToolTip == null)
					this.m_ToolTip = new ToolTip();

				this.m_ToolTip.AutoPopDelay	= this.m_AutoPopDelay;
				this.m_ToolTip.InitialDelay	= this.m_InitialDelay;
				this.m_ToolTip.ReshowDelay	= this.m_ReshowDelay;
				// With ShowAlways false, WinForms shows the tip only while its owning form is
				// active.
				this.m_ToolTip.ShowAlways	= false;
			}
		}
		#endregion // InitToolTip
		#region Method DestroyToolTip
		protected void	DestroyToolTip()
		{
			// The reference is cleared after Dispose, so a later InitToolTip builds a new ToolTip
			// instead of using a disposed one.
			if(this.m_ToolTip != null)
			{
				this.m_ToolTip.Dispose();
				this.m_ToolTip = null;
			}
		}
		#endregion // DestroyToolTip

		#region AcceptsMouseAction
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool AcceptsMouseAction(MouseAction nMouseAction)
		{
			// Every MouseAction is accepted, including leave, hover and wheel.
			return true;
		}
		#endregion // AcceptsMouseAction
		#endregion // Implementation
	}

	/// <summary>
	/// Lets the object event sink pass mouse events back to the control, read its camera, ask for a
	/// refresh and query seven boolean flags whose meaning is not defined here.
	/// </summary>
	public interface IFormControlCallback
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		void FireMouseDown(MouseEventArgs pMouseEventArgs);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void FireMouseUp(MouseEventArgs pMouseEventArgs);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void FireMouseMove(MouseEventArgs pMouseEventArgs);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void FireMouseWheel(MouseEventArgs pMouseEventArgs);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void FireMouseLeave(EventArgs pEventArgs);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void FireMouseEnter(EventArgs pEventArgs);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void FireMouseHover(EventArgs pEventArgs);
		[EditorBrowsable(EditorBrowsableState.Never)]
		[return: MarshalAs(UnmanagedType.U1)]
		bool	GetFlag1();
		[EditorBrowsable(EditorBrowsableState.Never)]
		[return: MarshalAs(UnmanagedType.U1)]
		bool	GetFlag2();
		[EditorBrowsable(EditorBrowsableState.Never)]
		[return: MarshalAs(UnmanagedType.U1)]
		bool	GetFlag3();
		[EditorBrowsable(EditorBrowsableState.Never)]
		[return: MarshalAs(UnmanagedType.U1)]
		bool	GetFlag4();
		[EditorBrowsable(EditorBrowsableState.Never)]
		[return: MarshalAs(UnmanagedType.U1)]
		bool	GetFlag5();
		[EditorBrowsable(EditorBrowsableState.Never)]
		[return: MarshalAs(UnmanagedType.U1)]
		bool	GetFlag6();
		[EditorBrowsable(EditorBrowsableState.Never)]
		[return: MarshalAs(UnmanagedType.U1)]
		bool	GetFlag7();
		[EditorBrowsable(EditorBrowsableState.Never)]
		GLCamera GetCamera();
		[EditorBrowsable(EditorBrowsableState.Never)]
		void Refresh();
	}
	/// <summary>
	/// Every handler and query except GetServerEventID takes an nID that selects the object
	/// concerned, so one sink can serve many objects.
	/// </summary>
	public interface IObjectEventSink
	{
		#region OnMouseDown

		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnMouseDown(IFormControlCallback pFormControlCallback, MouseEventArgs pMouseEventArgs, int nID);

		#endregion // OnMouseDown

		#region OnMouseMove

		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnMouseMove(IFormControlCallback pFormControlCallback, MouseEventArgs pMouseEventArgs, int nID);

		#endregion // OnMouseMove

		#region OnMouseUp
		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnMouseUp(IFormControlCallback pFormControlCallback, MouseEventArgs pMouseEventArgs, int nID);
		#endregion // OnMouseUp

		#region OnMouseWheel
		[EditorBrowsable(EditorBrowsableState.Never)]        
        void OnMouseWheel(IFormControlCallback pFormControlCallback, MouseEventArgs pMouseEventArgs, int nID);
		#endregion // OnMouseWheel

		#region Interactivity

		[EditorBrowsable(EditorBrowsableState.Never)]
		[return:MarshalAs(UnmanagedType.U1)]
		bool	IsInteractive(int nID);

		#endregion // Interactivity
 
		#region Priority
		[EditorBrowsable(EditorBrowsableState.Never)]
		int		GetPriority(int nID);
		#endregion // Priority

		#region HasTooltip

		[EditorBrowsable(EditorBrowsableState.Never)]
		[return:MarshalAs(UnmanagedType.U1)]
		bool	HasTooltip(int nID);

		#endregion // HasTooltip

		#region GetTooltip

		[EditorBrowsable(EditorBrowsableState.Never)]
		string	GetTooltip(int nID);

		#endregion // GetTooltip

		#region GetObject3DHelpText

		[EditorBrowsable(EditorBrowsableState.Never)]
		string	GetObject3DHelpText(int nID);

		#endregion // GetObject3DHelpText

		#region GetObject3DCursor

		[EditorBrowsable(EditorBrowsableState.Never)]
		Cursor	GetObject3DCursor(int nID);

		#endregion // GetObject3DCursor

		#region GetServerEventDescription

		[EditorBrowsable(EditorBrowsableState.Never)]
		string	GetServerEventDescription(int nID);

		#endregion // GetServerEventDescription

		#region GetServerEventID

		/// <summary>
		/// Unlike the other members, this takes no object ID and returns one int for the whole
		/// sink.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		int		GetServerEventID();

		#endregion // GetServerEventID
	}
}
