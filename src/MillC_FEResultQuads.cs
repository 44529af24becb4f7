/*
 * Grasshopper component that reads per-quad shell results from a solved RStatSystem and fans them
 * out into eight parallel lists. Each list has one entry per quad, in FESystem.Quads order, so
 * index i in every output refers to the same quad. For each quad it copies stored scalars and asks
 * the quad for its stress tensor at the chosen plane through the thickness. The resulting 2D eigen
 * system gives two principal stresses and a frame at the quad centre. A bending magnitude is
 * derived from the two eigenvalues of the quad's moment.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

using SawapanStatRhino;
using SawapanStatica;

namespace Millipede
{
    public class MillC_FEResultQuads : GH_Component
    {
        public MillC_FEResultQuads()
          : base("Quad Results", "Quad Results",
              "Quad Results",
              "Millipede", "FESystem")
        {
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        public override void CreateAttributes()
        {
            MillipedeShared.MillC_UICapsule uiX = new MillipedeShared.MillC_UICapsule(this);
            Attributes = uiX;
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("FE Model", "FE", "FE Model", GH_ParamAccess.item);
            // Per its description, -1 is the bottom face, 0 the mid surface and +1 the top face.
            // The value reaches GetStressTensor unchanged, without clamping.
            pManager.AddNumberParameter("Plane", "SP", "Stress Plane [-1 bottom, 0 mid, +1 top]", GH_ParamAccess.item, 1.0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Principal stress frame", "PS", "Principal stress frame", GH_ParamAccess.list);
            pManager.AddNumberParameter("Area", "Area", "Area", GH_ParamAccess.list);
            pManager.AddNumberParameter("Normal Displacement", "W", "Normal Displacement", GH_ParamAccess.list);
            pManager.AddNumberParameter("Max Von Mises Stress", "S", "Max Von Mises Stress", GH_ParamAccess.list);
            pManager.AddNumberParameter("PS1", "PS1", "Principal stress 1", GH_ParamAccess.list);
            pManager.AddNumberParameter("PS2", "PS2", "Principal stress 2", GH_ParamAccess.list);
            pManager.AddNumberParameter("Stiffness Multiplier", "Opt", "Stiffness Multiplier", GH_ParamAccess.list);
            pManager.AddNumberParameter("Bending", "Bending", "Bending", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_ObjectWrapper gh_typewrapper = new Grasshopper.Kernel.Types.GH_ObjectWrapper();
            if (!DA.GetData(0, ref gh_typewrapper)) return;

            if (!(gh_typewrapper.Value is RStatSystem)) return;
            RStatSystem FESystem = gh_typewrapper.Value as RStatSystem;

            double stressplane = 1;
            if (!DA.GetData(1, ref stressplane)) return;

            List<Plane> planes = new List<Plane>();
            List<double> areas = new List<double>();
            List<double> normaldisps = new List<double>();
            List<double> mvms = new List<double>();
            List<double> s1s = new List<double>();
            List<double> s2s = new List<double>();
            List<double> ss = new List<double>();
            List<double> bndss = new List<double>();

            // One tensor and one eigen system are created once and reused by reference for every
            // quad. Each call overwrites them, so their values must be copied into the lists
            // inside the loop, before the next quad.
            TensorSym t = new TensorSym();
            EigenSystem2D stresseigensystem = new EigenSystem2D();
            foreach (StatShellQuad q in FESystem.Quads)
            {
                areas.Add(q.Area);
                normaldisps.Add(q.NormalDisplacement);
                mvms.Add(q.VonMisesStressMax);

                // Fills t and stresseigensystem for this quad at the chosen plane. The lines below
                // read Values and VectorGlobal from the filled eigen system.
                q.GetStressTensor(ref t, stressplane, ref stresseigensystem);


                s1s.Add(stresseigensystem.Values[0]);
                s2s.Add(stresseigensystem.Values[1]);

                // The frame's origin is the quad centre. Its X axis is the first principal
                // direction and its Y axis the second, both taken in global coordinates.
                planes.Add(new Plane(new Point3d(q.Centre.x, q.Centre.y, q.Centre.z),
                    new Vector3d(stresseigensystem.VectorGlobal[0].x, stresseigensystem.VectorGlobal[0].y, stresseigensystem.VectorGlobal[0].z),
                    new Vector3d(stresseigensystem.VectorGlobal[1].x, stresseigensystem.VectorGlobal[1].y, stresseigensystem.VectorGlobal[1].z)));

                ss.Add(q.StiffnessMultiplier);

                var eig1 = q.Moment.EigenVal1;
                var eig2 = q.Moment.EigenVal2;

                // Bending is the Euclidean norm of the two moment eigenvalues, so their signs are
                // lost. For example, eigenvalues 3 and -4 give sqrt(9 + 16) = 5.
                bndss.Add(Math.Sqrt(eig1 * eig1 + eig2 * eig2));
            }
            // All eight lists are as long as Quads. An empty Quads collection yields eight empty
            // lists.
            DA.SetDataList(0, planes);
            DA.SetDataList(1, areas);
            DA.SetDataList(2, normaldisps);
            DA.SetDataList(3, mvms);
            DA.SetDataList(4, s1s);
            DA.SetDataList(5, s2s);
            DA.SetDataList(6, ss);
            DA.SetDataList(7, bndss);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{e553bed0-89be-4ce2-abee-fbce02b075ac}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.resquads;
            }
        }
    }
}
