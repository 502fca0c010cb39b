/*
 * Three AutoCAD commands tidy and import survey geometry, and each one returns at once unless
 * AppLicense.IsActive is true. The first rounds the vertices of a picked closed lightweight
 * polyline to two decimals and drops repeated vertices. It then reverses the polyline when the
 * Orientation extension reports true, and can rotate the vertex order so that a picked vertex
 * comes first. The second rounds the insertion points of every reference to two named blocks. The
 * third gathers .shp files, either directly or by unpacking zip archives into temporary folders,
 * and writes each record into model space as a hatch, a point or polylines that carry its
 * attribute values as xdata, then deletes the temporary folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using ArcShapeFile;
using JalveBex;
using System.IO;
using System.IO.Compression;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Drawing;
using PdfSharp.Drawing.BarCodes;
using PdfSharp.Fonts;
using PdfSharp.Pdf.Advanced;
using FileHelpers;
using Autodesk.AutoCAD.Windows;
using System.Windows;

namespace ZKada
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// Rounds the picked closed polyline in place inside one transaction; the only user inputs
        /// are the entity pick and an optional first-vertex point.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_UZDAROSIOS_LAUZTES_KOORD_APV", CommandFlags.Modal)]
        public void ZK3_UZDAROSIOS_LAUZTES_KOORD_APV()
        {
            // Without an active license the command ends silently, with no message shown.
            if (!AppLicense.IsActive)
            {
                return;
            }
            Document aDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = aDoc.Database;
            Editor editor = aDoc.Editor;
            PromptEntityOptions peo = new PromptEntityOptions("\nParink uždarąją laužtę: ");
            PromptEntityResult prEntR = editor.GetEntity(peo);
            if (prEntR.Status == PromptStatus.OK)
            {
                ObjectId objId = prEntR.ObjectId;
                // Only lightweight polylines pass this test; old-style 2D or 3D polylines have a
                // different DXF name and fall to the alert below, which reports the picked
                // object's class name.
                if (objId.ObjectClass.DxfName == "LWPOLYLINE")
                {
                    using (var tr = db.TransactionManager.StartTransaction())
                    {
                        Polyline pline = (Polyline)tr.GetObject(objId, OpenMode.ForRead);
                        // Open polylines are only reported; the transaction is still committed,
                        // but nothing has changed because the object was never upgraded to write.
                        if (pline.Closed == true)
                        {
                            pline.UpgradeOpen();
                            Point2d ptt, ptt1;
                            double xCoord = 0, yCoord = 0;
                            // The loop bound is re-read on each pass, so removals shorten it. Each
                            // vertex is rounded before it is compared, and vertex i-1 was already
                            // rounded on the previous pass, so duplicates are found on rounded
                            // values. Example: (10.004, 5) and (10.001, 5) both become (10.00,
                            // 5.00), so the second is removed.
                            for (int i = 0; i <= pline.NumberOfVertices - 1; i++)
                            {
                                ptt = pline.GetPoint2dAt(i);
                                // Math.Round uses banker's rounding for exact midpoints, so 0.125
                                // becomes 0.12 rather than 0.13.
                                xCoord = Math.Round(ptt.X, 2);
                                yCoord = Math.Round(ptt.Y, 2);
                                pline.SetPointAt(i, new Point2d(xCoord, yCoord));
                                if (i > 0)
                                {
                                    ptt = pline.GetPoint2dAt(i);
                                    ptt1 = pline.GetPoint2dAt(i - 1);
                                    // After a removal i is decremented, so the loop's increment
                                    // lands on the same index again, which now holds the following
                                    // vertex; without this step a vertex would be skipped.
                                    if (ptt.X == ptt1.X & ptt.Y == ptt1.Y)
                                    {
                                        pline.RemoveVertexAt(i);
                                        i--;
                                    }
                                    // At the last index the vertex is also compared with vertex 0,
                                    // because a closed polyline already joins its end back to its
                                    // start, and a repeated start point would give a zero-length
                                    // closing segment.
                                    if (i == pline.NumberOfVertices - 1)
                                    {
                                        ptt1 = pline.GetPoint2dAt(0);
                                        if (ptt.X == ptt1.X & ptt.Y == ptt1.Y)
                                        {
                                            pline.RemoveVertexAt(i);
                                            i--;
                                        }
                                    }
                                }
                            }
                            // Orientation is an extension method; whenever it returns true the
                            // vertex order is reversed with ReverseCurve.
                            if (pline.Orientation())
                            {
                                pline.ReverseCurve();
                            }
                            // Pressing Enter is allowed and leaves the vertex order unchanged,
                            // because the status is then not OK.
                            PromptPointOptions ppoPirma = new PromptPointOptions("\nRodyk, kur bus pirmoji viršūnė: ");
                            ppoPirma.AllowNone = true;
                            PromptPointResult pprPirma = editor.GetPoint(ppoPirma);
                            if (pprPirma.Status == PromptStatus.OK)
                            {
                                int i;
                                int polVerSk = pline.NumberOfVertices - 1;
                                // A snapshot of each vertex's X, Y and bulge is taken first,
                                // because the rotation below overwrites vertices in place and
                                // would otherwise read values it has already replaced.
                                double[,] cordsPolV = new double[polVerSk + 1, 3];
                                int pirm = -1;
                                for (i = 0; i <= polVerSk; i++)
                                {
                                    ptt = pline.GetPoint2dAt(i);
                                    cordsPolV[i, 0] = ptt.X;
                                    cordsPolV[i, 1] = ptt.Y;
                                    cordsPolV[i, 2] = pline.GetBulgeAt(i);
                                    // The picked point must equal a vertex exactly, compared
                                    // against the rounded coordinates, so in practice it has to be
                                    // snapped to a vertex. If no vertex matches, pirm stays -1 and
                                    // nothing is rotated; if the match is vertex 0, the order is
                                    // already right.
                                    if (pprPirma.Value.X == ptt.X & pprPirma.Value.Y == ptt.Y)
                                    {
                                        pirm = i;
                                    }
                                }
                                // Rotation copies the snapshot starting at pirm and wraps around.
                                // Example with five vertices (polVerSk 4) and pirm 2: new indexes
                                // 0 to 2 take old 2, 3 and 4, then index 3 takes 2+3-4-1 = 0 and
                                // index 4 takes 1. Bulges move with their vertices, so each arc
                                // stays on its own segment.
                                if (pirm >= 1)
                                {
                                    for (i = 0; i <= polVerSk; i++)
                                    {
                                        if (pirm + i <= polVerSk)
                                        {
                                            pline.SetPointAt(i, new Point2d(cordsPolV[pirm + i, 0], cordsPolV[pirm + i, 1]));
                                            pline.SetBulgeAt(i, cordsPolV[pirm + i, 2]);
                                        }
                                        else
                                        {
                                            pline.SetPointAt(i, new Point2d(cordsPolV[pirm + i - polVerSk - 1, 0], cordsPolV[pirm + i - polVerSk - 1, 1]));
                                            pline.SetBulgeAt(i, cordsPolV[pirm + i - polVerSk - 1, 2]);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Pasirinkai neuždarąją laužtę! ");
                        }
                        tr.Commit();
                    }
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Parodei ne laužtę, o " + prEntR.ObjectId.ObjectClass.Name + "!");
                    return;
                }
            }
        }


        /// <summary>
        /// Rounds the insertion point of every reference to either block across the whole drawing,
        /// without asking the user to select anything.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_RIBOZENKLIU_POSUKIU_KOORD_APV", CommandFlags.Modal)]
        public void ZK3_RIBOZENKLIU_POSUKIU_KOORD_APV()
        {
            if (!AppLicense.IsActive)
            {
                return;
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string blName1 = "ZK3_Ribozenklis";
            string blName2 = "ZK3_Posukis";
            int count = 0;
            // The four filter entries build an OR group, so a reference matches when its block
            // name equals either of the two names.
            TypedValue[] acTypValAr = new TypedValue[4];
            acTypValAr.SetValue(
            new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            acTypValAr.SetValue(
            new TypedValue((int)DxfCode.BlockName, blName1), 1);
            acTypValAr.SetValue(
             new TypedValue((int)DxfCode.BlockName, blName2), 2);
            acTypValAr.SetValue(
            new TypedValue((int)DxfCode.Operator, "OR>"), 3);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            // SelectAll searches the entire drawing with this filter; when nothing matches, the
            // status is not OK and the command ends without a message.
            PromptSelectionResult psr = ed.SelectAll(acSelFtr);
            if (psr.Status == PromptStatus.OK)
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    foreach (SelectedObject id in psr.Value)
                    {
                        BlockReference blRef = (BlockReference)tr.GetObject(id.ObjectId, OpenMode.ForRead);
                        blRef.UpgradeOpen();
                        count++;
                        // X and Y are rounded to two decimals and Z is replaced by 0. Example:
                        // (100.456, 200.004, 5) becomes (100.46, 200.00, 0).
                        blRef.Position = new Point3d(Math.Round(blRef.Position.X, 2),
                        Math.Round(blRef.Position.Y, 2), 0);
                    }
                    tr.Commit();
                }
                // count is the number of references processed, whether or not a position actually
                // changed.
                ed.WriteMessage("\nSuapvalinta riboženklių ir posūkių: " + count.ToString() + " vnt.");
            }
        }

        /// <summary>
        /// Imports shapefiles into model space; all records from all chosen files go into one
        /// transaction, so an exception in any file discards the whole import.
        /// </summary>
        [CommandMethod("ZKADA", "ZK3_SHP_IMPORTAS", CommandFlags.Modal)]
        public void ZK3_SHP_IMPORTAS()
        {
            if (!AppLicense.IsActive)
            {
                return;
            }
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database acCurDb = doc.Database;
            // Folders created by unpacking zips are kept here so that the finally block can delete
            // them whatever happens.
            List<string> dirsToAdd = new List<string>();
            // The meter is created only when there is something to import, which is why the
            // finally block checks it for null.
            ProgressMeter pm = null;
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                openFileDialog1.CheckFileExists = true;
                openFileDialog1.Filter = "ESRI Shapefile|*.zip;*.shp";
                openFileDialog1.Title = "Nurodyk SHAPE rinkmenas ir/arba jų Zip archyvą (importas gali užtrukti keletą minučių)";
                openFileDialog1.Multiselect = true;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    string[] files = openFileDialog1.FileNames;
                    List<string> filesToAdd = new List<string>();

                    foreach (string file_i in files)
                    {
                        // A zip is inspected only until its first .shp entry is found; the whole
                        // archive is then extracted once, and the break below stops later entries
                        // from extracting it again. A zip without any .shp entry is skipped.
                        if (file_i.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                        {
                            using (ZipArchive archive = ZipFile.OpenRead(file_i))
                            {
                                foreach (ZipArchiveEntry entry in archive.Entries)
                                {
                                    if (entry.Name.EndsWith(".shp", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The folder is named after the archive and placed beside
                                        // it, with underscores appended until the name is free.
                                        // Example: for data.zip the folder is data, or data_ when
                                        // data already exists, so an existing folder is never
                                        // reused.
                                        string newFolder = Path.GetDirectoryName(file_i) + "\\" + Path.GetFileNameWithoutExtension(file_i);
                                        while (Directory.Exists(newFolder)) // esamas naudotojo aplankas neliečiamas
                                        {
                                            newFolder += "_";
                                        }
                                        // The folder is recorded before it is created and filled,
                                        // so it is still deleted if the extraction throws.
                                        dirsToAdd.Add(newFolder);
                                        Directory.CreateDirectory(newFolder);
                                        ZipFile.ExtractToDirectory(file_i, newFolder);
                                        List<string> filesInZip = Directory.GetFiles(newFolder).ToList();
                                        // When the archive's files sit inside a subfolder, the top
                                        // level holds none; the files of each immediate subfolder
                                        // are gathered instead, and deeper levels are not
                                        // searched.
                                        if (filesInZip.Count == 0)
                                        {
                                            // tikrina subdirektorijose
                                            foreach (string d in Directory.GetDirectories(newFolder))
                                            {
                                                if (filesInZip.Count == 0)
                                                {
                                                    filesInZip = Directory.GetFiles(d).ToList();
                                                }
                                                else
                                                {
                                                    List<string> tmp = Directory.GetFiles(d).ToList();
                                                    filesInZip.AddRange(tmp);
                                                }
                                            }
                                        }
                                        foreach (string fileInZip in filesInZip)
                                        {
                                            if (fileInZip.EndsWith(".shp", StringComparison.OrdinalIgnoreCase))
                                            {
                                                filesToAdd.Add(fileInZip);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            // Zip paths never reach the .shp test below; any other extension is
                            // ignored.
                            continue;
                        }
                        if (file_i.EndsWith(".shp", StringComparison.OrdinalIgnoreCase))
                        {
                            filesToAdd.Add(file_i);
                        }
                    }

                    if (filesToAdd.Count > 0)
                    {
                        pm = new ProgressMeter();
                        using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                        {
                            BlockTable acBlkTbl;
                            // Model space is opened for write once, and every new entity from
                            // every file is appended to it.
                            acBlkTbl = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                            BlockTableRecord acBlkTblRec;
                            acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                            OpenMode.ForWrite) as BlockTableRecord;

                            foreach (string fl in filesToAdd)
                            {
                                // The layer name defaults to the file name and is replaced below
                                // when the fields identify a known kind of layer.
                                string shp_n = Path.GetFileNameWithoutExtension(fl);
                                int i;
                                // The ShapeFile is disposed after each file, before the next one
                                // is opened.
                                using (ShapeFile sf = new ShapeFile())
                                {
                                    sf.Open(fl, true);
                                    // Field names are collected into a set so that the layer kind
                                    // can be recognised by which columns exist. The checks run in
                                    // order, so a file with BALAS and ID_U is treated as soil
                                    // assessment even if it also has the forest columns.
                                    HashSet<string> fields = new HashSet<string>();
                                    for (i = 0; i < sf.Fields.Count; i++)
                                    {
                                        fields.Add(sf.Fields[i].Name);
                                    }
                                    bool ForDirVert = false;
                                    bool ForMiskoSklypai = false;
                                    bool ForDrenIS = false;
                                    if (fields.Contains("BALAS") & fields.Contains("ID_U"))
                                    {
                                        ForDirVert = true;
                                        shp_n = MyConstants.DirvozemioVertinimoSluoksnis;
                                    }
                                    else if (fields.Contains("mu_kod") & fields.Contains("gir_kod") & fields.Contains("kv_nr") & fields.Contains("skl_nr"))
                                    {
                                        ForMiskoSklypai = true;
                                        shp_n = MyConstants.MiskoSklypuSluoksnis;
                                    }
                                    else if (fields.Contains("MATA_TIP"))
                                    {
                                        // Files with MATA_TIP keep the file name as their layer;
                                        // only their hatch colours change.
                                        ForDrenIS = true;
                                    }
                                    // A file with no records creates no layer and never starts the
                                    // progress meter.
                                    if (sf.RecordCount > 0)
                                    {
                                        // The meter is reset for each file, with one step per
                                        // record.
                                        pm.SetLimit(sf.RecordCount);
                                        pm.Start("Importuojama iš " + Path.GetFileName(fl) + ":");
                                        acCurDb.SetLayer(tr, shp_n, 7, "continuous", LineWeight.ByLineWeightDefault, "", true, true, false);
                                        // Colour index 256 means ByLayer; once these current
                                        // settings are reset, entities given SetDatabaseDefaults
                                        // take their colour, linetype, lineweight and transparency
                                        // from the layer. These current-property changes remain in
                                        // the drawing after the command ends.
                                        acCurDb.Cecolor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, 256);
                                        acCurDb.SetLinetype(tr, "ByLayer", true);
                                        acCurDb.Celtscale = 1.0;
                                        acCurDb.Celweight = LineWeight.ByLayer;
                                        acCurDb.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
                                        acCurDb.Thickness = 0.0;
                                        acCurDb.Plinewid = 0.0;
                                        acCurDb.Elevation = 0.0;

                                        // Records are read in sequence: the fields and vertices
                                        // refer to the current record, and MoveNext at the end of
                                        // the body advances to the next one.
                                        for (i = 0; i < sf.RecordCount; i++)
                                        {
                                            pm.MeterProgress();
                                            // Values are stored as strings. A null value is
                                            // skipped entirely, so that field is absent from the
                                            // dictionary and from the xdata. A repeated field name
                                            // would make Add throw, which ends the import through
                                            // the catch block.
                                            Dictionary<string, string> fvs = new Dictionary<string, string>();
                                            for (int j = 0; j < sf.Fields.Count; j++)
                                            {
                                                object fieldObject = sf.Fields[j].Value;
                                                if (fieldObject != null)
                                                {
                                                    string fieldName = sf.Fields[j].Name;
                                                    string fieldValue = fieldObject.ToString();
                                                    fvs.Add(fieldName, fieldValue);
                                                }
                                            }
                                            // For the two known layer kinds only the listed
                                            // columns are kept; ToArray builds the list first
                                            // because the dictionary cannot be changed while it is
                                            // being enumerated.
                                            if (ForDirVert) // tik dirvožemio vertinimo polio aprašų sluoksnis
                                            {
                                                foreach (var fvs_r in fvs.Where(f => f.Key != "BALAS" & f.Key != "ID_U").ToArray())
                                                {
                                                    fvs.Remove(fvs_r.Key);
                                                }
                                            }
                                            else if (ForMiskoSklypai) // tik miškų sklypų sluoksnis
                                            {
                                                foreach (var fvs_r in fvs.Where(f =>
                                                f.Key != "mu_kod" & f.Key != "gir_kod" & f.Key != "kv_nr" & f.Key != "skl_nr"
                                                & f.Key != "MZ_VERT" & f.Key != "TUR_VERT").ToArray())
                                                {
                                                    fvs.Remove(fvs_r.Key);
                                                }
                                            }
                                            // Only polygon, point and polyline shape types, plain
                                            // or Z, produce entities; records of any other type
                                            // are skipped, and Z values are not used.
                                            switch (sf.ShapeType)
                                            {
                                                case eShapeType.Polygon:
                                                case eShapeType.PolygonZ:
                                                    Hatch hatch = new Hatch();
                                                    hatch.SetDatabaseDefaults();
                                                    hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                                                    // 30 * 2.55 is 76.5, which Convert.ToByte rounds to
                                                    // the even value 76, and that value is used as the
                                                    // alpha of the hatch transparency.
                                                    hatch.Transparency = new Transparency(Convert.ToByte(30 * 2.55));
                                                    // The hatch is not associative, so it is not tied to
                                                    // any boundary objects; its loops come from the
                                                    // shapefile vertices alone.
                                                    hatch.Associative = false;
                                                    // For MATA_TIP layers a value equal to the string
                                                    // "1" gives colour 1, and every other value,
                                                    // including a missing one, gives colour 4. Hatches
                                                    // on other layers keep the ByLayer colour unless the
                                                    // BALAS step below changes it.
                                                    if (ForDrenIS)
                                                    {
                                                        if (fvs.ContainsKey("MATA_TIP") && fvs["MATA_TIP"] == "1")
                                                        {
                                                            hatch.ColorIndex = 1;
                                                        }
                                                        else
                                                        {
                                                            hatch.ColorIndex = 4;
                                                        }
                                                    }
                                                    // The hatch is added to model space and to the
                                                    // transaction before its loops are appended.
                                                    acBlkTblRec.AppendEntity(hatch);
                                                    tr.AddNewlyCreatedDBObject(hatch, true);
                                                    // Each part becomes one polyline loop made of
                                                    // straight segments (bulge 0); parts marked as holes
                                                    // get the Outermost flag and all others get
                                                    // External.
                                                    foreach (Part part in sf.Parts)
                                                    {
                                                        HatchLoop hl;
                                                        if (part.IsHole)
                                                        {
                                                            hl = new HatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline);
                                                        }
                                                        else
                                                        {
                                                            hl = new HatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline);
                                                        }
                                                        // Begins and Ends are used as inclusive indexes into
                                                        // the record's vertex list.
                                                        for (int ptIndex = part.Begins; ptIndex <= part.Ends; ptIndex++)
                                                        {
                                                            var pol = new BulgeVertex(new Point2d(sf.Vertices[ptIndex].X_Cord, sf.Vertices[ptIndex].Y_Cord), 0);
                                                            hl.Polyline.Add(pol);
                                                        }
                                                        hatch.AppendLoop(hl);
                                                    }
                                                    // BALAS is converted with ToMyDouble; when parsing
                                                    // fails the hatch keeps its current colour.
                                                    if (ForDirVert && fvs.ContainsKey("BALAS"))
                                                    {
                                                        bool parsed1;
                                                        double balas;
                                                        balas = fvs["BALAS"].ToMyDouble(out parsed1);
                                                        if (parsed1)
                                                        {
                                                            // Bands are checked in order: -1 exactly, then 0.01
                                                            // to 100 in ranges separated by two-decimal gaps.
                                                            // Example: 25 falls in 22.01 to 27 and gets colour
                                                            // 50. A value outside every band, such as 0, 22.005
                                                            // or 150, matches no case and leaves the colour
                                                            // unchanged.
                                                            switch (balas)
                                                            {
                                                                case -1:
                                                                    hatch.ColorIndex = 120;
                                                                    break;
                                                                case var _ when 0.01 <= balas & balas <= 22:
                                                                    hatch.ColorIndex = 51;
                                                                    break;
                                                                case var _ when 22.01 <= balas & balas <= 27:
                                                                    hatch.ColorIndex = 50;
                                                                    break;
                                                                case var _ when 27.01 <= balas & balas <= 32:
                                                                    hatch.ColorIndex = 41;
                                                                    break;
                                                                case var _ when 32.01 <= balas & balas <= 37:
                                                                    hatch.ColorIndex = 40;
                                                                    break;
                                                                case var _ when 37.01 <= balas & balas <= 42:
                                                                    hatch.ColorIndex = 21;
                                                                    break;
                                                                case var _ when 42.01 <= balas & balas <= 47:
                                                                    hatch.ColorIndex = 11;
                                                                    break;
                                                                case var _ when 47.01 <= balas & balas <= 52:
                                                                    hatch.ColorIndex = 20;
                                                                    break;
                                                                case var _ when 52.01 <= balas & balas <= 57:
                                                                    hatch.ColorIndex = 231;
                                                                    break;
                                                                case var _ when 57.01 <= balas & balas <= 62:
                                                                    hatch.ColorIndex = 220;
                                                                    break;
                                                                case var _ when 62.01 <= balas & balas <= 67:
                                                                    hatch.ColorIndex = 191;
                                                                    break;
                                                                case var _ when 67.01 <= balas & balas <= 100:
                                                                    hatch.ColorIndex = 6;
                                                                    break;
                                                            }
                                                        };
                                                    }
                                                    // The filtered field values are attached to the
                                                    // hatch as xdata through the AttachXData extension.
                                                    hatch.AttachXData(tr, fvs, false);
                                                    break;
                                                case eShapeType.Point:
                                                case eShapeType.PointZ:
                                                    DBPoint point = new DBPoint();
                                                    point.SetDatabaseDefaults();
                                                    // Only the first vertex of the record is used, and Z
                                                    // is set to 0 even for PointZ files.
                                                    point.Position = new Point3d(sf.Vertices[0].X_Cord, sf.Vertices[0].Y_Cord, 0);
                                                    acBlkTblRec.AppendEntity(point);
                                                    tr.AddNewlyCreatedDBObject(point, true);
                                                    point.AttachXData(tr, fvs, false);
                                                    break;
                                                case eShapeType.PolyLine:
                                                case eShapeType.PolyLineZ:
                                                    // A multi-part polyline record becomes a separate
                                                    // open Polyline for each part, and each one carries
                                                    // the same field values as xdata.
                                                    foreach (Part part in sf.Parts)
                                                    {
                                                        Polyline pol = new Polyline();
                                                        pol.SetDatabaseDefaults();
                                                        Point2d pt;
                                                        int ptIndex_;
                                                        ptIndex_ = -1;
                                                        for (int i1 = part.Begins; i1 <= part.Ends; i1++)
                                                        {
                                                            pt = new Point2d(sf.Vertices[i1].X_Cord, sf.Vertices[i1].Y_Cord);
                                                            ptIndex_++;
                                                            // ptIndex_ starts at -1 and is incremented before
                                                            // each insert, so vertices are appended at indexes
                                                            // 0, 1, 2 and so on, in file order.
                                                            pol.AddVertexAt(ptIndex_, pt, 0, 0, 0);
                                                        }
                                                        acBlkTblRec.AppendEntity(pol);
                                                        tr.AddNewlyCreatedDBObject(pol, true);
                                                        pol.AttachXData(tr, fvs, false);
                                                    }
                                                    break;

                                            }
                                            sf.MoveNext();
                                        }
                                        // The meter is stopped after each file so that the next
                                        // file can restart it with its own limit and label.
                                        pm.Stop();
                                    }
                                }

                            }
                            // Commit happens only after every file has been processed; if any step
                            // throws, the transaction is disposed uncommitted and none of the
                            // imported entities remain.
                            tr.Commit();
                        }
                    }
                    else
                    {
                        // Shown when no .shp path was chosen and no chosen zip contained one.
                        System.Windows.Forms.MessageBox.Show("SHP failai nerasti!", "Pranešimas", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch (System.SystemException ex)
            {
                // Exceptions derived from SystemException, such as I/O errors during extraction,
                // are reported in a message box instead of propagating to AutoCAD.
                System.Windows.Forms.MessageBox.Show("SHP importo klaida:" + Environment.NewLine + ex.Message, "Klaida", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Stop is called again here because an exception can leave the meter running
                // partway through a file; the meter is then disposed.
                if (pm != null)
                {
                    pm.Stop();
                    pm.Dispose();
                }
                // Each temporary folder is deleted with all its contents, whether the import
                // succeeded, failed or never began.
                foreach (string fl in dirsToAdd)
                {
                    if (Directory.Exists(fl))
                    {
                        Directory.Delete(fl, true);
                    }
                }
            }
        }
    }
}
