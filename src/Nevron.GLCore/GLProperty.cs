/*
 * Supplies the GL-side object model: a base with an Activate hook, a reference-counted base with
 * hooks to create and clear GL resources, and a 2D texture that keeps its pixels in an unmanaged
 * buffer and binds itself on demand. The texture snaps sizes to powers of two within a device
 * limit, converts bitmaps to 32bpp ARGB and can paint a one-pixel border into its buffer. A glyph
 * storage shrinks its font step by step until all character advances pack into one texture, then
 * scales the metrics and builds that texture. Primitive bases hold a device and its vertex array
 * and switch between color-only and depth-only writing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

using int32 = System.Int32;

namespace Nevron.GLCore
{	
	//////////////////////////////////////////////////////////////
	//GLProperty
	//////////////////////////////////////////////////////////////
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLProperty
	{	
		//////////////////////////////////////////////////////////////
		//Methods
		public virtual void Activate(){}
	};

	//GLSharedObject
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class GLSharedObject : GLProperty, IDisposable
	{
		///////////////////////////////////////////////////////////
		//Variables
		protected int32 l_nRefCount;
		
		/// <summary>
		/// Subclasses release their own data here; the counting methods below never call it.
		/// </summary>
		public abstract void Dispose();

		public int AddRef()
		{
			// Returns the count after incrementing, so the first AddRef on a new object returns 1.
			l_nRefCount++;

			return l_nRefCount;
		}

		public int Release()
		{
			// Only decrements and returns the new count; nothing here acts at zero, so callers
			// decide from the result when to dispose.
			l_nRefCount--;

			return l_nRefCount;
		}

		public int ReferenceCount{ get{ return l_nRefCount; }}

		/// <summary>
		/// Default no-op hooks; the texture and glyph storage in this file override them.
		/// </summary>
		public virtual void ClearGLResources(){}
		public virtual void CreateGLResources(){}
	};

	//GLTexture
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public partial class GLTexture : GLSharedObject
	{					
		///////////////////////////////////////////////////////////
		//Constants
		protected const uint GL_TEXTURE_2D = 0x0DE1;

		///////////////////////////////////////////////////////////
		//Variables
		protected int32 m_nWidth;
		/// <summary>
		/// Texture dimensions in pixels; l_Release resets them to 128 and the border code uses them
		/// as row length and row count.
		/// </summary>
		protected int32 m_nHeight;
		/// <summary>
		/// Source bitmap size, kept apart from the snapped texture size; reset to 0 on release.
		/// </summary>
		protected int32 l_nOriginalWidth;
		protected int32 l_nOriginalHeight;
		protected bool l_bHasBorder;
		protected bool l_bIsAlphaTexture;
		protected Color l_rBorderColor;
		/// <summary>
		/// Unmanaged pixel buffer, 4 bytes per pixel for alpha textures and 3 otherwise, rows
		/// packed with no padding; freed only in l_Release.
		/// </summary>
		protected unsafe byte* l_pBitmap;
		/// <summary>
		/// A value of 0 is treated as no texture yet, which makes Activate create it on first use.
		/// </summary>
		protected uint l_nTextureID;
		protected GLDevice l_pDevice;

		///////////////////////////////////////////////////////////
		//Methods

		//////////////////////////////////////////////////////////////
		//On bind
		public override void Activate()
		{
			//Create the texture on demand
			if(l_nTextureID == 0)
			{
				// Same call that CreateGLResources makes, so the first Activate does the creation
				// itself.
				l11I1ll1();
			}

			// Binding then enabling GL_TEXTURE_2D makes the following draws sample this texture.
			Module1.glBindTexture(GL_TEXTURE_2D, l_nTextureID);
			Module1.glEnable(GL_TEXTURE_2D);
		}

		//////////////////////////////////////////////////////////////
		//Dispose
		public override void Dispose() 
		{ 
			// l_Release frees the pixel buffer and restores default size and border settings;
			// l_nTextureID is not touched here.
			GC.SuppressFinalize(this);
			
			l_Release(); 
		}

		////////////////////////////////////////////////////////
		//CreateGLResources
		public override void CreateGLResources()
		{
			l11I1ll1();		
		}

		///////////////////////////////////////////////////////////
		//Access
		public bool IsAlphaTexture{ get{ return l_bIsAlphaTexture; }}
		public bool HasBorder{ get{ return l_bHasBorder; }}
		public Color BorderColor{ get{ return l_rBorderColor; }}
		public int Width{ get{ return m_nWidth; }}
		public int Height{ get{ return m_nHeight; }}
		public int OriginalWidth{ get{ return l_nOriginalWidth; }}
		public int OriginalHeight{ get{ return l_nOriginalHeight; }}
		
		///////////////////////////////////////////////////////////
		//Methods

		//////////////////////////////////////////////////////////////
		//GetTextureCompliantSize
		public static Size GetTextureCompliantSize(GLDevice pDevice, Size szBitmapSize)
		{
			// Each side starts at 2 and doubles until it covers the bitmap or the next doubling
			// would pass the device limit l11Ill11. Example, bitmap 300x50 with limit 256: width
			// stops at 256 since 512 exceeds it, height breaks at 64, result 256x64. A side of 2
			// or less stays 2.
			Size szResult = new Size();
			szResult.Width = 2;
			szResult.Height = 2;
			
			if(szResult.Width < szBitmapSize.Width)
			{
				// The doubled value is tested before it is stored, so the width never grows past
				// the limit.
				for(;szResult.Width << 1 <= pDevice.l11Ill11();)
				{					
					szResult.Width = szResult.Width << 1;
					
					if(szResult.Width >= szBitmapSize.Width)
						break;
				}			
			}
			
			if(szResult.Height < szBitmapSize.Height)
			{			
				// Same doubling as the width, checked against the same limit.
				for(;szResult.Height << 1 <= pDevice.l11Ill11();)
				{					
					szResult.Height = szResult.Height << 1;
									
					if(szResult.Height >= szBitmapSize.Height)
						break;
				}			
			}
			
			return szResult;
		}

		///////////////////////////////////////////////////////////////
		//Recreates this bitmap if needed
		protected unsafe Bitmap l_GetCompliantBitmap(Bitmap pBitmap,bool* pbRecreated)
		{
			Bitmap bmpResult;

			//Bitmap is already compliant
			if(pBitmap.PixelFormat == PixelFormat.Format32bppArgb &&
			   pBitmap.Width == m_nWidth &&
			   pBitmap.Height == m_nHeight)
			{
				*pbRecreated = false;
				bmpResult = pBitmap;
			}
			//Bitmap is not compliant and must be recreated to one
			else
			{
				// *pbRecreated tells the caller the returned bitmap is a new one it now holds, not
				// the one passed in.
				bmpResult = new Bitmap(m_nWidth,m_nHeight,PixelFormat.Format32bppArgb);
				Graphics pGraphics = Graphics.FromImage(bmpResult);
				
				// Drawing into the target rectangle stretches the whole source to m_nWidth x
				// m_nHeight, so a 300x50 image becomes 256x64 with no padding.
				pGraphics.DrawImage(pBitmap,0,0,m_nWidth,m_nHeight);
				pGraphics.Dispose();

				*pbRecreated = true;
			}
				
			return bmpResult;

		}

		///////////////////////////////////////////////////////////////
		//Copy Bitmap
		protected unsafe void l_CopyBitmap(Bitmap pBitmap)
		{
			//Copy the bitmap
			l111lll pBitmapReader = new l111lll(pBitmap);
			Color cColor = Color.White;
			pBitmapReader.l1I1Il1I(l_pBitmap, cColor, false);
		}

		///////////////////////////////////////////////////////////////
		//Rebuild the border
		protected unsafe void l_BuildBorder()
		{
			//Rebuild the border
			if(l_bHasBorder)
			{	
				// Bytes per pixel: 4 (R,G,B,A) for alpha textures, 3 (R,G,B) otherwise; the pitch
				// is the byte length of one row. Width 128 with alpha gives a pitch of 512.
				int32 nBorder = l_bIsAlphaTexture ? 4 : 3;

				int32 nPitch = m_nWidth * nBorder;

				//Horizontal lines
				int32 n1;
				// Offset of the last row: with height 128 and pitch 512 it is 65024.
				int32 n2 = (m_nHeight - 1) * nPitch;
				
				int32 i;
				
				// Channels are written in R,G,B order with A appended only for alpha textures,
				// matching the layout chosen above.
				int32 p = l_rBorderColor.R;
				int32 g = l_rBorderColor.G;
				int32 b = l_rBorderColor.B;
				int32 a = l_rBorderColor.A;
				
				n1 = 0;

				if(l_bIsAlphaTexture)
				{
					// One pass paints the top row from n1 and the bottom row from n2.
					for(i=0; i<m_nWidth; i++)
					{
						l_pBitmap[n1++] = (byte)p; 
						l_pBitmap[n1++] = (byte)g; 
						l_pBitmap[n1++] = (byte)b; 
						l_pBitmap[n1++] = (byte)a; 
						
						l_pBitmap[n2++] = (byte)p; 
						l_pBitmap[n2++] = (byte)g; 
						l_pBitmap[n2++] = (byte)b; 				
						l_pBitmap[n2++] = (byte)a; 				
					}
				}
				else
				{
					for(i=0; i<m_nWidth; i++)
					{
						l_pBitmap[n1++] = (byte)p; 
						l_pBitmap[n1++] = (byte)g; 
						l_pBitmap[n1++] = (byte)b; 
						
						l_pBitmap[n2++] = (byte)p; 
						l_pBitmap[n2++] = (byte)g; 
						l_pBitmap[n2++] = (byte)b; 				
					}
				}

				n1 = 0;
				// Offset from a row start to its last pixel, 512 - 4 = 508 in the example; each
				// step of the loop paints the first and last pixel of one row, and corners are
				// painted again in the same color.
				n2 = nPitch - nBorder;

				//Vertical lines
				if(l_bIsAlphaTexture)
				{
					for(i=0; i<m_nHeight; i++)
					{
						l_pBitmap[n1]   = (byte)p; 
						l_pBitmap[n1+1] = (byte)g; 
						l_pBitmap[n1+2] = (byte)b; 
						l_pBitmap[n1+3] = (byte)a; 
						
						l_pBitmap[n1+n2]   = (byte)p; 
						l_pBitmap[n1+n2+1] = (byte)g; 
						l_pBitmap[n1+n2+2] = (byte)b; 				
						l_pBitmap[n1+n2+3] = (byte)a; 
				
						// Advance to the next row start.
						n1 += nPitch;
					}
				}
				else
				{
					for(i=0; i<m_nHeight; i++)
					{
						l_pBitmap[n1]   = (byte)p; 
						l_pBitmap[n1+1] = (byte)g; 
						l_pBitmap[n1+2] = (byte)b; 
						
						l_pBitmap[n1+n2]   = (byte)p; 
						l_pBitmap[n1+n2+1] = (byte)g; 
						l_pBitmap[n1+n2+2] = (byte)b; 				

						n1 += nPitch;
					}
				}		
			}
		}

		/////////////////////////////////////////////////////
		//Clears the texture
		protected unsafe void l_Release()
		{
			//Make sure that we have a bitmap
			if(l_pBitmap != null)
			{
				// Nulling the pointer after the free keeps a second l_Release from freeing the
				// same buffer.
				Module1.pa((void *)l_pBitmap);
				l_pBitmap = null;
			}

			// Default state after release: 128x128, no border, black border color.
			m_nWidth              = 128;
			m_nHeight             = 128;
			l_nOriginalWidth = 0;
			l_nOriginalHeight = 0;
			
			l_bHasBorder         = false;

			Color cColor = Color.Black;
			l_rBorderColor = cColor;
		}
	};

	//lI1lI1
    public partial class lI1lI1 : lI1l1I
	{
		//////////////////////////////////////////////////////
		//Variables
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GLTexture lIlII1I;

		/// <summary>
		/// Gap in texture pixels between packed glyphs and at the edges; set to 4 in the static
		/// constructor.
		/// </summary>
		protected static readonly float s_fCharPadding;
		protected GL2DFont l_pFont;
		protected float l_fScale;
		/// <summary>
		/// Indexed by character code minus lIlI1I1, covering codes from lIlI1I1 up to but not
		/// including lIlI1II.
		/// </summary>
		protected lI1lIl[] l_aCharacters;
		protected float l_fTextureWidth;
		protected float l_fTextureHeight;
		protected float l_fLineHeight;

		///////////////////////////////////////////////////////////////
		//Clears this storage
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Clear()
		{
			if(lIlII1I != null)
			{
				// Disposing the texture runs its l_Release, freeing its pixel buffer.
				lIlII1I.Dispose();
			}
		}

		///////////////////////////////////////////////////////////////
		//Dispose
		public override void Dispose()
		{
			GC.SuppressFinalize(this);

			Clear();
		}

		///////////////////////////////////////////////////////////////
		//ClearGLResources
		public override void ClearGLResources()
		{
			// Both GL hooks just forward to the glyph texture when one exists.
			if(lIlII1I != null)
			{
				lIlII1I.ClearGLResources();
			}
		}

		///////////////////////////////////////////////////////////////
		//CreateGLResources
		public override void CreateGLResources()
		{
			if(lIlII1I != null)
			{
				lIlII1I.CreateGLResources();
			}
		}

		/////////////////////////////////////////////////////////
		//Get Character
		public override lI1ll1 l11III1l(int nChar)
		{
			// Code nChar maps to slot nChar - lIlI1I1; if lIlI1I1 were 32, code 65 would read slot
			// 33. Codes outside the range throw IndexOutOfRangeException.
			return l_aCharacters[nChar - lIlI1I1];
		}

		///////////////////////////////////////////////////////////////
		//Texture width
        [EditorBrowsable(EditorBrowsableState.Never)]
        public float l1Illl1I()
		{
			return l_fTextureWidth;
		}

		///////////////////////////////////////////////////////////////
		//Texture height
        [EditorBrowsable(EditorBrowsableState.Never)]
        public float l1IlllIl()
		{
			return l_fTextureHeight;
		}

		///////////////////////////////////////////////////////////////
		//Font scale
        [EditorBrowsable(EditorBrowsableState.Never)]
        public float l1IlllI1()
		{
			return l_fScale;
		}
		
		///////////////////////////////////////////////////////////////
		//Scales the font to fit the device constraints
		protected unsafe Font l_CreateScaledFont(HDC__* hDC,bool* pbDisposeFont)
		{		
			// Simulates packing each character's lIl1l1I advance into rows no wider than the
			// device limit; if all rows do not fit under the same limit in height, the font gets
			// smaller and the pass repeats. *pbDisposeFont comes back true only when a replacement
			// font was created.
			lI1l1l pLogFont = new lI1l1l();

			Font pFont = l_pFont.ScaledFont as Font;

			*pbDisposeFont = false;

			// X is the cursor in the current row, Z the height used so far, both starting with
			// padding and one line.
			float fUsedScaleFactorX = s_fCharPadding;
			float fUsedScaleFactorZ = l_fLineHeight + s_fCharPadding;
			int i;
			int j;
			float fScale = 1;						
			float fHeight = pFont.Height;

			l_fTextureWidth = s_fCharPadding;
			l_fTextureHeight = s_fCharPadding;

			float fMaxBitmapX = 0;

			*pbDisposeFont = false;

			// Runs for the starting font here and for each replacement at the end of the loop, so
			// every packing pass follows a call for the font in use.
			l1IlllII(pFont,hDC);			
			pFont.ToLogFont(pLogFont);

			// j counts attempts; j == 0 means the font still belongs to l_pFont and must not be
			// disposed.
			for(j=0;;j++)
			{
				fUsedScaleFactorX = s_fCharPadding;
				fUsedScaleFactorZ = l_fLineHeight + s_fCharPadding;
				
				//Loop while there is a valid space
			    for(i=lIlI1I1;i < lIlI1II;i++)
				{	
					//Is this character in the [x,y) range of the texture						
					fUsedScaleFactorX += l_aCharacters[i - lIlI1I1].lIl1l1I + s_fCharPadding;

					// Tracks the widest row, capped at the device limit, which becomes the texture
					// width.
					if(fUsedScaleFactorX > fMaxBitmapX)
					{
						if(fUsedScaleFactorX > l_pFont.Device.l11Ill11())
							fMaxBitmapX = l_pFont.Device.l11Ill11();
						else
							fMaxBitmapX = fUsedScaleFactorX;
					}

					//Check if this texture is too wide
					if(fUsedScaleFactorX > l_pFont.Device.l11Ill11())
					{
						//Go back to the last letter of what you have now
						i--;
						
						// After i--, the loop's i++ retries the same character at the start of a
						// new row, which adds a line height plus padding above and below.
						fUsedScaleFactorX = s_fCharPadding;
						fUsedScaleFactorZ += l_fLineHeight + s_fCharPadding * 2;
					}
						
					//Check if you have gone out of border
					if(fUsedScaleFactorZ > l_pFont.Device.l11Ill11())
						//We are out of border
						break;
				}
				
				//Everything passed
				if(i == lIlI1II)
					break;
				
				//Failed to fit in texture
				//Need to shrink more
				if(Math.Abs(pLogFont.lIl1I11) > 100)
				{
					// Heights above 100 in magnitude are clamped to 100 with the matching scale;
					// otherwise the scale grows by 10% and the height is recomputed and truncated.
					// With fHeight 30 the heights go 27, then 24.
					pLogFont.lIl1I11 = 100;
					fScale = fHeight/pLogFont.lIl1I11;
				}
				else
				{
					fScale *= 1.1f;
					pLogFont.lIl1I11 = (int32)(fHeight/fScale);
				}
				
				//Do not dispose of the first font
				if(j!=0)
					pFont.Dispose();			
		
				//Replace the font
				pFont = Font.FromLogFont(pLogFont);
		
				l1IlllII(pFont,hDC);			
			}

			// Kept for l_ScaleCharacters and exposed through l1IlllI1.
			l_fScale = fScale;

			// Adding 0.5 rounds the packed width and height up for later use.
			l_fTextureWidth = fMaxBitmapX + 0.5f;
			l_fTextureHeight = fUsedScaleFactorZ + 0.5f;
			
			if(j!=0)
				*pbDisposeFont = true;

			return pFont;
		}

		///////////////////////////////////////////////////////////////
		///Create the bitmap for this mapping object
		protected void l_CreateTexture(Bitmap pBitmap)
		{
			// Builds a new texture on the font's device from the rendered glyph bitmap.
			lIlII1I = new GLTexture(l_pFont.Device);

			Color cTransparent = Color.Black;
			Color cTransparentClippedToZero = cTransparent;
			
			lIlII1I.l11IlI1l(pBitmap,false,cTransparentClippedToZero, true);
		}

		///////////////////////////////////////////////////////////////
		///Scales the structures
		protected void l_ScaleCharacters()		
		{
			// n1 walks the array while n2 walks character codes; each call multiplies the three
			// metrics again, so a second call would apply the scale twice.
			int32 n1 = 0;

			for(int n2=lIlI1I1; n2<lIlI1II; n1++,n2++)
			{				
				//Scale the character metrics
				l_aCharacters[n1].lIl1l1I *= l_fScale;
				l_aCharacters[n1].lIl1lIl *= l_fScale;
				l_aCharacters[n1].lIlIIll *= l_fScale;
			}
		}

		///////////////////////////////////////////////////////////////
		///static initializer
		static lI1lI1()
		{
			// Set once for all instances, before any padding is read.
			s_fCharPadding = 4f;
		}
    }
	
    //////////////////////////////////////////////////////////////
    //GLPrimitive
    public class GLPrimitive
    {
        //////////////////////////////////////////////////////
        //Constants
        protected const byte GL_FALSE = 0;
        protected const byte GL_TRUE = 1;

        //////////////////////////////////////////////////////
        //Variables
        protected GLDevice l_pDevice;
        protected unsafe GLVertexArray* l_pVertexArray;

        //////////////////////////////////////////////////////
        //Methods

        ///////////////////////////////////////////////////////////////////
        //Render     
        [EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void Render(){}

        ///////////////////////////////////////////////////////////////////
        //Draw the border of the primitive
        [EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void RenderBorder(){}

        ///////////////////////////////////////////////////////////////////
        //Init
        [EditorBrowsable(EditorBrowsableState.Never)]
        public unsafe void Init(GLDevice pDevice)
        {
            l_pDevice = pDevice;
            // Must run before rendering; the primitive keeps the device's vertex array pointer
            // instead of its own array.
            l_pVertexArray = pDevice.l1IIlIl;
        }

        ///////////////////////////////////////////////////////////////////
        //Enable color writes, disable depth writes
        protected static void l_EnableColorWrite()
        {
			// Color pass: depth buffer left unchanged, all four color channels written.
			Module1.glDepthMask(GL_FALSE);		
			Module1.glColorMask(GL_TRUE,GL_TRUE,GL_TRUE,GL_TRUE);
        }

        ///////////////////////////////////////////////////////////////////
        //Enable depth writes, disable color writes
        protected static void l_EnableDepthWrite()
        {
			// Depth-only pass, the reverse of l_EnableColorWrite; a caller leaves the masks in
			// whichever state it set last.
			Module1.glDepthMask(GL_TRUE);
			Module1.glColorMask(GL_FALSE,GL_FALSE,GL_FALSE,GL_FALSE);
        }        
    }

	//GLSegmentPrimitive
    public class GLSegmentPrimitive : GLPrimitive
	{	
		///////////////////////////////////////////////////////
		//Variables
		public GLVector Center;

		protected float l_fBeginAngle;
		protected float l_fEndAngle;

		////////////////////////////////////////////////////
		//Methods
		public void SetAngles(float fBegin,float fEnd)
		{
			// Angles are stored as given, with no ordering or range normalization.
			l_fBeginAngle = fBegin;
			l_fEndAngle = fEnd;
		}
    }

	//GLEdgeBar
    public class GLEdgeBar : GLAxisParallelPrimitive
	{	
		///////////////////////////////////////////////////////
		//Variables
		public bool m_bHasTopEdge;
		public bool m_bHasBottomEdge;

		protected int l_nEdgePercent;

		//////////////////////////////////////////////////////
		//Properties
		public int EdgePercent
		{
			get{ return l_nEdgePercent; }
			set 
			{
				// Clamps to 0..50: 70 becomes 50 and -5 becomes 0.
				if(value < 0)
					value = 0;
				else if(value > 50)
					value = 50;

				l_nEdgePercent = value;
			}
		}
    }
}
