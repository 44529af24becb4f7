using System;

namespace SawapanStatica
{
    /// <summary>
    /// A beam cross section: material and section constants in the local axes (y across the
    /// width, z along the height), in metres. Iyy = ∫z²dA bends about y, Izz about z, Jxx is the
    /// torsion constant. The shape methods set the type, the dimensions and the constants.
    /// </summary>
    public partial class StatCrossSection
    {
        public string Name;
        public StatMaterial Material;
        public CROSSSECTIONS Type = CROSSSECTIONS.Generic;
        public double Area;
        public double Iyy;
        public double Izz;
        public double Jxx;

        /// <summary>Outer width (y) and height (z); for circles both are the outer diameter.</summary>
        public double Width;
        public double Height;

        /// <summary>Wall thickness (hollow shapes, inner radius is Width/2 - T1), or flange thickness of the I beam.</summary>
        public double T1;

        /// <summary>Web thickness of the I beam.</summary>
        public double T2;

        /// <summary>Number of sides used to draw a circular section.</summary>
        public int Segments = 4;

        public StatCrossSection(string name, StatMaterial material)
        {
            Name = name;
            Material = material;
        }

        /// <summary>Mass per metre of length [kg/m].</summary>
        public double MassPerLength { get { return Material == null ? 0 : Area * Material.Density; } }

        /// <summary>Elastic section moduli [m³]: Wyy = Iyy / (Height/2), Wzz = Izz / (Width/2).</summary>
        public double Wyy { get { return Height > 0 ? 2 * Iyy / Height : 0; } }
        public double Wzz { get { return Width > 0 ? 2 * Izz / Width : 0; } }

        /// <summary>Largest normal stress estimate [Pa] under axial force n and bending moments my, mz: |n|/A + |my|/Wyy + |mz|/Wzz.</summary>
        public double Stress(double n, double my, double mz)
        {
            return Ratio(n, Area) + Ratio(my, Wyy) + Ratio(mz, Wzz);
        }

        static double Ratio(double f, double w)
        {
            return w > 0 ? Math.Abs(f) / w : 0;
        }

        /// <summary>Section given by its constants only (nothing to draw: width and height are from the area).</summary>
        public void Generic(double area, double iyy, double izz, double jxx)
        {
            Type = CROSSSECTIONS.Generic;
            Width = Height = Math.Sqrt(area);
            T1 = T2 = 0;
            Area = area;
            Iyy = iyy;
            Izz = izz;
            Jxx = jxx;
        }

        public void CircHollow(double innerRadius, double outerRadius, int segments)
        {
            double ri = Math.Min(innerRadius, outerRadius);
            double r4 = Math.Pow(outerRadius, 4) - Math.Pow(ri, 4);
            Type = CROSSSECTIONS.CircHollow;
            Width = Height = 2 * outerRadius;
            T1 = outerRadius - ri;
            T2 = 0;
            Segments = segments;
            Area = Math.PI * (outerRadius * outerRadius - ri * ri);
            Iyy = Izz = Math.PI * r4 / 4;
            Jxx = Math.PI * r4 / 2;
        }

        public void CircSolid(double radius, int segments)
        {
            CircHollow(0, radius, segments);
            Type = CROSSSECTIONS.CircSolid;
        }

        /// <summary>I beam: height first, then flange width, flange thickness t1, web thickness t2.</summary>
        public void Ibeam(double height, double width, double t1, double t2)
        {
            t1 = Math.Min(t1, height / 2);
            t2 = Math.Min(t2, width);
            double hw = height - 2 * t1;
            Type = CROSSSECTIONS.I;
            Width = width;
            Height = height;
            T1 = t1;
            T2 = t2;
            Area = 2 * width * t1 + hw * t2;
            Iyy = (width * Math.Pow(height, 3) - (width - t2) * Math.Pow(hw, 3)) / 12;
            Izz = (2 * t1 * Math.Pow(width, 3) + hw * Math.Pow(t2, 3)) / 12;
            Jxx = (2 * width * Math.Pow(t1, 3) + hw * Math.Pow(t2, 3)) / 3;
        }

        /// <summary>Rectangular tube; a wall of half the smaller side or more gives the solid rectangle.</summary>
        public void RectangleHollow(double width, double height, double thickness)
        {
            if (2 * thickness >= Math.Min(width, height))
            {
                RectangleSolid(width, height);
                return;
            }
            double wi = width - 2 * thickness, hi = height - 2 * thickness;
            double wm = width - thickness, hm = height - thickness;
            Type = CROSSSECTIONS.RectangleHollow;
            Width = width;
            Height = height;
            T1 = thickness;
            T2 = 0;
            Area = width * height - wi * hi;
            Iyy = (width * Math.Pow(height, 3) - wi * Math.Pow(hi, 3)) / 12;
            Izz = (height * Math.Pow(width, 3) - hi * Math.Pow(wi, 3)) / 12;
            // Bredt: J = 4 Am² t / perimeter of the wall's midline.
            Jxx = 4 * wm * wm * hm * hm * thickness / (2 * (wm + hm));
        }

        public void RectangleSolid(double width, double height)
        {
            double a = Math.Max(width, height), b = Math.Min(width, height);
            Type = CROSSSECTIONS.RectangleSolid;
            Width = width;
            Height = height;
            T1 = T2 = 0;
            Area = width * height;
            Iyy = width * Math.Pow(height, 3) / 12;
            Izz = height * Math.Pow(width, 3) / 12;
            Jxx = a > 0 ? a * Math.Pow(b, 3) * (1.0 / 3 - 0.21 * b / a * (1 - Math.Pow(b / a, 4) / 12)) : 0;
        }

        public void SqrHollow(double side, double thickness)
        {
            RectangleHollow(side, side, thickness);
            if (Type == CROSSSECTIONS.RectangleHollow) Type = CROSSSECTIONS.SqrHollow;
            else Type = CROSSSECTIONS.SquareSolid;
        }

        public void SqrSolid(double side)
        {
            RectangleSolid(side, side);
            Type = CROSSSECTIONS.SquareSolid;
        }

        public override string ToString()
        {
            return "Cross section " + Name + " (" + Type + ", A=" + Area + ")";
        }
    }
}
