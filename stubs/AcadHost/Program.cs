// The console host (AutoCAD stand-in's part): see stubs/AutoCAD/Host.
namespace AcadHost
{
    internal static class Program
    {
        private static int Main(string[] args) => 0;
    }
}
