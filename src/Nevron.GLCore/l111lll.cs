using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Nevron.GLCore
{
	/// <summary>
	/// Intended for internal use only.
	/// </summary>
	internal struct l111lll
	{
		/// <summary>
		/// Wraps a bitmap without copying it; the caller keeps ownership and disposal of the
		/// bitmap.
		/// </summary>
		public l111lll(Bitmap pBitmap)
		{
			m_pImage = pBitmap;
		}

		public Bitmap	GetBitmap()
		{
			return m_pImage;
		}

		public void		SetBitmap(Bitmap pBitmap)
		{
			m_pImage = pBitmap;
		}

		/////////////////////////////////////////////////////////////////////
		// Image operations
		/////////////////////////////////////////////////////////////////////
		public unsafe void Grayscale()
		{
			Rectangle szBitmapDimensions = new Rectangle(0, 0, m_pImage.Width, m_pImage.Height);
			
			// Lock the bitmap memory
			BitmapData pBitmapData = m_pImage.LockBits(szBitmapDimensions,
													   ImageLockMode.ReadWrite,
													   PixelFormat.Format32bppArgb);

			// The pointer walks rows back to back, so this assumes the locked stride equals Width
			// * 4, which holds for 32 bit pixels.
			byte* pImagePtr		= (byte*)pBitmapData.Scan0.ToPointer();

			for(int y = 0 ; y < m_pImage.Height ; y++)
			{
				for(int x = 0 ; x < m_pImage.Width ; x++)
				{
					byte nBlue = *pImagePtr;
					pImagePtr++;
					byte nGreen = *pImagePtr;
					pImagePtr++;
					byte nRed = *pImagePtr;

					// Plain average of the three channels, e.g. R=90, G=60, B=30 gives 60; the sum
					// fits in int, so there is no overflow before the divide.
					byte GrayScale = (byte)((nRed + nGreen + nBlue) / 3);
					
					// Step back from red to blue so the result overwrites all three color bytes in
					// place.
					pImagePtr -= 2;

					// Save result
					*pImagePtr = GrayScale;pImagePtr++;
					*pImagePtr = GrayScale;pImagePtr++;
					*pImagePtr = GrayScale;pImagePtr+=2;
				}
			}

			// Unlocking writes the modified pixels back to the bitmap; the loop must finish first.
			m_pImage.UnlockBits(pBitmapData);
		}

		/// <summary>
		/// Converts the bitmap to a buffer that can be downloaded as a GL texture
		/// The buffer format is RGBA with 32 bit per pixel if the image has an alpha channel, else it is RGB with 24 bit per pixel
		/// </summary>
		public unsafe void Convert(byte* pImage)
		{
			Rectangle szBitmapDimensions = new Rectangle(0, 0, m_pImage.Width, m_pImage.Height);
			BitmapData pBitmapData;

			// Check if this is a 32 bit image with alpha channel
			if(Image.IsAlphaPixelFormat(m_pImage.PixelFormat))
			{
				// The total number of bytes comprising this image
				int nTotalByteCount = m_pImage.Width * m_pImage.Height * 4;

				// Lock the bitmap memory
				pBitmapData = m_pImage.LockBits(szBitmapDimensions,
															ImageLockMode.ReadOnly,
															PixelFormat.Format32bppArgb);

				// The destination must hold Width * Height * 4 bytes; nothing here checks its
				// size.
				byte* pImagePtr = (byte*)pBitmapData.Scan0.ToPointer();

				// Convert the image format from ARGB to RGBA
				if(nTotalByteCount > 0)
				{
					// Copy individual bytes
					uint nIterationCount = (unchecked(((uint)(nTotalByteCount - 1))) >> 2) + 1;
					// Runs once per pixel: the count is (bytes - 1) / 4 + 1, so 8 bytes give 2
					// iterations, and the earlier check keeps a zero-size image from wrapping to a
					// huge unsigned count.
					do
					{
						*pImage = *(pImagePtr + 2);
						pImage++;
						*pImage = *(pImagePtr + 1);
						pImage++;
						*pImage = *pImagePtr;
						pImage++;
						*pImage = *(pImagePtr + 3);
						pImage++;

						pImagePtr += 4;
					} while(--nIterationCount != 0);
				}
			}
			else
			{
				// The total number of bytes comprising this image
				int nTotalByteCount = m_pImage.Width * m_pImage.Height * 3;

				// Lock the bitmap memory
				pBitmapData = m_pImage.LockBits(szBitmapDimensions,
													 ImageLockMode.ReadOnly,
													 PixelFormat.Format24bppRgb);

				// 24 bit rows are padded to 4 bytes, so the padding is skipped at the end of each
				// row.
				byte* pImagePtr = (byte*)pBitmapData.Scan0.ToPointer();
				
				// Convert the image format from BGR to RGB
				if(nTotalByteCount > 0)
				{
					// Same per-pixel count for 3 byte pixels, e.g. 6 bytes give (5 / 3) + 1 = 2
					// iterations.
					uint nIterationCount = (unchecked(((uint)(nTotalByteCount - 1))) / 3) + 1;
					int nWidth = m_pImage.Width;
					int nRowPadding = pBitmapData.Stride - nWidth * 3;
					int nColumn = 0;
					do
					{
						*pImage = *(pImagePtr + 2);
						pImage++;
						*pImage = *(pImagePtr + 1);
						pImage++;
						*pImage = *pImagePtr;
						pImage++;

						pImagePtr += 3;
						if(++nColumn == nWidth)
						{
							nColumn = 0;
							pImagePtr += nRowPadding;
						}
					} while(--nIterationCount != 0);
				}
			}

			m_pImage.UnlockBits(pBitmapData);
		}

		/// <summary>
		/// Fills every output pixel with the given color and takes the alpha from the source's
		/// first byte; with bInvert set the alpha is 255 minus that byte.
		/// </summary>
		public unsafe void Convert(byte* pImage, Color rgbColor, bool bInvert)
		{
			Rectangle szBitmapDimensions = new Rectangle(0, 0, m_pImage.Width, m_pImage.Height);

			// The total number of bytes comprising this image
			int nTotalByteCount = m_pImage.Width * m_pImage.Height * 4;

			// Lock the bitmap memory
			BitmapData pBitmapData = m_pImage.LockBits(szBitmapDimensions,
														ImageLockMode.ReadOnly,
														PixelFormat.Format32bppRgb);

			byte* pImagePtr = (byte*)pBitmapData.Scan0.ToPointer();

			int nRed	= rgbColor.R;
			int nGreen	= rgbColor.G;
			int nBlue	= rgbColor.B;

			// Convert the image to a bump map
			if(bInvert)
			{
				if(nTotalByteCount > 0)
				{
					byte Red	= (byte)nRed;
					byte Green	= (byte)nGreen;
					byte Blue	= (byte)nBlue;
					// In this branch the read starts at byte 0 of each pixel, as in the other branch.

					// Copy individual bytes
					uint nIterationCount = (unchecked(((uint)(nTotalByteCount - 1))) >> 2) + 1;
					do
					{
						byte Alpha = *pImagePtr;

						*pImage = Red; pImage++;
						*pImage = Green; pImage++;
						*pImage = Blue; pImage++;
						*(sbyte*)pImage = (sbyte)(255 - (int)Alpha); pImage++;

						pImagePtr += 4;
					} while(--nIterationCount != 0);
				}
			}
			else
			{
				if(nTotalByteCount > 0)
				{
					byte Red	= (byte)nRed;
					byte Green	= (byte)nGreen;
					byte Blue	= (byte)nBlue;

					// Copy individual bytes
					uint nIterationCount = (unchecked(((uint)(nTotalByteCount - 1))) >> 2) + 1;
					do
					{
						byte Alpha = *pImagePtr;

						*pImage = Red; pImage++;
						*pImage = Green; pImage++;
						*pImage = Blue; pImage++;
						*pImage = Alpha; pImage++;

						pImagePtr += 4;
					} while(--nIterationCount != 0);
				}
			}
			
			m_pImage.UnlockBits(pBitmapData);
		}

		/// <summary>
		/// Returns the bitmap in the specified pixel format and dimensions.
		/// A new bitmap is created only if the format or dimensions differ.
		/// </summary>
		public unsafe Bitmap Convert( PixelFormat nNewPixelFormat, 
									  ref Size		szDimensions,
									  InterpolationMode nInterpolationMode, 
									  bool*		pbRecreated)
		{
			// Returns the same bitmap when nothing differs, so the caller must only dispose the
			// result when *pbRecreated is true.
			if(m_pImage.PixelFormat == nNewPixelFormat &&
			   m_pImage.Width == szDimensions.Width && 
			   m_pImage.Height == szDimensions.Height)
			{
				*pbRecreated = false;
				return m_pImage;
			}
			
			// Create new image and draw the old in it
			Bitmap pNewImage = new Bitmap(szDimensions.Width, szDimensions.Height, nNewPixelFormat);

			Graphics pGraphics = Graphics.FromImage(pNewImage);
			// Uses nearest neighbor no matter what nInterpolationMode asks for; that parameter is
			// ignored.
			pGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;

			pGraphics.DrawImage(m_pImage, 0, 0, szDimensions.Width, szDimensions.Height);

			// The new bitmap belongs to the caller; only the Graphics is released here.
			pGraphics.Dispose();

			*pbRecreated = true;
			return pNewImage;
		}

		/////////////////////////////////////////////////////////////////////
		// Private stuff
		/////////////////////////////////////////////////////////////////////
		private Bitmap m_pImage;
	};
};
