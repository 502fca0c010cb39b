/*
 * Declares the public class GeomatObjektoDuomenys in namespace ZKada; it has no members.
 */
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ZKada
{
    public class GeomatObjektoDuomenys
    {

    }
}
