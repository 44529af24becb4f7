// Stand-in for the host (Grasshopper): the goo types that wrap values in parameters, and the conversions between them.
using System;
using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        string TypeName { get; }
        object ScriptVariable();
        bool CastFrom(object source);
        bool CastTo<Q>(ref Q target);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo() { }
        protected GH_Goo(T internal_data) { m_value = internal_data; }

        public virtual T Value { get => m_value; set => m_value = value; }
        public virtual string TypeName => GetType().Name.StartsWith("GH_") ? GetType().Name.Substring(3) : GetType().Name;
        public virtual object ScriptVariable() => m_value;

        /// <summary>Takes the source (a plain value or any goo) if it converts to T.</summary>
        public virtual bool CastFrom(object source)
        {
            if (!GH_Conv.To(source, typeof(T), out object r)) return false;
            m_value = (T)r;
            return true;
        }

        public virtual bool CastTo<Q>(ref Q target)
        {
            if (!GH_Conv.To(m_value, typeof(Q), out object r)) return false;
            target = (Q)r;
            return true;
        }

        public override string ToString() => m_value == null ? "Null" : Convert.ToString(m_value, CultureInfo.InvariantCulture);
    }

    public class GH_Number : GH_Goo<double> { public GH_Number() { } public GH_Number(double number) : base(number) { } }
    public class GH_Integer : GH_Goo<int> { public GH_Integer() { } public GH_Integer(int number) : base(number) { } }
    public class GH_Boolean : GH_Goo<bool> { public GH_Boolean() { } public GH_Boolean(bool bool_value) : base(bool_value) { } }
    public class GH_String : GH_Goo<string> { public GH_String() { } public GH_String(string text) : base(text) { } }
    public class GH_Point : GH_Goo<Point3d> { public GH_Point() { } public GH_Point(Point3d point) : base(point) { } }
    public class GH_Vector : GH_Goo<Vector3d> { public GH_Vector() { } public GH_Vector(Vector3d vector) : base(vector) { } }
    public class GH_Plane : GH_Goo<Plane> { public GH_Plane() { } public GH_Plane(Plane plane) : base(plane) { } }
    public class GH_Interval : GH_Goo<Interval> { public GH_Interval() { } public GH_Interval(Interval interval) : base(interval) { } }
    public class GH_Line : GH_Goo<Line> { public GH_Line() { } public GH_Line(Line line) : base(line) { } }
    public class GH_Box : GH_Goo<Box> { public GH_Box() { } public GH_Box(Box box) : base(box) { } }
    public class GH_Curve : GH_Goo<Curve> { public GH_Curve() { } public GH_Curve(Curve curve) : base(curve) { } }
    /// <summary>A surface held as a one-face Brep, as the host does.</summary>
    public class GH_Surface : GH_Goo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep brep) : base(brep) { }
        public GH_Surface(Surface surface) : base(Brep.CreateFromSurface(surface)) { }
    }
    public class GH_Brep : GH_Goo<Brep> { public GH_Brep() { } public GH_Brep(Brep brep) : base(brep) { } }
    public class GH_Mesh : GH_Goo<Mesh> { public GH_Mesh() { } public GH_Mesh(Mesh mesh) : base(mesh) { } }
    public class GH_ComplexNumber : GH_Goo<Complex> { public GH_ComplexNumber() { } public GH_ComplexNumber(Complex complex) : base(complex) { } }

    /// <summary>Wraps any object as it is; a goo stays a goo inside (Value is then that goo).</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object data) : base(data) { }
        public override string TypeName => m_value is IGH_Goo g ? g.TypeName : m_value?.GetType().Name ?? "Null";
        public override bool CastFrom(object source) { m_value = source; return true; }
    }

    /// <summary>
    /// Holds only the two parts and ToString. The host's Complex also has arithmetic operators.
    /// </summary>
    public struct Complex
    {
        public Complex(double real) : this(real, 0.0) { }
        public Complex(double real, double imaginary) { Real = real; Imaginary = imaginary; }
        public double Real { get; set; }
        public double Imaginary { get; set; }
        public override string ToString() => Real.ToString(CultureInfo.InvariantCulture) + (Imaginary < 0 ? "-" : "+") + Math.Abs(Imaginary).ToString(CultureInfo.InvariantCulture) + "i";
    }

    /// <summary>The host's conversion rules (not public in the host either).</summary>
    internal static class GH_Conv
    {
        /// <summary>Unwraps goo (and object wrappers, also nested ones) down to the plain value.</summary>
        internal static object Plain(object v)
        {
            while (v is IGH_Goo g)
            {
                object s = g.ScriptVariable();
                if (ReferenceEquals(s, g)) break;
                v = s;
            }
            return v;
        }

        static bool IsNumber(object v) => v is double || v is int || v is float || v is long || v is short || v is decimal || v is byte || v is bool;

        internal static bool To(object v, Type t, out object r)
        {
            r = null;
            v = Plain(v);
            if (v == null) return false;
            if (t.IsInstanceOfType(v)) { r = v; return true; }
            string s = v as string;
            if (t == typeof(double) || t == typeof(int) || t == typeof(bool) || t == typeof(Complex))
            {
                double d;
                if (IsNumber(v)) d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                else if (s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { }
                else if (s != null && t == typeof(bool) && bool.TryParse(s, out bool b)) { r = b; return true; }
                else return false;
                if (t == typeof(double)) r = d;
                else if (t == typeof(int)) { if (Math.Abs(d) > int.MaxValue) return false; r = (int)Math.Round(d); }
                else if (t == typeof(bool)) r = d != 0;
                else r = new Complex(d);
                return true;
            }
            if (t == typeof(string)) { r = v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString(); return true; }
            if (typeof(Curve).IsAssignableFrom(t))
            {
                Curve c = v is Line l ? new LineCurve(l) : v is Polyline p ? new PolylineCurve(p) : null;
                if (c != null && t.IsInstanceOfType(c)) { r = c; return true; }
            }
            if (t == typeof(Brep) && v is Box box) { r = Brep.CreateFromBox(box); return r != null; }
            if (t == typeof(Brep) && v is Surface srf) { r = Brep.CreateFromSurface(srf); return true; }
            if (typeof(Surface).IsAssignableFrom(t) && v is Brep brep && brep.Faces.Count == 1 && t.IsInstanceOfType(brep.Faces[0])) { r = brep.Faces[0]; return true; }
            return false;
        }

        /// <summary>Wraps a value in the goo of its type; anything unknown goes into a GH_ObjectWrapper.</summary>
        internal static IGH_Goo ToGoo(object v)
        {
            switch (v)
            {
                case null: return null;
                case IGH_Goo g: return g;
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                case string s: return new GH_String(s);
                case Point3d p: return new GH_Point(p);
                case Vector3d vec: return new GH_Vector(vec);
                case Plane pl: return new GH_Plane(pl);
                case Interval iv: return new GH_Interval(iv);
                case Line ln: return new GH_Line(ln);
                case Box bx: return new GH_Box(bx);
                case Polyline pln: return new GH_Curve(new PolylineCurve(pln));
                case Curve c: return new GH_Curve(c);
                case Surface srf: return new GH_Surface(srf);
                case Brep br: return new GH_Brep(br);
                case Mesh m: return new GH_Mesh(m);
                case Complex cx: return new GH_ComplexNumber(cx);
                default: return new GH_ObjectWrapper(v);
            }
        }
    }
}
