/*
 * Dialog for editing the RPgretimybe data of one block. The constructor builds it from the block,
 * the caller's transaction and the ZemesSklypoKadastroDuomenys object, and binds it as DataContext
 * so the grid and fields edit it directly. Owner buttons add, insert, move and remove entries of
 * GretimybesSavininkai. The import button lets the user pick a ZK3_SklypoDuomenys block, then
 * copies its KADASTRO_NR and ADRESAS values and the owner list parsed from SAVININKAI_ADRESAI.
 * Only OK calls Save; Cancel just closes the window, and the transaction must stay open for the
 * dialog's life.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace ZKada.Dialogs.GretimybesDuomenys
{
    /// <summary>
    /// Interaction logic for DialogGretimybesDuomenys.xaml
    /// </summary>
    public partial class DialogGretimybesDuomenys : Window
    {
        /// <summary>
        /// Caller's transaction, used to read the picked block during import; the dialog does not
        /// commit it.
        /// </summary>
        private Transaction m_acTrans;

        private BlockReference m_rpBlokas;

        /// <summary>
        /// The only state the handlers change; OK passes it on by calling Save.
        /// </summary>
        private ZemesSklypoKadastroDuomenys.RPgretimybe m_rpGretimybe;

        /// <param name="rpBlokas">Gretimybės požymio blokas</param>
        /// <param name="acTrans">Aktyvi transakcija duomenų redagavimui</param>
        /// <param name="zskd">Žemės sklypo duomenys.  Naudojama, kad būtų nusicitinti gretimi adresai</param>
        public DialogGretimybesDuomenys(BlockReference rpBlokas, Transaction acTrans, ZemesSklypoKadastroDuomenys zskd)
        {
            InitializeComponent();

            m_acTrans = acTrans;
            m_rpBlokas = rpBlokas;

            m_rpGretimybe = new ZemesSklypoKadastroDuomenys.RPgretimybe(m_acTrans, rpBlokas, zskd);
            DataContext = m_rpGretimybe;
        }

        #region Savininkų sąrašo komandos
        void AddSavininkas(object sender, RoutedEventArgs e)
        {
            m_rpGretimybe.GretimybesSavininkai.Add(new ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas());
        }
        /// <summary>
        /// Inserts a blank entry above the selection, treating EilesNr as a one-based position:
        /// EilesNr 3 gives index 2, so the new entry takes that slot and the selected one moves
        /// down. Nothing happens when no row is selected.
        /// </summary>
        void AddSavininkasAuksciau(object sender, RoutedEventArgs e)
        {
            object curr = dgSavininkai.SelectedItem;
            if (curr != null)
            {
                int idx = ((ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas)curr).EilesNr - 1;
                m_rpGretimybe.GretimybesSavininkai.Insert(idx, new ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas());
            }
        }
        /// <summary>
        /// Inserting at EilesNr, one past the selected index, puts the blank entry directly below
        /// it; for the last row this equals Count, which appends.
        /// </summary>
        void AddSavininkasZemiau(object sender, RoutedEventArgs e)
        {
            object curr = dgSavininkai.SelectedItem;
            if (curr != null)
            {
                int idx = ((ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas)curr).EilesNr;
                m_rpGretimybe.GretimybesSavininkai.Insert(idx, new ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas());
            }
        }
        void MoveSavininkasAuksciau(object sender, RoutedEventArgs e)
        {
            object curr = dgSavininkai.SelectedItem;
            if (curr != null)
            {
                int idx = ((ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas)curr).EilesNr - 1;
                // Index 0 is already the top, so it is not moved.
                if (idx > 0)
                    m_rpGretimybe.GretimybesSavininkai.Move(idx, idx - 1);
            }
        }
        void MoveSavininkasZemiau(object sender, RoutedEventArgs e)
        {
            object curr = dgSavininkai.SelectedItem;
            if (curr != null)
            {
                int idx = ((ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas)curr).EilesNr - 1;
                // The last index cannot move down, so it is left in place.
                if (idx < m_rpGretimybe.GretimybesSavininkai.Count - 1)
                    m_rpGretimybe.GretimybesSavininkai.Move(idx, idx + 1);
            }
        }
        void RemoveSavininkai(object sender, RoutedEventArgs e)
        {
            var currs = dgSavininkai.SelectedItems;
            if (currs != null)
            {
                // Walked from the last index down, so if removing an entry also drops it from
                // SelectedItems, the lower indexes still to be visited stay valid.
                for (int i = currs.Count - 1; i >= 0; --i)
                {
                    var cv = (ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas)currs[i];
                    m_rpGretimybe.GretimybesSavininkai.Remove(cv);
                }
            }
        }
        /// <summary>
        /// These four handlers differ only in the fixed key they look up in
        /// GalimiGretimybesPatiketiniai. The entry under that key is appended to the end of the
        /// owner list, so the key must be present there.
        /// </summary>
        void AddNZT(object sender, RoutedEventArgs e)
        {
            m_rpGretimybe.GretimybesSavininkai.Add(MyCommands.DataSet.GalimiGretimybesPatiketiniai[188704927]);
        }
        void AddLAKD(object sender, RoutedEventArgs e)
        {
            m_rpGretimybe.GretimybesSavininkai.Add(MyCommands.DataSet.GalimiGretimybesPatiketiniai[188710638]);
        }
        void AddVMU(object sender, RoutedEventArgs e)
        {
            m_rpGretimybe.GretimybesSavininkai.Add(MyCommands.DataSet.GalimiGretimybesPatiketiniai[132340880]);
        }
        void AddSAV(object sender, RoutedEventArgs e)
        {
            m_rpGretimybe.GretimybesSavininkai.Add(MyCommands.DataSet.GalimiGretimybesPatiketiniai[1]);
        }
        #endregion
        
        // Išsaugojam visus pakeitimus gretimybės bloke ir išeinam iš dialogo langų
        void OK_Click(object sender, RoutedEventArgs e)
        {
            // Save runs before the window closes; every other way of closing skips it.
            m_rpGretimybe.Save();
            this.Close();
        }

        // Išeinam iš dialogo langų
        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // Parinkti žemės sklypo bloką, iš kurio suskopijuoti duomenis
        private void btnImportDT_Click(object sender, RoutedEventArgs e)
        {
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // StartUserInteraction hands control from this window to the drawing editor for the
            // pick and returns it when the using block ends.
            using (ed.StartUserInteraction(this))
            {
                TypedValue[] filterlist = new TypedValue[1];
                // The block-name filter limits the pick to inserts of ZK3_SklypoDuomenys, and
                // SingleOnly ends the prompt after one pick, so only the first selected object is
                // read.
                filterlist[0] = new TypedValue((int)DxfCode.BlockName, "ZK3_SklypoDuomenys");
                SelectionFilter filter = new SelectionFilter(filterlist);
                PromptSelectionOptions options = new PromptSelectionOptions();
                options.SingleOnly = true;
                options.MessageForAdding = "\nParink žemės sklypo duomens tašką (bloką): ";
                PromptSelectionResult selRes = ed.GetSelection(options, filter);
                if (selRes.Status == PromptStatus.OK)
                {
                    var sklypoBlokas = m_acTrans.GetObject(selRes.Value[0].ObjectId, OpenMode.ForRead) as BlockReference;
                    var allRefs = sklypoBlokas.GetAllAttribRefValues(m_acTrans);
                    // Each value is copied only if the block has that tag, so missing tags leave
                    // the current values as they are.
                    if (allRefs.ContainsKey("KADASTRO_NR"))
                        m_rpGretimybe.GretimybesDuomenys.KadastroNr = allRefs["KADASTRO_NR"];

                    if (allRefs.ContainsKey("ADRESAS"))
                        m_rpGretimybe.GretimybesDuomenys.Adresas = allRefs["ADRESAS"];

                    var savInfos = new List<ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas>();

                    if (allRefs.ContainsKey("SAVININKAI_ADRESAI"))
                    {
                        var savininkaiAdresai = allRefs["SAVININKAI_ADRESAI"];
                        // Entries are separated by "; ", and empty pieces are dropped.
                        var savininkuIrasai = savininkaiAdresai.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);
                        if (savininkuIrasai.Length > 0)
                        {
                            foreach (var item in savininkuIrasai)
                            {
                                var pavadinimasKodas = "";
                                var papildomaInfo = "";
                                // An entry may carry extra text after "|". "P|Q" gives P and Q,
                                // "P|" gives only P, and "P" without "|" is used whole. With more
                                // than two non-empty parts, both values stay empty.
                                if (item.Contains("|"))
                                {
                                    var dalys = item.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (dalys.Length == 2)
                                    {
                                        pavadinimasKodas = dalys[0];
                                        papildomaInfo = dalys[1];
                                    }
                                    else if (dalys.Length == 1)
                                    {
                                        pavadinimasKodas = dalys[0];
                                    }
                                }
                                else
                                    pavadinimasKodas = item;

                                var pavadinimasIrKodas = pavadinimasKodas.SplitPavadinimas_Kodas();
                                // An entry is kept only when SplitPavadinimas_Kodas yields exactly
                                // two parts; otherwise it is skipped.
                                if (pavadinimasIrKodas.Count == 2)
                                {
                                    var savinink = new ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas(pavadinimasIrKodas[0], pavadinimasIrKodas[1]);
                                    if (papildomaInfo.Length > 0)
                                    {
                                        if (papildomaInfo.Contains("LT-")) //Atpažinom, kad šis yra to paties savininko adresas
                                            savinink.Adresas = papildomaInfo;
                                        else
                                            savinink.KitaInformacija = papildomaInfo;
                                    }
                                    bool isCode;
                                    // When the code part converts to an integer that is a key of
                                    // GalimiGretimybesPatiketiniai, the entry gets Atstovauja 2.
                                    int nCode = savinink.KodasArbaGimimoData.ToMyInteger(out isCode);
                                    if (isCode && MyCommands.DataSet.GalimiGretimybesPatiketiniai.ContainsKey(nCode))
                                        savinink.Atstovauja = 2;

                                    savInfos.Add(savinink);
                                }
                            }
                        }
                    }

                    // The existing owners are replaced only when at least one entry was parsed, so
                    // a block without usable owner data keeps the current list.
                    if (savInfos.Count > 0)
                    {
                        m_rpGretimybe.GretimybesSavininkai.Clear();
                        foreach (var item in savInfos)
                        {
                            m_rpGretimybe.GretimybesSavininkai.Add(item);
                        }
                    }
                }
            }
        }

        // Išvalom gretimybės duomenis
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // Resets only the bound object's fields and owner list; Pastaba is cleared here
            // although import never sets it, and nothing is written until OK calls Save.
            m_rpGretimybe.GretimybesDuomenys.KadastroNr = "";
            m_rpGretimybe.GretimybesDuomenys.Pastaba = "";
            m_rpGretimybe.GretimybesDuomenys.Adresas = "";
            m_rpGretimybe.GretimybesSavininkai.Clear();
        }
    }
}
