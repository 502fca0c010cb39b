/*
 * Builds small PDFs on the fly and checks how the add-in reads them back: the PdfManager text
 * extractor, the neighbouring-parcel certificate parser, the postal address splitter and the
 * Lithuanian text and number helpers. TestPdf.Sukurti writes each input line as its own BT..ET
 * block in font /F1. That font's /Differences maps codes from 128 up to Lithuanian glyph names.
 * The callback can add more fonts or pages before the file is saved to the temp folder. Every
 * written path goes into a shared static list, and Dispose deletes them all through Trinti.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using Xunit;
using ZKada;

// PDF skaitymas (PdfManager), gretimybių pažyma, NTR išrašas: PDF sukuriami teste su PDFsharp.
public class PdfParsersTests : IDisposable
{
    /// <summary>
    /// The parsers run against the static DataSet, so it is created here only when no earlier test
    /// has already set it.
    /// </summary>
    public PdfParsersTests()
    {
        if (MyCommands.DataSet == null) MyCommands.DataSet = new ZKadaDataSet();
    }
    /// <summary>
    /// The list of temporary PDFs is static and shared with ShpTests, so each test empties it when
    /// it ends.
    /// </summary>
    public void Dispose() => TestPdf.Trinti();
    /// <summary>
    /// Thin wrapper, so the tests below can pass an extra content string and a callback that adds
    /// fonts.
    /// </summary>
    static string Pdf(IEnumerable<string> eilutes, string extra = "", Action<PdfDocument, PdfDictionary> papildyti = null) => TestPdf.Sukurti(eilutes, extra, papildyti);
    static PdfReference Sriftas(PdfDocument doc, string raktas, PdfItem reiksme) => TestPdf.Sriftas(doc, raktas, reiksme);

    /// <summary>
    /// PdfManager is found by name in the ZKada assembly and its static ExtractPDFTexts is invoked
    /// by reflection. The document is opened in Import mode. In the cases below, each BT..ET block
    /// comes back as one string, in page order.
    /// </summary>
    static List<string> Tekstai(string failas) =>
        (List<string>)typeof(NTRDBisrasas).Assembly.GetType("PdfManager").GetMethod("ExtractPDFTexts")
            .Invoke(null, new object[] { PdfSharp.Pdf.IO.PdfReader.Open(failas, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import) });

    [Fact]
    public void ExtractPDFTexts_DecodesDifferencesGlyphNamesAndToUnicodeHexWithSpaces()
    {
        // /F2: ToUnicode CMap (bfchar ir bfrange), šešioliktainė eilutė su tarpu ir nauja eilute
        string failas = Pdf(new[] { "Žemės ūkio naudmenų našumo balas: (ĄČĘĖĮŠŲŪŽ) „UAB“" },
            "BT\n/F2 8 Tf\n30 100 Td\n<0001 0002\n0003> Tj\nET\n",
            (doc, fonts) =>
            {
                // The CMap is registered as an indirect object first, so it has the reference
                // stored in /F2. bfchar maps 0001 to U+0160 and bfrange maps 0002..0003 to U+0061
                // onward. The hex string <0001 0002 0003> is therefore read as three two-byte
                // codes, whitespace ignored, giving "Šab".
                var cmap = new PdfDictionary(doc);
                doc.Internals.AddObject(cmap);
                cmap.CreateStream(Encoding.ASCII.GetBytes(
                    "begincmap\n1 beginbfchar\n<0001> <0160>\nendbfchar\n1 beginbfrange\n<0002> <0003> <0061>\nendbfrange\nendcmap\n"));
                fonts.Elements["/F2"] = Sriftas(doc, "/ToUnicode", cmap.Reference);
            });

        // The first line is decoded through /F1's /Differences and the extra block through /F2's
        // CMap.
        Assert.Equal(new[] { "Žemės ūkio naudmenų našumo balas: (ĄČĘĖĮŠŲŪŽ) „UAB“", "Šab" }, Tekstai(failas));

        // antras puslapis be šriftų (pvz. skenuotas)
        Assert.Equal(new[] { "Šešupė" }, Tekstai(Pdf(new[] { "Šešupė" }, "", (doc, fonts) => doc.AddPage())));
        // /Encoding - netiesioginė nuoroda į žodyną su /Differences
        Assert.Equal(new[] { "ąčę" }, Tekstai(Pdf(new[] { "ąčę" }, "", (doc, fonts) =>
        {
            // GetDictionary resolves the /F1 reference; the encoding dictionary that Sukurti put
            // inline is then made indirect, so the extractor must follow a reference to reach
            // /Differences.
            var f1 = fonts.Elements.GetDictionary("/F1");
            var enc = f1.Elements.GetDictionary("/Encoding");
            doc.Internals.AddObject(enc);
            f1.Elements["/Encoding"] = enc.Reference;
        })));
        // /F3: /Differences kodas A -> B, kodas B -> C (pakeista raidė antrą kartą nekeičiama)
        Assert.Equal(new[] { "BC" }, Tekstai(Pdf(new string[0], "BT\n/F3 8 Tf\n30 90 Td\n(AB) Tj\nET\n", (doc, fonts) =>
        {
            // Unlike the cases above, this encoding stays a direct dictionary inside /F3.
            // /Differences starting at 65 maps code 65 to glyph B and code 66 to glyph C. So (AB)
            // yields "BC", each code being looked up once.
            var enc = new PdfDictionary(doc);
            enc.Elements["/Differences"] = new PdfArray(doc, new PdfInteger(65), new PdfName("/B"), new PdfName("/C"));
            fonts.Elements["/F3"] = Sriftas(doc, "/Encoding", enc);
        })));
        // vieno baito kodų šešioliktainis tekstas: /F4 su ToUnicode CMap ir /F1 su /Differences
        Assert.Equal(new[] { "Šab", "ąš" }, Tekstai(Pdf(new string[0], "BT\n/F4 8 Tf\n30 90 Td\n<414243> Tj\nET\nBT\n/F1 8 Tf\n30 80 Td\n<8085> Tj\nET\n", (doc, fonts) =>
        {
            // Here the CMap source codes are one byte long: 41 maps to U+0160 and 42..43 to
            // "a","b". On /F1, byte 80 is code 128, aogonek, and byte 85 is code 133, the sixth
            // glyph, scaron, giving "ąš".
            var cmap = new PdfDictionary(doc);
            doc.Internals.AddObject(cmap);
            cmap.CreateStream(Encoding.ASCII.GetBytes("begincmap\n1 beginbfchar\n<41> <0160>\nendbfchar\n1 beginbfrange\n<42> <43> <0061>\nendbfrange\nendcmap\n"));
            fonts.Elements["/F4"] = Sriftas(doc, "/ToUnicode", cmap.Reference);
        })));
    }

    /// <summary>
    /// Header lines of a certificate up to the column headings. The tests follow it with rows of
    /// four lines: 12-digit cadastral digits, row number, owner with address, and 12-digit unique
    /// number.
    /// </summary>
    static readonly string[] PazymosPradzia = { "PAŽYMA APIE GRETIMŲ ŽEMĖS SKLYPŲ SAVININKUS", "Nekilnojamojo turto registras", "Užsakovas:",
        "Jonas Matininkas", "Sklypas:", "7940/0003:123", "Data:", "2024-03-15", "Eil. Nr.", "Kadastro Nr." };

    [Fact]
    public void GretimybiuPazyma_ParsesNeighboursOwnersAndAddresses()
    {
        // The first row is marked with "* ", and its digits still parse. Its last line, "Pažymą
        // parengė", follows the final row.
        var g = new GretimybiuPazyma(Pdf(PazymosPradzia.Concat(new[] {
            "* 794000030124", "1", "JONAS JONAITIS, 1960-01-01, Sodų g. 5 Bražuolės k. LT-21100 Trakų r. sav.", "440012345678",
            "794000030125", "2", "UAB „MEDIS“, 123456789, Kauno g. 1 LT-44100 Kaunas", "440099990002",
            // tas pats gretimas sklypas kitoje eilutėje: savininkai sujungiami
            "794000030125", "2", "PETRAS PETRAITIS, 1970-03-03, Liepų al. 3-4 LT-01100 Vilnius", "440099990002", "Pažymą parengė" })));

        Assert.Equal("2024-03-15", g.Data);
        // Neighbours are keyed by the unique number in 4-4-4 form, in order of first appearance.
        // The repeated 440099990002 adds no second key.
        Assert.Equal(new[] { "4400-1234-5678", "4400-9999-0002" }, g.Gretimybes.Keys);
        var pirma = g.Gretimybes["4400-1234-5678"];
        // 794000030124 becomes 7940/0003:0124: four digits, slash, four digits, colon, rest.
        Assert.Equal("7940/0003:0124", pirma.KadastroNumeris);
        // The owner is name plus birth date (or company name plus code), joined to the address by
        // "|". Several owners are joined by "; ", in row order.
        Assert.Equal("JONAS JONAITIS, 1960-01-01|Sodų g. 5 Bražuolės k. LT-21100 Trakų r. sav.", pirma.ToListSavininkaiAdresai());
        var antra = g.Gretimybes["4400-9999-0002"];
        Assert.Equal("7940/0003:0125", antra.KadastroNumeris);
        Assert.Equal("UAB „MEDIS“, 123456789|Kauno g. 1 LT-44100 Kaunas; PETRAS PETRAITIS, 1970-03-03|Liepų al. 3-4 LT-01100 Vilnius",
            antra.ToListSavininkaiAdresai());

        // užsienio adresas baigiasi šalimi didžiosiomis raidėmis eilutės gale
        var uzsienio = new GretimybiuPazyma(Pdf(PazymosPradzia.Concat(new[] {
            "794000030126", "3", "JONAS JONAITIS, 1960-01-01, Narvos g. 5 Talinas, ESTIJA", "440099990003", "Pažymą parengė" })));
        // The owner still stops before the street, even though the address ends with a country
        // rather than a postcode.
        Assert.Equal("JONAS JONAITIS, 1960-01-01", uzsienio.Gretimybes["4400-9999-0003"].Savininkai[0].PavadinimasKodasArbaVardasPavardeGimimoData);

        // ne pažyma: nėra gretimybių
        Assert.Empty(new GretimybiuPazyma(Pdf(new[] { "Kitas dokumentas", "1", "440012345678" })).Gretimybes);
    }

    [Fact]
    public void AdresasSiuntai_SplitsStreetHouseFlatSettlementAndPostcode()
    {
        // "3-4" is split into house 3 and flat 4. The settlement is the city name after the
        // postcode, and the postcode loses its "LT-" prefix.
        var miestas = new AdresasSiuntai("Liepų al. 3-4 LT-01100 Vilnius");
        Assert.Equal(("Liepų al.", "3", "4", "Vilnius", "01100"), (miestas.Gatve, miestas.Namas, miestas.Butas, miestas.Gyvenviete, miestas.PastoKodas));

        // miestelis: vardininkas iš adresų sąrašo
        var miestelis = new AdresasSiuntai("Gamtininkų skg. 19-1 Aukštadvario mstl. LT-21371 Trakų r. sav.");
        // The genitive town before "mstl." is turned into its nominative form, and the district
        // after the postcode is dropped.
        Assert.Equal(("Gamtininkų skg.", "19", "1", "Aukštadvaris", "21371"), (miestelis.Gatve, miestelis.Namas, miestelis.Butas, miestelis.Gyvenviete, miestelis.PastoKodas));

        // be kaimo ar miestelio; namo numeris su raide
        var beKaimo = new AdresasSiuntai("Sodų g. 5 LT-21100 Trakų r. sav.");
        // With nothing between the house number and the postcode, the settlement and flat are
        // empty strings.
        Assert.Equal(("Sodų g.", "5", "", "", "21100"), (beKaimo.Gatve, beKaimo.Namas, beKaimo.Butas, beKaimo.Gyvenviete, beKaimo.PastoKodas));
        var suRaide = new AdresasSiuntai("Sodų g. 5A Bražuolės k. LT-21100 Trakų r. sav.");
        // The village keeps its genitive form and "k." abbreviation, unlike the town above.
        Assert.Equal(("Sodų g.", "5A", "", "Bražuolės k."), (suRaide.Gatve, suRaide.Namas, suRaide.Butas, suRaide.Gyvenviete));

        // With no street the leading "6-2" is house and flat, and "Lietuva" after the postcode is
        // not taken as a settlement.
        var beGatves = new AdresasSiuntai("6-2 Rodūnios k. LT-17400 Lietuva");
        Assert.Equal(("", "6", "2", "Rodūnios k.", "17400"), (beGatves.Gatve, beGatves.Namas, beGatves.Butas, beGatves.Gyvenviete, beGatves.PastoKodas));
        // The row is semicolon-separated. The first argument goes in the third field, then house,
        // flat, settlement and postcode, "LT" as the country, and the second argument near the
        // end.
        Assert.Equal("P2P_3_XS;;Jonas;;;6;2;Rodūnios k.;17400;;;LT;;;20;;1;;;;;kvietimas;;;;;;;;", beGatves.GetSiuntosDuomenuEilute("Jonas", "kvietimas"));
    }

    [Fact]
    public void LithuanianTextAndNumberHelpers()
    {
        // Each word of a two-word name is put into the genitive.
        Assert.Equal(new[] { "Trakų", "Vievio", "Kauno", "Marijampolės", "Naujosios Akmenės" },
            new[] { "Trakai", "Vievis", "Kaunas", "Marijampolė", "Naujoji Akmenė" }.Select(v => v.ToKilmininkas()));
        // The parcel part is left-padded to four digits, or "0000" when only eight digits are
        // given. Unique numbers are grouped 4-4-4.
        Assert.Equal(("7940/0003:0012", "7940/0003:0000", "4400-1234-5678"), ("7940/0003:12".ToKadastroNr(), "79400003".ToKadastroNr(), "440012345678".ToUnikalusNr()));
        // 12057 m² gives "1.2057" ha with a point, and "0" gives an empty string. "0,0003" ha read
        // with a comma gives 3 m². The number is pulled out of the text and given two decimals.
        // Each initial is followed by ". ".
        Assert.Equal(("1.2057", "", 3, "1.50", "J. P. J."), (12057.KvmToHA(), "0".KvmToHA(), "0,0003".HaToKvm(), "apie 1,5 ha".NumberAsStringFormString(), "Jonas Petras Jonaitis".ToInicialai()));
    }
}

// Teste sukuriami PDF: kiekviena eilutė - atskiras BT..ET blokas su /F1 (Type1, /Encoding /Differences)
static class TestPdf
{
    // Lietuviškos raidės ir kabutės /Differences lentelėje nuo kodo 128 (AGL pavadinimai)
    const string Raides = "ąčęėįšųūžĄČĘĖĮŠŲŪŽ„“";
    /// <summary>
    /// Parallel to Raides: the letter at index i is written as byte 128+i, and /Differences names
    /// that code Glifai[i].
    /// </summary>
    static readonly string[] Glifai = { "aogonek", "ccaron", "eogonek", "edotaccent", "iogonek", "scaron", "uogonek", "umacron", "zcaron",
        "Aogonek", "Ccaron", "Eogonek", "Edotaccent", "Iogonek", "Scaron", "Uogonek", "Umacron", "Zcaron", "quotedblbase", "quotedblleft" };
    /// <summary>
    /// Static, so files from every test class are collected here until Trinti deletes and clears
    /// them.
    /// </summary>
    static readonly List<string> failai = new List<string>();
    public static void Trinti() { foreach (var f in failai) File.Delete(f); failai.Clear(); }

    // extra - papildomas turinys, papildyti - papildomi šriftai
    public static string Sukurti(IEnumerable<string> eilutes, string extra = "", Action<PdfDocument, PdfDictionary> papildyti = null)
    {
        // One page per document; the callback may add more, as a page without fonts.
        var doc = new PdfDocument();
        var page = doc.AddPage();
        // The first array element is the starting code, followed by one glyph name per consecutive
        // code.
        var diffs = new PdfArray(doc, new PdfInteger(128));
        foreach (var g in Glifai) diffs.Elements.Add(new PdfName("/" + g));
        var enc = new PdfDictionary(doc);
        enc.Elements["/Type"] = new PdfName("/Encoding");
        enc.Elements["/Differences"] = diffs;
        var fonts = new PdfDictionary(doc);
        // /F1 is added before the callback runs, so a callback can fetch and rework it or add
        // /F2.. next to it.
        fonts.Elements["/F1"] = Sriftas(doc, "/Encoding", enc);
        papildyti?.Invoke(doc, fonts);
        page.Resources.Elements["/Font"] = fonts;
        var turinys = new List<byte>();
        // y drops by 9 before each line, so lines sit at 811, 802, … and read back top to bottom.
        int y = 820;
        foreach (var e in eilutes)
        {
            turinys.AddRange(Encoding.ASCII.GetBytes($"BT\n/F1 8 Tf\n30 {y -= 9} Td\n("));
            // Letters in Raides become their single code byte. Parentheses and backslash are
            // escaped as PDF literal strings require. Anything else goes through ASCII, so other
            // non-ASCII characters would become '?'.
            foreach (char c in e)
                turinys.AddRange(Raides.IndexOf(c) >= 0 ? new[] { (byte)(128 + Raides.IndexOf(c)) }
                    : Encoding.ASCII.GetBytes(c == '(' || c == ')' || c == '\\' ? "\\" + c : c.ToString()));
            turinys.AddRange(Encoding.ASCII.GetBytes(") Tj\nET\n"));
        }
        // The extra content is appended raw after all generated lines, so it is extracted last.
        turinys.AddRange(Encoding.ASCII.GetBytes(extra));
        page.Contents.AppendContent().CreateStream(turinys.ToArray());
        // A GUID name keeps files from different tests apart, and the path is recorded for Trinti.
        string failas = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
        doc.Save(failas);
        failai.Add(failas);
        return failas;
    }

    /// <summary>
    /// Builds a Type1 Helvetica font with one additional key, such as /Encoding or /ToUnicode. The
    /// font is registered as an indirect object, and its reference is returned for the /Font
    /// resources.
    /// </summary>
    public static PdfReference Sriftas(PdfDocument doc, string raktas, PdfItem reiksme)
    {
        var f = new PdfDictionary(doc);
        f.Elements["/Type"] = new PdfName("/Font");
        f.Elements["/Subtype"] = new PdfName("/Type1");
        f.Elements["/BaseFont"] = new PdfName("/Helvetica");
        f.Elements[raktas] = reiksme;
        doc.Internals.AddObject(f);
        return f.Reference;
    }

}
