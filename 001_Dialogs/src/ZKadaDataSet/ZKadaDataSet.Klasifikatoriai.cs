/*
 * Holds two classifiers read from JSON when a ZKadaDataSet is created: land-use purposes with
 * their ways of use, and servitudes. Every lookup is a linear search over a loaded list, and when
 * names repeat the first match wins. Name lookups return 0 and code lookups return an empty string
 * when nothing matches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZKada
{
    public partial class ZKadaDataSet
    {
        /// <summary>Žemės naudojimo paskirčių ir būdų klasifikatorius, duomenys: PaskirtysBudai.json.</summary>
        public PaskirtysBudaiData PaskirtysBudai = Skaityk<PaskirtysBudaiData>("PaskirtysBudai.json");

        /// <summary>Servitutų klasifikatorius, duomenys: Servitutai.json.</summary>
        public ServitutaiData Servitutai = Skaityk<ServitutaiData>("Servitutai.json");

        public partial class Paskirtys_Row
        {
            public int PASK_KODAS { get; set; }
            public string PAVADINIMAS { get; set; }
        }

        public partial class Budai_Row
        {
            public int BUD_KODAS { get; set; }
            public int PASK_KODAS { get; set; }
            public string PAVADINIMAS { get; set; }
        }

        public partial class PaskirtysBudaiData
        {
            public List<Paskirtys_Row> Paskirtys;
            /// <summary>
            /// If the JSON lacks one of these lists, the field stays null and every lookup on it
            /// throws, because LINQ rejects a null source.
            /// </summary>
            public List<Budai_Row> Budai;

            /// <summary>Paskirties kodas pagal pavadinimą (kaip NTR išraše: „Žemės ūkio“, „Kitos“...), nerasta - 0.</summary>
            public int GetPaskKodas(string t) { return Paskirtys.FirstOrDefault(p => p.PAVADINIMAS == t)?.PASK_KODAS ?? 0; }

            /// <summary>Naudojimo būdo kodas pagal pavadinimą, nerasta - 0.</summary>
            public int GetBudKodas(string t) { return Budai.FirstOrDefault(b => b.PAVADINIMAS == t)?.BUD_KODAS ?? 0; }

            /// <summary>
            /// Each call builds a new ObservableCollection of the ways of use whose PASK_KODAS
            /// equals the given purpose code. A bound control therefore gets a fresh copy, and a
            /// code with no ways of use gives an empty collection.
            /// </summary>
            public ObservableCollection<Budai_Row> GetBudai(int paskKodas) { return new ObservableCollection<Budai_Row>(Budai.Where(b => b.PASK_KODAS == paskKodas)); }
        }

        public partial class Servitutai_Row
        {
            public int KODAS { get; set; }
            public string PAVADINIMAS { get; set; }
        }

        public partial class ServitutaiData
        {
            public List<Servitutai_Row> Servitutai;
            public List<string> GalimiPazymejimaiPlane;
            public List<string> GalimosPastabos;

            /// <summary>Servitutai, kuriems žemės sklypas - tarnaujantis daiktas.</summary>
            public List<Servitutai_Row> ServitutaiTarnaujantysOC { get { return Servitutai.Where(s => !s.PAVADINIMAS.Contains("viešpataujantis")).ToList(); } }

            /// <summary>Servituto kodas pagal pavadinimą (kaip NTR išraše), nerasta - 0.</summary>
            public int GetKodas(string pav) { return Servitutai.FirstOrDefault(s => s.PAVADINIMAS == pav)?.KODAS ?? 0; }

            /// <summary>
            /// This is the reverse of GetKodas. An unknown code gives "".
            /// </summary>
            public string GetPavadinimas(int kodas) { return Servitutai.FirstOrDefault(s => s.KODAS == kodas)?.PAVADINIMAS ?? ""; }
        }
    }
}
