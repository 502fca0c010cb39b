/*
 * Tests for the plug-in's land-use, dimension, auxiliary-object, XData-label and web-map commands,
 * run against the test host's drawing. Each test restarts the host with TestHost.Start, types a
 * command's prompts through TestHost.Run, then reads back the entities, styles or selection it
 * left. The helpers Add, Open, Handle and View build or inspect drawing state directly, without
 * going through a command. Layer names come from the plug-in's environment settings, so the tests
 * follow whatever layers those settings name.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace ZKada.Tests
{
    // Issue 4: land-use lines and areas, dimensions, auxiliary objects, XData labels, web maps.
    public class LanduseTests
    {
        /// <summary>
        /// Strips the brackets from the id's string form so the text can be typed at a prompt that
        /// asks for an entity.
        /// </summary>
        static string Handle(Entity e) => e.ObjectId.ToString().Trim('(', ')');

        /// <summary>
        /// The object is opened for read and returned after the transaction commits, so callers
        /// only read its properties.
        /// </summary>
        static T Open<T>(ObjectId id) where T : DBObject
        {
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                var o = (T)tr.GetObject(id, OpenMode.ForRead);
                tr.Commit();
                return o;
            }
        }

        // An entity in model space on the layer (the layer made if missing); with XData of the apps, if any.
        static ObjectId Add(Entity e, string layer, params (string app, string value)[] xdata)
        {
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                // The layer comes first so it exists before e.Layer is set, and each XData
                // application name is registered before XData naming it is attached. Names already
                // in their table are skipped, so repeating a layer or an app across calls adds
                // nothing.
                foreach (var (table, name, rec) in new[] { (TestHost.Db.LayerTableId, layer, (SymbolTableRecord)new LayerTableRecord()) }
                    .Concat(xdata.Select(x => (TestHost.Db.RegAppTableId, x.app, (SymbolTableRecord)new RegAppTableRecord()))))
                {
                    var st = (SymbolTable)tr.GetObject(table, OpenMode.ForWrite);
                    if (st.Has(name)) continue;
                    rec.Name = name;
                    st.Add(rec);
                    tr.AddNewlyCreatedDBObject(rec, true);
                }
                var ms = (BlockTableRecord)tr.GetObject(TestHost.Db.CurrentSpaceId, OpenMode.ForWrite);
                // Defaults are applied before the layer is set so they cannot replace it.
                e.SetDatabaseDefaults();
                e.Layer = layer;
                ms.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
                if (xdata.Length > 0)
                    e.XData = new ResultBuffer(xdata.SelectMany(x => new[] { new TypedValue(1001, x.app), new TypedValue(1000, x.value) }).ToArray());
                tr.Commit();
                return e.ObjectId;
            }
        }

        /// <summary>
        /// Centres the current view on a WCS point, which is the centre the Google Earth test reads
        /// back.
        /// </summary>
        static void View(double x, double y) =>
            Application.DocumentManager.MdiActiveDocument.Editor.SetCurrentView(new ViewTableRecord { CenterPoint = new Point2d(x, y) });

        [Fact]
        public void EachDimensionCommandLeavesAnAlignedDimensionInItsStyle()
        {
            // Each dimension command is paired with the dimension style name its dimension is
            // expected to carry.
            var komandos = new[]
            {
                ("ZK3_ZEMES_SKLYPO_RIBOS_LAUZTES_KRASTINES_ILGIS", "ZK3_Riba"),
                ("ZK3_MATMUO", "ZK3_Matmuo"),
                ("ZK3_SERVITUTO_NAUDOJIMO_LAUZTES_KRASTINES_ILGIS", "ZK3_ServitutasNaudojimas"),
            };
            foreach (var (komanda, stilius) in komandos)
            {
                // Restarting on each pass leaves only this command's dimension, so Assert.Single
                // checks exactly one was made.
                TestHost.Start();
                // The prompts take two extension-line points and then the dimension-line location.
                TestHost.Run(komanda + "\n10,20\n40,60\n20,50\n");
                var d = Assert.Single(TestHost.Entities<AlignedDimension>());
                Assert.Equal(new Point3d(10, 20, 0), d.XLine1Point);
                Assert.Equal(new Point3d(40, 60, 0), d.XLine2Point);
                // (10,20) to (40,60) is dx 30 and dy 40, so the measurement is 50.
                Assert.Equal(50, d.Measurement, 9);
                var st = Open<DimStyleTableRecord>(d.DimensionStyle);
                Assert.Equal(stilius, st.Name);
                Assert.Equal(2, st.Dimdec);
                // The command must also make its style the drawing's current dimension style.
                Assert.Equal(st.ObjectId, TestHost.Db.Dimstyle);
            }
        }

        /// <summary>
        /// Reads one named row of the plug-in's environment settings, whose Layer is the expected
        /// target layer.
        /// </summary>
        static ZKadaDataSet.EnvironmentSettings_Row Aplinka(ZKadaDataSet.EnvironmentName n) =>
            MyCommands.DataSet.EnvironmentSettings.EnvironmentSettings_Rows[n];

        [Fact]
        public void LandUseLineIsATypedPolylineOnTheLandUseLinesLayer()
        {
            TestHost.Start();
            // Three points and an empty line to end give a three-vertex polyline.
            TestHost.Run("ZK3_NAUDM_LAUZTE\n0,0\n30,0\n30,20\n\n");
            var pl = Assert.Single(TestHost.Entities<Polyline>());
            Assert.Equal(3, pl.NumberOfVertices);
            Assert.Equal(Aplinka(ZKadaDataSet.EnvironmentName.Naudmenu_linijos).Layer, pl.Layer);
        }

        [Fact]
        public void EdgeDrawnPolylineHasTheTypedEdgeLengths()
        {
            TestHost.Start();
            // After the start point, the prompts alternate an edge length and an angle in degrees:
            // 30.25 at 0°, 40 at 90° and 12.5 at 225°. The first edge ends at (130.25,100) and the
            // second at (130.25,140).
            TestHost.Run("ZK3_NAUDM_LAUZTE_KRASTINEMIS\n100,100\n30.25\n0\n40\n90\n12.5\n225\n\n");
            var pl = Assert.Single(TestHost.Entities<Polyline>());
            Assert.Equal(Aplinka(ZKadaDataSet.EnvironmentName.Naudmenu_linijos).Layer, pl.Layer);
            Assert.Equal(4, pl.NumberOfVertices);
            Assert.Equal(new Point2d(100, 100), pl.GetPoint2dAt(0));
            // Lengths are rounded to 9 places because the 225° edge ends at a point with
            // irrational offsets, about (121.41,131.16).
            var ilgiai = Enumerable.Range(0, 3).Select(i => Math.Round(pl.GetPoint2dAt(i).GetDistanceTo(pl.GetPoint2dAt(i + 1)), 9));
            Assert.Equal(new[] { 30.25, 40, 12.5 }, ilgiai);
            Assert.Equal(new Point2d(130.25, 140), pl.GetPoint2dAt(2));

            // in a UCS moved to 1000,2000 the typed points are UCS points, so the polyline lies 1000,2000 further in the WCS
            TestHost.Start();
            Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem = Matrix3d.Displacement(new Vector3d(1000, 2000, 0));
            // A single 30.25 edge at 0° ends at UCS (130.25,100), which is WCS (1130.25,2100).
            TestHost.Run("ZK3_NAUDM_LAUZTE_KRASTINEMIS\n100,100\n30.25\n0\n\n");
            pl = Assert.Single(TestHost.Entities<Polyline>());
            Assert.Equal(new Point2d(1130.25, 2100), pl.GetPoint2dAt(1));
        }

        [Fact]
        public void EachLandUseIsASolidHatchOnItsLayerWithItsArea()
        {
            // Each land-use command is paired with the environment row whose layer its hatch must
            // land on.
            var komandos = new[]
            {
                ("ZK3_NAUDM_ARIAMA", ZKadaDataSet.EnvironmentName.Naudmenys_ariama),
                ("ZK3_NAUDM_SODAI", ZKadaDataSet.EnvironmentName.Naudmenys_sodai),
                ("ZK3_NAUDM_PIEVOS", ZKadaDataSet.EnvironmentName.Naudmenys_pievos),
                ("ZK3_NAUDM_MISKAS", ZKadaDataSet.EnvironmentName.Naudmenys_miskas),
                ("ZK3_NAUDM_KELIAI", ZKadaDataSet.EnvironmentName.Naudmenys_keliai),
                ("ZK3_NAUDM_UZSTATYTA", ZKadaDataSet.EnvironmentName.Naudmenys_uzstatyta),
            };
            foreach (var (komanda, aplinka) in komandos)
            {
                TestHost.Start();
                // The built-in PLINE draws a closed 100 by 50 rectangle, whose area of 5000 the
                // hatch must reproduce.
                TestHost.Run("_.PLINE\n0,0\n100,0\n100,50\n0,50\nC\n");
                var riba = Assert.Single(TestHost.Entities<Polyline>());
                // The boundary is passed by handle, and the command's text output is kept to check
                // the reported area.
                string isvestis = TestHost.Run(komanda + "\n" + Handle(riba) + "\n");
                var h = Assert.Single(TestHost.Entities<Hatch>());
                Assert.True(h.IsSolidFill);
                Assert.Equal(Aplinka(aplinka).Layer, h.Layer);
                Assert.Equal(5000, h.Area, 9);
                // The area is reported with two decimals.
                Assert.Contains("Naudmenų plotas: 5000.00", isvestis);
            }
        }

        [Fact]
        public void AuxiliaryObjectsAreExactlyThoseOnTheThreeLayers()
        {
            TestHost.Start();
            // The three auxiliary layers are the land-use lines layer and the two layers named by
            // plug-in constants.
            string naudmenuLinijos = MyCommands.DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudmenu_linijos].Layer;
            var pagalbiniai = new[]
            {
                Add(new Line(new Point3d(0, 0, 0), new Point3d(1, 1, 0)), naudmenuLinijos),
                Add(new DBPoint(new Point3d(2, 2, 0)), MyConstants.DirvozemioVertinimoSluoksnis),
                Add(new Line(new Point3d(3, 0, 0), new Point3d(4, 1, 0)), MyConstants.MiskoSklypuSluoksnis),
            };
            // A line on an unrelated layer must stay out of the selection.
            Add(new Line(new Point3d(5, 0, 0), new Point3d(6, 1, 0)), "KITAS");
            TestHost.Run("ZK3_PAZYMET_PAGALBINIUS_OBJEKTUS\n");
            // The command leaves its result as the implied (pickfirst) selection.
            var pazymeti = Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied();
            // Both sides are sorted by their string form so the check ignores selection order.
            Assert.Equal(pagalbiniai.OrderBy(i => i.ToString()), pazymeti.Value.GetObjectIds().OrderBy(i => i.ToString()));
        }

        [Fact]
        public void XDataBecomesAppEqualsValueLinesOnTheObject()
        {
            TestHost.Start();
            // Two applications with one string each.
            var id = Add(new DBPoint(new Point3d(7, 8, 0)), "TASKAI", ("ZKADA_A", "1.5"), ("ZKADA_B", "Ariama"));
            TestHost.Run("ZK3_XDATA_MTEXT\n" + id.ToString().Trim('(', ')') + "\n");
            var mt = Assert.Single(TestHost.Entities<MText>());
            // Each app=value pair becomes its own paragraph, joined by the MText break \P. The
            // text sits at the point's position on the point's layer.
            Assert.Equal("ZKADA_A=1.5\\PZKADA_B=Ariama", mt.Contents);
            Assert.Equal(new Point3d(7, 8, 0), mt.Location);
            Assert.Equal("TASKAI", mt.Layer);

            // several values of one application: a line each, not each line carrying the values before it
            TestHost.Start();
            var taskas = new DBPoint(new Point3d(1, 2, 0));
            Add(taskas, "TASKAI", ("ZKADA_A", "1.5"));
            // This replaces the XData with one application carrying two string values.
            taskas.XData = new ResultBuffer(new TypedValue(1001, "ZKADA_A"), new TypedValue(1000, "1.5"), new TypedValue(1000, "2.5"));
            TestHost.Run("ZK3_XDATA_MTEXT\n" + Handle(taskas) + "\n");
            // Each value gets its own line prefixed with the application name.
            Assert.Equal("ZKADA_A=1.5\\PZKADA_A=2.5", Assert.Single(TestHost.Entities<MText>()).Contents);
        }

        // Process.Start(url) is all the command does with the address, and under mono here it finds no program for an
        // https address (no xdg-open; mono looks the address up as a file) and throws, opening nothing. So the test sees
        // the command pass the Lithuania check without the refusal box and reach Process.Start, and converts the same
        // view centre the command reads (ScreenCenterPointWCS of GetCurrentView) with the same ConvertLKS94ToWGS84 call.
        [Fact]
        public void GoogleEarthTakesTheViewCentreInWgs84AndRefusesAViewOutsideLithuania()
        {
            TestHost.Start();
            // A view centre inside Lithuania in LKS94 metres.
            View(582000, 6061000);
            string isvestis = TestHost.Run("ZK3_WWW_GOOGLE_EARTH\n");
            // No refusal box may appear for this centre.
            Assert.Empty(Modals.Texts);
            Assert.Contains("Win32Exception", isvestis);
            var c = Extensions.ScreenCenterPointWCS(Application.DocumentManager.MdiActiveDocument.Editor.GetCurrentView());
            // The cast cuts the centre to whole metres; this centre is already whole, so nothing
            // changes.
            double[] wgs = Extensions.ConvertLKS94ToWGS84(new double[] { (int)c.X, (int)c.Y });
            // LKS94 (582000; 6061000) is 54.6787614°, 25.2715202° in WGS84 (inverse transverse Mercator by Krüger's series, GRS80)
            Assert.Equal(54.678761, wgs[0], 6);
            Assert.Equal(25.271520, wgs[1], 6);

            // The origin lies outside Lithuania, so the command must refuse.
            View(0, 0);
            isvestis = TestHost.Run("ZK3_WWW_GOOGLE_EARTH\n");
            Assert.DoesNotContain("Win32Exception", isvestis);
            // The refusal is the only modal text, and no launch is attempted.
            Assert.Contains("Brėžinys nepatenka į Lietuvos teritoriją", Assert.Single(Modals.Texts));
        }
    }
}
