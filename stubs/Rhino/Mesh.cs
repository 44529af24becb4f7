// Stand-in for the host (RhinoCommon): Mesh and its vertex, face, normal, colour and texture-coordinate lists (Rhino.Geometry), with the members project code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>Base of the geometry classes.</summary>
    [Serializable]
    public abstract class GeometryBase
    {
        public abstract BoundingBox GetBoundingBox(bool accurate);
    }

    /// <summary>A triangle (C == D) or quad face by vertex indices.</summary>
    [Serializable]
    public struct MeshFace : IEquatable<MeshFace>
    {
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public bool IsTriangle => C == D;
        public bool IsQuad => C != D;
        /// <summary>The same face with the opposite orientation.</summary>
        public MeshFace Flip() => IsTriangle ? new MeshFace(A, C, B) : new MeshFace(A, D, C, B);
        public static bool operator ==(MeshFace x, MeshFace y) => x.A == y.A && x.B == y.B && x.C == y.C && x.D == y.D;
        public static bool operator !=(MeshFace x, MeshFace y) => !(x == y);
        public bool Equals(MeshFace o) => this == o;
        public override bool Equals(object o) => o is MeshFace f && this == f;
        public override int GetHashCode() => A ^ (B << 8) ^ (C << 16) ^ (D << 24);
        public override string ToString() => IsTriangle ? $"T({A}, {B}, {C})" : $"Q({A}, {B}, {C}, {D})";
    }

    [Serializable]
    public class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList(this); Faces = new MeshFaceList(this);
            Normals = new MeshVertexNormalList(this); FaceNormals = new MeshFaceNormalList(this);
            VertexColors = new MeshVertexColorList(); TextureCoordinates = new MeshTextureCoordinateList(this);
        }
        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }
        public MeshVertexNormalList Normals { get; }
        public MeshFaceNormalList FaceNormals { get; }
        public MeshVertexColorList VertexColors { get; }
        public MeshTextureCoordinateList TextureCoordinates { get; }

        public Mesh DuplicateMesh()
        {
            var m = new Mesh();
            m.Vertices.L.AddRange(Vertices.L); m.Faces.L.AddRange(Faces.L);
            m.Normals.L.AddRange(Normals.L); m.FaceNormals.L.AddRange(FaceNormals.L);
            m.VertexColors.L.AddRange(VertexColors.L); m.TextureCoordinates.L.AddRange(TextureCoordinates.L);
            return m;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var b = BoundingBox.Empty;
            foreach (var v in Vertices.L) b.Union(v);
            return b;
        }

        /// <summary>Adds the vertices and faces of another mesh; per-vertex data is kept where both meshes have it.</summary>
        public void Append(Mesh other)
        {
            if (other == null) return;
            if (ReferenceEquals(other, this)) { Append(other.DuplicateMesh()); return; }
            int nv = Vertices.Count, nf = Faces.Count;
            bool keep(int mine, int mineOf, int theirs, int theirsOf) => mine == mineOf && theirs == theirsOf && theirs > 0;
            bool kn = keep(Normals.Count, nv, other.Normals.Count, other.Vertices.Count);
            bool kc = keep(VertexColors.Count, nv, other.VertexColors.Count, other.Vertices.Count);
            bool kt = keep(TextureCoordinates.Count, nv, other.TextureCoordinates.Count, other.Vertices.Count);
            bool kf = keep(FaceNormals.Count, nf, other.FaceNormals.Count, other.Faces.Count);
            Vertices.L.AddRange(other.Vertices.L);
            foreach (var f in other.Faces.L) Faces.L.Add(new MeshFace(f.A + nv, f.B + nv, f.C + nv, f.D + nv));
            if (kn) Normals.L.AddRange(other.Normals.L); else Normals.L.Clear();
            if (kc) VertexColors.L.AddRange(other.VertexColors.L); else VertexColors.L.Clear();
            if (kt) TextureCoordinates.L.AddRange(other.TextureCoordinates.L); else TextureCoordinates.L.Clear();
            if (kf) FaceNormals.L.AddRange(other.FaceNormals.L); else FaceNormals.L.Clear();
        }

        /// <summary>Index of the topology vertex (coincident vertices share one) for each vertex.</summary>
        internal int[] TopologyIndex()
        {
            var map = new Dictionary<Point3f, int>();
            var t = new int[Vertices.Count];
            for (int i = 0; i < t.Length; i++)
            {
                if (!map.TryGetValue(Vertices.L[i], out int k)) { k = map.Count; map.Add(Vertices.L[i], k); }
                t[i] = k;
            }
            return t;
        }

        internal static IEnumerable<(int, int)> FaceEdges(MeshFace f)
        {
            yield return (f.A, f.B); yield return (f.B, f.C);
            if (f.IsQuad) { yield return (f.C, f.D); yield return (f.D, f.A); }
            else yield return (f.C, f.A);
        }
        /// <summary>An edge between two topology vertices, the same either way round.</summary>
        static (int, int) EdgeKey(int p, int q) => p < q ? (p, q) : (q, p);

        /// <summary>For each vertex, true when it lies on a naked edge (an edge used by one face only).</summary>
        public bool[] GetNakedEdgePointStatus()
        {
            var top = TopologyIndex();
            var count = new Dictionary<(int, int), int>();
            foreach (var f in Faces.L)
                foreach (var (a, b) in FaceEdges(f))
                {
                    var key = EdgeKey(top[a], top[b]);
                    count.TryGetValue(key, out int c); count[key] = c + 1;
                }
            var nakedTop = new HashSet<int>();
            foreach (var kv in count) if (kv.Value == 1) { nakedTop.Add(kv.Key.Item1); nakedTop.Add(kv.Key.Item2); }
            var r = new bool[Vertices.Count];
            for (int i = 0; i < r.Length; i++) r[i] = nakedTop.Contains(top[i]);
            return r;
        }

        /// <summary>Flips faces so that neighbours across each shared edge agree with the first face of their piece; returns the number flipped.</summary>
        public int UnifyNormals()
        {
            var top = TopologyIndex();
            int nf = Faces.Count;
            var edgeFaces = new Dictionary<(int, int), List<int>>();
            for (int i = 0; i < nf; i++)
                foreach (var (a, b) in FaceEdges(Faces.L[i]))
                {
                    var key = EdgeKey(top[a], top[b]);
                    if (!edgeFaces.TryGetValue(key, out var l)) edgeFaces[key] = l = new List<int>();
                    l.Add(i);
                }
            var done = new bool[nf]; int flipped = 0;
            var queue = new Queue<int>();
            for (int s = 0; s < nf; s++)
            {
                if (done[s]) continue;
                done[s] = true; queue.Enqueue(s);
                while (queue.Count > 0)
                {
                    int i = queue.Dequeue();
                    foreach (var (a, b) in FaceEdges(Faces.L[i]))
                    {
                        int p = top[a], q = top[b];
                        var l = edgeFaces[EdgeKey(p, q)];
                        if (l.Count != 2) continue;
                        int j = l[0] == i ? l[1] : l[0];
                        if (done[j]) continue;
                        bool same = false; // neighbour runs the shared edge in the same direction: opposite orientation
                        foreach (var (c, d) in FaceEdges(Faces.L[j])) if (top[c] == p && top[d] == q) same = true;
                        if (same)
                        {
                            Faces.L[j] = Faces.L[j].Flip(); flipped++;
                            if (j < FaceNormals.Count) FaceNormals.L[j] = -FaceNormals.L[j];
                        }
                        done[j] = true; queue.Enqueue(j);
                    }
                }
            }
            if (flipped > 0 && Normals.Count == Vertices.Count) Normals.ComputeNormals();
            return flipped;
        }

        /// <summary>Unit normal of a face (quads: cross product of the diagonals); zero if degenerate.</summary>
        internal Vector3d FaceNormal(MeshFace f)
        {
            Point3d a = Vertices.L[f.A], b = Vertices.L[f.B], c = Vertices.L[f.C], d = Vertices.L[f.D];
            var n = f.IsQuad ? Vector3d.CrossProduct(c - a, d - b) : Vector3d.CrossProduct(b - a, c - a);
            if (!n.Unitize()) n = Vector3d.Zero;
            return n;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    /// <summary>What the mesh's lists share: their items in L, read and set by index, cleared and enumerated.</summary>
    public abstract class MeshList<T> : IEnumerable<T>
    {
        internal readonly List<T> L = new List<T>();
        public T this[int index] { get => L[index]; set => L[index] = value; }
        public void Clear() => L.Clear();
        public IEnumerator<T> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => L.GetEnumerator();
    }

    public class MeshVertexList : MeshList<Point3f>
    {
        readonly Mesh m;
        internal MeshVertexList(Mesh mesh) { m = mesh; }
        /// <summary>Setting a larger count adds vertices at the origin; a smaller one drops the last vertices.</summary>
        public int Count
        {
            get => L.Count;
            set { if (value < L.Count) L.RemoveRange(value, L.Count - value); else while (L.Count < value) L.Add(new Point3f()); }
        }
        public int Add(float x, float y, float z) { L.Add(new Point3f(x, y, z)); return L.Count - 1; }
        public int Add(double x, double y, double z) => Add((float)x, (float)y, (float)z);
        public int Add(Point3d vertex) => Add(vertex.X, vertex.Y, vertex.Z);
        public bool SetVertex(int index, Point3d vertex) => SetVertex(index, (Point3f)vertex);
        /// <summary>Sets a vertex; index == Count appends.</summary>
        public bool SetVertex(int index, Point3f vertex)
        {
            if (index < 0 || index > L.Count) return false;
            if (index == L.Count) L.Add(vertex); else L[index] = vertex;
            return true;
        }
        public Point3d Point3dAt(int index) => L[index];
        public Point3d[] ToPoint3dArray() { var a = new Point3d[L.Count]; for (int i = 0; i < a.Length; i++) a[i] = L[i]; return a; }
        /// <summary>Merges vertices at the same location (and, unless ignored, with equal normals / colours and texture coordinates); faces are renumbered.</summary>
        public bool CombineIdentical(bool ignoreNormals, bool ignoreAdditional)
        {
            int n = L.Count;
            bool hn = !ignoreNormals && m.Normals.Count == n, hc = !ignoreAdditional && m.VertexColors.Count == n, ht = !ignoreAdditional && m.TextureCoordinates.Count == n;
            var map = new Dictionary<(Point3f, Vector3f, int, Point2f), int>();
            var remap = new int[n]; var keep = new List<int>();
            for (int i = 0; i < n; i++)
            {
                var key = (L[i], hn ? m.Normals.L[i] : default(Vector3f), hc ? m.VertexColors.L[i].ToArgb() : 0, ht ? m.TextureCoordinates.L[i] : default(Point2f));
                if (!map.TryGetValue(key, out int k)) { k = keep.Count; map.Add(key, k); keep.Add(i); }
                remap[i] = k;
            }
            // Returns true even when no vertex was merged, unlike RhinoCommon, which returns true
            // only when the mesh changed.
            if (keep.Count == n) return true;
            List<T> pick<T>(List<T> src) { var r = new List<T>(keep.Count); foreach (int i in keep) r.Add(src[i]); return r; }
            void replace<T>(List<T> list) { if (list.Count == n) { var r = pick(list); list.Clear(); list.AddRange(r); } else list.Clear(); }
            replace(L); replace(m.Normals.L); replace(m.VertexColors.L); replace(m.TextureCoordinates.L);
            var faces = m.Faces.L;
            for (int i = 0; i < faces.Count; i++)
            {
                var f = faces[i];
                faces[i] = new MeshFace(remap[f.A], remap[f.B], remap[f.C], remap[f.D]);
            }
            return true;
        }
    }

    public class MeshFaceList : MeshList<MeshFace>
    {
        readonly Mesh m;
        internal MeshFaceList(Mesh mesh) { m = mesh; }
        /// <summary>Setting a larger count adds faces (0,0,0); a smaller one drops the last faces.</summary>
        public int Count
        {
            get => L.Count;
            set { if (value < L.Count) L.RemoveRange(value, L.Count - value); else while (L.Count < value) L.Add(new MeshFace()); }
        }
        public int AddFace(int vertex1, int vertex2, int vertex3) => AddFace(new MeshFace(vertex1, vertex2, vertex3));
        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) => AddFace(new MeshFace(vertex1, vertex2, vertex3, vertex4));
        public int AddFace(MeshFace face) { L.Add(face); return L.Count - 1; }
        public MeshFace GetFace(int index) => L[index];
        public bool SetFace(int index, int vertex1, int vertex2, int vertex3, int vertex4) => SetFace(index, new MeshFace(vertex1, vertex2, vertex3, vertex4));
        /// <summary>Sets a face; index == Count appends.</summary>
        public bool SetFace(int index, MeshFace face)
        {
            if (index < 0 || index > L.Count) return false;
            if (index == L.Count) L.Add(face); else L[index] = face;
            return true;
        }
        /// <summary>Splits each quad along its shorter diagonal: the face keeps the first triangle, the second is appended at the end.</summary>
        public bool ConvertQuadsToTriangles()
        {
            int n = L.Count; var v = m.Vertices.L;
            bool fn = m.FaceNormals.Count == n;
            for (int i = 0; i < n; i++)
            {
                var f = L[i];
                if (!f.IsQuad) continue;
                double ac = ((Point3d)v[f.A]).DistanceToSquared(v[f.C]), bd = ((Point3d)v[f.B]).DistanceToSquared(v[f.D]);
                if (bd < ac) { L[i] = new MeshFace(f.A, f.B, f.D); L.Add(new MeshFace(f.B, f.C, f.D)); }
                else { L[i] = new MeshFace(f.A, f.B, f.C); L.Add(new MeshFace(f.A, f.C, f.D)); }
                if (fn) m.FaceNormals.L.Add(m.FaceNormals.L[i]);
            }
            if (!fn) m.FaceNormals.L.Clear();
            return true;
        }
    }

    public class MeshVertexNormalList : MeshList<Vector3f>
    {
        readonly Mesh m;
        internal MeshVertexNormalList(Mesh mesh) { m = mesh; }
        public int Count => L.Count;
        /// <summary>Vertex normals: the normalised sum of the unit normals of the faces using each vertex (face normals are recomputed too).</summary>
        public bool ComputeNormals()
        {
            m.FaceNormals.ComputeFaceNormals();
            var acc = new Vector3d[m.Vertices.Count];
            for (int i = 0; i < m.Faces.Count; i++)
            {
                var f = m.Faces.L[i]; Vector3d n = m.FaceNormals.L[i];
                acc[f.A] += n; acc[f.B] += n; acc[f.C] += n; if (f.IsQuad) acc[f.D] += n;
            }
            L.Clear();
            foreach (var a in acc) { var n = a; n.Unitize(); L.Add((Vector3f)n); }
            return true;
        }
    }

    public class MeshFaceNormalList : MeshList<Vector3f>
    {
        readonly Mesh m;
        internal MeshFaceNormalList(Mesh mesh) { m = mesh; }
        public int Count => L.Count;
        /// <summary>One unit normal per face (quads: cross product of the diagonals).</summary>
        public bool ComputeFaceNormals()
        {
            L.Clear();
            foreach (var f in m.Faces.L) L.Add((Vector3f)m.FaceNormal(f));
            return true;
        }
    }

    public class MeshVertexColorList : MeshList<Color>
    {
        public int Count => L.Count;
        public int Add(Color color) { L.Add(color); return L.Count - 1; }
    }

    public class MeshTextureCoordinateList : MeshList<Point2f>
    {
        readonly Mesh m;
        internal MeshTextureCoordinateList(Mesh mesh) { m = mesh; }
        public int Count => L.Count;
        public int Add(float s, float t) { L.Add(new Point2f(s, t)); return L.Count - 1; }
        public int Add(double s, double t) => Add((float)s, (float)t);
        public bool SetTextureCoordinate(int index, double s, double t) => SetTextureCoordinate(index, new Point2f(s, t));
        /// <summary>Sets one coordinate; on a mesh with fewer coordinates than vertices the list is first filled with (0,0) up to the vertex count.</summary>
        public bool SetTextureCoordinate(int index, Point2f tc)
        {
            if (index < 0 || index >= Math.Max(L.Count, m.Vertices.Count)) return false;
            while (L.Count <= index) L.Add(new Point2f(0f, 0f));
            L[index] = tc; return true;
        }
    }
}
