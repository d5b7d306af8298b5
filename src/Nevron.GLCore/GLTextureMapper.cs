/*
 * Holds texture-mapping settings: layout, x and y scale, and the texture-coordinate generation
 * mode stored as its raw OpenGL value, which GetTextureMode hands back unchanged.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Nevron.GLCore
{
	[Serializable]
	public class GLTextureMapper
	{
		public MapLayout TextureMapLayout;
		public float XTextureScale;
		public float YTextureScale;

		public GLTextureMapper()
		{
			m_nTextureMode = (int)(uint)GLEnumeration.GL_OBJECT_LINEAR;
			TextureMapLayout = MapLayout.Stretched;
			XTextureScale = 1.0F;
			YTextureScale = 1.0F;
		}

		public TextureMode TextureMode
		{
			set
			{
				// Values outside the three cases leave the stored mode unchanged.
				switch( value )
				{
					case TextureMode.ObjectLinear :
						m_nTextureMode = (int)(uint)GLEnumeration.GL_OBJECT_LINEAR;
						break;
					case TextureMode.EyeLinear :
						m_nTextureMode = (int)(uint)GLEnumeration.GL_EYE_LINEAR;
						break;
					case TextureMode.SphereMap :
						m_nTextureMode = (int)(uint)GLEnumeration.GL_SPHERE_MAP;
						break;
				}
			}

			get
			{
				// A stored value matching none of the three constants reads back as ObjectLinear,
				// the constructor's default.
				switch((uint)m_nTextureMode)
				{
					case (uint)(GLEnumeration.GL_EYE_LINEAR) :
						return TextureMode.EyeLinear;
					case (uint)(GLEnumeration.GL_OBJECT_LINEAR) :
						return TextureMode.ObjectLinear;
					case (uint)(GLEnumeration.GL_SPHERE_MAP) :
						return TextureMode.SphereMap;
					default :
						return TextureMode.ObjectLinear;
				}
			}
		}

		internal int GetTextureMode()
		{
			return m_nTextureMode;
		}

		private int m_nTextureMode;
	}
}
