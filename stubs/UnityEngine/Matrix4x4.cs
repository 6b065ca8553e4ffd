// Stand-in for UnityEngine.Matrix4x4: a 4x4 matrix in the engine's column-vector convention, held as
// its transpose in System.Numerics (row-vector convention) to reuse its product and inverse.
using N = System.Numerics;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        internal N.Matrix4x4 n;

        internal static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            return new Matrix4x4
            {
                n = N.Matrix4x4.CreateScale(s.x, s.y, s.z)
                    * N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(q.x, q.y, q.z, q.w))
                    * N.Matrix4x4.CreateTranslation(pos.x, pos.y, pos.z)
            };
        }

        /// <summary>The engine's a * b.</summary>
        internal static Matrix4x4 Multiply(Matrix4x4 a, Matrix4x4 b) { return new Matrix4x4 { n = b.n * a.n }; }

        internal Matrix4x4 inverse
        {
            get
            {
                N.Matrix4x4 r;
                return new Matrix4x4 { n = N.Matrix4x4.Invert(n, out r) ? r : default(N.Matrix4x4) };
            }
        }

        internal Vector3 MultiplyPoint3x4(Vector3 p)
        {
            N.Vector3 r = N.Vector3.Transform(new N.Vector3(p.x, p.y, p.z), n);
            return new Vector3(r.X, r.Y, r.Z);
        }

        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            N.Vector4 r = N.Vector4.Transform(new N.Vector4(v.x, v.y, v.z, v.w), m.n);
            return new Vector4(r.X, r.Y, r.Z, r.W);
        }
    }
}
