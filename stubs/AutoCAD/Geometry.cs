// AutoCAD stand-in, not Autodesk's library: the Autodesk.AutoCAD.Geometry types that ZKada calls, plain maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point2d
    {
        public double X, Y;
        public Point2d(double x, double y) { X = x; Y = y; }
        public static Point2d Origin => new Point2d(0, 0);
        public double GetDistanceTo(Point2d p) => Math.Sqrt((p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y));
        public Vector2d GetVectorTo(Point2d p) => new Vector2d(p.X - X, p.Y - Y);
        /// <summary>
        /// The tolerance is fixed at 1e-10 here, while AutoCAD's == compares with the global
        /// tolerance, which callers can change.
        /// </summary>
        public static bool operator ==(Point2d a, Point2d b) => a.GetDistanceTo(b) <= 1e-10;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);
        public static Point2d operator +(Point2d a, Vector2d v) => new Point2d(a.X + v.X, a.Y + v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public override bool Equals(object o) => o is Point2d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();
        public override string ToString() => "(" + Fmt.D(X) + "," + Fmt.D(Y) + ")";
    }

    public partial struct Vector2d
    {
        public double X, Y;
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public double Angle { get { var a = Math.Atan2(Y, X); return a < 0 ? a + 2 * Math.PI : a; } }
        public static Vector2d operator *(Vector2d v, double d) => new Vector2d(v.X * d, v.Y * d);
    }

    public partial struct Point3d
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public Vector3d GetVectorTo(Point3d p) => new Vector3d(p.X - X, p.Y - Y, p.Z - Z);
        public double DistanceTo(Point3d p) => GetVectorTo(p).Length;
        public Point3d Add(Vector3d v) => new Point3d(X + v.X, Y + v.Y, Z + v.Z);
        public Point3d Subtract(Vector3d v) => new Point3d(X - v.X, Y - v.Y, Z - v.Z);
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public Point2d Convert2d() => new Point2d(X, Y);
        public static bool operator ==(Point3d a, Point3d b) => a.DistanceTo(b) <= 1e-10;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public static Point3d operator +(Point3d a, Vector3d v) => a.Add(v);
        public static Point3d operator -(Point3d a, Vector3d v) => a.Subtract(v);
        public static Vector3d operator -(Point3d a, Point3d b) => b.GetVectorTo(a);
        public override bool Equals(object o) => o is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => "(" + Fmt.D(X) + "," + Fmt.D(Y) + "," + Fmt.D(Z) + ")";
    }

    public partial struct Vector3d
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d DivideBy(double d) => new Vector3d(X / d, Y / d, Z / d);
        public Vector3d MultiplyBy(double d) => new Vector3d(X * d, Y * d, Z * d);
        public static Vector3d operator *(Vector3d v, double d) => v.MultiplyBy(d);
        public static Vector3d operator /(Vector3d v, double d) => v.DivideBy(d);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Vector3d a, Vector3d b) => (a - b).Length <= 1e-10;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public override bool Equals(object o) => o is Vector3d v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => "(" + Fmt.D(X) + "," + Fmt.D(Y) + "," + Fmt.D(Z) + ")";
    }

    /// <summary>Scaling + translation (what ZKada builds): p' = S*p + T, S a uniform/axis scale.</summary>
    public partial struct Matrix3d
    {
        /// <summary>
        /// Holds only a scale per axis and a translation, unlike AutoCAD's Matrix3d, which is a
        /// general 4x4 transform, so rotations and shears cannot be represented here.
        /// </summary>
        double sx, sy, sz, tx, ty, tz; bool set;
        double Sx => set ? sx : 1; double Sy => set ? sy : 1; double Sz => set ? sz : 1;
        public static Matrix3d Identity => Make(1, 1, 1, 0, 0, 0);
        static Matrix3d Make(double sx, double sy, double sz, double tx, double ty, double tz)
            => new Matrix3d { sx = sx, sy = sy, sz = sz, tx = tx, ty = ty, tz = tz, set = true };
        public static Matrix3d Scaling(double s, Point3d c) => Make(s, s, s, c.X - s * c.X, c.Y - s * c.Y, c.Z - s * c.Z);
        public static Matrix3d Displacement(Vector3d v) => Make(1, 1, 1, v.X, v.Y, v.Z);
        internal static Matrix3d ScaleMove(Scale3d s, Point3d p) => Make(s.X, s.Y, s.Z, p.X, p.Y, p.Z);
        internal Point3d Apply(Point3d p) => new Point3d(Sx * p.X + tx, Sy * p.Y + ty, Sz * p.Z + tz);
        internal double Scale => Sx;
        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
            => Make(a.Sx * b.Sx, a.Sy * b.Sy, a.Sz * b.Sz, a.Sx * b.tx + a.tx, a.Sy * b.ty + a.ty, a.Sz * b.tz + a.tz);
    }

    public partial struct Scale3d
    {
        public double X, Y, Z;
        public Scale3d(double f) { X = Y = Z = f; }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public override string ToString() => "(" + Fmt.D(X) + "," + Fmt.D(Y) + "," + Fmt.D(Z) + ")";
    }

    public abstract partial class Curve2d
    {
        public abstract Point2d StartPoint { get; }
        public abstract Point2d EndPoint { get; }
    }

    public partial class LineSegment2d : Curve2d
    {
        readonly Point2d p1, p2;
        public LineSegment2d(Point2d point1, Point2d point2) { p1 = point1; p2 = point2; }
        public override Point2d StartPoint => p1;
        public override Point2d EndPoint => p2;
        public double Length => p1.GetDistanceTo(p2);
        public Point2d EvaluatePoint(double t) => new Point2d(p1.X + (p2.X - p1.X) * t, p1.Y + (p2.Y - p1.Y) * t);
        public double GetParameterOf(Point2d p)
        {
            var d = p1.GetVectorTo(p2); var l2 = d.X * d.X + d.Y * d.Y;
            return l2 == 0 ? 0 : ((p.X - p1.X) * d.X + (p.Y - p1.Y) * d.Y) / l2;
        }
    }

    /// <summary>Arc from start to end with bulge = tan(angle/4), counter-clockwise when bulge &gt; 0.</summary>
    public partial class CircularArc2d : Curve2d
    {
        readonly Point2d s, e; readonly double b;
        /// <summary>
        /// bulgeFlag is ignored here, and bulge is always read as the tangent of a quarter of the
        /// included angle, while in AutoCAD the flag selects how bulge is read.
        /// </summary>
        public CircularArc2d(Point2d startPoint, Point2d endPoint, double bulge, bool bulgeFlag) { s = startPoint; e = endPoint; b = bulge; }
        public override Point2d StartPoint => s;
        public override Point2d EndPoint => e;
        public double Bulge => b;
        public bool IsClockWise => b < 0;
        public double Radius { get { var c = s.GetDistanceTo(e); return c * (1 + b * b) / (4 * Math.Abs(b)); } }
        public Point2d Center
        {
            get
            {
                var mx = (s.X + e.X) / 2; var my = (s.Y + e.Y) / 2;
                var dx = e.X - s.X; var dy = e.Y - s.Y;
                var k = (1 - b * b) / (4 * b); // offset of the centre from the chord midpoint, along the left normal
                return new Point2d(mx - dy * k, my + dx * k);
            }
        }
        /// <summary>Included angle of the arc (radians).</summary>
        public double IncludedAngle => 4 * Math.Atan(Math.Abs(b));
        public double Length => Radius * IncludedAngle;
    }

    public partial class Curve2dCollection : IEnumerable<Curve2d>
    {
        readonly List<Curve2d> list = new List<Curve2d>();
        public int Count => list.Count;
        public Curve2d this[int i] => list[i];
        public void Add(Curve2d c) => list.Add(c);
        public IEnumerator<Curve2d> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public partial class IntegerCollection : List<int>
    {
        public IntegerCollection() { }
        public IntegerCollection(int[] values) : base(values) { }
    }

    internal static class Fmt
    {
        internal static string D(double d) => d.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
    }
}
