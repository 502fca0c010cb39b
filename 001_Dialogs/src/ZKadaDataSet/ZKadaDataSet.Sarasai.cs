/*
 * Builds small fixed choice lists when a ZKadaDataSet is created; none of them is read from a
 * file. The marking-time list starts with an empty entry and then takes the integers 14 to 36.
 * Each integer becomes hour i/2, with ":30" when i is odd. So 14 gives 7:00, 15 gives 7:30, 18
 * gives 9:00 at index 5, and 36 gives 18:00, for 24 entries in all.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZKada
{
    public partial class ZKadaDataSet
    {
        // Nedideli pastovūs pasirinkimų sąrašai (kadastro duomenų langams).

        /// <summary>[0] - neapskaičiuota, [1] - skirtumas neviršija leistinos paklaidos, [2] - viršija.</summary>
        public List<string> GalimosSkaiciavimuIsvados = new List<string> { "",
            "Plotų skirtumas neviršija leistinos ploto paklaidos",
            "Plotų skirtumas viršija leistiną ploto paklaidą" };

        /// <summary>Ženklinimo laikai kas pusvalandį, 7:00-18:00 ([5] - 9:00, kaip kvietimo numatytasis).</summary>
        public List<string> GalimiZenklinimoLaikai = new List<string> { "" }
            .Concat(Enumerable.Range(14, 23).Select(i => (i / 2) + ":" + (i % 2 == 0 ? "00" : "30"))).ToList();

        public List<string> GalimiStatinioPavadinimai = new List<string> { "Gyvenamasis namas", "Ūkinis pastatas", "Garažas",
            "Sandėlis", "Pirtis", "Šiltnamis", "Kiemo statiniai" };

        /// <summary>Pažymėjimas plane: eilės Nr., paskirties raidė, aukštų skaičius, sienų medžiaga.</summary>
        public List<string> GalimiStatinioPazymejimaiPlane = new List<string> { "1A1m", "1A1p", "1A2p", "2I1m", "2I1p", "3G1p", "4I1ž" };

        public List<string> GalimosPastabosStatinioPavadinime = new List<string> { "", "nebaigtas statyti", "neįregistruotas", "griaunamas" };

        public List<string> GalimosGretimybesPastabos = new List<string> { "", "valstybinė žemė", "kelias", "gatvė", "upė", "miško žemė" };

        public partial class KviestinisAtstovauja_Row
        {
            public int KODAS { get; set; }
            public string PAVADINIMAS { get; set; }
        }

        /// <summary>Kviestinis asmuo atstovauja (Atstovauja: 1 - [0], 2 - [1], 3 - sodininkų bendrijai).</summary>
        public List<KviestinisAtstovauja_Row> KviestinisAtstovauja = kviestinisAtstovauja;

        /// <summary>
        /// Being static, this list is initialized before any instance field reads it, even though
        /// it is declared below that field. Every ZKadaDataSet's KviestinisAtstovauja refers to
        /// this one list, so a change made through one instance is seen by all.
        /// </summary>
        static readonly List<KviestinisAtstovauja_Row> kviestinisAtstovauja = new List<KviestinisAtstovauja_Row> {
            new KviestinisAtstovauja_Row { KODAS = 1, PAVADINIMAS = "savininką" },
            new KviestinisAtstovauja_Row { KODAS = 2, PAVADINIMAS = "patikėtinį" },
            new KviestinisAtstovauja_Row { KODAS = 3, PAVADINIMAS = "sodininkų bendrijos pirmininką" } };
    }
}
