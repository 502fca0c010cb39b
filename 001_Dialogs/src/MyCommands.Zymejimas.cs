/*
 * Registers AutoCAD commands in the ZKADA3 group that place annotation blocks and start aligned
 * dimensioning. Each command first returns at once unless AppLicense.IsActive, then prepares the
 * drawing in a short committed transaction (block definitions or dimension styles, plus a row from
 * DataSet.EnvironmentSettings) before any prompt. The block commands ask for a code or value, then
 * either loop on a jig, committing one block reference per transaction until the user cancels, or
 * stamp a block on each polyline vertex in a single transaction. The dimension commands make a
 * named dimension style current and queue the DIMALIGNED command.
 */
namespace ZKada
{
    public partial class MyCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        /// <summary>
        /// Places numbered ZK3_Ribozenklis blocks one at a time, with KODAS fixed to R and NR
        /// counting up from the number the user enters.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ZKADA3", "ZK3_RIBOZENKLIAI", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void ZK3_RIBOZENKLIAI()
        {
            // Without an active license the command ends silently, before anything in the database
            // is touched.
            if (!AppLicense.IsActive) return;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            // Block definitions and the environment are set up and committed in their own
            // transaction first, so the later bt[blockName] lookup finds the definition; the
            // BlockTable indexer throws if the name is missing.
            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                db.ZKada_CreateBlockDefs(acTrans);
                // The environment row is picked by name from EnvironmentSettings and applied in
                // the same transaction as the block definitions.
                db.SetEnvironment(acTrans, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribozenkliai_posukiai]);
                acTrans.Commit();
            }

            // Pressing Enter accepts the default 1; cancelling or any other non-OK status ends the
            // command with only the setup committed.
            var pio = new Autodesk.AutoCAD.EditorInput.PromptIntegerOptions("\nĮvesk pradinį riboženklio numerį: ");
            pio.DefaultValue = 1;
            var prIn = doc.Editor.GetInteger(pio);
            if (prIn.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                // Block size follows the drawing's LTSCALE times gsLTS, so doubling LTSCALE
                // doubles every placed block; the value is read once, before the loop.
                double scale = db.Ltscale * gsLTS;
                var startNumber = prIn.Value;
                var blockName = "ZK3_Ribozenklis";
                // Values keyed by attribute tag and handed to FillAttribRefValues; only NR changes
                // between placements.
                var attribs = new System.Collections.Generic.Dictionary<string, string>();
                attribs.Add("KODAS", "R");
                attribs.Add("NR", startNumber.ToString());
                // Each pass owns one transaction, so every committed block stays in the drawing
                // even when a later pass is cancelled.
                while (true)
                {
                    using (var trans = db.TransactionManager.StartTransaction())
                    {
                        var bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)trans.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        var btrId = bt[blockName];
                        var btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(btrId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        // The reference starts at the origin; the jig moves it to the picked point
                        // before it is added to the database.
                        var blockRef = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(), btrId);
                        blockRef.ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(scale);
                        // Applies the database's current layer, color, linetype and similar
                        // defaults to the new entity.
                        blockRef.SetDatabaseDefaults();
                        // A true result is taken as a placed block; false ends the loop.
                        if (BlockMovingJig.Jig(blockRef, "\nRodyk riboženklio vietą: "))
                        {
                            db.GetCurrentSpace(trans, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite).AppendEntity(blockRef);
                            trans.AddNewlyCreatedDBObject(blockRef, true);
                            // Attribute references are built only after the reference is appended
                            // and registered with the transaction, because AttributeCollection
                            // needs a database-resident owner.
                            blockRef.NewBlockRefAppendAttribFromBlockDef(trans, btr);
                            blockRef.FillAttribRefValues(trans, attribs, null);

                            // The counter moves only after a successful placement: starting at 5,
                            // the first block gets NR 5, the second 6, and a cancel does not skip
                            // a number.
                            startNumber = startNumber + 1;
                            attribs["NR"] = startNumber.ToString();
                            trans.Commit();
                        }
                        else
                        {
                            // The reference was never added to the database, so the transaction
                            // will not dispose it and it must be disposed here; aborting then
                            // drops the unused transaction.
                            blockRef.Dispose();
                            trans.Abort();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same placement loop as ZK3_RIBOZENKLIAI, but with ZK3_Posukis blocks and KODAS chosen
        /// from the R, NK, S and PD keywords.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ZKADA3", "ZK3_POSUKIAI", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void ZK3_POSUKIAI()
        {
            if (!AppLicense.IsActive) return;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                db.ZKada_CreateBlockDefs(acTrans);
                db.SetEnvironment(acTrans, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribozenkliai_posukiai]);
                acTrans.Commit();
            }

            var pko = new Autodesk.AutoCAD.EditorInput.PromptKeywordOptions("") { Message = "\nParink posūkio kodą: " };
            pko.Keywords.Add("R");
            pko.Keywords.Add("NK");
            pko.Keywords.Add("S");
            pko.Keywords.Add("PD");
            // With AllowNone false a plain Enter is not accepted as an answer, so an OK result
            // carries one of the listed keywords.
            pko.AllowNone = false;
            var kwRes = doc.Editor.GetKeywords(pko);
            // Cancelling here leaves the setup committed but places nothing.
            if (kwRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;

            var pio = new Autodesk.AutoCAD.EditorInput.PromptIntegerOptions("\nĮvesk pradinį posūkio numerį: ");
            pio.DefaultValue = 1;
            var prIn = doc.Editor.GetInteger(pio);
            if (prIn.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                double scale = db.Ltscale * gsLTS;
                var startNumber = prIn.Value;
                var blockName = "ZK3_Posukis";
                var attribs = new System.Collections.Generic.Dictionary<string, string>();
                // StringResult holds the chosen keyword, and it stays the same for every block
                // placed in this run.
                attribs.Add("KODAS", kwRes.StringResult);
                attribs.Add("NR", startNumber.ToString());
                while (true)
                {
                    using (var trans = db.TransactionManager.StartTransaction())
                    {
                        var bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)trans.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        var btrId = bt[blockName];
                        var btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(btrId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        var blockRef = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(), btrId);
                        blockRef.ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(scale);
                        blockRef.SetDatabaseDefaults();
                        if (BlockMovingJig.Jig(blockRef, "\nRodyk posūkio vietą: "))
                        {
                            db.GetCurrentSpace(trans, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite).AppendEntity(blockRef);
                            trans.AddNewlyCreatedDBObject(blockRef, true);
                            blockRef.NewBlockRefAppendAttribFromBlockDef(trans, btr);
                            blockRef.FillAttribRefValues(trans, attribs, null);

                            // NR counts up as in ZK3_RIBOZENKLIAI, while KODAS stays fixed.
                            startNumber = startNumber + 1;
                            attribs["NR"] = startNumber.ToString();
                            trans.Commit();
                        }
                        else
                        {
                            blockRef.Dispose();
                            trans.Abort();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts a ZK3_Posukis block on every vertex of a picked lightweight polyline in one pass,
        /// with no jig.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ZKADA3", "ZK3_POSUKIAI_LAUZTEJE", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void ZK3_POSUKIAI_LAUZTEJE()
        {
            if (!AppLicense.IsActive) return;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                db.ZKada_CreateBlockDefs(acTrans);
                db.SetEnvironment(acTrans, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribozenkliai_posukiai]);
                acTrans.Commit();
            }

            var peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nRodyk laužtę, kurios viršūnėse įterpsime ribos posūkio taškus: ");
            var prEnt = ed.GetEntity(peo);
            if (prEnt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                // Only lightweight polylines pass; picking a 2D or 3D polyline or any other entity
                // ends the command with no message. The check also makes the later cast to
                // Polyline valid.
                if (prEnt.ObjectId.ObjectClass.Name == "AcDbPolyline")
                {
                    var pko = new Autodesk.AutoCAD.EditorInput.PromptKeywordOptions("") { Message = "\nParink posūkio kodą: " };
                    // R is not offered here, unlike in ZK3_POSUKIAI.
                    pko.Keywords.Add("NK");
                    pko.Keywords.Add("S");
                    pko.Keywords.Add("PD");
                    pko.AllowNone = false;
                    var kwRes = doc.Editor.GetKeywords(pko);
                    if (kwRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;

                    var pio = new Autodesk.AutoCAD.EditorInput.PromptIntegerOptions("Įvesk pradinį posūkio numerį: ");
                    pio.DefaultValue = 1;
                    var prIn = doc.Editor.GetInteger(pio);
                    if (prIn.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        double scale = db.Ltscale * gsLTS;
                        var blockName = "ZK3_Posukis";

                        // All vertex blocks share one transaction, so an exception before Commit
                        // leaves none of them in the drawing.
                        using (var trans = db.TransactionManager.StartTransaction())
                        {
                            var pline = (Autodesk.AutoCAD.DatabaseServices.Polyline)trans.GetObject(prEnt.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            var bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)trans.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            Autodesk.AutoCAD.DatabaseServices.BlockReference blockRef = null;
                            // Vertex i gets NR i plus the entered start: start 10 on a four-vertex
                            // polyline gives 10, 11, 12, 13, following the polyline's vertex
                            // order.
                            for (var i = 0; i <= pline.NumberOfVertices - 1; i++)
                            {
                                // GetPoint3dAt gives the vertex in world coordinates, and it is
                                // used directly as the insertion point.
                                var pt = pline.GetPoint3dAt(i);
                                // Blocks go into whichever space is current, model or paper.
                                var thisSpace = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(db.CurrentSpaceId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                        
                                var btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(bt[blockName], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                blockRef = new Autodesk.AutoCAD.DatabaseServices.BlockReference(pt, bt[blockName]);
                                blockRef.ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(scale);
                                blockRef.SetDatabaseDefaults();
                                thisSpace.AppendEntity(blockRef);
                                trans.AddNewlyCreatedDBObject(blockRef, true);
                                // Attributes are copied from the definition inline instead of
                                // through NewBlockRefAppendAttribFromBlockDef; entities in the
                                // definition that are not attribute definitions are skipped.
                                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId attDefId in btr)
                                {
                                    var ent = (Autodesk.AutoCAD.DatabaseServices.Entity)trans.GetObject(attDefId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
                                    if (ent is Autodesk.AutoCAD.DatabaseServices.AttributeDefinition)
                                    {
                                        var attDef = (Autodesk.AutoCAD.DatabaseServices.AttributeDefinition)ent;
                                        var attRef = new Autodesk.AutoCAD.DatabaseServices.AttributeReference();
                                        // Passing BlockTransform positions and scales each
                                        // attribute to match the block's insertion point and
                                        // scale.
                                        attRef.SetAttributeFromBlock(attDef, blockRef.BlockTransform);
                                        // A null tag becomes empty and matches no case; tags other
                                        // than NR and KODAS keep the definition's default text.
                                        switch (attRef.Tag ?? "")
                                        {
                                            case "NR":
                                                attRef.TextString = (i + prIn.Value).ToString();
                                                break;
                                            case "KODAS":
                                                attRef.TextString = kwRes.StringResult;
                                                break;
                                        }
                                        blockRef.AttributeCollection.AppendAttribute(attRef);
                                        trans.AddNewlyCreatedDBObject(attRef, true);
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes ZK3_Riba the current dimension style and starts DIMALIGNED so the user can pick
        /// the points.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ZKADA3", "ZK3_ZEMES_SKLYPO_RIBOS_LAUZTES_KRASTINES_ILGIS", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void ZK3_ZEMES_SKLYPO_RIBOS_LAUZTES_KRASTINES_ILGIS()
        {
            if (!AppLicense.IsActive) return;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            using (var trans = db.TransactionManager.StartTransaction())
            {
                db.ZKada_SetMatavimoStiliai(trans);
                db.SetEnvironment(trans, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribos_atstumai]);
                // DimAssoc 2 makes the dimensions the user is about to draw associative with the
                // geometry they measure.
                db.DimAssoc = 2;
                var dst = (Autodesk.AutoCAD.DatabaseServices.DimStyleTable)trans.GetObject(db.DimStyleTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                // The style is looked up after ZKada_SetMatavimoStiliai runs in this transaction;
                // the DimStyleTable indexer throws if the name is absent.
                var styleId = dst["ZK3_Riba"];
                var styleRec = (Autodesk.AutoCAD.DatabaseServices.DimStyleTableRecord)trans.GetObject(styleId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                // Style data is copied only when switching styles; when ZK3_Riba is already
                // current, any overrides in effect are left as they are.
                if (styleRec.ObjectId != db.Dimstyle)
                {
                    db.Dimstyle = styleRec.ObjectId;
                    db.SetDimstyleData(styleRec);
                }
                trans.Commit();
            }
            // SendStringToExecute queues the command to run after this method returns, which is
            // why the settings transaction is committed first. The underscore and dot call the
            // built-in English command name, and the last argument echoes it.
            doc.SendStringToExecute("_.dimaligned\n", false, false, true);
        }

        /// <summary>
        /// Same as the previous command, but with the matmuo environment row and the ZK3_Matmuo
        /// style.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ZKADA3", "ZK3_MATMUO", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void ZK3_MATMUO()
        {
            if (!AppLicense.IsActive) return;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            using (var trans = db.TransactionManager.StartTransaction())
            {
                db.ZKada_SetMatavimoStiliai(trans);
                db.SetEnvironment(trans, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.matmuo]);
                db.DimAssoc = 2;
                var dst = (Autodesk.AutoCAD.DatabaseServices.DimStyleTable)trans.GetObject(db.DimStyleTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                var styleId = dst["ZK3_Matmuo"];
                var styleRec = (Autodesk.AutoCAD.DatabaseServices.DimStyleTableRecord)trans.GetObject(styleId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                if (styleRec.ObjectId != db.Dimstyle)
                {
                    db.Dimstyle = styleRec.ObjectId;
                    db.SetDimstyleData(styleRec);
                }
                trans.Commit();
            }
            doc.SendStringToExecute("_.dimaligned\n", false, false, true);
        }

        /// <summary>
        /// Same pattern, using the ZK3_ServitutasNaudojimas style and its environment row.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ZKADA3", "ZK3_SERVITUTO_NAUDOJIMO_LAUZTES_KRASTINES_ILGIS", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void ZK3_SERVITUTO_NAUDOJIMO_LAUZTES_KRASTINES_ILGIS()
        {
            if (!AppLicense.IsActive) return;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            using (var trans = db.TransactionManager.StartTransaction())
            {
                db.ZKada_SetMatavimoStiliai(trans);
                db.SetEnvironment(trans, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudojimo_servituto_atstumai]);
                db.DimAssoc = 2;
                var dst = (Autodesk.AutoCAD.DatabaseServices.DimStyleTable)trans.GetObject(db.DimStyleTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                var styleId = dst["ZK3_ServitutasNaudojimas"];
                var styleRec = (Autodesk.AutoCAD.DatabaseServices.DimStyleTableRecord)trans.GetObject(styleId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                if (styleRec.ObjectId != db.Dimstyle)
                {
                    db.Dimstyle = styleRec.ObjectId;
                    db.SetDimstyleData(styleRec);
                }
                trans.Commit();
            }
            doc.SendStringToExecute("_.dimaligned\n", false, false, true);
        }

        /// <summary>
        /// Places ZK3_Identifikatorius blocks with IND set to one value the user enters, repeating
        /// until the jig is cancelled.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ZKADA3", "ZK3_NAUDOJIMO_IDENTIFIKATORIUS", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void ZK3_NAUDOJIMO_IDENTIFIKATORIUS()
        {
            if (!AppLicense.IsActive) return;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                db.ZKada_CreateBlockDefs(acTrans);
                db.SetEnvironment(acTrans, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudojimo_identifikatorius]);
                acTrans.Commit();
            }

            var pso = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nĮvesk padalinimo identifikatoriaus reikšmę (A, B, 1, 2, ...): ");
            pso.DefaultValue = "1";
            // With AllowSpaces false a space ends the input like Enter, so the value is a single
            // token.
            pso.AllowSpaces = false;
            var prRes = doc.Editor.GetString(pso);
            if (prRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                double scale = db.Ltscale * gsLTS;
                var blockName = "ZK3_Identifikatorius";
                var attribs = new System.Collections.Generic.Dictionary<string, string>();
                // IND never changes inside the loop, so every block in this run shows the same
                // value; nothing counts up here.
                attribs.Add("IND", prRes.StringResult);
                while (true)
                {
                    using (var trans = db.TransactionManager.StartTransaction())
                    {
                        var bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)trans.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        var btrId = bt[blockName];
                        var btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(btrId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        var blockRef = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(), btrId);
                        blockRef.ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(scale);
                        blockRef.SetDatabaseDefaults();
                        if (BlockMovingJig.Jig(blockRef, "\nRodyk padalinimo identifikatoriaus vietą: "))
                        {
                            db.GetCurrentSpace(trans, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite).AppendEntity(blockRef);
                            trans.AddNewlyCreatedDBObject(blockRef, true);
                            // Attributes are added after the reference is in the database, as in
                            // the numbered commands.
                            blockRef.NewBlockRefAppendAttribFromBlockDef(trans, btr);
                            blockRef.FillAttribRefValues(trans, attribs, null);
                            trans.Commit();
                        }
                        else
                        {
                            // Cancelling disposes the unplaced reference and leaves the blocks
                            // placed earlier committed.
                            blockRef.Dispose();
                            trans.Abort();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same loop as ZK3_NAUDOJIMO_IDENTIFIKATORIUS on the same block, differing only in the
        /// environment row and the default S1.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ZKADA3", "ZK3_SERVITUTO_IDENTIFIKATORIUS", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void ZK3_SERVITUTO_IDENTIFIKATORIUS()
        {
            if (!AppLicense.IsActive) return;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                db.ZKada_CreateBlockDefs(acTrans);
                db.SetEnvironment(acTrans, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Servituto_identifikatorius]);
                acTrans.Commit();
            }

            var pso = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nĮvesk servituto identifikatoriaus reikšmę (S1, S2, ...): ");
            // Enter accepts S1; for later runs the user types the next identifier by hand.
            pso.DefaultValue = "S1";
            pso.AllowSpaces = false;
            var prRes = doc.Editor.GetString(pso);
            if (prRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                double scale = db.Ltscale * gsLTS;
                var blockName = "ZK3_Identifikatorius";
                var attribs = new System.Collections.Generic.Dictionary<string, string>();
                attribs.Add("IND", prRes.StringResult);
                while (true)
                {
                    using (var trans = db.TransactionManager.StartTransaction())
                    {
                        var bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)trans.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        var btrId = bt[blockName];
                        var btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(btrId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        var blockRef = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(), btrId);
                        blockRef.ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(scale);
                        blockRef.SetDatabaseDefaults();
                        if (BlockMovingJig.Jig(blockRef, "\nRodyk servituto identifikatoriaus vietą: "))
                        {
                            db.GetCurrentSpace(trans, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite).AppendEntity(blockRef);
                            trans.AddNewlyCreatedDBObject(blockRef, true);
                            blockRef.NewBlockRefAppendAttribFromBlockDef(trans, btr);
                            blockRef.FillAttribRefValues(trans, attribs, null);
                            trans.Commit();
                        }
                        else
                        {
                            blockRef.Dispose();
                            trans.Abort();
                            break;
                        }
                    }
                }
            }
        }
    }
}
