/*
 * Adds AutoCAD commands that set up drawing settings and then either build content or hand off to
 * another command. Each command first checks AppLicense.IsActive. Each then commits its settings
 * in a short transaction of its own before any prompt, so those changes stay even if the user
 * cancels later. One command reads ZK3_Ribozenklis and ZK3_Posukis references, sorts them by their
 * NR attribute and inserts a coordinate table headed LKS 94. Two commands work with
 * ZK3_SklypoDuomenys blocks: one creates them from extended data on selected hatches and closed
 * polylines, and the other fills their attributes from a PDF read by GretimybiuPazyma, matched on
 * UNIKALUS_NR. The rest switch to an environment preset and queue another command on the command
 * line.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using System;

namespace ZKada
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// Builds a coordinate table from ZK3_Ribozenklis and ZK3_Posukis block references. Each
        /// reference's NR attribute gives the row number, and its insertion point gives the two
        /// coordinates.
        /// </summary>
        [CommandMethod("ZKADA3", "ZK3_RIBOZENKLIU_POSUKIU_KOORD_ZIN", CommandFlags.Modal) ]
        public void ZK3_RIBOZENKLIU_POSUKIU_KOORD_ZIN()
        {
            // When AppLicense.IsActive is false, every command here returns at once and shows no
            // message.
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The drawing's current table style becomes the style returned by the helper, so
                // the SetDatabaseDefaults call on the new table picks it up. The style and the
                // Ribozenkliu_posukiu_lentele environment are committed before the selection
                // prompt.
                db.Tablestyle = db.ZKada_SetAtstKoordZinTableStyle(tr);
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribozenkliu_posukiu_lentele]);
                tr.Commit();
            }

            string block_riboz_name = "ZK3_Ribozenklis";
            string block_posuk_name = "ZK3_Posukis";

            // A DXF OR group over two block names lets the user pick references to either block
            // only. The four slots are the opening operator, the two names and the closing
            // operator, so adding a name means enlarging the array and moving the closing
            // operator.
            TypedValue[] acTypValAr = new TypedValue[4];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, block_riboz_name), 1);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, block_posuk_name), 2);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 3);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            
            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.MessageForAdding = "\nParink riboženklius ir posūkius (įvesk \"ALL\" visiems): ";
            PromptSelectionResult psr = ed.GetSelection(opts, acSelFtr);
            if (psr.Status == PromptStatus.OK)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    SelectionSet ss = psr.Value;
                    // Holds one entry for every selected reference, including those whose NR
                    // attribute is missing or not numeric. Those entries keep the nr value that a
                    // new RibozenklisPosukis starts with.
                    List<RibozenklisPosukis> be_lent_tasku = new List<RibozenklisPosukis>();
                    foreach (SelectedObject so in ss)
                    {
                        RibozenklisPosukis rp = new RibozenklisPosukis();

                        BlockReference blkRef = (BlockReference)tr.GetObject(so.ObjectId, OpenMode.ForRead);
                        // The table swaps the axes: drawing Y is stored as X and drawing X as Y. A
                        // position of (485000, 6100000) therefore appears as X 6100000.00 and Y
                        // 485000.00.
                        rp.X = blkRef.Position.Y;
                        rp.Y = blkRef.Position.X;

                        // GetAttributeReference returns null when the reference has no NR
                        // attribute, and then nr is left unchanged. The text is converted only
                        // after IsNumeric accepts it.
                        AttributeReference ar = blkRef.GetAttributeReference(tr, "NR", OpenMode.ForRead);
                        if (ar != null)
                        {
                            string str = ar.TextString;
                            if (str.IsNumeric())
                            {
                                bool succeeded;
                                rp.nr = str.ToMyInteger(out succeeded);
                            }
                        }

                        be_lent_tasku.Add(rp);
                    }

                    // Only entries with nr below 10000 reach the table, so NR values 3, 12 and
                    // 10005 give a two-row table ordered 3, 12. If nothing remains, no point is
                    // asked for and the transaction commits with no changes.
                    List<RibozenklisPosukis> lent_tasku = be_lent_tasku.Where(dr => dr.nr < 10000).ToList();

                    if (lent_tasku.Count > 0)
                    {
                        // Rows follow ascending nr. List.Sort is not stable, so two points with
                        // the same number can come out in either order.
                        lent_tasku.Sort((p, q) => p.nr.CompareTo(q.nr));

                        PromptPointOptions pp_opt = new PromptPointOptions("\nRodyk koordinačių žiniaraščio vietą (parinkta " + lent_tasku.Count.ToString() + " vnt.): ");
                        // AllowNone lets the user end the point prompt with Enter. Any status
                        // other than OK skips creating the table, while the outer transaction
                        // still commits.
                        pp_opt.AllowNone = true;
                        PromptPointResult pp_res = ed.GetPoint(pp_opt);
                        if (pp_res.Status == PromptStatus.OK)
                        {
                            // The current space is opened for write so the finished table can be
                            // appended to it.
                            BlockTableRecord currSpace = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                            Table lentele = new Table { Position = pp_res.Value };

                            lentele.SetDatabaseDefaults();

                            // The first column is 7 units wide. Two 24-unit columns are then
                            // inserted after it, giving the three columns Nr., X and Y.
                            lentele.Columns[0].Width = 7;
                            lentele.InsertColumns(1, 24, 2);
                            // Row 0 holds the title and row 1 the headings, and the loop below
                            // fills rows 2 to Count + 1. That makes Count + 2 rows in all, so five
                            // points use rows 0 to 6.
                            lentele.InsertRows(1, 1, lent_tasku.Count + 1);
                            
                            // The title cell is merged across columns 0 to 2, and its text goes
                            // into cell (0, 0), the first cell of the merged range.
                            CellRange range = CellRange.Create(lentele, 0, 0, 0, 2);
                            lentele.MergeCells(range);
                            lentele.Cells[0, 0].TextString = "LKS 94 koordinačių žiniaraštis";
                            lentele.Cells[1, 0].TextString = "Nr.";
                            lentele.Cells[1, 1].TextString = "X";
                            lentele.Cells[1, 2].TextString = "Y";

                            // ieil starts on the heading row and is incremented before each write,
                            // so the first point lands on row 2.
                            int ieil = 1;
                            foreach (RibozenklisPosukis rp in lent_tasku)
                            {
                                ieil++;
                                lentele.Cells[ieil, 0].TextString = rp.nr.ToString();
                                lentele.Cells[ieil, 1].TextString = rp.X.AsString(2);
                                lentele.Cells[ieil, 2].TextString = rp.Y.AsString(2);
                            }

                            // The table is added to the space and registered with the transaction
                            // before the commit, so the commit writes it into the drawing together
                            // with its cells.
                            currSpace.AppendEntity(lentele);
                            tr.AddNewlyCreatedDBObject(lentele, true);
                        }
                    }
                    
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Places ZK3_SklypoDuomenys blocks in one of two ways: one at a time through
        /// InsertMyBlocksJig, or in bulk from the extended data on selected hatches and closed
        /// lightweight polylines.
        /// </summary>
        [CommandMethod("ZKADA3", "ZK3_SKLYPU_DUOMENU_TASKAI", CommandFlags.UsePickSet)]
        public void ZK3_SKLYPU_DUOMENU_TASKAI()
        {
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The bulk branch looks up the block by name in the block table with
                // bt[block_name], so that lookup depends on the definition existing once this
                // setup has run. This setup commits even if the user cancels a later prompt.
                db.ZKada_CreateBlockDefs(tr);
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Sklypu_duomenu_taskai]);
                tr.Commit();
            }

            // Every block gets a uniform scale equal to LTSCALE times gsLTS. For example, LTSCALE
            // 2 and gsLTS 0.5 give a scale of 1.
            double block_scale = db.Ltscale * gsLTS;
            string block_name = "ZK3_SklypoDuomenys";

            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\nĮterpti arba sukurti parinkus brūkšniavimus su sklypų duomenimis: ");
            pKeyOpts.AllowNone = true;
            pKeyOpts.Keywords.Add("Įterpti");
            pKeyOpts.Keywords.Add("Sukurti");
            pKeyOpts.Keywords.Default = "Įterpti";
            PromptResult pRes = ed.GetKeywords(pKeyOpts);
            if (pRes.Status == PromptStatus.OK)
            {
                // The branch is chosen by the first letter of the returned keyword: Į inserts
                // through the jig, and S builds blocks from selected objects.
                if (pRes.StringResult.StartsWith("Į"))
                {
                    InsertMyBlocksJig(block_name, "\nRodyk naujo žemės sklypo duomenų taško vietą: ");
                }
                else if (pRes.StringResult.StartsWith("S"))
                {
                    int blocks_added = 0;

                    // The filter keeps hatches, and lightweight polylines whose DXF 70 flag is
                    // exactly 1 or 129. Bit 1 marks a closed polyline and bit 128 is linetype
                    // generation, so open polylines and any other combination of flags are
                    // rejected.
                    TypedValue[] acTypValAr = new TypedValue[10];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "Hatch"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWpolyline"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.PolylineFlag, 1), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.PolylineFlag, 129), 6);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 7);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 9);
                    SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

                    PromptSelectionOptions opts = new PromptSelectionOptions();
                    opts.MessageForAdding = "\nParink žemės sklypų ribų laužtes arba brūkšniavimus (įvesk \"ALL\" visiems): ";

                    PromptSelectionResult psr = ed.GetSelection(opts, acSelFtr);
                    if (psr.Status == PromptStatus.OK)
                    {
                        // These are the extended data keys read from each entity. Each key that is
                        // present is mapped to a block attribute below.
                        List<string> ext_keys = new List<string>
                        {
                            "ID",
                            "SAVININKAS",
                            "ADRESAS",
                            "REG_NR",
                            "PLOTAS_J",
                            "NTR_ID",
                            "K_SIST",
                            "MATA_TIP",
                            "AGR_NR",
                            "RKOR_DATA"
                        };

                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            BlockTableRecord currSpace = db.GetCurrentSpace(tr, OpenMode.ForWrite);

                            // The block table is opened read-only and used only to turn block_name
                            // into the definition's ObjectId for each new reference.
                            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                            foreach (SelectedObject so in psr.Value)
                            {
                                Entity ent = tr.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;

                                // An entity is skipped when its lookup returns no values. So
                                // blocks_added counts only entities that carry at least one of the
                                // listed keys.
                                Dictionary<string, string> xdata = ent.GetXDataValues(ext_keys, "");

                                // The insertion point is the centre of the bounding box: MaxPoint
                                // plus half the vector from MaxPoint to MinPoint. For bounds (0,0)
                                // to (10,20) the vector is (-10,-20), half of it is (-5,-10), and
                                // the block lands at (5,10).
                                Extents3d extents = ent.Bounds.Value;
                                Vector3d halfway = extents.MaxPoint.GetVectorTo(extents.MinPoint);
                                halfway = halfway.DivideBy(2);
                                Point3d pos = extents.MaxPoint.Add(halfway);

                                if (xdata.Count > 0)
                                {
                                    Dictionary<string, string> attribs = new Dictionary<string, string>();

                                    // Some keys are renamed for the block. ID becomes KADASTRO_NR
                                    // through ToKadastroNr, SAVININKAS feeds SAVININKAI_ADRESAI,
                                    // PLOTAS_J feeds PLOTAS, NTR_ID becomes UNIKALUS_NR through
                                    // ToUnikalusNr and K_SIST feeds KOORD_SIST. The other keys
                                    // keep their names, and a missing key adds no entry.
                                    if (xdata.ContainsKey("ID"))
                                    {
                                        attribs.Add("KADASTRO_NR", xdata["ID"].ToKadastroNr());
                                    }
                                    if (xdata.ContainsKey("SAVININKAS"))
                                    {
                                        attribs.Add("SAVININKAI_ADRESAI", xdata["SAVININKAS"]);
                                    }
                                    if (xdata.ContainsKey("ADRESAS"))
                                    {
                                        attribs.Add("ADRESAS", xdata["ADRESAS"]);
                                    }
                                    if (xdata.ContainsKey("REG_NR"))
                                    {
                                        attribs.Add("REG_NR", xdata["REG_NR"]);
                                    }
                                    if (xdata.ContainsKey("PLOTAS_J"))
                                    {
                                        attribs.Add("PLOTAS", xdata["PLOTAS_J"]);
                                    }
                                    if (xdata.ContainsKey("NTR_ID"))
                                    {
                                        // The PDF import command later matches blocks on
                                        // UNIKALUS_NR, so the text ToUnikalusNr produces here
                                        // decides whether that import finds this block.
                                        attribs.Add("UNIKALUS_NR", xdata["NTR_ID"].ToUnikalusNr());
                                    }
                                    if (xdata.ContainsKey("K_SIST"))
                                    {
                                        attribs.Add("KOORD_SIST", xdata["K_SIST"]);
                                    }
                                    if (xdata.ContainsKey("MATA_TIP"))
                                    {
                                        attribs.Add("MATA_TIP", xdata["MATA_TIP"]);
                                    }
                                    if (xdata.ContainsKey("AGR_NR"))
                                    {
                                        attribs.Add("AGR_NR", xdata["AGR_NR"]);
                                    }
                                    if (xdata.ContainsKey("RKOR_DATA"))
                                    {
                                        attribs.Add("RKOR_DATA", xdata["RKOR_DATA"]);
                                    }
                                    
                                    // The definition record supplies the attribute definitions
                                    // that are copied onto the new reference.
                                    BlockTableRecord btr = tr.GetObject(bt[block_name], OpenMode.ForRead) as BlockTableRecord;

                                    BlockReference blkRef = new BlockReference(pos, bt[block_name])
                                    {
                                        ScaleFactors = new Scale3d(block_scale)
                                    };
                                    blkRef.SetDatabaseDefaults();
                                    currSpace.AppendEntity(blkRef);

                                    // The reference joins the space and the transaction first.
                                    // Then its attributes are created from btr's definitions, and
                                    // after that their text is set from attribs, because the
                                    // values can only go into attribute references that already
                                    // exist.
                                    tr.AddNewlyCreatedDBObject(blkRef, true);

                                    blkRef.NewBlockRefAppendAttribFromBlockDef(tr, btr);

                                    blkRef.FillAttribRefValues(tr, attribs, null);

                                    blocks_added++;
                                }
                            }
                            tr.Commit();
                        }
                        // The message appears after the commit. It also appears when no entity
                        // produced a block, in which case the count is 0.
                        MessageBox.Show("Sukurta žemės sklypų duomenų taškų: " + blocks_added.ToString() + " vnt.", "Pranešimas", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the attributes of every ZK3_SklypoDuomenys reference in the drawing from a PDF
        /// read by GretimybiuPazyma. Blocks are matched by their UNIKALUS_NR text against the keys
        /// of Gretimybes.
        /// </summary>
        [CommandMethod("ZKADA3", "ZK3_GRETIMYBIU_PAZYMOS_IMPORTAS_PDF", CommandFlags.Modal)]
        public void ZK3_GRETIMYBIU_PAZYMOS_IMPORTAS_PDF()
        {
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.ZKada_CreateBlockDefs(tr);
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Sklypu_duomenu_taskai]);
                tr.Commit();
            }

            double block_scale = db.Ltscale * gsLTS;
            string block_name = "ZK3_SklypoDuomenys";

            // The INSERT type and block name narrow the set to references of that one block.
            // SelectAll scans the whole drawing without asking the user to pick anything.
            TypedValue[] acTypValAr = new TypedValue[4];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 1);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, block_name), 2);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

            PromptSelectionResult psr = ed.SelectAll(acSelFtr);
            if (psr.Status == PromptStatus.OK)
            {
                OpenFileDialog importas = new OpenFileDialog
                {
                    CheckFileExists = true,
                    Multiselect = false,
                    Filter = "Gretimybių pažyma|*.pdf",
                    Title = "Importuoti gretimybių duomenis"
                };

                // Cancelling the file dialog ends the command with no message.
                if (importas.ShowDialog() == DialogResult.OK)
                {
                    GretimybiuPazyma gpz = new GretimybiuPazyma(importas.FileName);

                    int attribs_filled = 0;
                    // These three counts feed the final message: entries found in the PDF, blocks
                    // filled, and blocks present. If the PDF yields no entries, no transaction
                    // starts and the message reports zero blocks filled.
                    int attribs_target = psr.Value.Count;
                    int gretimybes_count = gpz.Gretimybes.Count;
                    if (gretimybes_count > 0)
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            foreach (SelectedObject so in psr.Value)
                            {
                                BlockReference blkRef = (BlockReference)tr.GetObject(so.ObjectId, OpenMode.ForRead);
                                
                                AttributeReference ar = blkRef.GetAttributeReference(tr, "UNIKALUS_NR", OpenMode.ForRead);
                                if (ar != null)
                                {
                                    string unikalus_nr = ar.TextString;
                                    // A block is updated only when its UNIKALUS_NR text is a key
                                    // of Gretimybes. Blocks without that attribute, or without a
                                    // matching key, are left unchanged.
                                    if (gpz.Gretimybes.ContainsKey(unikalus_nr))
                                    {
                                        GretimybiuPazyma.Gretimybe inf = gpz.Gretimybes[unikalus_nr];
                                        
                                        // Each target attribute is opened for write on its own and
                                        // skipped if the block lacks that tag, so a block that has
                                        // only some of the tags still gets those.
                                        AttributeReference ar_kad_nr = blkRef.GetAttributeReference(tr, "KADASTRO_NR", OpenMode.ForWrite);
                                        if (ar_kad_nr != null)
                                        {
                                            ar_kad_nr.TextString = inf.KadastroNumeris;
                                        }

                                        AttributeReference ar_sav = blkRef.GetAttributeReference(tr, "SAVININKAI_ADRESAI", OpenMode.ForWrite);
                                        if (ar_sav != null)
                                        {
                                            ar_sav.TextString = inf.ToListSavininkaiAdresai();
                                        }

                                        AttributeReference ar_data = blkRef.GetAttributeReference(tr, "GRETIMYBIU_PAZYMOS_DATA", OpenMode.ForWrite);
                                        if (ar_data != null)
                                        {
                                            // The same gpz.Data value goes into every matched
                                            // block.
                                            ar_data.TextString = gpz.Data;
                                        }

                                        // attribs_filled counts matched blocks, not attributes,
                                        // and goes up even when none of the three tags exist on
                                        // the block.
                                        attribs_filled++;
                                    }
                                }

                                // The scan stops once as many blocks have been filled as the PDF
                                // has entries. With 4 entries, the loop ends after the fourth
                                // matched block and later references are not visited.
                                if (attribs_filled == gretimybes_count)
                                {
                                    break;
                                }
                            }
                            tr.Commit();
                        }
                    }

                    MessageBox.Show("Gretimybių pažymoje rasta žemės sklypų: " + gretimybes_count.ToString() + " vnt.\n" +
                        "Brėžinyje užpildyta žemės sklypų duomenų taškų: " + attribs_filled.ToString() + " vnt.\n" +
                        "Brėžinyje rasta žemės sklypų duomenų taškų: " + attribs_target.ToString() + " vnt.", 
                        "Pranešimas", MessageBoxButtons.OK, MessageBoxIcon.Information);

                }

            }
            else
            {
                // This branch runs whenever SelectAll does not return OK, including when the
                // drawing has no reference to the block.
                MessageBox.Show("Brėžinyje nerastas nei vienas žemės sklypo duomenų taškas (blokas), kurio atributus būtų galima užpildyti gretimybių duomenimis.",
                    "Klaida", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // DRAWING LINES

        [CommandMethod("ZKADA3", "ZK3_NAUDM_LAUZTE", CommandFlags.Modal)]
        public void ZK3_NAUDM_LAUZTE()
        {
            // Applies the Naudmenu_linijos environment and then starts the built-in PLINE command.
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The commit has to come first because the queued string runs only after this
                // command returns, and it should see the settings already saved.
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenu_linijos]);
                tr.Commit();
            }

            // The underscore and dot prefix call the English, built-in PLINE, and the newline acts
            // as Enter. The flags queue the string in the current document without activating
            // another document, and with command echo on.
            doc.SendStringToExecute("_.pline" + "\n", false, false, true);
        }


        [CommandMethod("ZKADA3", "ZK3_NAUDM_LAUZTE_KRASTINEMIS", CommandFlags.Modal)]
        public void ZK3_NAUDM_LAUZTE_KRASTINEMIS()
        {
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenu_linijos]);
                tr.Commit();
            }

            // The name ZK3_LAUZTE_KRASTINEMIS must resolve to a defined command when the queued
            // string runs, or the command line rejects it.
            doc.SendStringToExecute("ZK3_LAUZTE_KRASTINEMIS" + "\n", false, false, true);
        }


        [CommandMethod("ZKADA3", "ZK3_NAUDM_ARIAMA", CommandFlags.Modal)]
        public void ZK3_NAUDM_ARIAMA()
        {
            // The land-use commands from here on follow one pattern. They differ only in the
            // EnvironmentName row passed to SetEnvironment, and each one queues
            // ZK3_NAUDMENU_PLOTAS.
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenys_ariama]);
                tr.Commit();
            }

            // Queuing ZK3_NAUDMENU_PLOTAS instead of calling it directly makes it start as a
            // separate command after this one ends, working under the preset just committed.
            doc.SendStringToExecute("ZK3_NAUDMENU_PLOTAS" + "\n", false, false, true);
        }


        [CommandMethod("ZKADA3", "ZK3_NAUDM_SODAI", CommandFlags.Modal)]
        public void ZK3_NAUDM_SODAI()
        {
            // Same pattern as ZK3_NAUDM_ARIAMA, with the Naudmenys_sodai row chosen as the preset.
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenys_sodai]);
                tr.Commit();
            }

            doc.SendStringToExecute("ZK3_NAUDMENU_PLOTAS" + "\n", false, false, true);
        }

        [CommandMethod("ZKADA3", "ZK3_NAUDM_PIEVOS", CommandFlags.Modal)]
        public void ZK3_NAUDM_PIEVOS()
        {
            // Same pattern, with the Naudmenys_pievos row; only the preset changes before
            // ZK3_NAUDMENU_PLOTAS runs.
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenys_pievos]);
                tr.Commit();
            }

            doc.SendStringToExecute("ZK3_NAUDMENU_PLOTAS" + "\n", false, false, true);
        }

        [CommandMethod("ZKADA3", "ZK3_NAUDM_MISKAS", CommandFlags.Modal)]
        public void ZK3_NAUDM_MISKAS()
        {
            // Same pattern, with the Naudmenys_miskas row selected before the queued command.
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenys_miskas]);
                tr.Commit();
            }

            doc.SendStringToExecute("ZK3_NAUDMENU_PLOTAS" + "\n", false, false, true);
        }


        [CommandMethod("ZKADA3", "ZK3_NAUDM_KELIAI", CommandFlags.Modal)]
        public void ZK3_NAUDM_KELIAI()
        {
            // Same pattern, with the Naudmenys_keliai row selected before the queued command.
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenys_keliai]);
                tr.Commit();
            }

            doc.SendStringToExecute("ZK3_NAUDMENU_PLOTAS" + "\n", false, false, true);
        }

        [CommandMethod("ZKADA3", "ZK3_NAUDM_UZSTATYTA", CommandFlags.Modal)]
        public void ZK3_NAUDM_UZSTATYTA()
        {
            // Same pattern, with the Naudmenys_uzstatyta row; the queued command runs under
            // whichever preset was committed last.
            if (!AppLicense.IsActive) { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenys_uzstatyta]);
                tr.Commit();
            }

            doc.SendStringToExecute("ZK3_NAUDMENU_PLOTAS" + "\n", false, false, true);
        }

    }
}
