using System;

namespace SawapanStatica
{
    /// <summary>
    /// A 3D vector or point (x, y, z). A class: the operators return new vectors and leave their
    /// operands alone, while Normalize changes the vector in place.
    /// </summary>
    public partial class C_vector
    {
        public double x;
        public double y;
        public double z;

        public C_vector()
        {
        }

        public C_vector(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public C_vector(C_vector v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
        }

        public double Length { get { return Math.Sqrt(x * x + y * y + z * z); } }

        public double LengthSquared { get { return x * x + y * y + z * z; } }

        /// <summary>Component i: x, y or z for 0, 1 or 2.</summary>
        internal double this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }

        /// <summary>Scales the vector to unit length in place; a zero vector stays zero. Returns the old length.</summary>
        public double Normalize()
        {
            double l = Length;
            if (l > 0)
            {
                x /= l;
                y /= l;
                z /= l;
            }
            return l;
        }

        public static C_vector Cross(C_vector a, C_vector b)
        {
            return new C_vector(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static C_vector operator +(C_vector a, C_vector b)
        {
            return new C_vector(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static C_vector operator -(C_vector a, C_vector b)
        {
            return new C_vector(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static C_vector operator -(C_vector a)
        {
            return new C_vector(-a.x, -a.y, -a.z);
        }

        /// <summary>Dot product.</summary>
        public static double operator *(C_vector a, C_vector b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static C_vector operator *(C_vector a, double s)
        {
            return new C_vector(a.x * s, a.y * s, a.z * s);
        }

        public static C_vector operator *(double s, C_vector a)
        {
            return new C_vector(a.x * s, a.y * s, a.z * s);
        }

        public static C_vector operator /(C_vector a, double s)
        {
            return new C_vector(a.x / s, a.y / s, a.z / s);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }
}
