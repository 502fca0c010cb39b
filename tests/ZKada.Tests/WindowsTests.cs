using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace ZKada.Tests
{
    // Issue 9: what the window of ZK3_SKLYPAI_ISVADAI rests on (PlotoPaklaidaKvm is tested in DataSetTests).
    public class WindowsTests
    {
        [Fact]
        public void SklypaiIsvadaiWithoutBoundariesSaysSo()
        {
            // Without a licence the command shows no box at all.
            TestHost.Start(licensed: false);
            TestHost.Run("ZK3_SKLYPAI_ISVADAI\n");
            Assert.Empty(Modals.Texts);

            TestHost.Start();
            TestHost.Run("ZK3_SKLYPAI_ISVADAI\n");
            Assert.Contains(Modals.Texts, t => t.Contains("Brėžinyje nėra žemės sklypo ribos ir/arba projektinės žemės sklypo ribos laužčių"));
        }

        [Fact]
        public void SklypaiIsvadaiGroupsBoundariesIntoOuterRingsWithHoles()
        {
            TestHost.Start();
            // two parcels, the first with a hole, drawn as the command that draws parcel boundaries draws them
            TestHost.Run("ZK3_ZEMES_SKLYPO_RIBOS_LAUZTE\n0,0\n100,0\n100,100\n0,100\nC\n");
            TestHost.Run("ZK3_ZEMES_SKLYPO_RIBOS_LAUZTE\n20,20\n40,20\n40,40\n20,40\nC\n");
            TestHost.Run("ZK3_ZEMES_SKLYPO_RIBOS_LAUZTE\n200,0\n250,0\n250,50\n200,50\nC\n");
            var ids = TestHost.Entities<Polyline>().Select(p => p.ObjectId).ToArray();

            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                var ribos = Extensions.GetPolylinesPolygon(new ObjectIdCollection(ids), tr);
                Assert.Equal(2, ribos.Count);
                var suSkyle = Assert.Single(ribos, r => r.InnerPolylines.Count == 1);
                // The ids follow drawing order, so ids[0] is the outer square and ids[1] is the
                // hole.
                Assert.Equal(ids[0], suSkyle.OuterPolyline);
                Assert.Equal(ids[1], suSkyle.InnerPolylines[0]);

                // what the window shows in its info line: the area without the hole and the count of holes
                Extensions.GetPolylinesPolygonsInfo(ribos, tr, out int plotas, out int skyliu);
                // 10000 - 400 + 2500 = 12100: the outer area without the hole, plus the separate
                // parcel.
                Assert.Equal(10000 - 400 + 2500, plotas);
                Assert.Equal(1, skyliu);
                tr.Commit();
            }
        }

        [Fact]
        public void EdrVerticesFollowAnArcWithinTheChordTolerance()
        {
            TestHost.Start();
            ObjectId id;
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                // a closed half disc: a half-circle arc (bulge 1) from 0,0 to 100,0 and the straight side back
                var pl = new Polyline();
                // Bulge 1 is a half circle, so the arc has radius 50 around 50,0.
                pl.AddVertexAt(0, new Point2d(0, 0), 1, 0, 0);
                pl.AddVertexAt(1, new Point2d(100, 0), 0, 0, 0);
                pl.Closed = true;
                id = TestHost.Db.GetModelSpace(tr, OpenMode.ForWrite).AppendEntity(pl);
                tr.AddNewlyCreatedDBObject(pl, true);
                tr.Commit();
            }
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                // the EDR button writes the shapefile's vertices from ToPoint2dList, which samples arcs by chord height
                var pl = (Polyline)tr.GetObject(id, OpenMode.ForRead);
                var taskai = Extensions.ToPoint2dList(pl, 0.01, true);
                var centras = new Point2d(50, 0);
                // Only arc samples leave y = 0; the straight side stays on it.
                var lanko = taskai.Where(p => Math.Abs(p.Y) > 1e-9).ToList();
                Assert.True(lanko.Count > 10);
                // Every point, including the ends 0,0 and 100,0, lies on the circle of radius 50.
                Assert.All(taskai, p => Assert.InRange(p.GetDistanceTo(centras), 50 - 1e-6, 50 + 1e-6));
                for (int i = 1; i < taskai.Count; i++)
                {
                    double styga = taskai[i].GetDistanceTo(taskai[i - 1]);
                    // Chord height r - sqrt(r² - c²/4) at most 0.01 with r = 50 allows chords up
                    // to about 2.0. Segments lying on y = 0 (the straight side) are skipped.
                    if (Math.Abs(taskai[i].Y) + Math.Abs(taskai[i - 1].Y) > 1e-9)
                        Assert.True(50 - Math.Sqrt(50 * 50 - styga * styga / 4) <= 0.01 + 1e-9);
                }
                // The returned list is closed: its last point repeats the first.
                Assert.Equal(taskai[0], taskai[taskai.Count - 1]);
                tr.Commit();
            }
        }
    }
}
