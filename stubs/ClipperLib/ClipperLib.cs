// ClipperLib stand-in, not Angus Johnson's Clipper 6: the members ZKada calls, handing on to Clipper2
// (Clipper2Lib: Clipper64, ClipperOffset, PolyTree64, Clipper.Area/PointInPolygon/SimplifyPath).
// Clipper 6 names and conventions kept: Path = List<IntPoint>, Paths = List<List<IntPoint>>,
// Orientation true when the signed area is >= 0, PointInPolygon 0 outside / 1 inside / -1 on the boundary.
using System.Collections.Generic;
using System.Linq;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    using Path = List<IntPoint>;
    using Paths = List<List<IntPoint>>;

    public struct IntPoint
    {
        public long X;
        public long Y;
        public IntPoint(long X, long Y) { this.X = X; this.Y = Y; }
        public IntPoint(double x, double y) { X = (long)x; Y = (long)y; }
        public static bool operator ==(IntPoint a, IntPoint b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(IntPoint a, IntPoint b) => !(a == b);
        public override bool Equals(object obj) => obj is IntPoint p && p == this;
        public override int GetHashCode() => X.GetHashCode() * 31 + Y.GetHashCode();
    }

    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }
    public enum PolyType { ptSubject, ptClip }
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }
    public enum JoinType { jtSquare, jtRound, jtMiter }
    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }

    public class PolyNode
    {
        public Path Contour = new Path();
        public List<PolyNode> Childs = new List<PolyNode>();
        public bool IsHole;
        public bool IsOpen;

        // Clipper2's tree (outer/hole nesting) copied into Clipper 6 nodes.
        internal void Fill(C2.PolyPathBase from)
        {
            foreach (C2.PolyPath64 c in from)
            {
                var n = new PolyNode { IsHole = c.IsHole, Contour = Conv.ToPath(c.Polygon) };
                Childs.Add(n);
                n.Fill(c);
            }
        }
        internal int Count() => Childs.Sum(c => 1 + c.Count());
    }

    public class PolyTree : PolyNode
    {
        public int Total => Count();
        public void Clear() { Childs.Clear(); }
    }

    static class Conv
    {
        public static C2.Path64 To2(Path p) => new C2.Path64(p.Select(q => new C2.Point64(q.X, q.Y)));
        public static C2.Paths64 To2(Paths ps) => new C2.Paths64(ps.Select(To2));
        public static Path ToPath(C2.Path64 p) => p.Select(q => new IntPoint(q.X, q.Y)).ToList();
        public static void Fill(Paths to, C2.Paths64 from) { to.Clear(); to.AddRange(from.Select(ToPath)); }
        public static C2.FillRule Fill(PolyFillType f) => (C2.FillRule)(int)f; // EvenOdd, NonZero, Positive, Negative
    }

    public class ClipperBase
    {
        internal C2.Clipper64 c = new C2.Clipper64();

        public bool AddPaths(Paths ppg, PolyType polyType, bool closed)
        {
            var p = Conv.To2(ppg);
            if (!closed) c.AddOpenSubject(p);
            else if (polyType == PolyType.ptSubject) c.AddSubject(p);
            else c.AddClip(p);
            // This returns true for any non-empty list, even when every path is degenerate,
            // whereas Clipper 6 returns true only if some path was kept. An open path goes in as a
            // subject whatever polyType says, where Clipper 6 throws for an open clip path.
            return ppg.Count > 0;
        }

        public virtual void Clear() { c.Clear(); }
    }

    public class Clipper : ClipperBase
    {
        static C2.ClipType Type(ClipType t) =>
            t == ClipType.ctIntersection ? C2.ClipType.Intersection : t == ClipType.ctUnion ? C2.ClipType.Union
            : t == ClipType.ctDifference ? C2.ClipType.Difference : C2.ClipType.Xor;

        public bool Execute(ClipType clipType, Paths solution, PolyFillType FillType = PolyFillType.pftEvenOdd)
        {
            var r = new C2.Paths64();
            // Open results are dropped here, whereas Clipper 6 throws when open paths were added
            // and the solution asked for is a Paths rather than a PolyTree.
            bool ok = c.Execute(Type(clipType), Conv.Fill(FillType), r);
            Conv.Fill(solution, r);
            return ok;
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType FillType = PolyFillType.pftEvenOdd)
        {
            var t = new C2.PolyTree64();
            var open = new C2.Paths64();
            bool ok = c.Execute(Type(clipType), Conv.Fill(FillType), t, open);
            polytree.Clear();
            polytree.Fill(t);
            foreach (var o in open) polytree.Childs.Add(new PolyNode { IsOpen = true, Contour = Conv.ToPath(o) });
            return ok;
        }

        public static double Area(Path poly) => C2.Clipper.Area(Conv.To2(poly));

        public static bool Orientation(Path poly) => Area(poly) >= 0;

        public static Path CleanPolygon(Path path, double distance = 1.415)
        {
            var r = Conv.ToPath(C2.Clipper.SimplifyPath(C2.Clipper.StripDuplicates(Conv.To2(path), true), distance, true));
            if (r.Count < 3) r.Clear();
            return r;
        }

        public static Paths ClosedPathsFromPolyTree(PolyTree polytree)
        {
            var r = new Paths();
            void Add(PolyNode n) { foreach (var c in n.Childs.Where(c => !c.IsOpen)) { r.Add(c.Contour); Add(c); } }
            Add(polytree);
            return r;
        }

        public static int PointInPolygon(IntPoint pt, Path path)
        {
            var r = C2.Clipper.PointInPolygon(new C2.Point64(pt.X, pt.Y), Conv.To2(path));
            return r == C2.PointInPolygonResult.IsInside ? 1 : r == C2.PointInPolygonResult.IsOn ? -1 : 0;
        }
    }

    public class ClipperOffset
    {
        C2.ClipperOffset o;

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25) { o = new C2.ClipperOffset(miterLimit, arcTolerance); }

        public double MiterLimit { get => o.MiterLimit; set => o.MiterLimit = value; }

        static C2.JoinType Join(JoinType j) => j == JoinType.jtSquare ? C2.JoinType.Square : j == JoinType.jtRound ? C2.JoinType.Round : C2.JoinType.Miter;
        static C2.EndType End(EndType e) =>
            e == EndType.etClosedPolygon ? C2.EndType.Polygon : e == EndType.etClosedLine ? C2.EndType.Joined
            : e == EndType.etOpenButt ? C2.EndType.Butt : e == EndType.etOpenSquare ? C2.EndType.Square : C2.EndType.Round;

        public void AddPath(Path path, JoinType joinType, EndType endType) { o.AddPath(Conv.To2(path), Join(joinType), End(endType)); }
        public void AddPaths(Paths paths, JoinType joinType, EndType endType) { o.AddPaths(Conv.To2(paths), Join(joinType), End(endType)); }
        public void Clear() { o.Clear(); }

        public void Execute(ref Paths solution, double delta)
        {
            var r = new C2.Paths64();
            o.Execute(delta, r);
            Conv.Fill(solution, r);
        }

        public void Execute(ref PolyTree solution, double delta)
        {
            var t = new C2.PolyTree64();
            o.Execute(delta, t);
            solution.Clear();
            solution.Fill(t);
        }
    }
}
