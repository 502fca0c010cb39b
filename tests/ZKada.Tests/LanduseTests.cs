using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace ZKada.Tests
{
    // Issue 4: land-use lines and areas, dimensions, auxiliary objects, XData labels, web maps.
    public class LanduseTests
    {
        static string Handle(Entity e) => e.ObjectId.ToString().Trim('(', ')');

        static T Open<T>(ObjectId id) where T : DBObject
        {
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                var o = (T)tr.GetObject(id, OpenMode.ForRead);
                tr.Commit();
                return o;
            }
        }

        [Fact]
        public void EachDimensionCommandLeavesAnAlignedDimensionInItsStyle()
        {
            var komandos = new[]
            {
                ("ZK3_ZEMES_SKLYPO_RIBOS_LAUZTES_KRASTINES_ILGIS", "ZK3_Riba"),
                ("ZK3_MATMUO", "ZK3_Matmuo"),
                ("ZK3_SERVITUTO_NAUDOJIMO_LAUZTES_KRASTINES_ILGIS", "ZK3_ServitutasNaudojimas"),
            };
            foreach (var (komanda, stilius) in komandos)
            {
                TestHost.Start();
                TestHost.Run(komanda + "\n10,20\n40,60\n20,50\n");
                var d = Assert.Single(TestHost.Entities<AlignedDimension>());
                Assert.Equal(new Point3d(10, 20, 0), d.XLine1Point);
                Assert.Equal(new Point3d(40, 60, 0), d.XLine2Point);
                Assert.Equal(50, d.Measurement, 9);
                var st = Open<DimStyleTableRecord>(d.DimensionStyle);
                Assert.Equal(stilius, st.Name);
                Assert.Equal(2, st.Dimdec);
                Assert.Equal(st.ObjectId, TestHost.Db.Dimstyle);
            }
        }

        [Fact]
        public void EdgeDrawnPolylineHasTheTypedEdgeLengths()
        {
            TestHost.Start();
            TestHost.Run("ZK3_LAUZTE_KRASTINEMIS\n100,100\n30.25\n0\n40\n90\n12.5\n225\n\n");
            var pl = Assert.Single(TestHost.Entities<Polyline>());
            Assert.Equal(4, pl.NumberOfVertices);
            Assert.Equal(new Point2d(100, 100), pl.GetPoint2dAt(0));
            var ilgiai = Enumerable.Range(0, 3).Select(i => pl.GetPoint2dAt(i).GetDistanceTo(pl.GetPoint2dAt(i + 1))).ToArray();
            Assert.Equal(new[] { 30.25, 40, 12.5 }, ilgiai.Select(x => Math.Round(x, 9)));
            Assert.Equal(new Point2d(130.25, 140), pl.GetPoint2dAt(2));
        }

        [Fact]
        public void LandUseAreaIsASolidHatchWithItsArea()
        {
            TestHost.Start();
            TestHost.Run("_.PLINE\n0,0\n100,0\n100,50\n0,50\nC\n");
            var riba = Assert.Single(TestHost.Entities<Polyline>());
            string isvestis = TestHost.Run("ZK3_NAUDMENU_PLOTAS\n" + Handle(riba) + "\n");
            var h = Assert.Single(TestHost.Entities<Hatch>());
            Assert.Equal(5000, h.Area, 9);
            Assert.Contains("5000.00", isvestis);
        }
    }
}
