using System;

namespace SawapanStatica
{
    /// <summary>
    /// A node of the frame and shell model. Position p, results u (displacement) and r (rotation),
    /// applied force Load [N] and moment LoadMoment [N·m], fixed DOFs SupportType.
    /// </summary>
    public partial class StatNode
    {
        /// <summary>Index of the node: its position in the system's Nodes list.</summary>
        public int id;
        public C_vector p;
        public C_vector u = new C_vector();
        public C_vector r = new C_vector();
        public C_vector Load = new C_vector();
        public C_vector LoadMoment = new C_vector();
        public BOUNDARYCONDITIONS SupportType;

        /// <summary>Scratch counter for algorithms that visit nodes.</summary>
        public int TempCount;

        public StatNode(int id, C_vector p)
        {
            this.id = id;
            this.p = p;
        }
    }

    /// <summary>
    /// A straight frame element from Node0 to Node1. AppliedLoad [N/m] is a global line load; the
    /// results are the end forces and moments (global axes), the largest stress and the
    /// optimisation's stiffness multiplier.
    /// </summary>
    public partial class StatBeam
    {
        public StatNode Node0;
        public StatNode Node1;
        public StatCrossSection CrossSection;
        public C_vector UpVector = new C_vector(0, 0, 1);
        public C_vector AppliedLoad = new C_vector();
        public C_vector ForceAtNode0 = new C_vector();
        public C_vector ForceAtNode1 = new C_vector();
        public C_vector MomentAt0 = new C_vector();
        public C_vector MomentAt1 = new C_vector();
        public double MaxStress;
        public double StiffnessMultiplier = 1.0;

        public StatBeam(StatNode n0, StatNode n1, StatCrossSection crossSection)
        {
            Node0 = n0;
            Node1 = n1;
            CrossSection = crossSection;
        }

        /// <summary>Line load [N/m] of the last solve, global: AppliedLoad, the load case's line loads and the self weight.</summary>
        public C_vector TotalLoad = new C_vector();

        public double Length { get { return (Node1.p - Node0.p).Length; } }

        /// <summary>
        /// Local axes at Node0: Ex along the beam, Ez towards UpVector (global X, then Y, when that is along the beam), Ey = Ez × Ex.
        /// </summary>
        public CCoordSystem Axes()
        {
            C_vector ex = Node1.p - Node0.p, ez = null;
            ex.Normalize();
            foreach (C_vector up in new[] { UpVector, new C_vector(1, 0, 0), new C_vector(0, 1, 0) })
            {
                ez = up - ex * (up * ex);
                if (ez.Normalize() > 1e-6 * up.Length) break;
            }
            return new CCoordSystem(Node0.p, ex, C_vector.Cross(ez, ex), ez);
        }
    }

    /// <summary>
    /// A four-node shell element (nodes in cyclic order; a triangle repeats a node). Its local frame
    /// Csys has Ex along edge 0-1 and Ez along the normal. The results MembraneForce (N/m)
    /// and Moment (bending moments, N·m/m) are tensors in Csys.
    /// </summary>
    public partial class StatShellQuad
    {
        public StatNode[] Node;
        public StatMaterial Material;
        public double Thickness;
        public C_vector AppliedAreaLoad = new C_vector();
        public double NormalAreaLoad;
        public double Area;
        public C_vector Centre;
        public CCoordSystem Csys;
        public TensorSym MembraneForce = new TensorSym();
        public TensorSym Moment = new TensorSym();
        public double NormalDisplacement;
        public double VonMisesStressMax;
        public double StiffnessMultiplier = 1.0;

        public StatShellQuad(StatNode n0, StatNode n1, StatNode n2, StatNode n3, StatMaterial material, double thickness)
        {
            Node = new[] { n0, n1, n2, n3 };
            Material = material;
            Thickness = thickness;
            UpdateGeometry();
        }

        /// <summary>Computes Centre, Area (two triangles split at 0-2) and Csys from the node positions.</summary>
        public void UpdateGeometry()
        {
            C_vector p0 = Node[0].p, p1 = Node[1].p, p2 = Node[2].p, p3 = Node[3].p;
            Centre = (p0 + p1 + p2 + p3) * 0.25;
            Area = 0.5 * (C_vector.Cross(p1 - p0, p2 - p0).Length + C_vector.Cross(p2 - p0, p3 - p0).Length);
            C_vector ez = C_vector.Cross(p2 - p0, p3 - p1);
            if (ez.Normalize() == 0) ez = C_vector.Cross(p1 - p0, p2 - p0);
            ez.Normalize();
            C_vector ex = p1 - p0;
            ex = ex - ez * (ex * ez);
            ex.Normalize();
            Csys = new CCoordSystem(Centre, ex, C_vector.Cross(ez, ex), ez);
        }

        /// <summary>
        /// Fills t with the stress [Pa] in Csys at a layer (-1 bottom, 0 mid, +1 top):
        /// MembraneForce/Thickness + layer·6·Moment/Thickness², and es with its principal system.
        /// </summary>
        public void GetStressTensor(ref TensorSym t, double layer, ref EigenSystem2D es)
        {
            if (t == null) t = new TensorSym();
            double h = Thickness, b = 6 * layer / (h * h);
            t.Set(MembraneForce.xx / h + b * Moment.xx, MembraneForce.xy / h + b * Moment.xy, MembraneForce.yy / h + b * Moment.yy);
            t.BuildEigenSystem(ref es, Csys);
        }
    }
}
