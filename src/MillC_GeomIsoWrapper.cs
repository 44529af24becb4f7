/*
 * Samples a scalar field built from weighted geometry over a regular grid inside a box and returns
 * one value per grid point. Small MIsoObject subclasses give points, curves, surfaces and breps a
 * common closest-point query. The component puts each input object into a MisoCollection with a
 * power and a negated spread. It then calls GetValueAt with the exponent at xres × yres × zres
 * positions and outputs the values as one flat list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using Rhino.Geometry;
using MillipedeShared;

namespace Millipede
{
    class MIsoPoint : MIsoObject
    {
        public Point3d p;
        /// <summary>
        /// Returns the squared distance from the stored point to cp, with no square root taken. For
        /// example, p = (0,0,0) and cp = (1,2,2) give 1 + 4 + 4 = 9.
        /// </summary>
        public override double GetDistance2(Point3d cp)
        {
            double x = p.X - cp.X;
            double y = p.Y - cp.Y;
            double z = p.Z - cp.Z;
            return x * x + y * y + z * z;
        }
        /// <summary>
        /// The parameter p shadows the field, so this.p is needed to return the stored point.
        /// </summary>
        public override Point3d GetClosestPoint(Point3d p) { return this.p; }
    }

    class MIsoCurve : MIsoObject
    {
        public Curve c;
        /// <summary>
        /// Finds the curve parameter of the nearest point, then evaluates the curve at that
        /// parameter to get the point itself.
        /// </summary>
        public override Point3d GetClosestPoint(Point3d p)
        {
            double t;
            c.ClosestPoint(p, out t);
            return c.PointAt(t);
        }
    }

    class MIsoSurface : MIsoObject
    {
        public Surface s;
        public override Point3d GetClosestPoint(Point3d p)
        {
            double u, v;
            s.ClosestPoint(p, out u, out v);
            return s.PointAt(u, v);
        }
    }

    class MIsoBrep : MIsoObject
    {
        public Brep b;
        public override Point3d GetClosestPoint(Point3d p)
        {
            return b.ClosestPoint(p);
        }
    }

    public class MillC_GeomIsoWrapper : GH_Component
    {
        public MillC_GeomIsoWrapper()
          : base("Geometry Wrapper", "Geometry Wrapper", "Geometry Wrapper", "Millipede", "Geometry")
        {
        }

        public override void CreateAttributes()
        {
            Attributes = new MillC_UICapsule(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Geometry", "Geom", "Geometry", GH_ParamAccess.list);
            pManager.AddNumberParameter("Power", "Power", "Power", GH_ParamAccess.list, 1);
            pManager.AddNumberParameter("Spread", "Spread", "Spread", GH_ParamAccess.list, 1);
            pManager.AddNumberParameter("Exponent", "Exponent", "Exponent", GH_ParamAccess.item, 2.0);

            pManager.AddBoxParameter("Box", "Box", "Box", GH_ParamAccess.item, new Box(new BoundingBox(-1, -1, -1, 1, 1, 1)));
            pManager.AddIntegerParameter("X resolution", "Xres", "X resolution", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Y resolution", "Yres", "Y resolution", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Z resolution", "Zres", "Z resolution", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Values", "Values", "Values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_ObjectWrapper> gms = new List<GH_ObjectWrapper>();
            if (!DA.GetDataList(0, gms)) return;

            List<double> powers = new List<double>();
            if (!DA.GetDataList(1, powers)) return;

            List<double> spreads = new List<double>();
            if (!DA.GetDataList(2, spreads)) return;

            double exponent = 2.0;
            if (!DA.GetData(3, ref exponent)) return;

            MisoCollection mic = new MisoCollection();
            // Shorter power and spread lists reuse their last entry: with three geometries and
            // powers [2, 5], the objects get 2, 5 and 5. Each spread is passed negated.
            for (int i = 0; i < gms.Count; i++)
                mic.AddObject(gms[i].Value, powers[Math.Min(i, powers.Count - 1)], -spreads[Math.Min(i, spreads.Count - 1)]);

            Box box = new Box();
            int xres = 0; int yres = 0; int zres = 0;
            // The box and all three resolutions are read only after the collection is built. Any
            // missing value, or a resolution below 2, ends the solve with no output, and that
            // lower bound keeps the divisors below nonzero.
            if (!DA.GetData(4, ref box)) return; if (!DA.GetData(5, ref xres) || xres < 2) return;
            if (!DA.GetData(6, ref yres) || yres < 2) return; if (!DA.GetData(7, ref zres) || zres < 2) return;

            // Sets the step in normalized box parameters so that index 0 maps to 0 and index res-1
            // maps to 1. For example, xres = 3 gives cx = 0.5 and samples at 0, 0.5 and 1 along
            // the box's X axis.
            double cx = 1.0 / (xres - 1.0);
            double cy = 1.0 / (yres - 1.0);
            double cz = 1.0 / (zres - 1.0);

            List<double> res = new List<double>(xres * yres * zres);
            int x = 0; int y = 0; int z = 0;

            // X varies fastest, then Y, then Z, so the value for grid point (x, y, z) sits at
            // index x + xres * (y + yres * z) of the output.
            for (z = 0; z < zres; z++)
                for (y = 0; y < yres; y++)
                    for (x = 0; x < xres; x++)
                        res.Add(mic.GetValueAt(box.PointAt(x * cx, y * cy, z * cz), exponent));
            
            DA.SetDataList(0, res);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{af02d9d0-5dcd-404e-b171-901c926f4d85}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.equipot;
            }
        }
    }
}
