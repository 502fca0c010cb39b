// ArcShapeFile stand-in, not the original ArcShapeFile library: the members ZKada calls, handing on to
// NetTopologySuite.IO.Esri.Shapefile. Reading: Open(path, readOnly) loads the records; the current record's
// Fields[..].Value, Vertices (0-based) and Parts (Begins/Ends index Vertices, inclusive) follow MoveNext().
// Writing: Open(path, shapeType), Fields.Add, then per record Vertices.Add / NewPart / Fields[..].Value and
// WriteShape(); each WriteShape rewrites .shp/.shx/.dbf with all records so far, so the files are complete
// while the ShapeFile is still open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;

namespace ArcShapeFile
{
    public enum eShapeType
    {
        Null = 0, Point = 1, PolyLine = 3, Polygon = 5, MultiPoint = 8, PointZ = 11, PolyLineZ = 13, PolygonZ = 15,
        MultiPointZ = 18, PointM = 21, PolyLineM = 23, PolygonM = 25, MultiPointM = 28, MultiPatch = 31,
        PolyGon = Polygon,   // commands.cs spells it this way
        PolyGonZ = PolygonZ,
    }
    public enum eFieldType { Character, Number }
    public enum eDirection { Clockwise, CounterClockwise }
    public enum eGeocentricDatums { Lithuania1994 }

    public class Field
    {
        public string Name;
        public eFieldType Type;
        public int Size, Decimals;
        public object Value { get; set; }
    }

    public class Fields : IEnumerable<Field>
    {
        readonly List<Field> list = new List<Field>();
        public int Count => list.Count;
        public Field this[int i] => list[i];
        public Field this[string name] => list.First(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        public void Add(string name, eFieldType type, int size) => Add(name, type, size, 0);
        public void Add(string name, eFieldType type, int size, int decimals) =>
            list.Add(new Field { Name = name, Type = type, Size = size, Decimals = decimals });
        public IEnumerator<Field> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Vertex { public double X_Cord; public double Y_Cord; }

    public class Part { public bool IsHole; public int Begins; public int Ends; }

    public class Vertices : IEnumerable<Vertex>
    {
        internal readonly List<Vertex> list = new List<Vertex>();
        internal readonly List<Part> parts = new List<Part>();
        public int Count => list.Count;
        public Vertex this[int i] => list[i];
        public void Add(double x, double y)
        {
            if (parts.Count == 0) NewPart();
            list.Add(new Vertex { X_Cord = x, Y_Cord = y });
            parts[parts.Count - 1].Ends = list.Count - 1;
        }
        public void NewPart() => parts.Add(new Part { Begins = list.Count, Ends = list.Count - 1 });
        internal void Clear() { list.Clear(); parts.Clear(); }
        internal Coordinate[] Coords(Part p) => list.Skip(p.Begins).Take(p.Ends - p.Begins + 1).Select(v => new Coordinate(v.X_Cord, v.Y_Cord)).ToArray();
        public IEnumerator<Vertex> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Parts : IEnumerable<Part>
    {
        readonly Vertices v;
        internal Parts(Vertices v) { this.v = v; }
        public int Count => v.parts.Count;
        public Part this[int i] => v.parts[i];
        public IEnumerator<Part> GetEnumerator() => v.parts.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ShapeFile : IDisposable
    {
        const string Lks94Prj = "PROJCS[\"LKS_1994_Lithuania_TM\",GEOGCS[\"GCS_LKS_1994\",DATUM[\"D_Lithuania_1994\","
            + "SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],"
            + "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],"
            + "PARAMETER[\"Central_Meridian\",24.0],PARAMETER[\"Scale_Factor\",0.9998],PARAMETER[\"Latitude_Of_Origin\",0.0],"
            + "UNIT[\"Meter\",1.0]]";
        static readonly GeometryFactory factory = new GeometryFactory();

        string path, projection;
        int current;
        readonly List<(Geometry Geometry, object[] Values)> records = new List<(Geometry, object[])>();

        public ShapeFile() { Parts = new Parts(Vertices); }

        public eShapeType ShapeType { get; private set; }
        public Fields Fields { get; } = new Fields();
        public Vertices Vertices { get; } = new Vertices();
        public Parts Parts { get; }
        public int RecordCount => records.Count;

        // Skaitymas: visi įrašai įkeliami iš karto, einamasis – pirmasis.
        public void Open(string shapeFileName, bool readOnly)
        {
            path = shapeFileName;
            using (var reader = Shapefile.OpenRead(shapeFileName))
            {
                ShapeType = (eShapeType)(int)reader.ShapeType;
                foreach (DbfField f in reader.Fields)
                    Fields.Add(f.Name, f is DbfCharacterField ? eFieldType.Character : eFieldType.Number, f.Length, f.NumericScale);
                while (reader.Read(out bool deleted))
                    if (!deleted) records.Add((reader.Geometry, reader.Fields.Select(f => f.Value).ToArray()));
            }
            current = 0;
            Load();
        }

        public void MoveNext()
        {
            current++;
            Load();
        }

        void Load()
        {
            Vertices.Clear();
            bool has = current < records.Count;
            for (int i = 0; i < Fields.Count; i++) Fields[i].Value = has ? records[current].Values[i] : null;
            if (has) AddGeometry(records[current].Geometry);
        }

        void AddGeometry(Geometry g)
        {
            if (g == null || g.IsEmpty) return;
            if (g is GeometryCollection) { for (int i = 0; i < g.NumGeometries; i++) AddGeometry(g.GetGeometryN(i)); return; }
            if (g is Polygon p)
            {
                AddPart(p.Shell, false);
                foreach (var h in p.Holes) AddPart(h, true);
                return;
            }
            AddPart(g, false);
        }

        void AddPart(Geometry g, bool hole)
        {
            Vertices.NewPart();
            Vertices.parts[Vertices.parts.Count - 1].IsHole = hole;
            foreach (var c in g.Coordinates) Vertices.Add(c.X, c.Y);
        }

        // Rašymas
        public void Open(string shapeFileName, eShapeType shapeType)
        {
            path = shapeFileName;
            ShapeType = shapeType;
        }

        // .cpg (UTF-8) ir .prj rašo Flush kartu su .shp/.shx/.dbf
        public void WriteCodePageFile() { }

        public void WriteProjection(eGeocentricDatums datum) => projection = Lks94Prj;

        public void WriteFieldDefs() => Flush();

        public void SetPartDirection(int part, eDirection direction)
        {
            Part p = Vertices.parts[part];
            if (Ccw(Vertices.Coords(p)) != (direction == eDirection.CounterClockwise)) Vertices.list.Reverse(p.Begins, p.Ends - p.Begins + 1);
        }

        public void WriteShape()
        {
            records.Add((MakeGeometry(), Fields.Select(f => f.Value).ToArray()));
            Flush();
            Vertices.Clear();
            foreach (var f in Fields) f.Value = null;
        }

        static bool Ccw(Coordinate[] c)
        {
            double a = 0;
            for (int i = 0; i < c.Length; i++) a += c[i].X * c[(i + 1) % c.Length].Y - c[(i + 1) % c.Length].X * c[i].Y;
            return a > 0;
        }

        Geometry MakeGeometry()
        {
            var parts = Vertices.parts.Where(p => p.Ends >= p.Begins).Select(Vertices.Coords).ToList();
            switch ((int)ShapeType % 10)
            {
                case 1: return parts.Count == 0 ? factory.CreatePoint() : factory.CreatePoint(parts[0][0]);
                case 8: return factory.CreateMultiPointFromCoords(parts.SelectMany(c => c).ToArray());
                case 3: return factory.CreateMultiLineString(parts.Select(c => factory.CreateLineString(c)).ToArray());
            }
            // Poligonas: pirmoji dalis – išorinė riba; vėlesnės prieš laikrodžio rodyklę – skylės, kitos – naujos išorinės ribos.
            var polygons = new List<(LinearRing Shell, List<LinearRing> Holes)>();
            for (int i = 0; i < parts.Count; i++)
            {
                var c = parts[i];
                if (!c[0].Equals2D(c[c.Length - 1])) c = c.Concat(new[] { c[0] }).ToArray();
                bool ccw = Ccw(c);
                if (i > 0 && ccw) { polygons[polygons.Count - 1].Holes.Add(factory.CreateLinearRing(c)); continue; }
                if (ccw) Array.Reverse(c);   // išorinė riba shapefile'e – pagal laikrodžio rodyklę
                polygons.Add((factory.CreateLinearRing(c), new List<LinearRing>()));
            }
            var polys = polygons.Select(p => factory.CreatePolygon(p.Shell, p.Holes.ToArray())).ToArray();
            return polys.Length == 1 ? (Geometry)polys[0] : factory.CreateMultiPolygon(polys);
        }

        void Flush()
        {
            var dbf = Fields.Select(f => f.Type == eFieldType.Character
                ? (DbfField)new DbfCharacterField(f.Name, f.Size)
                : new DbfNumericDoubleField(f.Name, f.Size, f.Decimals)).ToArray();
            var options = new ShapefileWriterOptions((ShapeType)(int)ShapeType, dbf) { Encoding = Encoding.UTF8, Projection = projection };
            using (var writer = Shapefile.OpenWrite(path, options))
                foreach (var r in records)
                {
                    var attributes = new AttributesTable();
                    for (int i = 0; i < Fields.Count; i++)
                    {
                        object v = r.Values[i];
                        attributes.Add(Fields[i].Name, v == null ? null
                            : Fields[i].Type == eFieldType.Character ? Convert.ToString(v, CultureInfo.InvariantCulture)
                            : (object)Convert.ToDouble(v, CultureInfo.InvariantCulture));
                    }
                    writer.Write(new Feature(r.Geometry, attributes));
                }
        }

        public void Close() { }
        public void Dispose() => Close();
    }
}
