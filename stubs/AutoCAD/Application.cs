// AutoCAD stand-in, not Autodesk's library: Autodesk.AutoCAD.ApplicationServices (and .Core) - the application,
// its documents and system variables. Dialogs are shown as they are; alerts go to the host output.
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// The returned lock does nothing on Dispose, whereas AutoCAD's LockDocument takes a
        /// document lock that Dispose releases.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();
        /// <summary>Queues the text as typed input, run after the current command.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
            => Host.Host.Current?.Send(command);
    }

    public partial class DocumentCollection
    {
        public Document MdiActiveDocument { get; internal set; }
    }

    public sealed partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Autodesk.AutoCAD.Windows.Window MainWindow => Core.Application.MainWindow;
        public static void ShowAlertDialog(string message) => Core.Application.ShowAlertDialog(message);
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form formToShow) => Core.Application.ShowModalDialog(formToShow);
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => Core.Application.ShowModalWindow(owner, formToShow, persistSizeAndPosition);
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
        };
        /// <summary>The system variables ZKada reads or sets that the database does not keep.</summary>
        public static object GetSystemVariable(string name)
        {
            if (!vars.TryGetValue(name, out var v)) throw new AcException("eInvalidInput");
            return v;
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (!vars.ContainsKey(name)) throw new AcException("eInvalidInput");
            vars[name] = value;
        }

        public static void ShowAlertDialog(string message) => Host.Host.Out.WriteLine("\n[Alert] " + message);
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form formToShow) => formToShow.ShowDialog();
        /// <summary>
        /// This ignores owner and persistSizeAndPosition and simply shows the window, whereas
        /// AutoCAD parents the window to owner and, when asked, keeps its size and position between
        /// showings.
        /// </summary>
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => formToShow.ShowDialog();
        public static bool? ShowModalWindow(System.Windows.Window owner, System.Windows.Window formToShow, bool persistSizeAndPosition)
        { formToShow.Owner = owner; return formToShow.ShowDialog(); }
    }
}
