/*
 * Writes shapefiles into a per-test folder, zips them, and runs the add-in's import, data-point
 * and certificate commands through TestHost. It then checks the drawing entities, their xdata and
 * block attributes. File dialogs are answered by Langai from a background thread, and
 * Langai.Rinkmena must be called before the command that opens the dialog. Message-box texts come
 * from Modals, and the PDFs are written with TestPdf from PdfParsersTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ArcShapeFile;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using ZKada;
using ZKada.Tests;

// SHP importas (ZK3_SHP_IMPORTAS), sklypų duomenų taškai (ZK3_SKLYPU_DUOMENU_TASKAI), gretimybių pažyma (ZK3_GRETIMYBIU_PAZYMOS_IMPORTAS_PDF).
public class ShpTests : IDisposable
{
    /// <summary>
    /// One folder per test instance, named with a GUID so parallel or leftover runs don't share
    /// shapefiles.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "shp" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Each test starts from a fresh drawing with the licence active.
    /// </summary>
    public ShpTests() { Directory.CreateDirectory(dir); TestHost.Start(); }
    public void Dispose() { Directory.Delete(dir, true); TestPdf.Trinti(); }

    // Shapefile per ArcShapeFile stand-in; lauko vardas su '#' - skaitinis. Įrašas: koordinatės x,y,... ir lauko reikšmės.
    internal static void Shp(string path, eShapeType type, string[] fields, params (double[] xy, object[] values)[] records)
    {
        using (var sf = new ShapeFile())
        {
            sf.Open(path, type);
            foreach (var f in fields) sf.Fields.Add(f.TrimStart('#'), f.StartsWith("#") ? eFieldType.Number : eFieldType.Character, 20, f.StartsWith("#") ? 2 : 0);
            sf.WriteFieldDefs();
            foreach (var r in records)
            {
                // Coordinates are read in x,y pairs, so an odd count would throw on the last pair.
                for (int i = 0; i < r.xy.Length; i += 2) sf.Vertices.Add(r.xy[i], r.xy[i + 1]);
                for (int j = 0; j < fields.Length; j++) sf.Fields[j].Value = r.values[j];
                sf.WriteShape();
            }
        }
    }

    /// <summary>
    /// Five points with the first repeated close a 10×10 square, area 100, as checked on the parcel
    /// hatch below.
    /// </summary>
    internal static double[] Kvadratas(double x, double y) => new[] { x, y, x + 10, y, x + 10, y + 10, x, y + 10, x, y };

    internal static string Zip(string dir, string name)
    {
        // The archive is placed in the parent of the zipped folder, not inside it, and the GUID
        // keeps names unique.
        string zip = Path.Combine(Path.GetDirectoryName(dir), name + Guid.NewGuid().ToString("N") + ".zip");
        ZipFile.CreateFromDirectory(dir, zip);
        return zip;
    }

    // Aplankas šalia archyvo jo vardu (kaip jį sudaro importas)
    internal static string Aplankas(string zip) => Path.GetDirectoryName(zip) + @"\" + Path.GetFileNameWithoutExtension(zip);

    // Sklypai (du), taškas, linija ir dirvožemio vertinimas (BALAS 45.5, 30 ir tuščias) viename ZIP, importuojami ZK3_SHP_IMPORTAS
    string Importuok()
    {
        // Two parcels side by side: squares from x 0 and x 20.
        Shp(Path.Combine(dir, "sklypai.shp"), eShapeType.Polygon, new[] { "ID", "NTR_ID", "SAVININKAS" },
            (Kvadratas(0, 0), new object[] { "440001150123", "440012345678", "JONAS JONAITIS" }),
            (Kvadratas(20, 0), new object[] { "440001150124", "440099990002", "UAB MEDIS" }));
        Shp(Path.Combine(dir, "taskai.shp"), eShapeType.Point, new[] { "NR" }, (new double[] { 5, 30 }, new object[] { "7" }));
        Shp(Path.Combine(dir, "linijos.shp"), eShapeType.PolyLine, new[] { "PAV" }, (new double[] { 0, 40, 10, 45, 20, 40 }, new object[] { "Griovys" }));
        // The third soil polygon has no score.
        Shp(Path.Combine(dir, "dirv.shp"), eShapeType.Polygon, new[] { "#BALAS", "#ID_U", "PAST" },
            (Kvadratas(0, 60), new object[] { 45.5, 1, "x" }), (Kvadratas(20, 60), new object[] { 30, 2, "y" }), (Kvadratas(40, 60), new object[] { null, 3, "z" }));
        string zip = Zip(dir, "importas");
        // The dialog watcher must be started before Run, since the command blocks on the dialog.
        Langai.Rinkmena(zip);
        return TestHost.Run("ZK3_SHP_IMPORTAS");
    }

    /// <summary>
    /// Returns the first string (type code 1000) of the application's xdata, or null when there is
    /// none.
    /// </summary>
    static string XData(Entity e, string app) => e.GetXDataForApplication(app)?.AsArray().FirstOrDefault(v => v.TypeCode == 1000).Value as string;

    static Dictionary<string, string> Atributai(BlockReference br)
    {
        using (var tr = TestHost.Db.TransactionManager.StartTransaction())
        {
            // ToDictionary would throw if a block held two attributes with the same tag.
            var d = br.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForRead)).ToDictionary(a => a.Tag, a => a.TextString);
            tr.Commit();
            return d;
        }
    }

    [Fact]
    public void ShpImportas_ZipAsHatchesPointAndPolylineWithXData_SoilRatingColouredByScore()
    {
        Importuok();

        var hatches = TestHost.Entities<Hatch>();
        var sklypai = hatches.Where(h => h.Layer == "sklypai").ToList();
        Assert.Equal(new[] { "440001150123", "440001150124" }, sklypai.Select(h => XData(h, "ID")));
        Assert.Equal("JONAS JONAITIS", XData(sklypai[0], "SAVININKAS"));
        Assert.Equal(100, sklypai[0].Area, 6);
        var dirv = hatches.Where(h => h.Layer == MyConstants.DirvozemioVertinimoSluoksnis).ToList();
        // Scores 45.5 and 30 get colour indices 11 and 41. Without a score the hatch stays ByLayer
        // (256).
        Assert.Equal(new[] { 11, 41, 256 }, dirv.Select(h => (int)h.ColorIndex));   // be balo - pagal sluoksnį
        Assert.Null(XData(dirv[0], "PAST"));   // tik BALAS ir ID_U
        // Parsed with the invariant culture, so the xdata keeps a point as decimal separator.
        Assert.Equal(45.5, double.Parse(XData(dirv[0], "BALAS"), System.Globalization.CultureInfo.InvariantCulture));

        var taskas = Assert.Single(TestHost.Entities<DBPoint>());
        Assert.Equal(("taskai", 5d, 30d, "7"), (taskas.Layer, taskas.Position.X, taskas.Position.Y, XData(taskas, "NR")));
        var linija = Assert.Single(TestHost.Entities<Polyline>());
        Assert.Equal(("linijos", 3, "Griovys"), (linija.Layer, linija.NumberOfVertices, XData(linija, "PAV")));
    }

    // ZIP šalia to paties vardo naudotojo aplanko (kelias sudaromas kaip ZK3_SHP_IMPORTAS): aplankas lieka
    [Fact]
    public void ShpImportas_ZipBesideAFolderOfTheSameName_KeepsThatFolder()
    {
        Shp(Path.Combine(dir, "taskai.shp"), eShapeType.Point, new[] { "NR" }, (new double[] { 5, 30 }, new object[] { "7" }));
        string zip = Zip(dir, "importas");
        string aplankas = Aplankas(zip);
        // A folder of the same name the user already has, holding a file of their own.
        Directory.CreateDirectory(aplankas);
        File.WriteAllText(Path.Combine(aplankas, "mano.txt"), "x");
        Langai.Rinkmena(zip);
        TestHost.Run("ZK3_SHP_IMPORTAS");

        // The result is read before cleanup, so the folder is removed even when the assertion
        // fails.
        bool liko = File.Exists(Path.Combine(aplankas, "mano.txt"));
        if (Directory.Exists(aplankas)) Directory.Delete(aplankas, true);
        Assert.True(liko);
        Assert.Single(TestHost.Entities<DBPoint>());
    }

    [Fact]
    public void SklypuDuomenuTaskai_OnePointPerParcelFromXDataInTheirFormats()
    {
        Importuok();
        // Chooses the "Sukurti" option, then selects all.
        TestHost.Run("ZK3_SKLYPU_DUOMENU_TASKAI\nSukurti\nALL");

        Assert.Contains("Sukurta žemės sklypų duomenų taškų: 2 vnt.", Modals.Texts.Last());
        var taskai = TestHost.Entities<BlockReference>();
        Assert.Equal(2, taskai.Count);
        Assert.All(taskai, b => Assert.Equal("ZK3_SklypoDuomenys", b.Name));
        // The block at X 5 lies in the first parcel's square, which spans 0 to 10.
        var a = Atributai(taskai.Single(b => b.Position.X == 5));
        // ID 440001150123 becomes 4400/0115:0123, NTR_ID becomes the 4-4-4 unique number, and the
        // owner is copied.
        Assert.Equal(("4400/0115:0123", "4400-1234-5678", "JONAS JONAITIS"), (a["KADASTRO_NR"], a["UNIKALUS_NR"], a["SAVININKAI_ADRESAI"]));
    }

    [Fact]
    public void GretimybiuPazyma_FillsMatchingDataPointsAndReportsCounts()
    {
        Importuok();
        TestHost.Run("ZK3_SKLYPU_DUOMENU_TASKAI\nSukurti\nALL");

        string[] pradzia = { "PAŽYMA APIE GRETIMŲ ŽEMĖS SKLYPŲ SAVININKUS", "Nekilnojamojo turto registras", "Užsakovas:", "Jonas Matininkas",
            "Sklypas:", "7940/0003:123", "Data:", "2024-03-15", "Eil. Nr.", "Kadastro Nr." };
        Langai.Rinkmena(Pdf(pradzia.Concat(new[] {
            "794000030124", "1", "JONAS JONAITIS, 1960-01-01, Sodų g. 5 Bražuolės k. LT-21100 Trakų r. sav.", "440012345678",
            "794000030125", "2", "UAB „MEDIS“, 123456789, Kauno g. 1 LT-44100 Kaunas", "440099990002", "Pažymą parengė" })));
        TestHost.Run("ZK3_GRETIMYBIU_PAZYMOS_IMPORTAS_PDF");

        Assert.Contains("Gretimybių pažymoje rasta žemės sklypų: 2 vnt.\nBrėžinyje užpildyta žemės sklypų duomenų taškų: 2 vnt.\nBrėžinyje rasta žemės sklypų duomenų taškų: 2 vnt.", Modals.Texts.Last());
        // The second parcel (X 25) has NTR_ID 440099990002, the certificate row's unique number.
        // Its cadastral number is overwritten from 4400/0115:0124 to 7940/0003:0125, and the owner
        // and date come from the certificate.
        var a = Atributai(TestHost.Entities<BlockReference>().Single(b => b.Position.X == 25));
        Assert.Equal(("7940/0003:0125", "UAB „MEDIS“, 123456789|Kauno g. 1 LT-44100 Kaunas", "2024-03-15"),
            (a["KADASTRO_NR"], a["SAVININKAI_ADRESAI"], a["GRETIMYBIU_PAZYMOS_DATA"]));

        // pažyma be atitinkančio sklypo: neužpildomas nė vienas
        Langai.Rinkmena(Pdf(pradzia.Concat(new[] { "794000030126", "1", "PETRAS PETRAITIS, 1970-03-03, Liepų al. 3-4 LT-01100 Vilnius", "440011110000", "Pažymą parengė" })));
        TestHost.Run("ZK3_GRETIMYBIU_PAZYMOS_IMPORTAS_PDF");
        Assert.Contains("rasta žemės sklypų: 1 vnt.\nBrėžinyje užpildyta žemės sklypų duomenų taškų: 0 vnt.", Modals.Texts.Last());
    }

    // PDF sukuriamas TestPdf (PdfParsersTests.cs; šriftas su /Differences lietuviškoms raidėms)
    static string Pdf(IEnumerable<string> eilutes) => TestPdf.Sukurti(eilutes);
}

// Atsako Windows Forms langams iš foninės gijos (kaip Modals - MessageBox'ams)
static class Langai
{
    // Laukia atidaryto lango, tenkinančio sąlygą, ir jo gijoje atlieka veiksmą
    public static void Kai(Func<Form, bool> salyga, Action<Form> veiksmas)
    {
        // Polls every 50 ms up to 2400 times, about two minutes, then gives up silently. The first
        // matching form gets the action on its own UI thread through BeginInvoke.
        new Thread(() =>
        {
            for (int i = 0; i < 2400; i++)
            {
                Thread.Sleep(50);
                Form f = null;
                // OpenForms can change while it is being enumerated; that throw is ignored and the
                // next poll retries.
                try { f = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(salyga); } catch (InvalidOperationException) { }
                if (f != null) { f.BeginInvoke(new Action(() => veiksmas(f))); return; }
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>
    /// All descendant controls, each parent before its children.
    /// </summary>
    public static IEnumerable<Control> Visi(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Visi(x)));

    // Mono OpenFileDialog: antrasis ComboBox - rinkmenos vardas, tada "Open". Mono dialogas pradeda paskutiniame aplanke
    // (~/.mono/mwf_config) ir užstringa, jei to aplanko nebėra: nustatomas esamas aplankas.
    public static void Rinkmena(string path)
    {
        // Sets the dialog's remembered folder through internal MWFConfig by reflection, before the
        // watcher starts.
        typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("SetValue").Invoke(null, new object[] { "FileDialog", "LastFolder", Path.GetDirectoryName(path) });
        Kai(f => f.GetType().FullName.EndsWith("DialogForm"), f => Atsakyk(f, path));
    }

    static void Atsakyk(Form f, string path)
    {
        // An exact type match skips ComboBox subclasses, and the second plain one takes the path.
        Visi(f).Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path;
        Visi(f).OfType<Button>().First(b => b.Text == "Open").PerformClick();
    }
}
