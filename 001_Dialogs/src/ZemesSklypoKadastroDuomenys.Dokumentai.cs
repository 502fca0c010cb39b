/*
 * Fills AutoCAD tables on named paper-space layouts with parcel, owner, invitation and contractor
 * data, all inside the shared transaction m_acTrans. Each method finds a layout by name, and the
 * owner-letter and invitation methods clone the "(1)" layout of a kind when a numbered copy is
 * missing. It then walks that layout's block table record for ACAD_TABLE entities, picks tables by
 * table style name, upgrades them to write and puts text into fixed (row, column) cells. Each
 * method counts the tables it filled and reports the count in a message box. The writes persist
 * only when the caller commits m_acTrans. In PildykRibuAkta the second page depends on the owner
 * list collected while filling the first page.
 */
using Autodesk.AutoCAD.DatabaseServices;
using static ZKada.MyCommands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZKada
{
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
        /// <summary>
        /// Runs one pass per owner and fills up to four letter layouts for each: "02_SPN",
        /// "02_SPE", "02_SP+" and "02_SP-", each with the owner's 1-based suffix. Every table whose
        /// style matches the layout's kind is counted, so one layout holding two matching tables
        /// adds two to the total.
        /// </summary>
        public void PildykSavininkoRastus()
        {

            // Counts filled tables across all owners and all four layout kinds, not layouts.
            int skPildyta = 0;
            // The \f...|b1; prefix is an MText inline code that sets the Times New Roman font with
            // bold on for the text after it.
            string adr1 = @"\fTimes New Roman|b1;" + duomenys.GetAdresoEilute(false, true);
            string kadProjNr;
            // The returned label and kadProjNr get the bold prefix, but sklId stays plain because
            // it is joined into sentence text in the "02_SP+" and "02_SP-" tables.
            string sklIdNumeris = @"\fTimes New Roman|b1;" + duomenys.GetSklypoIdUzrasas(PagrindiniaiDuomenys.SklypoIdUzrasoTipas.Numeris, out string sklId, out kadProjNr);
            kadProjNr = @"\fTimes New Roman|b1;" + kadProjNr;

            // The trailing comma is kept because this text fills row 17, which reads as the start
            // of a sentence in the template.
            string veiksmas = MyActivityDetails.GetKadastroDuomenisNustate(true) + ",";
            string data = duomenys.KadastroDuomenuLapoData;
            LayoutManager layMgr = LayoutManager.Current;
            ObjectId laid;

            // Owner index i maps to layouts suffixed "(i+1)", for example the third owner (i = 2)
            // uses "02_SPN(3)" and "02_SPE(3)".
            for (int i = 0; i < savininkai.Count; i++)
            {
                Savininkas savn = this.Savininkai[i];
                savn.FillSutuoktiniai();
                // The owner's display name goes into two cells, row 0 bold and the signature cell
                // plain, while the two out forms of address fill separate rows.
                string savinikas1 = savn.GetPavadinimasVardasPavarde(out string kreipinys1, out string kreipinys2);

                string layoutN = "02_SPN";
                string layoutE = "02_SPE";
                string layoutR = "02_SP+";
                string layoutM = "02_SP-";

                // For i = 0 the suffix is "(1)", so the first owner's layouts are the same layouts
                // that later owners clone from.
                string suffixN = $"({(i + 1).ToString()})";
                layoutN += suffixN;
                layoutE += suffixN;
                layoutR += suffixN;
                layoutM += suffixN;

                // When this owner's layout is missing, it is cloned from the "(1)" layout. For the
                // first owner the two names are equal, so a missing layout means there is no
                // template either and this kind is skipped. For later owners the clone already
                // carries the first owner's text, which the cell writes below replace.
                laid = layMgr.GetLayoutId(layoutN);
                if (!laid.IsValid)
                {
                    //jeigu nera sio tai naujas susikoplint, jeigu yra bendras 1-as sukopijuot tai kelyje
                    var layoutNbendras = "02_SPN" + "(1)";
                    var laidBendras = layMgr.GetLayoutId(layoutNbendras);
                    if (laidBendras.IsValid)
                    {
                        layMgr.CopyLayout(layoutNbendras, layoutN);
                        laid = layMgr.GetLayoutId(layoutN);
                    }
                }

                // A layout that is still missing after the clone attempt is skipped silently and
                // adds nothing to the count.
                if (laid.IsValid)
                {
                    // Layout and records are opened ForRead, and only a table whose style matches
                    // is upgraded, so other tables on the sheet are not opened for write.
                    Layout layout = (Layout)m_acTrans.GetObject(laid, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)(m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead));

                    foreach (ObjectId sObjId in btr)
                    {
                        // Checking the DXF class name on the ObjectId filters out non-table
                        // entities without opening each one.
                        if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                        {
                            Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                            TableStyle ts = (TableStyle)(m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead));

                            // Tables are matched by style name, so every table on this layout with
                            // this style gets the same data. The cell coordinates are fixed
                            // positions in the template table, and changing the template's row
                            // layout shifts what lands where.
                            if (ts.Name == "ZK3_PrasPatvirtinti")
                            {
                                acTable.UpgradeOpen();
                                acTable.Cells[0, 0].TextString = @"\fTimes New Roman|b1;" + savinikas1;
                                acTable.Cells[1, 0].TextString = kreipinys1;
                                acTable.Cells[7, 2].TextString = data;
                                acTable.Cells[9, 2].TextString = MyActivityDetails.SudarymoVieta;
                                acTable.Cells[12, 3].TextString = sklIdNumeris;
                                acTable.Cells[14, 1].TextString = adr1;
                                acTable.Cells[17, 0].TextString = veiksmas;
                                acTable.Cells[20, 0].TextString = kreipinys2;
                                acTable.Cells[22, 3].TextString = savinikas1;

                                skPildyta++;
                            }
                        }
                    }
                }

                // The same clone-or-skip step for the "02_SPE" layout, whose table style
                // "ZK3_PrasPakeisti" uses the same cell map as the "02_SPN" table.
                laid = layMgr.GetLayoutId(layoutE);
                if (!laid.IsValid)
                {
                    var layoutEbendras = "02_SPE" + "(1)";
                    var laidBendras = layMgr.GetLayoutId(layoutEbendras);
                    if (laidBendras.IsValid)
                    {
                        layMgr.CopyLayout(layoutEbendras, layoutE);
                        laid = layMgr.GetLayoutId(layoutE);
                    }
                }

                if (laid.IsValid)
                {
                    Layout layout = (Layout)m_acTrans.GetObject(laid, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)(m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead));

                    foreach (ObjectId sObjId in btr)
                    {
                        if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                        {
                            Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                            TableStyle ts = (TableStyle)(m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead));

                            if (ts.Name == "ZK3_PrasPakeisti")
                            {
                                acTable.UpgradeOpen();
                                acTable.Cells[0, 0].TextString = @"\fTimes New Roman|b1;" + savinikas1;
                                acTable.Cells[1, 0].TextString = kreipinys1;
                                acTable.Cells[7, 2].TextString = data;
                                acTable.Cells[9, 2].TextString = MyActivityDetails.SudarymoVieta;
                                acTable.Cells[12, 3].TextString = sklIdNumeris;
                                acTable.Cells[14, 1].TextString = adr1;
                                acTable.Cells[17, 0].TextString = veiksmas;
                                acTable.Cells[20, 0].TextString = kreipinys2;
                                acTable.Cells[22, 3].TextString = savinikas1;
                                skPildyta++;
                            }
                        }
                    }
                }

                // The "02_SP+" table uses a different cell map. Plain sklId goes into a sentence
                // in [12,1] with kadProjNr beside it, row 16 gets a sentence holding the area
                // difference, and the form of address and signature move up to rows 17 and 19.
                laid = layMgr.GetLayoutId(layoutR);
                if (!laid.IsValid)
                {
                    var layoutRbendras = "02_SP+" + "(1)";
                    var laidBendras = layMgr.GetLayoutId(layoutRbendras);
                    if (laidBendras.IsValid)
                    {
                        layMgr.CopyLayout(layoutRbendras, layoutR);
                        laid = layMgr.GetLayoutId(layoutR);
                    }
                }

                if (laid.IsValid)
                {
                    Layout layout = (Layout)m_acTrans.GetObject(laid, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)(m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead));

                    foreach (ObjectId sObjId in btr)
                    {
                        if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                        {
                            Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                            TableStyle ts = (TableStyle)(m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead));

                            if (ts.Name == "ZK3_PrasParduoti")
                            {
                                acTable.UpgradeOpen();
                                acTable.Cells[0, 0].TextString = @"\fTimes New Roman|b1;" + savinikas1;
                                acTable.Cells[1, 0].TextString = kreipinys1;
                                acTable.Cells[7, 2].TextString = data;
                                acTable.Cells[9, 2].TextString = MyActivityDetails.SudarymoVieta;
                                acTable.Cells[12, 1].TextString = "Atlikus žemės sklypo, " + sklId;
                                acTable.Cells[12, 3].TextString = kadProjNr;
                                acTable.Cells[14, 1].TextString = adr1;
                                // PlotuSkirtumasKvM is joined through string concatenation, so its
                                // default ToString formatting appears in the sentence as is.
                                acTable.Cells[16, 0].TextString = "kadastrinius matavimus nustatytas viršplotis " + skaiciavimai.PlotuSkirtumasKvM + " m². Prašau parduoti susidariusį viršplotį.";
                                acTable.Cells[17, 0].TextString = kreipinys2;
                                acTable.Cells[19, 3].TextString = savinikas1;

                                skPildyta++;
                            }
                        }
                    }
                }

                // The "02_SP-" layout follows the same clone-or-skip rule with the validity test
                // inlined. Its table has the same cell map as "02_SP+", with different sentence
                // wording in row 16.
                laid = layMgr.GetLayoutId(layoutM);
                if (!laid.IsValid)
                {
                    var layoutMbendras = "02_SP-" + "(1)";
                    if (layMgr.GetLayoutId(layoutMbendras).IsValid)
                    {
                        layMgr.CopyLayout(layoutMbendras, layoutM);
                        laid = layMgr.GetLayoutId(layoutM);
                    }
                }

                if (laid.IsValid)
                {
                    Layout layout = (Layout)m_acTrans.GetObject(laid, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)(m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead));

                    foreach (ObjectId sObjId in btr)
                    {
                        if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                        {
                            Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                            TableStyle ts = (TableStyle)(m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead));

                            if (ts.Name == "ZK3_PrasKompensuoti")
                            {
                                acTable.UpgradeOpen();
                                acTable.Cells[0, 0].TextString = @"\fTimes New Roman|b1;" + savinikas1;
                                acTable.Cells[1, 0].TextString = kreipinys1;
                                acTable.Cells[7, 2].TextString = data;
                                acTable.Cells[9, 2].TextString = MyActivityDetails.SudarymoVieta;
                                acTable.Cells[12, 1].TextString = "Atlikus žemės sklypo, " + sklId;
                                acTable.Cells[12, 3].TextString = kadProjNr;
                                acTable.Cells[14, 1].TextString = adr1;
                                acTable.Cells[16, 0].TextString = "kadastrinius matavimus nustatytas ploto trūkumas " + skaiciavimai.PlotuSkirtumasKvM + " m². Prašau pervesti piniginę kompensaciją už trūkstamą plotą į šią atsiskaitomąją sąskaitą: ";
                                acTable.Cells[17, 0].TextString = kreipinys2;
                                acTable.Cells[19, 3].TextString = savinikas1;

                                skPildyta++;
                            }
                        }
                    }
                }
            }

            // For example, two owners with all four layouts and matching tables present report 8.
            MessageBox.Show("Užpildyta savininko raštų maketų: " + skPildyta.ToString() + " vnt.", "Maketų užpildymo ataskaita", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Fills one "08_KV(n)" layout per enabled invitation, where n is the invitation's EilesNr,
        /// and clones "08_KV(1)" when that layout is missing. Text that is the same for every
        /// invitation is built once before the loop. Each layout's "ZK3_Kvietimas" tables then get
        /// the invitation's own person, dates and number.
        /// </summary>
        public void PildykKvietimus()
        {
            int skPildyta = 0;
            LayoutManager layMgr = LayoutManager.Current;

            // firm1 is the contractor name in bold for row 1, and firm2 holds the contractor
            // details for row 2.
            string firm1 = @"\fTimes New Roman|b1;" + MyActivityDetails.GetVykdytojas();
            string firm2 = MyActivityDetails.GetRekvizitai();
            // firm3 combines both for row 23: \H2.5; sets the name's text height, \P starts a new
            // paragraph, and the details follow at height 2.0.
            string firm3 = @"\H2.5;" + MyActivityDetails.GetVykdytojas() + @"}\P{\H2.0;" + firm2 + @"}";
            string adre = duomenys.GetAdresoEilute(false, true);
            duomenys.GetSklypoIdUzrasas(PagrindiniaiDuomenys.SklypoIdUzrasoTipas.Numeris, out string sklid, out string sklid2);
            // The parcel label is upper-cased and then prefixed with "Į ŽEMĖS SKLYPO, " for the
            // bold heading in cell [7,0].
            string sklidDidziosiomis = sklid.ToUpper();
            sklidDidziosiomis = sklidDidziosiomis.Insert(0, "Į ŽEMĖS SKLYPO, ");

            string zenklinimoTekstas = "bus atliekamas žemės sklypo, " + sklid + " " + sklid2 + ", esančio " + adre + ", ribų ženklinimas.";
            string kontaktas = "  Jei negalėsite dalyvauti ženklinant žemės sklypo, " + sklid + " " + sklid2 + ", ribas, turite pranešti apie savo neatvykimą likus ne mažiau kaip 2 dienoms iki darbų pradžios adresu:";
            string patvirtinKv = "  Kvietimą į žemės sklypo, " + sklid + " " + sklid2 + ", ribų ženklinimą gavau.";
            // With SutartiesNr "15", SklypoEilesNrSutartyje 3 and
            // JeiSkiriaObjektaiZemesSklypoDaliesNr 1, this gives "15(3.1)kv". The invitation's
            // EilesNr is appended per table later, giving "15(3.1)kv2" for invitation 2.
            string sutnr = duomenys.SutartiesNr + "(" + duomenys.SklypoEilesNrSutartyje.ToString() + "." + duomenys.JeiSkiriaObjektaiZemesSklypoDaliesNr.ToString() + ")kv";

            // vardas stays empty when there are no specialists, and vado keeps the dash unless
            // YraImone is set. Only the first specialist is used.
            string vardas = "";
            string vado = "–";
            if(MyActivityDetails.Specialistai.Count > 0)
            {
                vardas = MyActivityDetails.Specialistai[0].VardasPavarde;
            }

            if (MyActivityDetails.YraImone)
                vado = MyActivityDetails.VadovoVardasPavarde;

            ObjectId laid;

            // Every missing invitation layout is cloned from this one. Its text at copy time is
            // whatever an earlier pass or the template left, and the cells below overwrite it.
            string layoutBendrasKvietimas = "08_KV(1)";

            foreach (Kvietimas kv in this.kvietimai)
            {
                // Disabled invitations are skipped and add nothing to the count.
                if (kv.Igalintas)
                {
                    // The layout is chosen by EilesNr, not by loop position. Two enabled
                    // invitations with the same EilesNr write into the same layout, the later
                    // one's text stays, and both are counted.
                    string layoutKV = "08_KV(" + kv.EilesNr.ToString() + ")";
                    laid = layMgr.GetLayoutId(layoutKV);

                    if (!laid.IsValid)
                    {
                        // With neither the numbered layout nor the template present, break ends
                        // the whole loop, so no later invitation is filled either.
                        if (!layMgr.GetLayoutId(layoutBendrasKvietimas).IsValid)
                            break;

                        layMgr.CopyLayout(layoutBendrasKvietimas, layoutKV);
                        laid = layMgr.GetLayoutId(layoutKV);
                    }

                    // Reached with a valid id, either the existing layout or the clone that was
                    // just made.
                    Layout layout = (Layout)m_acTrans.GetObject(laid, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)(m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead));
                    foreach (ObjectId sObjId in btr)
                    {
                        if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                        {
                            Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                            TableStyle ts = (TableStyle)(m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead));

                            if (ts.Name == "ZK3_Kvietimas")
                            {
                                acTable.UpgradeOpen();
                                acTable.Cells[1, 0].TextString = firm1;
                                acTable.Cells[2, 0].TextString = firm2;
                                acTable.Cells[4, 1].TextString = kv.KviestinisAsmuo;

                                acTable.Cells[7, 0].TextString = @"\fTimes New Roman|b1;" + sklidDidziosiomis;
                                acTable.Cells[7, 6].TextString = @"\fTimes New Roman|b1;" + sklid2;
                                acTable.Cells[9, 0].TextString = @"\fTimes New Roman|b1;" + adre.ToUpper();
                                acTable.Cells[12, 2].TextString = kv.KvietimoData;
                                // The running number is the contract text plus this invitation's
                                // EilesNr.
                                acTable.Cells[12, 6].TextString = sutnr + kv.EilesNr.ToString();

                                acTable.Cells[14, 2].TextString = MyActivityDetails.SudarymoVieta;
                                // The date text is parsed with the current culture. On failure row
                                // 18 keeps its previous text, which on a cloned layout is the text
                                // copied from "08_KV(1)".
                                if (DateTime.TryParse(kv.ZenklinimoData, out DateTime dtKviesta))
                                {
                                    // The format gives the year, " m. ", the full month name, "
                                    // mėn. ", a two-digit day, " d. " and the weekday in
                                    // parentheses, with names from the current culture. The time
                                    // and " val." follow.
                                    acTable.Cells[18, 0].TextString = @"\fTimes New Roman|b1;" + dtKviesta.ToString("yyyy 'm'. MMMM 'mėn'. dd 'd'. '('dddd')'") + ", "
                                    + kv.ZenklinimoLaikas + " val.";
                                }
                                    
                                acTable.Cells[20, 0].TextString = zenklinimoTekstas;
                                // Row 21's height is reset to 6.05 drawing units each time before
                                // its per-invitation text is written.
                                acTable.Rows[21].Height = 6.05;
                                acTable.Cells[21, 0].TextString = "  " + kv.TekstasKvieciameJus + sklid + " " + sklid2 + ", ribas.";
                                acTable.Cells[22, 0].TextString = kontaktas;
                                acTable.Cells[23, 0].TextString = firm3;
                                acTable.Cells[26, 7].TextString = vardas;
                                // Which trailing rows exist depends on the template variant. If
                                // row 29 starts with "Juridinio", that row takes the manager's
                                // name, and the receipt text and person go to rows 32 and 33 only
                                // when the table has at least 34 rows. Otherwise they go to rows
                                // 29 and 30 when it has at least 31 rows. The row-count checks
                                // keep the indexes inside the table.
                                if (acTable.Rows.Count >= 30)
                                {
                                    if(acTable.Cells[29, 0].TextString.StartsWith("Juridinio"))
                                    {
                                        acTable.Cells[29, 7].TextString = vado;
                                        if (acTable.Rows.Count >= 34)
                                        {
                                            acTable.Cells[32, 0].TextString = patvirtinKv;
                                            acTable.Cells[33, 0].TextString = kv.KviestinisAsmuo;
                                        }
                                    }
                                    else if (acTable.Rows.Count >= 31)
                                    {
                                        acTable.Cells[29, 0].TextString = patvirtinKv;
                                        acTable.Cells[30, 0].TextString = kv.KviestinisAsmuo;
                                    }
                                }

                                skPildyta++;
                            }
                        }
                    }
                }
            }

            // The count covers matching tables across all enabled invitations processed before any
            // break.
            MessageBox.Show("Užpildyta kvietimų maketų: " + skPildyta.ToString() + " vnt.", "Maketų užpildymo ataskaita", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Fills the two pages of the boundary act, "05_RA(1)" and "05_RA(2)", and clones neither
        /// when missing. Page one's "ZK3_AktoDalyviai" table also supplies dalyviaiSavininkai,
        /// which page two lists. Page one is therefore filled first, and if it has no participants
        /// table, page two's list stays empty.
        /// </summary>
        public void PildykRibuAkta()
        {
            int skPildyta = 0;
            string addr = duomenys.GetAdresoEilute(false, false);
            // addr is the plain address used inside the sentence in row 14, and addr1 is the other
            // variant shown bold in row 3.
            string addr1 = duomenys.GetAdresoEilute(true, true);

            string ribasPazenklino = MyActivityDetails.GetRibasPazenklino();

            string sklIdZenklId = duomenys.GetSklypoIdUzrasas(PagrindiniaiDuomenys.SklypoIdUzrasoTipas.Numeris, out var sklId, out var sklZen);
            // A parcel id that starts with lowercase "k" selects the register wording, and any
            // other id selects the planning-document wording. The numbered point-3 heading is then
            // put in front.
            string apie = sklId.StartsWith("k") ? "įregistruotas Nekilnojamojo turto registre:" : "nurodytas teritorijų planavimo dokumente arba žemės valdos projekte:";
            apie = apie.Insert(0, "  3. Žemės sklypo adresas ir plotas, ");


            // Starts empty and is replaced only through the out parameter when page one's
            // participants table is found.
            var dalyviaiSavininkai = new List<AktoDalyvisSavininkas>();

            ObjectId laid = LayoutManager.Current.GetLayoutId("05_RA(1)");
            if (laid.IsValid)
            {
                Layout layout1 = (Layout)m_acTrans.GetObject(laid, OpenMode.ForRead);
                BlockTableRecord btr1 = (BlockTableRecord)(m_acTrans.GetObject(layout1.BlockTableRecordId, OpenMode.ForRead));
                // yrakta makes page one count once even when both of its tables are filled.
                bool yrakta = false;
                foreach (ObjectId sObjId in btr1)
                {
                    if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                    {
                        Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                        TableStyle ts = (TableStyle)(m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead));

                        if (ts.Name == "ZK3_Aktas")
                        {
                            acTable.UpgradeOpen();
                            acTable.Cells[1, 1].TextString = duomenys.RibuPazenklinimoAktoData;
                            acTable.Cells[1, 3].TextString = duomenys.RibuPazenklinimoAktoNr;
                            acTable.Cells[3, 0].TextString = @"\fTimes New Roman|b1;" + addr1;
                            // Rows 6 and 11 are set to height 6.05 before their possibly long
                            // texts are written.
                            acTable.Rows[6].Height = 6.05;
                            acTable.Cells[6, 0].TextString = @"\fTimes New Roman|b1;" + GetSavininkuSarasasRA();
                            acTable.Cells[9, 0].TextString = ribasPazenklino;
                            acTable.Rows[11].Height = 6.05;
                            acTable.Cells[11, 0].TextString = duomenys.GetPazenklinoVadovaudamasis();
                            acTable.Cells[13, 0].TextString = apie;
                            acTable.Cells[14, 0].TextString = addr + ", plotas – " + duomenys.IregistruotasSuprojektuotasPlotas + " m²";
                            yrakta = true;
                        }

                        // A style is compared separately from "ZK3_Aktas", so one layout can hold
                        // both tables and each is filled when found.
                        if (ts.Name == "ZK3_AktoDalyviai")
                        {
                            var dalyviai = GetDalyviaiAktui(sklIdZenklId, out dalyviaiSavininkai);

                            acTable.UpgradeOpen();
                            // The helper is called with start row 1 and height 6.05 before the
                            // participant rows are rewritten. Row 0 is left as the header.
                            Extensions.ClearData(acTable, 1, 6.05);

                            // right_row is the last row index, so rows 1 to right_row give
                            // right_row data slots. With 5 rows (right_row 4) and 6 participants,
                            // 6 >= 4 inserts 3 rows at index 4, giving 8 rows. Participants fill
                            // rows 1 to 6 and the old last row moves down to row 7.
                            int right_row = acTable.Rows.Count - 1;

                            if (dalyviai.Count >= right_row)
                            {
                                acTable.InsertRows(right_row, 6.05, dalyviai.Count - right_row + 1);
                            }

                            // Participant i goes to row i + 1, with its 1-based number in column
                            // 0.
                            for (int i = 0; i < dalyviai.Count; i++)
                            {
                                int j = i + 1;
                                acTable.Rows[j].Style = "_DATA";
                                acTable.Cells[j, 0].TextString = j.ToString();
                                acTable.Cells[j, 1].TextString = dalyviai[i].SklypoKadProjNr;
                                acTable.Cells[j, 2].TextString = dalyviai[i].Pavadinimas;
                                acTable.Cells[j, 4].TextString = dalyviai[i].IgaliojimoDataNr;

                                // Participants flagged AukstesneEilute get a 15-unit row with
                                // top-aligned text, and the others are centred vertically in the
                                // row's existing height.
                                if (dalyviai[i].AukstesneEilute)
                                {
                                    acTable.Rows[j].Height = 15;
                                    acTable.Cells[j, 2].Alignment = CellAlignment.TopCenter;
                                }
                                else
                                {
                                    acTable.Cells[j, 2].Alignment = CellAlignment.MiddleCenter;
                                }
                            }
                            yrakta = true;
                        }
                    }
                }

                if (yrakta)
                {
                    skPildyta++;
                }
            }

            // Page two is looked up separately and is filled even when page one is absent, using
            // whatever dalyviaiSavininkai holds by then.
            laid = LayoutManager.Current.GetLayoutId("05_RA(2)");
            if (laid.IsValid)
            {
                Layout layout = (Layout)m_acTrans.GetObject(laid, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)(m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead));
                foreach (ObjectId sObjId in btr)
                {
                    if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                    {
                        Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                        TableStyle ts = (TableStyle)(m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead));

                        if (ts.Name == "ZK3_Aktas2")
                        {
                            acTable.UpgradeOpen();
                            acTable.Cells[0, 0].TextString = duomenys.RibuPazenklinimoAktoNr;
                            // Acts with a sequence number above 1 get the bold continuation mark,
                            // and the first act clears that cell.
                            if (duomenys.RibuPazenklinimoAktoEilesNr > 1)
                                acTable.Cells[0, 3].TextString = @"\fTimes New Roman|b1; Tęsinys";
                            else
                                acTable.Cells[0, 3].TextString = "";

                            // The search starts testing at row 6, because the counter is
                            // incremented before the first check, and stops at the first row whose
                            // column 0 starts with "  7. Ž". The owner list begins on the row
                            // after it.
                            int right_row = 5;

                            do
                            {
                                right_row++;
                            }
                            while (!acTable.Cells[right_row, 0].TextString.StartsWith("  7. Ž"));
                            right_row++;

                            // The last four rows are kept for the footer. With 30 rows and the
                            // marker at row 10, right_row is 11, finishRow is 26 and nFreeRows is
                            // 15.
                            int finishRow = acTable.Rows.Count - 4;

                            int nFreeRows = finishRow - right_row;  //tiek eiluciu paskutinej lenteleje liko tuscios

                            // Clears the free rows from right_row to finishRow - 1 before
                            // refilling them.
                            Extensions.ClearData(acTable, right_row, finishRow - 1, 6.05);

                            // When the owners need all free rows or more, rows are inserted at
                            // finishRow and inherit row finishRow - 1's formatting. With 17 owners
                            // and 15 free rows, 3 rows are added, which keeps one spare row before
                            // the footer.
                            if (dalyviaiSavininkai.Count >= nFreeRows)
                                acTable.InsertRowsAndInherit(finishRow, finishRow - 1, dalyviaiSavininkai.Count - nFreeRows + 1);
                            for (int i = 0; i < dalyviaiSavininkai.Count; i++)
                            {
                                int j = right_row + i;
                                // Owner i goes to row right_row + i, with the same height and
                                // alignment rule as page one but aligned left.
                                acTable.Rows[j].Style = "_DATA";
                                acTable.Cells[j, 0].TextString = dalyviaiSavininkai[i].Pavadinimas;

                                if (dalyviaiSavininkai[i].AukstesneEilute)
                                {
                                    acTable.Rows[j].Height = 15;
                                    acTable.Cells[j, 0].Alignment = CellAlignment.TopLeft;
                                }
                                else
                                {
                                    acTable.Cells[j, 0].Alignment = CellAlignment.MiddleLeft;
                                }
                            }
                            // The row count is read again after any insert, so the specialist's
                            // name always lands in column 3 of the second-to-last row.
                            right_row = acTable.Rows.Count - 2;
                            acTable.Cells[right_row, 3].TextString = MyActivityDetails.Get1SpecialistoVardasPavarde();

                            skPildyta++;
                        }
                    }
                }
            }

            // The count is at most 2, one per page, because yrakta caps page one and page two adds
            // one per matching "ZK3_Aktas2" table.
            MessageBox.Show("Užpildyta ribų paženklinimo parodymo akto maketų: " + skPildyta.ToString() + " vnt.", "Maketų užpildymo ataskaita", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
