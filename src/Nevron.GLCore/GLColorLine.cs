using Nevron.GLCore;

namespace Nevron.GLCore
{	
	/// <summary>
	/// GLColorLine is a simple 2D primitive, that is defined by a 2D start and end position.
	/// The start and end position can have color, alpha, normals, texture coordinates etc..
	/// This primitive does not have a border, it cannot be picked at its edges and the only parameter that
	/// influences its size is StartPosition and EndPosition.
	/// If a negative coordinate is specified as part of the position it is transformed into 
	/// 2 * StartPosition.z - |coordinate|.
	/// </summary>
	public class GLColorLine : GLPrimitive
	{
		/// <summary>
		/// No border will be renedered
		/// </summary>
		public override void RenderBorder()
		{
		}

	} // End of class GLColorLine
} // End of namespace Nevron.GLCore
