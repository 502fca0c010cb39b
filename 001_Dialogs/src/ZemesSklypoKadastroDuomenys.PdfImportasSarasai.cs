/*
 * Fills and exports a land-parcel card's data inside an AutoCAD session. ImportDuomenysPDF parses
 * a chosen PDF extract through NTRDBisrasas and merges its address, land data, owners, buildings
 * and servitudes into the shared duomenys, savininkai, statiniai and servitutai members, asking
 * the user when the card lacks context. The Pick methods hand control from the modal dialog
 * m_dialog to the drawing editor, select entities through filters and read them in the open
 * transaction m_acTrans, which must be active before they are called. The remaining methods derive
 * an area-check conclusion, clear flags stored in xrecords, build semicolon-separated tables from
 * kvietimai, join owner texts, collect act participants and erase generated blocks and texts.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using System.ComponentModel;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Data;
using System.Runtime.CompilerServices;
using ZKada.Dialogs.GretimybesDuomenys;
using System.Windows.Forms;

namespace ZKada
{
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
        #region Methods
        /// <summary>
        /// Each flag enables one section of the import, and nothing changes unless the user
        /// confirms the file dialog. Owners are processed before buildings on purpose: the building
        /// section tests savininkai.Count and YraZemesSavininkas, so owners added just above change
        /// how buildings are attributed. With isvalytiSavininkusStatiniusServitutus true, each list
        /// is cleared only when its own section runs, so a section missing from the extract keeps
        /// its existing rows.
        /// </summary>
        public void ImportDuomenysPDF(bool importSavininkai = true, bool importAdresas = true, bool importZemesDuomenys = true, bool importStatiniai = true, bool importServitutai = true, bool isvalytiSavininkusStatiniusServitutus = false)
        {
            // Only one existing .pdf file can be chosen; on Cancel the method ends without
            // touching any data.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.CheckFileExists = true;
            ofd.Multiselect = false;
            ofd.Filter = "NTR DB išrašas|*.pdf";
            ofd.Title = "Importuoti pagrindinius žemės sklypo kadastro duomenis";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The extract is parsed once here, and every section below reads from this object.
                NTRDBisrasas israsas = new NTRDBisrasas(ofd.FileName);
                // Address parts are copied with no check that the extract held an address, so the
                // current values are replaced by whatever the parser returned.
                if (importAdresas)
                {
                    duomenys.Savivaldybe = israsas.AdresasDalimis.SavivaldybeBeSantrumpos;
                    duomenys.Gyvenviete = israsas.AdresasDalimis.GyvenvieteSuSantrumpa;
                    duomenys.Seniunija = israsas.AdresasDalimis.SeniunijaBeSantrumpos;
                    duomenys.Gatve = israsas.AdresasDalimis.GatveSuSantrumpa;
                    duomenys.NamoNr = israsas.AdresasDalimis.NamoNumeris;
                }
                // Land data are applied only when the extract has a land section, so an extract
                // listing only buildings leaves the parcel fields as they were.
                if (israsas.yraZemesDuomenys && importZemesDuomenys)
                {
                    duomenys.IregistruotasSuprojektuotasPlotas = israsas.ZemesDuomenys.PlotasKvM;
                    duomenys.Paskirtis = israsas.ZemesDuomenys.PaskirtisKodas;
                    // SetGalimiBudai is called with the new Paskirtis before the three Budas codes
                    // are assigned; keep this order when adding fields that depend on the purpose
                    // code.
                    SetGalimiBudai(duomenys.Paskirtis);
                    duomenys.Budas = israsas.ZemesDuomenys.BudasKodas1;
                    duomenys.Budas2 = israsas.ZemesDuomenys.BudasKodas2;
                    duomenys.Budas3 = israsas.ZemesDuomenys.BudasKodas3;
                    duomenys.KadastroNr = israsas.ZemesDuomenys.KadastroNumeris;
                    duomenys.KadastroVietovesPavadinimas = israsas.ZemesDuomenys.KadastroVietoveVardininkas;
                    duomenys.UnikalusNr = israsas.ZemesDuomenys.UnikalusNumeris;
                    duomenys.NasumoBalas = israsas.ZemesDuomenys.NasumoBalas;
                }
                // Runs only when the extract lists at least one owner; both operands are plain
                // bool reads, so the non-short-circuit & behaves like && here.
                if (israsas.SavininkuDuomenys.SavininkuSarasas.Count > 0 & importSavininkai)
                {
                    if (isvalytiSavininkusStatiniusServitutus)
                    {
                        savininkai.Clear();
                    }
                    // UnikalusNr chooses the filter. When it is empty (it may have just been
                    // filled by the land section above), a Yes adds every owner in the extract.
                    // Otherwise only owners holding an object whose UnikalusNumeris equals the
                    // card's number are added.
                    if (duomenys.UnikalusNr.Length == 0)
                    {
                        if (System.Windows.Forms.MessageBox.Show("„Duomenys 1“ kortelėje neįrašytas žemės sklypo unikalus numeris.\nImportuoti visus NTR išraše išvardintus savininkus?", "Pasirinkimas", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Owners for which YraSavininkuSarase returns true are skipped, so the
                            // same owner is not added twice.
                            foreach (NTRDBisrasas.Savininkas savininkas in israsas.SavininkuDuomenys.SavininkuSarasas)
                            {
                                if (!YraSavininkuSarase(savininkas))
                                {
                                    savininkai.Add(new Savininkas(savininkas));
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (NTRDBisrasas.Savininkas savininkas in israsas.SavininkuDuomenys.SavininkuSarasas)
                        {
                            foreach (NTRDBisrasas.Daiktas daiktas in savininkas.Daiktai)
                            {
                                // The match is an exact, case-sensitive string comparison, so a
                                // number that differs only in spacing or hyphens is not matched.
                                if (daiktas.UnikalusNumeris == duomenys.UnikalusNr)
                                {
                                    if (!YraSavininkuSarase(savininkas))
                                    {
                                        savininkai.Add(new Savininkas(savininkas));
                                    }
                                }
                            }
                        }
                    }
                }
                // Buildings follow one of three strategies, chosen by whether savininkai holds any
                // owner at this point, after the owner section has run.
                if (israsas.yraStatiniuDuomenys & importStatiniai)
                {
                    if (isvalytiSavininkusStatiniusServitutus)
                    {
                        statiniai.Clear();
                    }
                    // With no owners known, a Yes adds every building with an empty
                    // SavininkasKaiNepriklZeme, the same value used below for buildings whose
                    // holder is a land owner. A No attributes each building to its holders from
                    // the extract.
                    if (savininkai.Count == 0)
                    {
                        if (System.Windows.Forms.MessageBox.Show("Savininkų lentelė tuščia.\nAr statinių savininkai sutampa su žemės sklypu?", "Pasirinkimas", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // YraStatiniuSarase is asked with an empty owner, the value these rows
                            // carry, so a building already present with an empty owner is not
                            // added again.
                            foreach (string unrStatinio in israsas.StatiniuDuomenys.StatiniuSarasas.Keys)
                            {
                                if (!YraStatiniuSarase(unrStatinio, ""))
                                {
                                    statiniai.Add(new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]));
                                }
                            }
                        }
                        else
                        {
                            // For No, each owner from the extract is expanded with
                            // FillSutuoktiniai. Each of its objects other than the land parcel
                            // becomes one building row per spouse, or a single row under the
                            // owner's Pavadinimas when Sutuoktiniai is empty.
                            foreach (NTRDBisrasas.Savininkas savininkas in israsas.SavininkuDuomenys.SavininkuSarasas)
                            {
                                Savininkas sav = new Savininkas(savininkas);
                                sav.FillSutuoktiniai();
                                foreach (NTRDBisrasas.Daiktas daiktas in savininkas.Daiktai)
                                {
                                    string unrDaikto = daiktas.UnikalusNumeris;
                                    // Skips the parcel itself when the extract has land data. Any
                                    // other object number is used as a key of StatiniuSarasas
                                    // through the indexer, which throws KeyNotFoundException if
                                    // that number is not listed among the buildings.
                                    if (!israsas.yraZemesDuomenys || israsas.ZemesDuomenys.UnikalusNumeris != unrDaikto)
                                    {
                                        if (sav.Sutuoktiniai.Count > 0)
                                        {
                                            foreach (Savininkas.Sutuoktinis sutuoktinis in sav.Sutuoktiniai)
                                            {
                                                // A new Statinys is built per spouse, so each row
                                                // carries its own owner name. Two spouses give two
                                                // rows for one building, and YraStatiniuSarase tells
                                                // them apart by the owner string.
                                                Statinys stat = new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrDaikto]);
                                                stat.SavininkasKaiNepriklZeme = sutuoktinis.VardasPavarde;
                                                if (!YraStatiniuSarase(unrDaikto, stat.SavininkasKaiNepriklZeme))
                                                {
                                                    statiniai.Add(stat);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Statinys stat = new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrDaikto]);
                                            stat.SavininkasKaiNepriklZeme = sav.Pavadinimas;
                                            if (!YraStatiniuSarase(unrDaikto, stat.SavininkasKaiNepriklZeme))
                                            {
                                                statiniai.Add(stat);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // With owners known, every building in the extract is processed.
                        // GetSavininkai returns that building's holders, and each holder is tested
                        // against the land owners with YraZemesSavininkas.
                        foreach (string unrStatinio in israsas.StatiniuDuomenys.StatiniuSarasas.Keys)
                        {
                            List<NTRDBisrasas.Savininkas> statinioSavininkai = israsas.GetSavininkai(unrStatinio);
                            if (statinioSavininkai.Count > 0)
                            {
                                foreach (NTRDBisrasas.Savininkas savininkas in statinioSavininkai)
                                {
                                    // Legal persons are matched by name and company code, natural
                                    // persons by name and birth date. A match adds the building
                                    // with an empty owner, and a mismatch adds it under the
                                    // holder's name. One building can therefore produce one
                                    // empty-owner row plus one row per holder who is not a land
                                    // owner.
                                    if (savininkas.YraJuridinisAsmuo)
                                    {
                                        if (YraZemesSavininkas(savininkas.JuridinioAsmensPavadinimas, savininkas.JuridinioAsmensKodas))
                                        {
                                            if (!YraStatiniuSarase(unrStatinio, ""))
                                            {
                                                statiniai.Add(new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]));
                                            }
                                        }
                                        else
                                        {
                                            Statinys statinys = new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]);
                                            statinys.SavininkasKaiNepriklZeme = savininkas.JuridinioAsmensPavadinimas;
                                            if (!YraStatiniuSarase(unrStatinio, statinys.SavininkasKaiNepriklZeme))
                                            {
                                                statiniai.Add(statinys);
                                            }
                                        }
                                    }
                                    else if (savininkas.YraSutuoktinis)
                                    {
                                        // A spouse record covers two people, and the holder and
                                        // the spouse are tested separately. For example, a couple
                                        // with one land owner gives one empty-owner row and one
                                        // row named after the other spouse.
                                        if (YraZemesSavininkas(savininkas.VardasPavarde, savininkas.GimimoData))
                                        {
                                            if (!YraStatiniuSarase(unrStatinio, ""))
                                            {
                                                statiniai.Add(new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]));
                                            }
                                        }
                                        else
                                        {
                                            Statinys statinys = new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]);
                                            statinys.SavininkasKaiNepriklZeme = savininkas.VardasPavarde;
                                            if (!YraStatiniuSarase(unrStatinio, statinys.SavininkasKaiNepriklZeme))
                                            {
                                                statiniai.Add(statinys);
                                            }
                                        }
                                        // Second person of the couple, tested with the spouse's
                                        // own name and birth date.
                                        if (YraZemesSavininkas(savininkas.SutuoktinioVardasPavarde, savininkas.SutuoktinioGimimoData))
                                        {
                                            if (!YraStatiniuSarase(unrStatinio, ""))
                                            {
                                                statiniai.Add(new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]));
                                            }
                                        }
                                        else
                                        {
                                            Statinys statinys = new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]);
                                            statinys.SavininkasKaiNepriklZeme = savininkas.SutuoktinioVardasPavarde;
                                            if (!YraStatiniuSarase(unrStatinio, statinys.SavininkasKaiNepriklZeme))
                                            {
                                                statiniai.Add(statinys);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any other natural person gets the same test as the
                                        // holder half of a couple.
                                        if (YraZemesSavininkas(savininkas.VardasPavarde, savininkas.GimimoData))
                                        {
                                            if (!YraStatiniuSarase(unrStatinio, ""))
                                            {
                                                statiniai.Add(new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]));
                                            }
                                        }
                                        else
                                        {
                                            Statinys statinys = new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]);
                                            statinys.SavininkasKaiNepriklZeme = savininkas.VardasPavarde;
                                            if (!YraStatiniuSarase(unrStatinio, statinys.SavininkasKaiNepriklZeme))
                                            {
                                                statiniai.Add(statinys);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A building with no listed holder is added with an empty owner,
                                // the same as a building held by land owners.
                                if (!YraStatiniuSarase(unrStatinio, ""))
                                {
                                    statiniai.Add(new Statinys(israsas.StatiniuDuomenys.StatiniuSarasas[unrStatinio]));
                                }
                            }
                        }
                    }
                    
                }
                // Servitudes need both a land section and a non-null ServitutuDuomenys. Clearing
                // happens only inside this check, so old servitudes survive an extract without
                // them.
                if (israsas.yraZemesDuomenys && israsas.ServitutuDuomenys != null && importServitutai)
                {
                    if (isvalytiSavininkusStatiniusServitutus)
                    {
                        servitutai.Clear();
                    }
                    foreach (NTRDBisrasas.Servitutas servitutas in israsas.ServitutuDuomenys.ServitutuSarasas)
                    {
                        // Servitudes for which YraServitutuSarase returns true are skipped.
                        if (!YraServitutuSarase(servitutas))
                        {
                            servitutai.Add(new Servitutas(servitutas));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lets the user pick, for the servitude at position indeksas in Servitutai, first a closed
        /// polyline whose area is stored, then a block whose IND attribute is stored. Both must lie
        /// on the layer configured for Servituto_linija. The two picks are independent: cancelling
        /// the first leaves Plotas unchanged and still offers the second.
        /// </summary>
        public void PickServitutoPlotasIdentifikatorius(int indeksas)
        {
            // StartUserInteraction hides m_dialog while the editor prompts run and restores it
            // when the using block is disposed.
            using (m_acDocEd.StartUserInteraction(m_dialog))
            {
                Servitutas servitutas = Servitutai[indeksas];
                string servLinija = MyCommands.DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Servituto_linija].Layer;
                // The filter requires the servitude layer, the LWPOLYLINE type and group 70 equal
                // to 1 or 129, that is, closed with or without the linetype-generation bit 128.
                // The declared array size must equal the element count, 8 here.
                TypedValue[] acTypValAr = new TypedValue[8]
                {
                    new TypedValue((int)DxfCode.Operator, "<AND"),
                    new TypedValue((int)DxfCode.LayerName, servLinija),
                    new TypedValue((int)DxfCode.Start, "LWpolyline"),
                    new TypedValue((int)DxfCode.Operator, "<OR"),
                    new TypedValue(70, 1),   //closed polyline DXF code 70 = 1
                    new TypedValue(70, 129), //closed polyline DXF code 70 = 1 or 129
                    new TypedValue((int)DxfCode.Operator, "OR>"),
                    new TypedValue((int)DxfCode.Operator, "AND>")
                };
                SelectionFilter acSelFtype = new SelectionFilter(acTypValAr);
                PromptSelectionOptions acSelOptions = new PromptSelectionOptions();
                // SingleOnly ends the prompt after one selection, and only Value[0] is read.
                acSelOptions.SingleOnly = true;
                acSelOptions.MessageForAdding = "\nParink servituto laužtę: ";
                PromptSelectionResult acSelResult = m_acDocEd.GetSelection(acSelOptions, acSelFtype);         
                if (acSelResult.Status == PromptStatus.OK)
                {
                    // The cast holds because the filter admits only LWPOLYLINE entities, which
                    // open as Polyline.
                    Polyline laustine = (Polyline)m_acTrans.GetObject(acSelResult.Value[0].ObjectId, OpenMode.ForRead);
                    // yra_suapvalinta gates the write using the given message; the area, formatted
                    // by AsString(0), is stored only when it returns true.
                    if (laustine.yra_suapvalinta("Servituto laužtės viršūnių koordinatės nesuapvalintos!"))
                    {
                        servitutas.Plotas = laustine.Area.AsString(0);
                    }
                }
                // Second selection: any block reference on the same layer.
                TypedValue[] acTypValAr2 = new TypedValue[4]
                {
                    new TypedValue((int)DxfCode.Operator, "<AND"),
                    new TypedValue((int)DxfCode.LayerName, servLinija),
                    new TypedValue((int)DxfCode.Start, "INSERT"),
                    new TypedValue((int)DxfCode.Operator, "AND>")
                };
                acSelFtype = new SelectionFilter(acTypValAr2);
                PromptSelectionOptions acSelOptions2 = new PromptSelectionOptions();
                acSelOptions2.SingleOnly = true;
                acSelOptions2.MessageForAdding = "\nParink servituto identifikatorių: ";
                PromptSelectionResult acSelResult2 = m_acDocEd.GetSelection(acSelOptions2, acSelFtype);
                if (acSelResult2.Status == PromptStatus.OK)
                {
                    BlockReference blkRef = (BlockReference)m_acTrans.GetObject(acSelResult2.Value[0].ObjectId, OpenMode.ForRead);
                    Dictionary<string, string> dataDict = blkRef.GetAllAttribRefValues(m_acTrans);
                    // Only the attribute tagged IND is read, and a block without it leaves
                    // PazymejimasPlane unchanged.
                    if (dataDict.ContainsKey("IND"))
                    {
                        servitutas.PazymejimasPlane = dataDict["IND"];
                    }
                }
            }
        }
        /// <summary>
        /// Compares the card's area plus the other parts' total with the registered area and picks
        /// a conclusion. Example: Plotas 1000, KituDaliuBendrasPlotasKvM 0 and a registered 1012
        /// give a difference of 12. If PlotoPaklaidaKvm allows 15, entry 1 of
        /// GalimosSkaiciavimuIsvados is chosen; if it allows 10, entry 2 is chosen. With a
        /// registered area of 0 or less nothing is recalculated, so earlier results stay.
        /// </summary>
        public void SetSkaiciavimai()
        {
            if (duomenys.IregistruotasSuprojektuotasPlotas > 0)
            {
                // Whole square metres: the card's Plotas and the other parts' total are added
                // before the comparison, and the absolute difference ignores the sign.
                int ploto_suma = duomenys.Plotas + skaiciavimai.KituDaliuBendrasPlotasKvM;
                skaiciavimai.PlotuSkirtumasKvM = Math.Abs(ploto_suma - duomenys.IregistruotasSuprojektuotasPlotas);
                skaiciavimai.MaksimaliPaklaidaKvM = MyCommands.DataSet.KartografineMedziaga.PlotoPaklaidaKvm(duomenys.IregistruotasSuprojektuotasPlotas, skaiciavimai.KartografineMedziaga);
                // The limit is inclusive, so a difference equal to the allowed error still selects
                // entry 1.
                if (skaiciavimai.PlotuSkirtumasKvM <= skaiciavimai.MaksimaliPaklaidaKvM)
                {
                    skaiciavimai.Isvada = MyCommands.DataSet.GalimosSkaiciavimuIsvados[1];
                }
                else
                {
                    skaiciavimai.Isvada = MyCommands.DataSet.GalimosSkaiciavimuIsvados[2];
                }
            }
        }
        /// <summary>
        /// Lets the user pick a ZK3_Ribozenklis or ZK3_Posukis block. When its NR is numeric and
        /// KODAS is exactly R, it opens DialogGretimybesDuomenys for that block and refreshes with
        /// Fill_Gretimybes after the dialog closes. A block lacking either attribute is ignored
        /// without a message, while a failed value check shows one.
        /// </summary>
        public void PickGretimybe()
        {
            using (m_acDocEd.StartUserInteraction(m_dialog))
            {
                // The filter tests the block name only, so blocks on any layer qualify.
                TypedValue[] acTypValAr = new TypedValue[4]
                {
                    new TypedValue((int)DxfCode.Operator, "<OR"),
                    new TypedValue((int)DxfCode.BlockName, "ZK3_Ribozenklis"),
                    new TypedValue((int)DxfCode.BlockName, "ZK3_Posukis"),
                    new TypedValue((int)DxfCode.Operator, "OR>")
                };
                SelectionFilter acSelFtype = new SelectionFilter(acTypValAr);

                PromptSelectionOptions acSelOptions = new PromptSelectionOptions();
                acSelOptions.SingleOnly = true;
                acSelOptions.MessageForAdding = "\nParink riboženkio arba posūkio bloką: ";
                PromptSelectionResult acSelResult = m_acDocEd.GetSelection(acSelOptions, acSelFtype);

                if (acSelResult.Status == PromptStatus.OK)
                {
                    BlockReference blkRef = (BlockReference)m_acTrans.GetObject(acSelResult.Value[0].ObjectId, OpenMode.ForRead);
                    Dictionary<string, string> dataDict = blkRef.GetAllAttribRefValues(m_acTrans);


                    if (dataDict.ContainsKey("NR") && dataDict.ContainsKey("KODAS"))
                    {
                        string nr = dataDict["NR"];
                        string kodas = dataDict["KODAS"];
                        // The KODAS comparison is case-sensitive, so a lowercase r is rejected.
                        if (nr.IsNumeric() && kodas == "R")
                        {
                            // The dialog gets the picked block, the shared transaction m_acTrans
                            // and this instance.
                            DialogGretimybesDuomenys dialog = new DialogGretimybesDuomenys(blkRef, m_acTrans, this);
                            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            
                            // ShowModalWindow blocks until the dialog closes, so Fill_Gretimybes
                            // runs only after the dialog's changes are done.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(m_dialog, dialog, true);
                            Fill_Gretimybes();
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("Riboženklio arba posūkio numeris nėra skaičius arba kodas nelygus „R“.");
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For each xrecord in kvietimas.RbzPosIdColl, reads the zk3RPgretimybesSavininkas rows and
        /// sets Igalintas to false on every row whose Pavadinimas and KodasArbaGimimoData exactly
        /// equal the invitation's person. Each changed row is written back under its own key, and
        /// rows of other people are left as they are. A null or empty collection does nothing.
        /// </summary>
        public void SetRbzPosIgalintasToFalse(Kvietimas kvietimas)
        {
            if (kvietimas.RbzPosIdColl != null && kvietimas.RbzPosIdColl.Count > 0)
            {
                foreach (ObjectId xrecordId in kvietimas.RbzPosIdColl)
                {
                    // Rows come keyed by an int, and the same key is passed to WriteXrecordDataRow
                    // so the change targets the row it was read from.
                    Dictionary<int, List<string>> xrDict = xrecordId.ReadXrecordDataRows("zk3RPgretimybesSavininkas", m_acTrans);
                    foreach (KeyValuePair<int, List<string>> row in xrDict)
                    {
                        RPgretimybe.RPgretimybesSavininkas savininkas = new RPgretimybe.RPgretimybesSavininkas(row.Value);
                        if (savininkas.Pavadinimas == kvietimas.KviestinisAsmuo && savininkas.KodasArbaGimimoData == kvietimas.KodasArbaGimimoData)
                        {
                            savininkas.Igalintas = false;
                            xrecordId.WriteXrecordDataRow("zk3RPgretimybesSavininkas", row.Key, savininkas.ToDataList(), m_acTrans);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a semicolon-separated shipment table: a fixed header line, then one line per
        /// invitation that is enabled, not sent by e-mail and has an address. The plan-fragment
        /// title is used when FragmentoData is non-empty, otherwise the invitation title. With no
        /// such invitation only the header is returned.
        /// </summary>
        public string GetSiuntuDuomenys()
        {
            string siuntosPavadinimas = "Kvietimas dalyvauti nustatant žemės sklypo ribas vietovėje"; 
            string siuntosPavadinimasFragmentui = "Žemės sklypo plano fragmentas"; 
            // The column order here has to match the fields GetSiuntosDuomenuEilute returns for
            // each row.
            string sarasas = "Siuntos rūšis;Terminalo ID;Gavėjo pavadinimas;Gavėjo įmonės pavadinimas;Gavėjo gatvė;Gavėjo namas;Gavėjo butas;Gavėjo gyvenvietė;Gavėjo pašto kodas;Adreso eilutė 1;Adreso eilutė 2;Gavėjo šalies kodas;Gavėjo mob. tel. (370xxxxxxxx);Gavėjo el. paštas;Svoris (g);Dalių skaičius;Pirmenybinis siuntimas;Draudimas (Eur);COD (Eur);Gauti informaciją apie įteiktą siuntą (POD);Moka gavėjas;Komentaras;Siuntos turinio kategorija;HS kodas;Prekių kilmės šalis;Siuntos turinio aprašymas anglų kalba;Kiekis (vnt);Deklaruojamas siuntos svoris (g);Deklaruojama vertė (eur);Nepavykus pristatyti";
            foreach (Kvietimas kvietimas in kvietimai)
            {
                if (kvietimas.Igalintas && !kvietimas.SiunciamaEPastu && kvietimas.KviestinioAdresas.Length > 0)
                {
                    // CRLF is added before each row, so the text never ends with an empty line.
                    sarasas += "\r\n";
                    AdresasSiuntai adresas = new AdresasSiuntai(kvietimas.KviestinioAdresas);
                    string pavadinimas = "";
                    if (kvietimas.FragmentoData.Length > 0)
                    {
                        pavadinimas = siuntosPavadinimasFragmentui;
                    }
                    else
                    {
                        pavadinimas = siuntosPavadinimas;
                    }
                    sarasas += adresas.GetSiuntosDuomenuEilute(kvietimas.KviestinisAsmuo, pavadinimas);
                }
            }
            return sarasas;
        }
        /// <summary>
        /// Same filter and line layout as GetSiuntuDuomenys, but with address-book columns and no
        /// title per row.
        /// </summary>
        public string GetAdresuKnygosDuomenys()
        {
            string sarasas = "Gavėjo pavadinimas;Gavėjo įmonė;Gatvė;Namo Nr.;Buto Nr.;Vietovė;Savivaldybė;Rajonas;Seniūnija;Pašto kodas;Šalis;Paštas;Pašto dėžutės Nr.;El. paštas;Mob. Tel.;Adreso eilutė 1;Adreso eilutė 2";
            foreach (Kvietimas kvietimas in kvietimai)
            {
                if (kvietimas.Igalintas && !kvietimas.SiunciamaEPastu && kvietimas.KviestinioAdresas.Length > 0)
                {
                    sarasas += "\r\n";
                    AdresasSiuntai adresas = new AdresasSiuntai(kvietimas.KviestinioAdresas);
                    sarasas += adresas.GetAdresuKnygosDuomenuEilute(kvietimas.KviestinisAsmuo);
                }
            }
            return sarasas;
        }
        /// <summary>
        /// Joins every owner's GetUzrasasSavininkuSarasui text with "; " in list order, and an
        /// empty savininkai gives an empty string. FillSutuoktiniai is called on each owner first,
        /// so the spouse data are refreshed before the text is taken.
        /// </summary>
        private string GetSavininkuSarasasRA()
        {
            string sarasas = "";
            int indeksas = 0;
            foreach (Savininkas savininkas in savininkai)
            {
                indeksas++;
                savininkas.FillSutuoktiniai();
                string tekstas = savininkas.GetUzrasasSavininkuSarasui();
                // The counter detects the first owner, so separators go only between entries:
                // owners A, B and C give "A; B; C".
                if (indeksas == 1)
                {
                    sarasas = tekstas;
                }
                else
                {
                    sarasas += "; " + tekstas;
                }
            }
            return sarasas;
        }
        /// <summary>
        /// Same joining as GetSavininkuSarasasRA, but an owner with a spouse pair contributes two
        /// names instead of one. Each name is followed by a fixed run of spaces before the next
        /// separator.
        /// </summary>
        private string GetSavininkuSarasasIP()
        {
            string sarasas = "";
            int indeksas = 0;
            foreach (Savininkas savininkas in savininkai)
            {
                indeksas++;
                savininkas.FillSutuoktiniai();
                string tekstas;
                // When there are more than two spouse entries, only the first two are used.
                // Exactly one entry falls back to the owner's own Pavadinimas with
                // PastabaPavadinime.
                if (savininkas.Sutuoktiniai.Count > 1)
                {
                    tekstas = savininkas.Sutuoktiniai[0].VardasPavarde + savininkas.Sutuoktiniai[0].Pastaba + "                                        " +
                        "; " +
                        savininkas.Sutuoktiniai[1].VardasPavarde + savininkas.Sutuoktiniai[1].Pastaba + "                                        ";
                }
                else
                {
                    tekstas = savininkas.Pavadinimas + savininkas.PastabaPavadinime + "                                        ";
                }

                if (indeksas == 1)
                {
                    sarasas = tekstas;
                }
                else
                {
                    sarasas += "; " + tekstas;
                }
            }
            return sarasas;
        }
        /// <summary>
        /// Collects the participants of the act. First come every owner's GetSarasasAktui entries
        /// for the given project number, then every enabled invitation whose ZenklinimoData equals
        /// the card's RibuPazenklinimoAktoData. The out list mirrors only the owner part, with
        /// Pavadinimas and AukstesneEilute, so it is shorter than the returned list whenever
        /// invitations qualify.
        /// </summary>
        private List<AktoDalyvis> GetDalyviaiAktui(string sklypoKadProjNr, out List<AktoDalyvisSavininkas> dalyviaiSavininkai)
        {
            List<AktoDalyvis> dalyviai = new List<AktoDalyvis>();
            dalyviaiSavininkai = new List<AktoDalyvisSavininkas>();
            foreach (Savininkas savininkas in savininkai)
            {
                // Spouse data are filled before GetSarasasAktui is called, in the same way as in
                // the owner-list methods.
                savininkas.FillSutuoktiniai();
                List<AktoDalyvis> savininkoDalyviai = savininkas.GetSarasasAktui(sklypoKadProjNr);
                
                dalyviai.AddRange(savininkoDalyviai);
                foreach (AktoDalyvis dal in savininkoDalyviai)
                {
                    dalyviaiSavininkai.Add(new AktoDalyvisSavininkas { Pavadinimas = dal.Pavadinimas, AukstesneEilute = dal.AukstesneEilute });
                }
            }
            foreach (Kvietimas kvietimas in kvietimai)
            {
                // Dates are compared by exact equality. Qualifying invitees get an empty
                // IgaliojimoDataNr and AukstesneEilute false.
                if (kvietimas.Igalintas && kvietimas.ZenklinimoData == duomenys.RibuPazenklinimoAktoData)
                {
                    AktoDalyvis dalyvis = new AktoDalyvis();
                    dalyvis.Pavadinimas = kvietimas.KviestinisAsmuo;
                    dalyvis.SklypoKadProjNr = kvietimas.SklypuNrRibuAkte;
                    dalyvis.IgaliojimoDataNr = "";
                    dalyvis.AukstesneEilute = false;
                    dalyviai.Add(dalyvis);
                }
            }
            return dalyviai;
        }
        /// <summary>
        /// Erases, across the whole drawing, every reference to the listed blocks and every TEXT
        /// entity on layer 0000, and returns the count through objektuKiekis. Entities are opened
        /// for write in m_acTrans, so the erasures depend on that transaction being committed. When
        /// nothing matches, the count is 0.
        /// </summary>
        private void GeoMatBlokuTekstuIsvalymas(out int objektuKiekis)
        {
            int istrinta = 0;
            // The OR list holds block-name tests plus one nested AND, so a text qualifies only
            // when it is both TEXT and on layer 0000. The declared size 21 must equal the element
            // count: 1 opener, 15 names, 4 AND items and 1 closer.
            TypedValue[] acTypValAr = new TypedValue[21]
                    {
                        new TypedValue((int)DxfCode.Operator, "<OR"),
                        new TypedValue((int)DxfCode.BlockName, "SKLYPO_ADRESAS"),
                        new TypedValue((int)DxfCode.BlockName, "ZemesSklypoKadastroDuomenys4"),
                        new TypedValue((int)DxfCode.BlockName, "ZemesSklypoKadastroDuomenys41"),
                        new TypedValue((int)DxfCode.BlockName, "Zemes_naudmenu_eksplikacija_pildymas"),
                        new TypedValue((int)DxfCode.BlockName, "ZemesSklypoKadastroDuomenys5"),
                        new TypedValue((int)DxfCode.BlockName, "ZemesSklypoKadastroDuomenys6_P"),
                        new TypedValue((int)DxfCode.BlockName, "ZemesSklypoKadastroDuomenys6_P1"),
                        new TypedValue((int)DxfCode.BlockName, "ZemesSklypoKadastroDuomenys7_P"),
                        new TypedValue((int)DxfCode.BlockName, "ZemesSklypoKadastroDuomenys7_P1"),
                        new TypedValue((int)DxfCode.BlockName, "ZemesSklypoKadastroDuomenys8_P"),
                        new TypedValue((int)DxfCode.BlockName, "ZemesSklypoKadastroDuomenys8_P1"),
                        new TypedValue((int)DxfCode.BlockName, "SERVITUTAI_P"),
                        new TypedValue((int)DxfCode.BlockName, "SERVITUTAI_P1"),
                        new TypedValue((int)DxfCode.BlockName, "GRETIMYBE_1"),
                        new TypedValue((int)DxfCode.BlockName, "DUOMENYS"),
                        new TypedValue((int)DxfCode.Operator, "<AND"),
                        new TypedValue((int)DxfCode.LayerName, "0000"),
                        new TypedValue((int)DxfCode.Start, "Text"),
                        new TypedValue((int)DxfCode.Operator, "AND>"),
                        new TypedValue((int)DxfCode.Operator, "OR>")
                    };
            SelectionFilter acSelFtype = new SelectionFilter(acTypValAr);
            // SelectAll scans the drawing without prompting. When nothing matches, Status is not
            // OK and the loop is skipped.
            PromptSelectionResult acSelResult = m_acDocEd.SelectAll(acSelFtype);
            if (acSelResult.Status == PromptStatus.OK)
            {
                foreach (SelectedObject item in acSelResult.Value)
                {
                    Entity ent = (Entity)m_acTrans.GetObject(item.ObjectId, OpenMode.ForWrite);
                    ent.Erase();
                    // The count grows once per erased entity, so it equals the size of the
                    // selection set.
                    istrinta++;
                }
            }
            objektuKiekis = istrinta;
        }
        #endregion
    }
}
