using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZKada
{
    public partial class ZKadaDataSet
    {
        /// <summary>Kartografinė medžiaga ir leistina žemės sklypo ploto paklaida, duomenys: KartografineMedziaga.json.</summary>
        public KartografineMedziagaData KartografineMedziaga = Skaityk<KartografineMedziagaData>("KartografineMedziaga.json");

        public partial class KartografineMedziaga_Row
        {
            public string Pavadinimas;
            public double K;    // koeficientas formulėje ΔP = K·√P
        }

        /// <summary>
        /// Leistina ploto paklaida ΔP = K·√P (m², P - plotas m²). K = 2·mt, kur mt - ribos taško vidutinė padėties paklaida,
        /// kurią duoda medžiaga: grafinis tikslumas 0,5 mm plano mastelyje (M 1:2000 - 1 m, taigi K = M/1000),
        /// geodeziniai matavimai - 0,1 m. Sklypo ploto vidutinė paklaida apytiksliai mt·√P, leistina - dviguba vidutinė.
        /// </summary>
        public partial class KartografineMedziagaData
        {
            public List<KartografineMedziaga_Row> Medziagos;

            [JsonIgnore]
            public List<string> Pavadinimai { get { return Medziagos.Select(m => m.Pavadinimas).ToList(); } }

            /// <summary>Leistina ploto paklaida m² pagal medžiagos indeksą Pavadinimai sąraše; neteisingas indeksas - -1.</summary>
            public int PlotoPaklaidaKvm(int plotas, int kartografinesMedziagosIndeksas)
            {
                if (kartografinesMedziagosIndeksas < 0 || kartografinesMedziagosIndeksas >= Medziagos.Count || plotas < 0) return -1;
                return (int)Math.Round(Medziagos[kartografinesMedziagosIndeksas].K * Math.Sqrt(plotas));
            }

            /// <summary>Leistina ploto paklaida m² pagal medžiagos pavadinimą; nežinoma medžiaga - -1.</summary>
            public int PlotoPaklaidaKvm(double plotas, string kartografineMedziaga)
            {
                return PlotoPaklaidaKvm((int)Math.Round(plotas), Pavadinimai.IndexOf(kartografineMedziaga));
            }
        }
    }
}
