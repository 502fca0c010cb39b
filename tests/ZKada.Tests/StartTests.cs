/*
 * Starts the add-in without a licence and checks what initialization creates, and that a drawing
 * command then adds nothing. The second test runs four boundary polyline commands, each in a fresh
 * drawing. It checks that the closed polyline takes its layer, colour, linetype and lineweight
 * from that command's environment settings row.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace ZKada.Tests
{
    public class StartTests
    {
        [Fact]
        public void InitializeCreatesTheDataAndTheLicenceRefusesThisMachine()
        {
            // The licence is made inactive right after the host starts.
            TestHost.Start(licensed: false);

            Assert.NotNull(MyCommands.DataSet);
            Assert.NotNull(MyCommands.MyActivityDetails);
            Assert.Equal("ZKada", MyCommands.MyAssemblyName);
            Assert.False(MyCommands.AppLicense.IsActive);
            Assert.Contains("prenumeratos apsauga", TestHost.InitializeOutput);

            // Two points then Enter: with an inactive licence no polyline may appear.
            TestHost.Run("ZK3_ZEMES_SKLYPO_RIBOS_LAUZTE\n0,0\n10,0\n\n");
            Assert.Empty(TestHost.Entities<Polyline>());
        }

        [Fact]
        public void TypedBoundaryPolylinesTakeTheirEnvironment()
        {
            var komandos = new[]
            {
                ("ZK3_ZEMES_SKLYPO_RIBOS_LAUZTE", ZKadaDataSet.EnvironmentName.Ribos_linija),
                ("ZK3_SERVITUTO_LAUZTE", ZKadaDataSet.EnvironmentName.Servituto_linija),
                ("ZK3_NAUDOJIMO_LAUZTE", ZKadaDataSet.EnvironmentName.Naudojimo_linija),
                ("ZK3_PROJEKTINES_ZEMES_SKLYPO_RIBOS_LAUZTE", ZKadaDataSet.EnvironmentName.Projektine_riba),
            };
            foreach (var (komanda, aplinka) in komandos)
            {
                // A fresh drawing per command, so Entities finds only that command's polyline.
                TestHost.Start();
                // Three points and "C" close the outline, leaving three vertices.
                TestHost.Run(komanda + "\n0,0\n30,0\n30,20\nC\n");
                var row = MyCommands.DataSet.EnvironmentSettings.EnvironmentSettings_Rows[aplinka];
                var pl = Assert.Single(TestHost.Entities<Polyline>());
                Assert.Equal(4 - 1, pl.NumberOfVertices);
                Assert.True(pl.Closed);
                Assert.Equal(row.Layer, pl.Layer);
                Assert.Equal(row.EntityColor, (short)pl.ColorIndex);
                Assert.Equal(row.EntityLineType, pl.Linetype, ignoreCase: true);
                Assert.Equal((LineWeight)row.EntityLineweight, pl.LineWeight);
                // The layer also shows in the LIST output.
                Assert.Contains(row.Layer, TestHost.Run("LIST\n"));
            }
        }
    }
}
