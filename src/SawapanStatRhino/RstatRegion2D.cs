using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>A region of the 2D topology model, bounded by a closed curve in the world XY plane.</summary>
    public abstract class RstatRegion2D
    {
        public Curve Boundary;

        protected RstatRegion2D(Curve boundary)
        {
            Boundary = boundary;
        }
    }

    /// <summary>Part of the design domain, or a hole cut out of it if IsVoid.</summary>
    public class RStatBoundary2D : RstatRegion2D
    {
        public bool IsVoid;

        public RStatBoundary2D(Curve boundary, bool isVoid) : base(boundary)
        {
            IsVoid = isVoid;
        }
    }

    /// <summary>Cells inside take this density and keep it.</summary>
    public class RStatDensityRegion2D : RstatRegion2D
    {
        public double Density;

        public RStatDensityRegion2D(Curve boundary, double density) : base(boundary)
        {
            Density = density;
        }
    }

    /// <summary>A load per area [N/m²] on the cells inside.</summary>
    public class RStatLoadRegion2D : RstatRegion2D
    {
        public Vector2d Load;

        public RStatLoadRegion2D(Curve boundary, Vector2d load) : base(boundary)
        {
            Load = load;
        }
    }

    /// <summary>
    /// Supports of the nodes inside: SupportType is ORed into their flags if Amend, else replaces
    /// them; Displacement is prescribed.
    /// </summary>
    public class RStatSupportRegion2D : RstatRegion2D
    {
        public BOUNDARYCONDITIONS SupportType;
        public bool Amend;
        public Vector2d Displacement;

        public RStatSupportRegion2D(Curve boundary, BOUNDARYCONDITIONS supportType, bool amend, Vector2d displacement) : base(boundary)
        {
            SupportType = supportType;
            Amend = amend;
            Displacement = displacement;
        }
    }
}
