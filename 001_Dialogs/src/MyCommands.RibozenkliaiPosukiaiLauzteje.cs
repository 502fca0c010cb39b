/*
 * Numbers and normalises the boundary markers and turn points on the vertices of a closed
 * land-plot boundary polyline picked by the user, and on any closed boundaries whose vertices all
 * lie inside it. It rescales, re-layers and rounds every existing marker block, then keeps only
 * the best-ranked block at each shared position. Next it walks the vertices in order, reusing the
 * block found there or inserting the chosen default one, and writes a running number into NR.
 * Blocks coded "R" that match no vertex are then erased. Blocks coded "NK", "S" and "PD" are
 * renumbered, in that order, continuing after the last vertex number.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using JalveBex;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.EditorInput;

namespace ZKada
{
    public partial class MyCommands : IExtensionApplication
    {
        [CommandMethod("ZKADA3", "ZK3_RIBOZENKLIAI_POSUKIAI_ZEMES_SKLYPO_RIBOS_LAUZTEJE", CommandFlags.Modal)]
        public void ZK3_RIBOZENKLIAI_POSUKIAI_ZEMES_SKLYPO_RIBOS_LAUZTEJE()
        {
            // Without an active license the command ends silently and touches nothing.
            if (!AppLicense.IsActive) { return; }

            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;
            const string RIBOZENKLIS = "ZK3_Ribozenklis";
            const string POSUKIS = "ZK3_Posukis";
            double ltscale;

            // This transaction is committed before any prompt, so the block definitions and
            // environment settings stay in the drawing even if the user cancels the selection.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                Extensions.ZKada_CreateBlockDefs(db, tr);
                Extensions.SetEnvironment(db, tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribozenkliai_posukiai]);
                tr.Commit();
            }

            string defaultzenklis = RIBOZENKLIS;
            string lwpolyline_layer = DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribos_linija].Layer;
            // The filter matches LWPOLYLINE entities on the boundary-line layer whose DXF flag 70
            // is exactly 1 or 129. Both values are closed polylines: 129 also has the
            // linetype-generation bit 128 set. Open polylines never match.
            TypedValue[] filterList = new TypedValue[8];
            filterList[0] = new TypedValue((int)DxfCode.Operator, "<AND");
            filterList[1] = new TypedValue((int)DxfCode.LayerName, lwpolyline_layer);
            filterList[2] = new TypedValue((int)DxfCode.Start, "LWpolyline");
            filterList[3] = new TypedValue((int)DxfCode.Operator, "<OR");
            filterList[4] = new TypedValue((int)DxfCode.PolylineFlag, 1);
            filterList[5] = new TypedValue((int)DxfCode.PolylineFlag, 129);
            filterList[6] = new TypedValue((int)DxfCode.Operator, "OR>");
            filterList[7] = new TypedValue((int)DxfCode.Operator, "AND>");
            SelectionFilter filter = new SelectionFilter(filterList);
            PromptSelectionOptions opts = new PromptSelectionOptions();

            // SingleOnly ends the prompt after one selection pass; the loop below handles every
            // polyline that pass returns.
            opts.SingleOnly = true;

            opts.MessageForAdding = "\nParink žemės sklypo ribos laužtę (išorinę, jeigu yra įsiterpusių sklypų): ";
            PromptSelectionResult res = ed.GetSelection(opts, filter);

            if (res.Status == PromptStatus.OK)
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // Target block scale. Example: LTSCALE 0.5 with gsLTS 1.0 gives 0.5, so new
                    // and existing markers are all drawn at scale 0.5.
                    ltscale = db.Ltscale * gsLTS;

                    Point3d point = new Point3d();


                    Autodesk.AutoCAD.DatabaseServices.Polyline zklPolyline_outer = null;
                    ObjectIdCollection zklPolylinesIds = new ObjectIdCollection();
                    foreach (SelectedObject so in res.Value)
                    {
                        zklPolyline_outer = (Autodesk.AutoCAD.DatabaseServices.Polyline)tr.GetObject(so.ObjectId, OpenMode.ForRead);

                        // If the vertices fail the rounding check, the command stops. Nothing has
                        // been written in this transaction yet, so committing it changes nothing.
                        if (!Extensions.yra_suapvalinta(zklPolyline_outer, "Žemės sklypo ribos laužtės viršūnių koordinatės nesuapvalintos!"))
                        {
                            tr.Commit();
                            return;
                        }

                        zklPolylinesIds.Add(so.ObjectId);

                        // Every closed boundary polyline in the drawing is a candidate for a plot
                        // enclosed by the picked one.
                        PromptSelectionResult res1 = ed.SelectAll(filter);

                        if (res1.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject so1 in res1.Value)
                            {
                                if (so1.ObjectId != zklPolyline_outer.ObjectId)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.Polyline zklPolyline_inner = (Polyline)tr.GetObject(so1.ObjectId, OpenMode.ForRead);
                                    bool isInner = true;
                                    // A candidate counts as enclosed only if each of its vertices
                                    // passes IsInClosedPolyline with zero tolerance. One vertex
                                    // outside rejects it. Only vertices are tested, not the edges
                                    // between them.
                                    for (int k = 0, maxk = zklPolyline_inner.NumberOfVertices - 1; k <= maxk; k++)
                                    {
                                        if (!Extensions.IsInClosedPolyline(zklPolyline_inner.GetPoint2dAt(k), zklPolyline_outer, 0.0))
                                        {
                                            isInner = false;
                                            break;
                                        }
                                    }

                                    if (isInner)
                                    {
                                        if (!Extensions.yra_suapvalinta(zklPolyline_inner, "Įsiterpusio žemės sklypo ribos laužtės viršūnių koordinatės nesuapvalintos!"))
                                        {
                                            tr.Commit();
                                            return;
                                        }

                                        // Enclosed boundaries follow the outer one in this
                                        // collection, so vertex numbering later runs through the
                                        // outer boundary first, then the inner ones in SelectAll
                                        // order.
                                        zklPolylinesIds.Add(so1.ObjectId);
                                    }
                                }
                            }
                        }
                    }
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                    // The chosen keyword picks which block is inserted at vertices that have no
                    // marker. Cancelling returns without committing, and disposing the transaction
                    // discards it; nothing has been modified at this point.
                    PromptKeywordOptions kopts = new PromptKeywordOptions("");
                    kopts.Message = "Tuščiose viršūnėse bus įterpiamas: ";
                    kopts.Keywords.Add("Riboženklis");
                    kopts.Keywords.Add("PosūkioTaškas");

                    kopts.AllowNone = false;
                    PromptResult result = doc.Editor.GetKeywords(kopts);
                    if (result.Status != PromptStatus.OK) { return; }
                    string keyword = result.StringResult;

                    switch (keyword)
                    {
                        case "Riboženklis":
                            defaultzenklis = RIBOZENKLIS;
                            break;
                        case "PosūkioTaškas":
                            defaultzenklis = POSUKIS;
                            break;
                    }

                    List<RibozenklisPosukis> ribozenkliaiSarasas = new List<RibozenklisPosukis>();


                    // Collects every reference to either marker block anywhere in the drawing, not
                    // only the ones near the selected boundaries.
                    TypedValue[] filterList3 = new TypedValue[4];
                    filterList3[0] = new TypedValue((int)DxfCode.Operator, "<OR");
                    filterList3[1] = new TypedValue((int)DxfCode.BlockName, RIBOZENKLIS);
                    filterList3[2] = new TypedValue((int)DxfCode.BlockName, POSUKIS);
                    filterList3[3] = new TypedValue((int)DxfCode.Operator, "OR>");

                    SelectionFilter filter3 = new SelectionFilter(filterList3);
                    PromptSelectionResult zkl_rows = ed.SelectAll(filter3);
                    if (zkl_rows.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject zkl_row in zkl_rows.Value)
                        {
                            Autodesk.AutoCAD.DatabaseServices.BlockReference ribozenklis = (Autodesk.AutoCAD.DatabaseServices.BlockReference)tr.GetObject(zkl_row.ObjectId, OpenMode.ForRead);

                            string blkname = ribozenklis.Name;
                            // A block with no KODAS attribute is skipped completely. It is not
                            // recorded, erased, rescaled or renumbered.
                            AttributeReference attRef = Extensions.GetAttributeReference(ribozenklis, tr, "KODAS");
                            if (attRef != null)
                            {
                                string kodas = attRef.TextString;
                                if (!string.IsNullOrEmpty(kodas))
                                {
                                    ribozenklis.UpgradeOpen();
                                    // mscale undoes the current X scale, so scaling by ltscale *
                                    // mscale about the insertion point leaves the block at scale
                                    // ltscale. Example: X scale 2 and ltscale 0.5 give a factor of
                                    // 0.25, and 2 * 0.25 = 0.5.
                                    double mscale = 1.0 / ribozenklis.ScaleFactors.X;

                                    ribozenklis.TransformBy(Matrix3d.Scaling(ltscale * mscale, ribozenklis.Position));

                                    ribozenklis.Layer = DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribozenkliai_posukiai].Layer;
                                    // Rounding to two decimals and dropping Z lets coincident
                                    // markers, and markers sitting on rounded polyline vertices,
                                    // match under the exact == comparisons used below.
                                    ribozenklis.Position = new Point3d(Math.Round(ribozenklis.Position.X, 2), Math.Round(ribozenklis.Position.Y, 2), 0);

                                    RibozenklisPosukis ribozenkliaiRow = new RibozenklisPosukis();
                                    ribozenkliaiRow.X = ribozenklis.Position.X;
                                    ribozenkliaiRow.Y = ribozenklis.Position.Y;
                                    ribozenkliaiRow.kodas = kodas;
                                    // kriterijus ranks the blocks at one position, and lower wins.
                                    // A marker with a numeric NR gets 1, a non-numeric NR 2, and
                                    // an empty or missing NR 3. Turn points get 4, 5 and 6 by the
                                    // same rule. A marker therefore always outranks a turn point
                                    // at the same spot.
                                    switch (blkname)
                                    {
                                        case RIBOZENKLIS:
                                            ribozenkliaiRow.kriterijus = 3;
                                            break;
                                        case POSUKIS:
                                            ribozenkliaiRow.kriterijus = 6;
                                            break;
                                    }

                                    ribozenkliaiRow.ObjectId = zkl_row.ObjectId;

                                    attRef = Extensions.GetAttributeReference(ribozenklis, tr, "NR");
                                    if (attRef != null)
                                    {
                                        string nr = attRef.TextString;
                                        if (!string.IsNullOrEmpty(nr))
                                        {

                                            if (Extensions.IsNumeric(nr))
                                            {
                                                // If NR passes IsNumeric but does not parse as a
                                                // 16-bit integer (for example "40000"), rkNR is 0.
                                                // The rank is still 1 or 4.
                                                Int16.TryParse(nr, out var rkNR);
                                                ribozenkliaiRow.nr = rkNR;

                                                switch (blkname)
                                                {
                                                    case RIBOZENKLIS:
                                                        ribozenkliaiRow.kriterijus = 1;
                                                        break;
                                                    case POSUKIS:
                                                        ribozenkliaiRow.kriterijus = 4;
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                switch (blkname)
                                                {
                                                    case RIBOZENKLIS:
                                                        ribozenkliaiRow.kriterijus = 2;
                                                        break;
                                                    case POSUKIS:
                                                        ribozenkliaiRow.kriterijus = 5;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                    ribozenkliaiSarasas.Add(ribozenkliaiRow);
                                }
                                else                              
                                {
                                    // A block whose KODAS is empty is erased and never enters the
                                    // list.
                                    ribozenklis.UpgradeOpen();
                                    ribozenklis.Erase(true);
                                }
                            }
                        }

                        // Leaves at most one live block per position. Example: a turn point ranked
                        // 5 and a marker ranked 1 share a point. Whichever is visited first pulls
                        // both, the sort puts the marker first, and the turn point is erased and
                        // flagged. The kept block is marked checked when its own turn comes.
                        foreach (RibozenklisPosukis drow in ribozenkliaiSarasas)
                        {
                            List<RibozenklisPosukis> Rows = (from RibozenklisPosukis dr in ribozenkliaiSarasas
                                                             where dr.X == drow.X && dr.Y == drow.Y && dr.patikrintas == false
                                                             select dr).ToList();
                            // List.Sort is not stable, so when two blocks have the same rank it is
                            // arbitrary which one survives.
                            Rows.Sort((p, q) => p.kriterijus.CompareTo(q.kriterijus));
                            if (Rows.Count > 0)
                            {
                                drow.patikrintas = true;
                            }

                            for (int k = 1; k < Rows.Count; k++)
                            {
                                Rows[k].patikrintas = true;
                                // Flagging erased duplicates as istrintas keeps them out of the
                                // vertex matching and the renumbering passes below.
                                Rows[k].istrintas = true;
                                Autodesk.AutoCAD.DatabaseServices.BlockReference pz = (Autodesk.AutoCAD.DatabaseServices.BlockReference)tr.GetObject(Rows[k].ObjectId, OpenMode.ForWrite);
                                pz.Erase(true);
                            }
                        }
                    }


                    Autodesk.AutoCAD.DatabaseServices.BlockReference br_current = null;


                    // pkn is one running number across all collected polylines. Every vertex uses
                    // one number, whether a block is reused or inserted. Example: the outer
                    // boundary has 6 vertices and one inner boundary has 4, so they get 1–6 and
                    // 7–10.
                    int pkn = 0;
                    foreach (ObjectId id_current in zklPolylinesIds)
                    {
                        zklPolyline_outer = (Autodesk.AutoCAD.DatabaseServices.Polyline)tr.GetObject(id_current, OpenMode.ForRead);

                        for (int k = 0, maxk = zklPolyline_outer.NumberOfVertices - 1; k <= maxk; k++)
                        {
                            pkn++;
                            point = zklPolyline_outer.GetPoint3dAt(k);
                            List<RibozenklisPosukis> Rows = (from RibozenklisPosukis dr in ribozenkliaiSarasas
                                                             where dr.X == point.X && dr.Y == point.Y && dr.istrintas == false
                                                             select dr).ToList();
                            // No live block sits exactly on this vertex, so a new one of the
                            // chosen default type is inserted there.
                            if (Rows.Count == 0)
                            {
                                BlockTableRecord currentSpace = Extensions.GetCurrentSpace(db, tr, OpenMode.ForWrite);
                                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[defaultzenklis], OpenMode.ForRead);
                                br_current = new Autodesk.AutoCAD.DatabaseServices.BlockReference(point, bt[defaultzenklis]);


                                // A uniform ltscale matches the scale given to the existing blocks
                                // above.
                                br_current.ScaleFactors = new Scale3d(ltscale);

                                br_current.SetDatabaseDefaults();
                                currentSpace.AppendEntity(br_current);
                                tr.AddNewlyCreatedDBObject(br_current, true);

                                Entity nEnt;
                                // Attributes are copied from the block definition. NR gets the
                                // vertex number and KODAS gets "R"; any other tag keeps the
                                // definition's default text.
                                foreach (ObjectId objId in btr)
                                {
                                    nEnt = (Entity)tr.GetObject(objId, OpenMode.ForRead, false);
                                    if (nEnt is AttributeDefinition attDef)
                                    {
                                        AttributeReference attRef = new AttributeReference();

                                        attRef.SetAttributeFromBlock(attDef, br_current.BlockTransform);
                                        switch (attDef.Tag)
                                        {
                                            case "NR":
                                                attRef.TextString = pkn.ToString();
                                                break;
                                            case "KODAS":
                                                attRef.TextString = "R";
                                                break;
                                        }
                                        br_current.AttributeCollection.AppendAttribute(attRef);
                                        tr.AddNewlyCreatedDBObject(attRef, true);
                                    }
                                }

                                TextStyleTable textStyleTable = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);

                                AttributeReference attRef2 = new AttributeReference();
                                attRef2.SetDatabaseDefaults();

                                // YRA_MAX_NR is not taken from the definition; it is added
                                // straight to the reference as an invisible attribute. It holds
                                // "1" only on the last vertex of its polyline. Example: with 5
                                // vertices, k = 4 gets "1" and k = 0–3 get "0". It sits half an
                                // ltscale up and right of the insertion point.
                                if (k == (zklPolyline_outer.NumberOfVertices - 1))
                                {
                                    attRef2.TextString = "1";
                                }
                                else
                                {
                                    attRef2.TextString = "0";
                                }
                                attRef2.Invisible = true;
                                attRef2.Position = br_current.Position.Add(new Vector3d(ltscale * 0.5, ltscale * 0.5, 0));
                                attRef2.Height = ltscale * 0.5;
                                attRef2.WidthFactor = 0.8;
                                attRef2.Tag = "YRA_MAX_NR";
                                attRef2.TextStyleId = textStyleTable["Standard"];
                                br_current.AttributeCollection.AppendAttribute(attRef2);

                                tr.AddNewlyCreatedDBObject(attRef2, true);
                            }
                            else
                            {
                                // After the deduplication at most one live record remains per
                                // position, so Rows[0] is the block at this vertex.
                                Autodesk.AutoCAD.DatabaseServices.BlockReference br = (Autodesk.AutoCAD.DatabaseServices.BlockReference)tr.GetObject(Rows[0].ObjectId, OpenMode.ForWrite);

                                AttributeReference attRef = Extensions.GetAttributeReference(br, tr, "NR");
                                if (attRef != null)
                                {
                                    string knr = pkn.ToString();
                                    attRef.UpgradeOpen();
                                    attRef.TextString = knr;

                                    // If the block's xrecord holds exactly one data row, the first
                                    // value of row 1 is set to the new vertex number so it matches
                                    // NR. It is rewritten only when it differs.
                                    Dictionary<int, List<string>> dataRows = Extensions.ReadXrecordDataRows(br.ObjectId, "zk3RPgretimybesDuomenys", tr);
                                    if (dataRows.Count == 1 && dataRows[1][0] != knr)
                                    {
                                        dataRows[1][0] = knr;
                                        Extensions.WriteXrecordDataRow(br.ObjectId, "zk3RPgretimybesDuomenys", 1, dataRows[1], tr);
                                    }

                                }

                                attRef = Extensions.GetAttributeReference(br, tr, "KODAS");

                                if (attRef != null)
                                {
                                    attRef.UpgradeOpen();
                                    attRef.TextString = "R";
                                    // Updating the record as well makes this block count as "R" in
                                    // the orphan pass below and keeps it out of the NK, S and PD
                                    // renumbering.
                                    Rows[0].kodas = "R";
                                }

                                // Blocks placed earlier may lack YRA_MAX_NR. It is updated when
                                // present and created with the same layout as for new blocks when
                                // absent.
                                attRef = Extensions.GetAttributeReference(br, tr, "YRA_MAX_NR", OpenMode.ForWrite);
                                if (attRef != null)
                                {
                                    if (k == (zklPolyline_outer.NumberOfVertices - 1))
                                    {
                                        attRef.TextString = "1";
                                    }
                                    else
                                    {
                                        attRef.TextString = "0";
                                    }
                                }
                                else
                                {
                                    TextStyleTable textStyleTable = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                                    AttributeReference attRef2 = new AttributeReference();
                                    attRef2.SetDatabaseDefaults();
                                    if (k == (zklPolyline_outer.NumberOfVertices - 1))
                                    {
                                        attRef2.TextString = "1";
                                    }
                                    else
                                    {
                                        attRef2.TextString = "0";
                                    }
                                    attRef2.Invisible = true;
                                    attRef2.Position = br.Position.Add(new Vector3d(ltscale * 0.5, ltscale * 0.5, 0));
                                    attRef2.Height = ltscale * 0.5;
                                    attRef2.WidthFactor = 0.8;
                                    attRef2.Tag = "YRA_MAX_NR";
                                    attRef2.TextStyleId = textStyleTable["Standard"];
                                    br.AttributeCollection.AppendAttribute(attRef2);

                                    tr.AddNewlyCreatedDBObject(attRef2, true);
                                }
                            }
                        }
                    }

                    // Dabar ištrinam Riboženklius ir Posūkių taškus, kurie paliko nuošalyje nuo Žemės sklypo ribos laužčių
                    bool matoSklypoRibojeRiboTaska = false;
                    // Every live "R" block is checked against all vertices of all collected
                    // polylines. One that matches none is erased, wherever it lies in the drawing.
                    // Blocks recoded at vertices always match, so they stay.
                    List<RibozenklisPosukis> lR = (from RibozenklisPosukis dr in ribozenkliaiSarasas
                                                   where dr.istrintas == false && dr.kodas == "R"
                                                   select dr).ToList();

                    if (lR.Count > 0)
                    {
                        for (int k = 0, maxk = lR.Count - 1; k <= maxk; k++)
                        {
                            matoSklypoRibojeRiboTaska = false;
                            foreach (ObjectId id_current in zklPolylinesIds)
                            {
                                zklPolyline_outer = (Autodesk.AutoCAD.DatabaseServices.Polyline)tr.GetObject(id_current, OpenMode.ForRead);

                                for (int k2 = 0, maxk2 = zklPolyline_outer.NumberOfVertices - 1; k2 <= maxk2; k2++)
                                {
                                    Point2d point2 = zklPolyline_outer.GetPoint2dAt(k2);
                                    if (lR[k].X == point2.X && lR[k].Y == point2.Y)
                                    {
                                        matoSklypoRibojeRiboTaska = true;
                                        break;
                                    }
                                }
                                if (matoSklypoRibojeRiboTaska)
                                {
                                    break;
                                }
                            }
                            if (!matoSklypoRibojeRiboTaska)
                            {
                                Autodesk.AutoCAD.DatabaseServices.BlockReference rikodas = (Autodesk.AutoCAD.DatabaseServices.BlockReference)tr.GetObject(lR[k].ObjectId, OpenMode.ForWrite);
                                rikodas.Erase(true);
                                matoSklypoRibojeRiboTaska = false;
                            }
                        }
                    }

                    // Live "NK" blocks are numbered after the vertices, ordered by their old NR.
                    // Example: 10 vertices and NK blocks with old numbers 7 and 3 give 3 → 11 and
                    // 7 → 12, and pkn becomes 12.
                    List<RibozenklisPosukis> nkL = (from RibozenklisPosukis dr in ribozenkliaiSarasas
                                                    where dr.istrintas == false && dr.kodas == "NK"
                                                    select dr).ToList();
                    // Non-numeric or empty old numbers are stored as 0, so those blocks sort
                    // first; their order among themselves is arbitrary.
                    nkL.Sort((p, q) => p.nr.CompareTo(q.nr));
                    if (nkL.Count > 0)
                    {
                        for (int k = 0, maxk = nkL.Count - 1; k <= maxk; k++)
                        {
                            Autodesk.AutoCAD.DatabaseServices.BlockReference br = (Autodesk.AutoCAD.DatabaseServices.BlockReference)tr.GetObject(nkL[k].ObjectId, OpenMode.ForRead);
                            AttributeReference attRef = Extensions.GetAttributeReference(br, tr, "NR");
                            if (attRef != null)
                            {
                                attRef.UpgradeOpen();
                                attRef.TextString = (k + pkn + 1).ToString();
                            }
                        }
                        pkn += nkL.Count;
                    }

                    // "S" blocks continue from where the NK numbering stopped, using the same sort
                    // by old NR.
                    List<RibozenklisPosukis> sL = (from RibozenklisPosukis dr in ribozenkliaiSarasas
                                                   where dr.istrintas == false && dr.kodas == "S"
                                                   select dr).ToList();
                    sL.Sort((p, q) => p.nr.CompareTo(q.nr));
                    if (sL.Count > 0)
                    {
                        for (int k = 0, maxk = sL.Count - 1; k <= maxk; k++)
                        {
                            Autodesk.AutoCAD.DatabaseServices.BlockReference br = (Autodesk.AutoCAD.DatabaseServices.BlockReference)tr.GetObject(sL[k].ObjectId, OpenMode.ForRead);
                            AttributeReference attRef = Extensions.GetAttributeReference(br, tr, "NR");
                            if (attRef != null)
                            {
                                attRef.UpgradeOpen();
                                attRef.TextString = (k + pkn + 1).ToString();
                            }
                        }
                        pkn += sL.Count;
                    }

                    // "PD" blocks come last. pkn is not advanced afterwards because no later pass
                    // uses it.
                    List<RibozenklisPosukis> pdL = (from RibozenklisPosukis dr in ribozenkliaiSarasas
                                                    where dr.istrintas == false && dr.kodas == "PD"
                                                    select dr).ToList();
                    pdL.Sort((p, q) => p.nr.CompareTo(q.nr));
                    if (pdL.Count > 0)
                    {
                        for (int k = 0, maxk = pdL.Count - 1; k <= maxk; k++)
                        {
                            Autodesk.AutoCAD.DatabaseServices.BlockReference br = (Autodesk.AutoCAD.DatabaseServices.BlockReference)tr.GetObject(pdL[k].ObjectId, OpenMode.ForRead);
                            AttributeReference attRef = Extensions.GetAttributeReference(br, tr, "NR");
                            if (attRef != null)
                            {
                                attRef.UpgradeOpen();
                                attRef.TextString = (k + pkn + 1).ToString();
                            }
                        }
                    }

                    // All rescaling, erasures, insertions and renumbering take effect together on
                    // this commit.
                    tr.Commit();
                }
            }
        }

    }
}
