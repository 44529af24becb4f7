/*
 * Builds an approximate minimal-surface mesh spanning a set of boundary curves. SolveInstance
 * breaks the input curves into separate edges and chains them end to start by nearest endpoint. It
 * then fills the loop with one four-sided patch per corner, each bounded by two half-edges and two
 * spokes running to a shared centre point. Every patch is sampled on the same m-by-m grid
 * template, the patches are appended and welded at coincident vertices, and
 * MillC_GeomMinisurf.SmoothMesh then smooths the welded mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

using System.Drawing;
using System.Windows.Forms;

namespace Millipede
{
    public class MillC_GeomMiniSurfEdge:GH_Component
    {
        public MillC_GeomMiniSurfEdge()
            : base("Minimal Surface From Edges", "MiniSrfEdge", "Mesh Surface Minimizer From Edges",
                    "Millipede", "Geometry")
        {
        }

        public override void CreateAttributes()
        {
            MillipedeShared.MillC_UICapsule ui = new MillipedeShared.MillC_UICapsule(this);
            m_attributes = ui;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("InputCurves", "c", "Input Curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Iterations", "iter", "Number of iterations", GH_ParamAccess.item, 4);
		    pManager.AddNumberParameter("MeanStep", "dt", "Smoothing step", GH_ParamAccess.item, 0.04);
			pManager.AddNumberParameter("RelaxStep", "dr", "Relaxation step", GH_ParamAccess.item, 0);
		    pManager.AddIntegerParameter("Resolution", "res", "Mesh Resolution", GH_ParamAccess.item,6);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("OutputMesh", "mout", "Output Mesh", GH_ParamAccess.item);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get{ return Properties.Resources.minisurf;}
        }



        /// <summary>
        /// Inputs are read in registration order, and a failed read of any of them ends the solve
        /// with no output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var _crvs = new List<Curve>();
            int _iter = 4;
            double _dt = 0.04;
		    double _dr = 0;
            int _resolution = 6;
            if(!DA.GetDataList(0, _crvs))return;
            if(!DA.GetData(1, ref _iter))return;
            if(!DA.GetData(2, ref _dt))return;
            if(!DA.GetData(3, ref _dr))return;
            if(!DA.GetData(4, ref _resolution))return;

            var _midpoints = new List<Point3d>();
            int i;
            int j;
            int k;
            Point3d cen = new Point3d(0.0, 0.0, 0.0);
            var _curves = new List<NurbsCurve>();
            
            // Polycurves contribute each top-level segment and polylines each point-to-point span,
            // so every polyline vertex becomes a patch corner; other curves pass through whole.
            for (i = 0; i < _crvs.Count; i++)
            {
                if (_crvs[i] is PolyCurve)
                {
                    PolyCurve pcrv = _crvs[i] as PolyCurve;
                    for (j = 0; j < pcrv.SegmentCount; j++)
                        _curves.Add(pcrv.SegmentCurve(j).ToNurbsCurve());
                }
                else if (_crvs[i] is PolylineCurve)
                {
                    PolylineCurve plcrv = _crvs[i] as PolylineCurve;
                    for (j = 1; j < plcrv.PointCount; j++)
                        _curves.Add(new LineCurve(plcrv.Point(j - 1), plcrv.Point(j)).ToNurbsCurve());
                    if (plcrv.IsClosed)
                        _curves.Add(new LineCurve(plcrv.Point(plcrv.PointCount - 1), plcrv.Point(0)).ToNurbsCurve());
                }
                else
                    _curves.Add(_crvs[i].ToNurbsCurve());
            }

            // A lone curve is reparameterized to [0,1] and split at 0.5 into two edges, so the
            // loop always has at least two corners; if the split fails nothing is output.
            if (_curves.Count == 1)
            {
                NurbsCurve crv = _curves[0];
                _curves.Clear();
                crv.Domain = new Interval(0, 1);
                Curve[] _crvspl = crv.Split(0.5);
                if (_crvspl != null && _crvspl.Length == 2)
                {
                    _curves.Add(_crvspl[0].ToNurbsCurve());
                    _curves.Add(_crvspl[1].ToNurbsCurve());
                }
                else
                    return;
            }

            var _cn = new List<NurbsCurve>();
            for (i = 0; i < _curves.Count; i++)

                if (_curves[i].GetLength() > 0)
                    _cn.Add(_curves[i]);
            
            // With no curve of any length there is no edge, and nothing is output.
            if (_cn.Count == 0)
                return;
            // Greedy chaining: the first kept curve seeds the chain, and each pass takes the
            // remaining curve whose nearer endpoint lies closest to the chain's current end. If
            // that curve's end is the nearer endpoint, it is reversed so that its start joins the
            // chain. Ties keep the lowest index because the comparison is strict. Closure is not
            // checked; the patch loop later treats the last curve as adjacent to the first.
            _curves.Clear();
            _curves.Add(_cn[0]);
            _cn.RemoveAt(0);

			while (_cn.Count != 0 && _curves.Count!= 0)
	        {
		        Point3d p = _curves[_curves.Count - 1].PointAtEnd;
		        int ind = 0;
		        double dist;
		        double d = Math.Min(_cn[0].PointAtEnd.DistanceTo(p), _cn[0].PointAtStart.DistanceTo(p));
		        dist = d;
		        for (i = 1; i < _cn.Count; ++i)
		        {
			        d = Math.Min(_cn[i].PointAtEnd.DistanceTo(p), _cn[i].PointAtStart.DistanceTo(p));
			        if (dist > d)
			        {
				        ind = i;
				        dist = d;
			        }
		        }
		        if (_cn[ind].PointAtEnd.DistanceTo(p) < _cn[ind].PointAtStart.DistanceTo(p))
        			_cn[ind].Reverse();

		        _curves.Add(_cn[ind]);
		        _cn.RemoveAt(ind);
        	}

            var _crv = new List<NurbsCurve>();
            var _firstHalves = new List<NurbsCurve>();
            var _secondHalves = new List<NurbsCurve>();
            var spokes = new List<NurbsCurve>();
            var _nsrfs = new List<NurbsSurface>();

            // Each curve is reparameterized to [0,1], so 0.5 is its parameter midpoint and 0.0 its
            // start; cen sums both points for every curve.
            for (i = 0; i < _curves.Count; i++)
            {
                _crv.Add(_curves[i].ToNurbsCurve());
                _crv[i].Domain = new Interval(0, 1);

                _midpoints.Add(_crv[i].PointAt(0.5));
                cen += _crv[i].PointAt(0.5);
                cen += _crv[i].PointAt(0.0);

                // For each curve i, _firstHalves[i] begins at the start of curve i and
                // _secondHalves[i] ends at its end.
                Curve[] _crvspl = _crv[i].Split(0.5);
                if (_crvspl != null && _crvspl.Length == 2)
                {
                    _firstHalves.Add(_crvspl[0].ToNurbsCurve());
                    _secondHalves.Add(_crvspl[1].ToNurbsCurve());

                }
                else
                {
                    DA.SetData(1, _crv[i]);
                    return;
                        
                }
            }
            // The centre is the plain mean of 2n points: with 3 curves, 6 points are summed and
            // each is weighted 1/6.
            cen *= 1.0 / (_crv.Count * 2.0);
            for (i = 0; i < _crv.Count; i++)
            {
                // Each spoke runs from a curve's midpoint to the centre; adjacent patches share it
                // as a common edge.
                LineCurve l = new LineCurve(_midpoints[i], cen);
                spokes.Add(l.ToNurbsCurve());
            }
            // The template grid has m*m vertices and (m-1)^2 quad faces: m=6 gives 36 vertices, 25
            // faces and a parameter step st of 0.2.
            int m = _resolution;
            Mesh msurf = new Mesh();
            Mesh msurfsing = new Mesh();
            msurfsing.Vertices.Count = (m * m);
            msurfsing.Faces.Count = (m - 1) * (m - 1);

            double st = 1.0 / (m - 1.0);
            k = 0;
            int ind1 = 0;

            for (i = 1; i < m; i++)
            {
                for (j = 1; j < m; j++)
                {
                    // Vertex index is row*m + column, and each face joins ind1 with its left,
                    // lower-left and lower neighbours; for m=3, i=1 and j=1, ind1=4 gives the face
                    // (4,3,0,1).
                    ind1 = i * m + j;
                    msurfsing.Faces.SetFace(k, ind1, ind1 - 1, ind1 - m - 1, ind1 - m);
                    k++;
                }
            }

            Interval intr = new Interval(0, 1);
            for (i = 0; i < _crv.Count; i++)
            {
                // ind0 is the preceding curve, wrapping from the first to the last, so patch i
                // covers the corner where curve ind0 ends and curve i starts.
                int ind0 = i - 1;
                if (ind0 < 0)
                    ind0 = _crv.Count - 1;

                // The two halves meet at that corner, and the two spokes close the patch at the
                // centre.
                NurbsCurve[] capcrvs = 
                {
                    _secondHalves[ind0],
                    _firstHalves[i],
                    spokes[i],spokes[ind0]
                };
                Brep b = Brep.CreateEdgeSurface(capcrvs);

                if (b != null && b.Faces.Count > 0)
                {
                    _nsrfs.Add(b.Faces[0].ToNurbsSurface());
                    // A failed patch adds no surface, so this patch's surface is the last one added.
                    int last = _nsrfs.Count - 1;
                    // With both domains at [0,1], the grid steps 0..(m-1)*st reach all four patch
                    // edges exactly.
                    _nsrfs[last].SetDomain(0, intr);
                    _nsrfs[last].SetDomain(1, intr);

                    var msurfclone = msurfsing.DuplicateMesh();

                    k = 0;
                    // Vertex k = j*m + ind1 is sampled at u = ind1*st and v = j*st, matching the
                    // template's indexing so its faces stay valid.
                    for (j = 0; j < m; j++)
                    {
                        for (ind1 = 0; ind1 < m; ind1++)
                        {
                            msurfclone.Vertices.SetVertex(k, _nsrfs[last].PointAt(ind1 * st, j * st));
                            k++;
                        }
                    }

                    msurf.Append(msurfclone);
                }
            }
            // Welding merges the vertices that neighbouring patches place at the same points along
            // shared spokes and the centre, joining the patches into one connected mesh.
            msurf.Vertices.CombineIdentical(true, true);
			
			// Both step inputs are scaled by 0.1 before smoothing, so the default dt of 0.04 is
			// passed as 0.004.
			Mesh result = MillC_GeomMinisurf.SmoothMesh(msurf, _iter, _dt*0.1, _dr*0.1, true, null);

            DA.SetData(0, result);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{7B8841A5-1C76-43a9-BA73-EBC56FFC191F}"); }
        }
    }
}
