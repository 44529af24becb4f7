using System.Collections.Generic;

namespace SawapanStatica
{
    /// <summary>
    /// The frame and shell model: nodes (Nodes[i].id == i), beams and shell quads, the self-weight
    /// factor and the results of the last solve.
    /// </summary>
    public partial class StatSystem
    {
        /// <summary>What the shell mesh is coloured by.</summary>
        public enum MESHCOLORMODE
        {
            VECTORLENGTH = 0,
            DISPLACEMENT_X = 1,
            DISPLACEMENT_Y = 2,
            DISPLACEMENT_Z = 3,
            VONMISES_STRESS = 4,
            PRINCIPAL_STRESS_1 = 5,
            PRINCIPAL_STRESS_2 = 6,
            BENDING_MOMENT = 7,
            STIFFNESS_MULTIPLIER = 8
        }

        /// <summary>What the frame meshes are coloured by.</summary>
        public enum FRAMECOLORMODE
        {
            VECTORLENGTH = 0,
            DISPLACEMENT_X = 1,
            DISPLACEMENT_Y = 2,
            DISPLACEMENT_Z = 3,
            AXIAL_FORCE = 4,
            SHEAR_FORCE = 5,
            BENDING_MOMENT = 6,
            TORSION_MOMENT = 7,
            MAX_STRESS = 8,
            STIFFNESS_MULTIPLIER = 9
        }

        public List<StatNode> Nodes = new List<StatNode>();
        public List<StatBeam> Beams = new List<StatBeam>();
        public List<StatShellQuad> Quads = new List<StatShellQuad>();

        /// <summary>Multiplier on the self weight (density × 9.81 × volume).</summary>
        public double DeadLoadFactor = 1.0;

        /// <summary>Largest nodal displacement length of the last solve [m].</summary>
        public double MaximumDisplacement;

        /// <summary>Weight of the structure in the last solve [N].</summary>
        public double TotalWeight;

        public void ResetBeamStiffnessFactors(double value)
        {
            foreach (StatBeam b in Beams) b.StiffnessMultiplier = value;
        }

        public void ResetQuadStiffnessFactors(double value)
        {
            foreach (StatShellQuad q in Quads) q.StiffnessMultiplier = value;
        }
    }
}
