using System;

using Nevron.GLCore;

namespace Nevron.GLCore
{
	/// <summary>
	/// Intended for internal use only.
	/// </summary>
	unsafe public partial class lIIllI
	{
		// Constructor
		public lIIllI() 
		{
			m_phPalette = null;
		}

		// Methods to create a standard Windows palette with 256 entries
		public void	CreateIdentityPalette(int bGrayScale)
		{
			// Releases any previous palette so rebuilding does not leak a GDI object.
			DeletePalette();

			tagLOGPALETTE* plgpl = l1I1I1I1(1);

			// Check for grayscale
			if(bGrayScale != 0)
			{
				int nIndex = 0;
				while(nIndex < plgpl->palNumEntries)
				{
					// The grayscale intensity is obtained as the distance of the color
					// from the black corner

					// Cast color elements to int for faster calculation
					int nr = *(((byte*)&(plgpl->palPalEntry)) + (nIndex * 4));
					// Each entry is 4 bytes laid out red, green, blue, flags, so channel k of
					// entry n is at n * 4 + k.
					int ng = *(((byte*)&(plgpl->palPalEntry)) + (nIndex * 4) + 1);
					int nb = *(((byte*)&(plgpl->palPalEntry)) + (nIndex * 4) + 2);

					// The transformation constant normalizing the distance to the black corner
					// is (1.0 / (Math.Sqrt(255.0 * 255.0 * 3)))
					byte bIntensity = (byte)((byte)((float)Math.Sqrt(nr * nr + ng * ng + nb * nb) * 
													0.00226411972514673199145034654253f * 255.0f));

					*(((byte *)&(plgpl->palPalEntry)) + (nIndex * 4))		= bIntensity;
					*(((byte *)&(plgpl->palPalEntry)) + (nIndex * 4) + 1)	= bIntensity;
					*(((byte *)&(plgpl->palPalEntry)) + (nIndex * 4) + 2)	= bIntensity;
					nIndex++;
				}
			}

			// Create the Windows Palette
			m_phPalette = Module1.CreatePalette(plgpl);

			// CreatePalette copies the entries, so the temporary LOGPALETTE can be freed straight
			// away.
			Module1.delete((void*)plgpl);
		}

		/// <summary>
		/// Does nothing if no palette has been created yet.
		/// </summary>
		public void	AttachPalette(HDC__* hDC, int bForceBackground)
		{
			// Select the palette into the specified device context
			if(m_phPalette != null) 
			{
				Module1.SelectPalette(hDC, m_phPalette, bForceBackground);
				Module1.RealizePalette(hDC);
			}
		}

		public void	GetPaletteEntry(int nIndex, tagPALETTEENTRY* pPalEntry)
		{
			// Get an entry from the logical palette
			Module1.GetPaletteEntries(m_phPalette, 
											unchecked((uint)nIndex), 
											(uint)1, 
											pPalEntry);
		}

		public HPALETTE__* GetPalette()
		{
			return m_phPalette;
		}

		/////////////////////////////////////////////////////////////////////
		// Protected stuff
		/////////////////////////////////////////////////////////////////////

		// Function to create the identity palette
		protected void FillIdentityPalette(tagLOGPALETTE* pPal)
		{
			int nIndex;

			// Fills all 256 entries: 3 bits of red, 3 of green and 2 of blue, taken from bit
			// offsets 0, 3 and 6 of the index.
			for(nIndex=0; nIndex < 256 ; nIndex++) 
			{
				// Set the palette entries
				*(((byte *)&(pPal->palPalEntry)) + (nIndex * 4))		= l1I1I1II(nIndex,3,0);
				*(((byte *)&(pPal->palPalEntry)) + (nIndex * 4) + 1)	= l1I1I1II(nIndex,3,3);
				*(((byte *)&(pPal->palPalEntry)) + (nIndex * 4) + 2)	= l1I1I1II(nIndex,2,6);

				// Set the flags to zero
				*(((byte *)&(pPal->palPalEntry)) + (nIndex * 4) + 3)	= 0;
			}
		}

		/// <summary>
		/// m_phPalette is not reset to null here, so callers must assign a new handle afterwards.
		/// </summary>
		protected void		DeletePalette()
		{
			// Destroy the logical color palette
			Module1.DeleteObject((void*)m_phPalette);
		}

		protected static	an m_pHlsToRgb;
		protected static	ao m_pLumRGB;
		protected static	ap m_pLumHLS;
		protected static	aq m_pRGBToHLS;
		protected static	ar m_pSatAdjustLumHLS;

		protected HPALETTE__* m_phPalette;
	};
};
