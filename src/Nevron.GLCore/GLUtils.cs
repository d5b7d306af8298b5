/*
 * Static helpers that convert angles, clamp values in place and copy colors and vectors into or
 * out of float arrays through raw pointers. Floats sit four bytes apart, in R, G, B, A order for
 * colors and x, y, z for vectors, so callers must supply at least four or three floats.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace Nevron.GLCore
{
	public struct GLUtils
	{
		#region Math Utilities
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static float DegreesToRadians(float fDegree)
		{
			// Degrees times pi over 180; e.g. 90 gives about 1.5708.
			return (float)( fDegree * 3.1415926535 * (1.0 / 180.0) );
		}


		/// <summary>
		/// Radians times 180 over pi; e.g. 1.5708 gives about 90.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static float RadiansToDegrees(float fRadians)
		{
			return (float)(fRadians * 180.0F * (1.0 / 3.1415926535));
		}


		/// <summary>
		/// The value is changed in place only when it lies outside the range; e.g. min 0, max 10
		/// turns 15 into 10 and leaves 5 unchanged.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static unsafe void Clamp(int nMinValue, int nMaxValue, int* nValue)
		{
			int nIntegerValue = *nValue;

			if(nMinValue > nIntegerValue)
				*nValue = nMinValue;
			else if(nMaxValue < nIntegerValue)
				*nValue = nMaxValue;
		}


		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static unsafe void Clamp(float fMinValue, float fMaxValue, float* fValue)
		{
			if(fMinValue > *fValue)
				*fValue = fMinValue;
			else if(fMaxValue < *fValue)
				*fValue = fMaxValue;
		}
		#endregion Math Utilities

		#region Converting
		/// <summary>
		/// Each 0 to 255 channel is scaled into the 0 to 1 range; e.g. 255 gives about 1.0.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static unsafe void GetArrayOfColorComponentsFromColor(ref Color rgbColor, float* arrColors)
		{
			*(float *)arrColors = rgbColor.R * 3.92157005E-3F;
			*(float *)((byte *)arrColors + 4) = rgbColor.G * 3.92157005E-3F;
			*(float *)((byte *)arrColors + 8) = rgbColor.B * 3.92157005E-3F;
			*(float *)((byte *)arrColors + 12) = rgbColor.A * 3.92157005E-3F;
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static unsafe Color GetColorFromArrayOfColorComponents(float *arrColors)
		{
			// Input is R, G, B, A; FromArgb takes alpha first. Values are truncated, and anything
			// outside 0-1 gives out-of-range bytes, which FromArgb rejects.
			Color colorValue = Color.FromArgb((int)((double)(*(float *)((byte *)arrColors + 12)) * 255.0), (int)((double)*(float *)arrColors * 255.0), (int)((double)(*(float *)((byte *)arrColors + 4)) * 255.0),(int)((double)(*(float *)((byte *)arrColors + 8)) * 255.0));
			Color result;
			Color colorCopy = colorValue;
			result = colorCopy;

			return result;
		}

		/// <summary>
		/// Only the first three floats are written, so the caller's array needs room for three.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static unsafe void GetArrayOfCoordinatesFromVector(ref GLVector vecVector, float *arrCoordinates)
		{
			*(float *)arrCoordinates = vecVector.x;
			*(float *)((byte *)arrCoordinates + 4) = vecVector.y;
			*(float *)((byte *)arrCoordinates + 8) = vecVector.z;
		}
		#endregion Converting
	}
}
