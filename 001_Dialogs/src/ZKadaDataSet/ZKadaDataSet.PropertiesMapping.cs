/*
 * Defines, for each nested class of ZemesSklypoKadastroDuomenys, which property name sits at which
 * position of an Xrecord data row. Eile numbers its arguments from zero in the order given, so the
 * argument order is the storage layout. Inserting or reordering a name changes the property every
 * later position of an existing row is read into. Appending at the end leaves earlier positions as
 * they were. A repeated name raises no error, because the keys are the indices.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZKada
{
    public partial class ZKadaDataSet
    {
        // ZemesSklypoKadastroDuomenys įdėtųjų klasių savybės Xrecord duomenų eilutėje: indeksas -> savybės pavadinimas
        // (Extensions.InitializePublicPropreties / FillPublicPropreties / GetPublicPropertiesValuesList).

        static Dictionary<int, string> Eile(params string[] savybes) { return savybes.Select((s, i) => new { s, i }).ToDictionary(x => x.i, x => x.s); }

        /// <summary>
        /// Holds 74 positions, 0 to 73. Examples: Plotas is 0, Apskritis 13, AriamaHa 33, Paskirtis
        /// 45, AriamaM 62 and NusausintaM 73.
        /// </summary>
        public Dictionary<int, string> DuomenysPropertiesMapping = Eile(   // PagrindiniaiDuomenys
            "Plotas", "Mastelis", "CentroKoordinates", "ZemesSklypoPlanoData", "ZemesSklypoPlanoNr", "YraNaudojimoPlanas",
            "PastabaZemesSklypoPlane", "SutartiesData", "SutartiesNr", "SklypoEilesNrSutartyje", "JeiSkiriaObjektaiZemesSklypoDaliesNr",
            "Uzsakovas", "UzsakovoRekvizitai", "Apskritis", "Savivaldybe", "Seniunija", "Gyvenviete", "Gatve", "NamoNr",
            "SodininkuBendrijosPavadinimas", "SkyriusNZT", "KadastroNr", "KadastroVietovesPavadinimas", "UnikalusNr", "ProjektinisNr",
            "IregistruotasSuprojektuotasPlotas", "NasumoBalas", "PastabaNasumoBaloSkaiciavime", "KadastroDuomenuLapoData",
            "KadastroDuomenuLapoNr", "PastabaPPlape", "PertvarkymoBudasSP3lape", "TeikimoSituacijosBrezinioData",
            "AriamaHa", "SodaiHa", "PievosHa", "MiskasHa", "KeliaiHa", "UzstatytaHa", "VandenysHa", "ZeldiniaiHa", "PelkesHa",
            "PazeistaHa", "NenaudojamaHa", "NusausintaHa",
            "Paskirtis", "Budas", "BudasPlotas", "Budas2", "Budas2Plotas", "Budas3", "Budas3Plotas",
            "FormavimoDokumentoTipas", "FormavimoDokumentoData", "FormavimoDokumentoNr", "FormavimoDokumentoSubjektasSprendimoTipas",
            "FormavimoDokumentoDuomenisNaudotiIPlape", "RibuPazenklinimoAktoData", "RibuPazenklinimoAktoEilesNr", "RibuPazenklinimoAktoNr",
            "ZenklinamaVadovaujantisKitaisDokumentais", "Skelbimas",
            "AriamaM", "SodaiM", "PievosM", "MiskasM", "KeliaiM", "UzstatytaM", "VandenysM", "ZeldiniaiM", "PelkesM",
            "PazeistaM", "NenaudojamaM", "NusausintaM");

        /// <summary>
        /// Holds 16 positions: EilesNr is 0, KvietimoLaikas 14 and AukstesneEilute 15.
        /// </summary>
        public Dictionary<int, string> SavininkasPropertiesMapping = Eile(
            "EilesNr", "Pavadinimas", "PastabaPavadinime", "KodasArbaGimimoData", "Kontaktai", "IgaliojimoDataNr",
            "PrivatiAtskiraiZymejimas", "PrivatiAtskiraiPlotas", "PrivatiBendraiZymejimas", "PrivatiBendraiPlotas",
            "ValstybineAtskiraiZymejimas", "ValstybineAtskiraiPlotas", "ValstybineBendraiZymejimas", "ValstybineBendraiPlotas",
            "KvietimoLaikas", "AukstesneEilute");

        /// <summary>
        /// Holds six positions, 0 to 5, with SavininkasKaiNepriklZeme last.
        /// </summary>
        public Dictionary<int, string> StatinysPropertiesMapping = Eile(
            "EilesNr", "Pavadinimas", "PastabaPavadinime", "PazymejimasPlane", "UnikalusNr", "SavininkasKaiNepriklZeme");

        /// <summary>
        /// Holds six positions, with IregistravimoPagrindas at 5.
        /// </summary>
        public Dictionary<int, string> ServitutasPropertiesMapping = Eile(
            "EilesNr", "Kodas", "PazymejimasPlane", "Pastabos", "Plotas", "IregistravimoPagrindas");

        /// <summary>
        /// Holds nine positions: KartografineMedziaga is 3 and Pastaba 8.
        /// </summary>
        public Dictionary<int, string> SkaiciavimaiPropertiesMapping = Eile(
            "DarboLaikas1", "DarboLaikas2", "DarboLaikas3", "KartografineMedziaga", "KituDaliuBendrasPlotasKvM",
            "PlotuSkirtumasKvM", "MaksimaliPaklaidaKvM", "Isvada", "Pastaba");

        /// <summary>
        /// Holds four positions, 0 to 3.
        /// </summary>
        public Dictionary<int, string> GretimybePropertiesMapping = Eile("EilesNr", "NuoIki", "KadastroNr", "Pastaba");

        /// <summary>[0] - ribos ženklo/posūkio taško Nr. (MyCommands.cs jį keičia tiesiogiai: dataRows[1][0]).</summary>
        public Dictionary<int, string> RPgretimybesDuomenysPropertiesMapping = Eile("RibozenklioPosukioNr", "KadastroNr", "Pastaba", "Adresas");

        /// <summary>Ta pati eilutė skaitoma ir į Kviestiniai.Kviestinis (be EilesNr, Igalintas).</summary>
        public Dictionary<int, string> RPgretimybesSavininkasPropertiesMapping = Eile(
            "EilesNr", "Igalintas", "Pavadinimas", "KodasArbaGimimoData", "Adresas", "KitaInformacija", "Atstovauja");

        /// <summary>
        /// Holds 13 positions: ZenklinimoLaikas is 9 and Nepasirase 12.
        /// </summary>
        public Dictionary<int, string> KvietimasPropertiesMapping = Eile(
            "EilesNr", "Igalintas", "SiunciamaEPastu", "KviestinisAsmuo", "KodasArbaGimimoData", "KviestinioAdresas",
            "TekstasKvieciameJus", "SklypuNrRibuAkte", "ZenklinimoData", "ZenklinimoLaikas", "KvietimoData", "FragmentoData", "Nepasirase");
    }
}
