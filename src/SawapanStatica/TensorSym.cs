using System;

namespace SawapanStatica
{
    /// <summary>
    /// A symmetric 2x2 tensor (xx, xy, yy) given in the in-plane axes Ex, Ey of some CCoordSystem.
    /// A class, so that methods can fill a caller's instance in place.
    /// </summary>
    public partial class TensorSym
    {
        public double xx;
        public double xy;
        public double yy;

        public TensorSym()
        {
        }

        public TensorSym(double xx, double xy, double yy)
        {
            this.xx = xx;
            this.xy = xy;
            this.yy = yy;
        }

        double Radius { get { return Math.Sqrt(0.25 * (xx - yy) * (xx - yy) + xy * xy); } }

        /// <summary>The larger eigenvalue.</summary>
        public double EigenVal1 { get { return 0.5 * (xx + yy) + Radius; } }

        /// <summary>The smaller eigenvalue.</summary>
        public double EigenVal2 { get { return 0.5 * (xx + yy) - Radius; } }

        /// <summary>Von Mises equivalent of a plane stress state.</summary>
        public double VonMises { get { return Math.Sqrt(xx * xx - xx * yy + yy * yy + 3 * xy * xy); } }

        public void Set(double xx, double xy, double yy)
        {
            this.xx = xx;
            this.xy = xy;
            this.yy = yy;
        }

        public void Zero()
        {
            xx = xy = yy = 0;
        }

        /// <summary>
        /// Re-expresses this tensor, given in the axes of <paramref name="from"/>, in the in-plane
        /// axes of <paramref name="to"/> and writes it into the target instance (created when null).
        /// </summary>
        public void ChangeBasis(CCoordSystem from, CCoordSystem to, ref TensorSym target)
        {
            double ea = from.Ex * to.Ex, fa = from.Ey * to.Ex;
            double eb = from.Ex * to.Ey, fb = from.Ey * to.Ey;
            double nxx = xx * ea * ea + 2 * xy * ea * fa + yy * fa * fa;
            double nxy = xx * ea * eb + xy * (ea * fb + fa * eb) + yy * fa * fb;
            double nyy = xx * eb * eb + 2 * xy * eb * fb + yy * fb * fb;
            if (target == null) target = new TensorSym();
            target.Set(nxx, nxy, nyy);
        }

        /// <summary>
        /// Fills es with the principal values (larger first) and their unit directions in global
        /// coordinates through sys. New vectors are stored, so earlier reads stay valid.
        /// </summary>
        public void BuildEigenSystem(ref EigenSystem2D es, CCoordSystem sys)
        {
            if (es == null) es = new EigenSystem2D();
            double a = 0.5 * Math.Atan2(2 * xy, xx - yy);
            double c = Math.Cos(a), s = Math.Sin(a);
            es.Values[0] = EigenVal1;
            es.Values[1] = EigenVal2;
            es.VectorGlobal[0] = sys.Ex * c + sys.Ey * s;
            es.VectorGlobal[1] = sys.Ey * c - sys.Ex * s;
        }
    }
}
