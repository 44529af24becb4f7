using System;

namespace SawapanStatica
{
    /// <summary>
    /// Plane stress (xx, xy, yy) in world XY at a node or cell of the 2D topology model, with its
    /// principal values (EigenVal1 the larger) and their unit directions.
    /// </summary>
    public class StatStress2D : TensorSym
    {
        double Angle { get { return 0.5 * Math.Atan2(2 * xy, xx - yy); } }

        /// <summary>Direction of EigenVal1; the X axis for a zero or isotropic stress.</summary>
        public C_vector2D EigenVec1 { get { return new C_vector2D(Math.Cos(Angle), Math.Sin(Angle)); } }

        /// <summary>Direction of EigenVal2: EigenVec1 turned a right angle anticlockwise.</summary>
        public C_vector2D EigenVec2 { get { return new C_vector2D(-Math.Sin(Angle), Math.Cos(Angle)); } }
    }
}
