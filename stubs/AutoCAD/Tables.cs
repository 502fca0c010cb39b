// AutoCAD stand-in, not Autodesk's library: symbol tables and their records, table styles, the view record.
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
    /// <summary>Records by name, case-insensitive like AutoCAD; erased records are skipped.</summary>
    public abstract partial class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<SymbolTableRecord> All = new List<SymbolTableRecord>();
        internal IEnumerable<SymbolTableRecord> Records => All.Where(r => !r.IsErased);
        /// <summary>
        /// Erased records are skipped, so a name held only by an erased record counts as free.
        /// AutoCAD's Has and indexer can still find an erased record.
        /// </summary>
        SymbolTableRecord Find(string key) => Records.FirstOrDefault(r => string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase));
        public bool Has(string key) => Find(key) != null;
        public bool Has(ObjectId id) => Records.Any(r => r == id.Obj);
        public ObjectId this[string key] => new ObjectId(Find(key) ?? throw new AcException("eKeyNotFound"));
        internal string NameOf(ObjectId id) => (id.Obj as SymbolTableRecord)?.Name ?? "";
        public ObjectId Add(SymbolTableRecord value)
        {
            if (string.IsNullOrEmpty(value.Name)) throw new AcException("eInvalidInput");
            if (Has(value.Name)) throw new AcException("eDuplicateRecordName");
            if (value is LayerTableRecord l && l.LinetypeObjectId.IsNull && Database != null) l.LinetypeObjectId = Database.LinetypeTable["Continuous"];
            All.Add(value);
            value.OwnerId = ObjectId;
            Database?.Register(value);
            Database?.OnUndo(() => All.Remove(value));
            return value.ObjectId;
        }
        internal override IEnumerable<DBObject> Owned() => All;
        public IEnumerator<ObjectId> GetEnumerator() => Records.Select(r => new ObjectId(r)).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract partial class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public partial class BlockTable : SymbolTable { }
    public partial class LayerTable : SymbolTable { }
    public partial class LinetypeTable : SymbolTable { }
    public partial class TextStyleTable : SymbolTable { }
    public partial class DimStyleTable : SymbolTable { }
    public partial class RegAppTable : SymbolTable { }

    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal readonly List<Entity> Entities = new List<Entity>();
        public BlockTableRecord() { }
        public ObjectId LayoutId { get; internal set; }
        public bool IsLayout => Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase);
        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.Database != null) throw new AcException("eAlreadyInDb");
            Entities.Add(entity);
            entity.OwnerId = new ObjectId(this);
            Database?.Register(entity);
            Database?.OnUndo(() => Entities.Remove(entity));
            return new ObjectId(entity);
        }
        internal override IEnumerable<DBObject> Owned() => Entities;
        public IEnumerator<ObjectId> GetEnumerator() => Entities.Where(e => !e.IsErased).Select(e => new ObjectId(e)).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override RXClass GetRXClass() => new RXClass("AcDbBlockTableRecord", "BLOCK_RECORD");
    }

    public partial class LayerTableRecord : SymbolTableRecord
    {
        public LayerTableRecord() { }
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public string Description { get; set; } = "";
        public bool IsPlottable { get; set; } = true;
        public bool IsOff { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
        public ObjectId LinetypeObjectId { get; set; }
        internal override RXClass GetRXClass() => new RXClass("AcDbLayerTableRecord", "LAYER");
    }

    public partial class LinetypeTableRecord : SymbolTableRecord
    {
        public string AsciiDescription { get; set; } = "";
        /// <summary>The pattern line of the .lin file (after "A,").</summary>
        public string PatternText { get; set; } = "";
        internal override RXClass GetRXClass() => new RXClass("AcDbLinetypeTableRecord", "LTYPE");
    }

    public partial class TextStyleTableRecord : SymbolTableRecord
    {
        public TextStyleTableRecord() { }
        public string FileName { get; set; } = "";
        public double TextSize { get; set; }
        public double XScale { get; set; } = 1;
        internal override RXClass GetRXClass() => new RXClass("AcDbTextStyleTableRecord", "STYLE");
    }

    public partial class RegAppTableRecord : SymbolTableRecord
    {
        public RegAppTableRecord() { }
        internal override RXClass GetRXClass() => new RXClass("AcDbRegAppTableRecord", "APPID");
    }

    /// <summary>Dimension style: the dimension variables as plain data (AutoCAD's defaults).</summary>
    public partial class DimStyleTableRecord : SymbolTableRecord
    {
        public DimStyleTableRecord() { }
        public double Dimasz { get; set; } = 0.18;
        public double Dimtxt { get; set; } = 0.18;
        public double Dimexe { get; set; } = 0.18;
        public double Dimexo { get; set; } = 0.0625;
        public double Dimgap { get; set; } = 0.09;
        public double Dimscale { get; set; } = 1;
        public int Dimdec { get; set; } = 4;
        public int Dimtad { get; set; }
        public bool Dimtih { get; set; } = true;
        public bool Dimtoh { get; set; } = true;
        public bool Dimsd1 { get; set; }
        public bool Dimsd2 { get; set; }
        public bool Dimse1 { get; set; }
        public bool Dimse2 { get; set; }
        public Color Dimclrd { get; set; } = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        public Color Dimclre { get; set; } = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        public Color Dimclrt { get; set; } = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        public ObjectId Dimtxsty { get; set; }
        internal override RXClass GetRXClass() => new RXClass("AcDbDimStyleTableRecord", "DIMSTYLE");
    }

    public enum CellAlignment { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }
    [Flags] public enum CellMargins { Top = 1, Left = 2, Bottom = 4, Right = 8 }
    public enum DataType { Unknown = 0, Long = 1, Double = 2, String = 4, Date = 8, Point = 16, Point3d = 32, ObjectId = 64, Buffer = 128, ResultBuffer = 256, General = 512 }
    public enum UnitType { Unitless = 0, Distance = 1, Angle = 2, Area = 4, Volume = 8, Currency = 16, Percentage = 32 }
    [Flags] public enum RowType { Unknown = 0, DataRow = 1, TitleRow = 2, HeaderRow = 4 }

    /// <summary>Table style: per row type text style/height/alignment and margins, plain data.</summary>
    public partial class TableStyle : DBObject
    {
        public TableStyle() { }
        public string Name { get; set; }
        internal readonly Dictionary<int, double> TextHeights = new Dictionary<int, double>();
        internal readonly Dictionary<int, ObjectId> TextStyles = new Dictionary<int, ObjectId>();
        internal readonly Dictionary<int, CellAlignment> Alignments = new Dictionary<int, CellAlignment>();
        internal readonly Dictionary<string, double> Margins = new Dictionary<string, double>();
        internal readonly Dictionary<int, DataType> DataTypes = new Dictionary<int, DataType>();
        static IEnumerable<int> Types(int rowTypes) => new[] { 1, 2, 4 }.Where(t => (rowTypes & t) != 0);
        public void SetTextHeight(double height, int rowTypes) { foreach (var t in Types(rowTypes)) TextHeights[t] = height; }
        public void SetTextStyle(ObjectId id, int rowTypes) { foreach (var t in Types(rowTypes)) TextStyles[t] = id; }
        public void SetAlignment(CellAlignment alignment, int rowTypes) { foreach (var t in Types(rowTypes)) Alignments[t] = alignment; }
        /// <summary>
        /// The unit type is ignored in this stub, unlike AutoCAD, whose table style keeps a unit
        /// type beside the data type for each row type.
        /// </summary>
        public void SetDataType(DataType nDataType, UnitType nUnitType, RowType rowType) { foreach (var t in Types((int)rowType)) DataTypes[t] = nDataType; }
        public void SetMargin(CellMargins nMargins, double fMargin, string cellStyle)
        { foreach (CellMargins m in Enum.GetValues(typeof(CellMargins))) if ((nMargins & m) != 0) Margins[cellStyle + ":" + m] = fMargin; }
        internal override RXClass GetRXClass() => new RXClass("AcDbTableStyle", "TABLESTYLE");
    }

    /// <summary>The view of the drawing window (what Editor.GetCurrentView returns).</summary>
    public partial class ViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; } = 100;
        public double Width { get; set; } = 160;
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public double ViewTwist { get; set; }
    }
}
