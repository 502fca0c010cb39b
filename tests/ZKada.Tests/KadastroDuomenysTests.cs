using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using ZSKD = ZKada.ZemesSklypoKadastroDuomenys;

namespace ZKada.Tests
{
    // Issue 8: ZemesSklypoKadastroDuomenys itself does not load under mono (its m_dialog is a WPF Window);
    // its nested data classes do. They are kept in Xrecord rows (index -> property, ZKadaDataSet.*PropertiesMapping)
    // written and read by the Xrecord extensions that Save(), the constructor and the neighbour window use.
    public class KadastroDuomenysTests
    {
        static ObjectId NaujaRiba(string taskai)
        {
            TestHost.Run("ZK3_ZEMES_SKLYPO_RIBOS_LAUZTE\n" + taskai + "\nC\n");
            return TestHost.Entities<Polyline>().Last().ObjectId;
        }

        static void Rasyk(ObjectId id, string pavadinimas, params List<string>[] eilutes)
        {
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                id.WriteXrecordDataRows(pavadinimas, eilutes.Select((e, i) => new { e, i }).ToDictionary(x => x.i + 1, x => x.e), tr);
                tr.Commit();
            }
        }

        static List<List<string>> Skaityk(ObjectId id, string pavadinimas)
        {
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                var eilutes = id.ReadXrecordDataRows(pavadinimas, tr).OrderBy(r => r.Key).Select(r => r.Value).ToList();
                tr.Commit();
                return eilutes;
            }
        }

        static void VisosSavybesLygios(object a, object b, Dictionary<int, string> mapping)
        {
            foreach (string savybe in mapping.Values)
            {
                var p = a.GetType().GetProperty(savybe);
                Assert.Equal(p.GetValue(a), p.GetValue(b));
            }
        }

        [Fact]
        public void ParcelDataKeepsItsRowsOnTheBoundary()
        {
            TestHost.Start();
            var ds = MyCommands.DataSet;
            ObjectId riba = NaujaRiba("0,0\n100,0\n100,80");

            var duomenys = new ZSKD.PagrindiniaiDuomenys();
            Assert.Equal(1, duomenys.SklypoEilesNrSutartyje);
            duomenys.KadastroNr = "4400/0012:0345";
            duomenys.UnikalusNr = "4400-1234-5678";
            duomenys.Plotas = 8000;
            duomenys.NasumoBalas = 37.5;
            duomenys.YraNaudojimoPlanas = true;
            duomenys.CentroKoordinates = "6061234/581234";
            duomenys.KadastroVietovesPavadinimas = "Pagiriai";
            duomenys.FormavimoDokumentoTipas = "žemės reformos žemėtvarkos projektas";
            duomenys.FormavimoDokumentoSubjektasSprendimoTipas = "nutarimu";
            Assert.EndsWith("NUTARIMU NR. ", duomenys.GetProjektoUzrasasPatikslinimui());
            var skaiciavimai = new ZSKD.SkaiciavimuDuomenys();
            Assert.Equal(ds.KartografineMedziaga.Pavadinimai[0], skaiciavimai.KartografineMedziaga);
            skaiciavimai.MaksimaliPaklaidaKvM = 18;
            var savininkas = new ZSKD.Savininkas { Pavadinimas = "Jonas Jonaitis", KodasArbaGimimoData = "1970-01-01", AukstesneEilute = true, EilesNr = 1 };
            var statinys = new ZSKD.Statinys { Pavadinimas = ds.GalimiStatinioPavadinimai[0], UnikalusNr = "4400-1111-2222", EilesNr = 1 };
            var servitutas = new ZSKD.Servitutas { Kodas = 202, Plotas = "120", PazymejimasPlane = "S1", EilesNr = 1 };
            var sutuoktiniai = new ZSKD.Savininkas { Pavadinimas = "Jonas Jonaitis|Ona Jonaitienė", KodasArbaGimimoData = "1970-01-01|",
                PastabaPavadinime = "|, atstovaujama", Kontaktai = "Sodų g. 1|", IgaliojimoDataNr = "|2020-01-01 Nr. 5" };
            sutuoktiniai.FillSutuoktiniai();
            Assert.Equal(new[] { "1970-01-01", "" }, sutuoktiniai.Sutuoktiniai.Select(s => s.GimimoData));
            Assert.Equal(new[] { "", ", atstovaujama" }, sutuoktiniai.Sutuoktiniai.Select(s => s.Pastaba));
            Assert.Equal(new[] { "Sodų g. 1", "" }, sutuoktiniai.Sutuoktiniai.Select(s => s.Kontaktai));
            Assert.Equal(new[] { "", "2020-01-01 Nr. 5" }, sutuoktiniai.Sutuoktiniai.Select(s => s.IgaliojimoDataNr));

            Rasyk(riba, "zk3SklypoDuomenys", duomenys.ToDataList());
            Rasyk(riba, "zk3SklypoSkaiciavimai", skaiciavimai.ToDataList());
            Rasyk(riba, "zk3SklypoSavininkas", savininkas.ToDataList(), new ZSKD.Savininkas().ToDataList());
            Rasyk(riba, "zk3SklypoStatinys", statinys.ToDataList());
            Rasyk(riba, "zk3SklypoServitutas", servitutas.ToDataList());

            VisosSavybesLygios(duomenys, new ZSKD.PagrindiniaiDuomenys(Skaityk(riba, "zk3SklypoDuomenys")[0]), ds.DuomenysPropertiesMapping);
            VisosSavybesLygios(skaiciavimai, new ZSKD.SkaiciavimuDuomenys(Skaityk(riba, "zk3SklypoSkaiciavimai")[0]), ds.SkaiciavimaiPropertiesMapping);
            var savininkai = Skaityk(riba, "zk3SklypoSavininkas");
            Assert.Equal(2, savininkai.Count);
            VisosSavybesLygios(savininkas, new ZSKD.Savininkas(savininkai[0]), ds.SavininkasPropertiesMapping);
            VisosSavybesLygios(statinys, new ZSKD.Statinys(Skaityk(riba, "zk3SklypoStatinys")[0]), ds.StatinysPropertiesMapping);
            VisosSavybesLygios(servitutas, new ZSKD.Servitutas(Skaityk(riba, "zk3SklypoServitutas")[0]), ds.ServitutasPropertiesMapping);
        }

        [Fact]
        public void NeighbourOwnersBecomeOneInvitationPerPerson()
        {
            TestHost.Start();
            var ds = MyCommands.DataSet;
            ObjectId rp1 = NaujaRiba("0,0\n10,0\n10,10");
            ObjectId rp2 = NaujaRiba("20,0\n30,0\n30,10");

            // the neighbour window writes the owners of each mark's neighbour as rows (Write_GretimybesSavininkai)
            var petras = new ZSKD.RPgretimybe.RPgretimybesSavininkas("Petras Petraitis", "1960-05-05") { Adresas = "Sodų g. 1, Vilnius", EilesNr = 1 };
            var nzt = ds.GalimiGretimybesPatiketiniai[188704927];
            nzt.EilesNr = 2;
            var nekviestinas = new ZSKD.RPgretimybe.RPgretimybesSavininkas("Ona Onaitė", "1950-01-01") { Igalintas = false, EilesNr = 3 };
            Rasyk(rp1, "zk3RPgretimybesSavininkas", petras.ToDataList());
            Rasyk(rp2, "zk3RPgretimybesSavininkas", petras.ToDataList(), nzt.ToDataList(), nekviestinas.ToDataList());

            // Fill_Gretimybes: every enabled owner of every mark's neighbour joins Kviestiniai
            var kviestiniai = new ZSKD.Kviestiniai();
            foreach (var (rp, kadastroNr, pastaba) in new[] { (rp1, "4400/0012:0001", ""), (rp2, "", "Projektinis Nr. 5") })
                foreach (var eilute in Skaityk(rp, "zk3RPgretimybesSavininkas"))
                    if (new ZSKD.RPgretimybe.RPgretimybesSavininkas(eilute).Igalintas)
                        kviestiniai.AddKviestinis(kadastroNr, pastaba, "Vilniaus r. sav., Kalno k.", eilute, rp);

            Assert.Equal(2, kviestiniai.KviestiniaiAsmenys.Count);
            var p = kviestiniai.KviestiniaiAsmenys["Petras Petraitis1960-05-05"];
            Assert.Equal(2, p.Gretimybes.Count);
            Assert.Equal(2, p.RibPosIdColl.Count);

            var kvietimas = new ZSKD.Kvietimas(p);
            Assert.Equal("Sodų g. 1, Vilnius", kvietimas.KviestinioAdresas);
            Assert.Equal("4400/0012:0001, 5", kvietimas.SklypuNrRibuAkte);
            Assert.Equal("Kviečiame Jus, žemės sklypų, kadastro Nr. 4400/0012:0001, esančio Vilniaus r. sav., Kalno k.; " +
                "projektinis Nr. 5, esančio Vilniaus r. sav., Kalno k., " + ds.KviestinisAtstovauja[0].PAVADINIMAS +
                " dalyvauti ženklinant žemės sklypo, ", kvietimas.TekstasKvieciameJus);
            var valstybe = new ZSKD.Kvietimas(kviestiniai.KviestiniaiAsmenys.Values.Single(k => k.KodasArbaGimimoData == "188704927"));
            Assert.Contains(ds.KviestinisAtstovauja[1].PAVADINIMAS, valstybe.TekstasKvieciameJus);

            // Save() keeps invitations as rows; the constructor reads them back
            kvietimas.EilesNr = 1;
            ObjectId riba = NaujaRiba("0,0\n100,0\n100,80");
            Rasyk(riba, "zk3SklypoKvietimas", kvietimas.ToDataList());
            var atgal = new ZSKD.Kvietimas(Skaityk(riba, "zk3SklypoKvietimas")[0]);
            VisosSavybesLygios(kvietimas, atgal, ds.KvietimasPropertiesMapping);
            Assert.True(atgal.Igalintas);
            Assert.Equal("9:00", atgal.ZenklinimoLaikas);
        }
    }
}
