using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>A region of the 3D topology model, bounded by a closed polysurface.</summary>
    public abstract class RstatRegion3D
    {
        public Brep Boundary;

        protected RstatRegion3D(Brep boundary)
        {
            Boundary = boundary;
        }
    }

    /// <summary>Part of the design domain, or a void cut out of it if IsVoid.</summary>
    public class RStatBoundary3D : RstatRegion3D
    {
        public bool IsVoid;

        public RStatBoundary3D(Brep boundary, bool isVoid) : base(boundary)
        {
            IsVoid = isVoid;
        }
    }

    /// <summary>Cells inside take this density and keep it.</summary>
    public class RStatDensityRegion3D : RstatRegion3D
    {
        public double Density;

        public RStatDensityRegion3D(Brep boundary, double density) : base(boundary)
        {
            Density = density;
        }
    }

    /// <summary>A load per volume [N/m³] on the cells inside.</summary>
    public class RStatLoadRegion3D : RstatRegion3D
    {
        public Vector3d Load;

        public RStatLoadRegion3D(Brep boundary, Vector3d load) : base(boundary)
        {
            Load = load;
        }
    }

    /// <summary>Supports of the nodes inside: SupportType is ORed into their flags if Amend, else replaces them.</summary>
    public class RStatSupportRegion3D : RstatRegion3D
    {
        public BOUNDARYCONDITIONS SupportType;
        public bool Amend;

        public RStatSupportRegion3D(Brep boundary, BOUNDARYCONDITIONS supportType, bool amend) : base(boundary)
        {
            SupportType = supportType;
            Amend = amend;
        }
    }
}
