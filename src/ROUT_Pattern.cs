/*
 * Maps a user pattern of lines and points through a surface reparameterization supplied by the
 * base class. Curves are reduced to segments from their start point to their end point, and points
 * are converted to C_vector. The reparameterization then maps both sets. The results go back out
 * as Rhino lines and points.
 */
using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using Millipede.Properties;

using Rhino.Geometry;

using SawapanStatica;
using SawapanStatRhino;

namespace Millipede
{
    public class ROUT_Pattern : ReparamTypeOutputComponent
    {
        /// <summary>
        /// Only a name, nickname and description are passed; the base class supplies the rest of
        /// the component setup.
        /// </summary>
        public ROUT_Pattern()
            : base("Pattern", "Pattern", "Given a pattern made of lines and points this components remaps it using the new parameterization of the surface")
        { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Base inputs are registered first, so BaseInputIndex2 is the first index after them;
            // the two pattern inputs take that index and the next.
            base.RegisterInputParams(pManager);
            pManager.AddCurveParameter("Pattern", "Pattern", "Pattern", GH_ParamAccess.list);
            pManager.AddPointParameter("PatternPoints", "PatternPoints", "PatternPoints", GH_ParamAccess.list);

            Params.Input[BaseInputIndex2].Optional = true;
            Params.Input[BaseInputIndex2 + 1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter("Patterns", "Patterns", "Patterns", GH_ParamAccess.list);
            pManager.AddPointParameter("PatternPoints", "PatternPoints", "PatternPoints", GH_ParamAccess.list);
        }

        /// <summary>
        /// Called by the base class with the reparameterization it built.
        /// </summary>
        protected override void PostSolveInstance(SawapanStatRhino.RReparam repsystem, IGH_DataAccess DA)
        {
            List<Curve> patternlines = new List<Curve>();
            List<Point3d> patternpoints = new List<Point3d>();

            DA.GetDataList(BaseInputIndex2, patternlines);
            DA.GetDataList(BaseInputIndex2 + 1, patternpoints);

            // With neither lines nor points, no output is set.
            if (patternlines.Count > 0 || patternpoints.Count > 0)
            {
                List<C_Mesh<RVertex, RFacet, RHalfEdge, REdge, Object>.PatternSegment> patternsegments = new List<C_Mesh<RVertex, RFacet, RHalfEdge, REdge, Object>.PatternSegment>();
                List<C_Mesh<RVertex, RFacet, RHalfEdge, REdge, Object>.PatternSegment> mappedpatterns = new List<C_Mesh<RVertex, RFacet, RHalfEdge, REdge, Object>.PatternSegment>();
                C_vector p0, p1;
                // Only the end points are used, so a curved input becomes one straight segment.
                foreach (Curve aline in patternlines)
                {
                    p0 = aline.PointAtStart.ToCVector();
                    p1 = aline.PointAtEnd.ToCVector();

                    patternsegments.Add(new C_Mesh<RVertex, RFacet, RHalfEdge, REdge, object>.PatternSegment(p0, p1));
                }

                List<C_vector> cpatternpoints = new List<C_vector>();
                List<C_vector> mappedpatternpoints = new List<C_vector>();


                for (int i = 0; i < patternpoints.Count; i++)
                {
                    cpatternpoints.Add(patternpoints[i].ToCVector());
                }

                // Fills mappedpatterns and mappedpatternpoints from the source segments and
                // points.
                repsystem.RMapSegments(patternsegments, mappedpatterns, cpatternpoints, mappedpatternpoints);

                List<Line> grasshopperlines = new List<Line>();

                // Converts the mapped segments back into Rhino lines for output 0.
                foreach (C_Mesh<RVertex, RFacet, RHalfEdge, REdge, Object>.PatternSegment pseg in mappedpatterns)
                {
                    grasshopperlines.Add(new Line(pseg.p0.ToPoint3d(), pseg.p1.ToPoint3d()));
                }

                DA.SetDataList(0, grasshopperlines);

                List<Point3d> remappedpoint3d = new List<Point3d>();

                for (int i = 0; i < mappedpatternpoints.Count; i++)
                {
                    remappedpoint3d.Add(mappedpatternpoints[i].ToPoint3d());
                }

                DA.SetDataList(1, remappedpoint3d);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.RepPattern;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{4afd7999-a366-4284-a042-d42798d95632}"); }
        }
    }
}
