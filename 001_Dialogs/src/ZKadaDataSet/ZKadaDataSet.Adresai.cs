using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZKada
{
    public partial class ZKadaDataSet
    {
        /// <summary>Adresų sąrašai (savivaldybės, seniūnijos, gyvenvietės, gatvės, kadastro vietovės), duomenys: Adresai.json.</summary>
        public AdresaiLTData AdresaiLT = Skaityk<AdresaiLTData>("Adresai.json");

        public partial class Savivaldybes_Row
        {
            public int KODAS { get; set; }
            public string PAVADINIMAS { get; set; }      // be santrumpos „sav.“, pvz. „Vilniaus r.“
            public string APSKRITIS { get; set; }
            public string NZT_SKYRIUS { get; set; }
            public string IM_PAVADINIMAS { get; set; }   // savivaldybės administracija
            public string IM_KODAS { get; set; }
            public string IM_ADRESAS { get; set; }
        }

        public partial class Seniunijos_Row
        {
            public int KODAS { get; set; }
            public int SAV_KODAS { get; set; }
            public string PAVADINIMAS { get; set; }      // be santrumpos „sen.“
        }

        public partial class Gyvenvietes_Row
        {
            public int KODAS { get; set; }
            public int SAV_KODAS { get; set; }
            public int SEN_KODAS { get; set; }           // 0 - gyvenvietė be (vienos) seniūnijos
            public string PAVADINIMAS { get; set; }      // su santrumpa, kaip adresuose: „Pagirių k.“, „Trakų m.“, „Aukštadvario mstl.“
            public string VARDININKAS { get; set; }      // „Pagiriai“, „Trakai“
            public bool SAV_CENTRAS { get; set; }
        }

        public partial class Gatves_Row
        {
            public int KODAS { get; set; }
            public int GYV_KODAS { get; set; }
            public string PAVADINIMAS { get; set; }      // su santrumpa: „Vytauto g.“
        }

        public partial class AdresaiLTData
        {
            public List<Savivaldybes_Row> Savivaldybes;
            public List<Seniunijos_Row> Seniunijos;
            public List<Gyvenvietes_Row> Gyvenvietes;
            public List<Gatves_Row> Gatves;
            public Dictionary<string, string> KadastroVietoves;  // kodas (kadastro Nr. pradžia) -> pavadinimas

            [JsonIgnore]
            public Dictionary<int, Savivaldybes_Row> SavivaldybesKitaInfo { get { return Savivaldybes.ToDictionary(s => s.KODAS); } }

            Savivaldybes_Row Savivaldybe(int savKodas) { return Savivaldybes.FirstOrDefault(s => s.KODAS == savKodas); }
            Gyvenvietes_Row Gyvenviete(string suSantrumpa) { return Gyvenvietes.FirstOrDefault(g => g.PAVADINIMAS == suSantrumpa); }

            public string GetApskritis(int savKodas) { return Savivaldybe(savKodas)?.APSKRITIS ?? ""; }
            public string GetNZTskyrius(int savKodas) { return Savivaldybe(savKodas)?.NZT_SKYRIUS ?? ""; }
            public int GetSavivaldybesKodas(string savivaldybe) { return Savivaldybes.FirstOrDefault(s => s.PAVADINIMAS == savivaldybe)?.KODAS ?? 0; }

            public List<Seniunijos_Row> GetSeniunijos(int savKodas) { return Seniunijos.Where(s => s.SAV_KODAS == savKodas).ToList(); }
            public List<Gyvenvietes_Row> GetGyvenvietes(int savKodas) { return Gyvenvietes.Where(g => g.SAV_KODAS == savKodas).ToList(); }
            public List<Gatves_Row> GetGatves(int gyvenvietesKodas) { return Gatves.Where(g => g.GYV_KODAS == gyvenvietesKodas).ToList(); }

            /// <summary>Gyvenvietės seniūnija (be „sen.“), "" - jei gyvenvietė ne vienos seniūnijos (miestas).</summary>
            public string GetSeniunija(int gyvenvietesKodas)
            {
                Gyvenvietes_Row g = Gyvenvietes.FirstOrDefault(x => x.KODAS == gyvenvietesKodas);
                return g == null ? "" : Seniunijos.FirstOrDefault(s => s.KODAS == g.SEN_KODAS)?.PAVADINIMAS ?? "";
            }

            /// <summary>Seniūnija (be „sen.“) pagal savivaldybę (be „sav.“) ir gyvenvietę su santrumpa.</summary>
            public string GetSeniunija(string savivaldybe, string gyvenvieteSuSantrumpa)
            {
                int savKodas = GetSavivaldybesKodas(savivaldybe);
                Gyvenvietes_Row g = Gyvenvietes.FirstOrDefault(x => x.SAV_KODAS == savKodas && x.PAVADINIMAS == gyvenvieteSuSantrumpa);
                return g == null ? "" : GetSeniunija(g.KODAS);
            }

            /// <summary>Savivaldybė (be „sav.“), kuriai priklauso gyvenvietė su santrumpa, pvz. „Pagirių k.“ -> „Vilniaus r.“.</summary>
            public string GetSavivaldybe(string gyvenvieteSuSantrumpa)
            {
                Gyvenvietes_Row g = Gyvenviete(gyvenvieteSuSantrumpa);
                return g == null ? "" : Savivaldybe(g.SAV_KODAS)?.PAVADINIMAS ?? "";
            }

            /// <summary>
            /// Miesto (ir, kai irMiesteliai, miestelio) pavadinimas su santrumpa, kaip jį rašo adresai: „Vilnius“ arba „Vilniaus m.“ -> „Vilniaus m.“.
            /// Nerastas - grąžinamas toks, koks duotas.
            /// </summary>
            public string GetMiestoMiestelioPavadinimas(string s, bool irMiesteliai)
            {
                Gyvenvietes_Row g = Gyvenvietes.FirstOrDefault(x => (x.VARDININKAS == s || x.PAVADINIMAS == s)
                    && (x.PAVADINIMAS.EndsWith(" m.") || (irMiesteliai && x.PAVADINIMAS.EndsWith(" mstl."))));
                return g == null ? s : g.PAVADINIMAS;
            }

            /// <summary>Gyvenvietės vardininkas: „Aukštadvario mstl.“ -> „Aukštadvaris“; nerasta - "".</summary>
            public string GetGyvenvietesVardininkas(string gyvenviete) { return Gyvenviete(gyvenviete)?.VARDININKAS ?? ""; }

            public bool yraSavivaldybesCentras(string gyvenviete) { return Gyvenviete(gyvenviete)?.SAV_CENTRAS ?? false; }

            /// <summary>Kadastro vietovės pavadinimas pagal kadastro Nr. (pirmieji 4 skaitmenys), nerasta - "".</summary>
            public string GetKadastroVietovesPavadinimas(string kadastroNr)
            {
                return kadastroNr != null && kadastroNr.Length >= 4 && KadastroVietoves.TryGetValue(kadastroNr.Substring(0, 4), out string pav) ? pav : "";
            }
        }
    }
}
