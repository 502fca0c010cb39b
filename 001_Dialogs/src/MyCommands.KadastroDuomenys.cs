/*
 * Command for a land plot's cadastral data. It selects closed polylines on the boundary layer,
 * both the one the user picks and every matching polyline in the drawing. All of them are grouped
 * into outer boundaries with the holes inside them. If the picked polyline is one of the outer
 * boundaries, its group is passed to a modal WPF dialog within one transaction, which is committed
 * after the dialog closes.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using ZKada.Dialogs.KadastroDuomenys;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace ZKada
{
    public partial class MyCommands
    {
        /// <summary>
        /// Žemės sklypo kadastro duomenys: parenkama sklypo ribos laužtė, atidaroma duomenų forma.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_ZEMES_SKLYPO_KADASTRO_DUOMENYS", CommandFlags.Modal)]
        public void ZK3_ZEMES_SKLYPO_KADASTRO_DUOMENYS()
        {
            if (!AppLicense.IsActive) return;

            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // The boundary layer name comes from the environment settings, not from a fixed
            // string.
            string ribaLinija = DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribos_linija].Layer;
            TypedValue[] acTypValAr = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Operator, "<AND"),
                new TypedValue((int)DxfCode.LayerName, ribaLinija),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.Operator, "<OR"),
                new TypedValue((int)DxfCode.Int16, 1),
                new TypedValue((int)DxfCode.Int16, 129),
                new TypedValue((int)DxfCode.Operator, "OR>"),
                new TypedValue((int)DxfCode.Operator, "AND>")
            };
            SelectionFilter filter = new SelectionFilter(acTypValAr);
            PromptSelectionOptions opts = new PromptSelectionOptions
            {
                MessageForAdding = "\nParink žemės sklypo ribos laužtę: ",
                SingleOnly = true
            };
            PromptSelectionResult psr = ed.GetSelection(opts, filter);
            // Every matching polyline is collected so that holes inside the picked boundary can be
            // found. If nothing matches, or the pick is cancelled, the command ends.
            PromptSelectionResult psrVisos = ed.SelectAll(filter);
            if (psr.Status != PromptStatus.OK || psrVisos.Status != PromptStatus.OK) return;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // išorinė riba su jos viduje esančiomis ribomis (skylėmis)
                List<PolylinesPolygon> ribos = Extensions.GetPolylinesPolygon(new ObjectIdCollection(psrVisos.Value.GetObjectIds()), tr);
                ObjectId parinkta = psr.Value[0].ObjectId;
                // A picked polyline that is only a hole inside another boundary matches no outer
                // boundary, so no dialog is shown.
                if (ribos.Any(r => r.OuterPolyline == parinkta))
                {
                    ShowKadastroDuomenys(ribos.First(r => r.OuterPolyline == parinkta), tr, db);
                }
                // The dialog is modal, so this commit runs only after it closes and keeps any
                // changes it made through tr.
                tr.Commit();
            }
        }

        // WPF langas atskirame metode, kaip ShowSklypaiIsvadai
        private void ShowKadastroDuomenys(PolylinesPolygon riba, Transaction tr, Database db)
        {
            DialogKadastroDuomenys dlg = new DialogKadastroDuomenys(riba, tr, db);
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // The window is shown modally, owned by the AutoCAD main window.
            AcApp.ShowModalWindow(AcApp.MainWindow.Handle, dlg, true);
        }
    }
}
