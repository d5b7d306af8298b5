/*
 * Emits OpenGL immediate-mode geometry for several 3D primitives: a pyramid-style outline, cones,
 * a sphere's vertex buffer, a bar with rounded edges, and a line. The pyramid and the smooth-edge
 * bar each have a SetupRender that turns Center, Dimensions and the edge settings into absolute
 * coordinates in a render-data struct; their draw helpers then read that struct between Gl.Begin
 * and Gl.End, so SetupRender must run first. The cones and the bar clamp LevelOfDetail into a
 * fixed range. GetRadianStep divides π by that value to get the angle step used by the arc loops.
 * GLLine can add a smoothed pass before its plain one and restores GL state after drawing edge
 * quads.
 */
using System;
using System.ComponentModel;

namespace Nevron.GLCore
{
    #region GLConstants

    /// <summary>
    /// Numeric values of the OpenGL enums with the same names. GL_TRUE and GL_FALSE are bytes
    /// because they are passed to Gl.EdgeFlag.
    /// </summary>
    internal static class GLConstants
    {
        public const uint GL_LINES = 0x0001;
        public const uint GL_LINE_LOOP = 0x0002;
        public const uint GL_TRIANGLE_STRIP = 0x0005;
        public const uint GL_TRIANGLE_FAN = 0x0006;
        public const uint GL_QUADS = 0x0007;
        public const uint GL_FRONT_AND_BACK = 0x0408;
        public const uint GL_LINE = 0x1B01;
        public const uint GL_FILL = 0x1B02;
        public const byte GL_TRUE = 1;
        public const byte GL_FALSE = 0;
    }

    #endregion

    #region GIIPyramid3D

    /// <summary>
    /// Draws the wireframe of a shape whose top and bottom rectangles can differ in size. Every
    /// helper reads a PyramidRenderData that SetupRender must fill first. TopY and BottomY are read
    /// but not set by SetupRender, so the caller must fill them.
    /// </summary>
    public class GLIntersectedPyramid : GLIntersectedPrimitive
    {
        //---------------------------------------------------------------------
        #region Protected methods
        //---------------------------------------------------------------------

        /// <summary>
        /// Final setup for the render
        /// </summary>
        protected unsafe void SetupRender(PyramidRenderData* p)
        {
            // Bottom rectangle extents are symmetric about Center in x and z, with front on the +z
            // side and back on the −z side. For example, Center.x 2 and BottomHalfWidth 3 give
            // BottomLeft -1 and BottomRight 5.
            p->BottomLeft = Center.x - p->BottomHalfWidth;
            p->BottomRight = Center.x + p->BottomHalfWidth;
            p->BottomFront = Center.z + p->BottomHalfDepth;
            p->BottomBack = Center.z - p->BottomHalfDepth;

            // The top rectangle uses its own half sizes. Zero top halves collapse it to the center
            // point, giving an apex; top halves equal to the bottom ones give straight sides.
            p->TopLeft = Center.x - p->TopHalfWidth;
            p->TopRight = Center.x + p->TopHalfWidth;
            p->TopFront = Center.z + p->TopHalfDepth;
            p->TopBack = Center.z - p->TopHalfDepth;
        }

        protected unsafe void DrawTopOutline(PyramidRenderData* p)
        {
            // A line loop closes back to its first vertex, so four corners give four edges. The
            // order front-left, front-right, back-right, back-left walks the perimeter without
            // crossing.
            Gl.Begin(GLConstants.GL_LINE_LOOP);
            Gl.Vertex3f(p->TopLeft, p->TopY, p->TopFront);
            Gl.Vertex3f(p->TopRight, p->TopY, p->TopFront);
            Gl.Vertex3f(p->TopRight, p->TopY, p->TopBack);
            Gl.Vertex3f(p->TopLeft, p->TopY, p->TopBack);
            Gl.End();
        }

        protected unsafe void DrawBottomOutline(PyramidRenderData* p)
        {
            // Same perimeter order as the top outline, at BottomY.
            Gl.Begin(GLConstants.GL_LINE_LOOP);
            Gl.Vertex3f(p->BottomLeft, p->BottomY, p->BottomFront);
            Gl.Vertex3f(p->BottomRight, p->BottomY, p->BottomFront);
            Gl.Vertex3f(p->BottomRight, p->BottomY, p->BottomBack);
            Gl.Vertex3f(p->BottomLeft, p->BottomY, p->BottomBack);
            Gl.End();
        }

        protected unsafe void DrawSideEdges(PyramidRenderData* p)
        {
            // GL_LINES consumes vertices in pairs, so these eight vertices give four separate
            // segments, each joining a bottom corner to the matching top corner.
            Gl.Begin(GLConstants.GL_LINES);
            Gl.Vertex3f(p->BottomLeft, p->BottomY, p->BottomFront);
            Gl.Vertex3f(p->TopLeft, p->TopY, p->TopFront);
            Gl.Vertex3f(p->BottomRight, p->BottomY, p->BottomFront);
            Gl.Vertex3f(p->TopRight, p->TopY, p->TopFront);
            Gl.Vertex3f(p->BottomRight, p->BottomY, p->BottomBack);
            Gl.Vertex3f(p->TopRight, p->TopY, p->TopBack);
            Gl.Vertex3f(p->BottomLeft, p->BottomY, p->BottomBack);
            Gl.Vertex3f(p->TopLeft, p->TopY, p->TopBack);
            Gl.End();
        }

        #endregion
    }
    #endregion

    #region GIIInvertedCone3D

    public partial class GLInvertedCone : GLAxisParallelPrimitive
    {
        //---------------------------------------------------------------------
        #region Protected Variables
        //---------------------------------------------------------------------
        protected int m_nLevelOfDetail = 1; // Level of detail
        #endregion

        #region Public Methods
        /// <summary>
        /// Render
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void Render()
        {
            // Check if there is a texture
            if (m_RenderContext.CurrentTexture == null)
                // Render without texture
                RenderWithoutTexture();
            else
            {
                // Right and up sides are rendered between ImplicitAxisParallelSetup and
                // ImplicitAxisParallelClear on m_Axis, while left and down sides run after the
                // clear. Moving a call across these two lines changes which sides are drawn under
                // that setup.
                Gl.ImplicitAxisParallelSetup(m_Axis);
                // Render the right side of the cone
                RenderRightSide();
                // Render the up side of the cone
                RenderUpSide();
                Gl.ImplicitAxisParallelClear(m_Axis);
                // Render the left side of the cone
                RenderLeftSide();
                // Render the down side of the cone
                RenderDownSide();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets the Slices property - defines the number of shapes of the primitive
        /// </summary>
        public int LevelOfDetail
        {
            get
            {
                return m_nLevelOfDetail;
            }
            set
            {
                // Clamps to 1..85: zero or negative becomes 1 and anything above 85 becomes 85, so
                // setting 100 stores 85.
                if (value <= 0)
                    value = 1;
                else
                    if (value > 85)
                    value = 85;

                m_nLevelOfDetail = value;
            }
        }
        #endregion

        #region Private methods
        protected float GetRadianStep()
        {
            // The setter keeps the divisor at least 1, so this never divides by zero. Level 4
            // gives about 0.785 radians, so a half turn takes four steps.
            return (float)System.Math.PI / m_nLevelOfDetail;
        }
        #endregion
    }
    #endregion

    #region GIICone 3D

    public class GLIntersectedCone : GLIntersectedPrimitive
    {
        //---------------------------------------------------------------------
        #region Protected members
        //---------------------------------------------------------------------
        protected int m_nLevelOfDetail = 1; // Level of detail
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets the Slices property - defines the number of shapes of the primitive
        /// </summary>
        public int LevelOfDetail
        {
            get
            {
                return m_nLevelOfDetail;
            }
            set
            {
                // Same clamp as the inverted cone but with an upper bound of 170, so setting -3
                // stores 1 and 500 stores 170.
                if (value <= 0)
                    value = 1;
                else
                    if (value > 170)
                    value = 170;

                m_nLevelOfDetail = value;
            }
        }
        #endregion

        #region Private methods
        protected float GetRadianStep()
        {
            // π divided by the level of detail. At the maximum of 170 the step is about 0.0185
            // radians.
            return (float)System.Math.PI / m_nLevelOfDetail;
        }
        #endregion
    }
    #endregion

    #region GLSphere

    /// <summary>
    /// Owns an unmanaged vertex buffer that is released with Gl.Free. Dispose suppresses
    /// finalization and then releases the buffer.
    /// </summary>
    public class GLSphere : GLAxisParallelPrimitive, IDisposable
    {
        //---------------------------------------------------------------------
        #region Private members
        //---------------------------------------------------------------------
        protected unsafe GLVector3f* m_pVertices; // Vertex buffer
        protected int m_nVertexCount;       // Vertex count
        protected int m_nLevelOfDetail = 1;    // Level of detail
        #endregion

        #region Public methods
        /// <summary>
        /// Dispose pattern implementation
        /// </summary>
        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
            // The release goes through ReleaseVertices, so Dispose and any other release path
            // share the same null guard.
            ReleaseVertices();
        }
        #endregion

        #region Private methods
        protected unsafe void ReleaseVertices()
        {
            // The null check, plus clearing the pointer after Gl.Free, means a second Dispose or
            // ReleaseVertices call does not free the buffer again.
            if (m_pVertices != null)
            {
                Gl.Free(m_pVertices);
                m_pVertices = null;
            }
        }
        #endregion
    }

    #endregion

    #region GLSmoothEdgeBar 3D

    public partial class GLSmoothEdgeBar : GLEdgeBar
    {
        //---------------------------------------------------------------------
        #region Private Variables
        //---------------------------------------------------------------------
        protected int m_nLevelOfDetail = 1;    // Level of detail
        #endregion

        #region Public methods
        /// <summary>
        /// Render
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Render()
        {
            // Check if there is a texture
            if (m_RenderContext.CurrentTexture == null)
                // Render without texture
                RenderWithoutTexture();
            else
                // Render with texture
                RenderWithTexture();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets the Slices property - defines the number of shapes of the primitive
        /// </summary>
        public int LevelOfDetail
        {
            get
            {
                return m_nLevelOfDetail;
            }
            set
            {
                // Clamps to 1..64: zero or negative becomes 1 and anything above 64 becomes 64.
                if (value <= 0)
                    value = 1;
                else
                    if (value > 64)
                    value = 64;

                m_nLevelOfDetail = value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Final setup for the render
        /// </summary>
        protected unsafe void SetupRender(SmoothEdgeBarRenderData* r)
        {
            // Update the radian step
            r->RadianStep = GetRadianStep();

            // The edge radius starts from the smaller of the x and z sizes, so the rounding is
            // scaled to the narrower horizontal side. The height is not considered at this step.
            float fEdgeRadius, fRadius;

            // Get the smallest dimension
            if (Dimensions.x < Dimensions.z)
                fEdgeRadius = Dimensions.x;
            else
                fEdgeRadius = Dimensions.z;

            r->EdgeRadius = fEdgeRadius;

            // Multiply the radius by the Edge percent
            fEdgeRadius = m_fEdgePercent * fEdgeRadius * 0.01F;
            // m_fEdgePercent is a percentage of that dimension. For example, x 10 and z 6 with 50
            // percent give an edge radius of 3.
            r->EdgeRadius = fEdgeRadius;

            // Setup the top and bottom edge radii
            if (m_bHasTopEdge)
                fRadius = fEdgeRadius;
            else
                fRadius = 0.0F;
            // A missing top edge gives a zero top radius, so the inner top equals Top and the side
            // faces run to a flat top.
            r->TopEdgeRadius = fRadius;

            if (m_bHasBottomEdge)
                fRadius = r->EdgeRadius;
            else
                fRadius = 0.0F;
            r->BottomEdgeRadius = fRadius;

            // Here fRadius holds the bottom radius. If the two radii together exceed the height,
            // each nonzero radius becomes half the height. For example, height 4 with radii 3 and
            // 3 becomes 2 and 2, so the roundings meet at the middle.
            if (fRadius + r->TopEdgeRadius > Dimensions.y)
            {
                if (r->TopEdgeRadius > 0)
                    r->TopEdgeRadius = Dimensions.y * 0.5F;
                if (fRadius > 0)
                    r->BottomEdgeRadius = Dimensions.y * 0.5F;
            }

            // Setup the x dimensions
            r->Left = Center.x - Dimensions.x * 0.5F;
            // The x insets use the full EdgeRadius, not the height-limited top and bottom radii.
            // With Center.x 0, x size 10 and radius 3: Left -5, Right 5, InnerLeft -2, InnerRight
            // 2.
            r->Right = Dimensions.x * 0.5F + Center.x;
            r->InnerLeft = r->EdgeRadius + r->Left;
            r->InnerRight = r->Right - r->EdgeRadius;

            // Setup the y dimensions
            r->Bottom = Center.y - Dimensions.y * 0.5F;
            r->Top = Dimensions.y * 0.5F + Center.y;
            // The y insets use the top and bottom radii, which are zero when that edge is absent.
            r->InnerBottom = r->Bottom + r->BottomEdgeRadius;
            r->InnerTop = r->Top - r->TopEdgeRadius;

            // Setup the z dimensions
            r->Front = Dimensions.z * 0.5F + Center.z;
            r->Back = Center.z - Dimensions.z * 0.5F;
            // Front is the +z side, mirroring the pyramid; the inner planes are inset by
            // EdgeRadius toward the center.
            r->InnerFront = r->Front - r->EdgeRadius;
            r->InnerBack = r->EdgeRadius + r->Back;
        }

        /// <summary>
        /// Draw the upper quad sides of the bar
        /// </summary>
        protected unsafe void DrawTopQuad(SmoothEdgeBarRenderData* r)
        {
            // Covers only the inner rectangle at Top. The strips around it come from DrawTopFace,
            // and the rounded corners come from the disk sections.
            Gl.Normal3f(0.0F, 1.0F, 0.0F);
            Gl.Begin(GLConstants.GL_QUADS);
            Gl.Vertex3f(r->InnerLeft, r->Top, r->InnerFront);
            Gl.Vertex3f(r->InnerRight, r->Top, r->InnerFront);
            Gl.Vertex3f(r->InnerRight, r->Top, r->InnerBack);
            Gl.Vertex3f(r->InnerLeft, r->Top, r->InnerBack);
            Gl.End();
        }

        /// <summary>
        /// Draw the lower quad sides of the bar
        /// </summary>
        protected unsafe void DrawBottomQuad(SmoothEdgeBarRenderData* r)
        {
            // The winding is reversed relative to the top quad, so the face points down to match
            // the −y normal.
            Gl.Normal3f(0.0F, -1.0F, 0.0F);
            Gl.Begin(GLConstants.GL_QUADS);
            Gl.Vertex3f(r->InnerRight, r->Bottom, r->InnerFront);
            Gl.Vertex3f(r->InnerLeft, r->Bottom, r->InnerFront);
            Gl.Vertex3f(r->InnerLeft, r->Bottom, r->InnerBack);
            Gl.Vertex3f(r->InnerRight, r->Bottom, r->InnerBack);
            Gl.End();
        }

        /// <summary>
        /// Draw the middle quad sides of the bar
        /// </summary>
        protected unsafe void DrawFrontSide(SmoothEdgeBarRenderData* r)
        {
            // There is no Begin/End here, so these four vertices only form a quad inside a
            // GL_QUADS block opened by the caller. The face spans the inner x and y ranges at
            // Front, leaving the rounded bands to the edge strips.
            Gl.Normal3f(0.0F, 0.0F, 1.0F);
            Gl.Vertex3f(r->InnerLeft, r->InnerBottom, r->Front);
            Gl.Vertex3f(r->InnerRight, r->InnerBottom, r->Front);
            Gl.Vertex3f(r->InnerRight, r->InnerTop, r->Front);
            Gl.Vertex3f(r->InnerLeft, r->InnerTop, r->Front);
        }

        /// <summary>
        /// Draw the middle quad sides of the bar
        /// </summary>
        protected unsafe void DrawLeftSide(SmoothEdgeBarRenderData* r)
        {
            // Same caller-opened block as the front side. It lies in the plane x = Left across the
            // inner z and y ranges, with the normal pointing −x.
            Gl.Normal3f(-1.0F, 0.0F, 0.0F);
            Gl.Vertex3f(r->Left, r->InnerBottom, r->InnerBack);
            Gl.Vertex3f(r->Left, r->InnerBottom, r->InnerFront);
            Gl.Vertex3f(r->Left, r->InnerTop, r->InnerFront);
            Gl.Vertex3f(r->Left, r->InnerTop, r->InnerBack);
        }

        /// <summary>
        /// Draw the middle quad sides of the bar
        /// </summary>
        protected unsafe void DrawBackSide(SmoothEdgeBarRenderData* r)
        {
            // Back face at z = Back. Its vertex order runs right to left, the reverse of the front
            // face, to match its −z normal.
            Gl.Normal3f(0.0F, 0.0F, -1.0F);
            Gl.Vertex3f(r->InnerRight, r->InnerBottom, r->Back);
            Gl.Vertex3f(r->InnerLeft, r->InnerBottom, r->Back);
            Gl.Vertex3f(r->InnerLeft, r->InnerTop, r->Back);
            Gl.Vertex3f(r->InnerRight, r->InnerTop, r->Back);
        }

        /// <summary>
        /// Draw the middle quad sides of the bar
        /// </summary>
        protected unsafe void DrawRightSide(SmoothEdgeBarRenderData* r)
        {
            // Right face at x = Right, ordered front to back so its winding agrees with the +x
            // normal.
            Gl.Normal3f(1.0F, 0.0F, 0.0F);
            Gl.Vertex3f(r->Right, r->InnerBottom, r->InnerFront);
            Gl.Vertex3f(r->Right, r->InnerBottom, r->InnerBack);
            Gl.Vertex3f(r->Right, r->InnerTop, r->InnerBack);
            Gl.Vertex3f(r->Right, r->InnerTop, r->InnerFront);
        }

        /// <summary>
        /// Draw the upper hexagonal sides of the bar
        /// </summary>
        protected unsafe void DrawTopFace(SmoothEdgeBarRenderData* r)
        {
            // Four quads at Top: front strip, back strip, right strip and left strip. Together
            // they form a cross around the inner rectangle and leave the four corners open for
            // disk sections. No normal is set, so whatever normal is current applies.
            Gl.Begin(GLConstants.GL_QUADS);
            Gl.Vertex3f(r->InnerLeft, r->Top, r->Front);
            Gl.Vertex3f(r->InnerRight, r->Top, r->Front);
            Gl.Vertex3f(r->InnerRight, r->Top, r->InnerFront);
            Gl.Vertex3f(r->InnerLeft, r->Top, r->InnerFront);
            Gl.Vertex3f(r->InnerLeft, r->Top, r->InnerBack);
            Gl.Vertex3f(r->InnerRight, r->Top, r->InnerBack);
            Gl.Vertex3f(r->InnerRight, r->Top, r->Back);
            Gl.Vertex3f(r->InnerLeft, r->Top, r->Back);
            Gl.Vertex3f(r->InnerRight, r->Top, r->InnerFront);
            Gl.Vertex3f(r->Right, r->Top, r->InnerFront);
            Gl.Vertex3f(r->Right, r->Top, r->InnerBack);
            Gl.Vertex3f(r->InnerRight, r->Top, r->InnerBack);
            Gl.Vertex3f(r->Left, r->Top, r->InnerFront);
            Gl.Vertex3f(r->InnerLeft, r->Top, r->InnerFront);
            Gl.Vertex3f(r->InnerLeft, r->Top, r->InnerBack);
            Gl.Vertex3f(r->Left, r->Top, r->InnerBack);
            Gl.End();
        }

        /// <summary>
        /// Draw the lower hexagonal sides of the bar
        /// </summary>
        protected unsafe void DrawBottomFace(SmoothEdgeBarRenderData* r)
        {
            // Mirror of DrawTopFace at Bottom, with each quad's winding reversed so it faces
            // downward.
            Gl.Begin(GLConstants.GL_QUADS);
            Gl.Vertex3f(r->InnerRight, r->Bottom, r->Front);
            Gl.Vertex3f(r->InnerLeft, r->Bottom, r->Front);
            Gl.Vertex3f(r->InnerLeft, r->Bottom, r->InnerFront);
            Gl.Vertex3f(r->InnerRight, r->Bottom, r->InnerFront);
            Gl.Vertex3f(r->InnerRight, r->Bottom, r->InnerBack);
            Gl.Vertex3f(r->InnerLeft, r->Bottom, r->InnerBack);
            Gl.Vertex3f(r->InnerLeft, r->Bottom, r->Back);
            Gl.Vertex3f(r->InnerRight, r->Bottom, r->Back);
            Gl.Vertex3f(r->Right, r->Bottom, r->InnerFront);
            Gl.Vertex3f(r->InnerRight, r->Bottom, r->InnerFront);
            Gl.Vertex3f(r->InnerRight, r->Bottom, r->InnerBack);
            Gl.Vertex3f(r->Right, r->Bottom, r->InnerBack);
            Gl.Vertex3f(r->InnerLeft, r->Bottom, r->InnerFront);
            Gl.Vertex3f(r->Left, r->Bottom, r->InnerFront);
            Gl.Vertex3f(r->Left, r->Bottom, r->InnerBack);
            Gl.Vertex3f(r->InnerLeft, r->Bottom, r->InnerBack);
            Gl.End();
        }

        /// <summary>
        /// Draws a sectioned disk
        /// </summary>
        protected unsafe void DrawDiskSection(GLVector3f* vc, float fBeginAngle, float fEndAngle, SmoothEdgeBarRenderData* r)
        {
            float fSin, fCos;

            // Draw the middle face of the sphere
            Gl.Begin(GLConstants.GL_TRIANGLE_FAN);
            // The fan centre is vc. Arc points lie in the plane y = vc->y at distance EdgeRadius:
            // x = vc.x + cos(a)·R and z = vc.z − sin(a)·R, so a growing angle moves toward −z.
            Gl.Vertex3f(vc->x, vc->y, vc->z);

            // Emits the begin angle and each step below the end. The vertex after the loop lands
            // exactly on the end angle, even when the range is not a multiple of the step. For
            // example, 0 to π/2 with step π/3 gives 0, π/3, π/2. If begin is not below end, only
            // the centre and the end point are sent and no triangle forms.
            if (fBeginAngle < fEndAngle)
            {
                do
                {
                    // Calculate the sin and cos of the angle
                    fCos = (float)System.Math.Cos(fBeginAngle);
                    fSin = vc->z - (float)System.Math.Sin(fBeginAngle) * r->EdgeRadius;
                    Gl.Vertex3f(fCos * r->EdgeRadius + vc->x, vc->y, fSin);
                    fBeginAngle += r->RadianStep;
                }
                while (fBeginAngle < fEndAngle);
            }

            fCos = (float)System.Math.Cos(fEndAngle);
            fSin = vc->z - (float)System.Math.Sin(fEndAngle) * r->EdgeRadius;

            Gl.Vertex3f(fCos * r->EdgeRadius + vc->x, vc->y, fSin);
            Gl.End();
        }

        /// <summary>
        /// Draws a sectioned disk
        /// </summary>
        protected unsafe void DrawDiskSectionReversed(GLVector3f* vc, float fBeginAngle, float fEndAngle, SmoothEdgeBarRenderData* r)
        {
            float fSin, fCos;

            // Draw the middle face of the sphere
            Gl.Begin(GLConstants.GL_TRIANGLE_FAN);
            Gl.Vertex3f(vc->x, vc->y, vc->z);

            // Walks the same arc from the end angle down to the begin angle. This reverses the
            // fan's winding, so the section faces the opposite side from DrawDiskSection's.
            if (fEndAngle > fBeginAngle)
            {
                do
                {
                    // Calculate the sin and cos of the angle
                    fCos = (float)System.Math.Cos(fEndAngle);
                    fSin = vc->z - (float)System.Math.Sin(fEndAngle) * r->EdgeRadius;
                    Gl.Vertex3f(fCos * r->EdgeRadius + vc->x, vc->y, fSin);
                    fEndAngle -= r->RadianStep;
                }
                while (fEndAngle > fBeginAngle);
            }

            fCos = (float)System.Math.Cos(fBeginAngle);
            fSin = vc->z - (float)System.Math.Sin(fBeginAngle) * r->EdgeRadius;

            Gl.Vertex3f(fCos * r->EdgeRadius + vc->x, vc->y, fSin);
            Gl.End();
        }

        /// <summary>
        /// Draws the X direction areas of the bar
        /// </summary>
        protected unsafe void DrawRoundedEdgeX(float fBeginAngle, float fEndAngle, GLVector3f* vc, GLVector3f* vd, SmoothEdgeBarRenderData* r)
        {
            float fX, fY;

            // Strip running along x between InnerLeft and InnerRight. At angle a the normal is (0,
            // sin a, −cos a). The position is y = vc.y + vd.y·sin a and z = vc.z − vd.z·cos a, so
            // vd scales the position per axis while the normal stays unit length.
            Gl.Begin(GLConstants.GL_TRIANGLE_STRIP);
            if (fBeginAngle < fEndAngle)
            {
                do
                {
                    // Calculate the sin and cos of the angle
                    fY = -(float)System.Math.Cos(fBeginAngle);
                    fX = (float)System.Math.Sin(fBeginAngle);

                    Gl.Normal3f(0.0f, fX, fY);
                    fX = vd->y * fX + vc->y;
                    fY = vd->z * fY + vc->z;

                    // Each angle contributes a right/left pair, so consecutive pairs form the
                    // quads of a curved band across the full inner x range.
                    Gl.Vertex3f(r->InnerRight, fX, fY);
                    Gl.Vertex3f(r->InnerLeft, fX, fY);

                    fBeginAngle += r->RadianStep;
                }
                while (fBeginAngle < fEndAngle);
            }

            // Calculate the sin and cos of the angle
            fY = -(float)System.Math.Cos(fEndAngle);
            // The closing pair is placed at exactly fEndAngle, for the same reason as in the disk
            // sections.
            fX = (float)System.Math.Sin(fEndAngle);

            Gl.Normal3f(0.0f, fX, fY);
            fX = vd->y * fX + vc->y;
            fY = vd->z * fY + vc->z;

            Gl.Vertex3f(r->InnerRight, fX, fY);
            Gl.Vertex3f(r->InnerLeft, fX, fY);

            Gl.End();
        }

        /// <summary>
        /// Draws the Y direction areas of the bar
        /// </summary>
        protected unsafe void DrawRoundedEdgeY(float fBeginAngle, float fEndAngle, GLVector3f* vc, GLVector3f* vd, SmoothEdgeBarRenderData* r)
        {
            float fX, fZ;

            // Strip running along y between InnerTop and InnerBottom. The normal is (cos a, 0,
            // −sin a), x = vc.x + vd.x·cos a and z = vc.z − vd.z·sin a, which rounds a vertical
            // edge of the bar.
            Gl.Begin(GLConstants.GL_TRIANGLE_STRIP);
            if (fBeginAngle < fEndAngle)
            {
                do
                {
                    // Calculate the sin and cos of the angle
                    fX = (float)System.Math.Cos(fBeginAngle);
                    fZ = -(float)System.Math.Sin(fBeginAngle);

                    Gl.Normal3f(fX, 0.0f, fZ);
                    fX = vd->x * fX + vc->x;
                    fZ = fZ * vd->z + vc->z;

                    // Top vertex first, then bottom, at each angle.
                    Gl.Vertex3f(fX, r->InnerTop, fZ);
                    Gl.Vertex3f(fX, r->InnerBottom, fZ);

                    fBeginAngle += r->RadianStep;
                }
                while (fBeginAngle < fEndAngle);
            }

            // Calculate the sin and cos of the angle
            fX = (float)System.Math.Cos(fEndAngle);
            fZ = -(float)System.Math.Sin(fEndAngle);

            Gl.Normal3f(fX, 0.0f, fZ);
            fX = vd->x * fX + vc->x;
            fZ = vd->z * fZ + vc->z;

            Gl.Vertex3f(fX, r->InnerTop, fZ);
            Gl.Vertex3f(fX, r->InnerBottom, fZ);

            Gl.End();
        }

        /// <summary>
        /// Draws the Z direction areas of the bar
        /// </summary>
        protected unsafe void DrawRoundedEdgeZ(float fBeginAngle, float fEndAngle, GLVector3f* vc, GLVector3f* vd, SmoothEdgeBarRenderData* r)
        {
            float fX, fZ;

            // Strip running along z between InnerFront and InnerBack. The normal is (cos a, sin a,
            // 0), with x = vc.x + vd.x·cos a and y = vc.y + vd.y·sin a.
            Gl.Begin(GLConstants.GL_TRIANGLE_STRIP);
            if (fBeginAngle < fEndAngle)
            {
                do
                {
                    // Calculate the sin and cos of the angle
                    fX = (float)System.Math.Cos(fBeginAngle);
                    fZ = (float)System.Math.Sin(fBeginAngle);

                    Gl.Normal3f(fX, fZ, 0.0f);
                    fX = vd->x * fX + vc->x;
                    fZ = vd->y * fZ + vc->y;

                    Gl.Vertex3f(fX, fZ, r->InnerFront);
                    Gl.Vertex3f(fX, fZ, r->InnerBack);

                    fBeginAngle += r->RadianStep;
                }
                while (fBeginAngle < fEndAngle);
            }

            // Calculate the sin and cos of the angle
            fX = (float)System.Math.Cos(fEndAngle);
            fZ = (float)System.Math.Sin(fEndAngle);

            Gl.Normal3f(fX, fZ, 0.0f);
            fX = vd->x * fX + vc->x;
            fZ = vd->y * fZ + vc->y;

            Gl.Vertex3f(fX, fZ, r->InnerFront);
            Gl.Vertex3f(fX, fZ, r->InnerBack);

            Gl.End();
        }

        protected float GetRadianStep()
        {
            // SetupRender copies this into RadianStep, which every arc loop above adds or
            // subtracts. At the maximum of 64 it is about 0.049 radians.
            return (float)System.Math.PI / m_nLevelOfDetail;
        }
        #endregion
    }

    #endregion
    #region GLLine

    /// <summary>
    /// A single segment between v1 and v2, drawn either as a line or as the edge of a degenerate
    /// quad.
    /// </summary>
    public class GLLine : GLPrimitive
    {
        //---------------------------------------------------------------------
        #region Public Variables
        //---------------------------------------------------------------------

        /// <summary> 
        /// Vertex 1 
        /// </summary> 
        public GLVector v1;

        /// <summary> 
        /// Vertex 2 
        /// </summary> 
        public GLVector v2;
        #endregion

        #region Render
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void RenderBorder()
        {
            // With smoothing on, the segment is drawn once between BeginSmoothEdges and
            // EndSmoothEdges and then again in the unconditional block below. Smoothing therefore
            // adds a pass rather than replacing the plain one.
            if (m_RenderContext.SmoothEdges)
            {
                BeginSmoothEdges();
                Gl.Begin(GLConstants.GL_LINES);
                v1.SendVertex();
                v2.SendVertex();
                Gl.End();
                EndSmoothEdges();
            }

            Gl.Begin(GLConstants.GL_LINES);
            v1.SendVertex();
            v2.SendVertex();
            Gl.End();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderLine()
        {
            // Always a single plain pass; SmoothEdges is not consulted.
            Gl.Begin(GLConstants.GL_LINES);
            v1.SendVertex();
            v2.SendVertex();
            Gl.End();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderEdgeQuad()
        {
            // Line polygon mode makes the quad draw only its outline, and edge flags then choose
            // which outline edges appear.
            Gl.PolygonMode(GLConstants.GL_FRONT_AND_BACK, GLConstants.GL_LINE);
            if (m_RenderContext.SmoothEdges)
            {
                BeginSmoothEdges();

                Gl.Begin(GLConstants.GL_QUADS);

                // The degenerate quad v1, v2, v2, v1 flags as visible only the edges that start at
                // v1 and at the first v2. That gives the v1→v2 segment and a zero-length edge; the
                // flag is cleared before the return edges, so they stay hidden.
                Gl.EdgeFlag(GLConstants.GL_TRUE);
                v1.SendVertex();
                v2.SendVertex();
                Gl.EdgeFlag(GLConstants.GL_FALSE);
                v2.SendVertex();
                v1.SendVertex();

                Gl.End();

                EndSmoothEdges();
            }

            Gl.Begin(GLConstants.GL_QUADS);

            Gl.EdgeFlag(GLConstants.GL_TRUE);
            v1.SendVertex();
            v2.SendVertex();
            Gl.EdgeFlag(GLConstants.GL_FALSE);
            v2.SendVertex();
            v1.SendVertex();

            Gl.End();
            // Restores the edge flag and fill mode, so later polygons draw all their edges and are
            // filled. Without this, those states would carry over to whatever is drawn next.
            Gl.EdgeFlag(GLConstants.GL_TRUE);

            Gl.PolygonMode(GLConstants.GL_FRONT_AND_BACK, GLConstants.GL_FILL);
        }
        #endregion
    }
    #endregion
}
