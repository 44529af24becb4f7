/*
 * Turns a brightness reading of an image into a direction field on a surface and passes it to an
 * RReparam solver. RPixel holds each pixel's colour, brightness and finite-difference gradient.
 * ReparamTypeComponent is a base that appends seven shared solver inputs and one output after a
 * subclass's own parameters, later reads them by stored offset, and builds, configures and solves
 * the RReparam. MillC_GeomImagePattern loads the image, computes gradients, samples a regular grid
 * of surface points meshed into triangles, maps each grid node to a pixel and uses that pixel's
 * gradient, expressed in the surface frame, as the node's direction.
 */
using Grasshopper;
using Grasshopper.Kernel;
using MillipedeShared;
using Rhino.Geometry;
using SawapanStatica;
using SawapanStatRhino;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;

namespace Millipede
{
    /// <summary>
    /// Per-pixel record: v is brightness in 0..1, gx and gy are its differences across neighbours,
    /// and c is the source colour.
    /// </summary>
    class RPixel
    {
        public double gx = 0;
        public double gy = 0;
        public double v = 0;
        public Color c = Color.White;
        public RPixel()
        { 
        
        }
    }


    public abstract class ReparamTypeComponent : GH_Component
    {
        /// <summary>
        /// Index of the first shared input, set during registration; RepSolveInstance reads the
        /// seven shared inputs at this index plus 0 to 6.
        /// </summary>
        protected int BaseInputIndex = 0;
        protected int BaseOutputIndex = 0;

        protected int BaseInputIndex2 = 0;
        protected int BaseOutputIndex2 = 0;

        public ReparamTypeComponent(string Name, string NickName, string Description, string category, string subcategory)
            : base(Name, NickName, Description, category, subcategory)
        { 
        
        }

        public override void CreateAttributes()
        {
            m_attributes = new MillC_UICapsule(this);
        }

        /// <summary>
        /// Must be called after the subclass has added its own inputs, because it takes the current
        /// parameter count as the offset; in the image pattern component three inputs come first,
        /// so omega is input 3 and density is input 9.
        /// </summary>
        protected void RepRegisterInputParams(GH_InputParamManager pManager)
        { 
            BaseInputIndex = pManager.ParamCount;
            pManager.AddNumberParameter("omega", "omega", "Scaling factor. Higher values produce denser patterns", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("scalefield", "scalefield", "Scale field to reflect divergence and convergence of lines", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("uselambda", "uselambda", "use integration factors for inhomogeneous meshes", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("smoothfactor", "smoothfactor", "[BETA] smoothing factor [0.0=disabled]", GH_ParamAccess.item, 0.0);
            pManager.AddIntegerParameter("smoothModulo", "smoothModulo", "[BETA] smoothing Modulo", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("iterations", "iterations", "[BETA] Relaxation iterations after main solver", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Mesh denisty", "Mesh denisty", "Mesh denisty", GH_ParamAccess.item, 1);
            BaseInputIndex2 = pManager.ParamCount;
        }

        protected void RepRegisterOutputParams(GH_OutputParamManager pManager)
        {
            BaseOutputIndex = pManager.ParamCount;
            pManager.AddGenericParameter("System", "System", "System", GH_ParamAccess.item);  
            BaseOutputIndex2 = pManager.ParamCount;
        }

        protected RReparam RepSolveInstance(IGH_DataAccess DA, Mesh m, List<C_vector> k)
        {
            // The passed mesh is triangulated in place, so the caller's mesh is changed;
            // afterwards each face is read through its A, B and C corners only.
            m.Faces.ConvertQuadsToTriangles();
            List<C_vector> Nodes = new List<C_vector>(m.Vertices.Count);
            List<int> Facets = new List<int>(m.Faces.Count *3);
            for (int i = 0; i < m.Vertices.Count; i++)
            {
                Nodes.Add(new C_vector(m.Vertices[i].X, m.Vertices[i].Y, m.Vertices[i].Z));

            }
            // Facets is a flat list of three vertex indices per triangle, indexing into Nodes,
            // which keeps the mesh vertex order.
            for (int i = 0; i < m.Faces.Count; i++)
            {
                Facets.Add(m.Faces[i].A);
                Facets.Add(m.Faces[i].B);
                Facets.Add(m.Faces[i].C);
            }
            return RepSolveInstance(DA, Nodes, Facets, k);
        }


        protected RReparam RepSolveInstance(IGH_DataAccess DA, List<C_vector> v, List<int> f, List<C_vector> k)
        {

            if (v == null || f == null) { return null; }

            double omega_mult = 0;
            bool scaleField = true;
            bool useLambda = true;
          
            double sm_fac = 0.0;
            int sm_mod = 1;
            int iterations = 1;
            int density = 1;

            // Any shared input that fails to read returns null before anything is built, and the
            // output is left unset.
            if (!DA.GetData<double>(BaseInputIndex, ref omega_mult)) { return null; }
            if (!DA.GetData<bool>(BaseInputIndex + 1, ref scaleField)) { return null; }
            if (!DA.GetData<bool>(BaseInputIndex + 2, ref useLambda)) { return null; }
            if (!DA.GetData<double>(BaseInputIndex + 3, ref sm_fac)) { return null; }
            if (!DA.GetData<int>(BaseInputIndex + 4, ref sm_mod)) { return null; }
            if (!DA.GetData<int>(BaseInputIndex + 5, ref iterations)) { return null; }
            if (!DA.GetData<int>(BaseInputIndex + 6, ref density)) { return null; }

            // Density is clamped to 1..20, so 0 becomes 1 and 35 becomes 20.
            if (density < 1) { density = 1; }
            else if (density > 20) { density = 20; }

            RReparam R = new RReparam();
            // uselambda must be given at Build, while scalefield is assigned afterwards as
            // a property.
            R.Build(v, f, k, null, useLambda);

            R.RemoveOrphanVertices();

            R.OmegaMultiplier = omega_mult;
            R.ScaleField = scaleField;
            R.SmoothingFactor = sm_fac;
            R.SmoothingModulo = sm_mod;
            R.NetDensity = density;


            // All settings are in place before ReconstructField and Solve run.
            R.ReconstructField();
            R.Solve(false, 0, iterations);
            DA.SetData(BaseOutputIndex, R);
            return R;
        }

        protected override Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.reparam;
            }
        }
      
    }


    public class MillC_GeomImagePattern : ReparamTypeComponent
    {
         public MillC_GeomImagePattern()
            : base("Image Pattern", "Image Pattern", "Image Pattern" , "Millipede", "Parameterization")
        { 
        
        }

         public override GH_Exposure Exposure
         {
             get
             {
                 return GH_Exposure.primary;
             }
         }
       

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("file path", "file path", "file path", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface", "Surface", "Surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Resolution", "Resolution", "Resolution", GH_ParamAccess.item, 32);
            RepRegisterInputParams(pManager);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            RepRegisterOutputParams(pManager);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string path = "";
            Surface S = null;
            int n = 32;
            if(!DA.GetData<string>(0,ref path)) {return;}
            if(!DA.GetData<Surface>(1,ref S)) {return;}
            if(!DA.GetData<int>(2,ref n)) {return;}
            if(!File.Exists(path)) {return;}

            Bitmap img = new Bitmap(path);

            // C is 1/765, the inverse of three channels at 255 each, so white gives v = 1 and a
            // pixel (51, 102, 153) gives 306/765 = 0.4.
            double C = 1.0 / 255.0 * (1.0 / 3.0);
            RPixel[,] im = new RPixel[img.Width, img.Height];
            for (int y = 0; y < img.Height; y++)
            {
                for (int x = 0; x < img.Width; x++)
                {
                    im[x, y] = new RPixel();
                    im[x, y].c = img.GetPixel(x, y);
                    im[x, y].v = (im[x, y].c.R + im[x, y].c.G + im[x, y].c.B) * C;  
                }
            }

            for (int y = 0; y < img.Height; y++)
            {
                for (int x = 0; x < img.Width; x++)
                {
                    // Interior gradients take the difference across two neighbours without
                    // halving, while edge pixels use a one-sided difference to their single
                    // neighbour; on a ramp rising 0.1 per pixel, an interior gx is 0.2 and an edge
                    // gx is 0.1.
                    if (x == 0) { im[x, y].gx = im[x + 1, y].v - im[x, y].v; }
                    else if (x == img.Width - 1) { im[x, y].gx = im[x, y].v - im[x - 1, y].v; }
                    else { im[x, y].gx = im[x + 1, y].v - im[x - 1, y].v; }

                    if (y == 0) { im[x, y].gy = im[x, y + 1].v - im[x, y].v; }
                    else if (y == img.Height - 1) { im[x, y].gy = im[x, y].v - im[x, y - 1].v; }
                    else { im[x, y].gy = im[x, y + 1].v - im[x, y - 1].v; }

                }
            }

            List<C_vector> v = new List<C_vector>();
            List<RPixel> sampledPixels = new List<RPixel>();
            List<int> f = new List<int>();
            List<C_vector> k = new List<C_vector>();

            double umin = S.Domain(0).Min;
            double umax = S.Domain(0).Max;
            double vmin = S.Domain(1).Min;
            double vmax = S.Domain(1).Max;
            // IsoCurve(0, vmid) runs along u at the middle v, so llv is the surface length in u,
            // and llu is the length in v at the middle u.
            double llv = S.IsoCurve(0, (vmax + vmin) * 0.5).GetLength();
            double llu = S.IsoCurve(1, (umax + umin) * 0.5).GetLength();
            // Resolution is clamped to 2..500 nodes along u; v takes as many in proportion to its
            // length, clamped the same way.
            int xs = n; if (xs < 2) { xs = 2; } else if (xs > 500) { xs = 500; }
            // With n = 32, a u length of 10 and a v length of 5, ys is (int)(32 * 0.5) = 16 rows.
            int ys = (int)(xs * (llu / llv));

            if (ys < 2) { ys = 2; } else if (ys > 500) { ys = 500; }
            // Spacing divides by xs - 1 and ys - 1 so that the first and last samples land on the
            // domain ends.
            double bu = (umax - umin) / (xs - 1);
            double bv = (vmax - vmin) / (ys - 1);

            for (int y = 0; y < ys; y++)
            {
                double vv = vmin + (y * bv);
                for (int x = 0; x < xs; x++)
                {
                    double uu = umin + x * bu;
                    Plane p;
                    S.FrameAt(uu, vv, out p);
                    v.Add(new C_vector(p.OriginX, p.OriginY, p.OriginZ));

                    // Grid node (x, y) is vertex y*xs + x; each node past the first row and column
                    // closes the cell to its lower left with two triangles, so with xs = 4 the
                    // node (1, 1) adds (0, 1, 5) and (0, 5, 4).
                    if (x > 0 && y > 0)
                    {
                        int q = (y - 1) * xs + x - 1;
                        f.Add(q);
                        f.Add(q + 1);
                        f.Add(q + 1 + xs);

                        f.Add(q);
                        f.Add(q + 1 + xs);
                        f.Add(q + xs);
                    }

                    // Grid position maps linearly onto the image; the last column gives qx =
                    // Width, which the clamp below moves to Width - 1, and with Width 100 and xs
                    // 32, node 16 reads pixel 51.
                    int qx = (int)(img.Width * (x / (double)(xs - 1)));
                    int qy = (int)(img.Height * (y / (double)(ys - 1)));

                    if (qx < 0) { qx = 0; }
                    else if (qx >= img.Width)
                    {
                        qx = img.Width - 1;
                    }
                    if (qy < 0) { qy = 0; } else if (qy >= img.Height) { qy = img.Height - 1; }
                    RPixel pixel = im[qx, qy];
                    sampledPixels.Add(pixel);
                    // The pixel gradient is laid onto the surface through the local frame axes at
                    // the node, then unitized so that only its direction reaches the solver.
                    Vector3d direction = pixel.gx * p.XAxis + pixel.gy * p.YAxis;
                    direction.Unitize();
                    k.Add(new C_vector(direction.X, direction.Y, direction.Z));
                }
            }

            // The bitmap is released once sampling ends and before the solve, since im already
            // holds copied colours and values.
            img.Dispose();

            // RepSolveInstance writes the RReparam to output 0 itself; its return value is not
            // needed here.
            RepSolveInstance(DA, v, f, k);
        }

              
        

        public override Guid ComponentGuid
        {
            get { return new Guid("{54a268b4-fa7a-4d44-a2da-90373bae8549}"); }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Millipede.Properties.Resources.RepImagePattern;
            }
        }


    }







}
