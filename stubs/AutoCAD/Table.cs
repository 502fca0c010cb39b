// AutoCAD stand-in, not Autodesk's library: the Table entity with rows, columns, cells and merged ranges.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class CellBorder { public bool? IsVisible { get; set; } = true; }
    public partial class CellBorders
    {
        public CellBorder Top { get; } = new CellBorder();
        public CellBorder Bottom { get; } = new CellBorder();
        public CellBorder Left { get; } = new CellBorder();
        public CellBorder Right { get; } = new CellBorder();
    }

    /// <summary>Rows top..bottom x columns left..right of a table; setting a property sets it on each cell.</summary>
    public partial class CellRange
    {
        internal readonly Table T;
        public int TopRow { get; internal set; }
        public int LeftColumn { get; internal set; }
        public int BottomRow { get; internal set; }
        public int RightColumn { get; internal set; }
        internal CellRange(Table t, int top, int left, int bottom, int right) { T = t; TopRow = top; LeftColumn = left; BottomRow = bottom; RightColumn = right; }
        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
            => new CellRange(table, topRow, leftColumn, bottomRow, rightColumn);
        public Cell this[int row, int column]
        {
            get
            {
                if (row < 0 || row >= T.Data.Count || column < 0 || column >= T.Widths.Count) throw new AcException("eInvalidIndex");
                return new Cell(T, row, column);
            }
        }
        IEnumerable<Cell> All() { for (int r = TopRow; r <= BottomRow; r++) for (int c = LeftColumn; c <= RightColumn; c++) yield return T.Cells[r, c]; }
        public CellAlignment? Alignment { get => Top.Data.Alignment; set { foreach (var c in All()) c.Data.Alignment = value; } }
        public string Style { get => Top.Data.Style; set { foreach (var c in All()) c.Data.Style = value; } }
        Cell Top => T.Cells[TopRow, LeftColumn];
    }

    internal class CellData
    {
        public string Text = ""; public object Value; public CellAlignment? Alignment; public string Style = "";
        public CellBorders Borders = new CellBorders();
        public CellData Copy() => new CellData { Alignment = Alignment, Style = Style };
    }

    public partial class Cell : CellRange
    {
        internal Cell(Table t, int r, int c) : base(t, r, c, r, c) { }
        internal CellData Data => T.Data[TopRow][LeftColumn];
        public string TextString { get => Data.Text; set { Data.Text = value ?? ""; Data.Value = value; } }
        public object Value { get => Data.Value; set { Data.Value = value; Data.Text = Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture); } }
        public CellBorders Borders => Data.Borders;
    }

    public partial class Row : CellRange
    {
        internal Row(Table t, int r) : base(t, r, 0, r, t.Widths.Count - 1) { }
        public double Height { get => T.Heights[TopRow]; set => T.Heights[TopRow] = value; }
    }
    public partial class Column : CellRange
    {
        internal Column(Table t, int c) : base(t, 0, c, t.Data.Count - 1, c) { }
        public double Width { get => T.Widths[LeftColumn]; set => T.Widths[LeftColumn] = value; }
    }

    public partial class RowsCollection : IEnumerable<Row>
    {
        readonly Table t; internal RowsCollection(Table t) { this.t = t; }
        public int Count => t.Data.Count;
        public Row this[int index] => index >= 0 && index < Count ? new Row(t, index) : throw new AcException("eInvalidIndex");
        public IEnumerator<Row> GetEnumerator() => Enumerable.Range(0, Count).Select(i => this[i]).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public partial class ColumnsCollection : IEnumerable<Column>
    {
        readonly Table t; internal ColumnsCollection(Table t) { this.t = t; }
        public int Count => t.Widths.Count;
        public Column this[int index] => index >= 0 && index < Count ? new Column(t, index) : throw new AcException("eInvalidIndex");
        public IEnumerator<Column> GetEnumerator() => Enumerable.Range(0, Count).Select(i => this[i]).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A new table has one row and one column, like AutoCAD's.</summary>
    public partial class Table : BlockReference
    {
        internal List<List<CellData>> Data = new List<List<CellData>> { new List<CellData> { new CellData() } };
        internal List<double> Heights = new List<double> { 1 };
        internal List<double> Widths = new List<double> { 10 };
        internal List<CellRange> Merged = new List<CellRange>();
        public Table() : base(default(Point3d), default(ObjectId)) { TableStyle = Database.Working?.Tablestyle ?? ObjectId.Null; }
        public ObjectId TableStyle { get; set; }
        public CellRange Cells => new CellRange(this, 0, 0, Data.Count - 1, Widths.Count - 1);
        public RowsCollection Rows => new RowsCollection(this);
        public ColumnsCollection Columns => new ColumnsCollection(this);
        public void InsertRows(int row, double height, int rows)
        {
            for (int i = 0; i < rows; i++) { Data.Insert(row, Widths.Select(_ => new CellData()).ToList()); Heights.Insert(row, height); }
            Shift(row, rows, true);
        }
        public void InsertRowsAndInherit(int index, int inheritFrom, int numRows)
        {
            var src = Data[inheritFrom]; var h = Heights[inheritFrom];
            for (int i = 0; i < numRows; i++) { Data.Insert(index, src.Select(c => c.Copy()).ToList()); Heights.Insert(index, h); }
            Shift(index, numRows, true);
        }
        public void DeleteRows(int row, int rows)
        {
            if (row < 0 || row + rows > Data.Count) throw new AcException("eInvalidIndex");
            Data.RemoveRange(row, rows); Heights.RemoveRange(row, rows);
            Merged.RemoveAll(m => m.BottomRow >= row && m.TopRow < row + rows);
            Shift(row + rows, -rows, true);
        }
        public void InsertColumns(int column, double width, int columns)
        {
            for (int i = 0; i < columns; i++) { Widths.Insert(column, width); foreach (var r in Data) r.Insert(column, new CellData()); }
            Shift(column, columns, false);
        }
        public void InsertColumnsAndInherit(int col, int inheritFrom, int numCols)
        {
            var w = Widths[inheritFrom];
            for (int i = 0; i < numCols; i++) { Widths.Insert(col, w); foreach (var r in Data) r.Insert(col, r[inheritFrom >= col ? inheritFrom + i : inheritFrom].Copy()); }
            Shift(col, numCols, false);
        }
        void Shift(int from, int by, bool rows)
        {
            foreach (var m in Merged)
                if (rows) { if (m.TopRow >= from) m.TopRow += by; if (m.BottomRow >= from) m.BottomRow += by; }
                else { if (m.LeftColumn >= from) m.LeftColumn += by; if (m.RightColumn >= from) m.RightColumn += by; }
        }
        public void MergeCells(CellRange range)
        {
            if (Merged.Any(m => m.TopRow <= range.BottomRow && range.TopRow <= m.BottomRow && m.LeftColumn <= range.RightColumn && range.LeftColumn <= m.RightColumn))
                throw new AcException("eInvalidInput");
            Merged.Add(new CellRange(this, range.TopRow, range.LeftColumn, range.BottomRow, range.RightColumn));
        }
        public void UnmergeCells(CellRange range)
            => Merged.RemoveAll(m => m.TopRow <= range.BottomRow && range.TopRow <= m.BottomRow && m.LeftColumn <= range.RightColumn && range.LeftColumn <= m.RightColumn);
        public override DBObject Clone()
        {
            var c = (Table)base.Clone();
            c.Data = Data.Select(r => r.Select(d => new CellData { Text = d.Text, Value = d.Value, Alignment = d.Alignment, Style = d.Style }).ToList()).ToList();
            c.Heights = new List<double>(Heights); c.Widths = new List<double>(Widths);
            c.Merged = Merged.Select(m => new CellRange(c, m.TopRow, m.LeftColumn, m.BottomRow, m.RightColumn)).ToList();
            return c;
        }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position, Position + new Vector3d(Widths.Sum(), -Heights.Sum(), 0) };
        internal override IEnumerable<string> ListData()
        {
            yield return "table at " + Position + ", " + Data.Count + " rows x " + Widths.Count + " columns" + (Merged.Count > 0 ? ", merged " + string.Join(" ", Merged.Select(m => m.TopRow + "," + m.LeftColumn + "-" + m.BottomRow + "," + m.RightColumn)) : "");
            for (int r = 0; r < Data.Count; r++) yield return "  row " + r + ": " + string.Join(" | ", Data[r].Select(d => d.Text));
        }
        internal override RXClass GetRXClass() => new RXClass("AcDbTable", "ACAD_TABLE");
    }
}
