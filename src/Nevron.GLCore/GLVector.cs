/*
 * A three-component float vector for geometry that is sent to OpenGL. Most methods write their
 * result into the receiver and take operands by ref, so no vector is returned by value.
 * CalculateNormal chains Subtract, CrossProductOf and Normalize to turn three points into a unit
 * face normal. The two Send methods pass the components on to Module1's GL calls.
 */
using System;

namespace Nevron.GLCore
{
    [Serializable]
    public struct GLVector
    {
        #region Variables

        /// <summary>
        /// Most methods overwrite these fields in place, so calling one on a copy of the struct,
        /// such as a value returned from a property, changes only that copy.
        /// </summary>
        public float x, y, z;

        #endregion

        #region Constructors

        public GLVector(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        #endregion

        #region Methods

        public void SetXYZ(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public void Add(ref GLVector v1, ref GLVector v2)
        {
            x = v1.x + v2.x; y = v1.y + v2.y; z = v1.z + v2.z;
        }

        public void Subtract(ref GLVector v1, ref GLVector v2)
        {
            x = v1.x - v2.x; y = v1.y - v2.y; z = v1.z - v2.z;
        }

        public void Multiply(ref GLVector v, float fMul)
        {
            x = v.x * fMul; y = v.y * fMul; z = v.z * fMul;
        }

        public void Divide(ref GLVector v, float fDiv)
        {
            float inv;

            // The reciprocal is computed once, so three multiplies replace three divides. An fDiv
            // of zero yields infinite or NaN components rather than an exception.
            inv = 1.0f / fDiv;
            x = v.x * inv; y = v.y * inv; z = v.z * inv;
        }

        public void Invert()
        {
            x = -x; y = -y; z = -z;
        }

        public float GetLength()
        {
            return (float)(Math.Sqrt(z * z + y * y + x * x));
        }

        public float GetLengthSquare()
        {
            return z * z + y * y + x * x;
        }

        public float DotProduct(ref GLVector rWith)
        {
            return rWith.z * z + rWith.y * y + rWith.x * x;
        }

        public GLVector CrossProduct(ref GLVector rWith)
        {
            GLVector result;

            result = new GLVector();

            // Returns this × rWith and leaves the receiver unchanged. For example, (1,0,0)×(0,1,0)
            // gives (0,0,1).
            result.x = rWith.z * y - rWith.y * z;
            result.y = rWith.x * z - rWith.z * x;
            result.z = rWith.y * x - rWith.x * y;

            return result;
        }

        public void CrossProductOf(ref GLVector vA, ref GLVector vB)
        {
            // Writes vA × vB into this vector. x is stored before y and z read vA.x and vB.x, so
            // neither operand may be this same instance.
            x = vA.y * vB.z - vA.z * vB.y; 
            y = vA.z * vB.x - vA.x * vB.z; 
            z = vA.x * vB.y - vA.y * vB.x; 
        }

        public void CalculateNormal(ref GLVector v1, ref GLVector v2, ref GLVector v3)
        {
            GLVector a, b;

            a = new GLVector();
            b = new GLVector();

            // Both edges start at v3, so the normal (v1−v3)×(v2−v3) follows the right-hand rule
            // for the order v3, v1, v2.
            a.Subtract(ref v1, ref v3);
            b.Subtract(ref v2, ref v3);

            CrossProductOf(ref a, ref b);
            Normalize();
        }

        public void CalculateNormalNN(ref GLVector v1, ref GLVector v2, ref GLVector v3)
        {
            GLVector a, b;

            a = new GLVector();
            b = new GLVector();

            a.Subtract(ref v1, ref v3);
            b.Subtract(ref v2, ref v3);

            // This is the same cross product a×b as in CrossProductOf, left unnormalized, so its
            // length is twice the triangle's area.
            x = b.z * a.y - a.z * b.y;
            y = a.z * b.x - b.z * a.x;
            z = b.y * a.x - a.y * b.x;
        }

        public void Normalize(float fUnitLength)
        {
            float l, invLength;

            l = GetLength();

            // A zero-length vector is left unchanged. Otherwise, (3,0,4) with fUnitLength 2 has
            // length 5 and becomes (1.2,0,1.6).
            if (l != 0)
            {
                invLength = 1.0f / l;
                x = x * fUnitLength * invLength;
                y = y * fUnitLength * invLength;
                z = z * fUnitLength * invLength;
            }
        }

        public void Normalize()
        {
            float l, invLength;

            l = GetLength();

            // A zero vector stays zero, so a degenerate triangle gives CalculateNormal a zero
            // normal.
            if (l != 0)
            {
                invLength = 1.0f / l;
                x = x * invLength;
                y = y * invLength;
                z = z * invLength;
            }
        }

        internal void SendAsVertex()
        {
            Module1.glVertex3f(x, y, z);
        }

        internal void SendAsNormal()
        {
            // In OpenGL, glNormal3f sets the current normal for the vertices sent after it, so
            // call this before the matching SendAsVertex calls.
            Module1.glNormal3f(x, y, z);
        }

        #endregion
    }
}
