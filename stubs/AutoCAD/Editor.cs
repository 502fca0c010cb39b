// AutoCAD stand-in, not Autodesk's library: Autodesk.AutoCAD.EditorInput - prompts answered from the host's typed
// lines, selection sets and filters applied as AutoCAD applies them, jigs driven by one typed point.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK = 5100, Cancel = -5002, None = 5000, Error = -5001, Keyword = -5005, Other = 5028, Modeless = 5027 }

    public partial class KeywordCollection : IEnumerable<string>
    {
        readonly List<string> list = new List<string>();
        public void Add(string globalAndLocalName) => list.Add(globalAndLocalName);
        public string Default { get; set; }
        public int Count => list.Count;
        /// <summary>The keyword typed: its whole name or a beginning that only it has (case-insensitive).</summary>
        internal string Match(string typed)
        {
            typed = typed.Trim(); if (typed.Length == 0) return null;
            var exact = list.FirstOrDefault(k => string.Equals(k, typed.TrimStart('_'), StringComparison.CurrentCultureIgnoreCase));
            if (exact != null) return exact;
            var pre = list.Where(k => k.StartsWith(typed, StringComparison.CurrentCultureIgnoreCase)).ToList();
            return pre.Count == 1 ? pre[0] : null;
        }
        public IEnumerator<string> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public abstract partial class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        /// <summary>The prompt as AutoCAD writes it: keywords and default before the closing colon.</summary>
        internal string Text(string def = null)
        {
            var m = (Message ?? "").TrimEnd(); bool colon = m.EndsWith(":");
            if (colon) m = m.Substring(0, m.Length - 1).TrimEnd();
            if (AppendKeywordsToMessage && Keywords.Count > 0) m += " [" + string.Join("/", Keywords) + "]";
            if (def != null) m += " <" + def + ">";
            return m + (colon ? ": " : " ");
        }
    }
    public partial class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }
    public partial class PromptIntegerOptions : PromptOptions
    {
        int def;
        public PromptIntegerOptions(string message) : base(message) { }
        /// <summary>Given on an empty line (the callers set only this, so it also switches UseDefaultValue on).</summary>
        public int DefaultValue { get => def; set { def = value; UseDefaultValue = true; } }
        public bool UseDefaultValue { get; set; }
        public bool AllowNone { get; set; }
    }
    public partial class PromptStringOptions : PromptOptions
    {
        string def;
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        /// <summary>
        /// The string default is coupled to UseDefaultValue in the same way, unlike AutoCAD, where
        /// UseDefaultValue must be set separately.
        /// </summary>
        public string DefaultValue { get => def; set { def = value; UseDefaultValue = true; } }
        public bool UseDefaultValue { get; set; }
    }
    public partial class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string messageAndKeywords) : base(messageAndKeywords) { }
        public bool AllowNone { get; set; }
    }
    public partial class PromptEntityOptions : PromptOptions
    {
        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }
    public partial class PromptSelectionOptions
    {
        public PromptSelectionOptions() { }
        public string MessageForAdding { get; set; }
        public bool SingleOnly { get; set; }
    }

    public partial class PromptResult
    {
        internal PromptResult(PromptStatus s, string str) { Status = s; StringResult = str; }
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
    }
    public partial class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus s, Point3d v, string str = null) : base(s, str) { Value = v; }
        public Point3d Value { get; }
    }
    public partial class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus s, int v, string str = null) : base(s, str) { Value = v; }
        public int Value { get; }
    }
    public partial class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus s, ObjectId id, Point3d p) : base(s, null) { ObjectId = id; PickedPoint = p; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }
    public partial class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus s, SelectionSet v) { Status = s; Value = v; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public partial class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }
    public partial class SelectionSet : IEnumerable<SelectedObject>
    {
        readonly List<SelectedObject> list;
        internal SelectionSet(IEnumerable<ObjectId> ids) { list = ids.Select(i => new SelectedObject(i)).ToList(); }
        public int Count => list.Count;
        public SelectedObject this[int index] => list[index];
        public ObjectId[] GetObjectIds() => list.Select(s => s.ObjectId).ToArray();
        public IEnumerator<SelectedObject> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    /// <summary>A selection filter: the DXF groups ANDed, with -4 "&lt;OR" ... "OR&gt;" (AND, NOT, XOR) groupings.</summary>
    public partial class SelectionFilter
    {
        readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }

        internal bool Matches(Entity e)
        {
            int i = 0;
            var r = Group(e, ref i, "AND");
            return r;
        }
        bool Group(Entity e, ref int i, string op)
        {
            var results = new List<bool>();
            while (i < values.Length)
            {
                var tv = values[i++];
                if (tv.TypeCode == -4)
                {
                    var s = Convert.ToString(tv.Value).Trim().ToUpperInvariant();
                    if (s.StartsWith("<")) { results.Add(Group(e, ref i, s.Substring(1))); continue; }
                    if (s.EndsWith(">")) break;
                }
                results.Add(Item(e, tv));
            }
            switch (op)
            {
                case "OR": return results.Any(b => b);
                case "XOR": return results.Count(b => b) == 1;
                case "NOT": return !results.All(b => b);
                default: return results.All(b => b);
            }
        }
        static bool Item(Entity e, TypedValue tv)
        {
            string s = Convert.ToString(tv.Value, CultureInfo.InvariantCulture);
            switch (tv.TypeCode)
            {
                case 0: return WildMatch(e.GetRXClass().DxfName, s);
                case 8: return WildMatch(e.Layer, s);
                case 2: return e is BlockReference br && !(e is Table) && WildMatch(br.Name, s);
                case 1: return (e is DBText t && WildMatch(t.TextString, s)) || (e is MText m && WildMatch(m.Contents, s));
                case 7:
                    var style = e is DBText t2 ? t2.TextStyleId : e is MText m2 ? m2.TextStyleId : ObjectId.Null;
                    return !style.IsNull && WildMatch(((SymbolTableRecord)style.GetObject(OpenMode.ForRead)).Name, s);
                case 6: return WildMatch(e.Linetype, s);
                case 62: return e.ColorIndex == Convert.ToInt32(tv.Value);
                case 67: return (Convert.ToInt32(tv.Value) != 0) == (Host.Host.SpaceName(e) == BlockTableRecord.PaperSpace);
                case 70: return e is Polyline p && ((p.Closed ? 1 : 0) | (p.Plinegen ? 128 : 0)) == Convert.ToInt32(tv.Value);
                case 90: return e is Polyline p2 && p2.NumberOfVertices == Convert.ToInt32(tv.Value);
                case 1001: return e.XDataList.Any(kv => WildMatch(kv.Key, s));
                case 1000: return e.XDataList.Any(kv => kv.Value.Any(x => x.TypeCode == 1000 && WildMatch(Convert.ToString(x.Value), s)));
                // Any other group code makes the entity fail the whole filter here, whereas
                // AutoCAD filters on many more DXF group codes.
                default: return false;
            }
        }

        /// <summary>AutoCAD's wildcards: * ? # @ . ~ [..] ` and commas between alternatives; case-insensitive.</summary>
        public static bool WildMatch(string text, string pattern)
        {
            text = text ?? "";
            foreach (var alt in SplitAlternatives(pattern ?? ""))
            {
                var p = alt; bool not = false;
                if (p.StartsWith("~")) { not = true; p = p.Substring(1); }
                if (Regex.IsMatch(text, "^" + ToRegex(p) + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) != not) return true;
            }
            return false;
        }
        static IEnumerable<string> SplitAlternatives(string p)
        {
            var cur = new System.Text.StringBuilder();
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] == '`' && i + 1 < p.Length) { cur.Append(p[i]).Append(p[++i]); continue; }
                if (p[i] == ',') { yield return cur.ToString(); cur.Clear(); continue; }
                cur.Append(p[i]);
            }
            yield return cur.ToString();
        }
        static string ToRegex(string p)
        {
            var r = new System.Text.StringBuilder();
            for (int i = 0; i < p.Length; i++)
            {
                char c = p[i];
                switch (c)
                {
                    case '`': if (i + 1 < p.Length) r.Append(Regex.Escape(p[++i].ToString())); break;
                    case '*': r.Append(".*"); break;
                    case '?': r.Append('.'); break;
                    case '#': r.Append("[0-9]"); break;
                    case '@': r.Append("\\p{L}"); break;
                    case '.': r.Append("[^\\p{L}0-9]"); break;
                    case '[':
                        int end = p.IndexOf(']', i + 1);
                        if (end < 0) { r.Append("\\["); break; }
                        var set = p.Substring(i + 1, end - i - 1); i = end;
                        r.Append(set.StartsWith("~") ? "[^" + Regex.Escape(set.Substring(1)).Replace("\\-", "-") + "]" : "[" + Regex.Escape(set).Replace("\\-", "-") + "]");
                        break;
                    default: r.Append(Regex.Escape(c.ToString())); break;
                }
            }
            return r.ToString();
        }
    }

    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }
    [Flags] public enum UserInputControls { NoDwgLimitsChecking = 1, NullResponseAccepted = 8, Accept3dCoordinates = 128, GovernedByOrthoMode = 0x800 }

    public partial class JigPromptPointOptions : PromptOptions
    {
        public JigPromptPointOptions() : base("") { }
        public JigPromptPointOptions(string message) : base(message) { }
        public UserInputControls UserInputControls { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    /// <summary>What a jig's Sampler asks: the host answers with the next typed point.</summary>
    public partial class JigPrompts
    {
        readonly Editor ed;
        internal PromptResult Last;
        internal JigPrompts(Editor e) { ed = e; }
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var o = new PromptPointOptions(options.Message) { AllowNone = (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0, BasePoint = options.BasePoint, UseBasePoint = options.UseBasePoint };
            foreach (var k in options.Keywords) o.Keywords.Add(k);
            var r = ed.GetPoint(o);
            Last = r;
            return r;
        }
    }

    public abstract partial class Jig { }
    public abstract partial class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; set; }
        public Entity GetEntity() => Entity;
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool Update();
        internal SamplerStatus RunSampler(JigPrompts p) => Sampler(p);
        internal bool RunUpdate() => Update();
    }

    public partial class EditorUserInteraction : IDisposable
    {
        /// <summary>
        /// End and Dispose do nothing in this stub; in AutoCAD, ending the interaction shows again
        /// the window that StartUserInteraction hid.
        /// </summary>
        public void End() { }
        public void Dispose() { }
    }

    /// <summary>The command line: prompts write their message to the host output and read the next typed line.</summary>
    public sealed partial class Editor
    {
        readonly Document doc;
        internal Editor(Document d) { doc = d; }
        /// <summary>
        /// This is always ObjectId.Null in this stub, whereas AutoCAD gives the id of the active
        /// viewport.
        /// </summary>
        public ObjectId CurrentViewportObjectId => ObjectId.Null;
        internal ViewTableRecord View = new ViewTableRecord();
        internal ObjectId[] Implied = new ObjectId[0];

        public void WriteMessage(string message, params object[] parameter)
            => Host.Host.Out.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));

        /// <summary>Next typed line after writing the prompt (null = cancel: "*CANCEL*" or end of input).</summary>
        internal string Ask(string prompt)
        {
            Host.Host.Out.Write(prompt);
            var line = Host.Host.Current?.NextLine();
            Host.Host.Out.WriteLine(line ?? "*Cancel*");
            return line == null || line.Trim().Equals("*CANCEL*", StringComparison.OrdinalIgnoreCase) ? null : line.Trim();
        }

        internal static bool TryPoint(string s, out Point3d p)
        {
            p = default(Point3d);
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var d = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d[i])) return false;
            p = new Point3d(d[0], d[1], d[2]);
            return true;
        }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                var s = Ask(options.Text());
                if (s == null) return new PromptPointResult(PromptStatus.Cancel, default(Point3d));
                if (s.Length == 0) return new PromptPointResult(PromptStatus.None, default(Point3d));
                if (TryPoint(s, out var p)) return new PromptPointResult(PromptStatus.OK, p);
                var k = options.Keywords.Match(s);
                if (k != null) return new PromptPointResult(PromptStatus.Keyword, default(Point3d), k);
                WriteMessage("\nPoint or option keyword required.");
            }
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            var text = options.Text(options.UseDefaultValue ? options.DefaultValue.ToString() : null);
            while (true)
            {
                var s = Ask(text);
                if (s == null) return new PromptIntegerResult(PromptStatus.Cancel, 0);
                if (s.Length == 0) return options.UseDefaultValue ? new PromptIntegerResult(PromptStatus.OK, options.DefaultValue) : new PromptIntegerResult(PromptStatus.None, 0);
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)) return new PromptIntegerResult(PromptStatus.OK, v);
                var k = options.Keywords.Match(s);
                if (k != null) return new PromptIntegerResult(PromptStatus.Keyword, 0, k);
                WriteMessage("\nRequires an integer value or option keyword.");
            }
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            var s = Ask(options.Text(options.UseDefaultValue ? options.DefaultValue : null));
            if (s == null) return new PromptResult(PromptStatus.Cancel, null);
            if (s.Length == 0 && options.UseDefaultValue) return new PromptResult(PromptStatus.OK, options.DefaultValue);
            if (!options.AllowSpaces && s.IndexOf(' ') >= 0) s = s.Substring(0, s.IndexOf(' '));
            return new PromptResult(PromptStatus.OK, s);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            var text = options.Text(options.Keywords.Default);
            while (true)
            {
                var s = Ask(text);
                if (s == null) return new PromptResult(PromptStatus.Cancel, null);
                if (s.Length == 0)
                {
                    if (options.Keywords.Default != null) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    if (options.AllowNone) return new PromptResult(PromptStatus.None, "");
                }
                else
                {
                    var k = options.Keywords.Match(s);
                    if (k != null) return new PromptResult(PromptStatus.OK, k);
                }
                WriteMessage("\nInvalid option keyword.");
            }
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var s = Ask(options.Text());
                if (s == null) return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null, default(Point3d));
                if (s.Length == 0) return new PromptEntityResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error, ObjectId.Null, default(Point3d));
                var k = options.Keywords.Match(s);
                if (k != null) return new PromptEntityResult(PromptStatus.Keyword, ObjectId.Null, default(Point3d)) { StringResult = k };
                var id = doc.Database.GetObjectIdByHandle(s);
                if (!id.IsNull && id.Obj is Entity e && !e.IsErased && e.OwnerId == doc.Database.CurrentSpaceId)
                {
                    var ext = e.Bounds;
                    // The entity is named by its typed handle, and PickedPoint is the minimum
                    // corner of its bounds (or the origin when it has none), not the point the
                    // user clicked as in AutoCAD.
                    return new PromptEntityResult(PromptStatus.OK, id, ext?.MinPoint ?? default(Point3d));
                }
                WriteMessage("\n*Invalid selection*");
            }
        }

        IEnumerable<ObjectId> All(SelectionFilter filter, bool currentSpaceOnly)
        {
            var db = doc.Database;
            return db.BlockTable.Records.OfType<BlockTableRecord>()
                .Where(b => currentSpaceOnly ? b.ObjectId == db.CurrentSpaceId : b.IsLayout)
                .SelectMany(b => b.Entities).Where(e => !e.IsErased && (filter == null || filter.Matches(e))).Select(e => e.ObjectId);
        }
        static PromptSelectionResult Result(IEnumerable<ObjectId> ids)
        {
            var l = ids.ToList();
            return l.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(l));
        }

        public PromptSelectionResult SelectAll(SelectionFilter filter) => Result(All(filter, false));
        public PromptSelectionResult SelectImplied() => Result(Implied.Where(i => !i.IsErased));
        public void SetImpliedSelection(ObjectId[] selectedObjects) => Implied = selectedObjects ?? new ObjectId[0];

        /// <summary>One typed line: handles separated by spaces, or ALL; the filter drops what does not match.
        /// A command flagged UsePickSet takes the implied (pick-first) selection instead, when there is one.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            if (Host.Host.Current != null && (Host.Host.Current.CommandFlags & CommandFlags.UsePickSet) != 0 && Implied.Length > 0)
            {
                var imp = Implied; Implied = new ObjectId[0];
                return Result(imp.Where(i => !i.IsErased && (filter == null || filter.Matches((Entity)i.Obj))));
            }
            var s = Ask((options.MessageForAdding ?? "\nSelect objects:").TrimEnd() + " ");
            if (s == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
            IEnumerable<ObjectId> ids;
            if (s.Equals("ALL", StringComparison.OrdinalIgnoreCase)) ids = All(filter, true);
            else
            {
                var l = new List<ObjectId>();
                foreach (var h in s.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var id = doc.Database.GetObjectIdByHandle(h);
                    if (id.IsNull || !(id.Obj is Entity e) || e.IsErased || e.OwnerId != doc.Database.CurrentSpaceId) { WriteMessage("\n*Invalid selection* " + h); continue; }
                    if (filter == null || filter.Matches(e)) { if (!l.Contains(id)) l.Add(id); }
                    else WriteMessage("\n1 was filtered out.");
                }
                ids = l;
            }
            if (options.SingleOnly) ids = ids.Take(1);
            return Result(ids);
        }

        /// <summary>The next typed point drives the jig's Sampler and Update.</summary>
        public PromptResult Drag(Jig jig)
        {
            // Only an EntityJig gets past this cast, while AutoCAD's Drag also takes a DrawJig.
            var ej = (EntityJig)jig;
            var prompts = new JigPrompts(this);
            // The Sampler runs once and Update at most once for each Drag call, unlike AutoCAD,
            // which keeps sampling as the cursor moves until a point is accepted.
            var st = ej.RunSampler(prompts);
            var r = prompts.Last ?? new PromptResult(PromptStatus.OK, null);
            if (r.Status == PromptStatus.OK && st != SamplerStatus.Cancel) ej.RunUpdate();
            if (st == SamplerStatus.Cancel && r.Status == PromptStatus.OK) return new PromptResult(PromptStatus.Cancel, null);
            return new PromptResult(r.Status, r.StringResult);
        }

        public ViewTableRecord GetCurrentView()
            => new ViewTableRecord { CenterPoint = View.CenterPoint, Height = View.Height, Width = View.Width, Target = View.Target, ViewDirection = View.ViewDirection, ViewTwist = View.ViewTwist };
        /// <summary>
        /// The record is only stored for GetCurrentView to copy from; the display is not changed,
        /// unlike AutoCAD, which moves the view.
        /// </summary>
        public void SetCurrentView(ViewTableRecord value) => View = value;
        /// <summary>
        /// The window argument is ignored and nothing is hidden, unlike AutoCAD, which hides the
        /// window while the user works in the drawing.
        /// </summary>
        public EditorUserInteraction StartUserInteraction(System.Windows.Window window) => new EditorUserInteraction();
    }
}
