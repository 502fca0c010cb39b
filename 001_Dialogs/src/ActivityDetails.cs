/*
 * Holds the surveyor's or company's details, loads them from a JSON data file and builds the text
 * phrases that documents use. The path of the active data file is kept in a separate text file in
 * the user's application data folder. The constructor follows that path, or falls back to
 * VeiklosDuomenys.json in the same folder. Save writes the JSON and then records its full path in
 * the text file, and Open does the same after reading the chosen file. The getters join fields
 * into Lithuanian phrases, and YraImone chooses between the company name and the first
 * specialist's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;

namespace ZKada
{
    // Matininko arba įmonės veiklos duomenys. Saugomi aktyviame veiklos duomenų faile (JSON),
    // kurio kelias įrašytas vartotojo programos duomenų aplanke.
    public partial class ActivityDetails : INotifyPropertyChanged
    {
        public partial class Specialistas
        {
            public string Pareigos { get; set; } = "";
            public string VardasPavarde { get; set; } = "";
            public string KvalPazNr { get; set; } = "";
        }

        public string Pavadinimas { get; set; } = "";
        public string PavadinimasKilmininkas { get; set; } = "";
        public string VadovoPareigos { get; set; } = "";
        public string VadovoPareigosNaudininkas { get; set; } = "";
        public string VadovoVardasPavarde { get; set; } = "";
        public string VadovoVardasPavardeNaudininkas { get; set; } = "";
        public string Kodas { get; set; } = "";
        public string Adresas { get; set; } = "";
        public string ElPastas { get; set; } = "";
        public string Telefonas { get; set; } = "";
        public string BankoSaskaita { get; set; } = "";
        public string SudarymoVieta { get; set; } = "";
        public string GeodeziniaiInstrumentai { get; set; } = "";
        /// <summary>
        /// Decides which name is used by SetBuyerData, GetVykdytojas, GetRekvizitai and
        /// GetSpecialistas: the company name (or its genitive) when true, otherwise the first
        /// specialist's name.
        /// </summary>
        public bool YraImone { get; set; }
        public List<Specialistas> Specialistai { get; set; } = new List<Specialistas>();

        // Vadovo pareigos ir jų naudininkas
        private static readonly Dictionary<string, string> pareigosNaudininkas = new Dictionary<string, string>
        {
            { "direktorius", "direktoriui" }, { "direktorė", "direktorei" },
            { "vadovas", "vadovui" }, { "vadovė", "vadovei" },
            { "generalinis direktorius", "generaliniam direktoriui" }, { "generalinė direktorė", "generalinei direktorei" },
            { "savininkas", "savininkui" }, { "savininkė", "savininkei" }
        };

        /// <summary>
        /// JsonIgnore keeps this computed list out of the saved file. A new list is built on each
        /// call, so changing it does not change the dictionary.
        /// </summary>
        [JsonIgnore]
        public List<string> GalimosVadovoPareigos => new List<string>(pareigosNaudininkas.Keys);

        public event PropertyChangedEventHandler PropertyChanged;

        private static readonly string nustatymuAplankas = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZKada");
        /// <summary>
        /// Text file holding the full path of the active data file. The constructor reads it, and
        /// Save and Open rewrite it.
        /// </summary>
        private static readonly string aktyvausFailoNuoroda = Path.Combine(nustatymuAplankas, "AktyvusVeiklosDuomenuFailas.txt");
        /// <summary>
        /// Path of the active data file. Save and GetFileName use it, and SaveAs and Open change
        /// it.
        /// </summary>
        private string failas;

        public ActivityDetails()
        {
            // Trim drops the line end or spaces around the stored path. If the stored file no
            // longer exists, the fields keep their defaults, but failas keeps that path, so the
            // next Save recreates the file there.
            failas = File.Exists(aktyvausFailoNuoroda) ? File.ReadAllText(aktyvausFailoNuoroda).Trim() : Path.Combine(nustatymuAplankas, "VeiklosDuomenys.json");
            if (File.Exists(failas))
            {
                Skaityk(failas);
            }
        }

        public string GetFileName() => Path.GetFileName(failas);

        public void Save()
        {
            // GetFullPath comes first so that a bare file name still yields a directory; the
            // folder is created before the write so that WriteAllText does not fail on a missing
            // folder.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(failas)));
            File.WriteAllText(failas, JsonConvert.SerializeObject(this, Formatting.Indented));
            Directory.CreateDirectory(nustatymuAplankas);
            // The path is recorded only after the data file has been written, so it points to a
            // file that exists.
            File.WriteAllText(aktyvausFailoNuoroda, Path.GetFullPath(failas));
        }

        public void SaveAs()
        {
            using (var fd = new System.Windows.Forms.SaveFileDialog { Filter = "Veiklos duomenys (*.json)|*.json", FileName = GetFileName(), Title = "Išsaugoti veiklos duomenis" })
            {
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // failas is changed before Save so that both the JSON and the recorded path
                    // use the new file. On Cancel, nothing changes.
                    failas = fd.FileName;
                    Save();
                }
            }
        }

        public void Open()
        {
            using (var fd = new System.Windows.Forms.OpenFileDialog { Filter = "Veiklos duomenys (*.json)|*.json", CheckFileExists = true, Title = "Atverti veiklos duomenis" })
            {
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The file is read before failas is changed, so if reading throws, the active
                    // path and the recorded path stay as they were.
                    Skaityk(fd.FileName);
                    failas = fd.FileName;
                    Directory.CreateDirectory(nustatymuAplankas);
                    File.WriteAllText(aktyvausFailoNuoroda, Path.GetFullPath(failas));
                }
            }
        }

        private void Skaityk(string kelias)
        {
            // The list is reset so that a file without Specialistai does not keep the previous
            // file's specialists. Other properties missing from the file keep their current
            // values.
            Specialistai = new List<Specialistas>();
            JsonConvert.PopulateObject(File.ReadAllText(kelias), this, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            // An empty property name tells listeners that every property may have changed, so
            // bound views reread them all.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        public void SetBuyerData(ref JalveBex.BuyerData buyer)
        {
            // When the details are not a company's, the buyer name is the first specialist's name,
            // or "" if there is none.
            buyer.Pavadinimas = YraImone ? Pavadinimas : Get1SpecialistoVardasPavarde();
            buyer.Adresas = Adresas;
            buyer.Kodas = Kodas;
            buyer.ElPastas = ElPastas;
            buyer.Telefonas = Telefonas;
        }

        public string GetVadovoPareigosNaudininkas(string pareigos)
        {
            // Uses an exact key match against the dictionary's keys. An unknown title returns
            // null, not "".
            return pareigosNaudininkas.TryGetValue(pareigos, out string naudininkas) ? naudininkas : null;
        }

        public string Get1SpecialistoVardasPavarde() => Specialistai.Count > 0 ? Specialistai[0].VardasPavarde : "";

        public string Get1SpecialistoKvalPazNr() => Specialistai.Count > 0 ? Specialistai[0].KvalPazNr : "";

        // Darbų vykdytojas: įmonė arba pats matininkas
        public string GetVykdytojas() => YraImone ? Pavadinimas : "Matininkas " + Get1SpecialistoVardasPavarde();

        /// <summary>
        /// Empty fields are skipped and the rest are joined with ", ". For example, a company with
        /// Kodas "123", Adresas "A", no phone and ElPastas "e" gives "įmonės kodas 123, A, el. p.
        /// e"; with every field empty it gives "".
        /// </summary>
        public string GetRekvizitai()
        {
            var dalys = new List<string>();
            if (Kodas.Length > 0) dalys.Add((YraImone ? "įmonės kodas " : "kodas ") + Kodas);
            if (Adresas.Length > 0) dalys.Add(Adresas);
            if (Telefonas.Length > 0) dalys.Add("tel. " + Telefonas);
            if (ElPastas.Length > 0) dalys.Add("el. p. " + ElPastas);
            return string.Join(", ", dalys);
        }

        /// <summary>
        /// Example: a company with genitive name "K" and a first specialist with title "P", name
        /// "V" and number "N" gives "K P V (kvalifikacijos pažymėjimo Nr. N)". A company with no
        /// specialists gives "K", because Trim removes the trailing space. A non-company with no
        /// specialists gives "".
        /// </summary>
        private string GetSpecialistas(bool suKvalPazNr)
        {
            string s = (YraImone ? PavadinimasKilmininkas + " " : "");
            if (Specialistai.Count > 0)
            {
                s += Specialistai[0].Pareigos + " " + Specialistai[0].VardasPavarde;
                if (suKvalPazNr) s += " (kvalifikacijos pažymėjimo Nr. " + Specialistai[0].KvalPazNr + ")";
            }
            return s.Trim();
        }

        public string GetKadastroDuomenisNustate(bool suKvalPazNr) => "Kadastro duomenis nustatė " + GetSpecialistas(suKvalPazNr);

        /// <summary>
        /// Unlike GetKadastroDuomenisNustate, this always includes the qualification certificate
        /// number.
        /// </summary>
        public string GetRibasPazenklino() => "Ribas paženklino " + GetSpecialistas(true);
    }
}
