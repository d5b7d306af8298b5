using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Nevron.Utility;

namespace Nevron.GLCore
{
	/// <summary>
	/// Class GLTextureCollection.
	/// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public partial class GLTextureCollection : GLSharedObjectCollection
	{
        #region Fields
        /// <summary>
        /// Current name index.
        /// </summary>
        protected Int32 mCurrentNameIndex;
        #endregion

        #region Methods
        /// <summary>
        /// Requests the specified bitmap texture.
        /// </summary>
        /// <param name="pFileName">Texture bitmap file name.</param>
        /// <param name="bHasBorder">Flag indicating if the texture has border.</param>
        /// <param name="crBorderColor">Border color.</param>
        /// <returns>Texture object.</returns>
		public GLTexture RequestImageTexture(String pFileName,
                                             [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHasBorder,
                                             Color crBorderColor)
		{
			// A null or empty file name returns null without searching or adding anything, so
			// callers must handle a null texture.
			if(pFileName != null && pFileName.Length != 0)
			{
				// Search for a tecture with the same name in the collection
				for(Int32 i = 0; i < this.Count; i++)
				{
					GLImageTexture pITexture = this[i] as GLImageTexture;
					
					// A cached texture is reused only when file name, border colour and border
					// flag all match; the same file with a different border gives a separate
					// texture.
					if(pITexture != null &&
                        pITexture.FileName == pFileName &&
                        pITexture.BorderColor == crBorderColor &&
                        pITexture.HasBorder == bHasBorder)
					{
						return pITexture;
					}
				}

				// If whe are here -> the texture is not in the collection -> Create a new one
                GLImageTexture pNewTexture = new GLImageTexture(this.mGLContext);
				// Create runs before Add, so if it throws, the half-made texture never joins the
				// collection.
				pNewTexture.Create(pFileName, bHasBorder, crBorderColor);
				this.Add(pNewTexture);
				
				return pNewTexture;
			}

			// Only reached for a null or empty file name.
			return null;
		}

		/// <summary>
		/// Requests the specified gradient texture.
		/// </summary>
		/// <param name="rGradientDescription">Reference to the gradient description.</param>
		/// <param name="bHasBorder">Flag indicating if the texture has border.</param>
        /// <param name="BorderColor">Border color.</param>
		/// <returns>Texture object.</returns>
		public GLTexture RequestGradientTexture(ref GLGradientDescription rGradientDescription,
                                                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHasBorder,
                                                Color BorderColor)
		{
			// Search for a tecture with the same name in the collection
			for(Int32 i = 0; i < this.Count; i++)
			{
				GLGradientTexture pITexture = this[i] as GLGradientTexture;
				
				// Gradient textures are matched by comparing descriptions with ==, plus border
				// colour and border flag; only a full match reuses an existing texture.
				if(pITexture != null && 
                    pITexture.GradientDescription == rGradientDescription &&
                    pITexture.BorderColor == BorderColor &&
                    pITexture.HasBorder == bHasBorder)
				{
					return pITexture;
				}
			}

			// If whe are here -> the texture is not in the collection -> Create a new one
            GLGradientTexture pNewTexture = new GLGradientTexture(this.mGLContext);
            // The description is passed by reference to Create, as it is to this method, so
            // changes Create makes to it reach the caller.
            pNewTexture.Create(ref rGradientDescription, bHasBorder, BorderColor);
			this.Add(pNewTexture);
			
			return pNewTexture;
		}
		
		/// <summary>
		/// Requests specified pattern texture.
		/// </summary>
		/// <param name="nType">Pattern type.</param>
		/// <param name="Color1">First pattern color.</param>
		/// <param name="Color2">Second pattern color.</param>
		/// <param name="bHasBorder">Flag indicating if the texture has border.</param>
        /// <param name="BorderColor">Border color.</param>
		/// <returns>Texture object.</returns>
		public GLTexture RequestPatternTexture(PatternType nType,
			Color Color1,
			Color Color2,
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHasBorder,
			Color BorderColor)
		{
			// Search for a tecture with the same name in the collection
			for(Int32 i = 0; i < this.Count; i++)
			{
				GLPatternTexture pITexture = this[i] as GLPatternTexture;
				
				// A pattern texture is reused only when type, both colours, border colour and
				// border flag all match; swapping Color1 and Color2 gives a new texture.
				if(pITexture != null && pITexture.Type == nType &&
					pITexture.Color1 == Color1 &&
					pITexture.Color2 == Color2 &&
                    pITexture.BorderColor == BorderColor &&
                    pITexture.HasBorder == bHasBorder)
				{
					return pITexture;
				}
			}

			// If whe are here -> the texture is not in the collection -> Create a new one
            GLPatternTexture pNewTexture = new GLPatternTexture(this.mGLContext);
            pNewTexture.Create(nType, Color1, Color2, bHasBorder, BorderColor);
			this.Add(pNewTexture);
			
			return pNewTexture;
		}
          
        /// <summary>
        /// Requests the specified advanced gradient texture.
        /// </summary>
        /// <param name="rAdvancedGradientDescription">Reference to the advanced gradient description.</param>
        /// <param name="bHasBorder">Flag indicating if the texture has border.</param>
        /// <param name="BorderColor">Border color.</param>
        /// <returns>Texture object.</returns>
        public GLTexture RequestAdvancedGradientTexture( GLAdvancedGradientDescription rAdvancedGradientDescription,
                                                         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHasBorder,
                                                        Color BorderColor)
        {
            // Search for a tecture with the same name in the collection
            for (Int32 i = 0; i < this.Count; i++)
            {
                GLAdvancedGradientTexture pITexture = this[i] as GLAdvancedGradientTexture;

                // Advanced gradient descriptions are compared with ==, and the result depends on
                // how that type defines equality.
                if (pITexture != null && 
                    pITexture.AdvancedGradientDescription == rAdvancedGradientDescription && 
                    pITexture.BorderColor == BorderColor &&
                    pITexture.HasBorder == bHasBorder)
                {
                    return pITexture;
                }
            }

            // If whe are here -> the texture is not in the collection -> Create a new one
            GLAdvancedGradientTexture pNewTexture = new GLAdvancedGradientTexture(this.mGLContext);
            pNewTexture.Create(rAdvancedGradientDescription, bHasBorder, BorderColor);
            this.Add(pNewTexture);

            return pNewTexture;
        }

		/// <summary>
		/// Requests named texture.
		/// </summary>
		/// <param name="pName">Texture name.</param>
		/// <param name="pBitmap">Texture bitmap.</param>
        /// <param name="bHasBorder">Flag indicating if the texture has border.</param>
        /// <param name="BorderColor">Border color.</param>
        /// <param name="nInterpolationMode">Texture bitmap interpolation mode.</param>
        /// <param name="nImportMode">Texture import mode.</param>
        /// <returns>Texture object.</returns>
		public GLTexture RequestNamedTexture(String pName,
                                             Bitmap pBitmap,
                                             [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHasBorder,
                                             Color BorderColor,
											 InterpolationMode nInterpolationMode,
											 GLTextureImportMode nImportMode)
		{
			// Search for a tecture with the same name in the collection
			for(Int32 i = 0; i < this.Count; i++)
			{
				GLNamedTexture pITexture = this[i] as GLNamedTexture;
				
				// Named textures are matched by name, border colour and border flag only; the
				// bitmap, interpolation mode and import mode are ignored. A later request with the
				// same name but a different bitmap gets the first texture back.
				if(pITexture != null && 
                    pITexture.Name == pName &&
                    pITexture.BorderColor == BorderColor &&
                    pITexture.HasBorder == bHasBorder)
				{
					return pITexture;
				}
			}

			// If whe are here -> the texture is not in the collection -> Create a new one
            GLNamedTexture pNewTexture = new GLNamedTexture(this.mGLContext);
            // The bitmap, interpolation mode and import mode are used only here, when the texture
            // is first created.
            pNewTexture.Create(pName, pBitmap, bHasBorder, BorderColor, nInterpolationMode, nImportMode);
			this.Add(pNewTexture);
			
			return pNewTexture;
		}

        /// <summary>
        /// Requests anonymous texture.
        /// </summary>
        /// <param name="pBitmap">Texture bitmap.</param>
        /// <param name="bHasBorder">Flag indicating if the texture has border.</param>
        /// <param name="BorderColor">Border color.</param>
        /// <returns>Texture object.</returns>
        public GLTexture RequestAnonymousTexture(Bitmap pBitmap, 
                                                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHasBorder,
                                                Color BorderColor)
        {
            // A fresh name from GetUniqueName means the named lookup finds no match, so each call
            // creates and adds a new texture instead of sharing one.
            String pName = GetUniqueName();
            return RequestNamedTexture(pName, pBitmap, bHasBorder, BorderColor, InterpolationMode.Default, GLTextureImportMode.timRGB);
        }
        #endregion
	}
}
