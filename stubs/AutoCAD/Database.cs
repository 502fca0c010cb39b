// AutoCAD stand-in, not Autodesk's library: Autodesk.AutoCAD.DatabaseServices core - ObjectId, DBObject, Database,
// transactions, XData, dictionaries, Xrecords, layouts. Everything lives in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum AnnotativeStates { NotApplicable = 0, False = 1, True = 2 }
    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1, LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9,
        LineWeight013 = 13, LineWeight015 = 15, LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30,
        LineWeight035 = 35, LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70,
        LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100, LineWeight106 = 106, LineWeight120 = 120,
        LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211
    }
    public enum DxfCode
    {
        Operator = -4, Start = 0, Text = 1, BlockName = 2, TextStyleName = 7, LayerName = 8, ViewportVisibility = 67,
        Int16 = 70, PolylineFlag = 70, Int32 = 90, ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001
    }

    /// <summary>Refers to one object of a database (null when default).</summary>
    public partial struct ObjectId
    {
        internal readonly DBObject Obj;
        internal ObjectId(DBObject o) { Obj = o; }
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Obj == null;
        public bool IsValid => Obj != null && Obj.Database != null;
        public bool IsErased => Obj != null && Obj.IsErased;
        public Database Database => Obj?.Database;
        public RXClass ObjectClass => Obj?.GetRXClass();
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            var tr = Obj?.Database?.TransactionManager.TopTransaction;
            // With no transaction, the object is opened anyway. AutoCAD's ObjectId.GetObject needs
            // an active top transaction and throws without one.
            return tr != null ? tr.GetObject(this, mode, openErased) : Transaction.Open(this, mode, openErased, null);
        }
        public static bool operator ==(ObjectId a, ObjectId b) => ReferenceEquals(a.Obj, b.Obj);
        public static bool operator !=(ObjectId a, ObjectId b) => !ReferenceEquals(a.Obj, b.Obj);
        public override bool Equals(object o) => o is ObjectId id && id == this;
        public override int GetHashCode() => Obj == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Obj);
        public override string ToString() => Obj == null ? "(0)" : "(" + Obj.HandleText + ")";
    }

    public partial class ObjectIdCollection : IEnumerable<ObjectId>
    {
        readonly List<ObjectId> list = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { list.AddRange(ids); }
        public int Count => list.Count;
        public ObjectId this[int i] { get => list[i]; set => list[i] = value; }
        public int Add(ObjectId id) { list.Add(id); return list.Count - 1; }
        public bool Contains(ObjectId id) => list.Contains(id);
        public void Remove(ObjectId id) => list.Remove(id);
        public IEnumerator<ObjectId> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public partial struct TypedValue
    {
        public TypedValue(int typeCode) { TypeCode = (short)typeCode; Value = null; }
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public partial class ResultBuffer : DisposableWrapper, IEnumerable
    {
        readonly List<TypedValue> list = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { if (values != null) list.AddRange(values); }
        public void Add(TypedValue value) => list.Add(value);
        public TypedValue[] AsArray() => list.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(list);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ResultBufferEnumerator : IEnumerator
    {
        readonly List<TypedValue> list; int i = -1;
        internal ResultBufferEnumerator(List<TypedValue> l) { list = l; }
        public TypedValue Current => list[i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++i < list.Count;
        public void Reset() => i = -1;
    }

    public partial class DBObject : GraphicsInterface.Drawable
    {
        internal long Handle;
        internal ObjectId OwnerId;
        internal List<KeyValuePair<string, List<TypedValue>>> XDataList = new List<KeyValuePair<string, List<TypedValue>>>();
        public Database Database { get; internal set; }
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public bool IsErased { get; internal set; }
        public bool IsWriteEnabled { get; internal set; } = true;
        /// <summary>
        /// This is always true here, whereas in AutoCAD it is false for an object that is not open.
        /// </summary>
        public bool IsReadEnabled => true;
        public AnnotativeStates Annotative { get; set; } = AnnotativeStates.NotApplicable;
        public ObjectId ExtensionDictionary { get; internal set; }
        internal string HandleText => Handle.ToString("X");
        internal virtual RXClass GetRXClass() => new RXClass("AcDb" + GetType().Name, GetType().Name.ToUpperInvariant());

        public void UpgradeOpen() => IsWriteEnabled = true;
        public void DowngradeOpen() => IsWriteEnabled = false;
        public void Erase() => Erase(true);
        public void Erase(bool erasing)
        {
            if (IsErased == erasing) return;
            IsErased = erasing;
            Database?.OnUndo(() => IsErased = !erasing);
        }

        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionary.IsNull) return;
            var d = new DBDictionary { OwnerId = ObjectId };
            Database?.Register(d);
            ExtensionDictionary = new ObjectId(d);
            Database?.OnUndo(() => ExtensionDictionary = ObjectId.Null);
        }

        /// <summary>All XData, each application's part starting with its 1001 group; null when none.</summary>
        public ResultBuffer XData
        {
            get
            {
                if (XDataList.Count == 0) return null;
                var rb = new ResultBuffer();
                foreach (var kv in XDataList) { rb.Add(new TypedValue(1001, kv.Key)); foreach (var tv in kv.Value) rb.Add(tv); }
                return rb;
            }
            set
            {
                // As AutoCAD: each application named (1001) gets its part replaced; an application with no values is removed.
                if (value == null) return;
                var parts = new List<KeyValuePair<string, List<TypedValue>>>();
                foreach (var tv in value.AsArray())
                {
                    if (tv.TypeCode == 1001) parts.Add(new KeyValuePair<string, List<TypedValue>>(Convert.ToString(tv.Value), new List<TypedValue>()));
                    else if (parts.Count == 0) throw new AcException("eBadDxfSequence");
                    else parts[parts.Count - 1].Value.Add(tv);
                }
                var db = Database ?? Database.Working;
                foreach (var p in parts)
                {
                    if (db != null && !db.RegAppTable.Has(p.Key)) throw new AcException("eRegappIdNotFound");
                    int i = XDataList.FindIndex(kv => string.Equals(kv.Key, p.Key, StringComparison.OrdinalIgnoreCase));
                    if (p.Value.Count == 0) { if (i >= 0) XDataList.RemoveAt(i); }
                    else if (i >= 0) XDataList[i] = p; else XDataList.Add(p);
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            foreach (var kv in XDataList)
                if (string.Equals(kv.Key, applicationName, StringComparison.OrdinalIgnoreCase))
                {
                    var rb = new ResultBuffer(new TypedValue(1001, kv.Key));
                    foreach (var tv in kv.Value) rb.Add(tv);
                    return rb;
                }
            return null;
        }

        /// <summary>Copy with its own data (not database resident).</summary>
        public virtual DBObject Clone()
        {
            var c = (DBObject)MemberwiseClone();
            c.Database = null; c.Handle = 0; c.OwnerId = ObjectId.Null; c.ExtensionDictionary = ObjectId.Null;
            c.XDataList = XDataList.Select(kv => new KeyValuePair<string, List<TypedValue>>(kv.Key, new List<TypedValue>(kv.Value))).ToList();
            return c;
        }

        /// <summary>Objects owned by this one that join the database with it.</summary>
        internal virtual IEnumerable<DBObject> Owned() { yield break; }
    }

    public partial class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        internal readonly List<KeyValuePair<string, DBObject>> Entries = new List<KeyValuePair<string, DBObject>>();
        internal override RXClass GetRXClass() => new RXClass("AcDbDictionary", "DICTIONARY");
        int Find(string key) => Entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Value.IsErased);
        public int Count => Entries.Count(e => !e.Value.IsErased);
        public bool Contains(string entryName) => Find(entryName) >= 0;
        public bool Contains(ObjectId id) => Entries.Any(e => e.Value == id.Obj && !e.Value.IsErased);
        public ObjectId GetAt(string entryName)
        {
            int i = Find(entryName);
            if (i < 0) throw new AcException("eKeyNotFound");
            return new ObjectId(Entries[i].Value);
        }
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            int i = Find(searchKey);
            var old = i >= 0 ? Entries[i] : default(KeyValuePair<string, DBObject>);
            var kv = new KeyValuePair<string, DBObject>(searchKey, newValue);
            if (i >= 0) Entries[i] = kv; else Entries.Add(kv);
            newValue.OwnerId = ObjectId;
            Database?.Register(newValue);
            Database?.OnUndo(() => { Entries.Remove(kv); if (old.Value != null) Entries.Add(old); });
            return newValue.ObjectId;
        }
        public ObjectId Remove(string key)
        {
            int i = Find(key);
            if (i < 0) throw new AcException("eKeyNotFound");
            var kv = Entries[i];
            Entries.RemoveAt(i);
            Database?.OnUndo(() => Entries.Insert(Math.Min(i, Entries.Count), kv));
            return new ObjectId(kv.Value);
        }
        internal override IEnumerable<DBObject> Owned() => Entries.Select(e => e.Value);
        public IEnumerator<DBDictionaryEntry> GetEnumerator()
            => Entries.Where(e => !e.Value.IsErased).Select(e => new DBDictionaryEntry(e.Key, new ObjectId(e.Value))).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public partial class Xrecord : DBObject
    {
        public Xrecord() { }
        public ResultBuffer Data { get; set; }
        internal override RXClass GetRXClass() => new RXClass("AcDbXrecord", "XRECORD");
    }

    public partial class Layout : DBObject
    {
        public string LayoutName { get; set; }
        public ObjectId BlockTableRecordId { get; internal set; }
        internal override RXClass GetRXClass() => new RXClass("AcDbLayout", "LAYOUT");
    }

    /// <summary>Layouts of the working database (ACAD_LAYOUT dictionary).</summary>
    public partial class LayoutManager
    {
        public static LayoutManager Current { get; } = new LayoutManager();
        static Database Db => Database.Working;
        DBDictionary Dict => (DBDictionary)Db.LayoutDictionaryId.Obj;
        public string CurrentLayout
        {
            get => Db.CurrentLayoutName;
            // Only the stored name changes here; CurrentSpaceId and TileMode keep their values.
            // Switching layouts in AutoCAD also switches the current space.
            set { if (!Dict.Contains(value)) throw new AcException("eKeyNotFound"); Db.CurrentLayoutName = value; }
        }
        public ObjectId GetLayoutId(string name) => Dict.Contains(name) ? Dict.GetAt(name) : ObjectId.Null;
        public void CopyLayout(string copyname, string newname)
        {
            var src = (Layout)Dict.GetAt(copyname).Obj;
            var srcBtr = (BlockTableRecord)src.BlockTableRecordId.Obj;
            var btr = new BlockTableRecord { Name = "*Paper_Space" + (Db.BlockTable.Count() - 2) };
            Db.BlockTable.Add(btr);
            foreach (var id in srcBtr) btr.AppendEntity((Entity)id.Obj.Clone());
            var lay = new Layout { LayoutName = newname, BlockTableRecordId = btr.ObjectId };
            btr.LayoutId = Dict.SetAt(newname, lay);
        }
    }

    public partial class Transaction : DisposableWrapper
    {
        readonly Database db;
        internal readonly List<Action> Undo = new List<Action>();
        readonly List<DBObject> opened = new List<DBObject>();
        bool ended;
        internal Transaction(Database d) { db = d; }

        internal static DBObject Open(ObjectId id, OpenMode mode, bool openErased, Transaction tr)
        {
            if (id.IsNull) throw new AcException("eNullObjectId");
            var o = id.Obj;
            if (o.IsErased && !openErased) throw new AcException("eWasErased");
            o.IsWriteEnabled = mode == OpenMode.ForWrite || (tr != null && tr.opened.Contains(o) && o.IsWriteEnabled);
            if (tr != null && !tr.opened.Contains(o)) tr.opened.Add(o);
            return o;
        }
        public DBObject GetObject(ObjectId id, OpenMode mode) => Open(id, mode, false, this);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => Open(id, mode, openErased, this);

        /// <summary>The object was added to the database (AppendEntity/Add/SetAt); nothing more to do in memory.</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { if (!opened.Contains(obj)) opened.Add(obj); }

        public void Commit()
        {
            if (ended) throw new AcException("eNotTopTransaction");
            End(true);
        }
        public void Abort() { if (!ended) End(false); }
        protected override void DeleteUnmanagedObject() { if (!ended) End(false); }
        void End(bool commit)
        {
            ended = true;
            db.TransactionManager.Pop(this);
            var parent = db.TransactionManager.TopTransaction;
            if (commit && parent != null) parent.Undo.AddRange(Undo);
            else if (!commit) for (int i = Undo.Count - 1; i >= 0; i--) Undo[i]();
            Undo.Clear();
            foreach (var o in opened) o.IsWriteEnabled = false;
        }
    }

    public partial class TransactionManager
    {
        readonly Database db;
        readonly List<Transaction> stack = new List<Transaction>();
        internal TransactionManager(Database d) { db = d; }
        public Transaction StartTransaction() { var t = new Transaction(db); stack.Add(t); return t; }
        public Transaction TopTransaction => stack.Count == 0 ? null : stack[stack.Count - 1];
        internal void Pop(Transaction t) => stack.Remove(t);
    }

    public partial class Database : DisposableWrapper
    {
        /// <summary>The database of the active drawing (AutoCAD's WorkingDatabase).</summary>
        public static Database Working { get; set; }
        long nextHandle = 1;
        internal readonly Dictionary<long, DBObject> Objects = new Dictionary<long, DBObject>();
        internal string CurrentLayoutName = "Model";

        /// <summary>
        /// Both arguments are ignored: every database gets the default tables, layer 0, Standard
        /// styles, model space and Layout1. AutoCAD builds an empty database when
        /// buildDefaultDrawing is false.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            ObjectId Table(SymbolTable t) { Register(t); return t.ObjectId; }
            BlockTableId = Table(new BlockTable());
            LayerTableId = Table(new LayerTable());
            LinetypeTableId = Table(new LinetypeTable());
            TextStyleTableId = Table(new TextStyleTable());
            DimStyleTableId = Table(new DimStyleTable());
            RegAppTableId = Table(new RegAppTable());
            var nod = new DBDictionary(); Register(nod); NamedObjectsDictionaryId = nod.ObjectId;
            Celtype = LinetypeTable.Add(new LinetypeTableRecord { Name = "ByBlock" });
            Celtype = LinetypeTable.Add(new LinetypeTableRecord { Name = "ByLayer" });
            var cont = LinetypeTable.Add(new LinetypeTableRecord { Name = "Continuous", AsciiDescription = "Solid line" });
            Clayer = LayerTable.Add(new LayerTableRecord { Name = "0", LinetypeObjectId = cont });
            Textstyle = TextStyleTable.Add(new TextStyleTableRecord { Name = "Standard", FileName = "arial.ttf" });
            Dimstyle = DimStyleTable.Add(new DimStyleTableRecord { Name = "Standard" });
            RegAppTable.Add(new RegAppTableRecord { Name = "ACAD" });
            var ms = new BlockTableRecord { Name = BlockTableRecord.ModelSpace }; BlockTable.Add(ms);
            var ps = new BlockTableRecord { Name = BlockTableRecord.PaperSpace }; BlockTable.Add(ps);
            var lay = new DBDictionary(); LayoutDictionaryId = NamedObjectsDictionary.SetAt("ACAD_LAYOUT", lay);
            ms.LayoutId = lay.SetAt("Model", new Layout { LayoutName = "Model", BlockTableRecordId = ms.ObjectId });
            ps.LayoutId = lay.SetAt("Layout1", new Layout { LayoutName = "Layout1", BlockTableRecordId = ps.ObjectId });
            var ts = new DBDictionary(); TableStyleDictionaryId = NamedObjectsDictionary.SetAt("ACAD_TABLESTYLE", ts);
            Tablestyle = ts.SetAt("Standard", new TableStyle { Name = "Standard" });
            CurrentSpaceId = ms.ObjectId;
        }

        /// <summary>Makes the object (and what it owns) part of this database: a handle and an id.</summary>
        internal void Register(DBObject o)
        {
            if (o.Database == this) return;
            if (o.Database != null) throw new AcException("eAlreadyInDb");
            o.Database = this; o.Handle = nextHandle++; Objects[o.Handle] = o;
            o.IsErased = false;
            OnUndo(() => { o.IsErased = true; Objects.Remove(o.Handle); o.Database = null; });
            foreach (var c in o.Owned().ToList()) { c.OwnerId = new ObjectId(o); Register(c); }
        }
        internal void OnUndo(Action a) => TransactionManager.TopTransaction?.Undo.Add(a);
        /// <summary>Object by hex handle (as LIST shows it), or null id.</summary>
        public ObjectId GetObjectIdByHandle(string hex)
        {
            long h;
            if (long.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out h) && Objects.TryGetValue(h, out var o)) return new ObjectId(o);
            return ObjectId.Null;
        }

        public TransactionManager TransactionManager { get; }
        public string Filename { get; set; } = "";
        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId LinetypeTableId { get; }
        public ObjectId TextStyleTableId { get; }
        public ObjectId DimStyleTableId { get; }
        public ObjectId RegAppTableId { get; }
        public ObjectId NamedObjectsDictionaryId { get; }
        public ObjectId TableStyleDictionaryId { get; }
        internal ObjectId LayoutDictionaryId;
        /// <summary>No paper space viewports in the stand-in: null.</summary>
        public ObjectId PaperSpaceVportId => ObjectId.Null;
        public ObjectId CurrentSpaceId { get; internal set; }
        internal BlockTable BlockTable => (BlockTable)BlockTableId.Obj;
        internal LayerTable LayerTable => (LayerTable)LayerTableId.Obj;
        internal LinetypeTable LinetypeTable => (LinetypeTable)LinetypeTableId.Obj;
        internal TextStyleTable TextStyleTable => (TextStyleTable)TextStyleTableId.Obj;
        internal DimStyleTable DimStyleTable => (DimStyleTable)DimStyleTableId.Obj;
        internal RegAppTable RegAppTable => (RegAppTable)RegAppTableId.Obj;
        internal DBDictionary NamedObjectsDictionary => (DBDictionary)NamedObjectsDictionaryId.Obj;
        internal BlockTableRecord ModelSpace => (BlockTableRecord)BlockTable[BlockTableRecord.ModelSpace].Obj;

        // System variables kept by the database.
        ObjectId clayer, celtype;
        public ObjectId Clayer { get => clayer; set => clayer = Check(value, typeof(LayerTableRecord)); }
        public ObjectId Celtype { get => celtype; set => celtype = Check(value, typeof(LinetypeTableRecord)); }
        public Color Cecolor { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public LineWeight Celweight { get; set; } = LineWeight.ByLayer;
        public double Celtscale { get; set; } = 1;
        public Transparency Cetransparency { get; set; } = new Transparency(TransparencyMethod.ByLayer);
        public double Ltscale { get; set; } = 1;
        public ObjectId Dimstyle { get; set; }
        public ObjectId Tablestyle { get; set; }
        public ObjectId Textstyle { get; set; }
        public int DimAssoc { get; set; } = 2;
        public double Elevation { get; set; }
        public double Thickness { get; set; }
        public bool TileMode { get; set; } = true;
        public double Plinewid { get; set; }
        /// <summary>The dimension variables of the database (set from a style by SetDimstyleData).</summary>
        public DimStyleTableRecord DimstyleData { get; private set; } = new DimStyleTableRecord { Name = "Standard" };

        static ObjectId Check(ObjectId id, Type t)
        {
            if (id.IsNull || !t.IsInstanceOfType(id.Obj)) throw new AcException("eInvalidInput");
            return id;
        }

        public void SetDimstyleData(DimStyleTableRecord style) { var c = (DimStyleTableRecord)style.Clone(); DimstyleData = c; }

        /// <summary>Purge leaves in ids only what nothing refers to (here: what no entity names as layer, linetype or block).</summary>
        public void Purge(ObjectIdCollection ids)
        {
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var o in Objects.Values.OfType<Entity>().Where(e => !e.IsErased))
            {
                used.Add(o.Layer); used.Add(o.Linetype);
                if (o is BlockReference br) used.Add(br.Name);
            }
            foreach (LayerTableRecord l in LayerTable.Records) used.Add(LinetypeTable.NameOf(l.LinetypeObjectId));
            used.Add("0"); used.Add("ByLayer"); used.Add("ByBlock"); used.Add("Continuous");
            used.Add(((SymbolTableRecord)clayer.Obj).Name);
            foreach (var id in ids.ToList())
                if (id.Obj is SymbolTableRecord r && used.Contains(r.Name)) ids.Remove(id);
        }

        /// <summary>Reads an AutoCAD .lin file and adds the linetype ltName ("*" = all of the file).</summary>
        public void LoadLineTypeFile(string ltName, string filename)
        {
            var path = FindFile(filename);
            if (path == null) throw new AcException("eFileNotFound: " + filename);
            bool found = false;
            LinetypeTableRecord cur = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.StartsWith("*"))
                {
                    cur = null;
                    var comma = line.IndexOf(',');
                    var name = (comma < 0 ? line.Substring(1) : line.Substring(1, comma - 1)).Trim();
                    if (ltName != "*" && !string.Equals(name, ltName, StringComparison.OrdinalIgnoreCase)) continue;
                    found = true;
                    if (LinetypeTable.Has(name)) { if (ltName != "*") throw new AcException("eDuplicateRecordName"); continue; }
                    cur = new LinetypeTableRecord { Name = name, AsciiDescription = comma < 0 ? "" : line.Substring(comma + 1).Trim() };
                    LinetypeTable.Add(cur);
                }
                else if (cur != null && line.StartsWith("A,", StringComparison.OrdinalIgnoreCase))
                {
                    cur.PatternText = line.Substring(2);
                    cur = null;
                }
            }
            if (!found) throw new AcException("eUndefinedLineType: " + ltName);
        }

        /// <summary>
        /// Tries the path as given first. It then looks next to each non-GAC assembly on the call
        /// stack, then the application base directory, then the current directory. AutoCAD instead
        /// searches its support file search path.
        /// </summary>
        static string FindFile(string filename)
        {
            if (File.Exists(filename)) return Path.GetFullPath(filename);
            var name = Path.GetFileName(filename.Replace('\\', '/'));
            var dirs = new List<string>();
            foreach (System.Diagnostics.StackFrame f in new System.Diagnostics.StackTrace().GetFrames() ?? new System.Diagnostics.StackFrame[0])
            {
                var asm = f.GetMethod()?.DeclaringType?.Assembly;
                if (asm != null && asm != typeof(Database).Assembly && !asm.GlobalAssemblyCache && !string.IsNullOrEmpty(asm.Location))
                    dirs.Add(Path.GetDirectoryName(asm.Location));
            }
            dirs.Add(AppDomain.CurrentDomain.BaseDirectory);
            dirs.Add(Environment.CurrentDirectory);
            foreach (var d in dirs)
            {
                var p = Path.Combine(d, name);
                if (File.Exists(p)) return p;
            }
            return null;
        }
    }
}
