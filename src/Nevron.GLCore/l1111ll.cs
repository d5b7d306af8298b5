/*
 * Describes a render surface by its size, host control, sample count and whether hardware
 * acceleration is requested. It defaults to an empty size, no control, zero samples and
 * acceleration on.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Nevron.GLCore
{
	/// <summary>
	/// Intended for internal use only.
	/// </summary>
	internal struct l1111ll
	{
		public Size				szDimensions;
		public Control			pControl;
		public int				nSampleCount;
		public bool				bHardwareAccelerated;

		public l1111ll()
		{
			szDimensions			= Size.Empty;
			pControl				= null;
			nSampleCount			= 0;
			bHardwareAccelerated	= true;
		}

		public static bool operator == (l1111ll RenderSurface1, l1111ll RenderSurface2)
		{
			// Equal only when all four fields match; the control is compared by reference, since
			// Control does not overload ==.
			if(RenderSurface1.szDimensions == RenderSurface2.szDimensions &&
				RenderSurface1.pControl == RenderSurface2.pControl &&
				RenderSurface1.nSampleCount == RenderSurface2.nSampleCount &&
				RenderSurface1.bHardwareAccelerated == RenderSurface2.bHardwareAccelerated)
			{
				return true;
			}
			
			return false;
		}

		public static bool operator != (l1111ll RenderSurface1, l1111ll RenderSurface2)
		{
			return !(RenderSurface1 == RenderSurface2);
		}
	};

} // NevronGLCore
