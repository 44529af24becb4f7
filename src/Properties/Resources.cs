// The plug-in's icons. The artwork is not part of this repository: each icon is a blank
// 24 x 24 placeholder bitmap, one property per icon name that the components use.
using System.Drawing;

namespace Millipede.Properties
{
    /// <summary>
    /// Every icon getter returns a new 24 x 24 bitmap from Blank and nothing is cached. Each read
    /// allocates a fresh GDI+ bitmap that the caller owns and should dispose, and two reads of one
    /// property never return the same object.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// 24 x 24 is the size at which MillC_UICapsule.DrawMe and DrawIcon draw component images,
        /// so these bitmaps are drawn without scaling.
        /// </summary>
        static Bitmap Blank() { return new Bitmap(24, 24); }

        /// <summary>
        /// Components read their icon through these property names, so renaming one breaks
        /// compilation of every component that uses it.
        /// </summary>
        internal static Bitmap FEACurve { get { return Blank(); } }
        internal static Bitmap FEAMesh { get { return Blank(); } }
        internal static Bitmap FEASystem { get { return Blank(); } }
        internal static Bitmap FEAXQuad { get { return Blank(); } }
        internal static Bitmap FELoad { get { return Blank(); } }
        internal static Bitmap FERegLoad { get { return Blank(); } }
        internal static Bitmap FERegSupp { get { return Blank(); } }
        internal static Bitmap FESupp { get { return Blank(); } }
        internal static Bitmap FeRegMat { get { return Blank(); } }
        internal static Bitmap FeaXframe { get { return Blank(); } }
        /// <summary>
        /// All getters share the same body, so every icon comes out alike; giving one its own image
        /// means changing that getter alone.
        /// </summary>
        internal static Bitmap MatIcon_01 { get { return Blank(); } }
        internal static Bitmap RepCurves { get { return Blank(); } }
        internal static Bitmap RepDistancePattern { get { return Blank(); } }
        internal static Bitmap RepImagePattern { get { return Blank(); } }
        internal static Bitmap RepMesh { get { return Blank(); } }
        internal static Bitmap RepPattern { get { return Blank(); } }
        internal static Bitmap RepPlanes { get { return Blank(); } }
        internal static Bitmap RepQuads { get { return Blank(); } }
        internal static Bitmap RepVectors { get { return Blank(); } }
        /// <summary>
        /// Property names are case-sensitive and used as they stand, so FeRegMat, FeaXframe and
        /// FEAXQuad must be written with exactly this casing.
        /// </summary>
        internal static Bitmap T2dBound { get { return Blank(); } }
        internal static Bitmap T2dDensity { get { return Blank(); } }
        internal static Bitmap T2dLoad { get { return Blank(); } }
        internal static Bitmap T2dSupp { get { return Blank(); } }
        internal static Bitmap T3dBound { get { return Blank(); } }
        internal static Bitmap T3dDensity { get { return Blank(); } }
        internal static Bitmap T3dLoad { get { return Blank(); } }
        internal static Bitmap T3dSupport { get { return Blank(); } }
        internal static Bitmap construction { get { return Blank(); } }
        internal static Bitmap discrete_03 { get { return Blank(); } }
        internal static Bitmap eigen { get { return Blank(); } }
        internal static Bitmap eigen_03 { get { return Blank(); } }
        internal static Bitmap eigen_04 { get { return Blank(); } }
        internal static Bitmap eigen_05 { get { return Blank(); } }
        internal static Bitmap eigen_06 { get { return Blank(); } }
        internal static Bitmap eigen_07 { get { return Blank(); } }
        internal static Bitmap eigen_08 { get { return Blank(); } }
        internal static Bitmap equipot { get { return Blank(); } }
        internal static Bitmap feamat { get { return Blank(); } }
        internal static Bitmap fft1 { get { return Blank(); } }
        internal static Bitmap fft2d { get { return Blank(); } }
        internal static Bitmap fft3d { get { return Blank(); } }
        internal static Bitmap graph { get { return Blank(); } }
        internal static Bitmap isomesh { get { return Blank(); } }
        internal static Bitmap loadcase { get { return Blank(); } }
        /// <summary>
        /// logo has the same 24 x 24 size as every other icon here, so any larger use of it has to
        /// scale it up.
        /// </summary>
        internal static Bitmap logo { get { return Blank(); } }
        internal static Bitmap mcontours2 { get { return Blank(); } }
        internal static Bitmap meshcontours { get { return Blank(); } }
        internal static Bitmap minimesh { get { return Blank(); } }
        internal static Bitmap minisurf { get { return Blank(); } }
        internal static Bitmap reparam { get { return Blank(); } }
        internal static Bitmap reparamStress { get { return Blank(); } }
        internal static Bitmap resframes { get { return Blank(); } }
        internal static Bitmap resnodes { get { return Blank(); } }
        internal static Bitmap resquads { get { return Blank(); } }
        internal static Bitmap resultsframe { get { return Blank(); } }
        internal static Bitmap resultsmesh { get { return Blank(); } }
        internal static Bitmap resultsmesh2d { get { return Blank(); } }
        internal static Bitmap sec_00_gen { get { return Blank(); } }
        internal static Bitmap sec_01_ch { get { return Blank(); } }
        internal static Bitmap sec_02_cs { get { return Blank(); } }
        internal static Bitmap sec_03_sh { get { return Blank(); } }
        internal static Bitmap sec_04_ss { get { return Blank(); } }
        internal static Bitmap sec_05_rh { get { return Blank(); } }
        internal static Bitmap sec_06_rs { get { return Blank(); } }
        internal static Bitmap sec_07_ib { get { return Blank(); } }
        internal static Bitmap secibeam { get { return Blank(); } }
        /// <summary>
        /// Each read allocates a new bitmap, so a caller that needs the image repeatedly should
        /// keep the returned object instead of reading the property again.
        /// </summary>
        internal static Bitmap solver { get { return Blank(); } }
        internal static Bitmap sparse { get { return Blank(); } }
        internal static Bitmap stickicon { get { return Blank(); } }
        internal static Bitmap stresslines { get { return Blank(); } }
        /// <summary>
        /// The sup_ icons are a run of getters that differ only in name. Adding an icon takes one
        /// more line of this form, with no registration elsewhere in this class.
        /// </summary>
        internal static Bitmap sup_X { get { return Blank(); } }
        internal static Bitmap sup_XY { get { return Blank(); } }
        internal static Bitmap sup_XYZ { get { return Blank(); } }
        internal static Bitmap sup_XZ { get { return Blank(); } }
        internal static Bitmap sup_Y { get { return Blank(); } }
        internal static Bitmap sup_YZ { get { return Blank(); } }
        internal static Bitmap sup_Z { get { return Blank(); } }
        internal static Bitmap sup_pinroll { get { return Blank(); } }
        internal static Bitmap sup_rX { get { return Blank(); } }
        internal static Bitmap sup_rXY { get { return Blank(); } }
        internal static Bitmap sup_rXYZ { get { return Blank(); } }
        internal static Bitmap sup_rXZ { get { return Blank(); } }
        internal static Bitmap sup_rY { get { return Blank(); } }
        internal static Bitmap sup_rYZ { get { return Blank(); } }
        internal static Bitmap sup_rZ { get { return Blank(); } }
        internal static Bitmap sup_slide { get { return Blank(); } }
        internal static Bitmap topo2d { get { return Blank(); } }
        internal static Bitmap topo3d { get { return Blank(); } }
        internal static Bitmap topo3dcellresults { get { return Blank(); } }
        /// <summary>
        /// The class has no instance members, so it is only used through these static properties.
        /// </summary>
        internal static Bitmap topo3dmeshout { get { return Blank(); } }
    }
}
