/*
 * Writes project data into template tables on the paper-space layouts "07_ZSP" (land plot plan)
 * and "07_KZ" (coordinate list), then reports how many of the two layouts were filled. For each
 * layout that exists, the code walks the entities of its block table record and skips anything
 * that is not a table. It tells the template tables apart by their table style name, then writes
 * cells from the class's shared data: duomenys, gretimybes, savininkai, servitutai, skaiciavimai
 * and MyActivityDetails. Rows are added or removed so that each list fits its table. For the
 * coordinate table, boundary-point blocks are gathered from model space and sorted by their NR
 * attribute, then checked against the vertices of m_ribosIsorinePolilinija and the inner polylines
 * of m_riba before any point is written. All object access goes through the transaction held in
 * m_acTrans, which must already be open when PildykPlanaKoordZin is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using static ZKada.MyCommands;

namespace ZKada
{
    //Žemės sklypo kadastro duomenys
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
        //Plano užpildymas
        public void PildykPlanaKoordZin()
        {
            // Counts layouts in which at least one recognised table was written; it can end at 0,
            // 1 or 2 and is shown in the closing message.
            int uzpildytaMakIsvis = 0;
            // The split cadastral number is used by both layouts, one piece per column starting at
            // column 1, so the target rows need at least gabalai.Count + 1 columns.
            List<string> gabalai = duomenys.SplitKadastroNr();


            //Maketų sąrašas
            LayoutManager myLayouts = LayoutManager.Current;

            //ŽSP planas
            ObjectId acLayoutId = myLayouts.GetLayoutId("07_ZSP");
            // An invalid id means the drawing has no layout of that name, so the whole block is
            // skipped and the layout is not counted.
            if (acLayoutId.IsValid)
            {
                //Array of blocks
                Layout acLayout = (Layout)m_acTrans.GetObject(acLayoutId, OpenMode.ForRead);
                // The layout's own block table record holds its paper-space entities, so iterating
                // it visits every object placed on that sheet.
                BlockTableRecord acLayoutBlck = (BlockTableRecord)m_acTrans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForRead);

                //Objects in block
                bool yraDuomenuBrazinyje = false;
                // Checking ObjectClass.DxfName reads the class from the id without opening the
                // object, so only tables are actually opened.
                foreach (ObjectId sObjId in acLayoutBlck)
                {
                    //Table
                    if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                    {
                        Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                        // The style name is the only thing that identifies which template a table
                        // is; a table whose style matches none of the names below is left
                        // untouched.
                        TableStyle ts = (TableStyle)m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead);

                        //Pastaba
                        if (ts.Name == "ZK3_PlanasPastaba")
                        {
                            // The table was opened ForRead, so it has to be upgraded to write mode
                            // inside the same transaction before any cell can be changed.
                            acTable.UpgradeOpen();
                            acTable.Cells[0, 0].TextString = duomenys.PastabaZemesSklypoPlane;
                            yraDuomenuBrazinyje = true;
                        }

                        //Antraštės
                        if (ts.Name == "ZK3_PlanasAntraste")
                        {
                            acTable.UpgradeOpen();
                            // The title depends on YraNaudojimoPlanas, and the MText prefix sets
                            // the font to bold Times New Roman. With Mastelis 500 the text ends in
                            // "M 1:500".
                            if (duomenys.YraNaudojimoPlanas)
                                acTable.Cells[0, 0].TextString = "\\fTimes New Roman|b1;ŽEMĖS SKLYPO NAUDOJIMO PLANAS M 1:" + duomenys.Mastelis.ToString();
                            else
                                acTable.Cells[0, 0].TextString = "\\fTimes New Roman|b1;ŽEMĖS SKLYPO PLANAS M 1:" + duomenys.Mastelis.ToString();
                            // Plotas is turned to text with the default ToString, so its decimal
                            // separator and digits follow the current culture.
                            acTable.Cells[1, 0].TextString = "\\fTimes New Roman|b1;Žemės sklypo plotas " + duomenys.Plotas.ToString() + " m²";
                            yraDuomenuBrazinyje = true;
                        }

                        //Kadastro duomenys
                        if (ts.Name == "ZK3_PlanasKadastro")
                        {
                            acTable.UpgradeOpen();
                            acTable.Cells[0, 1].TextString = duomenys.KadastroVietovesPavadinimas;
                            // ClearData runs on row 2, columns 1 to the last one, before the loop.
                            // The loop writes only as many columns as there are pieces, so a
                            // number with 3 pieces fills columns 1–3.
                            acTable.ClearData(2, 2, 1, (acTable.Columns.Count - 1), 6.05);
                            for (int sk = 0; sk < gabalai.Count; sk++)
                            {
                                acTable.Cells[2, 1 + sk].TextString = "\\fTimes New Roman|b1;" + gabalai[sk];
                            }
                            yraDuomenuBrazinyje = true;
                        }

                        //Adresas
                        if (ts.Name == "ZK3_PlanasAdresas")
                        {
                            acTable.UpgradeOpen();
                            // Rows 0–3 of column 1 take, in order, the municipality, the
                            // eldership, the settlement and the street with house number.
                            acTable.Cells[0, 1].TextString = duomenys.Savivaldybe;
                            acTable.Cells[1, 1].TextString = duomenys.Seniunija;
                            acTable.Cells[2, 1].TextString = duomenys.Gyvenviete;
                            acTable.Cells[3, 1].TextString = duomenys.GetGatveNamoNr();
                            yraDuomenuBrazinyje = true;
                        }

                        //Žemės sklypo gretimybės
                        if (ts.Name == "ZK3_PlanasGretimybe")
                        {
                            acTable.UpgradeOpen();
                            //Koreguoja eilučių skaičių
                            int gretSkaic = gretimybes.Count;
                            // Row 0 is the header, so the data rows number Rows.Count - 1. With 4
                            // rows (3 data rows) and 5 neighbours, InsertRows adds 2 rows of
                            // height 6.05 at index 4. With 1 neighbour, DeleteRows removes 2 rows
                            // starting at row 1.
                            int eiluciuSk = acTable.Rows.Count;
                            int esamEileciuSk = eiluciuSk - 1;
                            // When there are no neighbours, every data row is deleted and only the
                            // header remains.
                            if (gretSkaic > esamEileciuSk)
                                acTable.InsertRows(eiluciuSk, 6.05, gretSkaic - esamEileciuSk);
                            else if (gretSkaic < esamEileciuSk)
                                acTable.DeleteRows(eiluciuSk - esamEileciuSk, esamEileciuSk - gretSkaic);

                            //Pildo lentelę
                            for (int sk = 0; sk < gretSkaic; sk++)
                            {
                                // Every filled row, old or newly inserted, is given the _DATA row
                                // style, so all data rows end up with the same style.
                                acTable.Rows[sk + 1].Style = "_DATA";
                                // Column 0 gets the from–to segment, column 1 the neighbouring
                                // cadastral number and column 2 the note.
                                acTable.Cells[sk + 1, 0].TextString = gretimybes[sk].NuoIki;
                                acTable.Cells[sk + 1, 1].TextString = gretimybes[sk].KadastroNr;
                                acTable.Cells[sk + 1, 2].TextString = gretimybes[sk].Pastaba;
                            }
                            yraDuomenuBrazinyje = true;
                        }

                        //Dalinių aktas
                        if (ts.Name == "ZK3_PlanasAktas")
                        {
                            acTable.UpgradeOpen();
                            // A usage plan gets a fixed sentence; any other plan quotes the date
                            // of the boundary-marking act.
                            if (duomenys.YraNaudojimoPlanas)
                                acTable.Cells[0, 0].TextString = "Su nustatytomis žemės sklypo dalimis ir jų plotais sutinku.";
                            else
                            {
                                DateTime zenklinimoData;
                                // TryParse uses the current culture. On success, MMMM writes the
                                // month name in that culture and the quoted 'm', 'mėn' and 'd' are
                                // copied as literals. On failure, the sentence is written with a
                                // blank gap where the date would be.
                                if (DateTime.TryParse(duomenys.RibuPazenklinimoAktoData, out zenklinimoData))
                                    acTable.Cells[0, 0].TextString = "Su pagal " + zenklinimoData.ToString("yyyy 'm'. MMMM 'mėn'. dd 'd'.") + " atliktą žemės sklypo ribų paženklinimą-parodymą parengtame žemės sklypo plane išbraižytomis ribomis ir apskaičiuotu žemės sklypo plotu sutinku.";
                                else
                                    acTable.Cells[0, 0].TextString = "Su pagal                            atliktą žemės sklypo ribų paženklinimą–parodymą parengtame žemės sklypo plane išbraižytomis ribomis ir apskaičiuotu žemės sklypo plotu sutinku.";
                            }
                            yraDuomenuBrazinyje = true;
                        }

                        //Dalyvių sąrašas
                        if (ts.Name == "ZK3_PlanasSavininkai")
                        {
                            acTable.UpgradeOpen();
                            //Koreguoja eilučių skaičių
                            int savSkaic = savininkai.Count;
                            // The same row-count rule as for the neighbours table: one header row,
                            // then exactly one data row per owner.
                            int eiluciuSk = acTable.Rows.Count;
                            int esamEileciuSk = eiluciuSk - 1;
                            if (savSkaic > esamEileciuSk)
                                acTable.InsertRows(eiluciuSk, 6.05, savSkaic - esamEileciuSk);
                            else if (savSkaic < esamEileciuSk)
                                acTable.DeleteRows(eiluciuSk - esamEileciuSk, esamEileciuSk - savSkaic);

                            //Pildo lentelę
                            for (int sav = 0; sav < savSkaic; sav++)
                            {
                                acTable.Rows[sav + 1].Style = "_DATA";
                                Savininkas savinikas = savininkai[sav];
                                // FillSutuoktiniai runs before GetIdentifikatorius and
                                // GetPavadinimasVardasPavarde are read, so the values written come
                                // after whatever that call sets on the owner.
                                savinikas.FillSutuoktiniai();
                                acTable.Cells[sav + 1, 0].TextString = savinikas.GetIdentifikatorius();
                                acTable.Cells[sav + 1, 1].TextString = savinikas.GetPavadinimasVardasPavarde();
                                // Owners flagged AukstesneEilute get a 15-unit row with
                                // bottom-left text. All other rows are reset to 6.05 with
                                // middle-left text, so a row that was tall before does not stay
                                // tall.
                                if (savinikas.AukstesneEilute == true)
                                {
                                    acTable.Rows[sav + 1].Height = 15;
                                    acTable.Cells[sav + 1, 1].Alignment = CellAlignment.BottomLeft;
                                }
                                else
                                {
                                    acTable.Rows[sav + 1].Height = 6.05;
                                    acTable.Cells[sav + 1, 1].Alignment = CellAlignment.MiddleLeft;
                                }
                            }
                            yraDuomenuBrazinyje = true;
                        }

                        //Matininkas
                        if (ts.Name == "ZK3_PlanasLentele")
                        {
                            acTable.UpgradeOpen();
                            // \P starts a new paragraph and \H1.75; changes the text height, so
                            // the executor name appears in bold on the first line and the details
                            // appear below it in a different size.
                            string matininkoPav = "{\\fTimes New Roman|b1;" + MyActivityDetails.GetVykdytojas() + "}\\P{\\H1.75;" + MyActivityDetails.GetRekvizitai() + "}";
                            string _1SpecialistasDuom = MyActivityDetails.Get1SpecialistoVardasPavarde();
                            string vadovasDuom = MyActivityDetails.VadovoVardasPavarde;
                            string matininkoPareigos = "Matininkas";
                            // The plan number is appended only when it is non-empty; the Length
                            // check requires ZemesSklypoPlanoNr to be non-null.
                            if (duomenys.ZemesSklypoPlanoNr.Length > 0)
                                matininkoPav += ", plano Nr. " + duomenys.ZemesSklypoPlanoNr;

                            //Lentelė
                            acTable.Cells[0, 0].TextString = matininkoPav;
                            // Rows 3–4 of columns 1, 2 and 3 are unmerged first so that each row
                            // can be written on its own. They are merged again only when a single
                            // person signs in both roles.
                            CellRange cl1 = CellRange.Create(acTable, 3, 1, 4, 1);
                            CellRange cl2 = CellRange.Create(acTable, 3, 2, 4, 2);
                            CellRange cl3 = CellRange.Create(acTable, 3, 3, 4, 3);
                            acTable.UnmergeCells(cl1);
                            acTable.UnmergeCells(cl2);
                            acTable.UnmergeCells(cl3);
                            // For a company, row 3 carries the head's position and name and row 4
                            // carries the surveyor. Otherwise only row 3 is used, for the
                            // surveyor.
                            if (MyActivityDetails.YraImone)
                            {
                                acTable.Cells[3, 0].TextString = MyActivityDetails.VadovoPareigos.FirstCharToUpper();
                                acTable.Cells[3, 2].TextString = vadovasDuom;
                                acTable.Cells[3, 3].TextString = duomenys.ZemesSklypoPlanoData;
                                acTable.Cells[4, 0].TextString = matininkoPareigos;
                                // When the head and the first specialist have the same name
                                // string, the three column ranges are re-merged and row 4 keeps no
                                // separate name or date.
                                if (vadovasDuom == _1SpecialistasDuom)
                                {
                                    acTable.MergeCells(cl1);
                                    acTable.MergeCells(cl2);
                                    acTable.MergeCells(cl3);
                                }
                                else
                                {
                                    acTable.Cells[4, 2].TextString = _1SpecialistasDuom;
                                    acTable.Cells[4, 3].TextString = duomenys.ZemesSklypoPlanoData;
                                }
                            }
                            else
                            {
                                acTable.Cells[3, 0].TextString = matininkoPareigos;
                                acTable.Cells[3, 2].TextString = _1SpecialistasDuom;
                                acTable.Cells[3, 3].TextString = duomenys.ZemesSklypoPlanoData;
                                // Without a company, the unused row 4 is passed to ClearData with
                                // height 6.05.
                                acTable.ClearData(4, 4, 6.05);
                            }
                            // Row 5 is rewritten on every path with the qualification certificate
                            // number of the first specialist.
                            acTable.Cells[5, 0].TextString = "Matininko kvalifikacijos pažymėjimo Nr. " + MyActivityDetails.Get1SpecialistoKvalPazNr();
                            yraDuomenuBrazinyje = true;
                        }

                        //Naudojimo plotų lentelė
                        if (ts.Name == "ZK3_PlanasNaudPlotas")
                        {
                            acTable.UpgradeOpen();
                            //Koreguoja eilučių skaičių
                            int savSkaic = savininkai.Count;
                            int eiluciuSk = acTable.Rows.Count;
                            // This table has four header rows, so data starts at row 4. With 6
                            // rows and 3 owners, one row is inserted at index 6.
                            int esamEileciuSk = eiluciuSk - 4;
                            if (savSkaic > esamEileciuSk)
                                acTable.InsertRows(eiluciuSk, 6.05, savSkaic - esamEileciuSk);
                            else if (savSkaic < esamEileciuSk)
                                acTable.DeleteRows(eiluciuSk - esamEileciuSk, esamEileciuSk - savSkaic);

                            //Pildo lentelę
                            for (int sav = 0; sav < savSkaic; sav++)
                            {
                                acTable.Rows[sav + 4].Style = "_DATA";
                                Savininkas savinikas = savininkai[sav];
                                // The eight area fields of each owner map to columns 0–7 in a
                                // fixed order: private separate, private shared, state separate,
                                // state shared, each as a marking followed by an area.
                                acTable.Cells[sav + 4, 0].TextString = savinikas.PrivatiAtskiraiZymejimas;
                                acTable.Cells[sav + 4, 1].TextString = savinikas.PrivatiAtskiraiPlotas;
                                acTable.Cells[sav + 4, 2].TextString = savinikas.PrivatiBendraiZymejimas;
                                acTable.Cells[sav + 4, 3].TextString = savinikas.PrivatiBendraiPlotas;
                                acTable.Cells[sav + 4, 4].TextString = savinikas.ValstybineAtskiraiZymejimas;
                                acTable.Cells[sav + 4, 5].TextString = savinikas.ValstybineAtskiraiPlotas;
                                acTable.Cells[sav + 4, 6].TextString = savinikas.ValstybineBendraiZymejimas;
                                acTable.Cells[sav + 4, 7].TextString = savinikas.ValstybineBendraiPlotas;

                            }
                            yraDuomenuBrazinyje = true;
                        }
                    }
                }
                //Apskaičiuojama, kiek maketų užpildyta
                if (yraDuomenuBrazinyje)
                    uzpildytaMakIsvis++;
            }

            //Koordinačių žiniaraštis
            acLayoutId = myLayouts.GetLayoutId("07_KZ");
            // The coordinate-list layout is handled the same way: skipped when missing, and
            // counted when any recognised table in it is written.
            if (acLayoutId.IsValid)
            {
                //Array of blocks
                Layout acLayout = (Layout)m_acTrans.GetObject(acLayoutId, OpenMode.ForRead);
                BlockTableRecord acLayoutBlck = (BlockTableRecord)m_acTrans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForRead);

                //Objects in block
                bool yraDuomenuBrazinyje = false;
                foreach (ObjectId sObjId in acLayoutBlck)
                {
                    //Table
                    if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                    {
                        Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                        TableStyle ts = (TableStyle)m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead);

                        //Antraštės
                        if (ts.Name == "ZK3_KZAntraste")
                        {
                            acTable.UpgradeOpen();
                            if (duomenys.YraNaudojimoPlanas)
                                acTable.Cells[0, 0].TextString = "ŽEMĖS SKLYPO NAUDOJIMO PLANAS M 1:" + duomenys.Mastelis.ToString();
                            else
                                acTable.Cells[0, 0].TextString = "ŽEMĖS SKLYPO PLANAS M 1:" + duomenys.Mastelis.ToString();
                            acTable.Cells[1, 0].TextString = "Žemės sklypo plotas " + duomenys.Plotas.ToString() + " m²";
                            // Unlike the plan layout, the cadastral pieces here go into row 3 with
                            // no font prefix, after that row is passed to ClearData.
                            acTable.ClearData(3, 3, 1, (acTable.Columns.Count - 1), 6.05);
                            for (int sk = 0; sk < gabalai.Count; sk++)
                            {
                                acTable.Cells[3, 1 + sk].TextString = gabalai[sk];
                            }
                            yraDuomenuBrazinyje = true;
                        }

                        //Lentelė
                        if (ts.Name == "ZK3_KZLentele")
                        {
                            acTable.UpgradeOpen();
                            acTable.Cells[2, 1].TextString = duomenys.GetCentroKoordUzrasas();
                            // Indexes 0, 1 and 2 are read without a check, so the returned list
                            // must hold at least three sessions. Each session fills one of columns
                            // 3–5, with rows 1–3 holding the date, the connect time and the
                            // disconnect time.
                            List<DarboLaikasLitPOS> darboLaikai = skaiciavimai.GetDarboLaikaiLitPOS();
                            acTable.Cells[1, 3].TextString = darboLaikai[0].Data;
                            acTable.Cells[2, 3].TextString = darboLaikai[0].Prisijungta;
                            acTable.Cells[3, 3].TextString = darboLaikai[0].Atsijungta;
                            acTable.Cells[1, 4].TextString = darboLaikai[1].Data;
                            acTable.Cells[2, 4].TextString = darboLaikai[1].Prisijungta;
                            acTable.Cells[3, 4].TextString = darboLaikai[1].Atsijungta;
                            acTable.Cells[1, 5].TextString = darboLaikai[2].Data;
                            acTable.Cells[2, 5].TextString = darboLaikai[2].Prisijungta;
                            acTable.Cells[3, 5].TextString = darboLaikai[2].Atsijungta;
                            // Row 6 holds the signature data: the specialist's name in column 1,
                            // the certificate number in column 3 and the plan date in column 5.
                            acTable.Cells[6, 1].TextString = MyActivityDetails.Get1SpecialistoVardasPavarde();
                            acTable.Cells[6, 3].TextString = MyActivityDetails.Get1SpecialistoKvalPazNr();
                            acTable.Cells[6, 5].TextString = duomenys.ZemesSklypoPlanoData;
                            yraDuomenuBrazinyje = true;
                        }

                        //Servitutų sąrašas
                        if (ts.Name == "ZK3_KZServitutai")
                        {
                            acTable.UpgradeOpen();
                            int servSkaic = servitutai.Count;
                            int eiluciuSk = acTable.Rows.Count;
                            // Two header rows come before the data, which starts at row 2.
                            int esamEileciuSk = eiluciuSk - 2;
                            if (servSkaic > esamEileciuSk)
                                acTable.InsertRows(eiluciuSk, 6.05, servSkaic - esamEileciuSk);
                            else
                            {
                                // Trimming happens only when more than one data row exists. With
                                // servitudes, the rows from index 2 + servSkaic onward are
                                // removed. With none, one row is kept. For example, 5 rows (3 data
                                // rows) and 0 servitudes delete 2 rows from row 2, leaving rows
                                // 0–2.
                                if ((servSkaic < esamEileciuSk) && (esamEileciuSk > 1))
                                {
                                    if (servSkaic > 0)
                                        acTable.DeleteRows(eiluciuSk - esamEileciuSk + servSkaic, esamEileciuSk - servSkaic);
                                    else if (servSkaic == 0)
                                        acTable.DeleteRows(eiluciuSk - esamEileciuSk + servSkaic, esamEileciuSk - servSkaic - 1);
                                }
                                // With no servitudes, the single remaining data row becomes a
                                // placeholder: height 6.05 and "-" in every column.
                                if (servSkaic == 0)
                                {
                                    acTable.Rows[2].Height = 6.05;
                                    for (int sk = 0; sk < acTable.Columns.Count; sk++)
                                        acTable.Cells[2, sk].TextString = "-";
                                }
                            }

                            //Pildo lentelę
                            for (int serv = 0; serv < servSkaic; serv++)
                            {
                                // Each servitude fills row serv + 2 with its sequence number,
                                // code, name with notes, and area.
                                acTable.Rows[serv + 2].Style = "_DATA";
                                Servitutas servitutas = servitutai[serv];
                                acTable.Cells[serv + 2, 0].TextString = servitutas.EilesNr.ToString();
                                acTable.Cells[serv + 2, 1].TextString = servitutas.Kodas.ToString();
                                acTable.Cells[serv + 2, 2].TextString = servitutas.GetPavadinimasSuPastabom();
                                acTable.Cells[serv + 2, 3].TextString = servitutas.Plotas;
                            }
                            yraDuomenuBrazinyje = true;
                        }

                        //Koordinačių žiniaraštis
                        if (ts.Name == "ZK3_KZKoordinates")
                        {
                            acTable.UpgradeOpen();
                            // ClearData runs before the points are collected and checked, so it
                            // has taken effect even when the checks below fail and no points are
                            // written.
                            acTable.ClearData(2, 5.33);
                            List<RibozenklisPosukis> ribozenklaiIrPosukiai = new List<RibozenklisPosukis>();
                            BlockTableRecord btr = m_acCurDb.GetModelSpace(m_acTrans, OpenMode.ForRead);
                            {
                                // Set when any point block lacks a numeric NR or a non-empty
                                // KODAS. It is only reported once the table has been filled
                                // successfully.
                                bool klaidosYra = false; 
                                foreach (ObjectId id in btr)
                                {
                                    // "INSERT" is the DXF class of block references, so only block
                                    // inserts reach the name check.
                                    if (id.ObjectClass.DxfName == "INSERT")
                                    {
                                        BlockReference blr = (BlockReference)m_acTrans.GetObject(id, OpenMode.ForRead);
                                        // Only the two boundary-point block names are collected;
                                        // every other block in model space is ignored.
                                        if (blr.Name == "ZK3_Ribozenklis" || blr.Name == "ZK3_Posukis")
                                        {
                                            RibozenklisPosukis rbz = new RibozenklisPosukis();
                                            // Coordinates are stored swapped: X takes the
                                            // drawing's Y and Y takes the drawing's X. Every later
                                            // comparison swaps the polyline point in the same way,
                                            // and the table prints these swapped values.
                                            rbz.X = blr.Position.Y;
                                            rbz.Y = blr.Position.X;
                                            // The attribute dictionary is keyed by tag, so the
                                            // lookups below depend on the exact tags "NR" and
                                            // "KODAS".
                                            Dictionary<string, string> atributai = blr.GetAllAttribRefValues(m_acTrans);
                                            // A point whose NR is missing or not numeric is still
                                            // added, with nr left at its default, and the error
                                            // flag is raised.
                                            if (atributai.ContainsKey("NR") && atributai["NR"].IsNumeric())
                                                rbz.nr = atributai["NR"].ToMyInteger(out _);
                                            else
                                                klaidosYra = true;

                                            if (atributai.ContainsKey("KODAS") && atributai["KODAS"].Length > 0)
                                                rbz.kodas = atributai["KODAS"];
                                            else
                                            {
                                                rbz.kodas = "";
                                                klaidosYra = true;
                                            }

                                            ribozenklaiIrPosukiai.Add(rbz);
                                        }
                                    }
                                }
                                // Only points numbered below 10000 are listed and checked against
                                // the outer boundary; the check for holes below uses every
                                // collected point. For example, with points 1–8 and 10001, eight
                                // points go into the table.
                                List<RibozenklisPosukis> ribozenklaiIrPosukiaiApskr = ribozenklaiIrPosukiai.Where(dr => dr.nr < 10000).ToList();
                                // If no point qualifies, nothing is written and no message is
                                // shown, but the layout is still counted because the style
                                // matched.
                                if (ribozenklaiIrPosukiaiApskr.Count > 0)
                                {
                                    bool lygios = true;
                                    bool lygios2 = true;
                                    // Points are sorted by nr ascending. List.Sort is not stable,
                                    // so points sharing a number can end up in any order relative
                                    // to each other.
                                    ribozenklaiIrPosukiaiApskr.Sort((RibozenklisPosukis p, RibozenklisPosukis q) => { return p.nr.CompareTo(q.nr); });
                                    // The n-th vertex of the outer polyline must match the n-th
                                    // sorted point exactly, using floating-point equality. This
                                    // means the point numbers must follow the vertex order from
                                    // the polyline's first vertex. Fewer points than vertices
                                    // fails the check; extra points after the last vertex do not.
                                    for (int sk = 0; sk < m_ribosIsorinePolilinija.NumberOfVertices; sk++)
                                    {
                                        Point2d xy = m_ribosIsorinePolilinija.GetPoint2dAt(sk);
                                        if (sk >= ribozenklaiIrPosukiaiApskr.Count ||
                                            ribozenklaiIrPosukiaiApskr[sk].X != xy.Y ||
                                            ribozenklaiIrPosukiaiApskr[sk].Y != xy.X)
                                        {
                                            lygios = false;
                                            break;
                                        }
                                    }

                                    //Jei yra skyle, tada ataskaita apie netikslumus
                                    if (m_riba.InnerPolylines.Count > 0)
                                    {
                                        // Every vertex of every inner polyline needs some
                                        // collected point, of any number, at the same swapped
                                        // coordinates. The break only leaves the current hole, but
                                        // once lygios2 is false it stays false.
                                        foreach (ObjectId id in m_riba.InnerPolylines)
                                        {
                                            Polyline skylesPol = (Polyline)m_acTrans.GetObject(id, OpenMode.ForRead);
                                            for (int sk = 0; sk < skylesPol.NumberOfVertices; sk++)
                                            {
                                                Point2d xy = skylesPol.GetPoint2dAt(sk);
                                                if (ribozenklaiIrPosukiai.Where(dr => dr.X == xy.Y && dr.Y == xy.X).ToList().Count == 0)
                                                {
                                                    lygios2 = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // Both checks must pass before any point is written; otherwise
                                    // only the mismatch message below is shown.
                                    if (lygios & lygios2)
                                    {
                                        //Koreguoja eilučių skaičių
                                        int linijuSkaic = ribozenklaiIrPosukiaiApskr.Count;
                                        // The first two rows are headers, and each group of four
                                        // columns holds one row's worth of points. So capacity is
                                        // rows × columns / 4, using integer division.
                                        int eileciuSk = acTable.Rows.Count - 2;
                                        int columnsSk = acTable.Columns.Count;
                                        // Column groups are added until every point fits. With 10
                                        // data rows, 4 columns and 23 points, capacity grows from
                                        // 10 to 20 to 30, so two groups are added.
                                        while (linijuSkaic > ((eileciuSk * columnsSk) / 4))
                                        {
                                            // The four new columns are inserted at the end and
                                            // copy their formatting from the current last column.
                                            // Row 1 then gets the four headings and fixed widths
                                            // of 16, 12, 29 and 28.
                                            acTable.InsertColumnsAndInherit(columnsSk, columnsSk - 1, 4);
                                            acTable.Cells[1, columnsSk].TextString = "Taško Nr.";
                                            acTable.Cells[1, columnsSk].Borders.Bottom.IsVisible = true;
                                            acTable.Columns[columnsSk].Width = 16;
                                            acTable.Cells[1, columnsSk + 1].TextString = "Kodas";
                                            acTable.Cells[1, columnsSk + 1].Borders.Bottom.IsVisible = true;
                                            acTable.Columns[columnsSk + 1].Width = 12;
                                            acTable.Cells[1, columnsSk + 2].TextString = "X";
                                            acTable.Cells[1, columnsSk + 2].Borders.Bottom.IsVisible = true;
                                            acTable.Columns[columnsSk + 2].Width = 29;
                                            acTable.Cells[1, columnsSk + 3].TextString = "Y";
                                            acTable.Cells[1, columnsSk + 3].Borders.Bottom.IsVisible = true;
                                            acTable.Columns[columnsSk + 3].Width = 28;
                                            // The column count is read again so that the loop
                                            // condition and the next insertion index use the
                                            // widened table.
                                            columnsSk = acTable.Columns.Count;
                                        }
                                        // Row 0 is merged across all columns, including any just
                                        // added, so the title spans the full width.
                                        CellRange cl = CellRange.Create(acTable, 0, 0, 0, acTable.Columns.Count - 1);
                                        acTable.MergeCells(cl);

                                        //Pildo lentelę
                                        string netNr = "";
                                        for (int sk = 0; sk < linijuSkaic; sk++)
                                        {
                                            // sk / eileciuSk is integer division done before the
                                            // conversion to double, so sk2 is already the group
                                            // index. With 10 rows per group and sk 23, the group
                                            // is 2, the row is 23 + 2 − 20 = 5 and the column is
                                            // 8.
                                            double sk2 = (sk / eileciuSk);
                                            int eilNr = sk + 2 - (((int)sk2.Fix()) * eileciuSk);
                                            int colNr = ((int)sk2.Fix()) * 4;
                                            acTable.Cells[eilNr, colNr].TextString = ribozenklaiIrPosukiaiApskr[sk].nr.ToString();
                                            acTable.Cells[eilNr, colNr + 1].TextString = ribozenklaiIrPosukiaiApskr[sk].kodas;
                                            // The swapped X and Y values are written as text
                                            // through AsString with argument 2.
                                            acTable.Cells[eilNr, colNr + 2].TextString = ribozenklaiIrPosukiaiApskr[sk].X.AsString(2);
                                            acTable.Cells[eilNr, colNr + 3].TextString = ribozenklaiIrPosukiaiApskr[sk].Y.AsString(2);
                                            // Because the list is sorted, equal numbers sit next
                                            // to each other, and every later duplicate's number is
                                            // appended. For numbers 3, 3, 3 the message lists "3,
                                            // 3".
                                            if ((sk < linijuSkaic - 1) && (ribozenklaiIrPosukiaiApskr[sk].nr == ribozenklaiIrPosukiaiApskr[sk + 1].nr))
                                            {
                                                if (netNr.Length == 0)
                                                    netNr = ribozenklaiIrPosukiaiApskr[sk + 1].nr.ToString();
                                                else
                                                    netNr = netNr + ", " + ribozenklaiIrPosukiaiApskr[sk + 1].nr.ToString();
                                            }
                                        }
                                        if (netNr.Length > 0)
                                            System.Windows.Forms.MessageBox.Show("Dėmesio! Koordinačių žiniaraštyje yra riboženklių arba ribos posūkio taškų su vienodais numeriais: " + netNr + "!",
                                    "Klaida", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        // Attribute errors from the collection loop are reported
                                        // only here, after a successful fill.
                                        if (klaidosYra)
                                            System.Windows.Forms.MessageBox.Show("Dėmesio! Brėžinyje yra riboženklių arba ribos posūkio taškų su atributų „NR“ arba „KODAS“ klaidomis",
                                "Klaida", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    else
                                    {
                                        // When the vertex check fails, the point rows stay as
                                        // ClearData left them and this error is the only output.
                                        System.Windows.Forms.MessageBox.Show("Koordinačių žiniaraštis neužpildytas, nes ribos linijos viršūnių koordinatės nesutampa su riboženklių arba ribos posūkio taškų koordinatėmis!",
                                    "Klaida", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                            }

                            // The layout counts as filled once this table's style matched, whether
                            // or not points were written.
                            yraDuomenuBrazinyje = true;
                        }
                    }
                }
                //Apskaičiuojama, kiek maketų užpildyta
                if (yraDuomenuBrazinyje)
                    uzpildytaMakIsvis++;
            }
            // The count shown covers both layouts, so the maximum is 2.
            System.Windows.Forms.MessageBox.Show("Užpildyta žemės sklypo plano ir koordinačių žiniaraščio maketų: " + uzpildytaMakIsvis.ToString() + " vnt.",
                                    "Maketų užpildymo ataskaita", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public struct VertinimoKonturas
        {
            public double Balas { get; set; }
            public double PlotasKvM { get; set; }
        }

        public struct AktoDalyvis
        {
            public string SklypoKadProjNr { get; set; }
            public string Pavadinimas { get; set; }
            public string IgaliojimoDataNr { get; set; }
            public bool AukstesneEilute { get; set; }
        }

        public struct AktoDalyvisSavininkas
        {
            public string Pavadinimas { get; set; }
            public bool AukstesneEilute { get; set; }
        }

        public struct DarboLaikasLitPOS
        {
            public string Data { get; set; }
            public string Prisijungta { get; set; }
            public string Atsijungta { get; set; }
            /// <summary>
            /// Parses text of the form "a, 9:00 - 11:30" into Data "a", Prisijungta "9:00" and
            /// Atsijungta "11:30". Without a comma, all three stay empty. Parts after the second
            /// comma are ignored, and a null argument would throw.
            /// </summary>
            public DarboLaikasLitPOS(string dataLaikasNuoIki)
            {
                // A struct constructor has to assign every auto-property before it returns, so all
                // three start as empty strings, and those values remain whenever parsing stops
                // early.
                Data = "";
                Prisijungta = "";
                Atsijungta = "";
                //Atskiria duomenis
                string[] duomenys = dataLaikasNuoIki.Split(new char[] { ',' });
                //Jei pirmas duomenų gabalas nėra tuščias, imama data ir laikas
                if (duomenys.Length > 1)
                {
                    // Data is kept exactly as it appears before the first comma, spaces included;
                    // only the two times have their spaces removed.
                    Data = duomenys[0];
                    var laikai = duomenys[1].Split(new char[] { '-' });
                    // A time part without a hyphen leaves both times empty while Data is still
                    // set.
                    if (laikai.Length > 1)
                    {
                        Prisijungta = laikai[0].Replace(" ", "");
                        Atsijungta = laikai[1].Replace(" ", "");
                    }
                }
            }
        }

        public partial class Savininkas : INotifyPropertyChanged, IEquatable<Savininkas>
        {
            /// <summary>
            /// Backing fields for the owner properties. Each one is changed only through its
            /// property, which raises a change notification.
            /// </summary>
            private int eilesNr;
            private string pavadinimas;
            private string pastabaPavadinime;
            private string kodasArbaGimimoData;
            private string kontaktai;
            private string igaliojimoDataNr;
            private string privatiAtskiraiZymejimas;
            private string privatiAtskiraiPlotas;
            private string privatiBendraiZymejimas;
            private string privatiBendraiPlotas;
            private string valstybineAtskiraiZymejimas;
            private string valstybineAtskiraiPlotas;
            private string valstybineBendraiZymejimas;
            private string valstybineBendraiPlotas;
            private string kvietimoLaikas;
            private bool aukstesneEilute;
            /// <summary>
            /// Each setter assigns and calls NotifyPropertyChanged only when the value actually
            /// differs, so setting the same value raises nothing. The string passed must match the
            /// property name exactly and has to be updated if the property is renamed.
            /// </summary>
            public int EilesNr
            {
                get { return eilesNr; }
                set
                {
                    if (eilesNr != value)
                    {
                        eilesNr = value;
                        NotifyPropertyChanged("EilesNr");
                    }
                }
            }

            public string Pavadinimas
            {
                get
                {
                    return pavadinimas;
                }
                set
                {
                    // For strings, != compares contents, so assigning an equal but separate string
                    // does not raise a notification.
                    if (pavadinimas != value)
                    {
                        pavadinimas = value;
                        NotifyPropertyChanged("Pavadinimas");
                    }
                }
            }

            public string PastabaPavadinime
            {
                get
                {
                    return pastabaPavadinime;
                }
                set
                {
                    if (pastabaPavadinime != value)
                    {
                        pastabaPavadinime = value;
                        NotifyPropertyChanged("PastabaPavadinime");
                    }
                }
            }

            public string KodasArbaGimimoData
            {
                get
                {
                    return kodasArbaGimimoData;
                }
                set
                {
                    if (kodasArbaGimimoData != value)
                    {
                        kodasArbaGimimoData = value;
                        NotifyPropertyChanged("KodasArbaGimimoData");
                    }
                }
            }

            public string Kontaktai
            {
                get
                {
                    return kontaktai;
                }
                set
                {
                    if (kontaktai != value)
                    {
                        kontaktai = value;
                        NotifyPropertyChanged("Kontaktai");
                    }
                }
            }

            public string IgaliojimoDataNr
            {
                get
                {
                    return igaliojimoDataNr;
                }
                set
                {
                    if (igaliojimoDataNr != value)
                    {
                        igaliojimoDataNr = value;
                        NotifyPropertyChanged("IgaliojimoDataNr");
                    }
                }
            }

            /// <summary>
            /// These eight area properties are read in this order into columns 0–7 of the
            /// ZK3_PlanasNaudPlotas table by PildykPlanaKoordZin.
            /// </summary>
            public string PrivatiAtskiraiZymejimas
            {
                get
                {
                    return privatiAtskiraiZymejimas;
                }
                set
                {
                    if (privatiAtskiraiZymejimas != value)
                    {
                        privatiAtskiraiZymejimas = value;
                        NotifyPropertyChanged("PrivatiAtskiraiZymejimas");
                    }
                }
            }

            public string PrivatiAtskiraiPlotas
            {
                get
                {
                    return privatiAtskiraiPlotas;
                }
                set
                {
                    if (privatiAtskiraiPlotas != value)
                    {
                        privatiAtskiraiPlotas = value;
                        NotifyPropertyChanged("PrivatiAtskiraiPlotas");
                    }
                }
            }

            public string PrivatiBendraiZymejimas
            {
                get
                {
                    return privatiBendraiZymejimas;
                }
                set
                {
                    if (privatiBendraiZymejimas != value)
                    {
                        privatiBendraiZymejimas = value;
                        NotifyPropertyChanged("PrivatiBendraiZymejimas");
                    }
                }
            }

            public string PrivatiBendraiPlotas
            {
                get
                {
                    return privatiBendraiPlotas;
                }
                set
                {
                    if (privatiBendraiPlotas != value)
                    {
                        privatiBendraiPlotas = value;
                        NotifyPropertyChanged("PrivatiBendraiPlotas");
                    }
                }
            }

            public string ValstybineAtskiraiZymejimas
            {
                get
                {
                    return valstybineAtskiraiZymejimas;
                }
                set
                {
                    if (valstybineAtskiraiZymejimas != value)
                    {
                        valstybineAtskiraiZymejimas = value;
                        NotifyPropertyChanged("ValstybineAtskiraiZymejimas");
                    }
                }
            }

            public string ValstybineAtskiraiPlotas
            {
                get
                {
                    return valstybineAtskiraiPlotas;
                }
                set
                {
                    if (valstybineAtskiraiPlotas != value)
                    {
                        valstybineAtskiraiPlotas = value;
                        NotifyPropertyChanged("ValstybineAtskiraiPlotas");
                    }
                }
            }

            public string ValstybineBendraiZymejimas
            {
                get
                {
                    return valstybineBendraiZymejimas;
                }
                set
                {
                    if (valstybineBendraiZymejimas != value)
                    {
                        valstybineBendraiZymejimas = value;
                        NotifyPropertyChanged("ValstybineBendraiZymejimas");
                    }
                }
            }

            public string ValstybineBendraiPlotas
            {
                get
                {
                    return valstybineBendraiPlotas;
                }
                set
                {
                    if (valstybineBendraiPlotas != value)
                    {
                        valstybineBendraiPlotas = value;
                        NotifyPropertyChanged("ValstybineBendraiPlotas");
                    }
                }
            }
        }
    }
}
