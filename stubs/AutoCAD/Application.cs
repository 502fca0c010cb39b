// AutoCAD stand-in, not Autodesk's library: Autodesk.AutoCAD.ApplicationServices (and .Core) - the application,
// its documents and system variables. Dialogs are shown as they are; alerts go to the host output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentLock : IDisposable { public void Dispose() { } }

    public partial class Document
    {
        internal Document(Database db, string name) { Database = db; Name = name; Editor = new Editor(this); }
        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; }
        internal readonly Dictionary<Type, object> CommandObjects = new Dictionary<Type, object>();
        public DocumentLock LockDocument() => new DocumentLock();
        /// <summary>Queues the text as typed input, run after the current command.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
            => Host.Host.Current?.Send(command);
    }

    public partial class DocumentCollection : IEnumerable<Document>
    {
        internal readonly List<Document> List = new List<Document>();
        public Document MdiActiveDocument { get; internal set; }
        public int Count => List.Count;
        public IEnumerator<Document> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
    }

    public sealed partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Autodesk.AutoCAD.Windows.Window MainWindow => Core.Application.MainWindow;
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
        public static void ShowAlertDialog(string message) => Core.Application.ShowAlertDialog(message);
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form formToShow) => Core.Application.ShowModalDialog(formToShow);
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => Core.Application.ShowModalWindow(owner, formToShow, persistSizeAndPosition);
        public static bool? ShowModalWindow(System.Windows.Window owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => Core.Application.ShowModalWindow(owner, formToShow, persistSizeAndPosition);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public sealed partial class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static Autodesk.AutoCAD.Windows.Window MainWindow { get; } = new Autodesk.AutoCAD.Windows.Window();
        static readonly Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["ACADVER"] = "24.3s (LMS Tech)", ["HPANG"] = 0.0, ["HPASSOC"] = (short)1, ["HPCOLOR"] = ".", ["HPNAME"] = "ANSI31",
            ["HPSCALE"] = 1.0, ["HPSEPARATE"] = (short)0, ["HPTRANSPARENCY"] = "use current", ["SNAPBASE"] = new Point2d(0, 0),
            ["SNAPMODE"] = (short)0, ["SNAPSTYL"] = (short)0, ["SNAPTYPE"] = (short)0, ["SNAPUNIT"] = new Point2d(10, 10),
            ["PICKFIRST"] = (short)1, ["CMDECHO"] = (short)1, ["OSMODE"] = (short)4133, ["FILEDIA"] = (short)1, ["DWGNAME"] = "",
            ["TEXTSIZE"] = 2.5, ["ORTHOMODE"] = (short)0,
        };
        static Database Db => DocumentManager.MdiActiveDocument?.Database ?? Database.Working;

        /// <summary>Known variables; those the database keeps (CLAYER, CECOLOR, CELTYPE, LTSCALE, PLINEWID...) come from it.</summary>
        public static object GetSystemVariable(string name)
        {
            var db = Db;
            switch (name.ToUpperInvariant())
            {
                case "CLAYER": return db.LayerTable.NameOf(db.Clayer);
                case "CELTYPE": return db.LinetypeTable.NameOf(db.Celtype);
                case "CECOLOR": return db.Cecolor.ToString();
                case "CELWEIGHT": return (int)db.Celweight;
                case "CELTSCALE": return db.Celtscale;
                case "LTSCALE": return db.Ltscale;
                case "PLINEWID": return db.Plinewid;
                case "DIMASSOC": return (short)db.DimAssoc;
                case "TILEMODE": return (short)(db.TileMode ? 1 : 0);
                case "ELEVATION": return db.Elevation;
                case "THICKNESS": return db.Thickness;
                case "DWGNAME": return System.IO.Path.GetFileName(DocumentManager.MdiActiveDocument?.Name ?? "");
            }
            if (!vars.TryGetValue(name, out var v)) throw new AcException("eInvalidInput");
            return v;
        }

        public static void SetSystemVariable(string name, object value)
        {
            var db = Db;
            var s = Convert.ToString(value, CultureInfo.InvariantCulture);
            switch (name.ToUpperInvariant())
            {
                case "CLAYER": db.Clayer = db.LayerTable[s]; return;
                case "CELTYPE": db.Celtype = db.LinetypeTable[s]; return;
                case "CECOLOR":
                    db.Cecolor = s.Equals("BYLAYER", StringComparison.OrdinalIgnoreCase) ? Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        : s.Equals("BYBLOCK", StringComparison.OrdinalIgnoreCase) ? Color.FromColorIndex(ColorMethod.ByBlock, 0)
                        : Color.FromColorIndex(ColorMethod.ByAci, short.Parse(s, CultureInfo.InvariantCulture));
                    return;
                case "CELWEIGHT": db.Celweight = (LineWeight)Convert.ToInt32(value); return;
                case "CELTSCALE": db.Celtscale = Convert.ToDouble(value, CultureInfo.InvariantCulture); return;
                case "LTSCALE": db.Ltscale = Convert.ToDouble(value, CultureInfo.InvariantCulture); return;
                case "PLINEWID": db.Plinewid = Convert.ToDouble(value, CultureInfo.InvariantCulture); return;
                case "DIMASSOC": db.DimAssoc = Convert.ToInt32(value); return;
                case "TILEMODE": db.TileMode = Convert.ToInt32(value) != 0; return;
                case "ELEVATION": db.Elevation = Convert.ToDouble(value, CultureInfo.InvariantCulture); return;
                case "THICKNESS": db.Thickness = Convert.ToDouble(value, CultureInfo.InvariantCulture); return;
            }
            if (!vars.ContainsKey(name)) throw new AcException("eInvalidInput");
            vars[name] = value;
        }

        public static void ShowAlertDialog(string message) => Host.Host.Out.WriteLine("\n[Alert] " + message);
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form formToShow) => formToShow.ShowDialog();
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => formToShow.ShowDialog();
        public static bool? ShowModalWindow(System.Windows.Window owner, System.Windows.Window formToShow, bool persistSizeAndPosition)
        { formToShow.Owner = owner; return formToShow.ShowDialog(); }
        public static bool? ShowModalWindow(System.Windows.Window formToShow) => formToShow.ShowDialog();
    }
}
