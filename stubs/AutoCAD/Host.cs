// AutoCAD stand-in, not Autodesk's library: the host that does AutoCAD's part for the console and the tests - loads
// the plug-in, runs typed commands (the plug-in's and the built-ins PLINE, DIMALIGNED, LIST), answers prompts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Host
{
    public partial class Host
    {
        internal static Host Current;
        internal static TextWriter Out => Current?.Output ?? TextWriter.Null;
        readonly LinkedList<string> input = new LinkedList<string>();
        readonly List<string> sent = new List<string>();
        readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, CommandFlags> flags = new Dictionary<string, CommandFlags>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Action> builtIns;
        IExtensionApplication app;
        int drawings;

        public Host(TextWriter output)
        {
            Output = output;
            Current = this;
            // Only these three AutoCAD commands are imitated. Any other name the plug-in does not
            // register gets the unknown-command message, where AutoCAD would run its own command.
            builtIns = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase) { ["PLINE"] = Pline, ["DIMALIGNED"] = DimAligned, ["LIST"] = List };
        }

        public TextWriter Output { get; }
        public Document Document => CoreApp.DocumentManager.MdiActiveDocument;
        /// <summary>Flags of the command that runs now.</summary>
        public CommandFlags CommandFlags { get; private set; }

        /// <summary>Creates the plug-in's IExtensionApplication, calls Initialize and registers its [CommandMethod]s.</summary>
        public void Load(Assembly plugin)
        {
            Type[] types;
            try { types = plugin.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            foreach (var t in types)
            {
                MethodInfo[] ms;
                try { ms = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly); }
                catch (System.Exception) { continue; }
                foreach (var m in ms)
                {
                    object[] attrs;
                    try { attrs = m.GetCustomAttributes(typeof(CommandMethodAttribute), false); } catch (System.Exception) { continue; }
                    foreach (CommandMethodAttribute a in attrs) { commands[a.GlobalName] = m; flags[a.GlobalName] = a.Flags; }
                }
            }
            var appType = types.FirstOrDefault(t => { try { return !t.IsAbstract && typeof(IExtensionApplication).IsAssignableFrom(t); } catch (TypeLoadException) { return false; } });  // a type with a WPF field does not load under mono
            if (appType == null) return;
            app = (IExtensionApplication)Activator.CreateInstance(appType);
            app.Initialize();
        }

        /// <summary>A fresh drawing (default tables) becomes the active document.</summary>
        public Document NewDrawing(string fileName = null)
        {
            var db = new Database(true, false);
            db.Filename = fileName ?? Path.Combine(Path.GetTempPath(), "Drawing" + (++drawings) + ".dwg");
            Database.Working = db;
            var doc = new Document(db, db.Filename);
            CoreApp.DocumentManager.MdiActiveDocument = doc;
            return doc;
        }

        public void Terminate() { app?.Terminate(); app = null; }

        internal void Send(string text) => sent.AddRange(Lines(text));
        static IEnumerable<string> Lines(string text)
        {
            var l = (text ?? "").Replace("\r\n", "\n").Split('\n').ToList();
            if (l.Count > 0 && l[l.Count - 1].Length == 0) l.RemoveAt(l.Count - 1);
            return l;
        }
        internal string NextLine()
        {
            if (input.Count == 0) return null;
            var s = input.First.Value; input.RemoveFirst(); return s;
        }

        /// <summary>Runs the typed lines: each line at the command prompt names a command; prompts take the next lines.
        /// A command's exception is reported and the run goes on; text from SendStringToExecute runs right after the command.</summary>
        public void Run(string typedInput)
        {
            Current = this;
            foreach (var l in Lines(typedInput)) input.AddLast(l);
            string line;
            while ((line = NextLine()) != null)
            {
                var name = line.Trim();
                if (name.Length == 0) continue;
                Output.WriteLine("Command: " + name);
                RunCommand(name);
                for (int i = sent.Count - 1; i >= 0; i--) input.AddFirst(sent[i]);
                sent.Clear();
            }
        }

        void RunCommand(string name)
        {
            // The '_', '.' and '-' prefixes are all simply dropped, so '-NAME' runs the same
            // method as 'NAME'. In AutoCAD, '-' selects a command's command-line form.
            var bare = name.TrimStart('_', '.', '-');
            CommandFlags = flags.TryGetValue(bare, out var f) ? f : CommandFlags.Modal;
            try
            {
                if (commands.TryGetValue(bare, out var m))
                {
                    object target = null;
                    if (!m.IsStatic && !Document.CommandObjects.TryGetValue(m.DeclaringType, out target))
                        Document.CommandObjects[m.DeclaringType] = target = Activator.CreateInstance(m.DeclaringType);
                    m.Invoke(target, null);
                }
                else if (builtIns.TryGetValue(bare, out var b)) b();
                else Output.WriteLine("Unknown command \"" + name.ToUpperInvariant() + "\".  Press F1 for help.");
            }
            catch (System.Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                Output.WriteLine("Klaida/Error: " + ex.GetType().FullName + ": " + ex.Message);
            }
            finally { if ((CommandFlags & CommandFlags.Redraw) == 0) Ed.SetImpliedSelection(null); CommandFlags = CommandFlags.Modal; }
        }

        Editor Ed => Document.Editor;
        Database Db => Document.Database;

        void Add(Entity e)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForWrite);
                space.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
                tr.Commit();
            }
        }

        /// <summary>PLINE: points until an empty line; C closes, U takes back the last point.</summary>
        void Pline()
        {
            var pts = new List<Point3d>();
            bool closed = false;
            var r = Ed.GetPoint(new PromptPointOptions("\nSpecify start point:"));
            if (r.Status != PromptStatus.OK) return;
            pts.Add(r.Value);
            Out.WriteLine("Current line-width is " + Entity.F(Db.Plinewid));
            while (true)
            {
                var o = new PromptPointOptions("\nSpecify next point or:") { AllowNone = true };
                // Only Close and Undo are offered, whereas AutoCAD's PLINE also has Arc,
                // Halfwidth, Length and Width options.
                o.Keywords.Add("Close"); o.Keywords.Add("Undo");
                r = Ed.GetPoint(o);
                if (r.Status == PromptStatus.OK) pts.Add(r.Value);
                else if (r.Status == PromptStatus.Keyword && r.StringResult == "Undo") { if (pts.Count > 1) pts.RemoveAt(pts.Count - 1); }
                else if (r.Status == PromptStatus.Keyword && pts.Count >= 2) { closed = true; break; }
                else if (r.Status == PromptStatus.Keyword) continue;
                else if (r.Status == PromptStatus.Cancel && pts.Count < 2) return;
                else break;
            }
            if (pts.Count < 2) return;
            var pl = new Polyline();
            pl.SetDatabaseDefaults(Db);
            for (int i = 0; i < pts.Count; i++) pl.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), 0, Db.Plinewid, Db.Plinewid);
            pl.Closed = closed;
            pl.Elevation = Db.Elevation;
            Add(pl);
        }

        /// <summary>DIMALIGNED: two extension line origins and the dimension line location.</summary>
        void DimAligned()
        {
            var p1 = Ed.GetPoint(new PromptPointOptions("\nSpecify first extension line origin:"));
            if (p1.Status != PromptStatus.OK) return;
            var p2 = Ed.GetPoint(new PromptPointOptions("\nSpecify second extension line origin:"));
            if (p2.Status != PromptStatus.OK) return;
            // This stub takes only the three points, while AutoCAD also offers Mtext, Text and
            // Angle at this prompt and object selection at the first one.
            var p3 = Ed.GetPoint(new PromptPointOptions("\nSpecify dimension line location:"));
            if (p3.Status != PromptStatus.OK) return;
            var d = new AlignedDimension(p1.Value, p2.Value, p3.Value, "", Db.Dimstyle);
            d.SetDatabaseDefaults(Db);
            Add(d);
            Out.WriteLine("Dimension text = " + Entity.F(d.Measurement));
        }

        /// <summary>LIST: every entity of model space with its handle, type, layer, linetype, colour, lineweight and data.</summary>
        void List()
        {
            // This lists every model space entity that is not erased without asking for objects,
            // whereas AutoCAD's LIST first prompts for a selection.
            foreach (var e in Db.ModelSpace.Entities.Where(x => !x.IsErased)) Output.Write(Describe(e));
        }

        /// <summary>The LIST text of one entity.</summary>
        public static string Describe(Entity e)
        {
            var w = new StringWriter();
            w.WriteLine(e.GetRXClass().DxfName + " Handle=" + e.HandleText + " Layer=\"" + e.Layer + "\" Linetype=\"" + e.Linetype + "\" Color=" + e.Color
                + " LineWeight=" + e.LineWeight + " LinetypeScale=" + Entity.F(e.LinetypeScale) + " Transparency=" + e.Transparency + (e.Visible ? "" : " invisible"));
            foreach (var l in e.ListData()) w.WriteLine("  " + l);
            foreach (var kv in e.XDataList)
            {
                w.WriteLine("  XData " + kv.Key);
                foreach (var tv in kv.Value) w.WriteLine("    " + tv.TypeCode + ":" + Convert.ToString(tv.Value, System.Globalization.CultureInfo.InvariantCulture));
            }
            return w.ToString();
        }

        internal static string SpaceName(Entity e) => (e.OwnerId.Obj as BlockTableRecord)?.Name ?? "";
    }
}
