/*
 * Loads a land plot's cadastral data from Xrecords stored on the outer polyline of its boundary
 * polygon, exposes it as bindable properties for a WPF dialog, and writes it back with Save. The
 * constructor reads the main data, the calculations and four ordered row lists (owners, buildings,
 * servitudes, invitations). It then recomputes the area and the plot centre, and builds the
 * adjacency list and the candidate invitees from boundary-marker block references in model space.
 * PildykFragmentus and PildykMatininkoRastus copy template layouts and fill their tables. Every
 * database access goes through the transaction passed to the constructor, so that transaction must
 * stay open for Save and both fill methods, and must be committed afterwards for any change to
 * persist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Window = System.Windows.Window;

namespace ZKada
{
    /// <summary>
    /// Žemės sklypo kadastro duomenų branduolys: laukai, formos savybės, skaitymas iš brėžinio ir įrašymas į jį.
    /// Duomenys laikomi sklypo išorinės ribos polilinijos Xrecord'uose (eilutės po vieną įrašą).
    /// </summary>
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
        #region Fieldai
        Transaction m_acTrans;
        Database m_acCurDb;
        Editor m_acDocEd;
        Window m_dialog;
        PolylinesPolygon m_riba;
        Polyline m_ribosIsorinePolilinija;
        Circle m_sklypoCentroMarkeris;
        TransientManager m_tm;
        /// <summary>
        /// Set by the constructor when the plot centre fails the IsOnPolylinesPolygon check with
        /// offset -0.5; public so code outside this class can read it.
        /// </summary>
        public bool reikAtnaujintiSklypoCentra;

        PagrindiniaiDuomenys duomenys;
        ObservableCollection<Savininkas> savininkai;
        ObservableCollection<Statinys> statiniai;
        ObservableCollection<Servitutas> servitutai;
        ObservableCollection<Gretimybe> gretimybes;
        ObservableCollection<Kvietimas> kvietimai;
        ObservableCollection<Kvietimas> galimiKvietimai;
        SkaiciavimuDuomenys skaiciavimai;
        Point2d sklypoCentras;
        /// <summary>
        /// Created here, unlike the other lists, which the constructor creates; nothing in this
        /// class fills it.
        /// </summary>
        ObservableCollection<SavininkasRekvizitai> galimiUzsakovai = new ObservableCollection<SavininkasRekvizitai>();
        List<string> galimiFormavimoDokumentoSubjektaiSprendimoTipai;
        List<ZKadaDataSet.Seniunijos_Row> galimosSeniunijos;
        List<ZKadaDataSet.Gyvenvietes_Row> galimosGyvenvietes;
        List<ZKadaDataSet.Gatves_Row> galimosGatves;
        /// <summary>
        /// Stays null unless duomenys.Paskirtis is above 0 when the constructor runs, so bound
        /// controls must cope with null.
        /// </summary>
        ObservableCollection<ZKadaDataSet.Budai_Row> galimiBudai;
        #endregion

        #region Xrecord'ų pavadinimai
        /// <summary>
        /// The constructor reads these Xrecord names from the boundary polyline and Save writes
        /// them back, so renaming one would stop existing drawings from loading their data.
        /// </summary>
        const string xrDuomenys = "zk3SklypoDuomenys";
        const string xrSkaiciavimai = "zk3SklypoSkaiciavimai";
        const string xrSavininkai = "zk3SklypoSavininkas";
        const string xrStatiniai = "zk3SklypoStatinys";
        const string xrServitutai = "zk3SklypoServitutas";
        const string xrKvietimai = "zk3SklypoKvietimas";
        #endregion

        #region Savybės formai
        public PagrindiniaiDuomenys Duomenys { get { return duomenys; } }
        public ObservableCollection<Savininkas> Savininkai { get { return savininkai; } }
        public ObservableCollection<Statinys> Statiniai { get { return statiniai; } }
        public ObservableCollection<Servitutas> Servitutai { get { return servitutai; } }
        public ObservableCollection<Kvietimas> Kvietimai { get { return kvietimai; } }
        public ObservableCollection<Kvietimas> GalimiKvietimai { get { return galimiKvietimai; } }
        public ObservableCollection<SavininkasRekvizitai> GalimiUzsakovai { get { return galimiUzsakovai; } }
        /// <summary>
        /// The setters raise PropertyChanged, so replacing the whole list refreshes bound controls,
        /// while adding to a List&lt;T&gt; in place would not notify them.
        /// </summary>
        public List<ZKadaDataSet.Seniunijos_Row> GalimosSeniunijos
        { get { return galimosSeniunijos; } set { galimosSeniunijos = value; NotifyPropertyChanged("GalimosSeniunijos"); } }
        public List<ZKadaDataSet.Gyvenvietes_Row> GalimosGyvenvietes
        { get { return galimosGyvenvietes; } set { galimosGyvenvietes = value; NotifyPropertyChanged("GalimosGyvenvietes"); } }
        public List<ZKadaDataSet.Gatves_Row> GalimosGatves
        { get { return galimosGatves; } set { galimosGatves = value; NotifyPropertyChanged("GalimosGatves"); } }
        public ObservableCollection<ZKadaDataSet.Budai_Row> GalimiBudai
        { get { return galimiBudai; } set { galimiBudai = value; NotifyPropertyChanged("GalimiBudai"); } }
        #endregion

        public ZemesSklypoKadastroDuomenys(Transaction acTrans, PolylinesPolygon riba, Window dialog, Database acCurDb)
        {
            m_acTrans = acTrans;
            m_riba = riba;
            m_dialog = dialog;
            m_acCurDb = acCurDb;
            m_acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            m_tm = TransientManager.CurrentTransientManager;
            // Opened only for reading; the constructor uses it for the geometric extents when no
            // valid centre is stored.
            m_ribosIsorinePolilinija = (Polyline)acTrans.GetObject(riba.OuterPolyline, OpenMode.ForRead);

            ObjectId id = riba.OuterPolyline;
            var duom = id.ReadXrecordDataRows(xrDuomenys, acTrans);
            // Only the first row is used; Save writes this data back as the single row with key 1.
            // With no row, default data is created.
            duomenys = duom.Count > 0 ? new PagrindiniaiDuomenys(duom.First().Value) : new PagrindiniaiDuomenys();
            var skaic = id.ReadXrecordDataRows(xrSkaiciavimai, acTrans);
            skaiciavimai = skaic.Count > 0 ? new SkaiciavimuDuomenys(skaic.First().Value) : new SkaiciavimuDuomenys();
            // Rows are taken in key order. Sarasas renumbers EilesNr only when the collection
            // changes, so loaded items keep whatever EilesNr their own constructors set until the
            // first add, remove or move.
            savininkai = Sarasas(Eilutes(id, xrSavininkai).Select(d => new Savininkas(d)), (s, nr) => s.EilesNr = nr);
            statiniai = Sarasas(Eilutes(id, xrStatiniai).Select(d => new Statinys(d)), (s, nr) => s.EilesNr = nr);
            servitutai = Sarasas(Eilutes(id, xrServitutai).Select(d => new Servitutas(d)), (s, nr) => s.EilesNr = nr);
            kvietimai = Sarasas(Eilutes(id, xrKvietimai).Select(d => new Kvietimas(d)), (k, nr) => k.EilesNr = nr);
            gretimybes = new ObservableCollection<Gretimybe>();
            galimiKvietimai = new ObservableCollection<Kvietimas>();
            galimiFormavimoDokumentoSubjektaiSprendimoTipai = new List<string>();
            galimosSeniunijos = new List<ZKadaDataSet.Seniunijos_Row>();
            galimosGyvenvietes = new List<ZKadaDataSet.Gyvenvietes_Row>();
            galimosGatves = new List<ZKadaDataSet.Gatves_Row>();
            if (duomenys.Paskirtis > 0)
            {
                galimiBudai = MyCommands.DataSet.PaskirtysBudai.GetBudai(duomenys.Paskirtis);
            }

            // sklypo plotas ir centras – iš ribos
            duomenys.Plotas = (int)riba.Area(acTrans);
            // The stored text is "Y/X": for "6100000/500000" the point becomes X=500000,
            // Y=6100000. A string without exactly two numeric parts falls through to the
            // bounding-box centre.
            string[] centras = duomenys.CentroKoordinates.Split('/');
            if (centras.Length == 2 && centras[0].IsNumeric() && centras[1].IsNumeric())
            {
                sklypoCentras = new Point2d(centras[1].ToMyDouble(out _), centras[0].ToMyDouble(out _));
            }
            else
            {
                // The fallback is the middle of the bounding box: extents (0,0)-(100,50) give
                // (50,25). On a concave boundary this point can lie outside the plot, which is why
                // it is checked next.
                Extents3d ext = m_ribosIsorinePolilinija.GeometricExtents;
                sklypoCentras = new Point2d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2);
            }
            // If the check passes, the centre is written back as "Y/X" with AsString(0). Otherwise
            // the stored string is left unchanged and only the flag is set.
            if (sklypoCentras.IsOnPolylinesPolygon(m_riba, m_acTrans, -0.5))
            {
                duomenys.CentroKoordinates = sklypoCentras.Y.AsString(0) + "/" + sklypoCentras.X.AsString(0);
            }
            else
            {
                reikAtnaujintiSklypoCentra = true;
            }

            // Must run after gretimybes and galimiKvietimai are created above, because it clears
            // and refills both collections.
            Fill_Gretimybes();
        }

        /// <summary>
        /// Įrašo duomenis į sklypo ribos Xrecord'us (konstruktorius juos perskaito).
        /// </summary>
        public void Save()
        {
            // Each Xrecord is rewritten in full. List rows are keyed 1..n in their current
            // collection order, so reordering in the dialog is kept, and the constructor reads
            // them back in the same order.
            ObjectId id = m_riba.OuterPolyline;
            id.WriteXrecordDataRows(xrDuomenys, new Dictionary<int, List<string>> { { 1, duomenys.ToDataList() } }, m_acTrans);
            id.WriteXrecordDataRows(xrSkaiciavimai, new Dictionary<int, List<string>> { { 1, skaiciavimai.ToDataList() } }, m_acTrans);
            id.WriteXrecordDataRows(xrSavininkai, Eilutes(savininkai.Select(s => s.ToDataList())), m_acTrans);
            id.WriteXrecordDataRows(xrStatiniai, Eilutes(statiniai.Select(s => s.ToDataList())), m_acTrans);
            id.WriteXrecordDataRows(xrServitutai, Eilutes(servitutai.Select(s => s.ToDataList())), m_acTrans);
            id.WriteXrecordDataRows(xrKvietimai, Eilutes(kvietimai.Select(k => k.ToDataList())), m_acTrans);
        }

        /// <summary>
        /// Gretimybės iš riboženklių ir posūkių (ZK3_Ribozenklis, ZK3_Posukis) gretimybės duomenų:
        /// gretimybė galioja nuo taško iki kito taško su gretimybės duomenimis; galimi kvietimai – iš gretimybių savininkų.
        /// </summary>
        void Fill_Gretimybes()
        {
            List<RibozenklioPosukioGretimybesDuomenys> rpGretimybes = new List<RibozenklioPosukioGretimybesDuomenys>();
            Kviestiniai kviestiniai = new Kviestiniai();
            // Every block reference in model space is scanned, not only those lying on this plot's
            // boundary.
            foreach (ObjectId objId in m_acCurDb.GetModelSpace(m_acTrans))
            {
                if (objId.ObjectClass.DxfName != "INSERT")
                    continue;
                BlockReference blkRef = (BlockReference)m_acTrans.GetObject(objId, OpenMode.ForRead);
                if (blkRef.Name != "ZK3_Ribozenklis" && blkRef.Name != "ZK3_Posukis")
                    continue;
                Dictionary<string, string> atributai = blkRef.GetAllAttribRefValues(m_acTrans);
                Dictionary<int, List<string>> gretDuom = objId.ReadXrecordDataRows("zk3RPgretimybesDuomenys", m_acTrans);
                // A marker is skipped if its NR attribute is missing or not numeric, or if it does
                // not have exactly one adjacency data row.
                if (!atributai.ContainsKey("NR") || !atributai["NR"].IsNumeric() || gretDuom.Count != 1)
                    continue;
                RPgretimybe.RPgretimybesDuomenys gd = new RPgretimybe.RPgretimybesDuomenys(this, gretDuom.First().Value);
                rpGretimybes.Add(new RibozenklioPosukioGretimybesDuomenys(atributai["NR"].ToMyInteger(out _), gd.KadastroNr, gd.Pastaba, false));
                // Owner rows are read in key order, and only enabled owners become invitees.
                // Kviestiniai gathers them, and its KviestiniaiAsmenys values later fill
                // galimiKvietimai.
                foreach (var eilute in objId.ReadXrecordDataRows("zk3RPgretimybesSavininkas", m_acTrans).OrderBy(r => r.Key))
                {
                    if (new RPgretimybe.RPgretimybesSavininkas(eilute.Value).Igalintas)
                        kviestiniai.AddKviestinis(gd.KadastroNr, gd.Pastaba, gd.Adresas, eilute.Value, objId);
                }
            }
            // After sorting by NR, the last marker is flagged so that its range wraps back to the
            // first. NRs 1, 2 and 5 give the ranges 1-2, 2-5 and 5-1; a duplicate NR gives a range
            // such as 2-2.
            rpGretimybes = rpGretimybes.OrderBy(r => r.Nr).ToList();
            if (rpGretimybes.Count > 0)
            {
                var paskutine = rpGretimybes[rpGretimybes.Count - 1];
                rpGretimybes[rpGretimybes.Count - 1] = new RibozenklioPosukioGretimybesDuomenys(paskutine.Nr, paskutine.KadastroNr, paskutine.Pastaba, true);
            }

            gretimybes.Clear();
            for (int i = 0; i < rpGretimybes.Count; i++)
            {
                var rp = rpGretimybes[i];
                // Indexing i + 1 cannot run past the end, because only the last item carries
                // YraMaxNr.
                int iki = rp.YraMaxNr ? rpGretimybes[0].Nr : rpGretimybes[i + 1].Nr;
                Gretimybe gretimybe = new Gretimybe();
                gretimybe.EilesNr = gretimybes.Count + 1;
                gretimybe.NuoIki = rp.Nr.ToString() + "-" + iki.ToString();
                gretimybe.KadastroNr = rp.KadastroNr;
                gretimybe.Pastaba = rp.Pastaba;
                gretimybes.Add(gretimybe);
            }

            galimiKvietimai.Clear();
            if (kviestiniai.KviestiniaiAsmenys.Count > 0)
            {
                // The "-- visi --" entry is added first, and only when at least one invitee
                // exists; otherwise the list stays empty.
                Kvietimas visi = new Kvietimas();
                visi.KviestinisAsmuo = "-- visi --";
                galimiKvietimai.Add(visi);
                foreach (Kviestiniai.Kviestinis kviestinis in kviestiniai.KviestiniaiAsmenys.Values)
                {
                    galimiKvietimai.Add(new Kvietimas(kviestinis));
                }
            }
        }

        /// <summary>
        /// Plano fragmentai: kiekvienam kviečiamajam, kuriam nurodyta fragmento data, užpildomas maketas 09_FR(n) (kopijuojamas iš 09_FR(1)).
        /// </summary>
        public void PildykFragmentus()
        {
            int skPildyta = 0;
            LayoutManager layMgr = LayoutManager.Current;
            string sklIdTrumpas = duomenys.GetSklypoIdUzrasas(PagrindiniaiDuomenys.SklypoIdUzrasoTipas.Trumpasis, out _, out _);
            string adre = duomenys.GetAdresoEilute(false, true);
            // Only enabled invitations with a non-empty FragmentoData are filled. The layout
            // number comes from EilesNr, not from the position in the list.
            foreach (Kvietimas kv in kvietimai)
            {
                if (kv.Igalintas && kv.FragmentoData.Length > 0)
                {
                    foreach (Table acTable in GetMaketoLenteles(layMgr, "09_FR", kv.EilesNr, "ZK3_Fragmentas"))
                    {
                        // The MText prefix switches the cell to bold Times New Roman. Each
                        // template table needs at least five rows for cells 0 to 4.
                        acTable.Cells[0, 0].TextString = @"\fTimes New Roman|b1;" + kv.KviestinisAsmuo;
                        acTable.Cells[1, 0].TextString = kv.KviestinioAdresas;
                        acTable.Cells[2, 0].TextString = "Žemės sklypo, " + sklIdTrumpas + ", esančio " + adre + ", plano fragmentas";
                        acTable.Cells[3, 0].TextString = "Sutikimą su fragmentu prašome pateikti iki " + kv.FragmentoData;
                        acTable.Cells[4, 0].TextString = MyCommands.MyActivityDetails.Get1SpecialistoVardasPavarde();
                        // The count is of filled tables, not of invitees: a layout with two
                        // matching tables adds 2.
                        skPildyta++;
                    }
                }
            }
            System.Windows.Forms.MessageBox.Show("Užpildyta fragmentų maketų: " + skPildyta.ToString() + " vnt.", "Maketų užpildymo ataskaita", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Matininko raštai: kiekvienam savininkui užpildomas maketas 01_MR(n) (kopijuojamas iš 01_MR(1)).
        /// </summary>
        public void PildykMatininkoRastus()
        {
            int skPildyta = 0;
            LayoutManager layMgr = LayoutManager.Current;
            string sklIdTrumpas = duomenys.GetSklypoIdUzrasas(PagrindiniaiDuomenys.SklypoIdUzrasoTipas.Trumpasis, out _, out _);
            string adre = duomenys.GetAdresoEilute(false, true);
            // Layouts here are numbered by position in the list (i + 1), not by EilesNr, and each
            // template table needs at least seven rows.
            for (int i = 0; i < savininkai.Count; i++)
            {
                Savininkas savn = savininkai[i];
                savn.FillSutuoktiniai();
                string savininkas = savn.GetPavadinimasVardasPavarde(out string kreipinys1, out string kreipinys2);
                foreach (Table acTable in GetMaketoLenteles(layMgr, "01_MR", i + 1, "ZK3_MatininkoRastas"))
                {
                    acTable.Cells[0, 0].TextString = @"\fTimes New Roman|b1;" + MyCommands.MyActivityDetails.GetVykdytojas();
                    acTable.Cells[1, 0].TextString = MyCommands.MyActivityDetails.GetRekvizitai();
                    acTable.Cells[2, 0].TextString = @"\fTimes New Roman|b1;" + savininkas;
                    acTable.Cells[3, 0].TextString = kreipinys1;
                    acTable.Cells[4, 0].TextString = duomenys.KadastroDuomenuLapoData + ", " + MyCommands.MyActivityDetails.SudarymoVieta;
                    acTable.Cells[5, 0].TextString = "Dėl žemės sklypo, " + sklIdTrumpas + ", esančio " + adre + ", kadastrinių matavimų";
                    acTable.Cells[6, 0].TextString = MyCommands.MyActivityDetails.Get1SpecialistoVardasPavarde();
                    skPildyta++;
                }
            }
            System.Windows.Forms.MessageBox.Show("Užpildyta matininko raštų maketų: " + skPildyta.ToString() + " vnt.", "Maketų užpildymo ataskaita", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Maketo „pavadinimas(nr)“ (kopijuojamo iš „pavadinimas(1)“) lentelės nurodytu stiliumi, atidarytos rašymui.
        /// </summary>
        List<Table> GetMaketoLenteles(LayoutManager layMgr, string maketas, int nr, string lentelesStilius)
        {
            List<Table> lenteles = new List<Table>();
            // For maketas "01_MR" and nr 3, the name is "01_MR(3)".
            string layoutName = maketas + "(" + nr.ToString() + ")";
            ObjectId laid = layMgr.GetLayoutId(layoutName);
            // A missing layout is copied from the "(1)" template only when that template exists.
            // An existing layout is reused, so its matching tables are overwritten. With neither
            // layout present, the method returns an empty list and the caller fills nothing.
            if (!laid.IsValid && layMgr.GetLayoutId(maketas + "(1)").IsValid)
            {
                layMgr.CopyLayout(maketas + "(1)", layoutName);
                laid = layMgr.GetLayoutId(layoutName);
            }
            if (laid.IsValid)
            {
                Layout layout = (Layout)m_acTrans.GetObject(laid, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead);
                foreach (ObjectId sObjId in btr)
                {
                    if (sObjId.ObjectClass.DxfName == "ACAD_TABLE")
                    {
                        Table acTable = (Table)m_acTrans.GetObject(sObjId, OpenMode.ForRead);
                        TableStyle ts = (TableStyle)m_acTrans.GetObject(acTable.TableStyle, OpenMode.ForRead);
                        // Tables are matched by table style name. Each matching table is upgraded
                        // to write mode and stays open in m_acTrans for the caller to edit.
                        if (ts.Name == lentelesStilius)
                        {
                            acTable.UpgradeOpen();
                            lenteles.Add(acTable);
                        }
                    }
                }
            }
            return lenteles;
        }

        /// <summary>
        /// Counterpart of the static overload: it returns the row values in ascending key order,
        /// dropping the keys that the static overload assigns.
        /// </summary>
        IEnumerable<List<string>> Eilutes(ObjectId id, string pavadinimas)
        {
            return id.ReadXrecordDataRows(pavadinimas, m_acTrans).OrderBy(r => r.Key).Select(r => r.Value);
        }

        /// <summary>
        /// Keys are assigned 1, 2, 3 … in the order the rows are enumerated; with no rows, the
        /// dictionary is empty.
        /// </summary>
        static Dictionary<int, List<string>> Eilutes(IEnumerable<List<string>> eilutes)
        {
            Dictionary<int, List<string>> rows = new Dictionary<int, List<string>>();
            foreach (List<string> eilute in eilutes)
                rows.Add(rows.Count + 1, eilute);
            return rows;
        }

        // Sąrašas, kurio eilės numeriai (EilesNr) seka eilės tvarką po kiekvieno pridėjimo, pašalinimo ar perkėlimo.
        static ObservableCollection<T> Sarasas<T>(IEnumerable<T> elementai, Action<T, int> setEilesNr)
        {
            ObservableCollection<T> sarasas = new ObservableCollection<T>(elementai);
            // Every change renumbers the whole list from 1, so after removing the second of three
            // items, the remaining two become 1 and 2.
            sarasas.CollectionChanged += (sender, e) =>
            {
                for (int i = 0; i < sarasas.Count; i++)
                    setEilesNr(sarasas[i], i + 1);
            };
            return sarasas;
        }

        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when there are subscribers, passing the property name that
        /// bound controls should refresh.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion
    }
}
