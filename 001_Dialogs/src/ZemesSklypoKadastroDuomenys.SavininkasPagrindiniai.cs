using static ZKada.MyCommands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZKada
{
    /// <summary>
    /// Zemes sklypo kadastro duomenys.
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
        /// <summary>
        /// Savininko klasė.
        /// </summary>
        /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
        public partial class Savininkas : INotifyPropertyChanged, IEquatable<Savininkas>
        {
            /// <summary>
            /// Gets or sets the kvietimo laikas.
            /// </summary>
            /// <value>
            /// The kvietimo laikas.
            /// </value>
            public string KvietimoLaikas
            {
                get => kvietimoLaikas;
                set
                {
                    // PropertyChanged is raised only when the value actually changes. Strings
                    // compare by value here, so assigning an equal string raises no event.
                    if (kvietimoLaikas != value)
                    {
                        kvietimoLaikas = value;
                        // The name passed here must match the property name exactly, or bound
                        // listeners will not refresh after a rename.
                        NotifyPropertyChanged("KvietimoLaikas");
                    }
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether [aukstesne eilute].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [aukstesne eilute]; otherwise, <c>false</c>.
            /// </value>
            public bool AukstesneEilute
            {
                get => aukstesneEilute;
                set
                {
                    if (aukstesneEilute != value)
                    {
                        aukstesneEilute = value;
                        NotifyPropertyChanged("AukstesneEilute");
                    }
                }
            }

            /// <summary>
            /// Gets or sets the sutuoktiniai.
            /// </summary>
            /// <value>
            /// The sutuoktiniai.
            /// </value>
            public List<Sutuoktinis> Sutuoktiniai { get; set; }

            /// <summary>
            /// Gets the galimi zenklinimo laikai.
            /// </summary>
            /// <value>
            /// The galimi zenklinimo laikai.
            /// </value>
            public List<string> GalimiZenklinimoLaikai { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Savininkas"/> class.
            /// </summary>
            public Savininkas()
            {
                // This sets the public properties listed in DataSet.SavininkasPropertiesMapping.
                // GalimiZenklinimoLaikai is get-only, so it can be assigned only in a constructor,
                // and every constructor does so.
                Extensions.InitializePublicPropreties(typeof(Savininkas), this, DataSet.SavininkasPropertiesMapping);
                GalimiZenklinimoLaikai = DataSet.GalimiZenklinimoLaikai;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Savininkas"/> class.
            /// </summary>
            /// <param name="savininkoDuomenys">The savininko duomenys.</param>
            public Savininkas(List<string> savininkoDuomenys)
            {
                // The values are taken from savininkoDuomenys through the same mapping that
                // ToDataList reads with, so the list must follow that mapping's layout.
                Extensions.FillPublicPropreties(typeof(Savininkas), this, DataSet.SavininkasPropertiesMapping, savininkoDuomenys);
                GalimiZenklinimoLaikai = DataSet.GalimiZenklinimoLaikai;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Savininkas"/> class.
            /// </summary>
            /// <param name="savNTR">The sav NTR.</param>
            public Savininkas(NTRDBisrasas.Savininkas savNTR)
            {
                Extensions.InitializePublicPropreties(typeof(Savininkas), this, DataSet.SavininkasPropertiesMapping);
                GalimiZenklinimoLaikai = DataSet.GalimiZenklinimoLaikai;
                // This runs after the mapped initialization, so the name and the code or birth
                // date taken from the register entry are the values left in place. They are
                // written straight into the fields, so no PropertyChanged is raised for them.
                savNTR.GetPavadinimasKodasGimimoData(out pavadinimas, out kodasArbaGimimoData);
            }

            /// <summary>
            /// Returns a list of the public property values.
            /// </summary>
            /// <returns>
            /// A list of the public property values.
            /// </returns>
            public List<string> ToDataList()
            {
                // This reads the mapped public properties through
                // DataSet.SavininkasPropertiesMapping, the same mapping the list constructor fills
                // from.
                return Extensions.GetPublicPropertiesValuesList(typeof(Savininkas), this, DataSet.SavininkasPropertiesMapping);
            }

            /// <summary>
            /// Fills the sutuoktiniai.
            /// </summary>
            public void FillSutuoktiniai()
            {
                // The list is rebuilt on every call, so calling again replaces the spouses rather
                // than adding to them.
                Sutuoktiniai = new List<Sutuoktinis>();
                // Two spouses are stored as one owner with a "|" between their names. A name
                // without "|" leaves Sutuoktiniai empty, and every other method then falls back to
                // the owner's own fields. pavadinimas must not be null here.
                if (this.pavadinimas.Contains("|"))
                {
                    string valDelimiter = "|";
                    string[] valDelimiterArray = new string[] { valDelimiter };
                    // Empty name parts are dropped, unlike the other fields below. So "A||B" still
                    // gives two names, but "|B" or "A|" gives only one, and the loop below then
                    // throws IndexOutOfRangeException at index 1.
                    var nameAray = pavadinimas.Split(valDelimiterArray, StringSplitOptions.RemoveEmptyEntries);
                    string[] notesArray = new string[2];
                    string[] dateArray = new string[2];
                    string[] contactArray = new string[2];
                    string[] igaliojimoDataNrArray = new string[2];
                    if (pastabaPavadinime.Contains("|"))
                    {
                        // Empty parts are kept so the positions line up with the names. For "x|"
                        // the first spouse gets "x" and the second an empty note. A value with
                        // more than one "|" gives more than two parts, and only the first two are
                        // used.
                        notesArray = pastabaPavadinime.Split(valDelimiterArray, StringSplitOptions.None);
                    }
                    else
                    {
                        // Without "|" the value is shared, so both spouses get the same note. For
                        // example, pastabaPavadinime "N" gives notes "N" and "N", and
                        // GetPavadinimasVardasPavarde then treats that as one common note.
                        notesArray[0] = pastabaPavadinime;
                        notesArray[1] = pastabaPavadinime;
                    }
                    // The code or birth date, the contacts and the authorization data follow the
                    // same rule: they are split by position, or copied to both spouses when there
                    // is no "|". Contains is called on each of these fields, so none of them may
                    // be null.
                    if (kodasArbaGimimoData.Contains("|"))
                    {
                        dateArray = kodasArbaGimimoData.Split(valDelimiterArray, StringSplitOptions.None);
                    }
                    else
                    {
                        dateArray[0] = kodasArbaGimimoData;
                        dateArray[1] = kodasArbaGimimoData;
                    }
                    if (kontaktai.Contains("|"))
                    {
                        contactArray = kontaktai.Split(valDelimiterArray, StringSplitOptions.None);
                    }
                    else
                    {
                        contactArray[0] = kontaktai;
                        contactArray[1] = kontaktai;
                    }
                    if (igaliojimoDataNr.Contains("|"))
                    {
                        igaliojimoDataNrArray = igaliojimoDataNr.Split(valDelimiterArray, StringSplitOptions.None);
                    }
                    else
                    {
                        igaliojimoDataNrArray[0] = igaliojimoDataNr;
                        igaliojimoDataNrArray[1] = igaliojimoDataNr;
                    }
                    // This always creates exactly two spouses. The methods below index [0] and [1]
                    // whenever Count > 0 and rely on this.
                    for (int i = 0; i < 2; i++)
                    {
                        Sutuoktinis sutuoktinis = new Sutuoktinis(nameAray[i], notesArray[i], dateArray[i], contactArray[i], igaliojimoDataNrArray[i]);
                        Sutuoktiniai.Add(sutuoktinis);
                    }
                }
            }

            /// <summary>
            /// Gets the pavadinimas vardas pavarde.
            /// </summary>
            /// <param name="rekvizitai">The rekvizitai.</param>
            /// <param name="pridedama">The pridedama.</param>
            /// <returns>The pavadinimas vardas pavarde.</returns>
            public string GetPavadinimasVardasPavarde(out string rekvizitai, out string pridedama)
            {
                string curPav = "";
                pridedama = "";
                // Count > 0 means FillSutuoktiniai produced its two entries. Sutuoktiniai must be
                // non-null, or this line throws NullReferenceException.
                if (Sutuoktiniai.Count > 0)
                {
                    // A shared note is written once, after both names. For example, names "A" and
                    // "B" with note ", n" give "A ir B, n". Only the first spouse's contacts go
                    // into rekvizitai.
                    if (Sutuoktiniai[0].Pastaba == Sutuoktiniai[1].Pastaba)
                    {
                        curPav = Sutuoktiniai[0].VardasPavarde + " ir " + Sutuoktiniai[1].VardasPavarde;
                        rekvizitai = Sutuoktiniai[0].Kontaktai;
                        if (Sutuoktiniai[0].Pastaba.Length > 0)
                        {
                            curPav += Sutuoktiniai[0].Pastaba;
                        }
                    }
                    else
                    {
                        // When the notes differ, each note stays with its own name. The literal
                        // two characters \P separate the two names, and the two contact strings in
                        // the same way.
                        curPav = Sutuoktiniai[0].VardasPavarde + Sutuoktiniai[0].Pastaba + "\\P" + Sutuoktiniai[1].VardasPavarde + Sutuoktiniai[1].Pastaba;
                        rekvizitai = Sutuoktiniai[0].Kontaktai + "\\P" + Sutuoktiniai[1].Kontaktai;
                    }
                }
                else
                {
                    // For a single owner the name and note are joined with no separator, so any
                    // spacing must already be part of pastabaPavadinime.
                    curPav = pavadinimas + pastabaPavadinime;
                    rekvizitai = kontaktai;
                }
                // This tests the owner's whole note, not each spouse's note, with a case-sensitive
                // ordinal match. Any note containing "įgal" adds the attachment line; otherwise
                // pridedama stays empty.
                if(pastabaPavadinime.Contains("įgal"))
                {
                    pridedama = "PRIDEDAMA. Įgaliojimo kopija.";
                }
                return curPav;
            }

            /// <summary>
            /// Gets the pavadinimas vardas pavarde.
            /// </summary>
            /// <returns>The pavadinimas vardas pavarde.</returns>
            public string GetPavadinimasVardasPavarde()
            {
                string curPav = "";
                if (Sutuoktiniai.Count > 0)
                {
                    // Unlike the overload with out parameters, equal but empty notes put the names
                    // apart with \P instead of joining them with " ir ".
                    if (Sutuoktiniai[0].Pastaba == Sutuoktiniai[1].Pastaba)
                    {
                        if (Sutuoktiniai[0].Pastaba.Length > 0)
                        {
                            curPav = Sutuoktiniai[0].VardasPavarde + " ir " + Sutuoktiniai[1].VardasPavarde + Sutuoktiniai[0].Pastaba;
                        }
                        else
                        {
                            curPav = Sutuoktiniai[0].VardasPavarde + "\\P" + Sutuoktiniai[1].VardasPavarde;
                        }
                    }
                    else
                    {
                        curPav = Sutuoktiniai[0].VardasPavarde + Sutuoktiniai[0].Pastaba + "\\P" + Sutuoktiniai[1].VardasPavarde + Sutuoktiniai[1].Pastaba;
                    }
                }
                else
                {
                    curPav = pavadinimas + pastabaPavadinime;
                }
                return curPav;
            }

            /// <summary>
            /// Gets the uzrasas savininkuSarasui.
            /// </summary>
            /// <returns>The uzrasas savininku sarasui.</returns>
            public string GetUzrasasSavininkuSarasui()
            {
                string curPav = "";
                // This checks Count > 1 where the other methods check Count > 0. With the two
                // entries FillSutuoktiniai creates, both checks give the same result. Spouse notes
                // and codes are left out of this list text.
                if (Sutuoktiniai.Count > 1)
                {
                    curPav =  Sutuoktiniai[0].VardasPavarde + "; " + Sutuoktiniai[1].VardasPavarde;
                }
                else if (kodasArbaGimimoData.IsNumeric())
                {
                    curPav = pavadinimas + ", im. k. " + kodasArbaGimimoData;
                }
                else
                {
                    curPav = pavadinimas;
                }
                return curPav;
            }

            /// <summary>
            /// Asmenu SarasasAktui.
            /// </summary>
            /// <param name="sklypoKadProjNr">The sklypo kad proj nr.</param>
            /// <returns>The akto dalyviai.</returns>
            public List<AktoDalyvis> GetSarasasAktui(string sklypoKadProjNr)
            {
                List<AktoDalyvis> aktoDalyvisList = new List<AktoDalyvis>();
                // There is one act participant per spouse, each with its own note and
                // authorization data. The owner-level AukstesneEilute flag and the project number
                // are copied to both.
                if (Sutuoktiniai.Count > 0)
                {
                    AktoDalyvis aktoDalyvis1 = new AktoDalyvis();
                    aktoDalyvis1.SklypoKadProjNr = sklypoKadProjNr;
                    aktoDalyvis1.Pavadinimas = Sutuoktiniai[0].VardasPavarde + Sutuoktiniai[0].Pastaba;
                    aktoDalyvis1.IgaliojimoDataNr = Sutuoktiniai[0].IgaliojimoDataNr;
                    aktoDalyvis1.AukstesneEilute = aukstesneEilute;
                    AktoDalyvis aktoDalyvis2 = new AktoDalyvis();
                    aktoDalyvis2.SklypoKadProjNr = sklypoKadProjNr;
                    aktoDalyvis2.Pavadinimas = Sutuoktiniai[1].VardasPavarde + Sutuoktiniai[1].Pastaba;
                    aktoDalyvis2.IgaliojimoDataNr = Sutuoktiniai[1].IgaliojimoDataNr;
                    aktoDalyvis2.AukstesneEilute = aukstesneEilute;
                    aktoDalyvisList.Add(aktoDalyvis1);
                    aktoDalyvisList.Add(aktoDalyvis2);
                }
                else
                {
                    AktoDalyvis aktoDalyvis1 = new AktoDalyvis();
                    aktoDalyvis1.SklypoKadProjNr = sklypoKadProjNr;
                    // The name and note are joined with no separator, the same way
                    // GetPavadinimasVardasPavarde joins them.
                    aktoDalyvis1.Pavadinimas = pavadinimas + pastabaPavadinime;
                    aktoDalyvis1.IgaliojimoDataNr = igaliojimoDataNr;
                    aktoDalyvis1.AukstesneEilute = aukstesneEilute;
                    aktoDalyvisList.Add(aktoDalyvis1);
                }
                return aktoDalyvisList;
            }

            /// <summary>
            /// Nekilnojamojo daikto įrašo identifikatorius.
            /// </summary>
            /// <returns>The identifikatorius.</returns>
            public string GetIdentifikatorius()
            {
                string identifikatorius = "";
                // The private pair takes precedence over the state pair. A "bendrai" part is
                // appended only after a non-empty "atskirai" part, so a lone "bendrai" value is
                // ignored, and the result is empty when neither "atskirai" field is set. For
                // example, privatiAtskiraiZymejimas "X1" and privatiBendraiZymejimas "Y2" give "X1
                // Y2". All four fields must be non-null because Length is read on them.
                if (this.privatiAtskiraiZymejimas.Length > 0)
                {
                    identifikatorius = privatiAtskiraiZymejimas;
                    if (this.privatiBendraiZymejimas.Length > 0)
                    {
                        identifikatorius += " " + privatiBendraiZymejimas;
                    }
                }
                else if (this.valstybineAtskiraiZymejimas.Length > 0)
                {
                    identifikatorius = valstybineAtskiraiZymejimas;
                    if (this.valstybineBendraiZymejimas.Length > 0)
                    {
                        identifikatorius += " " + valstybineBendraiZymejimas;
                    }
                }
                return identifikatorius;
            }

            /// <summary>
            /// Occurs when a property value changes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Notifies the property changed.
            /// </summary>
            /// <param name="propName">Name of the property.</param>
            public void NotifyPropertyChanged(string propName)
            {
                // PropertyChanged is null while nothing is subscribed, and this check keeps a
                // property change without listeners from throwing.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }

            /// <summary>
            /// Determines whether the specified <see cref="object" />, is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                // The as cast gives null for anything that is not a Savininkas, and the typed
                // Equals turns that null into false.
                return this.Equals(obj as Savininkas);
            }

            /// <summary>
            /// Equalses the specified other.
            /// </summary>
            /// <param name="other">The other.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public bool Equals(Savininkas other)
            {
                // Equality uses only the name and the code or birth date, so owners that differ
                // only in notes, contacts or other fields compare equal. The check other != null
                // goes through the overloaded operator, and EqualityComparer settles the null case
                // there without calling back into this method, so there is no recursion.
                return other != null &&
                       pavadinimas == other.pavadinimas &&
                       kodasArbaGimimoData == other.kodasArbaGimimoData;
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>
            /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
            /// </returns>
            public override int GetHashCode()
            {
                // This must hash exactly the fields Equals compares, so that equal owners get
                // equal hash codes. EqualityComparer returns 0 for a null string. Overflow in the
                // multiply-add wraps around under the default unchecked context.
                int hashCode = -623073827;
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(pavadinimas);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(kodasArbaGimimoData);
                return hashCode;
            }

            /// <summary>
            /// Implements the operator ==.
            /// </summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns>
            /// The result of the operator.
            /// </returns>
            public static bool operator ==(Savininkas left, Savininkas right)
            {
                // EqualityComparer handles null on either side: two nulls are equal, a single null
                // is not, and otherwise Equals(Savininkas) decides. Writing left == right here
                // would call this operator again.
                return EqualityComparer<Savininkas>.Default.Equals(left, right);
            }

            /// <summary>
            /// Implements the operator !=.
            /// </summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns>
            /// The result of the operator.
            /// </returns>
            public static bool operator !=(Savininkas left, Savininkas right)
            {
                return !(left == right);
            }

            /// <summary>
            /// Sutuoktinio struktura.
            /// </summary>
            public struct Sutuoktinis
            {
                /// <summary>
                /// Gets the vardas pavarde.
                /// </summary>
                /// <value>
                /// The vardas pavarde.
                /// </value>
                public string VardasPavarde { get; }

                /// <summary>
                /// Gets the pastaba.
                /// </summary>
                /// <value>
                /// The pastaba.
                /// </value>
                public string Pastaba { get; }

                /// <summary>
                /// Gets the gimimo data.
                /// </summary>
                /// <value>
                /// The gimimo data.
                /// </value>
                public string GimimoData { get; }

                /// <summary>
                /// Gets the kontaktai.
                /// </summary>
                /// <value>
                /// The kontaktai.
                /// </value>
                public string Kontaktai { get; }

                /// <summary>
                /// Gets the igaliojimo data nr.
                /// </summary>
                /// <value>
                /// The igaliojimo data nr.
                /// </value>
                public string IgaliojimoDataNr { get; }

                /// <summary>
                /// Initializes a new instance of the <see cref="Sutuoktinis" /> struct.
                /// </summary>
                /// <param name="vardasPavarde">The vardas pavarde.</param>
                /// <param name="pastaba">The pastaba.</param>
                /// <param name="gimimoData">The gimimo data.</param>
                /// <param name="kontaktai">The kontaktai.</param>
                /// <param name="igaliojimoDataNr">The igaliojimo data nr.</param>
                public Sutuoktinis(string vardasPavarde, string pastaba, string gimimoData, string kontaktai, string igaliojimoDataNr)
                {
                    // The struct cannot be changed after construction. GimimoData receives the
                    // owner's code-or-birth-date part for this spouse.
                    VardasPavarde = vardasPavarde;
                    Pastaba = pastaba;
                    GimimoData = gimimoData;
                    Kontaktai = kontaktai;
                    IgaliojimoDataNr = igaliojimoDataNr;
                }
            }
        }

        /// <summary>
        /// Pagrindiniai duomenys
        /// </summary>
        /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
        public partial class PagrindiniaiDuomenys : INotifyPropertyChanged
        {
            /// <summary>
            /// The plotas
            /// </summary>
            private int plotas;
            /// <summary>
            /// The mastelis
            /// </summary>
            private int mastelis;
            /// <summary>
            /// The centro koordinates
            /// </summary>
            private string centroKoordinates;
            /// <summary>
            /// The zemes sklypo plano data
            /// </summary>
            private string zemesSklypoPlanoData;
            /// <summary>
            /// The zemes sklypo plano nr
            /// </summary>
            private string zemesSklypoPlanoNr;
            /// <summary>
            /// The yra naudojimo planas
            /// </summary>
            private bool yraNaudojimoPlanas;
            /// <summary>
            /// The pastaba zemes sklypo plane
            /// </summary>
            private string pastabaZemesSklypoPlane;
            /// <summary>
            /// The sutarties data
            /// </summary>
            private string sutartiesData;
            /// <summary>
            /// The sutarties nr
            /// </summary>
            private string sutartiesNr;
            /// <summary>
            /// The sklypo eiles nr sutartyje
            /// </summary>
            private int sklypoEilesNrSutartyje;
            /// <summary>
            /// The jei skiria objektai zemes sklypo dalies nr
            /// </summary>
            private int jeiSkiriaObjektaiZemesSklypoDaliesNr;
            /// <summary>
            /// The uzsakovas
            /// </summary>
            private string uzsakovas;
            /// <summary>
            /// The uzsakovo rekvizitai
            /// </summary>
            private string uzsakovoRekvizitai;
            /// <summary>
            /// The apskritis
            /// </summary>
            private string apskritis;
            /// <summary>
            /// The savivaldybe
            /// </summary>
            private string savivaldybe;
            /// <summary>
            /// The seniunija
            /// </summary>
            private string seniunija;
            /// <summary>
            /// The gyvenviete
            /// </summary>
            private string gyvenviete;
            /// <summary>
            /// The gatve
            /// </summary>
            private string gatve;
            /// <summary>
            /// The namo nr
            /// </summary>
            private string namoNr;
            /// <summary>
            /// The sodininku bendrijos pavadinimas
            /// </summary>
            private string sodininkuBendrijosPavadinimas;
            /// <summary>
            /// The skyrius nzt
            /// </summary>
            private string skyriusNZT;
            /// <summary>
            /// The kadastro nr
            /// </summary>
            private string kadastroNr;
            /// <summary>
            /// The kadastro vietoves pavadinimas
            /// </summary>
            private string kadastroVietovesPavadinimas;
            /// <summary>
            /// The unikalus nr
            /// </summary>
            private string unikalusNr;
            /// <summary>
            /// The projektinis nr
            /// </summary>
            private string projektinisNr;
            /// <summary>
            /// The iregistruotas suprojektuotas plotas
            /// </summary>
            private int iregistruotasSuprojektuotasPlotas;
            /// <summary>
            /// The nasumo balas
            /// </summary>
            private double nasumoBalas;
            /// <summary>
            /// The pastaba nasumo balo skaiciavime
            /// </summary>
            private string pastabaNasumoBaloSkaiciavime;
            /// <summary>
            /// The kadastro duomenu lapo data
            /// </summary>
            private string kadastroDuomenuLapoData;
            /// <summary>
            /// The kadastro duomenu lapo nr
            /// </summary>
            private string kadastroDuomenuLapoNr;
            /// <summary>
            /// The pastaba p plape
            /// </summary>
            private string pastabaPPlape;
            /// <summary>
            /// The pertvarkymo budas s p3 lape
            /// </summary>
            private string pertvarkymoBudasSP3lape;
            /// <summary>
            /// The teikimo situacijos brezinio data
            /// </summary>
            private string teikimoSituacijosBrezinioData;
            /// <summary>
            /// The ariama ha
            /// </summary>
            private string ariamaHa;
            /// <summary>
            /// The sodai ha
            /// </summary>
            private string sodaiHa;
            /// <summary>
            /// The pievos ha
            /// </summary>
            private string pievosHa;
            /// <summary>
            /// The miskas ha
            /// </summary>
            private string miskasHa;
            /// <summary>
            /// The keliai ha
            /// </summary>
            private string keliaiHa;
            /// <summary>
            /// The uzstatyta ha
            /// </summary>
            private string uzstatytaHa;
            /// <summary>
            /// The vandenys ha
            /// </summary>
            private string vandenysHa;
            /// <summary>
            /// The zeldiniai ha
            /// </summary>
            private string zeldiniaiHa;
            /// <summary>
            /// The pelkes ha
            /// </summary>
            private string pelkesHa;
            /// <summary>
            /// The pazeista ha
            /// </summary>
            private string pazeistaHa;
            /// <summary>
            /// The nenaudojama ha
            /// </summary>
            private string nenaudojamaHa;
            /// <summary>
            /// The nusausinta ha
            /// </summary>
            private string nusausintaHa;
            /// <summary>
            /// The paskirtis
            /// </summary>
            private int paskirtis;
            /// <summary>
            /// The budas
            /// </summary>
            private int budas;
            /// <summary>
            /// The budas2
            /// </summary>
            private int budas2;
            /// <summary>
            /// The budas2 plotas
            /// </summary>
            private int budas2Plotas;
            /// <summary>
            /// The budas3
            /// </summary>
            private int budas3;
            /// <summary>
            /// The budas3 plotas
            /// </summary>
            private int budas3Plotas;
            /// <summary>
            /// The formavimo dokumento tipas
            /// </summary>
            private string formavimoDokumentoTipas;
            /// <summary>
            /// The formavimo dokumento data
            /// </summary>
            private string formavimoDokumentoData;
            /// <summary>
            /// The formavimo dokumento nr
            /// </summary>
            private string formavimoDokumentoNr;
            /// <summary>
            /// The formavimo dokumento subjektas sprendimo tipas
            /// </summary>
            private string formavimoDokumentoSubjektasSprendimoTipas;
            /// <summary>
            /// The formavimo dokumento duomenis naudoti i pape
            /// </summary>
            private bool formavimoDokumentoDuomenisNaudotiIPlape;

            /// <summary>
            /// The ribu pazenklinimo akto data
            /// </summary>
            private string ribuPazenklinimoAktoData;
            /// <summary>
            /// The ribu pazenklinimo akto eiles nr
            /// </summary>
            private int ribuPazenklinimoAktoEilesNr;
            /// <summary>
            /// The ribu pazenklinimo akto nr
            /// </summary>
            private string ribuPazenklinimoAktoNr;

            /// <summary>
            /// The zenklinama vadovaujantis kitais dokumentais
            /// </summary>
            private string zenklinamaVadovaujantisKitaisDokumentais;
            /// <summary>
            /// The skelbimas
            /// </summary>
            private string skelbimas;


            //Automatinio plano pildymui
            /// <summary>
            /// The ariama m
            /// </summary>
            private string ariamaM;
            /// <summary>
            /// The sodai m
            /// </summary>
            private string sodaiM;
            /// <summary>
            /// The pievos m
            /// </summary>
            private string pievosM;
            /// <summary>
            /// The miskas m
            /// </summary>
            private string miskasM;
            /// <summary>
            /// The keliai m
            /// </summary>
            private string keliaiM;
            /// <summary>
            /// The uzstatyta m
            /// </summary>
            private string uzstatytaM;
            /// <summary>
            /// The vandenys m
            /// </summary>
            private string vandenysM;
            /// <summary>
            /// The zeldiniai m
            /// </summary>
            private string zeldiniaiM;
            /// <summary>
            /// The pelkes m
            /// </summary>
            private string pelkesM;
            /// <summary>
            /// The pazeista m
            /// </summary>
            private string pazeistaM;
            /// <summary>
            /// The nenaudojama m
            /// </summary>
            private string nenaudojamaM;
            /// <summary>
            /// The nusausinta m
            /// </summary>
            private string nusausintaM;

            /// <summary>
            /// The budas plotas
            /// </summary>
            private int budasPlotas;

            /// <summary>
            /// Gets or sets the plotas.
            /// </summary>
            /// <value>
            /// The plotas.
            /// </value>
            public int Plotas
            {
                get
                {
                    return plotas;
                }

                set
                {
                    // Every property of this class follows the same pattern: the backing field is
                    // updated, and PropertyChanged fires with the property's own name, only when
                    // the new value differs from the stored one.
                    if (plotas != value)
                    {
                        plotas = value;
                        NotifyPropertyChanged("Plotas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the mastelis.
            /// </summary>
            /// <value>
            /// The mastelis.
            /// </value>
            public int Mastelis
            {
                get
                {
                    return mastelis;
                }

                set
                {
                    if (mastelis != value)
                    {
                        mastelis = value;
                        NotifyPropertyChanged("Mastelis");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the centro koordinates.
            /// </summary>
            /// <value>
            /// The centro koordinates.
            /// </value>
            public string CentroKoordinates
            {
                get
                {
                    return centroKoordinates;
                }

                set
                {
                    if (centroKoordinates != value)
                    {
                        centroKoordinates = value;
                        NotifyPropertyChanged("CentroKoordinates");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the zemes sklypo plano data.
            /// </summary>
            /// <value>
            /// The zemes sklypo plano data.
            /// </value>
            public string ZemesSklypoPlanoData
            {
                get
                {
                    return zemesSklypoPlanoData;
                }

                set
                {
                    if (zemesSklypoPlanoData != value)
                    {
                        zemesSklypoPlanoData = value;
                        NotifyPropertyChanged("ZemesSklypoPlanoData");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the zemes sklypo plano nr.
            /// </summary>
            /// <value>
            /// The zemes sklypo plano nr.
            /// </value>
            public string ZemesSklypoPlanoNr
            {
                get
                {
                    return zemesSklypoPlanoNr;
                }

                set
                {
                    if (zemesSklypoPlanoNr != value)
                    {
                        zemesSklypoPlanoNr = value;
                        NotifyPropertyChanged("ZemesSklypoPlanoNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets a value indicating whether [yra naudojimo planas].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [yra naudojimo planas]; otherwise, <c>false</c>.
            /// </value>
            public bool YraNaudojimoPlanas
            {
                get
                {
                    return yraNaudojimoPlanas;
                }

                set
                {
                    if (yraNaudojimoPlanas != value)
                    {
                        yraNaudojimoPlanas = value;
                        NotifyPropertyChanged("YraNaudojimoPlanas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the pastaba zemes sklypo plane.
            /// </summary>
            /// <value>
            /// The pastaba zemes sklypo plane.
            /// </value>
            public string PastabaZemesSklypoPlane
            {
                get
                {
                    return pastabaZemesSklypoPlane;
                }

                set
                {
                    if (pastabaZemesSklypoPlane != value)
                    {
                        pastabaZemesSklypoPlane = value;
                        NotifyPropertyChanged("PastabaZemesSklypoPlane");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the sutarties data.
            /// </summary>
            /// <value>
            /// The sutarties data.
            /// </value>
            public string SutartiesData
            {
                get
                {
                    return sutartiesData;
                }

                set
                {
                    if (sutartiesData != value)
                    {
                        sutartiesData = value;
                        NotifyPropertyChanged("SutartiesData");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the sutarties nr.
            /// </summary>
            /// <value>
            /// The sutarties nr.
            /// </value>
            public string SutartiesNr
            {
                get
                {
                    return sutartiesNr;
                }

                set
                {
                    if (sutartiesNr != value)
                    {
                        sutartiesNr = value;
                        NotifyPropertyChanged("SutartiesNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the sklypo eiles nr sutartyje.
            /// </summary>
            /// <value>
            /// The sklypo eiles nr sutartyje.
            /// </value>
            public int SklypoEilesNrSutartyje
            {
                get
                {
                    return sklypoEilesNrSutartyje;
                }

                set
                {
                    if (sklypoEilesNrSutartyje != value)
                    {
                        sklypoEilesNrSutartyje = value;
                        NotifyPropertyChanged("SklypoEilesNrSutartyje");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the jei skiria objektai zemes sklypo dalies nr.
            /// </summary>
            /// <value>
            /// The jei skiria objektai zemes sklypo dalies nr.
            /// </value>
            public int JeiSkiriaObjektaiZemesSklypoDaliesNr
            {
                get
                {
                    return jeiSkiriaObjektaiZemesSklypoDaliesNr;
                }

                set
                {
                    if (jeiSkiriaObjektaiZemesSklypoDaliesNr != value)
                    {
                        jeiSkiriaObjektaiZemesSklypoDaliesNr = value;
                        NotifyPropertyChanged("JeiSkiriaObjektaiZemesSklypoDaliesNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the uzsakovas.
            /// </summary>
            /// <value>
            /// The uzsakovas.
            /// </value>
            public string Uzsakovas
            {
                get
                {
                    return uzsakovas;
                }

                set
                {
                    if (uzsakovas != value)
                    {
                        uzsakovas = value;
                        NotifyPropertyChanged("Uzsakovas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the uzsakovo rekvizitai.
            /// </summary>
            /// <value>
            /// The uzsakovo rekvizitai.
            /// </value>
            public string UzsakovoRekvizitai
            {
                get
                {
                    return uzsakovoRekvizitai;
                }

                set
                {
                    if (uzsakovoRekvizitai != value)
                    {
                        uzsakovoRekvizitai = value;
                        NotifyPropertyChanged("UzsakovoRekvizitai");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the apskritis.
            /// </summary>
            /// <value>
            /// The apskritis.
            /// </value>
            public string Apskritis
            {
                get
                {
                    return apskritis;
                }

                set
                {
                    if (apskritis != value)
                    {
                        apskritis = value;
                        NotifyPropertyChanged("Apskritis");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the savivaldybe.
            /// </summary>
            /// <value>
            /// The savivaldybe.
            /// </value>
            public string Savivaldybe
            {
                get
                {
                    return savivaldybe;
                }

                set
                {
                    if (savivaldybe != value)
                    {
                        savivaldybe = value;
                        NotifyPropertyChanged("Savivaldybe");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the seniunija.
            /// </summary>
            /// <value>
            /// The seniunija.
            /// </value>
            public string Seniunija
            {
                get
                {
                    return seniunija;
                }

                set
                {
                    if (seniunija != value)
                    {
                        seniunija = value;
                        NotifyPropertyChanged("Seniunija");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the gyvenviete.
            /// </summary>
            /// <value>
            /// The gyvenviete.
            /// </value>
            public string Gyvenviete
            {
                get
                {
                    return gyvenviete;
                }

                set
                {
                    if (gyvenviete != value)
                    {
                        gyvenviete = value;
                        NotifyPropertyChanged("Gyvenviete");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the gatve.
            /// </summary>
            /// <value>
            /// The gatve.
            /// </value>
            public string Gatve
            {
                get
                {
                    return gatve;
                }

                set
                {
                    if (gatve != value)
                    {
                        gatve = value;
                        NotifyPropertyChanged("Gatve");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the namo nr.
            /// </summary>
            /// <value>
            /// The namo nr.
            /// </value>
            public string NamoNr
            {
                get
                {
                    return namoNr;
                }

                set
                {
                    if (namoNr != value)
                    {
                        namoNr = value;
                        NotifyPropertyChanged("NamoNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the sodininku bendrijos pavadinimas.
            /// </summary>
            /// <value>
            /// The sodininku bendrijos pavadinimas.
            /// </value>
            public string SodininkuBendrijosPavadinimas
            {
                get
                {
                    return sodininkuBendrijosPavadinimas;
                }

                set
                {
                    if (sodininkuBendrijosPavadinimas != value)
                    {
                        sodininkuBendrijosPavadinimas = value;
                        NotifyPropertyChanged("SodininkuBendrijosPavadinimas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the skyrius nzt.
            /// </summary>
            /// <value>
            /// The skyrius nzt.
            /// </value>
            public string SkyriusNZT
            {
                get
                {
                    return skyriusNZT;
                }

                set
                {
                    if (skyriusNZT != value)
                    {
                        skyriusNZT = value;
                        NotifyPropertyChanged("SkyriusNZT");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the kadastro nr.
            /// </summary>
            /// <value>
            /// The kadastro nr.
            /// </value>
            public string KadastroNr
            {
                get
                {
                    return kadastroNr;
                }

                set
                {
                    if (kadastroNr != value)
                    {
                        kadastroNr = value;
                        NotifyPropertyChanged("KadastroNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the kadastro vietoves pavadinimas.
            /// </summary>
            /// <value>
            /// The kadastro vietoves pavadinimas.
            /// </value>
            public string KadastroVietovesPavadinimas
            {
                get
                {
                    return kadastroVietovesPavadinimas;
                }

                set
                {
                    if (kadastroVietovesPavadinimas != value)
                    {
                        kadastroVietovesPavadinimas = value;
                        NotifyPropertyChanged("KadastroVietovesPavadinimas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the unikalus nr.
            /// </summary>
            /// <value>
            /// The unikalus nr.
            /// </value>
            public string UnikalusNr
            {
                get
                {
                    return unikalusNr;
                }

                set
                {
                    if (unikalusNr != value)
                    {
                        unikalusNr = value;
                        NotifyPropertyChanged("UnikalusNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the projektinis nr.
            /// </summary>
            /// <value>
            /// The projektinis nr.
            /// </value>
            public string ProjektinisNr
            {
                get
                {
                    return projektinisNr;
                }

                set
                {
                    if (projektinisNr != value)
                    {
                        projektinisNr = value;
                        NotifyPropertyChanged("ProjektinisNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the iregistruotas suprojektuotas plotas.
            /// </summary>
            /// <value>
            /// The iregistruotas suprojektuotas plotas.
            /// </value>
            public int IregistruotasSuprojektuotasPlotas
            {
                get
                {
                    return iregistruotasSuprojektuotasPlotas;
                }

                set
                {
                    if (iregistruotasSuprojektuotasPlotas != value)
                    {
                        iregistruotasSuprojektuotasPlotas = value;
                        NotifyPropertyChanged("IregistruotasSuprojektuotasPlotas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the nasumo balas.
            /// </summary>
            /// <value>
            /// The nasumo balas.
            /// </value>
            public double NasumoBalas
            {
                get
                {
                    return nasumoBalas;
                }

                set
                {
                    // A NaN value never compares equal to itself, so assigning NaN raises
                    // PropertyChanged every time, even when the stored value is already NaN.
                    if (nasumoBalas != value)
                    {
                        nasumoBalas = value;
                        NotifyPropertyChanged("NasumoBalas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the pastaba nasumo balo skaiciavime.
            /// </summary>
            /// <value>
            /// The pastaba nasumo balo skaiciavime.
            /// </value>
            public string PastabaNasumoBaloSkaiciavime
            {
                get
                {
                    return pastabaNasumoBaloSkaiciavime;
                }

                set
                {
                    if (pastabaNasumoBaloSkaiciavime != value)
                    {
                        pastabaNasumoBaloSkaiciavime = value;
                        NotifyPropertyChanged("PastabaNasumoBaloSkaiciavime");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the kadastro duomenu lapo data.
            /// </summary>
            /// <value>
            /// The kadastro duomenu lapo data.
            /// </value>
            public string KadastroDuomenuLapoData
            {
                get
                {
                    return kadastroDuomenuLapoData;
                }

                set
                {
                    if (kadastroDuomenuLapoData != value)
                    {
                        kadastroDuomenuLapoData = value;
                        NotifyPropertyChanged("KadastroDuomenuLapoData");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the kadastro duomenu lapo nr.
            /// </summary>
            /// <value>
            /// The kadastro duomenu lapo nr.
            /// </value>
            public string KadastroDuomenuLapoNr
            {
                get
                {
                    return kadastroDuomenuLapoNr;
                }

                set
                {
                    if (kadastroDuomenuLapoNr != value)
                    {
                        kadastroDuomenuLapoNr = value;
                        NotifyPropertyChanged("KadastroDuomenuLapoNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the pastaba p plape.
            /// </summary>
            /// <value>
            /// The pastaba p plape.
            /// </value>
            public string PastabaPPlape
            {
                get
                {
                    return pastabaPPlape;
                }

                set
                {
                    if (pastabaPPlape != value)
                    {
                        pastabaPPlape = value;
                        NotifyPropertyChanged("PastabaPPlape");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the pertvarkymo budas s P3.
            /// </summary>
            /// <value>
            /// The pertvarkymo budas s P3.
            /// </value>
            public string PertvarkymoBudasSP3lape
            {
                get
                {
                    return pertvarkymoBudasSP3lape;
                }

                set
                {
                    if (pertvarkymoBudasSP3lape != value)
                    {
                        pertvarkymoBudasSP3lape = value;
                        NotifyPropertyChanged("PertvarkymoBudasSP3lape");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the teikimo situacijos brezinio data.
            /// </summary>
            /// <value>
            /// The teikimo situacijos brezinio data.
            /// </value>
            public string TeikimoSituacijosBrezinioData
            {
                get
                {
                    return teikimoSituacijosBrezinioData;
                }

                set
                {
                    if (teikimoSituacijosBrezinioData != value)
                    {
                        teikimoSituacijosBrezinioData = value;
                        NotifyPropertyChanged("TeikimoSituacijosBrezinioData");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the ariama ha.
            /// </summary>
            /// <value>
            /// The ariama ha.
            /// </value>
            public string AriamaHa
            {
                // The area for each land-use type is kept as text. The setter stores whatever
                // string it is given, and nothing here parses or validates it.
                get
                {
                    return ariamaHa;
                }

                set
                {
                    if (ariamaHa != value)
                    {
                        ariamaHa = value;
                        NotifyPropertyChanged("AriamaHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the sodai ha.
            /// </summary>
            /// <value>
            /// The sodai ha.
            /// </value>
            public string SodaiHa
            {
                get
                {
                    return sodaiHa;
                }

                set
                {
                    if (sodaiHa != value)
                    {
                        sodaiHa = value;
                        NotifyPropertyChanged("SodaiHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the pievos ha.
            /// </summary>
            /// <value>
            /// The pievos ha.
            /// </value>
            public string PievosHa
            {
                get
                {
                    return pievosHa;
                }

                set
                {
                    if (pievosHa != value)
                    {
                        pievosHa = value;
                        NotifyPropertyChanged("PievosHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the miskas ha.
            /// </summary>
            /// <value>
            /// The miskas ha.
            /// </value>
            public string MiskasHa
            {
                get
                {
                    return miskasHa;
                }

                set
                {
                    if (miskasHa != value)
                    {
                        miskasHa = value;
                        NotifyPropertyChanged("MiskasHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the keliai ha.
            /// </summary>
            /// <value>
            /// The keliai ha.
            /// </value>
            public string KeliaiHa
            {
                get
                {
                    return keliaiHa;
                }

                set
                {
                    if (keliaiHa != value)
                    {
                        keliaiHa = value;
                        NotifyPropertyChanged("KeliaiHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the uzstatyta ha.
            /// </summary>
            /// <value>
            /// The uzstatyta ha.
            /// </value>
            public string UzstatytaHa
            {
                get
                {
                    return uzstatytaHa;
                }

                set
                {
                    if (uzstatytaHa != value)
                    {
                        uzstatytaHa = value;
                        NotifyPropertyChanged("UzstatytaHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the vandenys ha.
            /// </summary>
            /// <value>
            /// The vandenys ha.
            /// </value>
            public string VandenysHa
            {
                get
                {
                    return vandenysHa;
                }

                set
                {
                    if (vandenysHa != value)
                    {
                        vandenysHa = value;
                        NotifyPropertyChanged("VandenysHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the zeldiniai ha.
            /// </summary>
            /// <value>
            /// The zeldiniai ha.
            /// </value>
            public string ZeldiniaiHa
            {
                get
                {
                    return zeldiniaiHa;
                }

                set
                {
                    if (zeldiniaiHa != value)
                    {
                        zeldiniaiHa = value;
                        NotifyPropertyChanged("ZeldiniaiHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the pelkes ha.
            /// </summary>
            /// <value>
            /// The pelkes ha.
            /// </value>
            public string PelkesHa
            {
                get
                {
                    return pelkesHa;
                }

                set
                {
                    if (pelkesHa != value)
                    {
                        pelkesHa = value;
                        NotifyPropertyChanged("PelkesHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the pazeista ha.
            /// </summary>
            /// <value>
            /// The pazeista ha.
            /// </value>
            public string PazeistaHa
            {
                get
                {
                    return pazeistaHa;
                }

                set
                {
                    if (pazeistaHa != value)
                    {
                        pazeistaHa = value;
                        NotifyPropertyChanged("PazeistaHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the nenaudojama ha.
            /// </summary>
            /// <value>
            /// The nenaudojama ha.
            /// </value>
            public string NenaudojamaHa
            {
                get
                {
                    return nenaudojamaHa;
                }

                set
                {
                    if (nenaudojamaHa != value)
                    {
                        nenaudojamaHa = value;
                        NotifyPropertyChanged("NenaudojamaHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the nusausinta ha.
            /// </summary>
            /// <value>
            /// The nusausinta ha.
            /// </value>
            public string NusausintaHa
            {
                get
                {
                    return nusausintaHa;
                }

                set
                {
                    if (nusausintaHa != value)
                    {
                        nusausintaHa = value;
                        NotifyPropertyChanged("NusausintaHa");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the paskirtis.
            /// </summary>
            /// <value>
            /// The paskirtis.
            /// </value>
            public int Paskirtis
            {
                get
                {
                    return paskirtis;
                }

                set
                {
                    if (paskirtis != value)
                    {
                        paskirtis = value;
                        NotifyPropertyChanged("Paskirtis");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the budas.
            /// </summary>
            /// <value>
            /// The budas.
            /// </value>
            public int Budas
            {
                get
                {
                    return budas;
                }

                set
                {
                    if (budas != value)
                    {
                        budas = value;
                        NotifyPropertyChanged("Budas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the budas2.
            /// </summary>
            /// <value>
            /// The budas2.
            /// </value>
            public int Budas2
            {
                get
                {
                    return budas2;
                }

                set
                {
                    if (budas2 != value)
                    {
                        budas2 = value;
                        NotifyPropertyChanged("Budas2");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the budas2 plotas.
            /// </summary>
            /// <value>
            /// The budas2 plotas.
            /// </value>
            public int Budas2Plotas
            {
                get
                {
                    return budas2Plotas;
                }

                set
                {
                    if (budas2Plotas != value)
                    {
                        budas2Plotas = value;
                        NotifyPropertyChanged("Budas2Plotas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the budas3.
            /// </summary>
            /// <value>
            /// The budas3.
            /// </value>
            public int Budas3
            {
                get
                {
                    return budas3;
                }

                set
                {
                    if (budas3 != value)
                    {
                        budas3 = value;
                        NotifyPropertyChanged("Budas3");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the budas3 plotas.
            /// </summary>
            /// <value>
            /// The budas3 plotas.
            /// </value>
            public int Budas3Plotas
            {
                get
                {
                    return budas3Plotas;
                }

                set
                {
                    if (budas3Plotas != value)
                    {
                        budas3Plotas = value;
                        NotifyPropertyChanged("Budas3Plotas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the formavimo dokumento tipas.
            /// </summary>
            /// <value>
            /// The formavimo dokumento tipas.
            /// </value>
            public string FormavimoDokumentoTipas
            {
                get
                {
                    return formavimoDokumentoTipas;
                }

                set
                {
                    if (formavimoDokumentoTipas != value)
                    {
                        formavimoDokumentoTipas = value;
                        NotifyPropertyChanged("FormavimoDokumentoTipas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the formavimo dokumento data.
            /// </summary>
            /// <value>
            /// The formavimo dokumento data.
            /// </value>
            public string FormavimoDokumentoData
            {
                get
                {
                    return formavimoDokumentoData;
                }

                set
                {
                    if (formavimoDokumentoData != value)
                    {
                        formavimoDokumentoData = value;
                        NotifyPropertyChanged("FormavimoDokumentoData");
                    }
                }
            }

            /// <summary>
            /// Gets or sets the formavimo dokumento nr.
            /// </summary>
            /// <value>
            /// The formavimo dokumento nr.
            /// </value>
            public string FormavimoDokumentoNr
            {
                get
                {
                    return formavimoDokumentoNr;
                }

                set
                {
                    if (formavimoDokumentoNr != value)
                    {
                        formavimoDokumentoNr = value;
                        NotifyPropertyChanged("FormavimoDokumentoNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the formavimo dokumento subjektas sprendimo tipas.
            /// </summary>
            /// <value>
            /// The formavimo dokumento subjektas sprendimo tipas.
            /// </value>
            public string FormavimoDokumentoSubjektasSprendimoTipas
            {
                get
                {
                    return formavimoDokumentoSubjektasSprendimoTipas;
                }

                set
                {
                    if (formavimoDokumentoSubjektasSprendimoTipas != value)
                    {
                        formavimoDokumentoSubjektasSprendimoTipas = value;
                        NotifyPropertyChanged("FormavimoDokumentoSubjektasSprendimoTipas");
                    }
                }
            }
            /// <summary>
            /// Gets or sets a value indicating whether [formavimo dokumento duomenis naudoti i pape].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [formavimo dokumento duomenis naudoti i pape]; otherwise, <c>false</c>.
            /// </value>
            public bool FormavimoDokumentoDuomenisNaudotiIPlape
            {
                get => formavimoDokumentoDuomenisNaudotiIPlape;
                set
                {
                    if (formavimoDokumentoDuomenisNaudotiIPlape != value)
                    {
                        formavimoDokumentoDuomenisNaudotiIPlape = value;
                        NotifyPropertyChanged("FormavimoDokumentoDuomenisNaudotiIPlape");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the ribu pazenklinimo akto data.
            /// </summary>
            /// <value>
            /// The ribu pazenklinimo akto data.
            /// </value>
            public string RibuPazenklinimoAktoData
            {
                get => ribuPazenklinimoAktoData;
                set
                {
                    if (ribuPazenklinimoAktoData != value)
                    {
                        ribuPazenklinimoAktoData = value;
                        NotifyPropertyChanged("RibuPazenklinimoAktoData");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the ribu pazenklinimo akto eiles nr.
            /// </summary>
            /// <value>
            /// The ribu pazenklinimo akto eiles nr.
            /// </value>
            public int RibuPazenklinimoAktoEilesNr
            {
                get => ribuPazenklinimoAktoEilesNr;
                set
                {
                    if (ribuPazenklinimoAktoEilesNr != value)
                    {
                        ribuPazenklinimoAktoEilesNr = value;
                        NotifyPropertyChanged("RibuPazenklinimoAktoEilesNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the ribu pazenklinimo akto nr.
            /// </summary>
            /// <value>
            /// The ribu pazenklinimo akto nr.
            /// </value>
            public string RibuPazenklinimoAktoNr
            {
                get => ribuPazenklinimoAktoNr;
                set
                {
                    if (ribuPazenklinimoAktoNr != value)
                    {
                        ribuPazenklinimoAktoNr = value;
                        NotifyPropertyChanged("RibuPazenklinimoAktoNr");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the zenklinama vadovaujantis kitais dokumentais.
            /// </summary>
            /// <value>
            /// The zenklinama vadovaujantis kitais dokumentais.
            /// </value>
            public string ZenklinamaVadovaujantisKitaisDokumentais
            {
                get => zenklinamaVadovaujantisKitaisDokumentais;
                set
                {
                    if (zenklinamaVadovaujantisKitaisDokumentais != value)
                    {
                        zenklinamaVadovaujantisKitaisDokumentais = value;
                        NotifyPropertyChanged("ZenklinamaVadovaujantisKitaisDokumentais");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the Skelbimas apie objektu ivykimo vieta.
            /// </summary>
            /// <value>
            /// The skelbimas.
            /// </value>
            public string Skelbimas
            {
                get => skelbimas;
                set
                {
                    if (skelbimas != value)
                    {
                        skelbimas = value;
                        NotifyPropertyChanged("Skelbimas");
                    }
                }
            }

            /// <summary>
            /// Gets or sets the ariama m.
            /// </summary>
            /// <value>
            /// The ariama m.
            /// </value>
            public string AriamaM
            {
                // The M values are plain strings, like the Ha values above, and are stored without
                // conversion.
                get
                {
                    return ariamaM;
                }

                set
                {
                    if (ariamaM != value)
                    {
                        ariamaM = value;
                        NotifyPropertyChanged("AriamaM");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the sodai m.
            /// </summary>
            /// <value>
            /// The sodai m.
            /// </value>
            public string SodaiM
            {
                get
                {
                    return sodaiM;
                }

                set
                {
                    if (sodaiM != value)
                    {
                        sodaiM = value;
                        NotifyPropertyChanged("SodaiM");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the pievos m.
            /// </summary>
            /// <value>
            /// The pievos m.
            /// </value>
            public string PievosM
            {
                get
                {
                    return pievosM;
                }

                set
                {
                    if (pievosM != value)
                    {
                        pievosM = value;
                        NotifyPropertyChanged("PievosM");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the miskas m.
            /// </summary>
            /// <value>
            /// The miskas m.
            /// </value>
            public string MiskasM
            {
                get
                {
                    return miskasM;
                }

                set
                {
                    if (miskasM != value)
                    {
                        miskasM = value;
                        NotifyPropertyChanged("MiskasM");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the keliai m.
            /// </summary>
            /// <value>
            /// The keliai m.
            /// </value>
            public string KeliaiM
            {
                get
                {
                    return keliaiM;
                }

                set
                {
                    if (keliaiM != value)
                    {
                        keliaiM = value;
                        NotifyPropertyChanged("KeliaiM");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the uzstatyta m.
            /// </summary>
            /// <value>
            /// The uzstatyta m.
            /// </value>
            public string UzstatytaM
            {
                get
                {
                    return uzstatytaM;
                }

                set
                {
                    if (uzstatytaM != value)
                    {
                        uzstatytaM = value;
                        NotifyPropertyChanged("UzstatytaM");
                    }
                }
            }
            /// <summary>
            /// Gets or sets the vandenys m.
            /// </summary>
            /// <value>
            /// The vandenys m.
            /// </value>
            public string VandenysM
            {
                get
                {
                    return vandenysM;
                }

                set
                {
                    if (vandenysM != value)
                    {
                        vandenysM = value;
                        NotifyPropertyChanged("VandenysM");
                    }
                }
            }
        }
    }
}
