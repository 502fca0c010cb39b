/*
 * Holds two drawing commands. ZK3_LAUZTE_KRASTINEMIS builds a polyline from a start point followed
 * by a length and a direction for each edge, until the user stops the input, and then adds it to
 * the current space in world coordinates. ZK3_NAUDMENU_PLOTAS creates a hatch for each selected
 * closed polyline, using the current HPNAME pattern and HPASSOC setting, and prints each hatch's
 * area with two decimals.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;

namespace ZKada
{
    public partial class MyCommands
    {
        // DRAWING LINES

        /// <summary>
        /// Laužtė kraštinėmis: nuo pradžios taško kiekviena kraštinė nurodoma jos ilgiu ir kryptimi, kol paspaudžiamas Enter.
        /// Braižoma esamoje aplinkoje (sluoksnis, spalva, linijos tipas).
        /// </summary>
        [CommandMethod("ZKADA3", "ZK3_LAUZTE_KRASTINEMIS", CommandFlags.Modal)]
        public void ZK3_LAUZTE_KRASTINEMIS()
        {
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptPointResult ppr = ed.GetPoint(new PromptPointOptions("\nRodyk laužtės pradžios tašką: "));
            if (ppr.Status != PromptStatus.OK) { return; }

            // The vertices are in UCS coordinates; the polyline is moved to WCS only after all of
            // them are collected.
            List<Point3d> virsunes = new List<Point3d> { ppr.Value };
            while (true)
            {
                Point3d paskutine = virsunes[virsunes.Count - 1];

                // The edge number equals the current vertex count, so the first prompt asks for
                // the 1st edge.
                PromptDistanceOptions pdo = new PromptDistanceOptions("\nĮvesk " + virsunes.Count + "-osios kraštinės ilgį <baigti>: ");
                pdo.BasePoint = paskutine;
                pdo.UseBasePoint = true;
                // AllowNone lets Enter end the input, and zero or negative lengths are refused.
                // Any status other than OK, including Escape, ends the loop and keeps the vertices
                // entered so far.
                pdo.AllowNone = true;
                pdo.AllowNegative = false;
                pdo.AllowZero = false;
                PromptDoubleResult pdr = ed.GetDistance(pdo);
                if (pdr.Status != PromptStatus.OK) { break; }

                PromptAngleOptions pao = new PromptAngleOptions("\nRodyk kraštinės kryptį (kampą): ");
                pao.BasePoint = paskutine;
                pao.UseBasePoint = true;
                PromptDoubleResult par = ed.GetAngle(pao);
                if (par.Status != PromptStatus.OK) { break; }

                // The next vertex is the last one moved by the length along the angle, read as
                // radians. For example, a length of 10 at an angle of 0 adds (10, 0, 0) to the
                // last point.
                virsunes.Add(paskutine + new Vector3d(pdr.Value * Math.Cos(par.Value), pdr.Value * Math.Sin(par.Value), 0));
            }

            // With only the start point there is no edge, so nothing is drawn.
            if (virsunes.Count < 2) { return; }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Polyline pline = new Polyline();
                pline.SetDatabaseDefaults();
                for (int i = 0; i < virsunes.Count; i++)
                {
                    // Z is dropped; the vertices lie in the polyline's plane, with no bulge and
                    // zero widths.
                    pline.AddVertexAt(i, new Point2d(virsunes[i].X, virsunes[i].Y), 0, 0, 0);
                }
                pline.TransformBy(ed.CurrentUserCoordinateSystem); // taškai ir kampai įvesti UCS, laužtė perkeliama į WCS
                BlockTableRecord space = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                space.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
            }
        }

        /// <summary>
        /// Naudmenų plotas: kiekvienai parinktai uždarai laužtei sukuria brūkšniuotę esamoje aplinkoje
        /// (sluoksnis, spalva ir raštas HPNAME, nustatyti SetEnvironment) ir parašo jos plotą.
        /// </summary>
        [CommandMethod("ZKADA3", "ZK3_NAUDMENU_PLOTAS", CommandFlags.Modal)]
        public void ZK3_NAUDMENU_PLOTAS()
        {
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            SelectionFilter filtras = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE") });
            PromptSelectionOptions pso = new PromptSelectionOptions { MessageForAdding = "\nParink uždaras naudmenų ribų laužtes: " };
            PromptSelectionResult psr = ed.GetSelection(pso, filtras);
            if (psr.Status != PromptStatus.OK) { return; }

            // The pattern and the associativity are read once, so every hatch in this run uses the
            // same values.
            string rastas = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("HPNAME");
            // Only an HPASSOC value of 1 makes the hatches associative.
            bool asociatyvi = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("HPASSOC")) == 1;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                foreach (SelectedObject so in psr.Value)
                {
                    Polyline riba = (Polyline)tr.GetObject(so.ObjectId, OpenMode.ForRead);
                    // An open polyline is skipped with a message, and the remaining ones are still
                    // processed.
                    if (!riba.Closed)
                    {
                        ed.WriteMessage("\nNeuždara laužtė praleista.");
                        continue;
                    }

                    Hatch hatch = new Hatch();
                    hatch.SetDatabaseDefaults();
                    // The hatch is added to the database before its boundary is attached, which an
                    // associative boundary requires.
                    space.AppendEntity(hatch);
                    tr.AddNewlyCreatedDBObject(hatch, true);
                    hatch.SetHatchPattern(HatchPatternType.PreDefined, rastas);
                    hatch.Associative = asociatyvi;
                    ObjectIdCollection ribos = new ObjectIdCollection();
                    ribos.Add(so.ObjectId);
                    hatch.AppendLoop(HatchLoopTypes.External, ribos);
                    // EvaluateHatch builds the hatch geometry, so Area has a value.
                    hatch.EvaluateHatch(true);

                    // F2 rounds to two decimals using the current culture; for example, 1234.567
                    // prints as 1234.57.
                    ed.WriteMessage("\nNaudmenų plotas: " + hatch.Area.ToString("F2") + " m2");
                }
                tr.Commit();
            }
        }
    }
}
