/*
 * Registers AutoCAD commands in the ZKADA group for the MyCommands partial class. One turns string
 * XData on picked entities into MText labels placed at a point on each entity. Three read the
 * centre of the current view, test it against a fixed coordinate window and open a web map there.
 * The rest find entities by the layer names held in DataSet.EnvironmentSettings, or show WPF
 * dialogs. The dialogs that edit the drawing are handed an open Transaction, which the command
 * commits after the modal window closes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
// Alias to avoid naming conflicts
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;

using System.Xml.Schema;

using ZKada.Dialogs.PlotoPaklaida;
using ZKada.Dialogs.SluoksniaiOnOff;
using ZKada.Dialogs.BlokoAtributuRedaktorius;
using ZKada.Dialogs.SklypaiIsvadai;
using System.Diagnostics;
using System.Runtime;

using Newtonsoft.Json;
using ClipperLib;
using PdfSharp.Drawing;

using FileHelpers;
using JalveBex;
using System.Windows.Media;

using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace ZKada
{
    public partial class MyCommands : IExtensionApplication
    {
        #region Debug
        /// <summary>
        /// Labels entities with their XData. The command accepts a pickfirst set, and all labels
        /// are written in one transaction that is committed at the end.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_XDATA_MTEXT", CommandFlags.UsePickSet)]
        public void ZK3_XDATA_MTEXT()
        {
            // The command does nothing until AppLicense reports an active license. Several other
            // commands in this class use the same check.
            if (!AppLicense.IsActive) return;

            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // The filter brackets five entity-type tests between "<OR" and "OR>", so an entity
            // matching any one of the types passes. The seven slots must stay in this order.
            TypedValue[] acTypValAr = new TypedValue[7];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWpolyline"), 1);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "Mline"), 2);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "Insert"), 3);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "Point"), 4);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "Hatch"), 5);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            PromptSelectionOptions opts = new PromptSelectionOptions
            {
                MessageForAdding = "\nParink brūkšniuotes, polilinijas, multilinijas, blokus ir taškus:"
            };
            PromptSelectionResult acSSPrompt = ed.GetSelection(opts, acSelFtr);
            if (acSSPrompt.Status == PromptStatus.OK)
            {                
                // One transaction covers every selected entity. Model space is opened for write
                // once, because every new MText is appended to it.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Open the Block table record for read
                    BlockTable acBlkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Open the Block table record Model space for write
                    BlockTableRecord acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    Entity ent;
                    foreach (SelectedObject acSSObj in acSSPrompt.Value)
                    {
                        ent = tr.GetObject(acSSObj.ObjectId, OpenMode.ForRead) as Entity;
                        // Entities without XData give a null buffer and are skipped, so they get
                        // no label.
                        ResultBuffer rb = ent.XData;
                        if (rb != null)
                        {
                            // Labels are collected per entity: the list and the current
                            // application name are reset for each object.
                            List<string> atributai = new List<string>();
                            string regAppName = "";
                            // Step over the Resultbuffer and return the contents of the XData
                            ResultBufferEnumerator rbe = rb.GetEnumerator();
                            while (rbe.MoveNext())
                            {
                                TypedValue value = rbe.Current;
                                // Only application-name codes and ASCII string codes matter here.
                                // Each string is prefixed with the most recent application name
                                // seen before it; for example, app A followed by strings x and y
                                // gives "A=x" and "A=y". Numbers, handles and other XData codes
                                // are ignored.
                                switch (value.TypeCode)
                                {
                                    case (int)DxfCode.ExtendedDataAsciiString:
                                        atributai.Add(regAppName + "=" + value.Value.ToString());
                                        break;
                                    case (int)DxfCode.ExtendedDataRegAppName:
                                        regAppName = value.Value.ToString();                                        
                                        break;
                                    default:
                                        break;
                                }

                            }
                            // An entity whose XData holds no ASCII strings gets no MText.
                            if (atributai.Count > 0)
                            {
                                // The label copies layer, color, linetype and lineweight from its
                                // source entity, so it follows that entity's display settings.
                                MText mText = new MText();
                                mText.Layer = ent.Layer;
                                mText.Color = ent.Color;
                                mText.Linetype = ent.Linetype;
                                mText.LineWeight = ent.LineWeight;
                                // The height is half of LTSCALE times gsLTS. With LTSCALE 10 and
                                // gsLTS 2, the height is 10.
                                mText.TextHeight = (doc.Database.Ltscale * gsLTS) * 0.5;
                                // The entries are joined with the MText paragraph code \P, so each
                                // name=value pair shows on its own line.
                                for (int i = 0; i < atributai.Count; i++)
                                {
                                    if (i == 0)
                                    {
                                        mText.Contents = atributai[i];
                                    }
                                    else
                                    {
                                        mText.Contents = mText.Contents + @"\P" + atributai[i];
                                    }


                                }
                                Point3d midPt;
                                // The switch uses the runtime DXF class name, which is upper case,
                                // rather than the type strings written in the selection filter.
                                string entType = acSSObj.ObjectId.ObjectClass.DxfName;
                                switch (entType)
                                {
                                    // A hatch is labelled at the centre of its bounding box. For
                                    // Min (0,0) and Max (10,4), the vector Max→Min is (-10,-4),
                                    // half of it is (-5,-2), and Max plus that gives (5,2).
                                    case "HATCH":
                                        Hatch hatch = (Hatch)ent;
                                        Extents3d extents = (Extents3d)hatch.Bounds;
                                        Vector3d vec = extents.MaxPoint.GetVectorTo(extents.MinPoint);
                                        vec = vec.DivideBy(2.0);
                                        midPt = extents.MaxPoint.Add(vec);
                                        mText.Location = midPt;
                                        hatch.Dispose();
                                        break;
                                    case "LWPOLYLINE":
                                    // A multiline is first converted to a polyline, so both kinds
                                    // are placed at the point found halfway along their total
                                    // length.
                                    case "MLINE":
                                        Polyline pl;
                                        if (entType == "MLINE")
                                        {
                                            Mline ml = (Mline)ent;
                                            pl = ml.ToPolyline();
                                        }
                                        else
                                        {
                                            pl = (Polyline)ent;
                                        }

                                        // For a polyline 30 units long, the label goes at the
                                        // point 15 units along it from the start.
                                        double halfLength = pl.Length / 2.0;
                                        midPt = pl.GetPointAtDist(halfLength);
                                        mText.Location = midPt;
                                        pl.Dispose();
                                        break;
                                    // Points and block references are labelled at their own
                                    // position.
                                    case "POINT":
                                        DBPoint dbPoint = (DBPoint)ent;
                                        mText.Location = dbPoint.Position;
                                        dbPoint.Dispose();
                                        break;
                                    case "INSERT":
                                        BlockReference br = (BlockReference)ent;
                                        mText.Location = br.Position;
                                        br.Dispose();
                                        break;
                                    default:
                                        break;
                                }
                                // AddNewlyCreatedDBObject must follow AppendEntity, so the
                                // transaction takes over the new MText and commits or discards it
                                // with everything else.
                                acBlkTblRec.AppendEntity(mText);
                                tr.AddNewlyCreatedDBObject(mText, true);
                            }
                        }

                    }
                    // Commit runs only after all selected entities are processed. If an exception
                    // is thrown earlier, the transaction is disposed without commit, and none of
                    // the labels are kept.
                    tr.Commit();
       
                }

            }
        }
        #endregion

        #region Internet portal commands
        /// <summary>
        /// Opens a web globe at the centre of the current view, after converting the view centre
        /// with ConvertLKS94ToWGS84.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_WWW_GOOGLE_EARTH", CommandFlags.Modal)]
        public void ZK3_WWW_GOOGLE_EARTH()
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            // The view centre is truncated to integers. X receives the drawing's Y value and Y
            // receives the drawing's X value, and the range test and URLs below rely on this swap.
            Point3d EkranoCentras = Extensions.ScreenCenterPointWCS(doc.Editor.GetCurrentView());
            int X = (int)EkranoCentras.Y;
            int Y = (int)EkranoCentras.X;

            // The link is opened only when drawing Y is strictly between 5900000 and 6260000 and
            // drawing X is strictly between 200000 and 685000. Otherwise a message box shows both
            // truncated values.
            if (X > 5900000 & X < 6260000 & Y > 200000 & Y < 685000)
            {
                // The converter gets the pair in drawing order (X, then Y). Element 0 of the
                // result is placed first after the "@" in the URL, and element 1 second.
                double[] ptWGS = Extensions.ConvertLKS94ToWGS84(new double[] { Y, X });
                // Invariant culture with eight decimals keeps a dot as the decimal separator in
                // any system locale, so the comma-separated URL parameters stay intact.
                string x = ptWGS[0].ToString("F8", CultureInfo.InvariantCulture);
                string y = ptWGS[1].ToString("F8", CultureInfo.InvariantCulture);

                //Where to go.
                string url = @"https://earth.google.com/web/@" + x + "," + y + ",150a,700d,30y,0h,0t,0r";
                // Process.Start receives the URL, and opening it is left to the system. The
                // command makes no change to the drawing.
                Process.Start(url);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją" + Environment.NewLine + "X = " + X + Environment.NewLine + "Y = " + Y,
                "Klaida!",
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Opens the geoportal map at the view centre, using the same coordinate window as the
        /// other web commands but without any coordinate conversion.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_WWW_GEOPORTAL", CommandFlags.Modal)]
        public void ZK3_WWW_GEOPORTAL()
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Point3d EkranoCentras = Extensions.ScreenCenterPointWCS(doc.Editor.GetCurrentView());
            int X = (int)EkranoCentras.Y;
            int Y = (int)EkranoCentras.X;

            if (X > 5900000 & X < 6260000 & Y > 200000 & Y < 685000)
            {
                // The URL's x parameter gets Y, which is the drawing X value, and its y parameter
                // gets X, the drawing Y value, so the map receives the coordinates in drawing
                // order.
                string url = @"https://www.geoportal.lt/map/#s=3346&x=" + Y + "&y=" + X + "&l=12&b=default";
                Process.Start(url);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją" + Environment.NewLine + "X = " + X + Environment.NewLine + "Y = " + Y,
                "Klaida!",
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Opens the map service at the view centre with a fixed scale of 2000, and passes the
        /// drawing's file name as text.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_WWW_REGIA", CommandFlags.Modal)]
        public void ZK3_WWW_REGIA()
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Point3d EkranoCentras = Extensions.ScreenCenterPointWCS(doc.Editor.GetCurrentView());
            int X = (int)EkranoCentras.Y;
            int Y = (int)EkranoCentras.X;

            if (X > 5900000 & X < 6260000 & Y > 200000 & Y < 685000)
            {
                // Only the file name without its folder is sent. EscapeDataString encodes spaces
                // and non-ASCII letters in it, and a null name becomes an empty string.
                var path = Path.GetFileName(doc.Name);

                string url = @"https://www.regia.lt/map/regia2?x=" + Y + "&y=" + X + "&scale=2000" + "&text=" + Uri.EscapeDataString(path ?? "") + "&sluo_ids=";
                Process.Start(url);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją" + Environment.NewLine + "X = " + X + Environment.NewLine + "Y = " + Y,
                "Klaida!",
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
            }

        }
        #endregion


        #region Functionality
        /// <summary>
        /// Selects every entity on three layers and leaves them as the pickfirst selection, so the
        /// next command can act on them directly.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_PAZYMET_PAGALBINIUS_OBJEKTUS", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void ZK3_PAZYMET_PAGALBINIUS_OBJEKTUS()
        {
            if (!AppLicense.IsActive) return;

            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // The first layer name is read from the environment settings table, and the other two
            // come from MyConstants. Changing a layer in either place changes what gets selected.
            string naudmenuLinijuSluoksnis = DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenu_linijos].Layer;
            string sluoksnisDirv = MyConstants.DirvozemioVertinimoSluoksnis;
            string sluoksnisMisko = MyConstants.MiskoSklypuSluoksnis;

            TypedValue[] acTypValAr = new TypedValue[5];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, naudmenuLinijuSluoksnis), 1);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sluoksnisDirv), 2);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sluoksnisMisko), 3);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
            SelectionFilter filter = new SelectionFilter(acTypValAr);

            // SelectAll searches the whole drawing without prompting the user. If nothing matches,
            // the status is not OK and the current selection is left as it was.
            PromptSelectionResult psrMatchingLayers = ed.SelectAll(filter);
            if (psrMatchingLayers.Status == PromptStatus.OK)
            {
                SelectionSet ssMatchingLayers = psrMatchingLayers.Value;
                ObjectId[] idMatchingLayers = new ObjectId[ssMatchingLayers.Count];
                // The index starts at -1 and is incremented before each write, so the array is
                // filled from 0 to Count-1.
                int i = -1;
                foreach (SelectedObject so in ssMatchingLayers)
                {
                    i++;
                    idMatchingLayers[i] = so.ObjectId;
                }
                // SetImpliedSelection highlights the found objects and makes them the current
                // selection once the command ends.
                ed.SetImpliedSelection(idMatchingLayers);
            }
        }

        /// <summary>
        /// Shows the DialogPlotoPaklaida window inside one transaction. Whatever the dialog changes
        /// through that transaction is committed when the window closes, however it was closed.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_PLOTO_PAKLAIDA", CommandFlags.Modal)]
        public void ZK3_PLOTO_PAKLAIDA()
        {
            if (!AppLicense.IsActive) return;

            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The window opens centred on its owner, the main AutoCAD window passed as the
                // handle to ShowModalWindow.
                DialogPlotoPaklaida dlg = new DialogPlotoPaklaida(tr);
                dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                AcApp.ShowModalWindow(AcApp.MainWindow.Handle, dlg, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Shows the layer on/off dialog for the layers listed in the environment settings. No
        /// transaction is opened and no license check is made here.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_SLUOKSNIAI", CommandFlags.Modal)]
        public void ZK3_SLUOKSNIAI()
        {
          DialogSluoksniaiOnOff dlg = new DialogSluoksniaiOnOff(new ZKadaDataSet.EnvironmentLayers(DataSet.EnvironmentSettings));
          AcApp.ShowModalWindow(AcApp.MainWindow.Handle, dlg, true);
        }
        #endregion

        #region Development version functionality
        /// <summary>
        /// This command tryes to Edit blcok attributes.
        /// </summary>        
        [CommandMethod("ZKADA", "ZK3_BLOKO_ATRIBUTU_REDAKTORIUS", CommandFlags.UsePickSet)]
        public void ZK3_BLOKO_ATRIBUTU_REDAKTORIUS()
        {
            // Only block references can be selected. The user can type ALL to take every block
            // reference in the drawing.
            if (!AppLicense.IsActive) return;

            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // The transaction is started before the prompt so the dialog can read and change the
            // attributes through it while it is open.
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                TypedValue[] acTypValAr = new TypedValue[1];
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);

                // Creating prompt options for user selection
                PromptSelectionOptions opts = new PromptSelectionOptions
                {
                    MessageForAdding = "\nParink blokus (įvesk \"ALL\" visiems): "
                };

                // Creating selection filter
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

                //Selecting objects
                PromptSelectionResult selectionResult = ed.GetSelection(opts, acSelFtr);

                // A cancelled or empty selection skips the dialog, but the transaction is still
                // committed. Because nothing was changed, this has no effect.
                if (selectionResult.Status == PromptStatus.OK)
                {
                    Dlg_BlockAttribRefEditor form = new Dlg_BlockAttribRefEditor(selectionResult.Value, tr);                    
                    AcApp.ShowModalWindow(AcApp.MainWindow.Handle, form, true);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Collects closed boundary polylines from two layers, turns them into polygons and passes
        /// both sets to the DialogSklypaiIsvadai window.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_SKLYPAI_ISVADAI", CommandFlags.Modal)]
        public void ZK3_SKLYPAI_ISVADAI()
        {
            if (!AppLicense.IsActive) return;

            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            ObjectIdCollection projektinesLauztes = new ObjectIdCollection();
            ObjectIdCollection sklypai = new ObjectIdCollection();

            string ribaLinija = DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribos_linija].Layer;
            string projektineRiba = DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Projektine_riba].Layer;

            // The filter uses nested operators: the entity must be on the boundary layer, be an
            // LWPOLYLINE, be in model space (group 67 equal to 0), and have its flag word equal to
            // 1 or 129. A flag of 1 means closed, and 129 means closed with linetype generation
            // on, so open polylines are excluded.
            TypedValue[] acTypValAr = new TypedValue[9];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, ribaLinija), 1);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.ViewportVisibility, 0), 3);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 4);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Int16, 1), 5);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Int16, 129), 6);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 7);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
            SelectionFilter filter = new SelectionFilter(acTypValAr);

            // Both searches run before any transaction is opened. An empty result leaves its
            // collection empty instead of stopping the command.
            PromptSelectionResult psrMatchingLayers = ed.SelectAll(filter);
            if (psrMatchingLayers.Status == PromptStatus.OK)
            {
                foreach (SelectedObject so in psrMatchingLayers.Value)
                {
                    sklypai.Add(so.ObjectId);
                }
            }

            // This filter repeats the first one but uses the projected-boundary layer, and its
            // results go into a separate collection.
            TypedValue[] acTypValAr2 = new TypedValue[9];
            acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
            acTypValAr2.SetValue(new TypedValue((int)DxfCode.LayerName, projektineRiba), 1);
            acTypValAr2.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);
            acTypValAr2.SetValue(new TypedValue((int)DxfCode.ViewportVisibility, 0), 3);
            acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 4);
            acTypValAr2.SetValue(new TypedValue((int)DxfCode.Int16, 1), 5);
            acTypValAr2.SetValue(new TypedValue((int)DxfCode.Int16, 129), 6);
            acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 7);
            acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
            SelectionFilter filter2 = new SelectionFilter(acTypValAr2);

            PromptSelectionResult psrMatchingLayers2 = ed.SelectAll(filter2);
            if (psrMatchingLayers2.Status == PromptStatus.OK)
            {
                foreach (SelectedObject so in psrMatchingLayers2.Value)
                {
                    projektinesLauztes.Add(so.ObjectId);
                }
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Extensions.GetPolylinesPolygon turns each ID collection into polygons inside the
                // transaction.
                List<PolylinesPolygon> projektinesRibos = Extensions.GetPolylinesPolygon(projektinesLauztes, tr);
                List<PolylinesPolygon> sklypuRibos = Extensions.GetPolylinesPolygon(sklypai, tr);

                // The dialog needs at least one polygon of each kind. When it is shown, the
                // transaction is committed afterwards. Otherwise a message box appears and the
                // transaction is disposed without commit.
                if (projektinesRibos.Count > 0 && sklypuRibos.Count > 0)
                {
                    ShowSklypaiIsvadai(db, tr, projektinesRibos, sklypuRibos);
                    tr.Commit();
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Brėžinyje nėra žemės sklypo ribos ir/arba projektinės žemės sklypo ribos laužčių", "Klaida", MessageBoxButtons.OK, MessageBoxIcon.Hand); 
                }
                
            }
        }

        // WPF langas atskirame metode: komanda veikia ir ten, kur WPF nėra (klaidos pranešimas)
        private void ShowSklypaiIsvadai(Database db, Transaction tr, List<PolylinesPolygon> projektinesRibos, List<PolylinesPolygon> sklypuRibos)
        {
            // The dialog is given the database, the open transaction and both polygon lists. The
            // caller commits that transaction after the modal window closes.
            DialogSklypaiIsvadai dlg = new DialogSklypaiIsvadai(db, tr, projektinesRibos, sklypuRibos);
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            AcApp.ShowModalWindow(AcApp.MainWindow.Handle, dlg, true);
        }
        #endregion
    }
}
