/*
 * Tests for the boundary-mark and turn-point commands: placing, numbering, renumbering along a
 * parcel boundary, rounding, and listing coordinates. Commands are typed through TestHost.Run, and
 * the results are read back as block references by name, with each reference's attribute values
 * keyed by tag. Boundaries are drawn with the plug-in's own polyline command, so they land on its
 * boundary layer. Every test first restarts the host, so counts cover only what that test made.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace ZKada.Tests
{
    // Issue 3: boundary marks, turn points, identifiers and their coordinates.
    public class MarksTests
    {
        // The blocks of the given name: position and attribute values by tag.
        private static List<(Point3d Pos, Dictionary<string, string> Att)> Blocks(string name)
        {
            // Attribute references are opened inside one transaction. A repeated tag keeps the
            // value read last.
            var list = new List<(Point3d, Dictionary<string, string>)>();
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                foreach (var br in TestHost.Entities<BlockReference>().Where(b => b.Name == name))
                {
                    var att = new Dictionary<string, string>();
                    foreach (ObjectId id in br.AttributeCollection)
                    {
                        var ar = (AttributeReference)tr.GetObject(id, OpenMode.ForRead);
                        att[ar.Tag] = ar.TextString;
                    }
                    list.Add((br.Position, att));
                }
                tr.Commit();
            }
            return list;
        }

        private static string Handle(Entity ent) => ent.ObjectId.ToString().Trim('(', ')'); // "(hex)"

        // A closed boundary on the parcel boundary layer, drawn by the plug-in's own command.
        private static Polyline Boundary(params string[] points)
        {
            // The points are joined one per line, and C closes the polyline.
            TestHost.Run("ZK3_ZEMES_SKLYPO_RIBOS_LAUZTE\n" + string.Join("\n", points) + "\nC\n");
            // The newest polyline is taken to be the last one listed.
            return TestHost.Entities<Polyline>().Last();
        }

        [Theory]
        [InlineData("ZK3_RIBOZENKLIAI\n", "ZK3_Ribozenklis", "R")]
        [InlineData("ZK3_POSUKIAI\nNK\n", "ZK3_Posukis", "NK")]
        public void MarksPlacedAtTypedPointsCountUp(string start, string block, string code)
        {
            TestHost.Start();
            // The start number 1 is followed by three points and Enter.
            TestHost.Run(start + "1\n10,10\n20,20\n30,30\n\n");

            var marks = Blocks(block);
            // Numbers count up by one from the start number in placing order.
            Assert.Equal(new[] { "1", "2", "3" }, marks.Select(m => m.Att["NR"]));
            Assert.All(marks, m => Assert.Equal(code, m.Att["KODAS"]));
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, marks.Select(m => m.Pos.X));
        }

        [Fact]
        public void IdentifiersRepeatTheirLabelUntilEnter()
        {
            TestHost.Start();
            // The label is asked for once and then applied to every point until the command is
            // cancelled.
            TestHost.Run("ZK3_SERVITUTO_IDENTIFIKATORIUS\nS2\n5,5\n15,5\n*CANCEL*\n");

            var ids = Blocks("ZK3_Identifikatorius");
            Assert.Equal(2, ids.Count);
            Assert.All(ids, i => Assert.Equal("S2", i.Att["IND"]));
        }

        [Fact]
        public void TurnPointsOnEveryVertexOfAPolyline()
        {
            TestHost.Start();
            // An open four-vertex polyline, used only as a vertex source.
            TestHost.Run("PLINE\n0,0\n40,0\n40,30\n0,30\n\n");
            var pl = TestHost.Entities<Polyline>().Single();

            // Handle, code S, then start number 5, so the vertices are numbered 5 to 8 in vertex
            // order.
            TestHost.Run("ZK3_POSUKIAI_LAUZTEJE\n" + Handle(pl) + "\nS\n5\n");

            var pts = Blocks("ZK3_Posukis");
            Assert.Equal(new[] { "5", "6", "7", "8" }, pts.Select(p => p.Att["NR"]));
            Assert.All(pts, p => Assert.Equal("S", p.Att["KODAS"]));
            for (int i = 0; i < 4; i++) Assert.Equal(pl.GetPoint3dAt(i), pts[i].Pos);
        }

        [Fact]
        public void BoundaryGetsOneNumberedMarkPerVertexAndTurnPointsAfterIt()
        {
            TestHost.Start();
            // Five vertices: (0,0), (50,0), (50,40), (25,60) and (0,40).
            var pl = Boundary("0,0", "50,0", "50,40", "25,60", "0,40");
            // Two marks on vertex 3 (a duplicate pair) and one off the boundary, numbered 7, 8, 9.
            TestHost.Run("ZK3_RIBOZENKLIAI\n7\n50.001,39.998\n50,40\n100,100\n\n");
            Assert.Equal(3, Blocks("ZK3_Ribozenklis").Count);
            // Their neighbour data (Xrecord row 1) starts with the old number.
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                foreach (var br in TestHost.Entities<BlockReference>())
                    br.ObjectId.WriteXrecordDataRow("zk3RPgretimybesDuomenys", 1, new List<string> { "3", "Jonas" }, tr);
                tr.Commit();
            }
            // An NK turn point on vertex 2 becomes R with the vertex number; one off the boundary keeps its place and is numbered after the last vertex.
            TestHost.Run("ZK3_POSUKIAI\nNK\n3\n50,0\n1,1\n\n");

            // The answer picks the boundary-mark type for the renumbering.
            string output = TestHost.Run("ZK3_RIBOZENKLIAI_POSUKIAI_ZEMES_SKLYPO_RIBOS_LAUZTEJE\n" + Handle(pl) + "\nRiboženklis\n");

            var marks = Blocks("ZK3_Ribozenklis").Concat(Blocks("ZK3_Posukis")).OrderBy(m => int.Parse(m.Att["NR"])).ToList();
            // The two marks on vertex 3 collapse to one, the mark at 100,100 is gone, and the
            // remaining six are numbered 1 to 6.
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, marks.Select(m => m.Att["NR"]));
            // Numbers 1 to 5 follow the boundary vertices in order.
            for (int i = 0; i < 5; i++) Assert.Equal(pl.GetPoint3dAt(i), marks[i].Pos);
            Assert.DoesNotContain(marks, m => m.Pos.X == 100);
            // The NK point on (50,0) becomes number 2 with code R, and the off-boundary turn point
            // at (1,1) becomes number 6.
            Assert.Equal(("R", new Point3d(1, 1, 0)), (marks[1].Att["KODAS"], marks[5].Pos));
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                // Single also proves that only one block remains on vertex 3.
                var kept = TestHost.Entities<BlockReference>().Single(b => b.Position == pl.GetPoint3dAt(2));
                // The kept mark still holds its neighbour row, so merging the duplicates keeps
                // that data.
                Assert.Equal(new List<string> { "3", "Jonas" }, kept.ObjectId.ReadXrecordDataRows("zk3RPgretimybesDuomenys", tr)[1]);
                tr.Commit();
            }
            Assert.DoesNotContain("[Alert]", output);
        }

        [Fact]
        public void NonRoundedBoundaryIsRefused()
        {
            TestHost.Start();
            // 50.004 is not on two decimals, so the boundary fails the rounding check.
            var pl = Boundary("0,0", "50.004,0", "50,40");

            string output = TestHost.Run("ZK3_RIBOZENKLIAI_POSUKIAI_ZEMES_SKLYPO_RIBOS_LAUZTEJE\n" + Handle(pl) + "\n");

            Assert.Contains("Žemės sklypo ribos laužtės viršūnių koordinatės nesuapvalintos!", output);
            // A refused boundary leaves no marks at all.
            Assert.Empty(TestHost.Entities<BlockReference>());
        }

        [Fact]
        public void CancelledMarkTypeLeavesTheMarksAsTheyWere()
        {
            TestHost.Start();
            var pl = Boundary("0,0", "50,0", "50,40");
            TestHost.Run("ZK3_RIBOZENKLIAI\n7\n100,100\n\n");

            // Cancelling at the mark-type prompt must happen before anything is moved or deleted.
            TestHost.Run("ZK3_RIBOZENKLIAI_POSUKIAI_ZEMES_SKLYPO_RIBOS_LAUZTEJE\n" + Handle(pl) + "\n*CANCEL*\n");

            Assert.Equal(new Point3d(100, 100, 0), Blocks("ZK3_Ribozenklis").Single().Pos);
            Assert.Empty(Blocks("ZK3_Posukis"));
        }

        [Fact]
        public void ClosedPolylineRoundedClockwiseFromThePickedVertex()
        {
            TestHost.Start();
            // Rounded to two decimals, the first two vertices both become (10,20.01), so one of
            // them is dropped.
            TestHost.Run("PLINE\n10.004,20.006\n10.001,20.009\n30.002,20.004\n30,40\n10,40\nC\n");
            var pl = TestHost.Entities<Polyline>().Single();
            // The arc starts at vertex index 2, (30.002,20.004), and ends at (30,40).
            pl.SetBulgeAt(2, 0.5);   // an arc from (30,20) to (30,40)

            // The picked vertex (30,20) becomes vertex 0.
            TestHost.Run("ZK3_UZDAROSIOS_LAUZTES_KOORD_APV\n" + Handle(pl) + "\n30,20\n");

            pl = TestHost.Entities<Polyline>().Single();
            var pts = Enumerable.Range(0, pl.NumberOfVertices).Select(i => pl.GetPoint2dAt(i)).ToArray();
            // The drawn order (10,20), (30,20), (30,40), (10,40) runs counter-clockwise, so it is
            // reversed to run clockwise from (30,20).
            Assert.Equal(new[] { new Point2d(30, 20), new Point2d(10, 20.01), new Point2d(10, 40), new Point2d(30, 40) }, pts);
            // Reversal moves the arc to the last segment and flips the sign of its bulge from 0.5
            // to -0.5.
            Assert.Equal(new[] { 0, 0, 0, -0.5 }, Enumerable.Range(0, 4).Select(i => pl.GetBulgeAt(i)));   // the arc stays on (30,40)-(30,20)
            Assert.True(pl.Closed);
        }

        [Fact]
        public void MarkPositionsAreRounded()
        {
            TestHost.Start();
            // Code PD, start number 1 and one point with three-decimal coordinates.
            TestHost.Run("ZK3_POSUKIAI\nPD\n1\n1.234,5.678\n\n");

            string output = TestHost.Run("ZK3_RIBOZENKLIU_POSUKIU_KOORD_APV\n");

            // 1.234 rounds to 1.23 and 5.678 rounds to 5.68.
            Assert.Equal(new Point3d(1.23, 5.68, 0), Blocks("ZK3_Posukis").Single().Pos);
            Assert.Contains("Suapvalinta riboženklių ir posūkių: 1 vnt.", output);
        }

        [Fact]
        public void CoordinateListHasARowPerMarkNorthThenEast()
        {
            TestHost.Start();
            // Two marks numbered from 2.
            TestHost.Run("ZK3_RIBOZENKLIAI\n2\n500100.25,6100200.5\n500400.126,6100300\n\n");

            // ALL selects every mark, and 0,0 is the table's insertion point.
            TestHost.Run("ZK3_RIBOZENKLIU_POSUKIU_KOORD_ZIN\nALL\n0,0\n");

            var t = TestHost.Entities<Table>().Single();
            // Two leading rows, including the title at cell (0,0), are followed by one row per
            // mark.
            Assert.Equal(4, t.Rows.Count);
            Assert.Equal(3, t.Columns.Count);
            Assert.Equal("LKS 94 koordinačių žiniaraštis", t.Cells[0, 0].TextString);
            // Columns are number, then north (Y), then east (X), each with two decimals.
            Assert.Equal(new[] { "2", "6100200.50", "500100.25" }, Enumerable.Range(0, 3).Select(c => t.Cells[2, c].TextString));
            // 500400.126 rounds to 500400.13, and 6100300 is padded to 6100300.00.
            Assert.Equal(new[] { "3", "6100300.00", "500400.13" }, Enumerable.Range(0, 3).Select(c => t.Cells[3, c].TextString));
            using (var tr = TestHost.Db.TransactionManager.StartTransaction())
            {
                var styles = (DBDictionary)tr.GetObject(TestHost.Db.TableStyleDictionaryId, OpenMode.ForRead);
                // The table must use the plug-in's coordinate-list style from the drawing's
                // table-style dictionary.
                Assert.Equal(styles.GetAt("ZK3_KoordinaciuZiniarastis"), t.TableStyle);
                tr.Commit();
            }
        }
    }
}
