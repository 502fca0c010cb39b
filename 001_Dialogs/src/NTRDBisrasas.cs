/*
 * Parses a register extract PDF into typed records. The constructor opens the file with PdfSharp
 * in import mode and turns it into an ordered list of text fragments. It then walks that list once
 * with a single index `i`. After the header fragment appears, it reads values that follow label
 * fragments. At numbered section markers it hands the same list and the index, by `ref`, to nested
 * section parsers (land, buildings, owners, trustees, rights). Each parser advances `i` past its
 * section, and the outer loop resumes from there. `GetSavininkai` then filters the parsed owners
 * by an item's unique number.
 */
#nullable disable
using FileHelpers;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using static MyConstants;
using static ZKada.MyCommands;

namespace ZKada
{
    /// <summary>
    /// Holds the parsed extract. All properties are get-only and are assigned only by the
    /// constructor, so an instance never changes after parsing.
    /// </summary>
    public class NTRDBisrasas
    {
        public string RegistroNumeris { get; }
        public string RegistroGavimoData { get; }
        /// <summary>
        /// Stays at the enum default 0, which is not a declared `RegTipas` member, when no
        /// "Registro tipas:" label is seen or its value matches none of the three known texts.
        /// </summary>
        public RegTipas RegistroTipas { get; }
        public string AdresoEilute { get; }
        public Adresas AdresasDalimis { get; }
        public ZemesSklypas ZemesDuomenys { get; }
        public bool yraZemesDuomenys { get; }
        public Statiniai StatiniuDuomenys { get; }    
        public bool yraStatiniuDuomenys { get; }
        /// <summary>
        /// Left null when no "4.1." marker is found. `GetSavininkai` dereferences it, so it needs
        /// this section to have been parsed.
        /// </summary>
        public Savininkai SavininkuDuomenys { get; }
        public Patiketiniai PatiketiniuDuomenys { get; }
        public Servitutai ServitutuDuomenys { get; }

        public NTRDBisrasas(string pdfFile)
        {
            // The fragments come back in document order. Every parser below depends on that order,
            // because each value is taken from the fragment right after its label.
            List<string> pdftexts = PdfManager.ExtractPDFTexts(PdfReader.Open(pdfFile, PdfDocumentOpenMode.Import));
            // One flag per field or section, so each one is parsed at most once even if its label
            // repeats. The local `yraStatiniuDuomenys` hides the property of the same name, which
            // is why the property is set through `this.`.
            bool yraAntrastes = false, yraRegistroNr = false, yraRegTipo = false, yraAdresoEilutes = false, yraZemesSklypoDuomenys = false, yraStatiniuDuomenys = false, yraSavininkuDuomenys = false, yraPatiketiniuDuomenys = false, yraServitutuDuomenys = false;
            int i;

            // Besides the loop's own increment, `i` is moved forward inside the body and by the
            // section parsers. The increment then steps past whatever fragment the body or a
            // parser stopped on.
            for (i = 0; i < pdftexts.Count; i++)
            {
                string dtext = pdftexts[i];

                if (!yraAntrastes && dtext.StartsWith("NEKILNOJAMOJO TURTO REGISTRO DUOMENŲ BAZĖS IŠRAŠAS"))
                {
                    yraAntrastes = true;
                    // Skips to the fragment after the header and keeps its first 10 characters;
                    // that fragment must be at least 10 characters long or `Substring` throws.
                    // `dtext` still holds the header, and the loop increment later skips the
                    // consumed fragment.
                    i++;
                    RegistroGavimoData = pdftexts[i].Substring(0, 10);
                }

                // Fragments before the header are ignored entirely.
                if (yraAntrastes)
                {
                    // Label and value are separate fragments. Reassigning `dtext` to the value
                    // means the remaining checks in this pass test the value, not the label, so a
                    // label can never trigger two blocks.
                    if (!yraRegistroNr && dtext == "Registro Nr.:")
                    {
                        i++;
                        dtext = pdftexts[i];
                        RegistroNumeris = dtext;
                        yraRegistroNr = true;
                    }

                    if (!yraRegTipo && dtext == "Registro tipas:")
                    {
                        i++;
                        dtext = pdftexts[i];
                        // An unrecognised type text still sets `yraRegTipo`, so the type is not
                        // looked for again, and none of the "2.1."/"2.2." section checks below can
                        // match.
                        switch (dtext)
                        {
                            case "Statiniai":
                                RegistroTipas = RegTipas.Statiniai;
                                break;

                            case "Žemės sklypas":
                                RegistroTipas = RegTipas.ZemesSklypas;
                                break;

                            case "Žemės sklypas su statiniais":
                                RegistroTipas = RegTipas.ZemesSklypasSuStatiniais;
                                break;
                        }
                        yraRegTipo = true;
                    }

                    if (!yraAdresoEilutes && dtext == "Adresas:")
                    {
                        i++;
                        dtext = pdftexts[i];
                        AdresoEilute = dtext;
                        AdresasDalimis = new Adresas(dtext);
                        yraAdresoEilutes = true;
                    }

                    // Fallback when no "Adresas:" label has appeared before a fragment starting
                    // "2. Nek": the fragment just before it is taken as the address line. Because
                    // the labelled check runs first, a label seen earlier always wins.
                    if (!yraAdresoEilutes && dtext.StartsWith("2. Nek"))
                    {
                        dtext = pdftexts[i - 1];
                        AdresoEilute = dtext;
                        AdresasDalimis = new Adresas(dtext);
                        yraAdresoEilutes = true;
                    }

                    // Land data is read only for the two land register types, at the "2.1."
                    // marker. The land parser stops one fragment past the fragment that ended its
                    // loop, which is "2.2." or one starting "3. Daikto".
                    if (!yraZemesSklypoDuomenys && yraRegTipo && (RegistroTipas == RegTipas.ZemesSklypas || RegistroTipas == RegTipas.ZemesSklypasSuStatiniais) && dtext == "2.1.")
                    {
                        yraZemesSklypoDuomenys = true;
                        this.yraZemesDuomenys = yraZemesSklypoDuomenys;
                        ZemesDuomenys = new ZemesSklypas(pdftexts, ref i);

                        // For land with buildings the land section ends at "2.2.". Example: if
                        // "2.2." is at index 40, the parser returns with i = 41. Stepping back to
                        // 40 and reloading `dtext` lets the "2.2." buildings check below fire in
                        // this same pass.
                        if (RegistroTipas == RegTipas.ZemesSklypasSuStatiniais)
                        {
                            i--;
                            dtext = pdftexts[i];
                        }
                    }

                    // A buildings-only register lists its buildings directly under "2.1.", while a
                    // land-with-buildings register has them under "2.2.".
                    if (!yraStatiniuDuomenys && yraRegTipo && RegistroTipas == RegTipas.Statiniai && dtext == "2.1.")
                    {
                        yraStatiniuDuomenys = true;
                        this.yraStatiniuDuomenys = true;
                        StatiniuDuomenys = new Statiniai(pdftexts, ref i);
                    }

                    if (!yraStatiniuDuomenys && yraRegTipo && RegistroTipas == RegTipas.ZemesSklypasSuStatiniais && dtext == "2.2.")
                    {
                        yraStatiniuDuomenys = true;
                        this.yraStatiniuDuomenys = true;
                        StatiniuDuomenys = new Statiniai(pdftexts, ref i);
                    }

                    // After a section parser returns, `dtext` still holds the marker it started
                    // on. The markers differ from each other, so no second section block fires in
                    // the same pass.
                    if (!yraSavininkuDuomenys && dtext == "4.1.")
                    {
                        yraSavininkuDuomenys = true;
                        SavininkuDuomenys = new Savininkai(pdftexts, ref i);
                    }

                    if (!yraPatiketiniuDuomenys && dtext == "5.1.")
                    {
                        yraPatiketiniuDuomenys = true;
                        PatiketiniuDuomenys = new Patiketiniai(pdftexts, ref i);
                    }

                    if (!yraServitutuDuomenys && dtext == "6.1.")
                    {
                        yraServitutuDuomenys = true;
                        ServitutuDuomenys = new Servitutai(pdftexts, ref i);
                    }
                }
            }
        }
        /// <summary>
        /// Scans every owner's item list for an exact string match. The `break` adds an owner at
        /// most once even if they hold several matching items. Returns an empty list when nothing
        /// matches. The returned structs are copies, but their `Daiktai` lists are the same list
        /// objects.
        /// </summary>
        public List<Savininkas> GetSavininkai(string daiktoUnikalusNr)
        {
            List<Savininkas> SavininkuSarasas = new();
            foreach (var sav in SavininkuDuomenys.SavininkuSarasas)
            {
                foreach (var dak in sav.Daiktai)
                {
                    if (dak.UnikalusNumeris == daiktoUnikalusNr)
                    {
                        SavininkuSarasas.Add(sav);
                        break;
                    }
                }
            }
            return SavininkuSarasas;
        }

        /// <summary>
        /// Land-plot fields read from the section starting at "2.1.". String fields start as "" and
        /// numeric fields as 0 when their labels are absent.
        /// </summary>
        public class ZemesSklypas
        {
            public string KadastroNumeris { get; set; }
            public string UnikalusNumeris { get; set; }
            public string KadastroVietoveVardininkas { get; set; }
            public int PaskirtisKodas { get; set; }
            public int BudasKodas1 { get; set; }
            public int BudasKodas2 { get; set; }
            public int BudasKodas3 { get; set; }
            public int PlotasKvM { get; set; }
            public double NasumoBalas { get; set; }

            /// <summary>
            /// Starts at the marker index and loops until the fragment read in a pass is "2.2.",
            /// starts with "3. Daikto", or the list ends. It leaves `i` one past that fragment.
            /// </summary>
            public ZemesSklypas(List<string> pdftexts, ref int i)
            {
                bool yraUnikalusNr = false, yraKadastro = false, yraPaskirtis = false, yraBudas1 = false, yraBudas2 = false, yraBudas3 = false, yraPl = false, yraNsB = false;
                var budu_rows = new System.Collections.ObjectModel.ObservableCollection<ZKadaDataSet.Budai_Row>();
                KadastroNumeris = "";
                UnikalusNumeris = "";
                KadastroVietoveVardininkas = "";
                string dtext;

                do
                {
                    dtext = pdftexts[i];

                    if (!yraUnikalusNr && dtext == "Unikalus daikto numeris:")
                    {
                        i++;
                        dtext = pdftexts[i];
                        UnikalusNumeris = dtext;
                        yraUnikalusNr = true;
                    }

                    // The value fragment must split into at least three space-separated parts.
                    // Otherwise the number and place name stay "", but the label still counts as
                    // found.
                    if (!yraKadastro && dtext.EndsWith("pavadinimas:"))
                    {
                        i++;
                        dtext = pdftexts[i];
                        var subStrArray = dtext.Split(' ');

                        if (subStrArray.Length >= 3)
                        {
                            this.KadastroNumeris = subStrArray[0].ToKadastroNr();
                            this.KadastroVietoveVardininkas = DataSet.AdresaiLT.GetKadastroVietovesPavadinimas(KadastroNumeris);
                        }
                        yraKadastro = true;
                    }

                    // The first row returned for the purpose code pre-fills all three use codes. A
                    // register that lists fewer than three use labels therefore keeps this default
                    // in the unfilled slots.
                    if (!yraPaskirtis && dtext.StartsWith("Daikto pagrindinė"))
                    {
                        i++;
                        dtext = pdftexts[i];
                        PaskirtisKodas = DataSet.PaskirtysBudai.GetPaskKodas(dtext);
                        budu_rows = DataSet.PaskirtysBudai.GetBudai(PaskirtisKodas);

                        if (budu_rows.Count > 0)
                        {
                            BudasKodas1 = budu_rows[0].BUD_KODAS;
                            BudasKodas2 = BudasKodas1;
                            BudasKodas3 = BudasKodas1;
                        }
                        yraPaskirtis = true;
                    }

                    // The same label text fills slots 1, 2 and 3 in order of appearance. `dtext`
                    // moves to the value here, so the slot-2 check cannot fire on this same
                    // fragment; it needs the next occurrence of the label.
                    if (!yraBudas1 && dtext.EndsWith("naudojimo būdas:"))
                    {
                        i++;
                        dtext = pdftexts[i];
                        BudasKodas1 = DataSet.PaskirtysBudai.GetBudKodas(dtext);

                        // A failed lookup leaves 0 in slot 1, replacing the pre-filled default.
                        // The one recovery is when the value is "Gyvenamosios teritorijos" and is
                        // followed by a label ending "pobūdis:" whose value starts "Mažaaukščių";
                        // then the fixed code 330 is used.
                        if (BudasKodas1 == 0)
                        {
                            if (dtext == "Gyvenamosios teritorijos")
                            {
                                i++;
                                dtext = pdftexts[i];

                                if (dtext.EndsWith("pobūdis:"))
                                {
                                    i++;
                                    dtext = pdftexts[i];

                                    if (dtext.StartsWith("Mažaaukščių"))
                                        BudasKodas1 = 330;
                                }
                            }
                        }
                        yraBudas1 = true;
                    }

                    if (yraBudas1 && !yraBudas2 && dtext.EndsWith("naudojimo būdas:"))
                    {
                        i++;
                        dtext = pdftexts[i];
                        BudasKodas2 = DataSet.PaskirtysBudai.GetBudKodas(dtext);
                        yraBudas2 = true;
                    }

                    if (yraBudas1 && yraBudas2 && !yraBudas3 && dtext.EndsWith("naudojimo būdas:"))
                    {
                        i++;
                        dtext = pdftexts[i];
                        BudasKodas3 = DataSet.PaskirtysBudai.GetBudKodas(dtext);
                        yraBudas3 = true;
                    }

                    if (!yraPl && dtext == "Žemės sklypo plotas:")
                    {
                        i++;

                        // Drops the last three characters of the value before the numeric check.
                        // The fragment must be at least three characters long, or `Substring` gets
                        // a negative length and throws.
                        dtext = pdftexts[i].Substring(0, pdftexts[i].Length - 3);

                        if (dtext.IsNumeric())
                            PlotasKvM = dtext.HaToKvm();

                        yraPl = true;
                    }

                    // The value is stored only if it passes `IsNumeric`; otherwise the field keeps
                    // 0. The flag is set either way.
                    if (!yraNsB && dtext.StartsWith("Žemės ūkio naudmenų našumo"))
                    {
                        i++;
                        dtext = pdftexts[i];

                        if (dtext.IsNumeric())
                            NasumoBalas = dtext.ToMyDouble(out _);

                        yraNsB = true;
                    }
                    // The exit test uses the fragment read last in this pass, which may be a value
                    // fragment rather than the one at the new `i`.
                    i++;
                } while (dtext != "2.2." && !dtext.StartsWith("3. Daikto") && i < pdftexts.Count);
            }
        }

        /// <summary>
        /// An owned item: a share and the unique item number it applies to.
        /// </summary>
        public struct Daiktas
        {
            public double Dalis { get; set; }
            public string UnikalusNumeris { get; set; }

            public Daiktas(double dalis, string unikalusNumeris)
            {
                Dalis = dalis;
                UnikalusNumeris = unikalusNumeris;
            }

            /// <summary>
            /// The flag argument is not read. It produces a whole share (1) with an empty number.
            /// </summary>
            public Daiktas(bool Tuscia)
            {
                Dalis = 1;
                UnikalusNumeris = "";
            }

            /// <summary>
            /// Both fields are extracted from one joined text line by the two extension helpers.
            /// </summary>
            public Daiktas(string eiluteDaiktasNTR)
            {
                Dalis = eiluteDaiktasNTR.GetDaiktoDalis();
                UnikalusNumeris = eiluteDaiktasNTR.GetUnikalusNr();
            }
        }

        /// <summary>
        /// One building record. `SutvarkykPavadinimaZymejima` normalises its name and plan marking
        /// after parsing.
        /// </summary>
        public struct Statinys
        {
            public string Pavadinimas { get; set; }
            public string UnikalusNumeris { get; set; }
            public string PazymejimasPlane{ get; set; }
            public double CentroKoordinateX { get; set; }
            public double CentroKoordinateY { get; set; }
            public bool YraFormuojamas { get; set; }

            public Statinys(bool Tuscia)
            {
                Pavadinimas = "";
                UnikalusNumeris = "";
                PazymejimasPlane = "";
                CentroKoordinateX = 0;
                CentroKoordinateY = 0;
                YraFormuojamas = false;
            }

            public Statinys(string pavadinimas, string unikalusNumeris, string pazymejimasPlane, double centroKoordinateX, double centroKoordinateY, bool yraFormuojamas)
            {
                Pavadinimas = pavadinimas;
                UnikalusNumeris = unikalusNumeris;
                PazymejimasPlane = pazymejimasPlane;
                CentroKoordinateX = centroKoordinateX;
                CentroKoordinateY = centroKoordinateY;
                YraFormuojamas = yraFormuojamas;
            }

            /// <summary>
            /// Removes a "type - " prefix from the name and, for records whose prefix starts
            /// "Past", adds a "/" to the plan marking if it has none. Example: "Pastatas - Namas"
            /// has '-' at 9; the prefix "Pastatas" matches and the name becomes "Namas".
            /// </summary>
            public void SutvarkykPavadinimaZymejima()
            {
                int pos = this.Pavadinimas.IndexOf('-');
                bool yraPastatas = false;

                // A '-' at index 0 is ignored. At index 1 the prefix checked is empty, so it
                // cannot match "Past".
                if(pos > 0)
                {
                    if(this.Pavadinimas.Substring(0, pos-1).StartsWith("Past"))
                        yraPastatas = true;

                    this.Pavadinimas = this.Pavadinimas.Substring(pos + 2);
                }

                // Examples: "AB (C)" has '(' at 3, so "/" goes in at 2 giving "AB/ (C)". "1A2p"
                // has no '(', so "/" goes before the last character giving "1A2/p". A '(' at index
                // 0 takes the second branch.
                if(yraPastatas && PazymejimasPlane.Length > 0 && !PazymejimasPlane.Contains("/"))
                {
                    int skliaustoPoz = PazymejimasPlane.IndexOf('(');

                    if(skliaustoPoz > 0)
                        PazymejimasPlane = PazymejimasPlane.Insert(skliaustoPoz - 1, "/");
                    else
                        PazymejimasPlane = PazymejimasPlane.Insert(PazymejimasPlane.Length - 1, "/");
                }
            }
        }

        /// <summary>
        /// Buildings keyed by unique number. `Dictionary.Add` throws on a repeated key, including
        /// two buildings that both have no unique number and so are both keyed by "".
        /// </summary>
        public class Statiniai
        {
            public Dictionary<string, Statinys> StatiniuSarasas { get; set; }

            /// <summary>
            /// Scans from the section marker until a fragment starting "3. Daikto" or the list end.
            /// Each fragment matching `yraDaiktoNrNTR` starts one building record.
            /// </summary>
            public Statiniai(List<string> pdftexts, ref int i)
            {
                StatiniuSarasas = new Dictionary<string, Statinys>();
                string dtext;

                do
                {
                    dtext = pdftexts[i];

                    if (yraDaiktoNrNTR.IsMatch(dtext))
                    {
                        Statinys NTRstatinys = new(true);
                        i++;
                        dtext = pdftexts[i];
                        // An optional "Priklaus…" fragment may precede the name; it is skipped so
                        // the name is always the next real fragment.
                        if (dtext.StartsWith("Priklaus"))
                        {
                            i++;
                            dtext = pdftexts[i];
                            NTRstatinys.Pavadinimas = dtext;
                        }
                        else
                            NTRstatinys.Pavadinimas = dtext;

                        bool yraUnikalusNr = false, yraPazymejimas = false, yraCentroX = false, yraCentroY = false, yraStatuss = false;

                        i++;
                        dtext = pdftexts[i];

                        // Reads the record's labelled values until a fragment starting "Kadastro
                        // duomenų nustatymo". Each pass advances one fragment beyond whatever its
                        // blocks consumed.
                        do
                        {
                            if (!yraUnikalusNr && dtext.StartsWith("Unikalus daikto"))
                            {
                                i++;
                                dtext = pdftexts[i];
                                NTRstatinys.UnikalusNumeris = dtext;
                                yraUnikalusNr = true;
                            }

                            if (!yraStatuss && dtext.StartsWith("Status"))
                            {
                                i++;
                                dtext = pdftexts[i];

                                // Only the exact value "Formuojamas" sets the flag. Any other
                                // status leaves it false.
                                if (dtext == "Formuojamas")
                                    NTRstatinys.YraFormuojamas = true;

                                yraStatuss = true;
                            }

                            if (!yraPazymejimas && dtext.StartsWith("Žymėjimas"))
                            {
                                i++;
                                dtext = pdftexts[i];
                                NTRstatinys.PazymejimasPlane = dtext;
                                yraPazymejimas = true;
                            }

                            if (!yraCentroX && dtext == "Koordinatė X:")
                            {
                                i++;
                                dtext = pdftexts[i];
                                if (dtext.IsNumeric())
                                    NTRstatinys.CentroKoordinateX = dtext.ToMyDouble(out _);

                                yraCentroX = true;
                            }

                            if (!yraCentroY && dtext == "Koordinatė Y:")
                            {
                                i++;
                                dtext = pdftexts[i];
                                if (dtext.IsNumeric())
                                    NTRstatinys.CentroKoordinateY = dtext.ToMyDouble(out _);

                                yraCentroY = true;
                            }

                            i++;
                            dtext = pdftexts[i];
                        } while (!dtext.StartsWith("Kadastro duomenų nustatymo"));
                        // Normalising happens before insertion, so stored names never include the
                        // "type - " prefix.
                        NTRstatinys.SutvarkykPavadinimaZymejima();
                        StatiniuSarasas.Add(NTRstatinys.UnikalusNumeris, NTRstatinys);
                    }
                    i++;
                    dtext = pdftexts[i];
                } while (!dtext.StartsWith("3. Daikto") && i < pdftexts.Count);
            }
        }

        /// <summary>
        /// An owner: a person with an optional spouse, or a legal entity, plus the items held.
        /// Equality compares the six strings and `YraJuridinisAsmuo`, but not `YraSutuoktinis` or
        /// `Daiktai`. Two records for the same party holding different items therefore compare
        /// equal, which the merge step relies on.
        /// </summary>
        public struct Savininkas : IEquatable<Savininkas>
        {
            public string VardasPavarde { get; set; }
            public string GimimoData { get; set; }
            public string SutuoktinioVardasPavarde { get; set; }
            public string SutuoktinioGimimoData { get; set; }
            public string JuridinioAsmensPavadinimas { get; set; }
            public string JuridinioAsmensKodas { get; set; }
            public bool YraJuridinisAsmuo { get; set; }
            public bool YraSutuoktinis { get; set; }
            /// <summary>
            /// A reference to a list, so copies of the struct share and modify the same list.
            /// </summary>
            public List<Daiktas> Daiktai { get; set; }

            /// <summary>
            /// The flag is not read. This constructor exists so that the strings start as "" and
            /// the item list is non-null; a `default` struct would have a null list.
            /// </summary>
            public Savininkas(bool tuscia)
            {
                VardasPavarde = "";
                GimimoData = "";
                SutuoktinioVardasPavarde = "";
                SutuoktinioGimimoData = "";
                JuridinioAsmensPavadinimas = "";
                JuridinioAsmensKodas = "";
                YraJuridinisAsmuo = false;
                YraSutuoktinis = false;
                Daiktai = new();
            }

            /// <summary>
            /// A mutating struct method. It must be called on a variable, not on a copy such as a
            /// list element, or the changes are lost. Example: "X, a.k. 123" gives name "X", code
            /// "123". "A B, gim. D" gives name "A B", date "D", stored in the spouse fields when
            /// `yraSutuoktinis` is true.
            /// </summary>
            public void FillSavininkoDuomenis(string savininkoEiluteNTR, bool yraSutuoktinis)
            {
                // Any line containing "a.k." takes the entity branch. If splitting on ", a.k. "
                // yields only one part, nothing is set, and the person branch is not tried.
                if (savininkoEiluteNTR.Contains("a.k."))
                {
                    string[] subStrings = savininkoEiluteNTR.Split(new string[] { ", a.k. " }, StringSplitOptions.RemoveEmptyEntries);

                    if (subStrings.Length > 1)
                    {
                        JuridinioAsmensPavadinimas = subStrings[0];
                        JuridinioAsmensKodas = subStrings[1];
                        YraJuridinisAsmuo = true;
                    }
                }
                else
                {
                    string[] subStrings = savininkoEiluteNTR.Split(new string[] { ", gim. " }, StringSplitOptions.RemoveEmptyEntries);

                    // Parts after the second are ignored, and a line with no separator changes
                    // nothing.
                    if (subStrings.Length > 1)
                    {
                        if (yraSutuoktinis)
                        {
                            SutuoktinioVardasPavarde = subStrings[0];
                            SutuoktinioGimimoData = subStrings[1];
                            YraSutuoktinis = yraSutuoktinis;
                        }
                        else
                        {
                            VardasPavarde = subStrings[0];
                            GimimoData = subStrings[1];
                        }
                    }
                }
            }
            /// <summary>
            /// Flattens the record to two strings. With a spouse, both values are joined by "|",
            /// for example "A|B" and "D1|D2".
            /// </summary>
            public void GetPavadinimasKodasGimimoData(out string pavadinimas, out string kodasArbaGimimoData)
            {
                if (this.YraJuridinisAsmuo)
                {
                    pavadinimas = this.JuridinioAsmensPavadinimas;
                    kodasArbaGimimoData = this.JuridinioAsmensKodas;
                }
                else if (this.YraSutuoktinis)
                {
                    pavadinimas = this.VardasPavarde + "|" + this.SutuoktinioVardasPavarde;
                    kodasArbaGimimoData = this.GimimoData + "|" + this.SutuoktinioGimimoData;
                }
                else
                {
                    pavadinimas = this.VardasPavarde;
                    kodasArbaGimimoData = this.GimimoData;
                }
            }
            public override bool Equals(object obj)
            {
                if(obj is Savininkas kitas)
                    return Equals(kitas);
                else
                    return false;
            }

            public bool Equals(Savininkas other)
            {
                return this.VardasPavarde == other.VardasPavarde &&
                       this.GimimoData == other.GimimoData &&
                       this.SutuoktinioVardasPavarde == other.SutuoktinioVardasPavarde &&
                       this.SutuoktinioGimimoData == other.SutuoktinioGimimoData &&
                       this.JuridinioAsmensPavadinimas == other.JuridinioAsmensPavadinimas &&
                       this.JuridinioAsmensKodas == other.JuridinioAsmensKodas &&
                       this.YraJuridinisAsmuo == other.YraJuridinisAsmuo;
            }

            /// <summary>
            /// Uses exactly the fields `Equals` compares, so equal records always hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    int hash = -2040915728;
                    hash = hash * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.VardasPavarde);
                    hash = hash * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.GimimoData);
                    hash = hash * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.SutuoktinioVardasPavarde);
                    hash = hash * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.SutuoktinioGimimoData);
                    hash = hash * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.JuridinioAsmensPavadinimas);
                    hash = hash * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.JuridinioAsmensKodas);
                    hash = hash * -1521134295 + this.YraJuridinisAsmuo.GetHashCode();
                    return hash;
                }
            }
            public static bool operator ==(Savininkas left, Savininkas right) => left.Equals(right);

            public static bool operator !=(Savininkas left, Savininkas right) => !(left == right);
        }

        public class Savininkai
        {
            public List<Savininkas> SavininkuSarasas { get; set; }

            /// <summary>
            /// Reads owner records until a fragment starting "5. Valstybės" or the list end, then
            /// merges duplicates. Each record has three fragments between its number and the owner
            /// line. Any further lines before "Daikt" are spouse lines, and each one overwrites the
            /// previous spouse fields.
            /// </summary>
            public Savininkai(List<string> pdftexts, ref int i)
            {
                SavininkuSarasas = new List<Savininkas>();
                string dtext = pdftexts[i];
                do
                {
                    if (yraSavininkoNrNTR.IsMatch(dtext))
                    {
                        Savininkas NTRsavininkas = new(true);
                        i++;
                        i++;
                        i++;
                        dtext = pdftexts[i];

                        // A fragment ending in a space is treated as wrapped and joined with the
                        // next one. Only one continuation is joined here, and likewise at the
                        // spouse and item lines.
                        if (dtext.EndsWith(" "))
                        {
                            i++;
                            dtext += pdftexts[i];
                        }
                        int eilnr = 1;

                        do
                        {
                            if (eilnr == 1)
                                NTRsavininkas.FillSavininkoDuomenis(dtext, false);
                            else
                            {
                                if (dtext.EndsWith(" "))
                                {
                                    i++;
                                    dtext += pdftexts[i];
                                }
                                NTRsavininkas.FillSavininkoDuomenis(dtext, true);
                            }
                            eilnr++;
                            i++;
                            dtext = pdftexts[i];
                        } while (!dtext.StartsWith("Daikt"));

                        // Items start on the fragment after the "Daikt" label and continue up to
                        // the fragment starting "Įregistr".
                        i++;
                        dtext = pdftexts[i];
                        do
                        {
                            if (dtext.EndsWith(" "))
                            {
                                i++;
                                dtext += pdftexts[i];
                            }

                            NTRsavininkas.Daiktai.Add(new Daiktas(dtext));
                            i++;
                            dtext = pdftexts[i];
                        } while (!dtext.StartsWith("Įregistr"));
                        SavininkuSarasas.Add(NTRsavininkas);
                    }
                    i++;
                    dtext = pdftexts[i];
                } while (!dtext.StartsWith("5. Valstybės") && i < pdftexts.Count);
                ApjungtiVienodus();
            }
            /// <summary>
            /// Merges equal owners, keeping the one later in the list. Trace for [A, B, A'] with A
            /// == A': at i = 2, A' takes A's items and index 0 is removed, giving [B, A']. At i =
            /// 1, A' is compared with B only. Because `Daiktai` is a shared list reference,
            /// appending through the copy `rSav` updates the stored element.
            /// </summary>
            private void ApjungtiVienodus()
            {

                for (int i = SavininkuSarasas.Count - 1; i >= 1; i--)
                {
                    // A removal at an index below `i` shrinks the list and shifts later records
                    // down, so indexes past the new end are skipped.
                    if (i >= SavininkuSarasas.Count)
                        continue;

                    Savininkas rSav = SavininkuSarasas[i];

                    for (int k = i - 1; k >= 0; k--)
                    {
                        Savininkas cSav = SavininkuSarasas[k];

                        if (rSav == cSav)
                        {
                            rSav.Daiktai.AddRange(cSav.Daiktai);
                            SavininkuSarasas.RemoveAt(k);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A trustee. Name and code are filled only when the line contains "a.k." and splits into
        /// at least two parts; otherwise both stay "". The item list is always created.
        /// </summary>
        public struct Patiketinis
        {
            public string JuridinioAsmensPavadinimas { get; set; }
            public string JuridinioAsmensKodas { get; set; }
            public List<Daiktas> Daiktai { get; set; }

            public Patiketinis(string patiketinioEiluteNTR)
            {
                JuridinioAsmensPavadinimas = "";
                JuridinioAsmensKodas = "";
                Daiktai = new List<Daiktas>();

                if (patiketinioEiluteNTR.Contains("a.k."))
                {
                    string[] subStrings = patiketinioEiluteNTR.Split(new string[] { ", a.k. " }, StringSplitOptions.RemoveEmptyEntries);

                    if (subStrings.Length > 1)
                    {
                        JuridinioAsmensPavadinimas = subStrings[0];
                        JuridinioAsmensKodas = subStrings[1];
                    }
                }
            }
        }

        public class Patiketiniai
        {
            public List<Patiketinis> PatiketiniuSarasas { get; set; }

            /// <summary>
            /// Reads trustee records until a fragment starting "6. Kitos" or the list end. Each
            /// record is built from the line three fragments after its number, joined once if that
            /// line ends in a space. Its items start after the "Daikt" label.
            /// </summary>
            public Patiketiniai(List<string> pdftexts, ref int i)
            {
                PatiketiniuSarasas = new List<Patiketinis>();
                string dtext = pdftexts[i];
                do
                {
                    if (yraPatiketinioNrNTR.IsMatch(dtext))
                    {
                        i++;
                        i++;
                        i++;
                        dtext = pdftexts[i];
                        if (dtext.EndsWith(" "))
                        {
                            i++;
                            dtext += pdftexts[i];
                        }

                        Patiketinis NTRpatiketinis = new(dtext);
                        // The name line itself is tested first, so if it already starts with
                        // "Daikt" no fragment is skipped.
                        while (!dtext.StartsWith("Daikt"))
                        {
                            i++;
                            dtext = pdftexts[i];
                        }

                        // Each pass joins all space-ending continuations of one item, then reads
                        // the following fragment. If that fragment starts with ",", it is appended
                        // to the item. Otherwise it is only tested for "Įregistr", and the next
                        // pass starts on the fragment after it.
                        do
                        {
                            i++;
                            dtext = pdftexts[i];
                            string galutinisDaiktasNTR = dtext;

                            while (dtext.EndsWith(" "))
                            {
                                i++;
                                dtext = pdftexts[i];
                                galutinisDaiktasNTR += dtext;
                            }
                            i++;
                            dtext = pdftexts[i];
                            if (dtext.StartsWith(","))
                            {
                                galutinisDaiktasNTR += dtext;
                                i++;
                                dtext = pdftexts[i];
                            }

                            NTRpatiketinis.Daiktai.Add(new Daiktas(galutinisDaiktasNTR));
                        } while (!dtext.StartsWith("Įregistr"));
                        PatiketiniuSarasas.Add(NTRpatiketinis);
                    }
                    i++;
                    dtext = pdftexts[i];
                } while (!dtext.StartsWith("6. Kitos") && i < pdftexts.Count);
            }
        }

        /// <summary>
        /// Splits an address line into parts. Each part is filled from its ", "-separated segment
        /// or looked up from the others, and stays "" when neither applies.
        /// </summary>
        public struct Adresas
        {
            public string SavivaldybeBeSantrumpos { get; }
            public string SeniunijaBeSantrumpos { get; }
            public string GyvenvieteSuSantrumpa { get; }
            public string GatveSuSantrumpa { get; }
            public string NamoNumeris { get; }

            /// <summary>
            /// Uses the first abbreviation from `GatviuSantrumpos` found at an index above 0. The
            /// street runs up to and including the next '.', and the house number starts two
            /// characters after that dot. Example: in "Alpha g. 12", an entry found at index 6 with
            /// the dot at 7 gives "Alpha g." and "12". With no match both elements stay null.
            /// </summary>
            private string[] GetGatveNamoNr(string gatvesNamoNrEilute)
            {
                string[] galutinis = new string[2];

                foreach (var sant in GatviuSantrumpos)
                {
                    int santrumposPoz = gatvesNamoNrEilute.IndexOf(sant);

                    if (santrumposPoz > 0)
                    {
                        int StringPabaiga = gatvesNamoNrEilute.Length;
                        int taskoPoz = gatvesNamoNrEilute.IndexOf('.', santrumposPoz);

                        galutinis[0] = gatvesNamoNrEilute.Substring(0, taskoPoz + 1);
                        galutinis[1] = gatvesNamoNrEilute.Substring(taskoPoz + 2, StringPabaiga - taskoPoz - 2);
                        break;
                    }
                }
                return galutinis;
            }

            public Adresas(string adresoEilute)
            {
                SavivaldybeBeSantrumpos = "";
                SeniunijaBeSantrumpos = "";
                GyvenvieteSuSantrumpa = "";
                GatveSuSantrumpa = "";
                NamoNumeris = "";

                // An empty line leaves every part "".
                if (adresoEilute.Length > 0)
                {
                    string[] subStrings = adresoEilute.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);

                    if (subStrings.Length > 0)
                    {
                        // Removes the last five characters, which are " sav." when a space
                        // precedes it. Example: "Alpha sav." becomes "Alpha". The same applies to
                        // the "sen." segment below.
                        if (subStrings[0].EndsWith("sav."))
                        {
                            // Savivaldybe
                            SavivaldybeBeSantrumpos = subStrings[0].Substring(0, subStrings[0].Length - 5);
                            if (subStrings.Length > 1)
                            {
                                if (subStrings[1].EndsWith("sen."))
                                {
                                    // Seniunija
                                    SeniunijaBeSantrumpos = subStrings[1].Substring(0, subStrings[1].Length - 5);
                                    if (subStrings.Length > 2)
                                    {
                                        if (subStrings[2].EndsWith("k.") || subStrings[2].EndsWith("vs.") || subStrings[2].EndsWith("m.") || subStrings[2].EndsWith("mstl."))
                                        {
                                            //Gyvenviete
                                            GyvenvieteSuSantrumpa = subStrings[2];
                                        }
                                        else
                                        {
                                            // A third segment that does not end in a settlement
                                            // abbreviation is taken to contain a house number
                                            // after its last dot. Example: "Alpha k. 7" has its
                                            // last '.' at 7, giving "Alpha k." and "7".
                                            int lastDot = subStrings[2].LastIndexOf('.');
                                            GyvenvieteSuSantrumpa = subStrings[2].Substring(0, lastDot + 1);
                                            NamoNumeris = subStrings[2].Substring(lastDot + 2);
                                        }
                                    }

                                    // A fourth segment is parsed as street and number, replacing
                                    // any number taken from the third. A street not found in the
                                    // abbreviations leaves both values null.
                                    if (subStrings.Length > 3)
                                    {
                                        string[] adresas = GetGatveNamoNr(subStrings[3]);
                                        GatveSuSantrumpa = adresas[0];
                                        NamoNumeris = adresas[1];
                                        return;
                                    }
                                }
                                else
                                {
                                    // Seniunijos nera
                                    GyvenvieteSuSantrumpa = DataSet.AdresaiLT.GetMiestoMiestelioPavadinimas(subStrings[1], true);
                                    SeniunijaBeSantrumpos = DataSet.AdresaiLT.GetSeniunija(SavivaldybeBeSantrumpos, GyvenvieteSuSantrumpa);

                                    if (subStrings.Length > 2)
                                    {
                                        string[] adresas = GetGatveNamoNr(subStrings[2]);
                                        GatveSuSantrumpa = adresas[0];
                                        NamoNumeris = adresas[1];
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a leading "sav." segment, the first segment gives the
                            // settlement, and municipality and ward are derived from it by lookup.
                            // The second segment, if any, supplies street and number.
                            GyvenvieteSuSantrumpa = DataSet.AdresaiLT.GetMiestoMiestelioPavadinimas(subStrings[0], false);
                            SavivaldybeBeSantrumpos = DataSet.AdresaiLT.GetSavivaldybe(GyvenvieteSuSantrumpa);
                            SeniunijaBeSantrumpos = DataSet.AdresaiLT.GetSeniunija(SavivaldybeBeSantrumpos, GyvenvieteSuSantrumpa);

                            if (subStrings.Length > 1)
                            {
                                string[] adresas = GetGatveNamoNr(subStrings[1]);
                                GatveSuSantrumpa = adresas[0];
                                NamoNumeris = adresas[1];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One right record: code, full name, registration basis text and area.
        /// </summary>
        public struct Servitutas
        {
            public int Kodas { get; set; }
            public string Pavadinimas { get; set; }
            public string IregistravimoPagrindas { get; set; }
            public int PlotasKvM { get; set; }

            /// <summary>
            /// The flag argument is not read; it gives zero code and area and empty strings.
            /// </summary>
            public Servitutas(bool Tuscia)
            {
                Kodas = 0;
                Pavadinimas = "";
                IregistravimoPagrindas = "";
                PlotasKvM = 0;
            }
            public Servitutas(int kodas, string pavadinimas, string iregistravimoPagrindas, int plotasKvM)
            {
                Kodas = kodas;
                Pavadinimas = pavadinimas;
                IregistravimoPagrindas = iregistravimoPagrindas;
                PlotasKvM = plotasKvM;
            }
            /// <summary>
            /// The code is looked up from the full joined name text, so the name must be exactly
            /// the text the lookup table expects.
            /// </summary>
            public Servitutas(string servitutoPavadinimas)
            {
                this.Pavadinimas = servitutoPavadinimas;
                this.IregistravimoPagrindas = "";
                this.Kodas = DataSet.Servitutai.GetKodas(servitutoPavadinimas);
                this.PlotasKvM = 0;
            }
        }

        public class Servitutai
        {
            public List<Servitutas> ServitutuSarasas { get; set; }
            /// <summary>
            /// Reads records until a fragment starting "7. Jurid" or the list end. A record is kept
            /// only if its joined name contains "Serv" or "serv" and also contains "tarnaujantis"
            /// or equals the exact quoted sentence. Other records are scanned past.
            /// </summary>
            public Servitutai(List<string> pdftexts, ref int i)
            {
                ServitutuSarasas = new List<Servitutas>();
                string dtext = pdftexts[i];
                do
                {
                    if (yraKitosDaiktinesTeisesNrNTR.IsMatch(dtext))
                    {
                        i++;
                        dtext = pdftexts[i];
                        string kitosDaiktinesTeisePilnas = "";
                        int count = 0;
                        // Joins all fragments up to the "Daikt" label with single spaces. No extra
                        // space is added when the previous text already ends in one.
                        while (!dtext.StartsWith("Daikt"))
                        {
                            count++;
                            if (count == 1)
                            {
                                kitosDaiktinesTeisePilnas = dtext;
                            }
                            else
                            {
                                if (!kitosDaiktinesTeisePilnas.EndsWith(" "))
                                    kitosDaiktinesTeisePilnas += " ";

                                kitosDaiktinesTeisePilnas += dtext;
                            }

                            i++;
                            dtext = pdftexts[i];
                        }

                        if (kitosDaiktinesTeisePilnas.Contains("Serv") || kitosDaiktinesTeisePilnas.Contains("serv"))
                        {
                            if (kitosDaiktinesTeisePilnas.Contains("tarnaujantis") || kitosDaiktinesTeisePilnas == "Servitutas - teisė statinių savininkui naudotis žemės sklypu")
                            {
                                Servitutas servitutas = new(kitosDaiktinesTeisePilnas);

                                // Scans the kept record up to its fragment starting "Įrašas",
                                // picking up the registration basis and the area as they appear.
                                while (!dtext.StartsWith("Įrašas"))
                                {
                                    i++;
                                    dtext = pdftexts[i];

                                    if (dtext.StartsWith("Įregistr"))
                                    {
                                        i++;
                                        dtext = pdftexts[i];
                                        string iregPagrindas = "";

                                        // Collects basis fragments until one starting "Plot" or
                                        // "Įraš". Each fragment starting "Nr" gets a space before
                                        // it and a ';' after. Example: "Doc", "Nr 5" becomes "Doc
                                        // Nr 5;", and the final ';' is removed below.
                                        do
                                        {
                                            if (dtext.StartsWith("Nr"))
                                            {
                                                if (!iregPagrindas.EndsWith(" "))
                                                    iregPagrindas += ' ';

                                                dtext += ';';
                                            }
                                            iregPagrindas += dtext;

                                            i++;
                                            dtext = pdftexts[i];

                                        } while (!(dtext.StartsWith("Plot") || dtext.StartsWith("Įraš")));

                                        if (iregPagrindas.Length > 0)
                                        {
                                            if (iregPagrindas.EndsWith(";"))
                                                iregPagrindas = iregPagrindas.Remove(iregPagrindas.Length - 1);

                                            servitutas.IregistravimoPagrindas = iregPagrindas;
                                        }
                                    }
                                    // Tested in the same pass that the basis loop ended, so an
                                    // area label that directly follows the basis is not missed. As
                                    // with land, the last three characters of the value are
                                    // dropped before the numeric check.
                                    if (dtext.StartsWith("Plot"))
                                    {
                                        i++;
                                        dtext = pdftexts[i].Substring(0, pdftexts[i].Length - 3);

                                        if (dtext.IsNumeric())
                                            servitutas.PlotasKvM = dtext.HaToKvm();
                                    }
                                }
                                ServitutuSarasas.Add(servitutas);
                            }
                        }
                    }
                    i++;
                    dtext = pdftexts[i];
                } while (!dtext.StartsWith("7. Jurid") && i < pdftexts.Count);
            }
        }

        /// <summary>
        /// Declared values start at 1, so an unset field of this type (0) matches none of them.
        /// </summary>
        public enum RegTipas
        {
            Statiniai = 1,
            ZemesSklypas = 2,
            ZemesSklypasSuStatiniais = 3
        }
    }
}
