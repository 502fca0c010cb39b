/*
 * Holds the data classes nested in ZemesSklypoKadastroDuomenys: the parcel's main data, owner
 * details, buildings, servitudes, calculation data and neighbours. Each class raises
 * PropertyChanged from its setters, and a setter raises it only when the value really changes.
 * Most of the classes are created in one of two ways: empty, through
 * Extensions.InitializePublicPropreties, or from a list of strings, through
 * Extensions.FillPublicPropreties. They are turned back into a list through
 * Extensions.GetPublicPropertiesValuesList, using the property mapping that belongs to each class
 * in MyCommands.DataSet. PagrindiniaiDuomenys also builds label, address and reference text from
 * its fields. Some of that text holds "\\P", which AutoCAD MText reads as a paragraph break.
 */
using Autodesk.AutoCAD.DatabaseServices;
using FileHelpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace ZKada
{
    /// <summary>
    /// Žemės sklypo kadastro duomenų perduodamų ir priimamų iš derinimo formos klasė.
    /// </summary>
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
        #region Pagrindiniai duomenys skirstyklės apribojime
        /// <summary>
        /// Kadastro duomenys iš nekilnojamojo turto registro arba kraštovaizdžio informacinės sistemos
        /// bei ribų pažymėjimo akto pagrindiniai duomenys
        /// </summary>
        public partial class PagrindiniaiDuomenys : INotifyPropertyChanged
        {
            /// <summary>
            /// Chooses the prefix that GetSklypoIdUzrasas puts in front of the number. Ilgasis adds
            /// the long word ("kadastro Nr. " / "projektinis Nr. "), Trumpasis adds the
            /// abbreviation ("kad. Nr. " / "proj. Nr. "), and Numeris adds nothing, so the bare
            /// number is returned.
            /// </summary>
            public enum SklypoIdUzrasoTipas
            {
                Ilgasis = 0,
                Trumpasis = 1,
                Numeris = 2
            }
            #region Properties
            /// <summary>
            /// Each setter below follows the same pattern. It compares with the backing field first
            /// and calls NotifyPropertyChanged only on a real change, so writing the same value
            /// again raises no event for bound controls.
            /// </summary>
            public string ZeldiniaiM
            {
                get
                {
                    return this.zeldiniaiM;
                }
                set
                {
                    if (this.zeldiniaiM != value)
                    {
                        this.zeldiniaiM = value;
                        this.NotifyPropertyChanged("ZeldiniaiM");
                    }
                }
            }
            public string PelkesM
            {
                get
                {
                    return this.pelkesM;
                }
                set
                {
                    if (this.pelkesM != value)
                    {
                        this.pelkesM = value;
                        this.NotifyPropertyChanged("PelkesM");
                    }
                }
            }
            public string PazeistaM
            {
                get
                {
                    return this.pazeistaM;
                }
                set
                {
                    if (this.pazeistaM != value)
                    {
                        this.pazeistaM = value;
                        this.NotifyPropertyChanged("PazeistaM");
                    }
                }
            }
            public string NenaudojamaM
            {
                get
                {
                    return this.nenaudojamaM;
                }
                set
                {
                    if (this.nenaudojamaM != value)
                    {
                        this.nenaudojamaM = value;
                        this.NotifyPropertyChanged("NenaudojamaM");
                    }
                }
            }
            public string NusausintaM
            {
                get
                {
                    return this.nusausintaM;
                }
                set
                {
                    if (this.nusausintaM != value)
                    {
                        this.nusausintaM = value;
                        this.NotifyPropertyChanged("NusausintaM");
                    }
                }
            }
            /// <summary>
            /// Unlike the string properties above, this one is an int. The int comparison in the
            /// setter means 0 and an unset value cannot be told apart.
            /// </summary>
            public int BudasPlotas
            {
                get
                {
                    return this.budasPlotas;
                }
                set
                {
                    if (this.budasPlotas != value)
                    {
                        this.budasPlotas = value;
                        this.NotifyPropertyChanged("BudasPlotas");
                    }
                }
            }
            #endregion
            #region Constructors
            /// <summary>
            /// Creates an empty instance with defaults from the DuomenysPropertiesMapping. Both
            /// sequence numbers are then forced to at least 1, because 0 is treated as "not set".
            /// </summary>
            public PagrindiniaiDuomenys()
            {
                Extensions.InitializePublicPropreties(typeof(PagrindiniaiDuomenys), this, MyCommands.DataSet.DuomenysPropertiesMapping);
                // The same 0 to 1 rule is repeated in the list constructor, so both ways of
                // creating the object end with sequence numbers starting at 1.
                if (this.sklypoEilesNrSutartyje == 0) { sklypoEilesNrSutartyje = 1; }
                if (this.ribuPazenklinimoAktoEilesNr == 0) { ribuPazenklinimoAktoEilesNr = 1; }
            }
            /// <summary>
            /// Rebuilds the object from a string list, in the order given by
            /// DuomenysPropertiesMapping. This is the reverse of ToDataList. After the fill it
            /// applies the sequence-number defaults and normalizes both registry numbers.
            /// </summary>
            public PagrindiniaiDuomenys(List<string> duomenys)
            {
                Extensions.FillPublicPropreties(typeof(PagrindiniaiDuomenys), this, MyCommands.DataSet.DuomenysPropertiesMapping, duomenys);
                if (sklypoEilesNrSutartyje == 0) { sklypoEilesNrSutartyje = 1; }
                if (ribuPazenklinimoAktoEilesNr == 0) { ribuPazenklinimoAktoEilesNr = 1; }
                // A kadastroNr or unikalusNr that does not match its MyConstants pattern is passed
                // through ToKadastroNr or ToUnikalusNr. Values that already match are left exactly
                // as loaded. The parameterless constructor does no such normalization.
                if (!MyConstants.yraKadastroNr.IsMatch(kadastroNr)) { kadastroNr = this.kadastroNr.ToKadastroNr(); }
                if (!MyConstants.yraUnikalusNr.IsMatch(unikalusNr)) { unikalusNr = this.unikalusNr.ToUnikalusNr(); }
            }
            #endregion
            #region Create data list
            /// <summary>
            /// Serializes the public properties with the same mapping the list constructor reads.
            /// The list order therefore comes from the mapping, and both ends have to use the same
            /// one.
            /// </summary>
            public List<string> ToDataList()
            {
                return Extensions.GetPublicPropertiesValuesList(typeof(PagrindiniaiDuomenys), this, MyCommands.DataSet.DuomenysPropertiesMapping);
            }
            #endregion

            #region Duomenų list gavimas.
            /// <summary>
            /// Gives the cadastral and unique numbers in the form the GeoMat output gets. A
            /// kadastroNr that fails its pattern yields "". A unikalusNr that is empty or fails its
            /// pattern yields "-".
            /// </summary>
            public void GetKadastroUnikalusNrGeoMat(out string kadNr, out string unNr)
            {
                if (MyConstants.yraKadastroNr.IsMatch(kadastroNr))
                {
                    // When a part number is set, only the first ten characters are kept and "0000"
                    // is appended. For example, a 14-character number "ABCDEFGHIJ1234" becomes
                    // "ABCDEFGHIJ0000".
                    if (JeiSkiriaObjektaiZemesSklypoDaliesNr > 0)
                    {
                        kadNr = kadastroNr.Substring(0,10)+"0000";
                    }
                    else
                    {
                        kadNr = kadastroNr;
                    }
                    
                }
                else
                {
                    kadNr = "";
                }
                // The Length check runs before the pattern test. An empty unikalusNr therefore
                // maps straight to "-".
                if ((unikalusNr.Length > 0) && (MyConstants.yraUnikalusNr.IsMatch(unikalusNr)))
                    unNr = unikalusNr;
                else
                    unNr = "-";
            }
            #endregion
            #region Sklypo identifikacinio teksto paėmimas
            /// <summary>
            /// Picks which identifier to show. A valid cadastral number that does not end in "0000"
            /// comes first, then a non-empty project number, and otherwise "?". The out parameters
            /// return the long label without the number, and the number without any part suffix.
            /// </summary>
            public string GetSklypoIdUzrasas(SklypoIdUzrasoTipas sklIdUzrTipas, out string uzrasasIlgasisBeNr, out string tikrasKadProjNr)
            {
                string uzrasas = "";
                // A kadastroNr ending in "0000" falls through to the project-number branch, even
                // when it matches the pattern.
                if (MyConstants.yraKadastroNr.IsMatch(kadastroNr) && kadastroNr.EndsWith("0000") == false)
                {
                    tikrasKadProjNr = kadastroNr;
                    uzrasasIlgasisBeNr = "kadastro Nr.";
                    uzrasas = kadastroNr;
                    // The part suffix is added before the prefix. With part 2 and Trumpasis, "K"
                    // becomes "K-2" and then "kad. Nr. K-2". tikrasKadProjNr stays as plain "K".
                    if(jeiSkiriaObjektaiZemesSklypoDaliesNr > 0)
                        uzrasas = uzrasas + "-" + jeiSkiriaObjektaiZemesSklypoDaliesNr;
                    // SklypoIdUzrasoTipas.Numeris matches neither branch, so the number, with any
                    // part suffix, is returned without a prefix.
                    if (sklIdUzrTipas == SklypoIdUzrasoTipas.Trumpasis)
                    {
                        uzrasas = uzrasas.Insert(0, "kad. Nr. ");
                    }
                    else if( sklIdUzrTipas == SklypoIdUzrasoTipas.Ilgasis)
                    {
                        uzrasas = uzrasas.Insert(0, "kadastro Nr. ");
                    }
                }
                else
                if (projektinisNr.Length > 0)
                {
                    // The project-number branch never adds a part suffix, even when
                    // jeiSkiriaObjektaiZemesSklypoDaliesNr is set.
                    tikrasKadProjNr = projektinisNr;
                    uzrasasIlgasisBeNr = "projektinis Nr.";
                    uzrasas = projektinisNr;
                    if (sklIdUzrTipas == SklypoIdUzrasoTipas.Trumpasis)
                    {
                        uzrasas = uzrasas.Insert(0, "proj. Nr. ");
                    }
                    else if (sklIdUzrTipas == SklypoIdUzrasoTipas.Ilgasis)
                    {
                        uzrasas = uzrasas.Insert(0, "projektinis Nr. ");
                    }
                }
                else
                {
                    // When no identifier is found, all three results are placeholders. The out
                    // parameters are still assigned, which C# requires on every path.
                    uzrasas = "?";
                    tikrasKadProjNr = "?";
                    uzrasasIlgasisBeNr = "Nr.";
                }
                return uzrasas;
            }
            #endregion
            #region Adreso gavimas
            /// <summary>
            /// Builds a one-line address, and returns "" unless both savivaldybe and gyvenviete are
            /// non-empty. suSodininkuBendrija appends the community name. suKadProjNr appends the
            /// short identifier from GetSklypoIdUzrasas.
            /// </summary>
            public string GetAdresoEilute(bool suKadProjNr = false, bool suSodininkuBendrija = true)
            {
                string adresoEilute = "";
                if((savivaldybe.Length > 0) && (gyvenviete.Length > 0))
                {
                    // A settlement ending in "m." or "mstl." takes the first branch. Its name is
                    // replaced by the form that AdresaiLT returns, and no seniunija is added.
                    if (gyvenviete.EndsWith("m.") || gyvenviete.EndsWith("mstl."))
                    {
                        // If AdresaiLT returns an empty string, the street, house number and
                        // municipality prefix are all skipped.
                        adresoEilute = MyCommands.DataSet.AdresaiLT.GetGyvenvietesVardininkas(this.gyvenviete);
                        if (adresoEilute.Length > 0)
                        {
                            if (gatve.Length > 0)
                            {
                                adresoEilute = adresoEilute + ", " + gatve;
                            }
                            if (namoNr.Length > 0)
                            {
                                adresoEilute = adresoEilute + " " + this.namoNr;
                            }
                            // The municipality prefix is inserted at the front only when AdresaiLT
                            // does not report the settlement as a municipality centre. For
                            // example, "X m., Y g. 5" becomes "S sav., X m., Y g. 5".
                            if (MyCommands.DataSet.AdresaiLT.yraSavivaldybesCentras(gyvenviete) == false)
                                adresoEilute = adresoEilute.Insert(0, this.savivaldybe + " sav., ");
                        }
                    }
                    else
                    {
                        // In the second branch, savivaldybe "A r.", seniunija "B", gyvenviete "C
                        // k.", gatve "D g." and namoNr "5" give "A r. sav., B sen., C k., D g. 5".
                        // If seniunija is empty, the "B sen." part is left out.
                        adresoEilute = this.savivaldybe + " sav.";
                        if (this.seniunija.Length > 0)
                        {
                            adresoEilute = adresoEilute + ", " + this.seniunija + " sen., " + this.gyvenviete;
                        }
                        else
                        {
                            adresoEilute = adresoEilute + ", " + this.gyvenviete;
                        }
                        if (this.gatve.Length > 0)
                        {
                            adresoEilute = adresoEilute + ", " + this.gatve;
                        }
                        if (this.namoNr.Length > 0)
                        {
                            adresoEilute = adresoEilute + " " + this.namoNr;
                        }
                    }
                    // Both operands are bool, so & gives the same result as &&. The community name
                    // is appended only when it is non-empty and the flag is true.
                    if ((this.sodininkuBendrijosPavadinimas.Length > 0) & suSodininkuBendrija)
                    {
                        adresoEilute = adresoEilute + ", " + this.sodininkuBendrijosPavadinimas;
                    }
                    // Only the returned label is used. The two out values are required by the call
                    // signature and are then discarded.
                    if (suKadProjNr)
                    {
                        string anNr;
                        string tNr;
                        adresoEilute = adresoEilute + ", " + this.GetSklypoIdUzrasas(SklypoIdUzrasoTipas.Trumpasis, out anNr, out tNr);
                    }
                }
                return adresoEilute;
            }
            #endregion
            #region Pažymėjimo vadovaujantis uzrasas.
            /// <summary>
            /// Builds the "marked in accordance with" text. If a formation-document type is set,
            /// the result is the type, the approval phrase, the subject with the date inserted, and
            /// the number. Any extra documents go on a new MText paragraph. Otherwise the result is
            /// just the extra-documents text.
            /// </summary>
            public string GetPazenklinoVadovaudamasis()
            {
                string uzrasas = "";
                if (formavimoDokumentoTipas.Length > 0)
                {
                    uzrasas = formavimoDokumentoTipas + ", patvirtintu ";
                    // The date is inserted in front of the last word of the subject text. Type
                    // "P", subject "A B", date "D" and number "N" give "P, patvirtintu A D B Nr.
                    // N".
                    int pzIndex = formavimoDokumentoSubjektasSprendimoTipas.LastIndexOf(' ');
                    string datosEilutė = " " + formavimoDokumentoData;
                    // The check is pzIndex > 0 rather than >= 0. When the subject has no space, or
                    // its only space is the first character, the subject text is dropped and only
                    // " " plus the date is used.
                    if (pzIndex > 0)
                    {
                        datosEilutė = formavimoDokumentoSubjektasSprendimoTipas.Insert(pzIndex, " " + this.formavimoDokumentoData);
                    }
                    uzrasas = uzrasas + datosEilutė + " Nr. " + formavimoDokumentoNr;
                    if (zenklinamaVadovaujantisKitaisDokumentais.Length > 0)
                    {
                        uzrasas = uzrasas + "\\P" + zenklinamaVadovaujantisKitaisDokumentais;
                    }
                }
                else
                {
                    // uzrasas is still "" here, so the result is exactly
                    // zenklinamaVadovaujantisKitaisDokumentais, which may also be empty.
                    uzrasas = uzrasas + zenklinamaVadovaujantisKitaisDokumentais;
                }
                return uzrasas;
            }
            #endregion
            #region Kadastro Nr. skaidymas į sąrašą
            /// <summary>
            /// Splits the cadastral number into single-character strings after removing "/" and
            /// ":". These are the symbols the caller gets one by one.
            /// </summary>
            public List<string> SplitKadastroNr()
            {
                List<string> kadastroNrList = new List<string>();
                // The separators are removed before the length is measured. For example,
                // "1234/5678:90" becomes "1234567890", which gives ten entries.
                string tNr = kadastroNr.Replace("/", "");
                tNr = tNr.Replace(":", "");
                int ilgis = tNr.Length;
                // The list is cut to the first eight characters in two cases: a part number is set
                // and at least eight characters exist, or the cleaned number ends in "0000". In
                // both cases the trailing digits are left out.
                if ((jeiSkiriaObjektaiZemesSklypoDaliesNr > 0 && ilgis >= 8) ||
                    tNr.EndsWith("0000"))
                    ilgis = 8;
                for (int i = 0; i < ilgis; i++)
                {
                    kadastroNrList.Add(tNr.Substring(i, 1));
                }
                return kadastroNrList;
            }
            #endregion
            #region Centro koordinačiu gavimas
            /// <summary>
            /// Turns a coordinate pair stored as "x/y" into two MText lines, "X=x" and "Y=y". Any
            /// text after a second "/" is ignored.
            /// </summary>
            public string GetCentroKoordUzrasas()
            {
                string uzrasas = "";
                // Without a "/" the split returns a single element, and the original string is
                // returned unchanged.
                string[] split = centroKoordinates.Split('/');
                if (split.Length > 1)
                {
                    uzrasas = "X=" + split[0] + "\\PY=" + split[1];
                }
                else
                {
                    uzrasas = centroKoordinates;
                }
                return uzrasas;
            }
            #endregion
            #region Teksto gavimas skirstyklės projekto nuorodos patikslinimui
            /// <summary>
            /// Builds the reference to the land-reform project, either in upper case or, with
            /// mazosiosRaides, in the given case. The text runs: county, municipality, seniunija,
            /// cadastral area, then the project or plan noun and its approval details. galininku
            /// selects the "-ą" endings (PROJEKTĄ, PATVIRTINTĄ) instead of the "-o" endings.
            /// </summary>
            public string GetProjektoUzrasasPatikslinimui(bool galininku = false, bool mazosiosRaides = false)
            {
                string uzrasas = "";
                if (mazosiosRaides)
                {
                    uzrasas = apskritis + " apskrities ";
                }
                else
                {
                    uzrasas = apskritis.ToUpper() + " APSKRITIES ";
                }
                // A trailing "r." or "m." is cut off and replaced by the full word. For example,
                // "X r." becomes "X rajono" and "Y m." becomes "Y miesto". Any other municipality
                // name is used as it is.
                if (savivaldybe.EndsWith("r."))
                {
                    if (mazosiosRaides)
                    {
                        uzrasas = uzrasas + savivaldybe.Substring(0, savivaldybe.Length - 2) + "rajono";
                    }
                    else
                    {
                        uzrasas = uzrasas + savivaldybe.Substring(0, savivaldybe.Length - 2).ToUpper() + "RAJONO";
                    }
                }
                else
                if (savivaldybe.EndsWith("m."))
                {
                    if (mazosiosRaides)
                    {
                        uzrasas = uzrasas + savivaldybe.Substring(0, savivaldybe.Length - 2) + "miesto";
                    }
                    else
                    {
                        uzrasas = uzrasas + savivaldybe.Substring(0, savivaldybe.Length - 2).ToUpper() + "MIESTO";
                    }
                }
                else
                {
                    if (mazosiosRaides)
                    {
                        uzrasas = uzrasas + savivaldybe;
                    }
                    else
                    {
                        uzrasas = uzrasas + savivaldybe.ToUpper();
                    }
                }
                // kadastroVietovesPavadinimas is passed through ToKilmininkas before use. In
                // upper-case mode, upper-casing is applied after that call.
                if (mazosiosRaides)
                {
                    uzrasas = uzrasas + " savivaldybės " + seniunija + " seniūnijos " + kadastroVietovesPavadinimas.ToKilmininkas() + " kadastro vietovės žemės reformos žemėtvarkos ";
                }
                else
                {
                    uzrasas = uzrasas + " SAVIVALDYBĖS " + seniunija.ToUpper() + " SENIŪNIJOS " + kadastroVietovesPavadinimas.ToKilmininkas().ToUpper() + " KADASTRO VIETOVĖS ŽEMĖS REFORMOS ŽEMĖTVARKOS ";
                }
                // The project or plan noun and the approval details are added only when
                // formavimoDokumentoTipas contains "reformos". Otherwise the text ends with the
                // trailing "ŽEMĖTVARKOS ".
                if (formavimoDokumentoTipas.Contains("reformos"))
                {
                    if (formavimoDokumentoTipas.Contains("prilygintu"))
                    {
                        if (galininku)
                        {
                            uzrasas = uzrasas + (mazosiosRaides ? "projektui prilygintą planą" : "PROJEKTUI PRILYGINTĄ PLANĄ");
                        }
                        else
                        {
                            uzrasas = uzrasas + (mazosiosRaides ? "projektui prilyginto plano" : "PROJEKTUI PRILYGINTO PLANO");
                        }
                    }
                    else
                    {
                        if (galininku)
                        {
                            uzrasas = uzrasas + (mazosiosRaides ? "projektą" : "PROJEKTĄ"); 
                        }
                        else
                        {
                            uzrasas = uzrasas + (mazosiosRaides ? "projekto" : "PROJEKTO"); 
                        }
                    }
                    // The approval word follows the noun in the same grammatical form chosen by
                    // galininku, so the two always agree.
                    if (galininku)
                    {
                        uzrasas = uzrasas + (mazosiosRaides ? ", patvirtintą " : ", PATVIRTINTĄ ");
                    }
                    else
                    {
                        uzrasas = uzrasas + (mazosiosRaides ? ", patvirtinto " : ", PATVIRTINTO ");
                    }
                    // The approval details are appended only when the subject/decision text is
                    // non-empty. With an empty text the result ends right after the approval word.
                    if (formavimoDokumentoSubjektasSprendimoTipas.Length > 0)
                    {
                        int sIndex = formavimoDokumentoSubjektasSprendimoTipas.LastIndexOf(' ');
                        // The text is split at its last space, giving the subject before it and
                        // the document word after it. "A B C" gives subject "A B" and document
                        // "C". With no space, sIndex is -1, so the subject is "" and Substring(0)
                        // yields the whole text as the document.
                        string subjektas = sIndex < 0 ? "" : formavimoDokumentoSubjektasSprendimoTipas.Substring(0, sIndex);
                        string dokumentas = formavimoDokumentoSubjektasSprendimoTipas.Substring(sIndex + 1);
                        if (mazosiosRaides)
                        {
                            uzrasas = uzrasas + subjektas + " " + formavimoDokumentoData + " " + dokumentas + " Nr. " + formavimoDokumentoNr;
                        }
                        else
                        {
                            uzrasas = uzrasas + subjektas.ToUpper() + " " + formavimoDokumentoData + " " + dokumentas.ToUpper() + " NR. " + formavimoDokumentoNr;
                        }
                    }
                }
                return uzrasas;
            }
            #endregion
            #region Sukurti gatvės ir namo numerių eilutei
            /// <summary>
            /// Joins the street and house number with one space. Either part may be missing, and if
            /// both are empty the result is "".
            /// </summary>
            public string GetGatveNamoNr()
            {
                string uzrasas = "";
                if (gatve.Length > 0)
                {
                    uzrasas = gatve;
                }
                if (namoNr.Length > 0)
                {
                    if (uzrasas.Length > 0)
                    {
                        uzrasas = uzrasas + " " + namoNr;
                    }
                    else
                    {
                        uzrasas = namoNr;
                    }
                }
                return uzrasas; 
            }
            #endregion

            #region Property sąsajų užtikrinimo užkoduoti rankiniu būdu poreikis
            /// <summary>
            /// Shared by all the properties of this class. It is raised only through
            /// NotifyPropertyChanged.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises the event only when there are subscribers. propName must match the property
            /// name exactly, or bound controls will not refresh.
            /// </summary>
            public void NotifyPropertyChanged(string propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            } 
            #endregion
        }
        #endregion
        #region Savininko rekvizitai klasė
        /// <summary>
        /// Owner name and contacts. Equality, the hash and == look only at Pavadinimas, so two
        /// records with the same name but different Kontaktai count as equal, for example in
        /// Distinct or Contains.
        /// </summary>
        public class SavininkasRekvizitai: IEquatable<SavininkasRekvizitai>
        {
            public string Pavadinimas { get; set; }
            public string Kontaktai { get; set; }
            public SavininkasRekvizitai(string pavadinimas, string rekvizitai)
            {
                this.Pavadinimas = pavadinimas;
                this.Kontaktai = rekvizitai;
            }
            public SavininkasRekvizitai() { }

            /// <summary>
            /// Any object that is not a SavininkasRekvizitai, including null, is unequal. Otherwise
            /// the typed Equals decides.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                SavininkasRekvizitai other = obj as SavininkasRekvizitai;
                if (other == null) return false;
                else return Equals(other);
            }
            /// <summary>
            /// The hash uses only Pavadinimas, to stay consistent with Equals. A null name hashes
            /// to 0.
            /// </summary>
            public override int GetHashCode()
            {
                return Pavadinimas?.GetHashCode() ?? 0;
            }
            /// <summary>
            /// The static string.Equals accepts nulls, so two records that both have a null
            /// Pavadinimas are equal.
            /// </summary>
            public bool Equals(SavininkasRekvizitai other)
            {
                if (other == null) return false;
                return (string.Equals(this.Pavadinimas, other.Pavadinimas));
            }
            /// <summary>
            /// Reference equality is checked first, so two nulls, or the same instance, compare
            /// true without calling Equals. A single null compares false.
            /// </summary>
            public static bool operator ==(SavininkasRekvizitai obj1, SavininkasRekvizitai obj2)
            {
                if (object.ReferenceEquals(obj1, obj2))
                {
                    return true;
                }
                if (((object)obj1 == null) || ((object)obj2 == null))
                {
                    return false;
                }
                return obj1.Equals(obj2);
            }

            public static bool operator !=(SavininkasRekvizitai obj1, SavininkasRekvizitai obj2)
            {
                return !(obj1 == obj2);
            }
        }
        #endregion
        #region Statinio klasė
        /// <summary>
        /// A building row of the parcel. It is created empty, from a registry record, or from a
        /// stored string list. Each way also attaches the option lists from MyCommands.DataSet that
        /// the form offers for the name, the name remark and the plan marking.
        /// </summary>
        public class Statinys : INotifyPropertyChanged
        {   
            private int eilesNr;
            private string pavadinimas;
            private string pastabaPavadinime;
            private string pazymejimasPlane;
            private string unikalusNr;
            private string savininkasKaiNepriklZeme;
            public int EilesNr
            {
                get
                {
                    return this.eilesNr;
                }
                set
                {
                    if (this.eilesNr != value)
                    {
                        this.eilesNr = value;
                        this.NotifyPropertyChanged("EilesNr");
                    }
                }
            }
            public string Pavadinimas
            {
                get
                {
                    return this.pavadinimas;
                }
                set
                {
                    if (this.pavadinimas != value)
                    {
                        {
                            this.pavadinimas = value;
                            this.NotifyPropertyChanged("Pavadinimas");
                        }
                    }
                }
            }
            public string PastabaPavadinime
            {
                get
                {
                    return this.pastabaPavadinime;
                }
                set
                {
                    if (this.pastabaPavadinime != value)
                    {
                        this.pastabaPavadinime = value;
                        this.NotifyPropertyChanged("PastabaPavadinime");
                    }
                }
            }
            public string PazymejimasPlane
            {
                get
                {
                    return this.pazymejimasPlane;
                }
                set
                {
                    if (this.pazymejimasPlane != value)
                    {
                        {
                            this.pazymejimasPlane = value;
                            this.NotifyPropertyChanged("PazymejimasPlane");
                        }
                    }
                }
            }
            public string UnikalusNr
            {
                get
                {
                    return this.unikalusNr;
                }
                set
                {
                    if (this.unikalusNr != value)
                    {
                        {
                            this.unikalusNr = value;
                            this.NotifyPropertyChanged("UnikalusNr");
                        }
                    }
                }
            }
            public string SavininkasKaiNepriklZeme
            {
                get
                {
                    return this.savininkasKaiNepriklZeme;
                }
                set
                {
                    if (this.savininkasKaiNepriklZeme != value)
                    {
                        this.savininkasKaiNepriklZeme = value;
                        NotifyPropertyChanged("SavininkasKaiNepriklZeme");
                    }
                }
            }
            /// <summary>
            /// These lists are get-only and are assigned only in the constructors, from the DataSet
            /// properties of the same names.
            /// </summary>
            public List<string> GalimosPastabosStatinioPavadinime { get; }
            public List<string> GalimiStatinioPavadinimai { get; }
            public List<string> GalimiStatinioPazymejimaiPlane { get; }
            /// <summary>
            /// Initializes defaults from StatinysPropertiesMapping before attaching the option
            /// lists.
            /// </summary>
            public Statinys()
            {
                Extensions.InitializePublicPropreties(typeof(Statinys), this, MyCommands.DataSet.StatinysPropertiesMapping);
                GalimosPastabosStatinioPavadinime = MyCommands.DataSet.GalimosPastabosStatinioPavadinime;
                GalimiStatinioPavadinimai = MyCommands.DataSet.GalimiStatinioPavadinimai;
                GalimiStatinioPazymejimaiPlane = MyCommands.DataSet.GalimiStatinioPazymejimaiPlane;
            }
            /// <summary>
            /// Starts from the mapped defaults and then overwrites the name, plan marking and
            /// unique number from the registry record.
            /// </summary>
            public Statinys(NTRDBisrasas.Statinys statNTR)
            {
                Extensions.InitializePublicPropreties(typeof(Statinys), this, MyCommands.DataSet.StatinysPropertiesMapping);
                GalimosPastabosStatinioPavadinime = MyCommands.DataSet.GalimosPastabosStatinioPavadinime;
                GalimiStatinioPavadinimai = MyCommands.DataSet.GalimiStatinioPavadinimai;
                GalimiStatinioPazymejimaiPlane = MyCommands.DataSet.GalimiStatinioPazymejimaiPlane;
                // The backing fields are written directly, so no PropertyChanged is raised for
                // these values. Any other mapped properties keep their defaults.
                pavadinimas = statNTR.Pavadinimas;
                pazymejimasPlane = statNTR.PazymejimasPlane;
                unikalusNr = statNTR.UnikalusNumeris;
            }
            /// <summary>
            /// The reverse of ToDataList: the properties are filled in StatinysPropertiesMapping
            /// order from statinioDuomenys.
            /// </summary>
            public Statinys(List<string> statinioDuomenys)
            {
                Extensions.FillPublicPropreties(typeof(Statinys), this, MyCommands.DataSet.StatinysPropertiesMapping, statinioDuomenys);
                GalimosPastabosStatinioPavadinime = MyCommands.DataSet.GalimosPastabosStatinioPavadinime;
                GalimiStatinioPavadinimai = MyCommands.DataSet.GalimiStatinioPavadinimai;
                GalimiStatinioPazymejimaiPlane = MyCommands.DataSet.GalimiStatinioPazymejimaiPlane;
            }
            #region Create data list
            public List<string> ToDataList()
            {
                return Extensions.GetPublicPropertiesValuesList(typeof(Statinys), this, MyCommands.DataSet.StatinysPropertiesMapping);
            }
            #endregion

            #region Property sąsajų užtikrinimo užkoduoti rankiniu būdu poreikis
            public event PropertyChangedEventHandler PropertyChanged;

            public void NotifyPropertyChanged(string propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            #endregion
        }
        #endregion
        #region Servituto klasė
        /// <summary>
        /// A servitude row. kodas selects the servitude whose name GetPavadinimasSuPastabom reads
        /// from MyCommands.DataSet.Servitutai. The three option lists come from the same Servitutai
        /// table.
        /// </summary>
        public class Servitutas : INotifyPropertyChanged
        {
            private int eilesNr;
            private int kodas;
            private string pazymejimasPlane;
            private string pastabos;
            private string plotas;
            private string iregistravimoPagrindas;
            public int EilesNr
            {
                get
                {
                    return this.eilesNr;
                }
                set
                {
                    if (this.eilesNr != value)
                    {
                        this.eilesNr = value;
                        this.NotifyPropertyChanged("EilesNr");
                    }
                }
            }
            public int Kodas
            {
                get
                {
                    return this.kodas;
                }
                set
                {
                    if (this.kodas != value)
                    {
                        {
                            this.kodas = value;
                            this.NotifyPropertyChanged("Kodas");
                        }
                    }
                }
            }
            public string PazymejimasPlane
            {
                get
                {
                    return this.pazymejimasPlane;
                }
                set
                {
                    if (this.pazymejimasPlane != value)
                    {
                        {
                            this.pazymejimasPlane = value;
                            this.NotifyPropertyChanged("PazymejimasPlane");
                        }
                    }
                }
            }
            public string Pastabos
            {
                get
                {
                    return this.pastabos;
                }
                set
                {
                    if (this.pastabos != value)
                    {
                        {
                            this.pastabos = value;
                            this.NotifyPropertyChanged("Pastabos");
                        }
                    }
                }
            }
            public string Plotas
            {
                get
                {
                    return this.plotas;
                }
                set
                {
                    if (this.plotas != value)
                    {
                        {
                            this.plotas = value;
                            this.NotifyPropertyChanged("Plotas");
                        }
                    }
                }
            }
            public string IregistravimoPagrindas
            {
                get
                {
                    return this.iregistravimoPagrindas;
                }
                set
                {
                    if (this.iregistravimoPagrindas != value)
                    {
                        {
                            this.iregistravimoPagrindas = value;
                            this.NotifyPropertyChanged("IregistravimoPagrindas");
                        }
                    }
                }
            }

            /// <summary>
            /// GalimiServitutai holds ZKadaDataSet.Servitutai_Row entries taken from
            /// ServitutaiTarnaujantysOC. It is assigned only in the constructors.
            /// </summary>
            public List<string> GalimosPastabosServitutoPavadinime { get; }
            public List<string> GalimiServitutoPazymejimaiPlane { get; }
            public List<ZKadaDataSet.Servitutai_Row> GalimiServitutai { get; }

            /// <summary>
            /// Here the option lists are attached before the defaults from
            /// ServitutasPropertiesMapping are applied.
            /// </summary>
            public Servitutas()
            {
                GalimiServitutai = MyCommands.DataSet.Servitutai.ServitutaiTarnaujantysOC;
                GalimiServitutoPazymejimaiPlane = MyCommands.DataSet.Servitutai.GalimiPazymejimaiPlane;
                GalimosPastabosServitutoPavadinime = MyCommands.DataSet.Servitutai.GalimosPastabos;
                Extensions.InitializePublicPropreties(typeof(Servitutas), this, MyCommands.DataSet.ServitutasPropertiesMapping);
            }
            public Servitutas(List<string> servitutoDuomenys)
            {
                GalimiServitutai = MyCommands.DataSet.Servitutai.ServitutaiTarnaujantysOC;
                GalimiServitutoPazymejimaiPlane = MyCommands.DataSet.Servitutai.GalimiPazymejimaiPlane;
                GalimosPastabosServitutoPavadinime = MyCommands.DataSet.Servitutai.GalimosPastabos;
                Extensions.FillPublicPropreties(typeof(Servitutas), this, MyCommands.DataSet.ServitutasPropertiesMapping, servitutoDuomenys);
            }
            /// <summary>
            /// Copies the code, the area and the registration basis from the registry record over
            /// the mapped defaults.
            /// </summary>
            public Servitutas(NTRDBisrasas.Servitutas servNTR)
            {
                GalimiServitutai = MyCommands.DataSet.Servitutai.ServitutaiTarnaujantysOC;
                GalimiServitutoPazymejimaiPlane = MyCommands.DataSet.Servitutai.GalimiPazymejimaiPlane;
                GalimosPastabosServitutoPavadinime = MyCommands.DataSet.Servitutai.GalimosPastabos;
                Extensions.InitializePublicPropreties(typeof(Servitutas), this, MyCommands.DataSet.ServitutasPropertiesMapping);
                kodas = servNTR.Kodas;
                // An area of 0 is treated as missing, so plotas keeps its default. A non-zero area
                // is stored as text through ToString.
                if (servNTR.PlotasKvM != 0)
                    plotas = servNTR.PlotasKvM.ToString();
                iregistravimoPagrindas = servNTR.IregistravimoPagrindas;
            }
            #region Create data list
            public List<string> ToDataList()
            {
                return Extensions.GetPublicPropertiesValuesList(typeof(Servitutas), this, MyCommands.DataSet.ServitutasPropertiesMapping);
            }
            #endregion
            #region Gauna tinktamą pavadinimo su pastabom eilutę įrašžmui į abejkę.
            /// <summary>
            /// Builds the servitude text. It starts with the name for kodas, then adds the plan
            /// marking and, after a comma, the remarks. Name "N", marking "S1" and remarks "p" give
            /// "N; servituto pažymėjimas plane – S1, p".
            /// </summary>
            public string GetPavadinimasSuPastabom()
            {
                string uzrasas = MyCommands.DataSet.Servitutai.GetPavadinimas(kodas);
                // The remarks are nested inside the marking check. When pazymejimasPlane is empty,
                // the remarks are left out even if they are filled.
                if (pazymejimasPlane.Length > 0)
                {
                    uzrasas = uzrasas + "; servituto pažymėjimas plane – " + pazymejimasPlane;
                    if (pastabos.Length > 0)
                     uzrasas = uzrasas + ", " +  pastabos;
                }
                return uzrasas;
            }
            #endregion
            #region Property sąsajų užtikrinimo užkoduoti rankiniu būdu poreikis
            public event PropertyChangedEventHandler PropertyChanged;

            public void NotifyPropertyChanged(string propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            #endregion
        }
        #endregion
        #region Skaičiavimų duomenys skirstyklės apribojime
        /// <summary>
        /// Skaičiavimų duomenys
        /// </summary>
        public class SkaiciavimuDuomenys : INotifyPropertyChanged
        {
            #region Properties
            /// <summary>
            /// Calculation data: three working-time strings, the cartographic material, area
            /// figures in square metres, a conclusion and a note. After either constructor, an
            /// empty kartografineMedziaga is replaced by the first name in the DataSet.
            /// </summary>
            private string darboLaikas1;
            private string darboLaikas2;
            private string darboLaikas3;
            private string kartografineMedziaga;
            private int kituDaliuBendrasPlotasKvM;
            private int plotuSkirtumasKvM;
            private int maksimaliPaklaidaKvM;
            private string isvada;
            private string pastaba;
            public string DarboLaikas1
            {
                get
                {
                    return this.darboLaikas1;
                }
                set
                {
                    if (this.darboLaikas1 != value)
                    {
                        this.darboLaikas1 = value;
                        this.NotifyPropertyChanged("DarboLaikas1");
                    }
                }
            }
            public string DarboLaikas2
            {
                get
                {
                    return this.darboLaikas2;
                }
                set
                {
                    if (this.darboLaikas2 != value)
                    {
                        this.darboLaikas2 = value;
                        this.NotifyPropertyChanged("DarboLaikas2");
                    }
                }
            }
            public string DarboLaikas3
            {
                get
                {
                    return this.darboLaikas3;
                }
                set
                {
                    if (this.darboLaikas3 != value)
                    {
                        this.darboLaikas3 = value;
                        this.NotifyPropertyChanged("DarboLaikas3");
                    }
                }
            }
            public string KartografineMedziaga
            {
                get
                {
                    return this.kartografineMedziaga;
                }
                set
                {
                    if (this.kartografineMedziaga != value)
                    {
                        this.kartografineMedziaga = value;
                        this.NotifyPropertyChanged("KartografineMedziaga");
                    }
                }
            }
            public int KituDaliuBendrasPlotasKvM
            {
                get
                {
                    return this.kituDaliuBendrasPlotasKvM;
                }
                set
                {
                    if (this.kituDaliuBendrasPlotasKvM != value)
                    {
                        this.kituDaliuBendrasPlotasKvM = value;
                        this.NotifyPropertyChanged("KituDaliuBendrasPlotasKvM");
                    }
                }
            }
            public int PlotuSkirtumasKvM
            {
                get
                {
                    return this.plotuSkirtumasKvM;
                }
                set
                {
                    if (this.plotuSkirtumasKvM != value)
                    {
                        this.plotuSkirtumasKvM = value;
                        this.NotifyPropertyChanged("PlotuSkirtumasKvM");
                    }
                }
            }
            public int MaksimaliPaklaidaKvM
            {
                get
                {
                    return this.maksimaliPaklaidaKvM;
                }
                set
                {
                    if (this.maksimaliPaklaidaKvM != value)
                    {
                        this.maksimaliPaklaidaKvM = value;
                        this.NotifyPropertyChanged("MaksimaliPaklaidaKvM");
                    }
                }
            }
            public string Isvada
            {
                get
                {
                    return this.isvada;
                }
                set
                {
                    if (this.isvada != value)
                    {
                        this.isvada = value;
                        this.NotifyPropertyChanged("Isvada");
                    }
                }
            }
            public string Pastaba
            {
                get
                {
                    return this.pastaba;
                }
                set
                {
                    if (this.pastaba != value)
                    {
                        this.pastaba = value;
                        this.NotifyPropertyChanged("Pastaba");
                    }
                }
            } 
            #endregion
            #region Constructors
            public SkaiciavimuDuomenys()
            {
                Extensions.InitializePublicPropreties(typeof(SkaiciavimuDuomenys), this, MyCommands.DataSet.SkaiciavimaiPropertiesMapping);
                // The default is applied after InitializePublicPropreties, so it fills only a
                // value the mapping left empty. It reads Pavadinimai[0], so that list must have at
                // least one entry.
                if (kartografineMedziaga.Length == 0)
                    kartografineMedziaga = MyCommands.DataSet.KartografineMedziaga.Pavadinimai[0]; 
            }
            public SkaiciavimuDuomenys(List<string> duomenys)
            {
                Extensions.FillPublicPropreties(typeof(SkaiciavimuDuomenys), this, MyCommands.DataSet.SkaiciavimaiPropertiesMapping, duomenys);
                if (kartografineMedziaga.Length == 0)
                    kartografineMedziaga = MyCommands.DataSet.KartografineMedziaga.Pavadinimai[0];
            }
            #endregion
            #region Create data list
            public List<string> ToDataList()
            {
                return Extensions.GetPublicPropertiesValuesList(typeof(SkaiciavimuDuomenys), this, MyCommands.DataSet.SkaiciavimaiPropertiesMapping);
            }
            #endregion

            /// <summary>
            /// Always returns three DarboLaikasLitPOS items, built from darboLaikas1, 2 and 3 in
            /// that order. An empty working-time string is passed to its constructor as well; it is
            /// not skipped.
            /// </summary>
            public List<DarboLaikasLitPOS> GetDarboLaikaiLitPOS()
            {
                List<DarboLaikasLitPOS> darboLaikai = new List<DarboLaikasLitPOS>();
                DarboLaikasLitPOS DL1 = new DarboLaikasLitPOS(darboLaikas1);
                DarboLaikasLitPOS DL2 = new DarboLaikasLitPOS(darboLaikas2);
                DarboLaikasLitPOS DL3 = new DarboLaikasLitPOS(darboLaikas3);
                darboLaikai.Add(DL1);
                darboLaikai.Add(DL2);
                darboLaikai.Add(DL3);
                return darboLaikai;
            }

            #region Property sąsajų užtikrinimo užkoduoti rankiniu būdu poreikis
            public event PropertyChangedEventHandler PropertyChanged;

            public void NotifyPropertyChanged(string propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            #endregion
        }
        #endregion

        #region Gretimybės klasė
        /// <summary>
        /// A neighbour row with a sequence number, a from-to range, a cadastral number and a note.
        /// It has only the parameterless constructor, which fills defaults from
        /// GretimybePropertiesMapping, and it has no ToDataList.
        /// </summary>
        public class Gretimybe : INotifyPropertyChanged
        {
            private int eilesNr;
            private string nuoIki;
            private string kadastroNr;
            private string pastaba;
            public int EilesNr
            {
                get
                {
                    return this.eilesNr;
                }
                set
                {
                    if (this.eilesNr != value)
                    {
                        this.eilesNr = value;
                        this.NotifyPropertyChanged("EilesNr");
                    }
                }
            }
            public string NuoIki
            {
                get
                {
                    return this.nuoIki;
                }
                set
                {
                    if (this.nuoIki != value)
                    {
                        {
                            this.nuoIki = value;
                            this.NotifyPropertyChanged("NuoIki");
                        }
                    }
                }
            }
            public string KadastroNr
            {
                get
                {
                    return this.kadastroNr;
                }
                set
                {
                    if (this.kadastroNr != value)
                    {
                        this.kadastroNr = value;
                        this.NotifyPropertyChanged("KadastroNr");
                    }
                }
            }
            public string Pastaba
            {
                get
                {
                    return this.pastaba;
                }
                set
                {
                    if (this.pastaba != value)
                    {
                        this.pastaba = value;
                        this.NotifyPropertyChanged("Pastaba");
                    }
                }
            }
            public Gretimybe()
            {
                Extensions.InitializePublicPropreties(typeof(Gretimybe), this, MyCommands.DataSet.GretimybePropertiesMapping);
            }
            #region Property sąsajų užtikrinimo užkoduoti rankiniu būdu poreikis
            public event PropertyChangedEventHandler PropertyChanged;

            public void NotifyPropertyChanged(string propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            #endregion
        }
        #endregion
        #region RPgretimybe

        public partial class RPgretimybe : INotifyPropertyChanged
        {
            #region Fieldai
            /// <summary>
            /// State for a neighbour entry tied to a drawing: an AutoCAD transaction, a block
            /// reference and its ObjectId, the owning ZemesSklypoKadastroDuomenys, its data, and an
            /// observable collection of owners. Objects opened through an AutoCAD Transaction are
            /// valid only while that transaction is open.
            /// </summary>
            Transaction m_acTrans;
            BlockReference m_blkRef;
            ObjectId m_blkRefID;
            ZemesSklypoKadastroDuomenys m_zskd;
            RPgretimybesDuomenys gretimybesDuomenys;
            private System.Collections.ObjectModel.ObservableCollection<RPgretimybesSavininkas> gretimybesSavininkai;
            #endregion
        }
        #endregion
    }
}
