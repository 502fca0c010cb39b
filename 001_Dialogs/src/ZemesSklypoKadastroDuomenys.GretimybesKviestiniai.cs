/*
 * Models the neighbours recorded at a boundary-marker turning-point block, and the people to
 * invite to boundary marking. RPgretimybe reads the neighbour data and its owner rows from two
 * named xrecords on a block reference. It exposes them for binding with change notification. On
 * Save it writes both back and updates or creates an annotation attribute on the block.
 * Kviestiniai merges owner rows from many points into one Kviestinis per name and code. Each
 * Kviestinis keeps its Gretimybe list and marker ids. From these the code builds the published
 * notice, the per-person invitation phrase and the plot list for the boundary act.
 */
using System;
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PdfSharp.Drawing.Layout;
using Autodesk.AutoCAD.EditorInput;
using ArcShapeFile;
using Autodesk.AutoCAD.Colors;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Markup;
using FileHelpers;
using System.Security.Policy;
using System.Linq;
using System.Xaml;
using ClipperLib;

namespace ZKada
{
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
        public partial class RPgretimybe : INotifyPropertyChanged
        {
            /// <summary>
            /// Notifies only when a different instance is assigned; setting the same object again
            /// raises no PropertyChanged event.
            /// </summary>
            public RPgretimybesDuomenys GretimybesDuomenys
            {
                get
                { return gretimybesDuomenys; }
                set
                {
                    if (gretimybesDuomenys != value)
                    {
                        gretimybesDuomenys = value;
                        NotifyPropertyChanged("GretimybesDuomenys");
                    }
                }
            }
            /// <summary>
            /// Notifies only when the collection reference changes; adding or removing owners is
            /// reported by the collection itself, not through this property.
            /// </summary>
            public ObservableCollection<RPgretimybesSavininkas> GretimybesSavininkai
            {
                get
                { return gretimybesSavininkai; }
                set
                {
                    if (gretimybesSavininkai != value)
                    {
                        gretimybesSavininkai = value;
                        NotifyPropertyChanged("GretimybesSavininkai");
                    }
                }
            }
            /// <summary>
            /// The transaction and block are stored first because both Fill methods read through
            /// m_blkRefID and m_acTrans. The owner collection must exist before
            /// Fill_GretimybesSavininkai adds to it. The renumbering handler is attached after
            /// loading, so the EilesNr values read from the drawing are kept as stored until the
            /// first add, remove or move. The transaction is also used later by Save, so it has to
            /// stay open until then.
            /// </summary>
            public RPgretimybe(Transaction acTrans, BlockReference blkRef, ZemesSklypoKadastroDuomenys zskd)
            {
                m_acTrans = acTrans;
                m_blkRef = blkRef;
                m_blkRefID = m_blkRef.ObjectId;
                m_zskd = zskd;
                Fill_GretimybesDuomenys();
                gretimybesSavininkai = new ObservableCollection<RPgretimybesSavininkas>();
                Fill_GretimybesSavininkai();
                // On Add, Remove or Move every owner is renumbered 1-based in collection order.
                // For example, removing the second of three owners turns the former third into
                // EilesNr 2. Replace and Reset actions do not renumber. Keeping EilesNr unique
                // matters because Write_GretimybesSavininkai uses it as a dictionary key.
                gretimybesSavininkai.CollectionChanged +=
                    (sender, e) =>
                    {
                        if ((e.Action == NotifyCollectionChangedAction.Add) ||
                            (e.Action == NotifyCollectionChangedAction.Remove) ||
                            (e.Action == NotifyCollectionChangedAction.Move))
                        {
                            for (int i = 0; i < gretimybesSavininkai.Count; i++)
                            {
                                gretimybesSavininkai[i].EilesNr = i + 1;
                            }
                        }
                    };
            }
            /// <summary>
            /// Builds the neighbour data from the stored xrecord only when exactly one row is
            /// found. With zero rows or with several, it falls back to the default-initialised
            /// object. In both cases the turning-point number is then taken from the block's NR
            /// attribute text, so any value in the stored row is replaced.
            /// </summary>
            private void Fill_GretimybesDuomenys()
            {
                Dictionary<int, List<string>> dataLists = m_blkRefID.ReadXrecordDataRows("zk3RPgretimybesDuomenys", m_acTrans);
                bool succeeded;
                if (dataLists.Count == 1)
                {
                    // The dictionary holds a single entry here, so the loop just takes that row
                    // whatever its key is.
                    foreach (KeyValuePair<int, List<string>> keyValue in dataLists)
                    {
                        gretimybesDuomenys = new RPgretimybesDuomenys(m_zskd, keyValue.Value);
                    }
                }
                else
                {
                    gretimybesDuomenys = new RPgretimybesDuomenys(m_zskd);
                }
                // The conversion's success flag is written to succeeded and not examined; the
                // number comes from whatever ToMyInteger returns for the attribute text.
                gretimybesDuomenys.RibozenklioPosukioNr = m_blkRef.GetAttributeReference(m_acTrans, "NR", OpenMode.ForRead).TextString.ToMyInteger(out succeeded);
            }
            /// <summary>
            /// Creates one owner per stored row, in the order the dictionary yields them. The
            /// renumbering handler is not attached yet, so each owner keeps the EilesNr filled from
            /// its row.
            /// </summary>
            private void Fill_GretimybesSavininkai()
            {
                Dictionary<int, List<string>> dataRows = m_blkRefID.ReadXrecordDataRows("zk3RPgretimybesSavininkas", m_acTrans);
                foreach (KeyValuePair<int, List<string>> keyValue in dataRows)
                {
                    gretimybesSavininkai.Add(new RPgretimybesSavininkas(keyValue.Value));
                }
            }
            /// <summary>
            /// Writes one row per owner keyed by EilesNr. Dictionary.Add throws ArgumentException
            /// if two owners share a number, so the numbers must be unique; after construction the
            /// CollectionChanged handler keeps them 1..Count. An empty collection produces an empty
            /// dictionary.
            /// </summary>
            private void Write_GretimybesSavininkai()
            {
                Dictionary<int, List<string>> dataLists = new Dictionary<int, List<string>>();
                foreach (RPgretimybesSavininkas gretSav in gretimybesSavininkai)
                {
                    dataLists.Add(gretSav.EilesNr, gretSav.ToDataList());
                }
                m_blkRefID.WriteXrecordDataRows("zk3RPgretimybesSavininkas", dataLists, m_acTrans);
            }
            /// <summary>
            /// Stores the neighbour data as a single row with key 1, which matches the reader that
            /// accepts exactly one row. It then sets the annotation attribute text from the
            /// cadastral number, else the remark, else an empty string. If the block has no
            /// annotation attribute yet, a new one is created.
            /// </summary>
            private void Write_GretimybesDuomenys()
            {
                Dictionary<int, List<string>> dataRows = new Dictionary<int, List<string>>();
                dataRows.Add(1, gretimybesDuomenys.ToDataList());
                m_blkRefID.WriteXrecordDataRows("zk3RPgretimybesDuomenys", dataRows, m_acTrans);
                // The annotation attribute is opened for write because its text changes. NR is
                // only read, to copy height and text style when a new annotation has to be
                // created.
                AttributeReference attDescr = m_blkRef.GetAttributeReference(m_acTrans, "GRETIMYBES_ANOTACIJA", OpenMode.ForWrite);
                AttributeReference attNr = m_blkRef.GetAttributeReference(m_acTrans, "NR", OpenMode.ForRead);
                // Choice of text: if KadastroNr is empty and Pastaba holds a remark, the remark is
                // shown; if both are empty the attribute is cleared. Both strings must be
                // non-null, since their Length is read.
                if (attDescr != null)
                {
                    if (gretimybesDuomenys.KadastroNr.Length > 0)
                    {
                        attDescr.TextString = gretimybesDuomenys.KadastroNr;
                    }
                    else if (gretimybesDuomenys.Pastaba.Length > 0)
                    {
                        attDescr.TextString = gretimybesDuomenys.Pastaba;
                    }
                    else
                    {
                        attDescr.TextString = "";
                    }
                }
                else
                {
                    // Sizes and places the new attribute from the block's X scale and the NR
                    // attribute. With scale 2 it sits at the block position plus (4, 10, 0), and
                    // its height is 0.8 times the NR height. Its colour comes from the environment
                    // settings row for the plot data points.
                    double blRefScale = m_blkRef.ScaleFactors.X;
                    AttributeReference attRef = new AttributeReference();
                    attRef.SetDatabaseDefaults();
                    attRef.Tag = "GRETIMYBES_ANOTACIJA";
                    attRef.Invisible = false;
                    attRef.Height = attNr.Height * 0.8;
                    attRef.WidthFactor = 0.8;
                    attRef.TextStyleId = attNr.TextStyleId;
                    attRef.ColorIndex = MyCommands.DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Sklypu_duomenu_taskai].EntityColor;
                    attRef.Linetype = "ByBlock";
                    attRef.LineWeight = LineWeight.ByBlock;
                    // attNr is dereferenced here and above, so this branch relies on the block
                    // having an NR attribute.
                    attRef.Position = m_blkRef.Position.Add(new Vector3d(blRefScale * 2, blRefScale * 5, 0));
                    if (gretimybesDuomenys.KadastroNr.Length > 0)
                    {
                        attRef.TextString = gretimybesDuomenys.KadastroNr;
                    }
                    else if (gretimybesDuomenys.Pastaba.Length > 0)
                    {
                        attRef.TextString = gretimybesDuomenys.Pastaba;
                    }
                    else
                    {
                        attRef.TextString = "";
                    }
                    // The attribute has to be both appended to the block reference and registered
                    // with the transaction. Only then does it become a database-resident object
                    // that is committed together with the transaction.
                    m_blkRef.AttributeCollection.AppendAttribute(attRef);
                    m_acTrans.AddNewlyCreatedDBObject(attRef, true);
                }
            }
            /// <summary>
            /// Writes the neighbour data (and its annotation) first, then the owner rows. Both go
            /// through the transaction given to the constructor, so Save must run before that
            /// transaction is committed or disposed.
            /// </summary>
            public void Save()
            {
                Write_GretimybesDuomenys();
                Write_GretimybesSavininkai();
            }
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged for the given name when there is at least one subscriber.
            /// </summary>
            public void NotifyPropertyChanged(string propName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propName));
                }
            }
            /// <summary>
            /// Holds the neighbour data at one turning point: the marker number, cadastral number,
            /// remark and address. It also holds the lists of values offered for choosing the
            /// remark, cadastral number and address.
            /// </summary>
            public class RPgretimybesDuomenys : INotifyPropertyChanged
            {
                private int ribozenklioPosukioNr;
                private string kadastroNr;
                private string pastaba;
                private string adresas;
                public int RibozenklioPosukioNr
                {
                    get
                    { return ribozenklioPosukioNr; }
                    set
                    {
                        if (ribozenklioPosukioNr != value)
                        {
                            ribozenklioPosukioNr = value;
                            NotifyPropertyChanged("RibozenklioPosukioNr");
                        }
                    }
                }
                public string KadastroNr
                {
                    get
                    { return kadastroNr; }
                    set
                    {
                        if (kadastroNr != value)
                        {
                            kadastroNr = value;
                            NotifyPropertyChanged("KadastroNr");
                        }
                    }
                }
                public string Pastaba
                {
                    get
                    { return pastaba; }
                    set
                    {
                        if (pastaba != value)
                        {
                            pastaba = value;
                            NotifyPropertyChanged("Pastaba");
                        }
                    }
                }
                public string Adresas
                {
                    get
                    { return adresas; }
                    set
                    {
                        if (adresas != value)
                        {
                            adresas = value;
                            NotifyPropertyChanged("Adresas");
                        }
                    }
                }
                public List<string> GalimosPastabos { get; private set; }
                public List<string> GalimiKadastroNr { get; private set; }
                public List<string> GalimiAdresai { get; private set; }
                /// <summary>
                /// Used when the block has no single stored row. Properties are initialised through
                /// the data-set mapping before the candidate lists are built.
                /// </summary>
                public RPgretimybesDuomenys(ZemesSklypoKadastroDuomenys zskd)
                {
                    this.InitializePublicPropreties(typeof(RPgretimybesDuomenys), this, MyCommands.DataSet.RPgretimybesDuomenysPropertiesMapping);
                    SetGalimosReiksmes(zskd);
                }
                /// <summary>
                /// Fills the properties from one stored row using the same mapping that ToDataList
                /// uses to write them.
                /// </summary>
                public RPgretimybesDuomenys(ZemesSklypoKadastroDuomenys zskd, List<string> duomenys)
                {
                    this.FillPublicPropreties(typeof(RPgretimybesDuomenys), this, MyCommands.DataSet.RPgretimybesDuomenysPropertiesMapping, duomenys);
                    SetGalimosReiksmes(zskd);
                }
                /// <summary>
                /// Both the cadastral number and the address lists start with an empty string, so
                /// clearing the choice is always possible. The cadastral candidate is the first 10
                /// characters of the plot's own number, added only when that number has at least 10
                /// characters; for a 14-character number its first 10 characters are offered. The
                /// address candidate is added only if the address line is non-empty.
                /// </summary>
                private void SetGalimosReiksmes(ZemesSklypoKadastroDuomenys zskd)
                {
                    GalimosPastabos = MyCommands.DataSet.GalimosGretimybesPastabos;
                    GalimiKadastroNr = new List<string>() { "" };
                    if (zskd.Duomenys.KadastroNr.Length >= 10)
                    {
                        GalimiKadastroNr.Add(zskd.Duomenys.KadastroNr.Substring(0, 10));
                    }
                    GalimiAdresai = new List<string>() { "" };
                    string adreso = zskd.duomenys.GetAdresoEilute(false, true);
                    if (adreso.Length > 0)
                    {
                        GalimiAdresai.Add(adreso);
                    }
                }
                /// <summary>
                /// Returns the property values in the order given by the mapping;
                /// Write_GretimybesDuomenys stores this list as row 1.
                /// </summary>
                public List<string> ToDataList()
                {
                    return this.GetPublicPropertiesValuesList(typeof(RPgretimybesDuomenys), this, MyCommands.DataSet.RPgretimybesDuomenysPropertiesMapping);
                }

                public event PropertyChangedEventHandler PropertyChanged;
                public void NotifyPropertyChanged(string propName)
                {
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(propName));
                    }
                }
            }
            /// <summary>
            /// One owner row of a neighbouring plot as edited in the list. EilesNr is its 1-based
            /// position, and Atstovauja is an integer choice from GalimiKviestinisAtstovauja.
            /// </summary>
            public class RPgretimybesSavininkas
            {
                private int eilesNr;
                private bool igalintas;
                private string pavadinimas;
                private string kodasArbaGimimoData;
                private string adresas;
                private string kitaInformacija;
                private int atstovauja;
                public int EilesNr
                {
                    get
                    { return eilesNr; }
                    set
                    {
                        if (eilesNr != value)
                        {
                            eilesNr = value;
                            NotifyPropertyChanged("EilesNr");
                        }
                    }
                }
                public bool Igalintas
                {
                    get
                    { return igalintas; }
                    set
                    {
                        if (igalintas != value)
                        {
                            igalintas = value;
                            NotifyPropertyChanged("Igalintas");
                        }
                    }
                }
                public string Pavadinimas
                {
                    get
                    { return pavadinimas; }
                    set
                    {
                        if (pavadinimas != value)
                        {
                            pavadinimas = value;
                            NotifyPropertyChanged("Pavadinimas");
                        }
                    }
                }
                public string KodasArbaGimimoData
                {
                    get
                    { return kodasArbaGimimoData; }
                    set
                    {
                        if (kodasArbaGimimoData != value)
                        {
                            kodasArbaGimimoData = value;
                            NotifyPropertyChanged("KodasArbaGimimoData");
                        }
                    }
                }
                public string Adresas
                {
                    get
                    { return adresas; }
                    set
                    {
                        if (adresas != value)
                        {
                            adresas = value;
                            NotifyPropertyChanged("Adresas");
                        }
                    }
                }
                public string KitaInformacija
                {
                    get
                    { return kitaInformacija; }
                    set
                    {
                        if (kitaInformacija != value)
                        {
                            kitaInformacija = value;
                            NotifyPropertyChanged("KitaInformacija");
                        }
                    }
                }
                public int Atstovauja
                {
                    get
                    { return atstovauja; }
                    set
                    {
                        if (atstovauja != value)
                        {
                            atstovauja = value;
                            NotifyPropertyChanged("Atstovauja");
                        }
                    }
                }
                /// <summary>
                /// Read-only after construction; each constructor assigns the representation
                /// choices, and the last one takes them from its caller.
                /// </summary>
                public List<ZKadaDataSet.KviestinisAtstovauja_Row> GalimiKviestinisAtstovauja { get; }

                /// <summary>
                /// Used for a new blank owner. Atstovauja 1 and Igalintas true are written to the
                /// fields directly, after the mapping-based initialisation, so they override it
                /// without raising change events.
                /// </summary>
                public RPgretimybesSavininkas()
                {
                    this.InitializePublicPropreties(typeof(RPgretimybesSavininkas), this, MyCommands.DataSet.RPgretimybesSavininkasPropertiesMapping);
                    GalimiKviestinisAtstovauja = MyCommands.DataSet.KviestinisAtstovauja;
                    atstovauja = 1;
                    igalintas = true;
                }
                /// <summary>
                /// Restores an owner from a stored row. The defaults for Atstovauja and Igalintas
                /// are not applied, so their values come from the row.
                /// </summary>
                public RPgretimybesSavininkas(List<string> duomenys)
                {
                    this.FillPublicPropreties(typeof(RPgretimybesSavininkas), this, MyCommands.DataSet.RPgretimybesSavininkasPropertiesMapping, duomenys);
                    GalimiKviestinisAtstovauja = MyCommands.DataSet.KviestinisAtstovauja;
                }
                /// <summary>
                /// EilesNr starts at 0. It gets its position only when the owner is added to a
                /// collection carrying the renumbering handler.
                /// </summary>
                public RPgretimybesSavininkas(string pavad, string kodGimData)
                {
                    eilesNr = 0;
                    pavadinimas = pavad;
                    kodasArbaGimimoData = kodGimData;
                    adresas = "";
                    kitaInformacija = "";
                    GalimiKviestinisAtstovauja = MyCommands.DataSet.KviestinisAtstovauja;
                    atstovauja = 1;
                    igalintas = true;
                }
                /// <summary>
                /// Same as the two-string constructor, but the address, other information,
                /// representation choices and Atstovauja come from the caller.
                /// </summary>
                public RPgretimybesSavininkas(string pavad, string kodGimData, string adre, string kitaInfo, List<ZKadaDataSet.KviestinisAtstovauja_Row> galimiKviestAtstov, int atstov)
                {
                    eilesNr = 0;
                    pavadinimas = pavad;
                    kodasArbaGimimoData = kodGimData;
                    adresas = adre;
                    kitaInformacija = kitaInfo;
                    GalimiKviestinisAtstovauja = galimiKviestAtstov;
                    atstovauja = atstov;
                    igalintas = true;
                }
                /// <summary>
                /// Produces the row written under the owner's EilesNr. Kviestiniai.AddKviestinis
                /// receives such lists, and the Kviestinis constructor reads them through the same
                /// mapping.
                /// </summary>
                public List<string> ToDataList()
                {
                    return this.GetPublicPropertiesValuesList(typeof(RPgretimybesSavininkas), this, MyCommands.DataSet.RPgretimybesSavininkasPropertiesMapping);
                }

                public event PropertyChangedEventHandler PropertyChanged;
                public void NotifyPropertyChanged(string propName)
                {
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(propName));
                    }
                }
            }
        }
        /// <summary>
        /// Plain value holder for a turning point's number, cadastral number and remark. YraMaxNr
        /// is a flag set by whoever constructs it.
        /// </summary>
        public struct RibozenklioPosukioGretimybesDuomenys
        {
            public int Nr { get; set; }
            public string KadastroNr { get; set; }
            public string Pastaba { get; set; }
            public bool YraMaxNr { get; set; }
            public RibozenklioPosukioGretimybesDuomenys(int nr, string kadastroNr, string pastaba, bool yraMaxNr)
            {
                Nr = nr;
                KadastroNr = kadastroNr;
                Pastaba = pastaba;
                YraMaxNr = yraMaxNr;
            }

        }
        /// <summary>
        /// Collects invited persons across turning points, keyed by Kviestinis.ID, so the same
        /// person met at several points becomes one entry.
        /// </summary>
        public class Kviestiniai
        {
            public Dictionary<string, Kviestinis> KviestiniaiAsmenys
            { get; set; }
            public Kviestiniai()
            {
                KviestiniaiAsmenys = new Dictionary<string, Kviestinis>();
            }
            /// <summary>
            /// A temporary Kviestinis is built from the row to get its ID. If that ID already
            /// exists, the neighbour is appended to the existing entry. The address is filled only
            /// when the stored one is empty and the new one is not, and the marker id is added only
            /// if not already present. Example: one person found at markers A and B ends with two
            /// neighbours and two ids. Adding twice for the same marker gives two neighbours and
            /// one id.
            /// </summary>
            public void AddKviestinis(string kadastroNr, string pastaba, string adresas, List<string> kviestinioDuomenys, ObjectId RbzPosId)
            {
                Kviestinis kviestinis = new Kviestinis(kviestinioDuomenys);
                if (KviestiniaiAsmenys.ContainsKey(kviestinis.ID))
                {
                    KviestiniaiAsmenys[kviestinis.ID].Gretimybes.Add(new Kviestinis.Gretimybe(kadastroNr, pastaba, adresas));
                    if (KviestiniaiAsmenys[kviestinis.ID].Adresas.Length == 0 && kviestinis.Adresas.Length > 0)
                    {
                        KviestiniaiAsmenys[kviestinis.ID].Adresas = kviestinis.Adresas;
                    }
                    if (!KviestiniaiAsmenys[kviestinis.ID].RibPosIdColl.Contains(RbzPosId))
                    {
                        KviestiniaiAsmenys[kviestinis.ID].RibPosIdColl.Add(RbzPosId);
                    }
                }
                else
                {
                    kviestinis.Gretimybes.Add(new Kviestinis.Gretimybe(kadastroNr, pastaba, adresas));
                    kviestinis.RibPosIdColl.Add(RbzPosId);
                    KviestiniaiAsmenys.Add(kviestinis.ID, kviestinis);
                }
            }
            /// <summary>
            /// Builds the public notice text addressed to persons with an empty address only;
            /// persons with an address are skipped, and so are their plots. Returns an empty string
            /// when no such person exists. Plot numbers and neighbour addresses are deduplicated
            /// across all listed persons and kept in first-seen order.
            /// </summary>
            public string GetSkelbimas(PagrindiniaiDuomenys duomenys)
            {
                string zinute = "";
                int asmenuSk = 0;
                string Asmenys = "";
                List<string> sklypuNr = new List<string>();
                List<string> adresai = new List<string>();
                if (KviestiniaiAsmenys.Count > 0)
                {
                    foreach (Kviestinis kviest in KviestiniaiAsmenys.Values)
                    {
                        if (kviest.Adresas.Length == 0)
                        {
                            asmenuSk = asmenuSk + 1;
                            string tempAsmuo = kviest.Pavadinimas;
                            // Names whose code is not numeric are shortened with ToInicialai; a
                            // name with a numeric code stays in full.
                            if (!kviest.KodasArbaGimimoData.IsNumeric())
                            {
                                tempAsmuo = tempAsmuo.ToInicialai();
                            }
                            // If the other information contains "miręs", the text addresses the
                            // person's heirs instead.
                            if (kviest.KitaInformacija.Contains("miręs"))
                            {
                                tempAsmuo = tempAsmuo + " paveldėtojus";
                            }
                            if (asmenuSk == 1)
                            {
                                Asmenys = tempAsmuo;
                            }
                            else
                            {
                                Asmenys = Asmenys + ", " + tempAsmuo;
                            }
                            foreach (Kviestinis.Gretimybe gret in kviest.Gretimybes)
                            {
                                if (gret.KadastroNr.Length > 0)
                                {
                                    if (!sklypuNr.Contains(gret.KadastroNr) && gret.KadastroNr.Length > 0)
                                    {
                                        sklypuNr.Add(gret.KadastroNr);
                                    }

                                }
                                if (gret.Adresas.Length > 0)
                                {
                                    if (!adresai.Contains(gret.Adresas) && gret.Adresas.Length > 0)
                                    {
                                        adresai.Add(gret.Adresas);
                                    }
                                }

                            }
                        }
                    }
                }
                // Singular or plural wording follows the counts. Example: plots A and B with one
                // address X give "žemės sklypų (kadastro Nr. A, B), esančio X". If no plot numbers
                // were collected, the parentheses stay empty.
                if (asmenuSk > 0)
                {
                    if (sklypuNr.Count > 1) { zinute = "Informuojame žemės sklypų (kadastro Nr. "; }
                    else { zinute = "Informuojame žemės sklypo (kadastro Nr. "; }
                    for (int i = 0; i < sklypuNr.Count; i++)
                    {
                        if (i == 0)
                        {
                            zinute = zinute + sklypuNr[i];
                        }
                        else
                        {
                            zinute = zinute + ", " + sklypuNr[i];
                        }
                    }
                    zinute = zinute + ")";
                    if (adresai.Count > 1) { zinute = zinute + ", esančių "; }
                    else { zinute = zinute + ", esančio "; }
                    for (int i = 0; i < adresai.Count; i++)
                    {
                        if (i == 0)
                        {
                            zinute = zinute + adresai[i];
                        }
                        else
                        {
                            zinute = zinute + ", " + adresai[i];
                        }
                    }
                    if (asmenuSk == 1) { zinute = zinute + " savininką "; }
                    else { zinute = zinute + " savininkus "; }
                    zinute = zinute + Asmenys + ", kad";
                    // Company name and specialist details come from MyCommands.MyActivityDetails;
                    // Specialistai must contain at least one entry, or the index [0] throws.
                    if (MyCommands.MyActivityDetails.YraImone)
                    {
                        zinute = zinute + " " + MyCommands.MyActivityDetails.PavadinimasKilmininkas;
                    }
                    zinute = zinute + " " + MyCommands.MyActivityDetails.Specialistai[0].Pareigos
                        + " " + MyCommands.MyActivityDetails.Specialistai[0].VardasPavarde + " "
                        + "(kvalifikacijos pažymėjimo Nr. " + MyCommands.MyActivityDetails.Specialistai[0].KvalPazNr + ") "
                        + duomenys.RibuPazenklinimoAktoData + " 10:30 val. vykdys žemės sklypo (";
                    // When the plot's cadastral number ends in "0000", its project number is
                    // quoted instead. The marking date comes from RibuPazenklinimoAktoData, and
                    // the time in the text is fixed at 10:30.
                    if (duomenys.KadastroNr.EndsWith("0000"))
                    {
                        zinute = zinute + "projektinis Nr. " + duomenys.ProjektinisNr;
                    }
                    else
                    {
                        zinute = zinute + "kadastro Nr. " + duomenys.KadastroNr;
                    }
                    zinute = zinute + "), esančio " + duomenys.GetAdresoEilute(false, true) + ", ribų ženklinimo darbus.";
                    // The contact is the company name when YraImone is set, otherwise the first
                    // specialist's position and name, followed by address, e-mail and phone.
                    zinute = zinute + " Prireikus išsamesnės informacijos prašom kreiptis į ";
                    if (MyCommands.MyActivityDetails.YraImone)
                    {
                        zinute = zinute + MyCommands.MyActivityDetails.Pavadinimas;
                    }
                    else
                    {
                        zinute = zinute + MyCommands.MyActivityDetails.Specialistai[0].Pareigos + " "
                        + MyCommands.MyActivityDetails.Specialistai[0].VardasPavarde;
                    }
                    zinute = zinute + " adresu "
                        + MyCommands.MyActivityDetails.Adresas + ", el. paštu "
                        + MyCommands.MyActivityDetails.ElPastas + " arba telefonu "
                        + MyCommands.MyActivityDetails.Telefonas + ".";
                }
                return zinute;
            }

            /// <summary>
            /// One invited person built from an owner row, with the neighbours and marker block ids
            /// where they appear. Equality and hashing use Pavadinimas and KodasArbaGimimoData,
            /// while ID is their concatenation.
            /// </summary>
            public class Kviestinis : IEquatable<Kviestinis>
            {
                public string ID { get; set; }
                public string Pavadinimas { get; set; }
                public string KodasArbaGimimoData { get; set; }
                public string Adresas { get; set; }
                public string KitaInformacija { get; set; }
                public int Atstovauja { get; set; }
                public List<Gretimybe> Gretimybes { get; set; }
                public ObjectIdCollection RibPosIdColl { get; set; }
                /// <summary>
                /// Fills from the owner-row mapping, then creates the empty lists. ID is assigned
                /// after filling, so it always equals Pavadinimas followed by KodasArbaGimimoData.
                /// </summary>
                public Kviestinis(List<string> kviestinioDuomenys)
                {
                    this.FillPublicPropreties(typeof(Kviestinis), this, MyCommands.DataSet.RPgretimybesSavininkasPropertiesMapping, kviestinioDuomenys);
                    Gretimybes = new List<Gretimybe>();
                    ID = Pavadinimas + KodasArbaGimimoData;
                    RibPosIdColl = new ObjectIdCollection();
                }
                /// <summary>
                /// Splits the neighbours into formed and unformed ones and builds the invitation
                /// phrase. Atstovauja 1 or 2 lists formed plots first, then unformed land in
                /// parentheses, then the representative title from KviestinisAtstovauja[0] or [1].
                /// Atstovauja 3 names the gardening society chairman. Any other value returns just
                /// "Kviečiame Jus, ".
                /// </summary>
                public string GetKvieciameJus()
                {
                    List<Gretimybe> suformuotaGretimybe = new List<Gretimybe>();
                    List<Gretimybe> nesuformuotaGretimybe = new List<Gretimybe>();

                    foreach (Kviestinis.Gretimybe gret in Gretimybes)
                    {
                        if (gret.Suformuota)
                        {
                            suformuotaGretimybe.Add(gret);
                        }
                        else
                        {
                            nesuformuotaGretimybe.Add(gret);
                        }
                    }
                    string kviesimeAtstovauti = "Kviečiame Jus, ";
                    if (Atstovauja == 1 || Atstovauja == 2)
                    {
                        // Separators: with formed [A, B] and no unformed, the text is "žemės
                        // sklypo/sklypų, A; B, ". With formed [A] and unformed [C], it is "žemės
                        // sklypo, A; " followed by the unformed clause "(C), ".
                        if (suformuotaGretimybe.Count > 0)
                        {
                            if (suformuotaGretimybe.Count == 1) { kviesimeAtstovauti = kviesimeAtstovauti + "žemės sklypo, "; }
                            else { kviesimeAtstovauti = kviesimeAtstovauti + "žemės sklypų, "; }
                            for (int i = 0; i < suformuotaGretimybe.Count; i++)
                            {
                                kviesimeAtstovauti = kviesimeAtstovauti + suformuotaGretimybe[i].TekstasKvietime;
                                if (i < suformuotaGretimybe.Count - 1)
                                {
                                    kviesimeAtstovauti = kviesimeAtstovauti + "; ";
                                }
                                else
                                {
                                    if (nesuformuotaGretimybe.Count > 0)
                                    {
                                        kviesimeAtstovauti = kviesimeAtstovauti + "; ";
                                    }
                                    else
                                    {
                                        kviesimeAtstovauti = kviesimeAtstovauti + ", ";
                                    }
                                }
                            }
                        }
                        // With no formed and no unformed neighbours, the phrase goes straight from
                        // "Kviečiame Jus, " to the representative title.
                        if (nesuformuotaGretimybe.Count > 0)
                        {
                            if (nesuformuotaGretimybe.Count == 1) { kviesimeAtstovauti = kviesimeAtstovauti + "valstybinės arba savivaldybės žemės, pagal teritorijų planavimo dokumentą arba žemės valdos projektą nesuformuotos atskiru žemės sklypu ("; }
                            else { kviesimeAtstovauti = kviesimeAtstovauti + "valstybinės arba savivaldybės žemės, pagal teritorijų planavimo dokumentą arba žemės valdos projektą nesuformuotos atskirais žemės sklypais ("; }
                            for (int i = 0; i < nesuformuotaGretimybe.Count; i++)
                            {
                                kviesimeAtstovauti = kviesimeAtstovauti + nesuformuotaGretimybe[i].TekstasKvietime;
                                if (i < nesuformuotaGretimybe.Count - 1)
                                {
                                    kviesimeAtstovauti = kviesimeAtstovauti + "; ";
                                }
                                else
                                {
                                    kviesimeAtstovauti = kviesimeAtstovauti + "), ";
                                }
                            }
                        }
                        string atstovasPavadinimas;
                        if (Atstovauja == 1)
                        {
                            atstovasPavadinimas = MyCommands.DataSet.KviestinisAtstovauja[0].PAVADINIMAS;
                        }
                        else
                        {
                            atstovasPavadinimas = MyCommands.DataSet.KviestinisAtstovauja[1].PAVADINIMAS;
                        }
                        kviesimeAtstovauti = kviesimeAtstovauti + atstovasPavadinimas + " dalyvauti ženklinant žemės sklypo, ";
                    }
                    else if (Atstovauja == 3)
                    {
                        kviesimeAtstovauti = kviesimeAtstovauti + "sodininkų bendrijos pirmininką dalyvauti ženklinant žemės sklypo, ";
                    }
                    return kviesimeAtstovauti;
                }
                /// <summary>
                /// Joins the non-empty SklypoNrRibuAkte values with ", ". Unformed neighbours have
                /// an empty value and are left out; if no neighbour has one, the result is an empty
                /// string.
                /// </summary>
                public string GetSklypuNrRibuAkte()
                {
                    string sklypuNrIrRiba = "";
                    int gretSk = 0;
                    foreach (Gretimybe gretimybe in Gretimybes)
                    {
                        if (gretimybe.SklypoNrRibuAkte.Length > 0)
                        {
                            gretSk += 1;
                            if (gretSk == 1)
                            {
                                sklypuNrIrRiba = gretimybe.SklypoNrRibuAkte;
                            }
                            else
                            {
                                sklypuNrIrRiba = sklypuNrIrRiba + ", " + gretimybe.SklypoNrRibuAkte;
                            }
                        }
                    }
                    return sklypuNrIrRiba;
                }
                /// <summary>
                /// A non-Kviestinis object becomes null after the cast, and Equals(Kviestinis)
                /// returns false for it.
                /// </summary>
                public override bool Equals(object obj)
                {
                    return Equals(obj as Kviestinis);
                }
                /// <summary>
                /// other != null goes through operator !=, which calls
                /// EqualityComparer&lt;Kviestinis&gt;.Default.Equals. That comparer settles null
                /// cases before calling Equals, so there is no recursion.
                /// </summary>
                public bool Equals(Kviestinis other)
                {
                    return other != null &&
                           Pavadinimas == other.Pavadinimas &&
                           KodasArbaGimimoData == other.KodasArbaGimimoData;
                }
                /// <summary>
                /// Combines the two compared strings; EqualityComparer&lt;string&gt;.Default gives
                /// 0 for null. The multiplications may overflow, which wraps silently in the
                /// default unchecked context.
                /// </summary>
                public override int GetHashCode()
                {
                    var hashCode = 109469021;
                    hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Pavadinimas);
                    hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(KodasArbaGimimoData);
                    return hashCode;
                }

                /// <summary>
                /// EqualityComparer&lt;Kviestinis&gt;.Default treats two nulls as equal and one
                /// null as unequal, and otherwise calls Equals(Kviestinis).
                /// </summary>
                public static bool operator ==(Kviestinis left, Kviestinis right)
                {
                    return EqualityComparer<Kviestinis>.Default.Equals(left, right);
                }

                public static bool operator !=(Kviestinis left, Kviestinis right)
                {
                    return !(left == right);
                }

                /// <summary>
                /// One neighbour of a person as it appears in the invitation and the boundary act.
                /// Suformuota tells whether the neighbour is a formed plot; it is true for a
                /// cadastral number or a project number, false otherwise.
                /// </summary>
                public class Gretimybe
                {
                    public string SklypoNrRibuAkte { get; set; }
                    public string TekstasKvietime { get; set; }
                    public bool Suformuota { get; }
                    public string KadastroNr { get; }
                    public string Adresas { get; }
                    /// <summary>
                    /// Three cases. A non-empty cadastral number is used directly. A remark
                    /// starting with "Projektinis Nr. " gives its 16-character prefix removed, so
                    /// "Projektinis Nr. 12" yields act number "12" and text "projektinis Nr. 12".
                    /// Any other remark becomes the text only, with an empty act number. In every
                    /// case a non-empty address is appended after ", esančio ". All three arguments
                    /// must be non-null, since Length or StartsWith is called on them.
                    /// </summary>
                    public Gretimybe(string kadastroNr, string pastaba, string adresas)
                    {
                        KadastroNr = kadastroNr;
                        Adresas = adresas;
                        SklypoNrRibuAkte = "";
                        TekstasKvietime = "";
                        if (kadastroNr.Length > 0)
                        {
                            SklypoNrRibuAkte = kadastroNr;
                            Suformuota = true;
                            TekstasKvietime = "kadastro Nr. " + kadastroNr;
                            if (adresas.Length > 0)
                            {
                                TekstasKvietime = TekstasKvietime + ", esančio " + adresas;
                            }
                        }
                        else
                        {
                            if (pastaba.StartsWith("Projektinis Nr. "))
                            {
                                SklypoNrRibuAkte = pastaba.Substring(16);
                                Suformuota = true;
                                TekstasKvietime = char.ToLower(pastaba[0]) + pastaba.Substring(1);
                                if (adresas.Length > 0)
                                {
                                    TekstasKvietime = TekstasKvietime + ", esančio " + adresas;
                                }
                            }
                            else
                            {
                                TekstasKvietime = pastaba;
                                if (adresas.Length > 0)
                                {
                                    TekstasKvietime = TekstasKvietime + ", esančio " + adresas;
                                }
                                Suformuota = false;
                            }
                        }
                    }
                }
            }
        }
        public partial class Kvietimas : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing fields for one invitation row; the properties below raise PropertyChanged
            /// only when the value actually changes.
            /// </summary>
            private int eilesNr;
            private bool igalintas;
            private bool siunciamaEPastu;
            private string kviestinisAsmuo;
            private string kodasArbaGimimoData;
            private string kviestinioAdresas;
            private string tekstasKvieciameJus;
            private string sklypuNrRibuAkte;
            private string zenklinimoData;
            private string zenklinimoLaikas;
            private string kvietimoData;
            private string fragmentoData;
            private bool nepasirase;
            /// <summary>
            /// 1-based position of the invitation row.
            /// </summary>
            public int EilesNr
            {
                get
                { return eilesNr; }
                set
                {
                    if (eilesNr != value)
                    {
                        eilesNr = value;
                        NotifyPropertyChanged("EilesNr");
                    }
                }
            }
            /// <summary>
            /// Whether this invitation is switched on.
            /// </summary>
            public bool Igalintas
            {
                get
                { return igalintas; }
                set
                {
                    if (igalintas != value)
                    {
                        igalintas = value;
                        NotifyPropertyChanged("Igalintas");
                    }
                }
            }
            /// <summary>
            /// Whether this invitation is sent by e-mail; like the other setters, it notifies only
            /// on an actual change.
            /// </summary>
            public bool SiunciamaEPastu
            {
                get
                { return siunciamaEPastu; }
                set
                {
                    if (siunciamaEPastu != value)
                    {
                        siunciamaEPastu = value;
                        NotifyPropertyChanged("SiunciamaEPastu");
                    }
                }
            }
        }
    }
}
