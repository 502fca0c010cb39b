// AutoCAD stand-in, not Autodesk's library: entities (Entity, curves, texts, blocks and attributes, hatches, tables,
// dimensions) with their data and the geometry the callers read (length, area, extents).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
        internal static Extents3d Of(IEnumerable<Point3d> pts)
        {
            var l = pts.ToList();
            if (l.Count == 0) throw new AcException("eInvalidExtents");
            return new Extents3d(new Point3d(l.Min(p => p.X), l.Min(p => p.Y), l.Min(p => p.Z)), new Point3d(l.Max(p => p.X), l.Max(p => p.Y), l.Max(p => p.Z)));
        }
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    public partial class Entity : DBObject
    {
        string layer = "0", linetype = "ByLayer";
        public string Layer { get => layer; set => layer = Resolve(db => db.LayerTable, value); }
        public string Linetype { get => linetype; set => linetype = Resolve(db => db.LinetypeTable, value); }
        public double LinetypeScale { get; set; } = 1;
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public int ColorIndex { get => Color.ColorIndex; set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public Transparency Transparency { get; set; } = new Transparency(TransparencyMethod.ByLayer);
        public bool Visible { get; set; } = true;
        Database Db => Database ?? Database.Working;

        // A layer or linetype must exist in the drawing, as in AutoCAD (eKeyNotFound); the record's own spelling is kept.
        string Resolve(Func<Database, SymbolTable> table, string name)
        {
            var db = Db;
            if (db == null) return name;
            var t = table(db);
            if (!t.Has(name)) throw new AcException("eKeyNotFound");
            return ((SymbolTableRecord)t[name].Obj).Name;
        }

        /// <summary>The current layer, colour, linetype, lineweight, linetype scale and transparency of the database.</summary>
        public void SetDatabaseDefaults() => SetDatabaseDefaults(Db);
        public void SetDatabaseDefaults(Database db)
        {
            layer = db.LayerTable.NameOf(db.Clayer);
            linetype = db.LinetypeTable.NameOf(db.Celtype);
            Color = db.Cecolor;
            LineWeight = db.Celweight;
            LinetypeScale = db.Celtscale;
            Transparency = db.Cetransparency;
        }

        /// <summary>Moves/scales the entity (the stand-in's matrices are scaling and displacement).</summary>
        public virtual void TransformBy(Matrix3d transform) { }
        internal virtual IEnumerable<Point3d> ExtentPoints() => Enumerable.Empty<Point3d>();
        public Extents3d GeometricExtents => Extents3d.Of(ExtentPoints());
        public Extents3d? Bounds { get { var p = ExtentPoints().ToList(); return p.Count == 0 ? (Extents3d?)null : Extents3d.Of(p); } }
        /// <summary>What LIST shows of the entity's own data, one line each.</summary>
        internal virtual IEnumerable<string> ListData() { yield break; }
        internal static string F(double d) => d.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
    }

    public abstract partial class Curve : Entity
    {
        public virtual Point3d StartPoint { get; set; }
        public virtual Point3d EndPoint { get; set; }
        public virtual bool Closed { get; set; }
        public virtual double Area => 0;
        /// <summary>
        /// Every curve that does not override this, Circle among them, throws here; AutoCAD returns
        /// a point on a circle for any distance within its circumference.
        /// </summary>
        public virtual Point3d GetPointAtDist(double value) => throw new AcException("eInvalidInput");
        public virtual void ReverseCurve() { var s = StartPoint; StartPoint = EndPoint; EndPoint = s; }
    }

    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }

    public partial struct BulgeVertex
    {
        public BulgeVertex(Point2d vertex, double bulge) { Vertex = vertex; Bulge = bulge; }
        public Point2d Vertex { get; set; }
        public double Bulge { get; set; }
    }

    public partial class BulgeVertexCollection : IEnumerable<BulgeVertex>
    {
        internal readonly List<BulgeVertex> List = new List<BulgeVertex>();
        public int Count => List.Count;
        public BulgeVertex this[int i] { get => List[i]; set => List[i] = value; }
        public void Add(BulgeVertex value) => List.Add(value);
        public IEnumerator<BulgeVertex> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
    }

    /// <summary>Lightweight polyline: 2d vertices with bulge and widths.</summary>
    public partial class Polyline : Curve
    {
        internal struct V { public Point2d P; public double B, Sw, Ew; }
        internal List<V> Vs = new List<V>();
        bool closed;
        public Polyline() { }
        public int NumberOfVertices => Vs.Count;
        public override bool Closed { get => closed; set => closed = value; }
        public bool Plinegen { get; set; }
        public double Elevation { get; set; }
        public double Thickness { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double ConstantWidth
        {
            get => Vs.Count == 0 ? 0 : Vs[0].Sw;
            set { for (int i = 0; i < Vs.Count; i++) { var v = Vs[i]; v.Sw = v.Ew = value; Vs[i] = v; } }
        }
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
            => Vs.Insert(index, new V { P = pt, B = bulge, Sw = startWidth, Ew = endWidth });
        public void RemoveVertexAt(int index) => Vs.RemoveAt(index);
        public Point2d GetPoint2dAt(int value) => Vs[value].P;
        public Point3d GetPoint3dAt(int value) => new Point3d(Vs[value].P.X, Vs[value].P.Y, Elevation);
        public void SetPointAt(int index, Point2d pt) { var v = Vs[index]; v.P = pt; Vs[index] = v; }
        public double GetBulgeAt(int index) => Vs[index].B;
        public void SetBulgeAt(int index, double bulge) { var v = Vs[index]; v.B = bulge; Vs[index] = v; }
        public double GetStartWidthAt(int index) => Vs[index].Sw;
        public double GetEndWidthAt(int index) => Vs[index].Ew;
        int Segments => Vs.Count < 2 ? 0 : closed ? Vs.Count : Vs.Count - 1;
        Point2d Next(int i) => Vs[(i + 1) % Vs.Count].P;

        public SegmentType GetSegmentType(int index)
        {
            if (Vs.Count == 1 && index == 0) return SegmentType.Point;
            if (index < 0 || index >= Segments) return SegmentType.Empty;
            if (Vs[index].P == Next(index)) return SegmentType.Coincident;
            return Vs[index].B == 0 ? SegmentType.Line : SegmentType.Arc;
        }
        public CircularArc2d GetArcSegment2dAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc) throw new AcException("eInvalidInput");
            return new CircularArc2d(Vs[index].P, Next(index), Vs[index].B, false);
        }
        double SegLength(int i) => Vs[i].B == 0 ? Vs[i].P.GetDistanceTo(Next(i)) : new CircularArc2d(Vs[i].P, Next(i), Vs[i].B, false).Length;
        public double Length { get { double s = 0; for (int i = 0; i < Segments; i++) s += SegLength(i); return s; } }

        /// <summary>Area enclosed (as if closed), arcs included; positive like AutoCAD.</summary>
        public override double Area
        {
            get
            {
                if (Vs.Count < 2) return 0;
                double a = 0;
                for (int i = 0; i < Vs.Count; i++)
                {
                    var p = Vs[i].P; var q = Next(i);
                    a += (p.X * q.Y - q.X * p.Y) / 2;
                    if (Vs[i].B != 0 && (closed || i < Vs.Count - 1))
                    {
                        var arc = new CircularArc2d(p, q, Vs[i].B, false);
                        var th = arc.IncludedAngle; var r = arc.Radius;
                        a += Math.Sign(Vs[i].B) * r * r * (th - Math.Sin(th)) / 2;
                    }
                }
                return Math.Abs(a);
            }
        }
        public override Point3d StartPoint { get => Vs.Count == 0 ? Point3d.Origin : GetPoint3dAt(0); set => SetPointAt(0, value.Convert2d()); }
        public override Point3d EndPoint
        {
            get => Vs.Count == 0 ? Point3d.Origin : closed ? GetPoint3dAt(0) : GetPoint3dAt(Vs.Count - 1);
            set => SetPointAt(closed ? 0 : Vs.Count - 1, value.Convert2d());
        }
        public override Point3d GetPointAtDist(double value)
        {
            if (value < -1e-9 || value > Length + 1e-9) throw new AcException("eInvalidInput");
            for (int i = 0; i < Segments; i++)
            {
                var l = SegLength(i);
                if (value <= l || i == Segments - 1)
                {
                    var t = l == 0 ? 0 : Math.Min(1, value / l);
                    Point2d r;
                    if (Vs[i].B == 0) r = new LineSegment2d(Vs[i].P, Next(i)).EvaluatePoint(t);
                    else
                    {
                        var arc = new CircularArc2d(Vs[i].P, Next(i), Vs[i].B, false);
                        var c = arc.Center; var a0 = c.GetVectorTo(Vs[i].P).Angle; var a = a0 + Math.Sign(Vs[i].B) * arc.IncludedAngle * t;
                        r = new Point2d(c.X + arc.Radius * Math.Cos(a), c.Y + arc.Radius * Math.Sin(a));
                    }
                    return new Point3d(r.X, r.Y, Elevation);
                }
                value -= l;
            }
            return StartPoint;
        }
        public override void ReverseCurve()
        {
            int n = Vs.Count; if (n < 2) return;
            var o = Vs; var r = new List<V>();
            for (int i = 0; i < n; i++)
            {
                int s = i < n - 1 ? n - 2 - i : n - 1; // old segment run backwards by the new segment i
                r.Add(new V { P = o[n - 1 - i].P, B = -o[s].B, Sw = o[s].Ew, Ew = o[s].Sw });
            }
            Vs = r;
        }
        /// <summary>
        /// The transferId argument is ignored and only vertices, closure, layer and elevation are
        /// carried over; in AutoCAD a true value lets the new entity take over this one's ObjectId,
        /// and the other entity properties are kept.
        /// </summary>
        public Polyline2d ConvertTo(bool transferId) => new Polyline2d { Vs = new List<V>(Vs), Closed = closed, Layer = Layer, Elevation = Elevation };
        /// <summary>
        /// transferId is ignored here as well, and any entity other than a Polyline2d fails with an
        /// InvalidCastException from the cast rather than an AutoCAD error status.
        /// </summary>
        public void ConvertFrom(Entity entity, bool transferId)
        {
            var p = (Polyline2d)entity;
            Vs = new List<V>(p.Vs); closed = p.Closed; Elevation = p.Elevation;
        }
        public override DBObject Clone() { var c = (Polyline)base.Clone(); c.Vs = new List<V>(Vs); return c; }
        public override void TransformBy(Matrix3d m)
        {
            // Each point is pushed through with z forced to 0 and only its x and y kept, so a
            // displacement along Z never changes Elevation, and Normal is left alone; in AutoCAD
            // moving a polyline along its normal changes its elevation.
            for (int i = 0; i < Vs.Count; i++) { var v = Vs[i]; var p = m.Apply(new Point3d(v.P.X, v.P.Y, 0)); v.P = p.Convert2d(); v.Sw *= m.Scale; v.Ew *= m.Scale; Vs[i] = v; }
        }
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            for (int i = 0; i < Vs.Count; i++)
            {
                yield return GetPoint3dAt(i);
                if (Vs[i].B != 0 && i < Segments)
                {   // the arc's extreme points that lie on it
                    var arc = new CircularArc2d(Vs[i].P, Next(i), Vs[i].B, false);
                    var c = arc.Center; var a0 = c.GetVectorTo(Vs[i].P).Angle; var th = arc.IncludedAngle;
                    for (int k = 0; k < 4; k++)
                    {
                        var a = k * Math.PI / 2;
                        var d = Vs[i].B > 0 ? a - a0 : a0 - a;
                        d = ((d % (2 * Math.PI)) + 2 * Math.PI) % (2 * Math.PI);
                        if (d <= th) yield return new Point3d(c.X + arc.Radius * Math.Cos(a), c.Y + arc.Radius * Math.Sin(a), Elevation);
                    }
                }
            }
        }
        internal override IEnumerable<string> ListData()
        {
            yield return (closed ? "Closed" : "Open") + (Plinegen ? " plinegen" : "") + ", constant width " + F(ConstantWidth) + ", area " + F(Area) + ", length " + F(Length);
            foreach (var v in Vs) yield return "  at point X=" + F(v.P.X) + " Y=" + F(v.P.Y) + (v.B != 0 ? " bulge " + F(v.B) : "") + (v.Sw != 0 || v.Ew != 0 ? " width " + F(v.Sw) + "/" + F(v.Ew) : "");
        }
        internal override RXClass GetRXClass() => new RXClass("AcDbPolyline", "LWPOLYLINE");
    }

    /// <summary>2d polyline (what Polyline.ConvertTo gives) with CurveFit: each segment becomes two tangent arcs.</summary>
    public partial class Polyline2d : Curve
    {
        internal List<Polyline.V> Vs = new List<Polyline.V>();
        public double Elevation { get; set; }
        public void CurveFit()
        {
            int n = Vs.Count; if (n < 3) return;
            Vector2d Tan(int i)
            {
                int a = i - 1, b = i + 1;
                if (Closed) { a = (a + n) % n; b %= n; } else { a = Math.Max(a, 0); b = Math.Min(b, n - 1); }
                var d = Vs[a].P.GetVectorTo(Vs[b].P); return d * (1 / d.Length);
            }
            var r = new List<Polyline.V>();
            int segs = Closed ? n : n - 1;
            for (int i = 0; i < segs; i++)
            {
                var p0 = Vs[i].P; var p1 = Vs[(i + 1) % n].P;
                var t0 = Tan(i); var t1 = Tan((i + 1) % n);
                // biarc with equal tangent lengths; joint point m
                var v = p0.GetVectorTo(p1); var ts = new Vector2d(t0.X + t1.X, t0.Y + t1.Y);
                double a = 2 * (1 - (t0.X * t1.X + t0.Y * t1.Y)), b = 2 * (v.X * ts.X + v.Y * ts.Y), c = -(v.X * v.X + v.Y * v.Y);
                double d = Math.Abs(a) < 1e-12 ? -c / b : (-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
                var q0 = p0 + t0 * d; var q1 = p1 + t1 * -d;
                var m = new Point2d((q0.X + q1.X) / 2, (q0.Y + q1.Y) / 2);
                r.Add(new Polyline.V { P = p0, B = BulgeOf(p0, m, t0) });
                r.Add(new Polyline.V { P = m, B = BulgeOf(m, p1, q0.GetVectorTo(q1)) });
            }
            if (!Closed) r.Add(Vs[n - 1]);
            Vs = r;
        }
        // bulge of the arc from a to b that leaves a along tangent t
        static double BulgeOf(Point2d a, Point2d b, Vector2d t)
        {
            var ch = a.GetVectorTo(b);
            var ang = Math.Atan2(t.X * ch.Y - t.Y * ch.X, t.X * ch.X + t.Y * ch.Y); // chord turn from the tangent = half the arc angle
            return Math.Tan(ang / 2);
        }
        internal override RXClass GetRXClass() => new RXClass("AcDb2dPolyline", "POLYLINE");
    }

    public partial class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public double Length => StartPoint.DistanceTo(EndPoint);
        /// <summary>
        /// No range check in this stub, so a distance beyond the line's length gives a point on its
        /// extension and a zero-length line divides by zero; AutoCAD throws eInvalidInput for a
        /// distance off the curve.
        /// </summary>
        public override Point3d GetPointAtDist(double d) => StartPoint + StartPoint.GetVectorTo(EndPoint) * (d / Length);
        public override void TransformBy(Matrix3d m) { StartPoint = m.Apply(StartPoint); EndPoint = m.Apply(EndPoint); }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { StartPoint, EndPoint };
        internal override IEnumerable<string> ListData() { yield return "from point " + StartPoint + " to point " + EndPoint + ", length " + F(Length); }
        internal override RXClass GetRXClass() => new RXClass("AcDbLine", "LINE");
    }

    public partial class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override bool Closed => true;
        public override double Area => Math.PI * Radius * Radius;
        public override Point3d StartPoint => Center + new Vector3d(Radius, 0, 0);
        public override Point3d EndPoint => StartPoint;
        public override void TransformBy(Matrix3d m) { Center = m.Apply(Center); Radius *= m.Scale; }
        /// <summary>
        /// An axis-aligned box in the XY plane that ignores Normal; for a circle whose normal is
        /// not the Z axis, AutoCAD's extents differ.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Center - new Vector3d(Radius, Radius, 0), Center + new Vector3d(Radius, Radius, 0) };
        internal override IEnumerable<string> ListData() { yield return "center point " + Center + ", radius " + F(Radius); }
        internal override RXClass GetRXClass() => new RXClass("AcDbCircle", "CIRCLE");
    }

    public partial class DBPoint : Entity
    {
        public DBPoint() { }
        public DBPoint(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
        public override void TransformBy(Matrix3d m) => Position = m.Apply(Position);
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position };
        internal override IEnumerable<string> ListData() { yield return "at point " + Position; }
        internal override RXClass GetRXClass() => new RXClass("AcDbPoint", "POINT");
    }

    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8,
        BottomRight = 9, BaseLeft = 10, BaseCenter = 11, BaseRight = 12, BaseAlign = 13, BottomAlign = 14, MiddleAlign = 15,
        TopAlign = 16, BaseFit = 17, BottomFit = 18, MiddleFit = 19, TopFit = 20, BaseMid = 21, BottomMid = 22, MiddleMid = 23, TopMid = 24
    }

    public partial class DBText : Entity
    {
        public DBText() { }
        public string TextString { get; set; } = "";
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Height { get; set; } = 0.2;
        public AttachmentPoint Justify { get; set; } = AttachmentPoint.BaseLeft;
        public double Oblique { get; set; }
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1;
        public ObjectId TextStyleId { get; set; }
        public override void TransformBy(Matrix3d m) { Position = m.Apply(Position); AlignmentPoint = m.Apply(AlignmentPoint); Height *= m.Scale; }
        internal override IEnumerable<Point3d> ExtentPoints()
            => new[] { Position, Position + new Vector3d(Height * WidthFactor * 0.8 * Math.Max(1, TextString.Length), Height, 0) };
        internal override IEnumerable<string> ListData() { yield return "text \"" + TextString + "\" at " + Position + " height " + F(Height) + " justify " + Justify; }
        internal override RXClass GetRXClass() => new RXClass("AcDbText", "TEXT");
    }

    public partial class MText : Entity
    {
        public MText() { }
        public string Contents { get; set; } = "";
        public Point3d Location { get; set; }
        public double TextHeight { get; set; } = 0.2;
        public double Width { get; set; }
        public double Rotation { get; set; }
        public ObjectId TextStyleId { get; set; }
        public override void TransformBy(Matrix3d m) { Location = m.Apply(Location); TextHeight *= m.Scale; Width *= m.Scale; }
        /// <summary>
        /// The box runs one text height down from Location and is as wide as Width or an estimate
        /// from the number of characters, whichever is larger, without any line breaks, formatting
        /// codes or rotation; AutoCAD measures the laid-out text.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Location, Location + new Vector3d(Math.Max(Width, TextHeight * Contents.Length * 0.8), -TextHeight, 0) };
        internal override IEnumerable<string> ListData() { yield return "mtext \"" + Contents + "\" at " + Location + " height " + F(TextHeight); }
        internal override RXClass GetRXClass() => new RXClass("AcDbMText", "MTEXT");
    }

    public partial class AttributeDefinition : DBText
    {
        public AttributeDefinition() { }
        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        { Position = position; TextString = text; Tag = tag; Prompt = prompt; TextStyleId = style; }
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
        public bool LockPositionInBlock { get; set; }
        public bool Preset { get; set; }
        public bool Verifiable { get; set; }
        internal override IEnumerable<string> ListData() { yield return "tag " + Tag + " prompt \"" + Prompt + "\" default \"" + TextString + "\"" + (Invisible ? " invisible" : ""); }
        internal override RXClass GetRXClass() => new RXClass("AcDbAttributeDefinition", "ATTDEF");
    }

    public partial class AttributeReference : DBText
    {
        public AttributeReference() { }
        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }
        public bool LockPositionInBlock { get; set; }
        /// <summary>Takes the definition's tag, text, flags, look and placement, placed by the block's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d transform)
        {
            var d = attributeDefinition;
            Tag = d.Tag; TextString = d.TextString; Invisible = d.Invisible; LockPositionInBlock = d.LockPositionInBlock;
            Layer = d.Layer; Linetype = d.Linetype; Color = d.Color; LineWeight = d.LineWeight; Transparency = d.Transparency;
            TextStyleId = d.TextStyleId; Justify = d.Justify; WidthFactor = d.WidthFactor; Oblique = d.Oblique; Rotation = d.Rotation;
            // Only the position points and the height follow the block's transform, so the
            // definition's Rotation is copied unchanged, in line with the transform here carrying
            // no rotation.
            Position = transform.Apply(d.Position); AlignmentPoint = transform.Apply(d.AlignmentPoint); Height = d.Height * transform.Scale;
        }
        internal override RXClass GetRXClass() => new RXClass("AcDbAttribute", "ATTRIB");
    }

    public partial class AttributeCollection : IEnumerable<ObjectId>
    {
        readonly BlockReference owner;
        internal readonly List<AttributeReference> List = new List<AttributeReference>();
        internal AttributeCollection(BlockReference br) { owner = br; }
        public int Count => List.Count(a => !a.IsErased);
        public ObjectId this[int i] => new ObjectId(List.Where(a => !a.IsErased).ElementAt(i));
        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            List.Add(attributeToAdd);
            attributeToAdd.OwnerId = owner.ObjectId;
            owner.Database?.Register(attributeToAdd);
            owner.Database?.OnUndo(() => List.Remove(attributeToAdd));
            return new ObjectId(attributeToAdd);
        }
        public IEnumerator<ObjectId> GetEnumerator() => List.Where(a => !a.IsErased).Select(a => new ObjectId(a)).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DynamicBlockReferenceProperty
    {
        public string PropertyName { get; internal set; }
        public object Value { get; set; }
    }
    public partial class DynamicBlockReferencePropertyCollection : List<DynamicBlockReferenceProperty> { }

    public partial class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        { Position = position; BlockTableRecord = blockTableRecord; AttributeCollection = new AttributeCollection(this); }
        public Point3d Position { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public double Rotation { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public string Name => (BlockTableRecord.Obj as BlockTableRecord)?.Name ?? "";
        public AttributeCollection AttributeCollection { get; private set; }
        /// <summary>
        /// Built only from scale factors and position, so the Rotation property has no effect here,
        /// nor on the extents or on attribute placement that use this matrix; in AutoCAD the block
        /// transform also includes the reference's rotation and normal.
        /// </summary>
        public Matrix3d BlockTransform => Matrix3d.ScaleMove(ScaleFactors, Position);
        /// <summary>
        /// This stub always reports a plain block, and the dynamic property collection below stays
        /// empty; AutoCAD gives true here for a reference to a dynamic block and lists its
        /// parameters, so code that branches on dynamic blocks only ever runs its non-dynamic path
        /// against this stub.
        /// </summary>
        public bool IsDynamicBlock => false;
        public ObjectId DynamicBlockTableRecord => BlockTableRecord;
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection { get; } = new DynamicBlockReferencePropertyCollection();
        internal override IEnumerable<DBObject> Owned() => AttributeCollection.List;
        public override DBObject Clone()
        {
            var c = (BlockReference)base.Clone(); c.AttributeCollection = new AttributeCollection(c);
            foreach (var a in AttributeCollection.List.Where(a => !a.IsErased)) c.AttributeCollection.List.Add((AttributeReference)a.Clone());
            return c;
        }
        public override void TransformBy(Matrix3d m)
        {
            Position = m.Apply(Position); var s = m.Scale; ScaleFactors = new Scale3d(ScaleFactors.X * s, ScaleFactors.Y * s, ScaleFactors.Z * s);
            foreach (var a in AttributeCollection.List) a.TransformBy(m);
        }
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var btr = BlockTableRecord.Obj as BlockTableRecord;
            var t = BlockTransform;
            var pts = btr == null ? new List<Point3d>() : btr.Entities.Where(e => !e.IsErased && !(e is AttributeDefinition)).SelectMany(e => e.ExtentPoints()).Select(p => t.Apply(p)).ToList();
            pts.AddRange(AttributeCollection.List.Where(a => !a.IsErased && !a.Invisible).SelectMany(a => a.ExtentPoints()));
            return pts.Count == 0 ? new[] { Position } : (IEnumerable<Point3d>)pts;
        }
        internal override IEnumerable<string> ListData()
        {
            yield return "block \"" + Name + "\" at point " + Position + " scale " + ScaleFactors;
            foreach (var a in AttributeCollection.List.Where(a => !a.IsErased)) yield return "  " + a.Tag + "=" + a.TextString;
        }
        internal override RXClass GetRXClass() => new RXClass("AcDbBlockReference", "INSERT");
    }

    [Flags] public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16, NotClosed = 32, SelfIntersecting = 64, TextIsland = 128, Duplicate = 256 }
    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }

    public partial class HatchLoop
    {
        public HatchLoop() { }
        public HatchLoop(HatchLoopTypes loopType) { LoopType = loopType; }
        public HatchLoopTypes LoopType { get; set; }
        public bool IsPolyline => (LoopType & HatchLoopTypes.Polyline) != 0;
        public BulgeVertexCollection Polyline { get; } = new BulgeVertexCollection();
        public Curve2dCollection Curves { get; } = new Curve2dCollection();
        internal Polyline AsPolyline()
        {
            var p = new Polyline(); int i = 0;
            if (IsPolyline) foreach (var v in Polyline) p.AddVertexAt(i++, v.Vertex, v.Bulge, 0, 0);
            else foreach (var c in Curves) p.AddVertexAt(i++, c.StartPoint, c is CircularArc2d a ? a.Bulge : 0, 0, 0);
            if (p.NumberOfVertices > 1 && p.GetPoint2dAt(0) == p.GetPoint2dAt(p.NumberOfVertices - 1)) p.RemoveVertexAt(p.NumberOfVertices - 1);
            p.Closed = true; return p;
        }
    }

    public partial class Hatch : Entity
    {
        internal List<HatchLoop> Loops = new List<HatchLoop>();
        public Hatch() { }
        public void AppendLoop(HatchLoop hatchLoop) => Loops.Add(hatchLoop);
        /// <summary>A loop from closed polylines/circles of the drawing.</summary>
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            // Each object becomes a separate loop and is always flagged Polyline; AutoCAD builds
            // one loop from the whole set of ids and also accepts other boundary curves such as
            // ellipses and splines, which this stub rejects with eInvalidInput.
            foreach (var id in dbObjIds)
            {
                var l = new HatchLoop(loopType | HatchLoopTypes.Polyline);
                if (id.Obj is Polyline p) for (int i = 0; i < p.NumberOfVertices; i++) l.Polyline.Add(new BulgeVertex(p.GetPoint2dAt(i), p.GetBulgeAt(i)));
                else if (id.Obj is Circle c)
                {
                    l.Polyline.Add(new BulgeVertex(new Point2d(c.Center.X - c.Radius, c.Center.Y), 1));
                    l.Polyline.Add(new BulgeVertex(new Point2d(c.Center.X + c.Radius, c.Center.Y), 1));
                }
                else throw new AcException("eInvalidInput");
                Loops.Add(l);
            }
        }
        public HatchLoop GetLoopAt(int loopIndex) => Loops[loopIndex];
        public void RemoveLoopAt(int loopIndex) => Loops.RemoveAt(loopIndex);
        public int NumberOfLoops => Loops.Count;
        public void SetHatchPattern(HatchPatternType patType, string patName) { PatternType = patType; PatternName = patName; }
        public string PatternName { get; private set; } = "";
        public HatchPatternType PatternType { get; private set; } = HatchPatternType.PreDefined;
        public bool IsSolidFill => string.Equals(PatternName, "SOLID", StringComparison.OrdinalIgnoreCase);
        public double PatternAngle { get; set; }
        public double PatternScale { get; set; } = 1;
        public double PatternSpace { get; set; } = 1;
        public bool PatternDouble { get; set; }
        public bool Associative { get; set; }
        public Color BackgroundColor { get; set; } = Color.FromColorIndex(ColorMethod.None, 257);
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        /// <summary>
        /// An empty body in this stub: no pattern lines or fill geometry are computed, unlike
        /// AutoCAD, where this evaluates the hatch from its loops and pattern.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines) { }
        /// <summary>Outer loops add, inner loops take away (AutoCAD's normal style, one level).</summary>
        public double Area
        {
            get
            {
                double a = 0;
                foreach (var l in Loops)
                    a += ((l.LoopType & (HatchLoopTypes.External | HatchLoopTypes.Outermost)) != 0 || Loops.Count == 1 ? 1 : -1) * l.AsPolyline().Area;
                return Math.Abs(a);
            }
        }
        public override DBObject Clone() { var c = (Hatch)base.Clone(); c.Loops = new List<HatchLoop>(Loops); return c; }
        internal override IEnumerable<Point3d> ExtentPoints() => Loops.SelectMany(l => l.AsPolyline().ExtentPoints());
        internal override IEnumerable<string> ListData()
        {
            yield return "pattern " + PatternName + " (" + PatternType + ") scale " + F(PatternScale) + " angle " + F(PatternAngle) + ", loops " + Loops.Count + ", area " + F(Area);
            foreach (var l in Loops)
                yield return "  loop " + l.LoopType + ": " + string.Join(" ", l.AsPolyline().Vs.Select(v => "(" + F(v.P.X) + "," + F(v.P.Y) + (v.B != 0 ? " b" + F(v.B) : "") + ")"));
        }
        internal override RXClass GetRXClass() => new RXClass("AcDbHatch", "HATCH");
    }

    public partial class Mline : Entity
    {
        internal List<Point3d> Vertices = new List<Point3d>();
        public bool IsClosed { get; set; }
        public int NumberOfVertices => Vertices.Count;
        public Point3d VertexAt(int index) => Vertices[index];
        public override DBObject Clone() { var c = (Mline)base.Clone(); c.Vertices = new List<Point3d>(Vertices); return c; }
        internal override IEnumerable<Point3d> ExtentPoints() => Vertices;
        internal override IEnumerable<string> ListData() { yield return (IsClosed ? "closed" : "open") + " vertices " + string.Join(" ", Vertices); }
        internal override RXClass GetRXClass() => new RXClass("AcDbMline", "MLINE");
    }

    public abstract partial class Dimension : Entity
    {
        public ObjectId DimensionStyle { get; set; }
        public string DimensionText { get; set; } = "";
        public abstract double Measurement { get; }
        internal override RXClass GetRXClass() => new RXClass("AcDb" + GetType().Name, "DIMENSION");
    }

    public partial class AlignedDimension : Dimension
    {
        public AlignedDimension() { }
        public AlignedDimension(Point3d xLine1Point, Point3d xLine2Point, Point3d dimLinePoint, string dimText, ObjectId dimStyle)
        { XLine1Point = xLine1Point; XLine2Point = xLine2Point; DimLinePoint = dimLinePoint; DimensionText = dimText; DimensionStyle = dimStyle; }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        public override double Measurement => XLine1Point.DistanceTo(XLine2Point);
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { XLine1Point, XLine2Point, DimLinePoint };
        internal override IEnumerable<string> ListData()
        {
            yield return "style " + ((DimensionStyle.Obj as SymbolTableRecord)?.Name ?? "") + ", xline1 " + XLine1Point + " xline2 " + XLine2Point + " dimline " + DimLinePoint + ", measurement " + F(Measurement);
        }
    }
}
