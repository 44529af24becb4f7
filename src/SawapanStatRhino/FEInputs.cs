using Rhino.Geometry;
using SawapanStatica;

namespace SawapanStatRhino
{
    /// <summary>A curve to be split into frame elements; SupportType fixes all its nodes (0 = free).</summary>
    public class FECurve
    {
        public Curve c;
        public StatCrossSection CrossSection;

        /// <summary>Line load [N/m].</summary>
        public Vector3d AppliedLoad = Vector3d.Zero;
        public BOUNDARYCONDITIONS SupportType;
    }

    /// <summary>A mesh whose faces become shell elements.</summary>
    public class FEMesh
    {
        public Mesh m;
        public StatMaterial Material;
        public double Thickness;

        /// <summary>Area load [N/m²] in global axes, and NormalAreaLoad [N/m²] along the face normal.</summary>
        public Vector3d AppliedAreaLoad = Vector3d.Zero;
        public double NormalAreaLoad;
    }

    /// <summary>One frame element from P0 to P1; UpVector orients the section's local z axis.</summary>
    public class FeFrameElement
    {
        public Point3d P0;
        public Point3d P1;
        public StatCrossSection CrossSection;

        /// <summary>Line load [N/m].</summary>
        public Vector3d AppliedLoad = Vector3d.Zero;
        public Vector3d UpVector = Vector3d.ZAxis;
    }

    /// <summary>One quad shell element with corners P[0..3] in cyclic order.</summary>
    public class FeShellElement
    {
        public Point3d[] P = new Point3d[4];
        public StatMaterial Material;
        public double Thickness;

        /// <summary>Area load [N/m²] in global axes, and NormalAreaLoad [N/m²] along the normal.</summary>
        public Vector3d AppliedAreaLoad = Vector3d.Zero;
        public double NormalAreaLoad;
    }

    /// <summary>A force [N] on the node at P.</summary>
    public class FEPointLoad
    {
        public Point3d P;
        public Vector3d Load;
    }

    /// <summary>Fixed DOFs of the node at P.</summary>
    public class FEPointSupport
    {
        public Point3d P;
        public BOUNDARYCONDITIONS SupportType;
    }

    /// <summary>
    /// Base of the regions: Geom is the boundary, a Box, a closed planar Curve or a Brep; an element
    /// or node belongs to the region when it lies inside.
    /// </summary>
    public abstract class FERegion
    {
        public object Geom;

        /// <summary>True when p is inside Geom or on its boundary within tolerance; a planar curve bounds the prism normal to its plane.</summary>
        public bool Contains(Point3d p, double tolerance)
        {
            if (Geom is Box) return ((Box)Geom).Contains(p);
            Curve c = Geom as Curve;
            Plane plane;
            if (c != null) return c.IsClosed && c.TryGetPlane(out plane) && c.Contains(p, plane, tolerance) != PointContainment.Outside;
            Brep b = Geom as Brep;
            return b != null && b.IsPointInside(p, tolerance, false);
        }
    }

    /// <summary>Loads on the nodes, frame elements and shell elements inside the region (zero = none).</summary>
    public class FERegionLoad : FERegion
    {
        /// <summary>Force on each node [N].</summary>
        public Vector3d NodeLoad = Vector3d.Zero;

        /// <summary>Line load on each frame element [N/m].</summary>
        public Vector3d LineLoad = Vector3d.Zero;

        /// <summary>Area load on each shell element [N/m²].</summary>
        public Vector3d AreaLoad = Vector3d.Zero;

        /// <summary>Area load along each shell element's normal [N/m²].</summary>
        public double AreaNormalLoad;

        public void SetNodeLoad(Vector3d load)
        {
            NodeLoad = load;
        }

        public void SetLineLoad(Vector3d load)
        {
            LineLoad = load;
        }

        public void SetAreaLoad(Vector3d load)
        {
            AreaLoad = load;
        }

        public void SetAreaNormalLoad(double load)
        {
            AreaNormalLoad = load;
        }
    }

    /// <summary>Properties given to the elements inside the region; null or 0 leaves a property as it is.</summary>
    public class FERegionMaterial : FERegion
    {
        public StatCrossSection CrossSection;
        public StatMaterial ShellMaterial;
        public double ShellThickness;
    }

    /// <summary>Supports of the nodes inside the region: added to the existing ones (AmmendSupport) or replacing them.</summary>
    public class FERegionSupport : FERegion
    {
        public BOUNDARYCONDITIONS SupportType;
        public bool AmmendSupport = true;
    }
}
