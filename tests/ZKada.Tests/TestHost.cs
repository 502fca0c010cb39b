using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZKada.Tests
{
    // The AutoCAD stand-in's host with ZKada loaded once per test run (Initialize runs once);
    // each test gets a fresh drawing. Modal Windows Forms boxes are answered by Modals.
    public static class TestHost
    {
        private static Host host;
        private static readonly StringWriter output = new StringWriter();
        public static string InitializeOutput { get; private set; }

        // A fresh drawing; the licence in the state that follows a passed check when licensed is true.
        public static Host Start(bool licensed = true)
        {
            // The host and ZKada are created and loaded only on the first call, so Initialize runs
            // once per test run. Modals starts first so that boxes shown during loading are
            // answered.
            if (host == null)
            {
                Modals.Start();
                host = new Host(output);
                host.NewDrawing();
                host.Load(typeof(MyCommands).Assembly);
                // Captured once; later Start calls leave it as it was after loading.
                InitializeOutput = output.ToString() + string.Join("\n", Modals.Texts);
            }
            host.NewDrawing();
            // Cleared after NewDrawing, so output and message texts start empty for each test.
            output.GetStringBuilder().Clear();
            Modals.Texts.Clear();
            Modals.Answers.Clear();
            // Set on every Start, since a test may leave the licence in either state.
            SetLicenceActive(licensed);
            return host;
        }

        // Inside tests alone: the state the licence object is in after a passed check.
        public static void SetLicenceActive(bool active) =>
            typeof(JalveBex.Dravirio_License).GetField("mvar_IsActive", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(MyCommands.AppLicense, active);

        // Runs typed input and returns what the host wrote meanwhile.
        public static string Run(string typedInput)
        {
            // The writer is never cleared inside a test, so only the text appended after start
            // belongs to this run.
            int start = output.GetStringBuilder().Length;
            host.Run(typedInput);
            return output.ToString().Substring(start);
        }

        public static Database Db => Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;

        // The model space entities of type T (opened for read in a transaction that is then closed).
        public static List<T> Entities<T>() where T : Entity
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(Db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                var list = ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
                tr.Commit();
                return list;
            }
        }
    }

    // Answers modal Windows Forms boxes (MessageBox) from a background thread: records the text and presses
    // the button of the next queued answer (or closes the box).
    public static class Modals
    {
        public static readonly List<string> Texts = new List<string>();
        public static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        private static Thread thread;

        public static void Start()
        {
            // Only one answering thread exists for the whole run.
            if (thread != null) return;
            thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
        }

        private static void Loop()
        {
            // Remembers boxes already handled so a box still closing is not answered twice. The
            // set never shrinks.
            var answered = new HashSet<Form>();
            while (true)
            {
                Thread.Sleep(50);
                Form[] forms;
                try { forms = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                foreach (var form in forms.Where(f => f.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm" && !answered.Contains(f)))
                {
                    answered.Add(form);
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string;
                    // Recorded as "title: text", which is the form the tests compare against.
                    lock (Texts) Texts.Add(form.Text + ": " + text);
                    DialogResult answer;
                    // An empty queue gives None. No button carries None, so the box is then closed
                    // instead.
                    lock (Answers) answer = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.None;
                    var buttons = (Button[])form.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                    var button = buttons?.FirstOrDefault(b => b != null && b.DialogResult == answer);
                    form.BeginInvoke(new Action(() => { if (button != null) button.PerformClick(); else form.Close(); }));
                }
            }
        }
    }
}
