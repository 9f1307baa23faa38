// SlimDX maths, a replacement doing the work: the vector, matrix and plane operations that the 3D
// views call (camera, frustum culling, picking), computed as Direct3D does them (row vectors,
// right-handed view and projection). Written from the callers; only the members they use.
using System.Runtime.InteropServices;

namespace SlimDX
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;

        public static readonly int SizeInBytes = 12;
        public static Vector3 Zero => new Vector3();

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public float Length() => (float)Math.Sqrt(LengthSquared());
        public float LengthSquared() => X * X + Y * Y + Z * Z;

        /// <summary>Scales to length 1; a zero vector stays zero.</summary>
        public void Normalize()
        {
            float length = Length();
            if (length == 0) return;
            X /= length; Y /= length; Z /= length;
        }

        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        /// <summary>Transforms (x, y, z, 1) by the matrix and divides by the resulting w.</summary>
        public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
        {
            float x = v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41;
            float y = v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42;
            float z = v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43;
            float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
            return new Vector3(x / w, y / w, z / w);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);
        public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
        public static Vector3 operator *(float s, Vector3 a) => a * s;
        public static Vector3 operator /(Vector3 a, float s) => new Vector3(a.X / s, a.Y / s, a.Z / s);
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

        public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => $"X:{X} Y:{Y} Z:{Z}";
    }

    /// <summary>A 4x4 matrix for row vectors: a point p becomes p * M, translation in M41..M43.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity => new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

        /// <summary>
        /// Private here, while SlimDX exposes the row and column indexer publicly; only Invert and
        /// the multiplication operator use it.
        /// </summary>
        float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return M11; case 1: return M12; case 2: return M13; case 3: return M14;
                    case 4: return M21; case 5: return M22; case 6: return M23; case 7: return M24;
                    case 8: return M31; case 9: return M32; case 10: return M33; case 11: return M34;
                    case 12: return M41; case 13: return M42; case 14: return M43; default: return M44;
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: M11 = value; break; case 1: M12 = value; break; case 2: M13 = value; break; case 3: M14 = value; break;
                    case 4: M21 = value; break; case 5: M22 = value; break; case 6: M23 = value; break; case 7: M24 = value; break;
                    case 8: M31 = value; break; case 9: M32 = value; break; case 10: M33 = value; break; case 11: M34 = value; break;
                    case 12: M41 = value; break; case 13: M42 = value; break; case 14: M43 = value; break; default: M44 = value; break;
                }
            }
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix r = new Matrix();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }

        /// <summary>Inverts in place (Gauss-Jordan with partial pivoting); a singular matrix is left as it is.</summary>
        public void Invert()
        {
            double[,] a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++) a[i, j] = this[i, j];
                a[i, 4 + i] = 1;
            }
            for (int c = 0; c < 4; c++)
            {
                int pivot = c;
                for (int r = c + 1; r < 4; r++)
                    if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c])) pivot = r;
                if (a[pivot, c] == 0) return;
                for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[pivot, j]; a[pivot, j] = t; }
                double d = a[c, c];
                for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == c || a[r, c] == 0) continue;
                    double f = a[r, c];
                    for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
                }
            }
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) this[i, j] = (float)a[i, 4 + j];
        }

        public static Matrix Translation(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M41 = x; m.M42 = y; m.M43 = z;
            return m;
        }

        public static Matrix Translation(Vector3 v) => Translation(v.X, v.Y, v.Z);

        public static Matrix Scaling(float x, float y, float z) => new Matrix { M11 = x, M22 = y, M33 = z, M44 = 1 };

        /// <summary>Rotation by angle radians about the axis (normalised here), counter-clockwise looking down the axis.</summary>
        public static Matrix RotationAxis(Vector3 axis, float angle)
        {
            axis.Normalize();
            float x = axis.X, y = axis.Y, z = axis.Z;
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1 - c;
            return new Matrix
            {
                M11 = x * x * t + c, M12 = x * y * t + z * s, M13 = x * z * t - y * s,
                M21 = x * y * t - z * s, M22 = y * y * t + c, M23 = y * z * t + x * s,
                M31 = x * z * t + y * s, M32 = y * z * t - x * s, M33 = z * z * t + c,
                M44 = 1
            };
        }

        /// <summary>Right-handed view matrix: the camera at eye looks at target, the view direction along -z.</summary>
        public static Matrix LookAtRH(Vector3 eye, Vector3 target, Vector3 up)
        {
            Vector3 zaxis = eye - target; zaxis.Normalize();
            Vector3 xaxis = Vector3.Cross(up, zaxis); xaxis.Normalize();
            Vector3 yaxis = Vector3.Cross(zaxis, xaxis);
            return new Matrix
            {
                M11 = xaxis.X, M12 = yaxis.X, M13 = zaxis.X,
                M21 = xaxis.Y, M22 = yaxis.Y, M23 = zaxis.Y,
                M31 = xaxis.Z, M32 = yaxis.Z, M33 = zaxis.Z,
                M41 = -Vector3.Dot(xaxis, eye), M42 = -Vector3.Dot(yaxis, eye), M43 = -Vector3.Dot(zaxis, eye),
                M44 = 1
            };
        }

        /// <summary>Right-handed perspective projection; depth maps the near plane to 0 and the far plane to 1.</summary>
        public static Matrix PerspectiveFovRH(float fov, float aspect, float znear, float zfar)
        {
            float yScale = (float)(1 / Math.Tan(fov / 2));
            return new Matrix
            {
                M11 = yScale / aspect, M22 = yScale,
                M33 = zfar / (znear - zfar), M34 = -1,
                M43 = znear * zfar / (znear - zfar)
            };
        }
    }

    /// <summary>The plane Normal . p + D = 0.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        /// <summary>The plane through three points; its normal, cross(p2 - p1, p3 - p1), has length 1.</summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            Normal = Vector3.Cross(point2 - point1, point3 - point1);
            Normal.Normalize();
            D = -Vector3.Dot(Normal, point1);
        }
    }
}
