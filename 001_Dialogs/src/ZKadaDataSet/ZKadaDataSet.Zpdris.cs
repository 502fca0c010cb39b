/*
 * Holds the ŽPDRIS project structure deserialized from ZpdrisStruktura.json: classifier values,
 * layers per project type, attribute fields per layer, and display properties per layer. Lookups
 * chain through numbers. A project type selects layers, and a layer's ID then selects its
 * attribute fields and its display rows. GetEOsavybesRow picks the display row that fits an
 * object's attribute values, and a lookup with no match gives null.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZKada
{
    public partial class ZKadaDataSet
    {
        /// <summary>ŽPDRIS projektų struktūra: projektų tipai, sluoksniai, atributiniai laukai, EO savybės (ZpdrisStruktura.json šalia ZKada.dll).</summary>
        public ZpdrisStrukturaData ZPDRIS_Struktura = Skaityk<ZpdrisStrukturaData>("ZpdrisStruktura.json");

        public class ZpdrisStrukturaData
        {
            public List<ZpdrisKlasifikatoriai_Row> Klasifikatoriai;
            public List<ZpdrisSluoksniai_Row> Sluoksniai;
            public List<ZpdrisAtributiniaiLaukai_Row> AtributiniaiLaukai;
            public List<ZpdrisEOsavybes_Row> EOsavybes;

            public ZpdrisKlasifikatoriai_Row FindKlasifikatoriaiByID(int ID)
            {
                return Klasifikatoriai.FirstOrDefault(r => r.ID == ID);
            }

            // Projekto tipo (1 ZK, 2 ZSF, 3 KP, 4 ZPVP, 5 ZS) sluoksniai
            public HashSet<ZpdrisSluoksniai_Row> GetZpdrisSluoksniaiRows(int Projekto_tipas)
            {
                // The row classes do not override Equals, so the HashSet compares rows by
                // reference. Rows with equal values therefore all stay in it.
                return new HashSet<ZpdrisSluoksniai_Row>(Sluoksniai.Where(r => r.Projekto_tipas == Projekto_tipas));
            }

            public HashSet<ZpdrisAtributiniaiLaukai_Row> GetZpdrisAtributiniaiLaukaiRows(int Sluoksnio_ID)
            {
                return new HashSet<ZpdrisAtributiniaiLaukai_Row>(AtributiniaiLaukai.Where(r => r.Sluoksnio_ID == Sluoksnio_ID));
            }

            // Pirmoji sluoksnio eilutė, kurios laukas tuščias arba jo reikšmė sutampa su EO atributo reikšme
            public ZpdrisEOsavybes_Row GetEOsavybesRow(int Sluoksnio_ID, Dictionary<string, string> EOatributai)
            {
                // Rows are tried in file order. A row with an empty Laukas matches any attributes,
                // so a more specific row of the same layer placed after it is never reached. A
                // Laukas missing from EOatributai fails only that row, and the search goes on to
                // the next one.
                return EOsavybes.FirstOrDefault(r => r.Sluoksnio_ID == Sluoksnio_ID &&
                    (string.IsNullOrEmpty(r.Laukas) || (EOatributai.ContainsKey(r.Laukas) && EOatributai[r.Laukas] == r.Reiksme)));
            }
        }

        public class ZpdrisKlasifikatoriai_Row
        {
            public int ID;
            public string Kodas;
            public string Reiksme;
        }

        public class ZpdrisSluoksniai_Row
        {
            public int ID;
            public int Projekto_tipas;
            public string Pavadinimas;
            public string Aprasymas;
            public string Tipas; // Point, Polyline, Polygon
            public string Anotacijos_laukas;
        }

        public class ZpdrisAtributiniaiLaukai_Row
        {
            public int Sluoksnio_ID;
            public string Pavadinimas;
            public int Tipo_ID; // Xrecord reikšmės DXF kodas (1 - tekstas)
            public int Ilgis;
        }

        public class ZpdrisEOsavybes_Row
        {
            public int Sluoksnio_ID;
            public string Laukas;
            public string Reiksme;
            public int Spalva;
            public string Linijos_tipas;
            public int Storis;
            public int Permatomumas;
            public string Strichas;
            public double Stricho_kampas;
            public double Stricho_mastelis;
            public int Stricho_uzpildo_spalva;
        }
    }
}
