/*
 * Holds a gradient description made of a background color and an ordered list of control points,
 * each point carrying a color, a position, an angle, an intensity and a shape. Every change to the
 * background, and every event the point list reports through OnEvent, is passed on through
 * InternalOnChange to an optional owner callback. The preset method turns a scheme and a variant
 * number into a background and a point list by choosing one of two table-driven builders. Equality
 * compares the background and the points in order, while op_Assign gives the target its own copies
 * of the source points. The callback is not serialized, so after deserialization Rebind must be
 * called before the owner hears of changes again.
 */
using System;
using Nevron.Utility;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Nevron.GLCore
{
	/// <summary>
	/// The constructor hands this object to the Points list as its owner. OnEvent, from
	/// INArrayListCallback, forwards every list event to the same owner notification as a
	/// background change.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[System.Serializable]
	public class GLAdvancedGradientDescription : INArrayListCallback
	{
		/// <summary>
		/// This is an array list containing the GLAdvancedGradientPoint objects describing the points
		/// used in the current GLAdvancedGradientDescription object.
		/// </summary>
		public NArrayListBackpointer Points;
		/// <summary>
		/// This value specifies the background color of the current GLAdvancedGradientDescription object.
		/// </summary>
		protected Color m_Background;
		/// <summary>
		/// This is a callback for change events.
		/// </summary>
		[NonSerialized]
		protected IAdvancedGradientCallback m_Callback;

		/// <summary>
		/// This constructor initializes the GLAdvancedGradientDescription object with default parameters.
		/// </summary>
		public GLAdvancedGradientDescription(IAdvancedGradientCallback pCallback)
		{
			// This runs while m_Callback is still null, so the first assignment raises no
			// notification. Points is also still null here, which is harmless because the setter
			// never touches it.
			BackgroundColor = Color.Black;

			// From here on, changes reach the owner. The explicit InternalOnChange at the end of
			// the constructor is the owner's first notice of the new description.
			m_Callback = pCallback;

			// Create the array list
			Points = new NArrayListBackpointer(this.GetType(), this);

			// Update the parent
			InternalOnChange();
		}
		
		/// <summary>
		/// This property specifies the background color of the current GLAdvancedGradientDescription object.
		/// </summary>
		public Color BackgroundColor
		{
			get
			{
				return m_Background;
			}
			set
			{
				// The setter does not compare against the old value, so assigning the same color
				// still notifies the owner.
				m_Background = value;

				// Update the parent
				InternalOnChange();
			}
		}

		/// <summary>
		/// This method sets a predefined advanced gradient. It overwrites the current array list.
		/// </summary>
		public void SetPredefindedAdvancedGradient(AdvancedGradientScheme nScheme, int nVariant)
		{
			// The single-color schemes, WhiteOnBlack through Sunset, pass a background and one
			// color to SetPredefinedColor. The remaining schemes pass a background and two colors
			// to SetPredefinedGradient. A scheme with no case here leaves the background and the
			// points exactly as they were.
			switch (nScheme)
			{
				case AdvancedGradientScheme.WhiteOnBlack:
					{
						Color rgbBG = Color.Black;
						Color rgbColor = Color.FromArgb(255, 255, 255);
						SetPredefinedColor(ref rgbBG, ref rgbColor, nVariant);
					}
					break;
				// For example, WhiteOnRed with variant 4 yields a red background and one white
				// full-intensity circle centered at (50, 50).
				case AdvancedGradientScheme.WhiteOnRed:
					{
						Color rgbBG = Color.FromArgb(255, 0, 0);
						Color rgbColor = Color.FromArgb(255, 255, 255);
						SetPredefinedColor(ref rgbBG, ref rgbColor, nVariant);
					}
					break;
				case AdvancedGradientScheme.WhiteOnGreen:
					{
						Color rgbBG = Color.FromArgb(0, 255, 0);
						Color rgbColor = Color.FromArgb(255, 255, 255);
						SetPredefinedColor(ref rgbBG, ref rgbColor, nVariant);
					}
					break;
				case AdvancedGradientScheme.WhiteOnBlue:
					{
						Color rgbBG = Color.FromArgb(0, 0, 255);
						Color rgbColor = Color.FromArgb(255, 255, 255);
						SetPredefinedColor(ref rgbBG, ref rgbColor, nVariant);		
					}
					break;
				// Red, Green, Blue and Sunset all keep a black background and differ only in the
				// color of their single point.
				case AdvancedGradientScheme.Red:
					{
						Color rgbBG = Color.Black;
						Color rgbColor = Color.FromArgb(255, 0, 0);
						SetPredefinedColor(ref rgbBG, ref rgbColor, nVariant);		
					}
					break;
				case AdvancedGradientScheme.Green:
					{
						Color rgbBG = Color.Black;
						Color rgbColor = Color.FromArgb(0, 255, 0);
						SetPredefinedColor(ref rgbBG, ref rgbColor, nVariant);		
					}
					break;
				case AdvancedGradientScheme.Blue:
					{
						Color rgbBG = Color.Black;
						Color rgbColor = Color.FromArgb(0, 0, 255);
						SetPredefinedColor(ref rgbBG, ref rgbColor, nVariant);		
					}
					break;
				case AdvancedGradientScheme.Sunset:
					{
						Color rgbBG = Color.Black;
						Color rgbColor = Color.FromArgb(255, 128, 64);
						SetPredefinedColor(ref rgbBG, ref rgbColor, nVariant);		
					}
					break;
				// From here on the schemes come in pairs that share a background and two colors
				// with Color1 and Color2 swapped. So for the same variant, each color of one
				// scheme in a pair sits where the other color sat in its partner.
				case AdvancedGradientScheme.NightFall1:
					{
						Color rgbBG = Color.Black;
						Color rgbColor1 = Color.FromArgb(  0, 0, 255);
						Color rgbColor2 = Color.FromArgb(255, 0, 255);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);		
					}
					break;
				case AdvancedGradientScheme.NightFall2:
					{
						Color rgbBG = Color.Black;
						Color rgbColor2 = Color.FromArgb(  0, 0, 255);
						Color rgbColor1 = Color.FromArgb(255, 0, 255);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);		
					}
					break;
				case AdvancedGradientScheme.Ocean1:
					{
						Color rgbBG = Color.FromArgb(0, 128, 255);
						Color rgbColor2 = Color.FromArgb(128, 255, 128);
						Color rgbColor1 = Color.FromArgb(140, 198, 255);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Ocean2:
					{
						Color rgbBG = Color.FromArgb(0, 128, 255);
						Color rgbColor2 = Color.FromArgb(140, 198, 255);
						Color rgbColor1 = Color.FromArgb(128, 255, 128);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Ocean3:
					{
						Color rgbBG = Color.FromArgb(0, 0, 255);
						Color rgbColor2 = Color.FromArgb(140, 198, 255);
						Color rgbColor1 = Color.FromArgb(128, 255, 128);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Ocean4:
					{
						Color rgbBG = Color.FromArgb(0, 0, 255);
						Color rgbColor2 = Color.FromArgb(128, 255, 128);
						Color rgbColor1 = Color.FromArgb(140, 198, 255);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.CalmWater1:
					{
						Color rgbBG = Color.FromArgb(0, 255, 255);
						Color rgbColor2 = Color.FromArgb(255, 0, 255);
						Color rgbColor1 = Color.FromArgb(128, 128, 255);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.CalmWater2:
					{
						Color rgbBG = Color.FromArgb(0, 255, 255);
						Color rgbColor2 = Color.FromArgb(128, 128, 255);
						Color rgbColor1 = Color.FromArgb(255, 0, 255);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Desert1:
					{
						Color rgbBG = Color.FromArgb(255, 255, 255);
						Color rgbColor2 = Color.FromArgb(255, 255, 0);
						Color rgbColor1 = Color.FromArgb(255, 0, 0);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Desert2:
					{
						Color rgbBG = Color.FromArgb(255, 255, 255);
						Color rgbColor2 = Color.FromArgb(255, 0, 0);
						Color rgbColor1 = Color.FromArgb(255, 255, 0);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				// For example, Fire1 with variant 0 gives a black background, red at (0, 0) and
				// yellow at (100, 0). Fire2 with variant 0 puts yellow at (0, 0) and red at (100,
				// 0).
				case AdvancedGradientScheme.Fire1:
					{
						Color rgbBG = Color.FromArgb(0, 0, 0);
						Color rgbColor2 = Color.FromArgb(255, 255, 0);
						Color rgbColor1 = Color.FromArgb(255, 0, 0);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Fire2:
					{
						Color rgbBG = Color.FromArgb(0, 0, 0);
						Color rgbColor2 = Color.FromArgb(255, 0, 0);
						Color rgbColor1 = Color.FromArgb(255, 255, 0);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Fog1:
					{
						Color rgbBG = Color.FromArgb(0, 155, 230);
						Color rgbColor2 = Color.FromArgb(82, 163, 163);
						Color rgbColor1 = Color.FromArgb(206, 206, 0);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Fog2:
					{
						Color rgbBG = Color.FromArgb(0, 155, 230);
						Color rgbColor2 = Color.FromArgb(206, 206, 0);
						Color rgbColor1 = Color.FromArgb(82, 163, 163);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Mahogany1:
					{
						Color rgbBG = Color.FromArgb(0, 0, 0);
						Color rgbColor2 = Color.FromArgb(171, 88, 88);
						Color rgbColor1 = Color.FromArgb(244, 172, 180);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
				case AdvancedGradientScheme.Mahogany2:
					{
						Color rgbBG = Color.FromArgb(0, 0, 0);
						Color rgbColor2 = Color.FromArgb(244, 172, 180);
						Color rgbColor1 = Color.FromArgb(171, 88, 88);
						SetPredefinedGradient(ref rgbBG, rgbColor1, rgbColor2, nVariant);
					}
					break;
			}
		}

		/// <summary>
		/// This is the equality operator.
		/// </summary>
		static public bool operator == (GLAdvancedGradientDescription rOp1, GLAdvancedGradientDescription rOp2)
		{
			// Both operands are cast to object so that the null tests use reference comparison
			// instead of calling this operator again, which would recurse forever. Two null
			// references compare equal, and a null compared with a non-null compares unequal.
			if ((object)rOp2 == null)
				return ((object)rOp1 == null);
			// Past this point both operands are non-null. The background, the point count and then
			// each pair of points at the same index must match, so identical points in a different
			// order compare unequal.
			if ((object)rOp1 == null)
				return false;

			// Compare the background first.
			if (rOp1.BackgroundColor != rOp2.BackgroundColor)
				return false;

			// Then the arrays count.
			if (rOp1.Points.Count != rOp2.Points.Count)
				return false;

			// Then the points themselves.
			for (int i = 0; i < rOp1.Points.Count; i++)
				if ((rOp1.Points[i] as GLAdvancedGradientPoint) != (rOp2.Points[i] as GLAdvancedGradientPoint))
					return false;

			// They are equal.
			return true;
		}
		/// <summary>
		/// This is the inequality operator.
		/// </summary>
		static public bool operator != (GLAdvancedGradientDescription rOp1, GLAdvancedGradientDescription rOp2)
		{
			// Defining this operator through == keeps the two operators in agreement, including in
			// every null case.
			return !(rOp1 == rOp2);
		}
		/// <summary>
		/// This is the assignment operator.
		/// </summary>
		static public GLAdvancedGradientDescription op_Assign(GLAdvancedGradientDescription rOp1, GLAdvancedGradientDescription rOp2)
		{
			// Copy the background color.
			rOp1.BackgroundColor = rOp2.BackgroundColor;

			//  Copy the points
			rOp1.Points.Clear();
			// Each destination point is a new object whose fields are copied from the source
			// point. Afterwards the two descriptions share no point instances, so editing a point
			// in one does not touch the other.
			for (int i = 0; i < rOp2.Points.Count; i++)
			{
				// The list was cleared above, so the point just added sits at index i, which is
				// the index op_Assign fills on the next line. The copy ends by raising the point's
				// own change notice, which reaches this description only through the backpointer
				// the point holds.
				rOp1.Points.Add(new GLAdvancedGradientPoint());
				GLAdvancedGradientPoint.op_Assign(rOp1.Points[i] as GLAdvancedGradientPoint, rOp2.Points[i] as GLAdvancedGradientPoint);
			}

			// Done.
			return rOp1;
		}

		#region INArrayListCallback Members
		/// <summary>
		/// This method fires the OnChange() method of the parent.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void OnEvent()
		{
			// This forwards to InternalOnChange, which does nothing while no callback is bound.
			InternalOnChange();
		}

		#endregion

		#region Internal Methods
		/// <summary>
		/// Call this method to rebind the callback.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void Rebind(IAdvancedGradientCallback pCallback)
		{
			// Store the new callback
			m_Callback = pCallback;

			// Update the array list
			Points.RebindBackpointers(this);
		}
		/// <summary>
		/// This method fires the OnChange() method of the owner.
		/// </summary>
		internal void InternalOnChange()
		{
			// m_Callback is null while the constructor first sets BackgroundColor. Because the
			// field is NonSerialized, it is also null after deserialization until Rebind runs. In
			// both cases change notices are dropped.
			if (m_Callback != null)
				m_Callback.InternalOnChange();
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// This method builds up a gradient of two colors.
		/// This method is only used by SetPredefinedAdvancedGradient.
		/// </summary>
		protected void SetPredefinedGradient(ref Color Background, 
											 Color Color1, Color Color2, 
											 int nVariant)
		{
			// The background is set first and the list is then emptied and refilled. The ref
			// parameter is only read here.
			BackgroundColor = Background;
			Points.Clear();
			// X and Y in these tables run from 0 to 100, matching the default point at (50, 50).
			// Angles are given in degrees and converted to radians by the point constructor. A
			// variant outside 0 to 14 matches no case, so the new background is left with an empty
			// point list.
			switch(nVariant)
			{
				// Variants 0 to 4 place two full-intensity circles. Variant 0 puts Color1 at (0,
				// 0) and Color2 at (100, 0), and variant 4 runs diagonally from Color1 at (100,
				// 100) to Color2 at (0, 0).
				case 0:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 0,   0, 0, 100, PointShape.Circle));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 0, 0, 100, PointShape.Circle));
					break;
				}
				case 1:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 0,   100, 0, 100, PointShape.Circle));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 100, 0, 100, PointShape.Circle));
					break;
				}
				case 2:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 0,  0, 100, PointShape.Circle));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 100, 0, 100, PointShape.Circle));
					break;
				}
				case 3:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 0, 100, 0, 100, PointShape.Circle));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 0, 0,   0, 100, PointShape.Circle));
					break;
				}
				case 4:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 100, 0, 100, PointShape.Circle));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 0,   0,   0, 100, PointShape.Circle));
					break;
				}
				// Two rectangles sit on the middle row at a quarter and at three quarters of the
				// width, with Color1 on the left.
				case 5:	// Rectangle shape
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 25, 50, 0, 100, PointShape.Rectangle));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 75, 50, 0, 100, PointShape.Rectangle));
					break;
				}
				// Four circles are placed, all at 45 degrees. Color2 goes at (100, 0) and (0,
				// 100), and Color1 at (100, 100) and at (0, 100), so two points share one position
				// with different colors.
				case 6:
				{
					Color col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 100,  0, 45, 100, PointShape.Circle));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 0,    100, 45, 100, PointShape.Circle));
					col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 100,  100,45, 100, PointShape.Circle));
					col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 0,    100,45, 100, PointShape.Circle));
					break;
				}
				// Variants 7 to 10 use lines with the same layout and differ only in angle: 0, 45,
				// 90 and 135 degrees. Color1 sits at (50, 25) with intensity 60, and Color2 at the
				// center with intensity 80.
				case 7:	// Linear gradients
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 25, 0,  60, PointShape.Line));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 0,  80, PointShape.Line));
					break;
				}
				case 8:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 25, 45,  60, PointShape.Line));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 45,  80, PointShape.Line));
					break;
				}
				case 9:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 25, 90,  60, PointShape.Line));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 90,  80, PointShape.Line));
					break;
				}
				case 10:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 25, 135, 60, PointShape.Line));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 135, 80, PointShape.Line));
					break;
				}
				// Variants 11 to 14 move the two lines instead. Variant 11 uses (50, 0) and (0,
				// 50), and variant 12 uses (50, 100) and (100, 50), both at 0 degrees. Variant 13
				// uses (0, 50) and (50, 0), and variant 14 uses (100, 50) and (50, 100), both at
				// 90 degrees.
				case 11:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 0,   0, 60,  PointShape.Line));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 0,  50,  0,  80, PointShape.Line));
					break;
				}
				case 12:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 100, 0, 60, PointShape.Line));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 50, 0, 80, PointShape.Line));
					break;
				}
				case 13:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 0, 50, 90, 60,  PointShape.Line));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 0, 90,  80, PointShape.Line));
					break;
				}
				case 14:
				{
					Color col = Color1;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 50, 90, 60,  PointShape.Line));
					col = Color2;
					Points.Add(new GLAdvancedGradientPoint(col, 50,  100,90, 80, PointShape.Line));
					break;
				}
			}
		}
		/// <summary>
		/// This method makes a gradient of two colors.
		/// </summary>
		protected void SetPredefinedColor(ref Color Background, 
										  ref Color rgbColor, 
										  int nVariant)
		{
			// As in SetPredefinedGradient, the background is set before the list is emptied. Every
			// variant except 6 adds exactly one full-intensity point in rgbColor, and a variant
			// outside 0 to 14 leaves the list empty.
			BackgroundColor = Background;
			Points.Clear();
			switch(nVariant)
			{
				// Variants 0 to 4 use one circle, at a corner or at the center. Variant 4 at (50,
				// 50) reaches each corner at the same distance.
				case 0:	// Radial from TL
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 0, 0, 0, 100, PointShape.Circle));
					break;
				}
				case 1:	// Radial from TR
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 0, 0, 100, PointShape.Circle));
					break;
				}
				case 2:	// Radial from BL
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 0, 100, 0, 100, PointShape.Circle));
					break;
				}
				case 3:	// Radial from BR
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 100, 0, 100, PointShape.Circle));
					break;
				}
				case 4:	// Radial from the center
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 0, 100, PointShape.Circle));
					break;
				}
				case 5:	// Rectangle
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 0, 100, PointShape.Rectangle));
					break;
				}
				// This is the only variant that adds several points: four 45-degree rectangles in
				// the same color, one at each corner.
				case 6:	// Double Rectangle at 45
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 0,   0,   45, 100, PointShape.Rectangle));
					col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 0,   45, 100, PointShape.Rectangle));
					col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 0,   100, 45, 100, PointShape.Rectangle));
					col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 100, 45, 100, PointShape.Rectangle));
					break;
				}
				// Variants 7 to 10 keep the line at the center and change only its angle.
				case 7:	// Linear Horizontal
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 0, 100, PointShape.Line));
					break;
				}
				case 8:	// Linear at 45
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 45, 100, PointShape.Line));
					break;
				}
				case 9:	// Linear Vertical
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 90, 100, PointShape.Line));
					break;
				}
				case 10:	// Linear at 125
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 50, 125, 100, PointShape.Line));
					break;
				}
				// Variants 11 and 12 place a 0-degree line at Y 0 and at Y 100. Variants 13 and 14
				// place a 90-degree line at X 0 and at X 100.
				case 11:
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 0,  0,  100, PointShape.Line));
					break;
				}
				case 12:
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 50, 100, 0,  100, PointShape.Line));
					break;
				}
				case 13:	// Linear at 90 from L to R
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 0, 50, 90,  100, PointShape.Line));
					break;
				}
				case 14:	// Linear at 90 from R to L
				{
					Color col = rgbColor;
					Points.Add(new GLAdvancedGradientPoint(col, 100, 50, 90,  100, PointShape.Line));
					break;
				}
			}
		}
		#endregion
	}
}
