/*
 * Builds a scalar field from geometry: at a point, each stored object adds power × e^(spread ×
 * squared distance), and the collection sums these values. AddObject wraps the input through the
 * static factory CreateObject. The factory unwraps Grasshopper goo to RhinoCommon geometry and
 * maps each supported type to a subclass. Each subclass supplies only a closest point, and the
 * base class turns it into a squared distance and then a value.
 */
using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;

namespace Millipede
{
    /// <summary>
    /// Holds the field sources; an object is added only when the factory recognised its type.
    /// </summary>
    class MisoCollection
    {
        List<MIsoObject> mob = new List<MIsoObject>();

        /// <summary>
        /// Returns null and stores nothing for unsupported input; otherwise the given power and
        /// spread replace the defaults of 1 and -1 before the object is stored.
        /// </summary>
        public MIsoObject AddObject(object ob, double power, double spread)
        {
            MIsoObject newMIsoObject = MIsoObject.CreateObject(ob);

            if (newMIsoObject != null)
            {
                newMIsoObject.power = power;
                newMIsoObject.spread = spread;

                mob.Add(newMIsoObject);
            }

            return newMIsoObject;
        }

        /// <summary>
        /// Plain sum over all stored objects, so an empty collection gives 0 everywhere.
        /// </summary>
        public double GetValueAt(Point3d p, double exp)
        {
            double totalvalue = 0;

            foreach (MIsoObject m in mob)
            {
                totalvalue += m.GetValue(p,exp);
            }

            return totalvalue;
        }
    }

    abstract class MIsoObject
    {
        public abstract Point3d GetClosestPoint(Point3d p);
        
        /// <summary>
        /// Goo wrappers are tested first and recurse on their Value, so each recursion ends in one
        /// of the RhinoCommon branches below. Point3d is a struct, hence the unboxing cast instead
        /// of 'as'.
        /// </summary>
        public static MIsoObject CreateObject(object g)
        {
            if (g is GH_Curve)
            {
                return CreateObject((g as GH_Curve).Value);
            }
            else if (g is GH_Point)
            {
                return CreateObject((g as GH_Point).Value);
            }
            else if (g is GH_Surface)
            {
                return CreateObject((g as GH_Surface).Value);
            }
            else if (g is GH_Brep)
            {
                return CreateObject((g as GH_Brep).Value);
            }
            else if (g is Point3d)
            {
                MIsoPoint p = new MIsoPoint();
                p.p = (Point3d)g;

                return p;
            }
            else if (g is Curve)
            {
                MIsoCurve p = new MIsoCurve();
                p.c = g as Curve;

                return p;
            }
            else if (g is Surface)
            {
                MIsoSurface p = new MIsoSurface();
                p.s = g as Surface;

                return p;
            }
            else if (g is Brep)
            {
                MIsoBrep p = new MIsoBrep();
                p.b = g as Brep;

                return p;
            }

            return null;
        }

        /// <summary>
        /// Squared distance, so no square root is taken; spread multiplies this squared value
        /// directly.
        /// </summary>
        public virtual double GetDistance2(Point3d p)
        {
            Point3d ClosestPoint = GetClosestPoint(p);

            double dx = (p.X - ClosestPoint.X);
            double dy = (p.Y - ClosestPoint.Y);
            double dz = (p.Z - ClosestPoint.Z);

            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>
        /// With these defaults an object contributes 1 at distance 0 and decays with distance.
        /// </summary>
        public double power = 1;
        public double spread = -1;

        public double GetValue(Point3d p, double exp)
        {
            double dist = GetDistance2(p);

            // Example: power 2, spread -1, distance 3 gives squared distance 9 and a value of 2 ×
            // e^-9 ≈ 0.00025.
            return power * Math.Exp(spread * dist);
        }
    }
}
