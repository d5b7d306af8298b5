using System;
using Nevron.Utility;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Nevron.GLCore
{
	/// <summary>
	/// One control point of an advanced gradient. The angle is stored in radians but read and
	/// written in degrees. Each setter notifies the owning description, but only once a list has
	/// given the point its backpointer.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[System.Serializable]
	public class GLAdvancedGradientPoint : INBackpointerSupport
	{
		/// <summary>
		/// This value specifies the color of the control point.
		/// </summary>
		protected Color m_Color;
		/// <summary>
		/// This value specifies the X coordinate at which to place the control point.
		/// </summary>
		protected int m_X;
		/// <summary>
		/// This value specifies the Y coordinate at which to place the control point.
		/// </summary>
		protected int m_Y;
		/// <summary>
		/// This value specifies the Angle of the control point.
		/// <remarks>
		/// This is valid for the Line and the Rectangle shapes.
		/// Angle 0 means that the Line shape is parallel to the X axis and the Rectangle 
		/// shape has horizontal sides. Angle 90 means that the Line shape is parallel
		/// to the Y axis and the Rectangle shape has vertical sides.
		/// </remarks>
		/// </summary>
		protected float m_Angle;
		/// <summary>
		/// This value specifies the intensity of the control point.
		/// </summary>
		protected float m_Intensity;
		/// <summary>
		/// This value specified the shape of the control point.
		/// </summary>
		protected PointShape m_Shape;
		/// <summary>
		/// This is a backpointer to the array list into which the current GLAdvancedGradientPoint belongs.
		/// </summary>
		[NonSerialized]
		protected NArrayListBackpointer m_Backpointer;

		/// <summary>
		/// This constructor initializes the GLAdvancedGradientPoint with the specified parameters.
		/// </summary>
		public GLAdvancedGradientPoint(Color Color, int X, int Y, float Angle, float Intensity, PointShape Shape)
		{
			// All values are stored as given, except Angle. Angle is taken in degrees and
			// converted to radians below.
			m_Color = Color;
			m_X = X;
			m_Y = Y;
			// Angle arrives in degrees and is kept in radians, so the Angle getter converts it
			// back. For example, 90 is stored as about 1.5708.
			m_Angle = GLUtils.NDegToRad(Angle);
			m_Intensity = Intensity;
			m_Shape = Shape;
			m_Backpointer = null;
		}
		/// <summary>
		/// This constructor initializes the GLAdvancedGradientPoint with default parameters.
		/// </summary>
		public GLAdvancedGradientPoint()
		{
			// Default point: a white circle at 50,50 with intensity 100 and angle 0.
			m_Color = Color.White;
			m_X = 50;
			m_Y = 50;
			m_Angle = 0;
			m_Intensity = 100;
			m_Shape = PointShape.Circle;
			// There is no backpointer until a list calls SetBackpointer, so edits made before the
			// point is added notify nobody.
			m_Backpointer = null;
		}

		/// <summary>
		/// This property specifies the color of the control point.
		/// </summary>
		public Color Color
		{
			get
			{
				return m_Color;
			}
			set
			{
				m_Color = value;

				// Fire the OnChange() method of the parent
				InternalOnChange();
			}
		}
		/// <summary>
		/// This property specifies the X coordinate at which to place the control point.
		/// </summary>
		public int X
		{
			get
			{
				return m_X;
			}
			set
			{
				m_X = value;

				// Fire the OnChange() method of the parent
				InternalOnChange();
			}
		}
		/// <summary>
		/// This property specifies the Y coordinate at which to place the control point.
		/// </summary>
		public int Y
		{
			get
			{
				return m_Y;
			}
			set
			{
				m_Y = value;

				// Fire the OnChange() method of the parent
				InternalOnChange();
			}
		}
		/// <summary>
		/// This property specifies the Angle of the control point.
		/// <remarks>
		/// This is valid for the Line and the Rectangle shapes.
		/// Angle 0 means that the Line shape is parallel to the X axis and the Rectangle 
		/// shape has horizontal sides. Angle 90 means that the Line shape is parallel
		/// to the Y axis and the Rectangle shape has vertical sides.
		/// </remarks>
		/// </summary>
		public float Angle
		{
			get
			{
				// The value is converted back from stored radians, so it can differ by float
				// rounding from the degree value that was set.
				return GLUtils.NRadToDeg(m_Angle);
			}
			set
			{
				m_Angle = GLUtils.NDegToRad(value);

				// Fire the OnChange() method of the parent
				InternalOnChange();
			}
		}
		/// <summary>
		/// This property specifies the intensity of the control point.
		/// </summary>
		public float Intensity
		{
			get
			{
				return m_Intensity;
			}
			set
			{
				m_Intensity = value;

				// Fire the OnChange() method of the parent
				InternalOnChange();
			}
		}
		/// <summary>
		/// This property specified the shape of the control point.
		/// </summary>
		public PointShape Shape
		{
			get
			{
				return m_Shape;
			}
			set
			{
				m_Shape = value;

				// Fire the OnChange() method of the parent
				InternalOnChange();
			}
		}

		/// <summary>
		/// This is the equality operator.
		/// </summary>
		static public bool operator == (GLAdvancedGradientPoint rOp1, GLAdvancedGradientPoint rOp2)
		{
			// Two nulls are equal and one null is unequal. The casts to object keep these checks
			// from calling this operator again. Angles are compared in radians with exact float
			// equality.
			if ((object)rOp2 == null)
				return ((object)rOp1 == null);
			if ((object)rOp1 == null)
				return false;

			// Compare the two
			return (rOp1.m_Color == rOp2.m_Color)
				&& (rOp1.m_X == rOp2.m_X)
				&& (rOp1.m_Y == rOp2.m_Y)
				&& (rOp1.m_Angle == rOp2.m_Angle)
				&& (rOp1.m_Intensity == rOp2.m_Intensity)
				&& (rOp1.m_Shape == rOp2.m_Shape);
		}
		/// <summary>
		/// This is the inequality operator.
		/// </summary>
		static public bool operator != (GLAdvancedGradientPoint rOp1, GLAdvancedGradientPoint rOp2)
		{
			// Defined through == so both operators always agree, including on null.
			return !(rOp1 == rOp2);
		}
		/// <summary>
		/// This is the assignment operator.
		/// </summary>
		static public GLAdvancedGradientPoint op_Assign(GLAdvancedGradientPoint rOp1, GLAdvancedGradientPoint rOp2)
		{
			// Assign
			rOp1.m_Color = rOp2.m_Color;
			// Copies every value field but leaves the backpointer alone, so rOp1 stays in its own
			// list and notifies its own owner. Neither argument may be null.
			rOp1.m_X = rOp2.m_X;
			rOp1.m_Y = rOp2.m_Y;
			rOp1.m_Angle = rOp2.m_Angle;
			rOp1.m_Intensity = rOp2.m_Intensity;
			rOp1.m_Shape = rOp2.m_Shape;

			// Fire the OnChange() method of the owner
			rOp1.InternalOnChange();

			// Done
			return rOp1;
		}

		#region INBackpointerSupport Members
		/// <summary>
		/// Called by the owning list when the point is added, so setters can reach the collection
		/// parent.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void  SetBackpointer(NArrayListBackpointer pbackArray)
		{
			m_Backpointer = pbackArray;
		}
		/// <summary>
		/// Called when the point leaves a list, after which changes are no longer reported.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void  ClearBackpointer()
		{
			m_Backpointer = null;
		}

		#endregion

		#region Protected Methods
		/// <summary>
		/// This method fires the OnChange() method of the parent.
		/// </summary>
		protected void InternalOnChange()
		{
			// Without a backpointer the change is silent. The collection parent is expected to be
			// a GLAdvancedGradientDescription.
			if (m_Backpointer != null)
				(m_Backpointer.CollectionParent as GLAdvancedGradientDescription).InternalOnChange();
		}
		#endregion
	}
}
