// AutoCAD stand-in, not Autodesk's library: Autodesk.AutoCAD.Runtime, .Windows, .GraphicsInterface and the empty
// namespaces ZKada names in usings.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags] public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoPerspective = 8, NoMultiple = 16, NoTileMode = 32, NoPaperSpace = 64, Session = 0x200000 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed partial class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        /// <summary>
        /// groupName is dropped here, while AutoCAD's attribute keeps it as GroupName.
        /// </summary>
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    public partial interface IExtensionApplication { void Initialize(); void Terminate(); }

    public partial class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose() { if (IsDisposed) return; IsDisposed = true; DeleteUnmanagedObject(); }
        protected virtual void DeleteUnmanagedObject() { }
    }

    /// <summary>No progress bar in the console host: does nothing.</summary>
    public partial class ProgressMeter : DisposableWrapper
    {
        public ProgressMeter() { }
        public void SetLimit(int max) { }
        public void Start(string displayString) { }
        public void MeterProgress() { }
        public void Stop() { }
    }

    public partial class RXClass
    {
        public RXClass(string name, string dxfName) { Name = name; DxfName = dxfName; }
        public string Name { get; }
        public string DxfName { get; }
        public override string ToString() => Name;
    }

    /// <summary>AutoCAD's runtime exception (ErrorStatus text in the message).</summary>
    public partial class Exception : System.Exception
    {
        public Exception(string errorStatus) : base(errorStatus) { }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public partial class Window { public IntPtr Handle => IntPtr.Zero; }
}
namespace Autodesk.AutoCAD.Windows.Data { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.GraphicsSystem { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.BoundaryRepresentation { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.DatabaseServices.Filters { internal static class NamespaceMarker { } }

namespace Autodesk.AutoCAD.GraphicsInterface
{
    using Autodesk.AutoCAD.Geometry;
    using System.Collections.Generic;

    public abstract partial class Drawable : Autodesk.AutoCAD.Runtime.DisposableWrapper { }

    public enum TransientDrawingMode { DirectShortTerm = 0, Highlight = 1, DirectTopmost = 2, Main = 3, Contrast = 4 }

    /// <summary>Keeps the list of transient graphics (nothing is drawn in the console).</summary>
    public partial class TransientManager
    {
        public static TransientManager CurrentTransientManager { get; } = new TransientManager();
        public List<Drawable> Transients { get; } = new List<Drawable>();
        /// <summary>
        /// mode, subDrawingMode and viewportNumbers are ignored here. A drawable already in the
        /// list is not added a second time, and the result is true even then.
        /// </summary>
        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        { if (!Transients.Contains(drawable)) Transients.Add(drawable); return true; }
        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers) => Transients.Remove(drawable);
    }
}
