/*
 * Tests the ŽPDRIS commands by running them through TestHost and then checking the drawing
 * database, the modal messages and the data form. Each test gets its own temporary folder, created
 * in the constructor and deleted in Dispose. The helpers read back results: a field value from an
 * entity's attribute dictionary, the handle string used to answer a selection prompt, and the
 * annotation text on a layer. Each test starts with ZK3_ZPDRIS_PROJEKTAS answered with ZK, except
 * the one that checks the message shown when no project type is set.
 */
using System;
using System.IO;
using System.Linq;
using ArcShapeFile;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using ZKada;
using ZKada.Dialogs.ZpdrisEoDuomenys;
using ZKada.Tests;

// ŽPDRIS projektai: ZK3_ZPDRIS_PROJEKTAS, ZK3_ZPDRIS_SHP_IMPORTAS, ZK3_ZPDRIS_DUOMENYS.
public class ZpdrisTests : IDisposable
{
    /// <summary>
    /// The GUID suffix gives every test its own folder, because xUnit creates a new class instance
    /// for each test and tests may run side by side.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "zpdris" + Guid.NewGuid().ToString("N"));

    public ZpdrisTests() { Directory.CreateDirectory(dir); TestHost.Start(); }
    /// <summary>
    /// Recursive delete removes the generated shapefiles, subfolders and archive together.
    /// </summary>
    public void Dispose() { Directory.Delete(dir, true); }

    static Database Db => TestHost.Db;

    // Objekto atributų žodyno (ESRI_ATTRIBUTES) reikšmė
    static string Atributas(Entity e, string laukas)
    {
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            DBDictionary d = ((Entity)tr.GetObject(e.ObjectId, OpenMode.ForRead)).OpenEntityAttributeDictionary(tr, OpenMode.ForRead);
            // The value is the first item of the field's Xrecord data. It is null when the entity
            // has no attribute dictionary or lacks the field, and the tests rely on that to show
            // that a field was never written.
            string v = d != null && d.Contains(laukas) ? ((Xrecord)tr.GetObject(d.GetAt(laukas), OpenMode.ForRead)).Data.AsArray()[0].Value.ToString() : null;
            tr.Commit();
            return v;
        }
    }

    /// <summary>
    /// Trimming the surrounding parentheses leaves a bare string that can follow a newline in a Run
    /// script as the answer to the entity prompt.
    /// </summary>
    static string H(Entity e) => e.ObjectId.ToString().Trim('(', ')');   // rankena, kaip ją rodo LIST

    /// <summary>
    /// SingleOrDefault gives null when the layer has no text and throws when it has more than one,
    /// so each check also proves there is exactly one annotation.
    /// </summary>
    static string Anotacija(string layer) => TestHost.Entities<DBText>().Where(t => t.Layer == layer).Select(t => t.TextString).SingleOrDefault();

    [Fact]
    public void Projektas_ZkCreatesLayersAndDictionaries_SecondRunReportsType()
    {
        // The text after the newline answers the command's prompt, and the ZK answer shows up
        // below as project type 1.
        TestHost.Run("ZK3_ZPDRIS_PROJEKTAS\nZK");

        using (var tr = Db.TransactionManager.StartTransaction())
        {
            Assert.Equal(1, Db.GetZpdrisProjektoTipas(tr));
            Assert.True(((DBDictionary)tr.GetObject(Db.NamedObjectsDictionaryId, OpenMode.ForRead)).Contains("ESRI_PRJ"));
            DBDictionary fc = Db.OpenFeatureClassDictionary("ZK_SKLYPAI", tr, OpenMode.ForRead);
            Assert.Equal("Polygon", ((Xrecord)tr.GetObject(fc.GetAt("FeatureType"), OpenMode.ForRead)).Data.AsArray()[0].Value);
            DBDictionary attr = Db.OpenFeatureClassAttributeDictionary("ZK_SKLYPAI", tr, OpenMode.ForRead);
            // The SKL_NR field definition stores an empty default and a width of 20.
            Assert.Equal(new object[] { "", 20 }, ((Xrecord)tr.GetObject(attr.GetAt("SKL_NR"), OpenMode.ForRead)).Data.AsArray().Select(v => v.Value));
            var lt = (LayerTable)tr.GetObject(Db.LayerTableId, OpenMode.ForRead);
            // Only the ZK layer set is created; the ZSF layers belong to the other project type.
            Assert.True(lt.Has("ZK_SKLYPAI") && lt.Has("ZK_RIBOS") && lt.Has("ZK_TASKAI") && !lt.Has("ZSF_SKLYPAI"));
            Assert.Equal("Žemės sklypų ribos", ((LayerTableRecord)tr.GetObject(lt["ZK_RIBOS"], OpenMode.ForRead)).Description);
            tr.Commit();
        }

        TestHost.Run("ZK3_ZPDRIS_PROJEKTAS");
        // Running the command again without an answer only reports the type already set, in a
        // single message.
        Assert.Equal("Pranešimas: Brėžinys jau yra nustatytas kaip žemės konsolidacijos projektas", Modals.Texts.Single());
    }

    [Fact]
    public void DrawingWithoutType_GetsMessageNamingZpdrisProjektas()
    {
        TestHost.Run("ZK3_ZPDRIS_SHP_IMPORTAS");
        TestHost.Run("ZK3_ZPDRIS_DUOMENYS");
        // A count of 2 shows that each of the two commands showed its own refusal.
        Assert.Equal(2, Modals.Texts.Count(t => t.Contains("Brėžinyje nenustatytas ŽPDRIS projekto tipas. Naudok komandą „ZK3_ZPDRIS_PROJEKTAS“")));
    }

    [Fact]
    public void ShpImportas_ImportsProjectLayersWithAttributesAndStyles_SkipsOtherProjectType()
    {
        TestHost.Run("ZK3_ZPDRIS_PROJEKTAS\nZK");
        ShpTests.Shp(Path.Combine(dir, "ZK_SKLYPAI.shp"), eShapeType.Polygon, new[] { "SKL_NR", "PASKIRTIS", "KITAS" },
            (ShpTests.Kvadratas(0, 0), new object[] { "S1", "Žemės ūkio", "x" }));
        // Written directly because the two-part line needs NewPart, and each part should become
        // its own polyline.
        using (var sf = new ShapeFile())   // dviejų dalių linija
        {
            sf.Open(Path.Combine(dir, "ZK_RIBOS.shp"), eShapeType.PolyLine);
            sf.Fields.Add("RIBOS_TIP", eFieldType.Character, 20);
            sf.Vertices.Add(0, 20); sf.Vertices.Add(10, 20); sf.Vertices.NewPart(); sf.Vertices.Add(0, 30); sf.Vertices.Add(10, 30);
            sf.Fields[0].Value = "Nustatyta";
            sf.WriteShape();
        }
        // Placing this file in a subfolder checks that the import also finds shapefiles nested
        // inside the archive.
        Directory.CreateDirectory(Path.Combine(dir, "taskai"));   // archyvo poaplankyje
        ShpTests.Shp(Path.Combine(dir, "taskai", "ZK_TASKAI.shp"), eShapeType.Point, new[] { "TASKO_NR" }, (new double[] { 3, 4 }, new object[] { "12" }));
        // This layer name belongs to the other project type, so it must be skipped without
        // creating its layer.
        ShpTests.Shp(Path.Combine(dir, "ZSF_SKLYPAI.shp"), eShapeType.Polygon, new[] { "SKL_NR" }, (ShpTests.Kvadratas(50, 0), new object[] { "Z1" }));
        // A folder with the archive's name already exists beside it and holds a user file, which
        // must still be there after the import.
        string zip = ShpTests.Zip(dir, "zpdris"), savas = ShpTests.Aplankas(zip);   // naudotojo aplankas archyvo vardu šalia jo
        Directory.CreateDirectory(savas);
        File.WriteAllText(Path.Combine(savas, "mano.txt"), "x");
        // The archive path must be queued before Run so that it is there when the command asks for
        // a file.
        Langai.Rinkmena(zip);
        TestHost.Run("ZK3_ZPDRIS_SHP_IMPORTAS");
        bool liko = File.Exists(Path.Combine(savas, "mano.txt"));
        // The folder is removed before the assert so that a failing assert does not leave it
        // behind.
        if (Directory.Exists(savas)) Directory.Delete(savas, true);
        Assert.True(liko);

        var h = Assert.Single(TestHost.Entities<Hatch>());
        // Polygons become hatches with color 3 and transparency alpha 128.
        Assert.Equal(("ZK_SKLYPAI", 3, (byte)128), (h.Layer, (int)h.ColorIndex, h.Transparency.Alpha));
        Assert.Equal(("S1", "Žemės ūkio", null), (Atributas(h, "SKL_NR"), Atributas(h, "PASKIRTIS"), Atributas(h, "KITAS")));
        Assert.Equal("S1", Anotacija("ZK_SKLYPAI"));
        var p = TestHost.Entities<Polyline>();
        Assert.Equal(2, p.Count);
        Assert.All(p, x => Assert.Equal(("ZK_RIBOS", 1, LineWeight.LineWeight035, "Nustatyta"), (x.Layer, (int)x.ColorIndex, x.LineWeight, Atributas(x, "RIBOS_TIP"))));
        var t = Assert.Single(TestHost.Entities<DBPoint>());
        Assert.Equal(("ZK_TASKAI", 5, "12", "12"), (t.Layer, (int)t.ColorIndex, Atributas(t, "TASKO_NR"), Anotacija("ZK_TASKAI")));
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            Assert.False(((LayerTable)tr.GetObject(Db.LayerTableId, OpenMode.ForRead)).Has("ZSF_SKLYPAI"));
            tr.Commit();
        }
    }

    [Fact]
    public void Duomenys_RefusesOpenPolylineOnPolygonLayer_FormWritesChangedValues()
    {
        TestHost.Run("ZK3_ZPDRIS_PROJEKTAS\nZK");
        Polyline atvira = new Polyline(), uzdara = new Polyline { Closed = true };
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(Db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            double[] xy = ShpTests.Kvadratas(0, 0);
            foreach (var pl in new[] { atvira, uzdara })
            {
                // Kvadratas returns flat x,y pairs, so vertex i reads items 2i and 2i+1.
                for (int i = 0; i < 4; i++) pl.AddVertexAt(i, new Autodesk.AutoCAD.Geometry.Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
                pl.Layer = "ZK_SKLYPAI";
                ms.AppendEntity(pl);
                tr.AddNewlyCreatedDBObject(pl, true);
            }
            tr.Commit();
        }

        TestHost.Run("ZK3_ZPDRIS_DUOMENYS\n" + H(atvira));
        Assert.Equal("Klaida: Parodyta laužtė nėra uždaroji ir negali būti plotiniame sluoksnyje „ZK_SKLYPAI“", Modals.Texts.Single());

        string aprasymas = null;
        // The handler is registered before the Run that opens the form. It records the SA text,
        // edits two fields and accepts the form.
        Langai.Kai(f => f is ZPDRIS_duomenys, f =>
        {
            aprasymas = ((ZPDRIS_duomenys)f).SA.Text;
            f.Controls.Find("SKL_NR", true)[0].Text = "S9";
            f.Controls.Find("PASKIRTIS", true)[0].Text = "Miškų ūkio";
            f.AcceptButton.PerformClick();
        });
        TestHost.Run("ZK3_ZPDRIS_DUOMENYS\n" + H(uzdara));
        Assert.Equal("Projektuojami žemės sklypai", aprasymas);
        // PLOTAS was left unedited, so null shows that only changed values were written.
        Assert.Equal(("S9", "Miškų ūkio", null), (Atributas(uzdara, "SKL_NR"), Atributas(uzdara, "PASKIRTIS"), Atributas(uzdara, "PLOTAS")));
        Assert.Equal("S9", Anotacija("ZK_SKLYPAI"));

        // antrą kartą langas rodo įrašytas reikšmes
        string rodoma = null;
        // Cancelling the second time reads what the form shows without writing anything.
        Langai.Kai(f => f is ZPDRIS_duomenys, f => { rodoma = f.Controls.Find("SKL_NR", true)[0].Text; f.CancelButton.PerformClick(); });
        TestHost.Run("ZK3_ZPDRIS_DUOMENYS\n" + H(uzdara));
        Assert.Equal("S9", rodoma);
    }
}
