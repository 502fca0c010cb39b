// The console host (AutoCAD stand-in's part, see stubs/AutoCAD/Host.cs): loads ZKada.dll (args[0] or next to the exe),
// runs the typed input from standard input, writes the command line to standard output.
using System;
using System.IO;
using System.Reflection;

namespace AcadHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZKada.dll");
            var host = new Autodesk.AutoCAD.Host.Host(Console.Out);
            host.NewDrawing();
            host.Load(Assembly.LoadFrom(Path.GetFullPath(path)));
            host.Run(Console.In.ReadToEnd());
            host.Terminate();
            return 0;
        }
    }
}
