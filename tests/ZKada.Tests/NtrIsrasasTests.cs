/*
 * Tests for the real-property registry extract parser NTRDBisrasas and its address splitter. Each
 * test builds a text PDF from a list of lines with TestPdf.Sukurti, parses it, and checks the
 * header, the address parts, the parcel, buildings, owners, trustees and servitudes. The PDFs are
 * deleted in Dispose, which runs after each test. Splitting one value over two lines, or repeating
 * a section, checks that the parser joins and merges entries rather than reading them line by
 * line.
 */
using System;
using System.Linq;
using Xunit;
using ZKada;

// NTR duomenų bazės išrašas (NTRDBisrasas): išrašo PDF sukuriamas teste (TestPdf, PdfParsersTests.cs).
public class NtrIsrasasTests : IDisposable
{
    public NtrIsrasasTests()
    {
        // The shared data set is created only if no earlier test created it.
        if (MyCommands.DataSet == null) MyCommands.DataSet = new ZKadaDataSet();
    }
    public void Dispose() => TestPdf.Trinti();

    /// <summary>
    /// Header lines shared by the extract tests, each of which appends its own body.
    /// </summary>
    static readonly string[] Pradzia = { "NEKILNOJAMOJO TURTO REGISTRO DUOMENŲ BAZĖS IŠRAŠAS", "2024-03-15 10:20:30", "Registro Nr.:", "44/123456", "Registro tipas:" };
    /// <summary>
    /// The expected servitude name is joined from two separate lines of the extract.
    /// </summary>
    const string Servitutas = "Kelio servitutas - teisė važiuoti transporto priemonėmis (tarnaujantis daiktas)";

    [Fact]
    public void Israsas_ParcelBuildingOwnersAndServitude()
    {
        var n = new NTRDBisrasas(TestPdf.Sukurti(Pradzia.Concat(new[] {
            "Žemės sklypas su statiniais", "Adresas:", "Trakų r. sav., Lentvario sen., Bražuolės k., Sodų g. 5", "2. Nekilnojamieji daiktai:",
            "2.1.", "Žemės sklypas", "Unikalus daikto numeris:", "7930-0003-0123",
            "Kadastro numeris ir kadastro vietovės pavadinimas:", "7930/0003:123 Lentvario k.v.",
            "Daikto pagrindinė naudojimo paskirtis:", "Žemės ūkio", "Žemės sklypo naudojimo būdas:", "Kiti žemės ūkio paskirties žemės sklypai",
            "Žemės sklypo plotas:", "1,0029 ha", "Žemės ūkio naudmenų našumo balas:", "38,5",
            "2.2.", "Pastatas - Gyvenamasis namas", "Unikalus daikto numeris:", "7930-0003-0456", "Statusas:", "Įregistruotas",
            "Žymėjimas plane:", "1A1m", "Koordinatė X:", "6056789,12", "Koordinatė Y:", "571234,56", "Kadastro duomenų nustatymo data:", "2020-01-01",
            "3. Daikto priklausiniai: nėra", "4. Nuosavybė:",
            // sutuoktiniai: antroji eilutė - sutuoktinis
            "4.1.", "Bendroji jungtinė nuosavybė", "Savininkai:", "JONAS JONAITIS, gim. 1960-01-01", "ONA JONAITIENĖ, gim. 1962-02-02",
            "Daiktas:", "Žemės sklypas, unikalus Nr. 7930-0003-0123", "Įregistravimo pagrindas: 2010-05-05 sutartis Nr. 12",
            "4.2.", "Nuosavybės teisė", "Savininkas:", "UAB „MEDIS“, a.k. 123456789",
            "Daiktas:", "Pastatas - Gyvenamasis namas, unikalus Nr. 7930-0003-0456, 1/2", "Įregistravimo pagrindas: 2015-01-01 sutartis Nr. 7",
            // tie patys sutuoktiniai dar kartą: sujungiami su 4.1.; daikto eilutė tęsiasi kitame teksto bloke
            "4.3.", "Bendroji jungtinė nuosavybė", "Savininkai:", "JONAS JONAITIS, gim. 1960-01-01", "ONA JONAITIENĖ, gim. 1962-02-02",
            "Daiktas:", "Pastatas - Gyvenamasis namas, unikalus Nr. ", "7930-0003-0456, 1/2", "Įregistravimo pagrindas: 2015-01-01 sutartis Nr. 7",
            "5. Valstybės ir savivaldybių žemės patikėjimo teisė: nėra", "6. Kitos daiktinės teisės:",
            "6.1.", "Kelio servitutas - teisė važiuoti transporto priemonėmis", "(tarnaujantis daiktas)", "Daiktas:", "Žemės sklypas, unikalus Nr. 7930-0003-0123",
            "Įregistravimo pagrindas:", "Sutartis 2019-05-06", "Nr. 55", "Plotas:", "0,0003 ha", "Įrašas galioja: nuo 2019-05-10",
            // viešpataujantis daiktas - ne šio sklypo servitutas
            "6.2.", "Servitutas - teisė tiesti, aptarnauti, naudoti požemines ir antžemines", "komunikacijas (viešpataujantis daiktas)", "Daiktas:",
            "Žemės sklypas, unikalus Nr. 7930-0003-0999", "Įrašas galioja: nuo 2019-05-10",
            "6.3.", "Servitutas - teisė statinių savininkui naudotis žemės sklypu", "Daiktas:", "Pastatas - Garažas, unikalus Nr. 7930-0003-0777",
            "Įrašas galioja: nuo 2020-01-10", "7. Juridiniai faktai: nėra", "Išrašą suformavo: Registrų centras" })));

        // The registry date keeps only the date part of the timestamp, and the type is read from
        // the line after the header.
        Assert.Equal(("44/123456", "2024-03-15", NTRDBisrasas.RegTipas.ZemesSklypasSuStatiniais), (n.RegistroNumeris, n.RegistroGavimoData, n.RegistroTipas));
        var a = n.AdresasDalimis;
        // The municipality and eldership lose their "sav." and "sen." abbreviations, while the
        // settlement and street keep theirs.
        Assert.Equal(("Trakų r.", "Lentvario", "Bražuolės k.", "Sodų g.", "5"), (a.SavivaldybeBeSantrumpos, a.SeniunijaBeSantrumpos, a.GyvenvieteSuSantrumpa, a.GatveSuSantrumpa, a.NamoNumeris));

        var z = n.ZemesDuomenys;
        Assert.True(n.yraZemesDuomenys);
        // The cadastral number's block 123 is padded to 0123. The area of 1,0029 ha becomes 10029
        // m², and the comma decimal 38,5 becomes 38.5.
        Assert.Equal(("7930/0003:0123", "7930-0003-0123", 10029, 38.5), (z.KadastroNumeris, z.UnikalusNumeris, z.PlotasKvM, z.NasumoBalas));
        // The cadastre locality's name is kept without its "k.v." suffix, and the purpose and use
        // texts become numeric codes.
        Assert.Equal(("Lentvario", 1, 110), (z.KadastroVietoveVardininkas, z.PaskirtisKodas, z.BudasKodas1));

        var pastatas = Assert.Single(n.StatiniuDuomenys.StatiniuSarasas).Value;
        // The plan mark 1A1m gets a slash before its final letter. Coordinates use dot decimals,
        // and the "Įregistruotas" status means the building is not being formed.
        Assert.Equal(("Gyvenamasis namas", "7930-0003-0456", "1A1/m", 6056789.12, 571234.56, false),
            (pastatas.Pavadinimas, pastatas.UnikalusNumeris, pastatas.PazymejimasPlane, pastatas.CentroKoordinateX, pastatas.CentroKoordinateY, pastatas.YraFormuojamas));

        // du savininkai: įmonė (1/2 pastato) ir sutuoktiniai (sklypas ir 1/2 pastato, du įrašai sujungti)
        Assert.Equal(2, n.SavininkuDuomenys.SavininkuSarasas.Count);
        var imone = n.SavininkuDuomenys.SavininkuSarasas.Single(s => s.YraJuridinisAsmuo);
        Assert.Equal(("UAB „MEDIS“", "123456789"), (imone.JuridinioAsmensPavadinimas, imone.JuridinioAsmensKodas));
        // The 1/2 share becomes 0.5.
        Assert.Equal(0.5, Assert.Single(imone.Daiktai).Dalis);
        var sutuoktiniai = n.GetSavininkai("7930-0003-0123").Single();
        sutuoktiniai.GetPavadinimasKodasGimimoData(out string vardai, out string datos);
        // Both spouses' names and birth dates are joined with |.
        Assert.Equal(("JONAS JONAITIS|ONA JONAITIENĖ", "1960-01-01|1962-02-02"), (vardai, datos));
        // The building line split across two text blocks is joined; the parcel, which has no
        // share, counts as 1.0.
        Assert.Equal(new[] { ("7930-0003-0456", 0.5), ("7930-0003-0123", 1.0) }, sutuoktiniai.Daiktai.Select(d => (d.UnikalusNumeris, d.Dalis)));
        // A section marked "nėra" yields null rather than an empty list.
        Assert.Null(n.PatiketiniuDuomenys);

        // tarnaujantys servitutai su klasifikatoriaus kodais; viešpataujantis praleidžiamas
        Assert.Equal(new[] { (101, Servitutas, "Sutartis 2019-05-06 Nr. 55", 3), (113, "Servitutas - teisė statinių savininkui naudotis žemės sklypu", "", 0) },
            n.ServitutuDuomenys.ServitutuSarasas.Select(v => (v.Kodas, v.Pavadinimas, v.IregistravimoPagrindas, v.PlotasKvM)));
    }

    [Fact]
    public void Israsas_BuildingsOnlyWithTrusteeAndNoServitudes()
    {
        var n = new NTRDBisrasas(TestPdf.Sukurti(Pradzia.Concat(new[] {
            "Statiniai", "Trakų r. sav., Lentvario sen., Vievio mstl. 12", "2. Nekilnojamieji daiktai:",
            "2.1.", "Priklausinys", "Pastatas - Sandėlis", "Unikalus daikto numeris:", "7930-0003-0789", "Statusas:", "Formuojamas",
            "Žymėjimas plane:", "2I1p(k)", "Kadastro duomenų nustatymo data:", "2021-01-01", "3. Daikto priklausiniai: nėra", "4. Nuosavybė:",
            "4.1.", "Nuosavybės teisė", "Savininkas:", "PETRAS ", "PETRAITIS, gim. 1970-03-03", "Daiktas:", "Pastatas - Sandėlis, unikalus Nr. 7930-0003-0789",
            "Įregistravimo pagrindas: 2021-02-02 sutartis Nr. 3", "5. Valstybės ir savivaldybių žemės patikėjimo teisė:",
            "5.1.", "Patikėjimo teisė", "Patikėtinis:", "Nacionalinė žemės tarnyba, a.k. 188704927", "Daiktas:", "Žemės sklypas, unikalus Nr. 4400-0000-0001",
            "Įregistravimo pagrindas: 2021-02-02 įstatymas", "6. Kitos daiktinės teisės: nėra", "7. Juridiniai faktai: nėra", "Išrašą suformavo: Registrų centras" })));

        Assert.Equal(NTRDBisrasas.RegTipas.Statiniai, n.RegistroTipas);
        Assert.Equal("Trakų r. sav., Lentvario sen., Vievio mstl. 12", n.AdresoEilute);
        // With no street, the house number attaches to the settlement and the street is empty.
        Assert.Equal(("Vievio mstl.", "12", ""), (n.AdresasDalimis.GyvenvieteSuSantrumpa, n.AdresasDalimis.NamoNumeris, n.AdresasDalimis.GatveSuSantrumpa));
        Assert.False(n.yraZemesDuomenys);
        var sandelis = Assert.Single(n.StatiniuDuomenys.StatiniuSarasas).Value;
        // The plan mark becomes 2I1/p(k), and the "Formuojamas" status marks the building as being
        // formed.
        Assert.Equal(("Sandėlis", "2I1/p(k)", true), (sandelis.Pavadinimas, sandelis.PazymejimasPlane, sandelis.YraFormuojamas));
        var savininkas = Assert.Single(n.SavininkuDuomenys.SavininkuSarasas);
        // An owner name split over two lines is joined with a single space.
        Assert.Equal(("PETRAS PETRAITIS", "1970-03-03", false), (savininkas.VardasPavarde, savininkas.GimimoData, savininkas.YraSutuoktinis));
        var patiketinis = Assert.Single(n.PatiketiniuDuomenys.PatiketiniuSarasas);
        // The trustee's name and code are split at ", a.k.".
        Assert.Equal(("Nacionalinė žemės tarnyba", "188704927", "4400-0000-0001"), (patiketinis.JuridinioAsmensPavadinimas, patiketinis.JuridinioAsmensKodas, patiketinis.Daiktai.Single().UnikalusNumeris));
        Assert.Null(n.ServitutuDuomenys);
    }

    [Fact]
    public void NotAnExtract_GivesNoRegistryNumberAndNoData()
    {
        // A document with another title yields nothing, even though it has registry and section
        // markers.
        var n = new NTRDBisrasas(TestPdf.Sukurti(new[] { "PAŽYMA APIE GRETIMŲ ŽEMĖS SKLYPŲ SAVININKUS", "Registro Nr.:", "44/1", "2.1.", "4.1.", "Savininkas:", "6.1." }));
        Assert.Null(n.RegistroNumeris);
        Assert.Null(n.ZemesDuomenys);
        Assert.Null(n.SavininkuDuomenys);
        Assert.Null(n.ServitutuDuomenys);
    }

    [Fact]
    public void Adresas_TownsFromAddressListsAndStreetAbbreviations()
    {
        // miestas be savivaldybės: savivaldybė iš adresų sąrašo
        var pr = new NTRDBisrasas.Adresas("Vilnius, Gedimino pr. 9A");
        Assert.Equal(("Vilniaus m.", "Vilniaus m.", "Gedimino pr.", "9A"), (pr.SavivaldybeBeSantrumpos, pr.GyvenvieteSuSantrumpa, pr.GatveSuSantrumpa, pr.NamoNumeris));
        // miestas be seniūnijos adrese: seniūnija iš adresų sąrašo; taškas vardo inicialuose netrukdo
        var g = new NTRDBisrasas.Adresas("Trakų r. sav., Lentvario m., J. Basanavičiaus g. 9");
        Assert.Equal(("Trakų r.", "Lentvario", "Lentvario m.", "J. Basanavičiaus g.", "9"),
            (g.SavivaldybeBeSantrumpos, g.SeniunijaBeSantrumpos, g.GyvenvieteSuSantrumpa, g.GatveSuSantrumpa, g.NamoNumeris));
        // seniūnijos miestas su gatve: miestas be namo numerio
        var m = new NTRDBisrasas.Adresas("Trakų r. sav., Lentvario sen., Lentvario m., Bažnyčios g. 3");
        Assert.Equal(("Lentvario m.", "Bažnyčios g.", "3"), (m.GyvenvieteSuSantrumpa, m.GatveSuSantrumpa, m.NamoNumeris));
    }
}
